/*
 * Three character kinds: General (0, the default), Buff (1), Debuff (2).
 */
namespace Dradavio
{
    public enum EnumCharacterType
    {
        General,
        Buff,
        Debuff,
    }
}
