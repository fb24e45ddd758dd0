/*
 * Navigation is a struct, so the getter returns a copy that must be set back after edits.
 */
using UnityEngine.UI;

namespace Dradavio
{
    public interface INavigation
    {
        public Navigation Navigation { get; set; }
    }
}
