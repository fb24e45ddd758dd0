/*
 * Serializable record of an actor id and a 2D position. Sync passes ID, then X, then Y between
 * BeginSync and EndSync, so that order fixes the layout of the synced data.
 */
using Swift;

namespace Dradavio
{
    public class ActorObjInfo : SerializableData
    {
        public int ID;
        public float X;
        public float Y;

        public ActorObjInfo()
        {
        }

        public ActorObjInfo(int id, float x, float y)
        {
            ID = id;
            X = x;
            Y = y;
        }

        protected override void Sync()
        {
            BeginSync();
            SyncInt(ref ID);
            SyncFloat(ref X);
            SyncFloat(ref Y);

            EndSync();
        }
    }
}
