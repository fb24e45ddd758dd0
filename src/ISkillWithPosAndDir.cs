/*
 * Read-write position, direction and UnDefine flag, all settable by any caller.
 */
using UnityEngine;

namespace Dradavio
{
    public interface ISkillWithPosAndDir
    {
        public Vector3 pos { get; set; }
        public Vector3 dir { get; set; }
        public bool UnDefine { get; set; }
    }
}
