namespace Dradavio
{
    /// <summary>
    /// A node that charges up: the charge it has and the charge at which it activates, as the
    /// charge icons show them.
    /// </summary>
    public interface ICharge
    {
        int CurEnergy { get; }

        int MaxEnergy { get; }
    }
}
