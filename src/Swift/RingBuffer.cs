using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Swift
{
    /// <summary>
    /// Reads back what WriteBuffer wrote, from a byte array. Frames bound the reads: past the end
    /// of the current frame every read gives the type's default and moves nothing, and EndFrame
    /// skips whatever the frame still holds. Bytes after the outermost frame are never looked at.
    /// </summary>
    public class RingBuffer : IReadableBuffer
    {
        private byte[] data;
        private int pos;
        private int limit;
        private Stack<int> limits = new Stack<int>();

        public RingBuffer(byte[] data)
        {
            this.data = data ?? new byte[0];
            limit = this.data.Length;
        }

        /// <summary>
        /// Builds a new T and fills it from the buffer.
        /// </summary>
        public T Read<T>() where T : ISerializable, new()
        {
            var obj = new T();
            obj.Deserialize(this);
            return obj;
        }

        public bool Ended
        {
            get { return pos >= limit; }
        }

        public bool ReadBool()
        {
            return Take(1) && data[pos - 1] != 0;
        }

        public int ReadInt()
        {
            return Take(4) ? BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(data, pos - 4, 4)) : 0;
        }

        public long ReadLong()
        {
            return Take(8) ? BinaryPrimitives.ReadInt64LittleEndian(new ReadOnlySpan<byte>(data, pos - 8, 8)) : 0;
        }

        public float ReadFloat()
        {
            return BitConverter.Int32BitsToSingle(ReadInt());
        }

        public double ReadDouble()
        {
            return BitConverter.Int64BitsToDouble(ReadLong());
        }

        public string ReadString()
        {
            if (Ended)
                return null;

            var n = ReadInt();
            if (n == -1)
                return null;
            if (n < -1 || n > limit - pos)
                throw new InvalidDataException("bad string length " + n + " at " + pos);

            var s = Encoding.UTF8.GetString(data, pos, n);
            pos += n;
            return s;
        }

        public void BeginFrame()
        {
            // A frame that is not there at all (the data ended first) reads as an empty one.
            var n = Ended ? 0 : ReadInt();
            if (n < 0)
                throw new InvalidDataException("bad frame length " + n + " at " + pos);

            limits.Push(limit);
            // A frame longer than what is left (a cut file) ends where its enclosing one ends.
            if (n < limit - pos)
                limit = pos + n;
        }

        public void EndFrame()
        {
            if (limits.Count == 0)
                throw new InvalidOperationException("EndFrame without BeginFrame");

            pos = limit;
            limit = limits.Pop();
        }

        /// <summary>
        /// Moves over cnt bytes if the frame still has them; otherwise moves to the frame's end and
        /// answers false, so the caller gives a default.
        /// </summary>
        private bool Take(int cnt)
        {
            if (pos + cnt > limit)
            {
                pos = limit;
                return false;
            }

            pos += cnt;
            return true;
        }
    }
}
