namespace Dradavio
{
    public enum ActorSize
    {
        /// <summary>
        /// Small, Medium and Big are 1 to 3: the NavMesh agent settings index (index 0 is skipped)
        /// and the shadow sprite name. None (an empty size cell) has no shadow.
        /// </summary>
        None = 0,
        Small = 1,
        Medium = 2,
        Big = 3,
    }
}
