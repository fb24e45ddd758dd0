/*
 * Keyboard is 0 and the default; Gamepad follows as 1.
 */
namespace Dradavio
{
    public enum InputMode
    {
        Keyboard = 0,
        Gamepad,
    }
}
