/*
 * Declares a one-member enum whose zero value and default is OnlyAddLayer.
 */
namespace Dradavio
{
    public enum ActorBuffOverlayEffectType
    {
        OnlyAddLayer,
    }
}
