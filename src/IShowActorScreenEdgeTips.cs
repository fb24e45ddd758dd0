namespace Dradavio
{
    /// <summary>
    /// Marks a map function whose actor gets a tip at the screen edge while it is off screen.
    /// </summary>
    public interface IShowActorScreenEdgeTips
    {
    }
}
