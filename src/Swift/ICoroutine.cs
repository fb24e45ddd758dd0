/*
 * Exposes a read-only Finished flag; nothing in this contract sets it.
 */
namespace Swift
{
    public interface ICoroutine
    {
        public bool Finished { get; }
    }
}
