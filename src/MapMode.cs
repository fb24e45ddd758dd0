/*
 * Two modes: Normal is 0 and the default, Train is 1.
 */
namespace Dradavio
{
    public enum MapMode
    {
        Normal,
        Train,
    }
}
