/*
 * Persistent counters for achievements. Each stat holds an integer total and a list of ints, is
 * built by reflection from its DataStatType, and is written and read through Sync. Subclasses
 * override AddListValue to filter which IDs may enter the list.
 */
using Swift;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio.Achievement {
    public abstract class DataStat : SerializableData {
        public DataStatType Type;

        public int Value;
        public List<int> ValueList = new List<int>();

        public DataStat() {
        }

        public void Init(DataStatType type) {
            Type = type;
        }

        public static DataStat Create(DataStatType type) {
            // The class name is the enum name plus "Stat", so BossKilled maps to BossKilledStat.
            // An enum value with no matching class logs and yields null.
            var t = System.Type.GetType("Dradavio.Achievement." + type.ToString() + "Stat");
            if (t == null) {
                Debug.Log("type doesn't exist : " + type.ToString());
                return null;
            }
            var constructor = t.GetConstructor(new System.Type[0]);
            var stat = constructor.Invoke(new object[0]) as DataStat;
            stat.Init(type);
            return stat;
        }

        public virtual void AddValue(int i) {
            Value += i;
        }

        public virtual void AddListValue(int i) {
            ValueList.Add(i);
        }

        protected override void Sync() {
            BeginSync();
            // Field order here is the save format, so reading and writing stay in step only while
            // this order holds.
            this.SyncEnum(ref Type);
            SyncInt(ref Value);
            SyncListInt(ref ValueList);
            EndSync();
        }
    }

    public class BossKilledStat : DataStat {
    }

    public class MonsterKilledStat : DataStat {
    }

    public class CharacterClearGameStat : DataStat {
        public override void AddListValue(int i) {
            var player = Player.GetPlayer();
            // The list works as a set of IDs. An ID is recorded once, and only while a player
            // exists and the difficulty is One or above.
            if (ValueList.Contains(i) || player == null || player.PlayerGameData.Difficulty < Difficulty.One) return;
            ValueList.Add(i);
        }
    }

    public class LootCellStat : DataStat {
    }

    public class CharacterClearGameDifficutlyFiveStat : DataStat {
        public override void AddListValue(int i) {
            var player = Player.GetPlayer();
            // Same filter, except that only a game at exactly difficulty Five counts.
            if (ValueList.Contains(i) || player == null || player.PlayerGameData.Difficulty != Difficulty.Five) return;
            ValueList.Add(i);
        }
    }
}
