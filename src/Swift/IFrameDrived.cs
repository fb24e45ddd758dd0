/*
 * One callback, OnTimeElapsed, which receives an int te.
 */
namespace Swift
{
    public interface IFrameDrived
    {
        public void OnTimeElapsed(int te);
    }
}
