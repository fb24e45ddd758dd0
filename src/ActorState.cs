namespace Dradavio
{
    public enum ActorState
    {
        /// <summary>
        /// Alive is the zero value, so a new actor is alive.
        /// </summary>
        Alive = 0,
        Dead,
    }
}
