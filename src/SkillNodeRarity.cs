/*
 * Low is 1, so the default value 0 has no member name.
 */
namespace Dradavio
{
    public enum SkillNodeRarity
    {
        Low = 1,
        Medium,
        High,
    }
}
