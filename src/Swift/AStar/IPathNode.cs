/*
 * Walkability check taking a caller-chosen context of type TUserContext.
 */
namespace Swift.AStar
{
    public interface IPathNode<TUserContext>
    {
        public bool IsWalkable(TUserContext inContext);
    }
}
