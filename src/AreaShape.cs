/*
 * Declares two area shapes; Circle is the zero value and default.
 */
namespace Dradavio
{
    public enum AreaShape
    {
        Circle,
        Rectangle,
    }
}
