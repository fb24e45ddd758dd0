/*
 * Two projectile kinds: Uknown is 0, Bullet is 1.
 */
using System.ComponentModel;

namespace Dradavio
{
    /// <summary>
    /// DefaultValueAttribute only records Uknown as metadata for tools; default(ProjectileType) is
    /// Uknown anyway, because it is 0.
    /// </summary>
    [DefaultValue(ProjectileType.Uknown)]
    public enum ProjectileType
    {
        Uknown,
        Bullet,
    }
}
