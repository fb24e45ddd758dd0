namespace Dradavio
{
    /// <summary>
    /// Marks a map function whose actor is pulled toward the player when it is added to the map.
    /// </summary>
    public interface IMagnet
    {
    }
}
