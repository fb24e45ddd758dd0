/*
 * Exposes one read-write Tips string, null until something sets it.
 */
using UnityEngine;

namespace Dradavio
{
    public interface ISkillShowTips
    {
        public string Tips { get; set; }

    }
}
