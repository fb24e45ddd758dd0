/*
 * NULL is -1, so default(ItemType) is Skill, value 0, not NULL.
 */
namespace Dradavio
{
    public enum ItemType
    {
        NULL = -1,
        Skill,
        Potion,
    }
}
