/*
 * Entry numbers assigned in runs from explicit anchors; 0 has no name, so default(SkillNodeEntry)
 * is unnamed.
 */
namespace Dradavio
{
    public enum SkillNodeEntry
    {
        KeepSafe = 2,
        Monitoring = 7,
        /// <summary>
        /// From MoveBuff at 16, values climb by one: Chill is 20 and Trap 41. Inserting here
        /// renumbers every member after it, up to Trap.
        /// </summary>
        MoveBuff = 16,
        ImmuneDamageBuff,
        AtkSpeedBuff,
        DamageBuff,
        Chill,
        Trauma,
        Excute,
        Lightning,
        Blaze,
        NoOverlayDot,
        OverLayDot,
        CircleRound,
        Spiral,
        Surround,
        Ring,
        Track,
        SingleShot,
        SingleShot2,
        MultShot,
        MultShot2,
        FanHit,
        RectangleHit,
        CircleHit,
        DiviceBody,
        Masochistic,
        Trap,
        /// <summary>
        /// A new run starts here: SameOrganType is 50, through CertainlyNoCrit at 56.
        /// </summary>
        PerOrganReduce = 49,
        SameOrganType,
        SameNodeType,
        ExistSummonNode,
        DiffOrganType,
        OnlyOneChild,
        CertainlyCrit,
        CertainlyNoCrit,
        /// <summary>
        /// A third run: AreaChangeBig is 100 and AuraChangeSmall 101.
        /// </summary>
        AreaChangeBig = 100,
        AuraChangeSmall,
    }
}
