/*
 * Names seven beam link kinds, numbered 0 (Summon) to 6 (HealthEnemy).
 */
namespace Dradavio
{
    public enum EnumBeamLinkType
    {
        Summon,
        DamageMove,
        Buff,
        DeBuff,
        BossOrEditorElite,
        Supplies,
        HealthEnemy,
    }
}
