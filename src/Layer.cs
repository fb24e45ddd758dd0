/*
 * Map is 8; Actor, Bullet and Ghost follow as 9, 10 and 11.
 */
namespace Dradavio
{
    public enum Layer
    {
        Map = 8,
        Actor,
        Bullet,
        Ghost,
    }
}
