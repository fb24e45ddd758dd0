/*
 * LeftButton is 0, RightButton 1, MiddleButton 2, in declaration order.
 */
namespace Dradavio
{
    public enum MouseButton
    {
        LeftButton,
        RightButton,
        MiddleButton,
    }
}
