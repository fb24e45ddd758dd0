namespace Dradavio
{
    public enum GuideTargetType
    {
        /// <summary>
        /// Projectile.csv gives GuidedType as a number; Nearst is 0.
        /// </summary>
        Nearst = 0,
        Random = 1,
        Player = 2,
    }
}
