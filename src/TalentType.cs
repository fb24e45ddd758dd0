/*
 * Talents run from MaxHp at 1 to GainCellNumPromote at 23 by position; 0 has no name, so
 * default(TalentType) is unnamed.
 */
namespace Dradavio
{
    public enum TalentType
    {
        MaxHp = 1,
        AttackSpeed,
        Cooldown,
        ExtraProjectileNum,
        ExtraSkillSelection,
        ExtraPotionSelection,
        SkillRerollCostReduce,
        PotionRerollCostReduce,
        PlayerDamage,
        SummonDamage,
        MoveSpeed,
        CriticalProbability,
        CriticalDamage,
        AbnomalProbability,
        AreaRange,
        RebornTimes,
        InitialShield,
        SkillInitialLevel,
        BronzeChestDropProbability,
        ExtraTechPointOnGiveUpReward,
        ExtraSkillLevelUpProbability,
        BossClone,
        /// <summary>
        /// Appending after this keeps existing numbers; inserting earlier shifts every later talent
        /// up by one.
        /// </summary>
        GainCellNumPromote,
    }
}
