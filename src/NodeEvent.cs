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
    }
}
