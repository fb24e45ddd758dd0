/*
 * Twenty-three tags numbered 0 to 22 by position; UnKnow is 0 and the default, and an insertion
 * shifts every later tag.
 */
namespace Dradavio
{
    public enum SkillTagEnum
    {
        UnKnow,
        Melee,
        Projectile,
        PlayerSummon,
        Duration,
        Range,
        Other,
        Auras,
        Trap,
        CD,
        DOT,
        Attack,
        PlayerGeneral,
        Physic,
        Blaze,
        Chill,
        Shock,
        Corrup,
        Hit,
        Bang,
        Repel,
        Defense,
        Abnormal,
    }
}
