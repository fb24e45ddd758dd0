namespace Dradavio
{
    public enum BulletHitType_NotUnit
    {
        /// <summary>
        /// Unknown is the zero value and destroys the bullet like Destroy.
        /// </summary>
        Unknown = 0,
        Destroy,
        Penetrate,
        Reflection,
        Reverse,
        Scattering,
        ChangeDirAndScattering,
        Hover,
    }
}
