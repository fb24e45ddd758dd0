namespace Dradavio
{
    public enum EmitterType
    {
        /// <summary>
        /// Default is the zero value, the one an empty type cell gives.
        /// </summary>
        Default = 0,
        Projectile,
        Beam,
    }
}
