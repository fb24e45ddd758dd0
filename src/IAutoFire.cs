namespace Dradavio
{
    /// <summary>
    /// Marks a skill that the auto-fire component fires by itself.
    /// </summary>
    public interface IAutoFire
    {
    }
}
