/*
 * Gathers per-battle summary figures: damage per skill id, how long each enabled skill entry stays
 * enabled, potion totals, enemy kills and damage per buff id. OnBattleStart resets them. A damage
 * result aimed at an enemy of the player team goes to the buff bucket when its summary id is a
 * buff key, and to the skill entry otherwise. OnUpdate adds frame time to enabled entries.
 */
using System.Collections.Generic;
using Swift;

namespace Dradavio
{
    //战斗结算统计数据管理（战斗细节统计数据）
    public class BattleSummaryManager : Component, IUpdate
    {
        public class SkillSummaryInfo
        {
            public int id; //fullid
            public int damage;
            public int lv;
            public bool enable; //目前只记录上阵战宠的listskill
            public float time;

            /// <summary>
            /// enable starts false, so a new entry gathers no time until it is switched on.
            /// </summary>
            public SkillSummaryInfo(int _id, int _lv)
            {
                id = _id;
                lv = _lv;
            }
        }
        public Dictionary<int, SkillSummaryInfo> SkillInfoDic;
        public Dictionary<int, int> PotionInfoDic; //id-totalcount
        public int Killed { get; private set; }
        public Dictionary<int, int> BuffDamageDic { get; private set; }

        public override void Init()
        {
            base.Init();
            GameDriver.I.RegUpdate(this, true);
        }

        // 统计上阵的战宠cell被启用的时间
        public void OnUpdate(float deltaTime)
        {
            foreach (var kv in SkillInfoDic)
            {
                if (kv.Value.enable)
                    kv.Value.time += deltaTime;
            }
        }

        void OnBattleStart(MapRoomData roomData)
        {
            Killed = 0;
            SkillInfoDic.Clear();
            PotionInfoDic.Clear();
            foreach (var k in FC.DicKeyToArr(BuffDamageDic))
            {
                // Buff ids are kept with their totals set to zero, so the set of tracked buffs
                // carries over from one battle to the next.
                BuffDamageDic[k] = 0;
            }
        }

        private void OnExcuteDamageResult(DamageCalcResult r)
        {
            if (!Team.Player.IsEnemy(r.Damaged.Team))
            {
                return;
            }

            var bid = r.Wrap.summaryID;
            if (BuffDamageDic.ContainsKey(bid))
            {
                BuffDamageDic[bid] += r.Damage;
                return;
            }

            LogDamage(r.Wrap.summaryID, r.Damage);
        }

        private void LogDamage(int id, int v)
        {
            // Damage for an id with no registered entry is logged as an error and dropped; no
            // entry is created for it.
            if (!SkillInfoDic.ContainsKey(id))
            {
                //没有id的情况:类似洗涤 者(debuff), 吸精针(buff) 血祭(固定掉血)
                UnityEngine.Debug.LogError(string.Format("try log damage data from unregistered skill. id:{0}  ", id));
                return;
            }

            SkillInfoDic[id].damage += v;
        }

        void OnActorDied(Actor a)
        {
            if (Team.Player.IsEnemy(a.Team))
            {
                Killed++;
            }
        }
    }
}
