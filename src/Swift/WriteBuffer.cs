using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;

namespace Swift
{
    /// <summary>
    /// Growing byte buffer for IWriteableBuffer. Numbers are little-endian, strings are an int
    /// byte count (-1 for null) followed by UTF-8 bytes, and a frame is an int length followed by
    /// its content. Data hands out a copy of what was written.
    /// </summary>
    public class WriteBuffer : IWriteableBuffer, IReservableBuffer
    {
        private byte[] buf = new byte[256];
        private int len;
        private Stack<int> frames = new Stack<int>();

        /// <summary>
        /// Exactly the bytes written so far; a new array on every read.
        /// </summary>
        public byte[] Data
        {
            get
            {
                var data = new byte[len];
                Buffer.BlockCopy(buf, 0, data, 0, len);
                return data;
            }
        }

        /// <summary>
        /// Writes the object through its own Serialize; a SerializableData frames itself, so the
        /// reader finds its end even with other bytes after it.
        /// </summary>
        public void Write(ISerializable obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            obj.Serialize(this);
        }

        public void Write(bool v)
        {
            Span(1)[0] = v ? (byte)1 : (byte)0;
        }

        public void Write(int v)
        {
            BinaryPrimitives.WriteInt32LittleEndian(Span(4), v);
        }

        public void Write(long v)
        {
            BinaryPrimitives.WriteInt64LittleEndian(Span(8), v);
        }

        public void Write(float v)
        {
            Write(BitConverter.SingleToInt32Bits(v));
        }

        public void Write(double v)
        {
            Write(BitConverter.DoubleToInt64Bits(v));
        }

        public void Write(string v)
        {
            if (v == null)
            {
                Write(-1);
                return;
            }

            var bytes = Encoding.UTF8.GetBytes(v);
            Write(bytes.Length);
            Write(bytes);
        }

        /// <summary>
        /// Raw bytes, no length prefix.
        /// </summary>
        public void Write(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return;

            bytes.AsSpan().CopyTo(Span(bytes.Length));
        }

        /// <summary>
        /// The id is the offset of the reserved bytes, which stay zero until Unreserve fills them.
        /// </summary>
        public int Reserve(int cnt)
        {
            var id = len;
            Span(cnt).Clear();
            return id;
        }

        public void Unreserve(int id, byte[] src)
        {
            if (id < 0 || id + src.Length > len)
                throw new ArgumentOutOfRangeException(nameof(id));

            Buffer.BlockCopy(src, 0, buf, id, src.Length);
        }

        public void BeginFrame()
        {
            frames.Push(Reserve(4));
        }

        public void EndFrame()
        {
            if (frames.Count == 0)
                throw new InvalidOperationException("EndFrame without BeginFrame");

            // The length counts the content only, not the 4 length bytes themselves.
            var id = frames.Pop();
            var size = new byte[4];
            BinaryPrimitives.WriteInt32LittleEndian(size, len - id - 4);
            Unreserve(id, size);
        }

        /// <summary>
        /// Grows the buffer as needed and hands out the next cnt bytes.
        /// </summary>
        private Span<byte> Span(int cnt)
        {
            if (len + cnt > buf.Length)
            {
                var size = buf.Length * 2;
                while (size < len + cnt)
                    size *= 2;
                Array.Resize(ref buf, size);
            }

            var span = new Span<byte>(buf, len, cnt);
            len += cnt;
            return span;
        }
    }
}
