/*
 * Explicit values, not in declaration order: Chaos, declared last, is 4.
 */
namespace Dradavio
{
    public enum Team
    {
        UnDefine,
        Player,
        Enemy,
        CanHitByPlayerSummoned = 13,
        TrainDummy = 29,
        Neutrality = 63,
        Chaos = 4,
    }
}
