/*
 * Equidistant is 0 and the default; Random is 1.
 */
namespace Dradavio
{
    public enum PositionMode
    {
        Equidistant,
        Random,
    }
}
