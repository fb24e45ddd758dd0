/*
 * Two members: Core is 0 and the default, General is 1.
 */
namespace Dradavio
{
    public enum RyuuPart
    {
        Core,
        General,
    }
}
