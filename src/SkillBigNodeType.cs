namespace Dradavio
{
    public enum SkillBigNodeType
    {
        /// <summary>
        /// Starts at 1, so the zero value is not a valid node type.
        /// </summary>
        Trigger = 1,
        Effector,
        Brain,
        /// <summary>
        /// The initial node is the brain: its child slots take triggers.
        /// </summary>
        Initial = Brain,
    }
}
