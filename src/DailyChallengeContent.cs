/*
 * Serializes one daily challenge entry, a date and three integer values, by syncing each field in
 * a fixed order between BeginSync and EndSync.
 */
using System;
using Swift;
using UnityEngine;

namespace Dradavio
{
    public class DailyChallengeContent : SerializableData
    {
        public DateTime DateTime;
        public int CharacterID;
        public int Buff;
        public int Debuff;

        protected override void Sync()
        {
            BeginSync();
            SyncDateTime(ref DateTime);
            SyncInt(ref CharacterID);
            SyncInt(ref Buff);
            SyncInt(ref Debuff);
            EndSync();
        }
    }
}
