namespace Swift
{
    /// <summary>
    /// Source that SerializableData reads from, the mirror of IWriteableBuffer. Reads past the end
    /// of the current frame (or of the data) give default values and move nothing.
    /// </summary>
    public interface IReadableBuffer
    {
        public bool ReadBool();
        public int ReadInt();
        public long ReadLong();
        public float ReadFloat();
        public double ReadDouble();
        public string ReadString();

        /// <summary>
        /// Enters a frame written by IWriteableBuffer.BeginFrame/EndFrame; until EndFrame, reads
        /// stop at its end.
        /// </summary>
        public void BeginFrame();

        /// <summary>
        /// Moves to the end of the current frame, skipping any bytes that were not read, and
        /// returns to the enclosing frame.
        /// </summary>
        public void EndFrame();

        /// <summary>
        /// True when the current frame has no more bytes.
        /// </summary>
        public bool Ended { get; }
    }
}
