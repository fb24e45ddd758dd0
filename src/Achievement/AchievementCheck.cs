/*
 * Eight check points, numbered 0 to 7 by position; default(AchievementCheck) is StatUpdate.
 */
namespace Dradavio.Achievement
{
    //检测成就触发的一些时机
    public enum AchievementCheck
    {
        StatUpdate,
        MonsterKill,
        BossKill,
        BattlePurchase,
        BattleCleared,
        GameCleared,
        NodeUpdated,
        GameEnd,
    }
}
