/*
 * Lets an object in the Swift.AStar code carry a settable int Index.
 */
namespace Swift.AStar
{
    public interface IIndexedObject
    {
        public int Index { get; set; }
    }
}
