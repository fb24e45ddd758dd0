namespace Dradavio
{
    public enum BulletHitType_Unit
    {
        /// <summary>
        /// Unknown is the zero value and destroys the bullet like Destroy.
        /// </summary>
        Unknown = 0,
        Destroy,
        Penetrate,
        Chain,
        Scattering,
        ChangeDirAndScattering,
        ReverseDir,
    }
}
