namespace Swift
{
    /// <summary>
    /// Sink that SerializableData writes into. Numbers are little-endian, strings are an int byte
    /// count (-1 for null) followed by UTF-8 bytes.
    /// </summary>
    public interface IWriteableBuffer
    {
        public void Write(bool v);
        public void Write(int v);
        public void Write(long v);
        public void Write(float v);
        public void Write(double v);
        public void Write(string v);

        /// <summary>
        /// Raw bytes, no length prefix; write the length first when the reader needs it.
        /// </summary>
        public void Write(byte[] bytes);

        /// <summary>
        /// Opens a frame: what follows, up to the matching EndFrame, is prefixed by its length so
        /// a reader can stop at the frame's end or skip what it does not know.
        /// </summary>
        public void BeginFrame();
        public void EndFrame();
    }
}
