namespace Dradavio
{
    public enum EnumNodeType
    {
        /// <summary>
        /// Each value is the bit 1 &lt;&lt; node_type that CsvSkillNode.Init makes from the node_type
        /// column; node_type uses the numbers of SkillNodeIndex.
        /// </summary>
        AttackTrigger = 1 << 4,
        MarkTrigger = 1 << 6,
        Aura = 1 << 7,
        DiffuseTrigger = 1 << 9,
        Monitoring = 1 << 10,
        Projectile = 1 << 16,
        Buff = 1 << 20,
        Debuff = 1 << 21,
        Dot = 1 << 22,
        RayLine = 1 << 23,
    }
}
