namespace Dradavio
{
    /// <summary>
    /// A skill that costs the player HP at the start of every battle; the lobby adds up LoseValue.
    /// </summary>
    public interface IBattleStartLoseHP
    {
        int LoseValue { get; }
    }
}
