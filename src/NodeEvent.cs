namespace Dradavio
{
    public enum NodeEvent
    {
        /// <summary>
        /// UnDefine is the zero value for an event that was never set.
        /// </summary>
        UnDefine,
        Hit,
        Hurt,
        Death,
        CauseAbnormal,
        EffectDurationEnd,
        ActorBuffDie,
        Crit,
        EnemyDeath,
        Idle,
        Move,
        KillEliteOrBoss,
        DirectKillEnemy,
        HitDebuffEnemy,
        HitEliteOrBoss,
        HitHealEnemy,
        PickUpCell,
        /// <summary>
        /// Passed on by nodes: Kill when an effect node kills its target, CausedDamage when a
        /// buff of a buff node is on a unit that dies, FailToAdd when such a buff is removed,
        /// DeadTrigger when a summoned or supplied actor is removed. Appended, so the numbers
        /// above stay.
        /// </summary>
        Kill,
        FailToAdd,
        CausedDamage,
        DeadTrigger,
    }
}
