/*
 * Five ranks, 0 to 4; Default, value 0, comes before Normal at 1.
 */
namespace Dradavio
{
    public enum MonsterType
    {
        Default,
        Normal,
        Elite,
        Boss,
        EpicBoss,
    }
}
