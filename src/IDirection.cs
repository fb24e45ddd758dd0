namespace Dradavio
{
    /// <summary>
    /// Something played with a facing (an AnimationDirection value).
    /// </summary>
    public interface IDirection
    {
        string Direction { get; }
    }
}
