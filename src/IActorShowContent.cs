namespace Dradavio
{
    /// <summary>
    /// A map function whose actor shows what it holds (an organ box shows its skill node's icon
    /// and quality frame).
    /// </summary>
    public interface IActorShowContent
    {
        EnumActorContent contentType { get; }

        int contentID { get; }

        int quality { get; }
    }
}
