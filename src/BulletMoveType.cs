namespace Dradavio
{
    public enum BulletMoveType
    {
        /// <summary>
        /// Linear is the zero value, the one an empty move cell gives.
        /// </summary>
        Linear = 0,
        Guided,
        Spiral,
        CircleFollowOwner,
    }
}
