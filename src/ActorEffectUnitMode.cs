/*
 * Declares two actor effect unit modes; Normal is the zero value and default.
 */
namespace Dradavio
{
    public enum ActorEffectUnitMode
    {
        Normal,
        Effect,
    }
}
