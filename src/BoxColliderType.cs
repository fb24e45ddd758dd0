namespace Dradavio
{
    public enum BoxColliderType
    {
        /// <summary>
        /// Actor.csv gives boxcollider as a number; None is 0.
        /// </summary>
        None = 0,
        Close = 1,
        OpenAndCanPass = 2,
    }
}
