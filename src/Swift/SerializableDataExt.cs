namespace Swift
{
    public static class SerializableDataExt
    {
        /// <summary>
        /// A deep copy made by writing the object and reading it back, so it holds exactly what
        /// its Sync saves.
        /// </summary>
        public static T Clone<T>(this T data) where T : SerializableData, new()
        {
            if (data == null)
                return null;

            var w = new WriteBuffer();
            w.Write(data);
            return new RingBuffer(w.Data).Read<T>();
        }
    }
}
