/*
 * Six special entry functions, 0 to 5; None is 0 and the default.
 */
namespace Dradavio
{
    public enum SpecicalEntryFuncEnum
    {
        None,
        ExbulletToChain,
        PenetreAllEnemy,
        ExbulletToMaxBullet,
        ProjectDamageAddScaleToDotDamage,
        CritTransToDamageEfficiency,
    }
}
