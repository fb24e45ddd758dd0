/*
 * Six counted statistics, 0 to 5; None is 0 and the default.
 */
namespace Dradavio.Achievement
{
    public enum DataStatType
    {
        None,
        BossKilled,
        MonsterKilled,
        CharacterClearGame,
        LootCell,
        CharacterClearGameDifficutlyFive,
    }

}
