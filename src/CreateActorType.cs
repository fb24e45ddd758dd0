/*
 * Declares one actor creation kind, Player, which is the zero value.
 */
namespace Dradavio
{
    public enum CreateActorType
    {
        Player,
    }
}
