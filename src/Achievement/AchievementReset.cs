/*
 * Four reset points, 0 to 3; GameEnd here is 3, while AchievementCheck.GameEnd is 7.
 */
namespace Dradavio.Achievement
{
    //重制这个成就相关的一些数据信息
    public enum AchievementReset
    {
        GameStart,
        BattleStart,
        BattleEnd,
        GameEnd,
    }
}
