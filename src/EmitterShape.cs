namespace Dradavio
{
    public enum EmitterShape
    {
        /// <summary>
        /// Point is the zero value, the one an empty shape cell gives.
        /// </summary>
        Point = 0,
        Circle,
        Ring,
        Edge,
    }
}
