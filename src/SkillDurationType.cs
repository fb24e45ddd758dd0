/*
 * Four duration kinds, 0 to 3; normal is the default.
 */
namespace Dradavio
{
    public enum SkillDurationType
    {
        normal,
        trap,
        summon,
        keep,
    }
}
