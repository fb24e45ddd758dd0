/*
 * Two hit shapes: FanNormal is 0 and the default, Rectangle is 1.
 */
namespace Dradavio
{
    public enum MeleeHitShape
    {
        FanNormal,
        Rectangle,
    }
}
