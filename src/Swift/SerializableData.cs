using System;
using System.Collections.Generic;
using System.IO;

namespace Swift
{
    /// <summary>
    /// Base of the saved data classes. A subclass lists its fields once in Sync, between BeginSync
    /// and EndSync, with the Sync* calls below; the same Sync writes (Serialize) and reads
    /// (Deserialize), so the field order is the byte layout.
    /// BeginSync/EndSync frame the object with its length. A reader whose Sync lists more fields
    /// than an older file holds leaves the extra fields at the values the object was built with,
    /// and fields the reader does not list are skipped at EndSync.
    /// Objects, lists, arrays and dictionaries are written with a flag saying whether they are
    /// null; list, array and dictionary entries are written in order after an int count.
    /// </summary>
    public abstract class SerializableData : ISerializable
    {
        private const int MaxCount = 1 << 24;

        /// <summary>
        /// True inside Serialize, false inside Deserialize.
        /// </summary>
        protected bool IsWrite { get; private set; }

        /// <summary>
        /// The buffer being written; set only while Serialize runs.
        /// </summary>
        protected IWriteableBuffer W { get; private set; }

        /// <summary>
        /// The buffer being read; set only while Deserialize runs.
        /// </summary>
        protected IReadableBuffer R { get; private set; }

        public void Serialize(IWriteableBuffer w)
        {
            W = w;
            IsWrite = true;
            try
            {
                Sync();
            }
            finally
            {
                W = null;
                IsWrite = false;
            }
        }

        public void Deserialize(IReadableBuffer r)
        {
            R = r;
            IsWrite = false;
            try
            {
                Sync();
            }
            finally
            {
                R = null;
            }
        }

        protected virtual void Sync()
        {
        }

        protected void BeginSync()
        {
            if (IsWrite)
                W.BeginFrame();
            else
                R.BeginFrame();
        }

        protected void EndSync()
        {
            if (IsWrite)
                W.EndFrame();
            else
                R.EndFrame();
        }

        // Every Sync* read returns at once when the frame has ended, so a field missing from an
        // older file keeps its current value.

        protected void SyncBool(ref bool v)
        {
            if (IsWrite)
                W.Write(v);
            else if (!R.Ended)
                v = R.ReadBool();
        }

        protected void SyncInt(ref int v)
        {
            if (IsWrite)
                W.Write(v);
            else if (!R.Ended)
                v = R.ReadInt();
        }

        protected void SyncLong(ref long v)
        {
            if (IsWrite)
                W.Write(v);
            else if (!R.Ended)
                v = R.ReadLong();
        }

        protected void SyncFloat(ref float v)
        {
            if (IsWrite)
                W.Write(v);
            else if (!R.Ended)
                v = R.ReadFloat();
        }

        protected void SyncDouble(ref double v)
        {
            if (IsWrite)
                W.Write(v);
            else if (!R.Ended)
                v = R.ReadDouble();
        }

        protected void SyncString(ref string v)
        {
            if (IsWrite)
                W.Write(v);
            else if (!R.Ended)
                v = R.ReadString();
        }

        /// <summary>
        /// Stored as the enum's int value.
        /// </summary>
        protected void SyncEnum<TEnum>(ref TEnum v) where TEnum : struct, Enum
        {
            if (IsWrite)
                W.Write(Convert.ToInt32(v));
            else if (!R.Ended)
                v = (TEnum)Enum.ToObject(typeof(TEnum), R.ReadInt());
        }

        /// <summary>
        /// Stored with its Kind (DateTime.ToBinary).
        /// </summary>
        protected void SyncDateTime(ref DateTime v)
        {
            if (IsWrite)
                W.Write(v.ToBinary());
            else if (!R.Ended)
                v = DateTime.FromBinary(R.ReadLong());
        }

        protected void SyncKeyPairII(ref KeyValuePair<int, int> v)
        {
            if (IsWrite)
            {
                W.Write(v.Key);
                W.Write(v.Value);
            }
            else if (!R.Ended)
            {
                var k = R.ReadInt();
                v = new KeyValuePair<int, int>(k, R.ReadInt());
            }
        }

        protected void SyncListInt(ref List<int> v)
        {
            if (IsWrite)
            {
                if (WriteNullFlag(v))
                {
                    W.Write(v.Count);
                    foreach (var i in v)
                        W.Write(i);
                }
            }
            else if (!R.Ended)
            {
                if (!R.ReadBool())
                {
                    v = null;
                    return;
                }

                var cnt = ReadCount();
                v = new List<int>(cnt);
                for (int i = 0; i < cnt; i++)
                {
                    CheckNotEnded();
                    v.Add(R.ReadInt());
                }
            }
        }

        protected void SyncArrayString(ref string[] v)
        {
            if (IsWrite)
            {
                if (WriteNullFlag(v))
                {
                    W.Write(v.Length);
                    foreach (var s in v)
                        W.Write(s);
                }
            }
            else if (!R.Ended)
            {
                if (!R.ReadBool())
                {
                    v = null;
                    return;
                }

                var cnt = ReadCount();
                v = new string[cnt];
                for (int i = 0; i < cnt; i++)
                {
                    CheckNotEnded();
                    v[i] = R.ReadString();
                }
            }
        }

        protected void SyncDictII(ref Dictionary<int, int> v)
        {
            if (IsWrite)
            {
                if (WriteNullFlag(v))
                {
                    W.Write(v.Count);
                    foreach (var kv in v)
                    {
                        W.Write(kv.Key);
                        W.Write(kv.Value);
                    }
                }
            }
            else if (!R.Ended)
            {
                if (!R.ReadBool())
                {
                    v = null;
                    return;
                }

                var cnt = ReadCount();
                v = new Dictionary<int, int>(cnt);
                for (int i = 0; i < cnt; i++)
                {
                    CheckNotEnded();
                    var k = R.ReadInt();
                    v[k] = R.ReadInt();
                }
            }
        }

        /// <summary>
        /// A null object is stored as a flag only and read back as null.
        /// </summary>
        protected void SyncObj<T>(ref T v) where T : ISerializable, new()
        {
            if (IsWrite)
                WriteObj(v);
            else if (!R.Ended)
                v = ReadObj<T>();
        }

        protected void SyncListObj<T>(ref List<T> v) where T : ISerializable, new()
        {
            if (IsWrite)
                WriteList(v);
            else if (!R.Ended)
                v = ReadList<T>();
        }

        /// <summary>
        /// Null entries are kept in their places.
        /// </summary>
        protected void SyncArrayObj<T>(ref T[] v) where T : ISerializable, new()
        {
            if (IsWrite)
            {
                if (WriteNullFlag(v))
                {
                    W.Write(v.Length);
                    foreach (var o in v)
                        WriteObj(o);
                }
            }
            else if (!R.Ended)
            {
                if (!R.ReadBool())
                {
                    v = null;
                    return;
                }

                var cnt = ReadCount();
                v = new T[cnt];
                for (int i = 0; i < cnt; i++)
                {
                    CheckNotEnded();
                    v[i] = ReadObj<T>();
                }
            }
        }

        protected void SyncDictIObj<T>(ref Dictionary<int, T> v) where T : ISerializable, new()
        {
            if (IsWrite)
            {
                if (WriteNullFlag(v))
                {
                    W.Write(v.Count);
                    foreach (var kv in v)
                    {
                        W.Write(kv.Key);
                        WriteObj(kv.Value);
                    }
                }
            }
            else if (!R.Ended)
            {
                if (!R.ReadBool())
                {
                    v = null;
                    return;
                }

                var cnt = ReadCount();
                v = new Dictionary<int, T>(cnt);
                for (int i = 0; i < cnt; i++)
                {
                    CheckNotEnded();
                    var k = R.ReadInt();
                    v[k] = ReadObj<T>();
                }
            }
        }

        /// <summary>
        /// A null list as a value is kept as null.
        /// </summary>
        protected void SyncDictILObj<T>(ref Dictionary<int, List<T>> v) where T : ISerializable, new()
        {
            if (IsWrite)
            {
                if (WriteNullFlag(v))
                {
                    W.Write(v.Count);
                    foreach (var kv in v)
                    {
                        W.Write(kv.Key);
                        WriteList(kv.Value);
                    }
                }
            }
            else if (!R.Ended)
            {
                if (!R.ReadBool())
                {
                    v = null;
                    return;
                }

                var cnt = ReadCount();
                v = new Dictionary<int, List<T>>(cnt);
                for (int i = 0; i < cnt; i++)
                {
                    CheckNotEnded();
                    var k = R.ReadInt();
                    v[k] = ReadList<T>();
                }
            }
        }

        /// <summary>
        /// Writes whether o is there and answers the same.
        /// </summary>
        private bool WriteNullFlag(object o)
        {
            W.Write(o != null);
            return o != null;
        }

        private void WriteObj<T>(T o) where T : ISerializable
        {
            if (WriteNullFlag(o))
                o.Serialize(W);
        }

        private T ReadObj<T>() where T : ISerializable, new()
        {
            if (!R.ReadBool())
                return default;

            var o = new T();
            o.Deserialize(R);
            return o;
        }

        private void WriteList<T>(List<T> list) where T : ISerializable
        {
            if (WriteNullFlag(list))
            {
                W.Write(list.Count);
                foreach (var o in list)
                    WriteObj(o);
            }
        }

        private List<T> ReadList<T>() where T : ISerializable, new()
        {
            if (!R.ReadBool())
                return null;

            var cnt = ReadCount();
            var list = new List<T>(cnt);
            for (int i = 0; i < cnt; i++)
            {
                CheckNotEnded();
                list.Add(ReadObj<T>());
            }

            return list;
        }

        private int ReadCount()
        {
            // Every entry takes at least one byte; a count beyond any real save means the bytes are
            // not this layout, and is refused before anything is allocated for it.
            var cnt = R.ReadInt();
            if (cnt < 0 || cnt > MaxCount)
                throw new InvalidDataException("bad count " + cnt + " in " + GetType().Name);
            return cnt;
        }

        /// <summary>
        /// Every entry takes at least one byte, so a frame that ends inside a collection was cut or
        /// is not this layout.
        /// </summary>
        private void CheckNotEnded()
        {
            if (R.Ended)
                throw new InvalidDataException("data ends inside a collection of " + GetType().Name);
        }
    }
}
