/*
 * Eight reward kinds, 0 to 7; None is 0, so an unassigned field reads as None.
 */
namespace Dradavio.Achievement
{
    //成就奖励的类型
    public enum AchievementReward
    {
        None,
        Character,
        Organ,
        Difficulty,
        EndlessDifficulty,
        ReservePoint,
        FunMode,
        DailyChallenge
    }
}
