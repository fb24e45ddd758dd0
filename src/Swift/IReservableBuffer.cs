/*
 * Reserve takes a count and returns an int id; Unreserve takes that id with a byte array.
 */
namespace Swift
{
    public interface IReservableBuffer
    {
        public int Reserve(int cnt);
        public void Unreserve(int id, byte[] src);
    }
}
