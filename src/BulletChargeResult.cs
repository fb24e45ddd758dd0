namespace Dradavio
{
    public enum BulletChargeResult
    {
        /// <summary>
        /// Starts at 1, so an empty chargeresult cell (0) does nothing when a charge ends.
        /// </summary>
        ChangeDirAndScattering = 1,
    }
}
