namespace Dradavio
{
    /// <summary>
    /// A skill with a cooldown that SkillComponentCooldown counts down: while Counting, CurCD
    /// falls by the frame time; at zero the skill is Ready again and the end is announced.
    /// </summary>
    public interface ICooldown
    {
        bool Ready { get; set; }

        bool Counting { get; set; }

        /// <summary>
        /// Seconds of cooldown left.
        /// </summary>
        float CurCD { get; set; }
    }
}
