/*
 * Shares its name with System.Runtime.Serialization.ISerializable, so a file importing both
 * namespaces must qualify it.
 */
namespace Swift
{
    public interface ISerializable
    {
        public void Serialize(IWriteableBuffer w);
        public void Deserialize(IReadableBuffer r);
    }
}
