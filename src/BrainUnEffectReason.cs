namespace Dradavio
{
    public enum BrainUnEffectReason
    {
        /// <summary>
        /// NormalEffect is the zero value: a brain that was never stopped is in effect.
        /// </summary>
        NormalEffect = 0,
        DiffOrganCountLimitBrainEffect,
        HeartCountLimitBrainEffect,
        DiffNodeConnecttLimitBrainEffect,
        BrainNodeCapacityLimit,
        OnlyMaxNodeBrainCanEffect,
        /// <summary>
        /// No rule stops a brain for this reason; seeing it means the bookkeeping went wrong.
        /// </summary>
        AbnormalReasons,
    }
}
