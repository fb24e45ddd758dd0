/*
 * Serializable map layout: name, size, lighting colour and intensity, and the actor objects placed
 * on the map, decoded from bytes through RingBuffer.
 */
using System.Collections.Generic;
using Swift;

namespace Dradavio
{
    public class MapData : SerializableData
    {
        public string Name;
		#region 参数
		public int Width;
        public int Height;
        public float GL_R;
        public float GL_G;
        public float GL_B;
        public float GL_Intensity;
        #endregion
        public List<ActorObjInfo> ActorObjs = new List<ActorObjInfo>();

        public static MapData FromBytes(byte[] bs)
        {
            return new RingBuffer(bs).Read<MapData>();
        }

        /// <summary>
        /// Fields are synced in this fixed order, which defines the byte layout; reordering or
        /// inserting fields breaks existing map data.
        /// </summary>
        protected override void Sync()
        {
            BeginSync();
			SyncString(ref Name);
			this.SyncListObj(ref ActorObjs);
            SyncInt(ref Width);
            SyncInt(ref Height);
            SyncFloat(ref GL_R);
            SyncFloat(ref GL_G);
            SyncFloat(ref GL_B);
            SyncFloat(ref GL_Intensity);

            EndSync();
        }
    }
}
