/*
 * Five reasons, 0 to 4; LowSummonCount is the default.
 */
namespace Dradavio
{
    public enum SkillNodeUnNormalEffectReason
    {
        LowSummonCount,
        LowAtkSpeed,
        LowRecover,
        ChildNoHurt,
        LowDamageEffect,
    }
}
