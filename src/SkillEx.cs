/*
 * Extension helpers for skills and their table rows: bitmask tag tests, summon cleanup, cooldown
 * notification, and lookups that turn table rows into values. Potion modifier dictionaries come
 * from PotionUtils, either for one row or merged across all rows that share a bigskillname.
 * GetPotionValueWithKey prefers the player's cached dictionary before computing one. Level lookups
 * follow the level_up chain through CsvManager. GetSkillEntryIntValue maps a text key to a value,
 * converting table integers to display units and applying potion modifiers on request, and it
 * depends on GetCsvSkillValue, which returns 0 for a missing key.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

namespace Dradavio
{

    public static class SkillEx
    {
        /// <summary>
        /// True only when every bit set in tag is also set in skillTag. For example, skillTag 6
        /// (0b110) with tag 4 gives 6&amp;4=4, which is true, and with tag 5 gives 6&amp;5=4, which
        /// is false. A tag of 0 always matches.
        /// </summary>
        public static bool CheckSkillTagContains(this int skillTag, int tag)
        {
            return (skillTag & tag) == tag;
        }

        /// <summary>
        /// Returns a new wrap on each call. Hit position and direction are copied only when hitWrap
        /// is given; otherwise they stay as the wrap was constructed.
        /// </summary>
        public static ActorDynamicSkillDataWrap GetDynamicSkillDataWrap(this Skill s, SkillHitWrap hitWrap)
        {
            var wrap = new ActorDynamicSkillDataWrap();
            if (hitWrap != null)
            {
                wrap.pos = hitWrap.hitPos;
                wrap.dir = hitWrap.hitDir;
            }

            return wrap;
        }

        /// <summary>
        /// Removes the actor through ActorManager with the reason "SummonDuration". It then lowers
        /// the summoner's SummerCount only when a summoner is given and the actor is IsSummon, so
        /// non-summon actors leave the count untouched. The SummonDurationTaskID is cleared in
        /// every case.
        /// </summary>
        public static void RemoveSummonActor(this Skill creator, Actor summoner, Actor actor)
        {
            SingletonObj<ActorManager>.I.RemoveActor(actor, "SummonDuration");


            if (summoner != null)
            {
                if (actor.IsSummon)
                {
                    summoner.SummerCount--;
                }
            }

            actor.SummonDurationTaskID = null;
        }

        static StringBuilder SB = new StringBuilder();

        public static Pos GetNearbyPos(this MapActorSkill skill, float d)
        {
            return skill.Owner.GetNearbyPos(d);
        }

        /// <summary>
        /// Only MapActorSkill instances are handled; any other ICooldown returns without changing
        /// Ready.
        /// </summary>
        public static void OnExcuteCooldown(this ICooldown skill)
        {
            var mskill = skill as MapActorSkill;
            if (mskill == null) return;
            // Ready is cleared before the event fires, so listeners of NotifyActorSkillExcuted
            // already see the skill as not ready.
            skill.Ready = false;
            SingletonObj<EventHub>.I.NotifyActorSkillExcuted(mskill);
        }


        public static void OnTriggerCooldown(this ICooldown skill)
        {
        }

        /// <summary>
        /// With containSameBigName false, returns this row's modifiers alone. With true, it merges
        /// the modifiers of every row listed under the same bigskillname, keeping the larger value
        /// per key. For example, {k1: 0.1} and {k1: 0.2, k2: 0.05} merge to {k1: 0.2, k2: 0.05}.
        /// </summary>
        public static Dictionary<int, float> PotionModifiers(this CsvSkill csvSkill, bool containSameBigName)
        {
            var level = csvSkill.level;
            if (containSameBigName)
            {
                CsvSkillsEntry entrys = CsvManager.Instance.GetSkillEntrys(csvSkill.bigskillname);
                Dictionary<int, float> _dic = new Dictionary<int, float>();
                foreach (var tempid in entrys.Skill_Entrys_Dic.Keys)
                {
                    CsvSkill temp = CsvManager.Instance.GetActorSkill(tempid);
                    var t = PotionUtils.PotionModifiers(temp, temp.Tags, true);
                    foreach (var p in t.Keys)
                    {
                        if (_dic.TryGetValue(p, out var v))
                        {
                            _dic[p] = t[p] > v ? t[p] : v;
                        }
                        else
                        {
                            _dic[p] = t[p];
                        }
                    }
                }

                return _dic;
            }

            return PotionUtils.PotionModifiers(csvSkill, csvSkill.Tags, true);
        }

        /// <summary>
        /// Uses the player's cached dictionary for this row when present. On a miss it computes
        /// single-row modifiers, not merged by bigskillname, on every call, without storing them.
        /// </summary>
        public static float GetPotionValueWithKey(this CsvSkill csvSkill, PotionModifierEnum modifierEnum)
        {
            Dictionary<int, float> modifierDic = null;
            if (Player.GetPlayer().SkillPotionCacheDic.TryGetValue(csvSkill, out var tempDic))
            {
                modifierDic = tempDic;
            }
            else
            {
                modifierDic = csvSkill.PotionModifiers(false);
            }

            return PotionUtils.GetPotionValueWithKey(modifierDic, modifierEnum);
        }

        /// <summary>
        /// Walks up to addLV steps along the level_up chain and returns the id reached. The
        /// starting id comes back when addLV is 0 or negative, when a listener vetoes, or when the
        /// target's nonzero SkillMaxLevelLimit is already reached. A limit of 0 means no limit.
        /// </summary>
        public static int GetLevelSkillTidWithMaxLevelLimit(this CsvSkill csvSkill, int addLV, Actor target)
        {
            if (addLV == 0)
            {
                return csvSkill.id;
            }

            var canadd = true;
            // canadd starts true and is passed by ref, so any NotifyCheckSkillCanLevelUp listener
            // can set it false and block the level-up.
            SingletonObj<EventHub>.I.NotifyCheckSkillCanLevelUp(csvSkill, ref canadd);
            if (!canadd)
            {
                return csvSkill.id;
            }
            if (target != null && target.SkillMaxLevelLimit != 0 && csvSkill.level >= target.SkillMaxLevelLimit)
            {
                return csvSkill.id;
            }

            // Example: starting at level 1 with limit 3 and addLV 5, step one reaches level 2 and
            // step two reaches level 3 and breaks, so the level-3 id is returned. A level_up of 0
            // ends the chain early at the current row.
            for (int i = 0; i < addLV; i++)
            {
                int levelup = csvSkill.level_up;
                if (levelup == 0)
                {
                    return csvSkill.id;
                }
                csvSkill = CsvManager.Instance.GetActorSkill(levelup);
                if (target != null && target.SkillMaxLevelLimit != 0 && csvSkill.level >= target.SkillMaxLevelLimit)
                {
                    break;
                }
            }
            return csvSkill.id;
        }

        /// <summary>
        /// Uses the same chain walk as the method above, without the veto or level limit. For
        /// example, addLV 3 from a row whose level_up is Y, where Y's level_up is 0, returns Y's
        /// id.
        /// </summary>
        public static int GetLevelSkillTid(this CsvSkill csvSkill, int addLV)
        {
            if (addLV == 0)
            {
                return csvSkill.id;
            }
            for (int i = 0; i < addLV; i++)
            {
                int levelup = csvSkill.level_up;
                if (levelup == 0)
                {
                    return csvSkill.id;
                }
                csvSkill = CsvManager.Instance.GetActorSkill(levelup);
            }
            return csvSkill.id;
        }

        /// <summary>
        ///     获取技能的数据
        /// </summary>
        /// <param name="usePotionModifiers"> 是否考虑药水修饰</param>
        public static float GetSkillEntryIntValue(CsvSkill csv, string key, int entryid, bool usePotionModifiers)
        {
            // Filled from this row's own modifiers, not merged by bigskillname, only when
            // usePotionModifiers is true. The cases that read it do so only in that mode.
            Dictionary<int, float> modifierDic = new Dictionary<int, float>();
            if (usePotionModifiers)
            {
                modifierDic = csv.PotionModifiers(false);
            }

            // emitter stays null when emitterTid is 0. The bulletchargetime, scatterbulletcount,
            // chaintimes and penetretetimes cases read the emitter's projectile_default row
            // through it.
            CsvEmitter emitter = null;
            if (csv.emitterTid != 0)
            {
                emitter = CsvManager.Instance.GetCsvEmitter(csv.emitterTid);
            }

            try
            {
                switch (key)
                {
                    // Table damage is in hundredths. For example, 250 with a damage add of 0.2 and
                    // effectiveness of 0.1 gives 2.5 * 1.2 * 1.1 = 3.3 with modifiers, or 2.5
                    // without them.
                    case "damage":
                        return (usePotionModifiers == false)
                            ? csv.damage / 100f
                            : csv.damage / 100f * (1 + csv.GetDamageAddScale())*(1+csv.GetDamageEffeiencesScale());

                    case "perlayerdamageaddscale":
                        return csv.GetCsvSkillValue(SkillCsvAnyKey.PerLayerDamageAddScale, 1f, entryid);

                    case "perlayerrangeaddscale":
                        return csv.GetCsvSkillValue(SkillCsvAnyKey.PerLayerRangeAddScale, 1f, entryid);

                    case "perlayerspeedeaddscale":
                        var t = csv.GetCsvSkillValue(SkillCsvAnyKey.PerLayerSpeedeAddScale, 1f, entryid);
                        // A 0 result (missing or stored as 0) falls back to MoveUpScale, then
                        // AtkSpeedUpScale. When both exist, the attack-speed value wins because it
                        // is assigned last.
                        if (t == 0)
                        {
                            if (csv.TryGetInt(SkillCsvAnyKey.MoveUpScale, out var temp))
                            {
                                t = temp;
                            }

                            if (csv.TryGetInt(SkillCsvAnyKey.AtkSpeedUpScale, out var temp1))
                            {
                                t = temp1;
                            }
                        }

                        return t;
                    case "keeptime":
                        return csv.GetSkillPotionDuration(SkillDurationType.keep, usePotionModifiers);
                    // The duration type is picked in priority order: trap when CheckInt finds
                    // trapduration, else summon when it finds summonduration, else normal.
                    case "durationtime":
                        if (csv.CheckInt("trapduration"))
                        {
                            return csv.GetSkillPotionDuration(SkillDurationType.trap, usePotionModifiers);
                        }

                        if (csv.CheckInt("summonduration"))
                        {
                            return csv.GetSkillPotionDuration(SkillDurationType.summon, usePotionModifiers);
                        }

                        return csv.GetSkillPotionDuration(SkillDurationType.normal, usePotionModifiers);
 
                    case "perseconddamage": 
                        // Stored in hundredths. When it is 0 and atk_interval is nonzero, it is
                        // derived from damage per interval: damage 500 (5.0) over 500 ms (0.5 s)
                        // gives 10 per second. Potion scaling uses the same product as damage.
                        float res = csv.GetCsvSkillValue(SkillCsvAnyKey.PerSecondDamage, 100f, entryid);
                        if (res == 0)
                        {
                            if (csv.atk_interval != 0)
                            {
                                res = csv.damage / 100f / (csv.atk_interval / 1000f);
                            }
                        }

                        if (usePotionModifiers == false) return res;
                        return res * (1 + csv.GetDamageAddScale()) *(1+csv.GetDamageEffeiencesScale());

                    case "nextrangeaddscale":
                        return csv.GetCsvSkillValue("nextrangeaddscale", 1f, entryid);
                    case "nextdamageaddscale":
                        return csv.GetCsvSkillValue("nextdamageaddscale", 1f, entryid);

                    // cooldown is in milliseconds. With modifiers it is divided by 1 + CDScale, so
                    // 2000 ms with CDScale 0.25 gives 2 / 1.25 = 1.6 seconds.
                    case "cooldown":
                        if (usePotionModifiers == false)
                        {
                            return csv.cooldown / 1000f;
                        }
                        else
                        {
                            return csv.cooldown / 1000f / (1 + PotionUtils.GetPotionValueWithKey(modifierDic,PotionModifierEnum.CDScale));
                        }

                    case "addhp":
                        return csv.GetCsvSkillValue("addhp", 1f, entryid);

                    case "moveupscale":
                        return csv.GetCsvSkillValue(SkillCsvAnyKey.MoveUpScale, 1f, entryid);

                    case "excutehpscale":
                        return csv.GetCsvSkillValue("excutehpscale", 1f, entryid);

                    case "atkspeedupscale":
                        return csv.GetCsvSkillValue(SkillCsvAnyKey.AtkSpeedUpScale, 1f, entryid);

                    case "minhp":
                        return csv.GetCsvSkillValue("minhp", 1f, entryid);

                    // delaytime is divided by 1000, while the other direct lookups here use a
                    // scale of 1.
                    case "delaytime":
                        return csv.GetCsvSkillValue("delaytime", 1000f, entryid);
                    case "maxshd":
                        return csv.GetCsvSkillValue("maxshd", 1f, entryid);
                    case "addshd":
                        return csv.GetCsvSkillValue("addshd", 1f, entryid);
                    case "attackinterval":
                        return csv.atk_interval / 1000f;

                    case "maxaddlayer":
                        var maxAddLayerValue =
                            csv.GetCsvSkillValue(SkillCsvAnyKey.MaxAddLayer, 1f, entryid);
                        // A 0 here covers both a missing key and a stored 0; in either case the
                        // row's max_layer is used.
                        if (maxAddLayerValue == 0)
                        {
                            maxAddLayerValue = csv.max_layer;
                        }

                        return maxAddLayerValue;

                    case "projectiledamage2":
                        return csv.GetCsvSkillValue(SkillCsvAnyKey.Damage, 1f, entryid);

                    case "maxprojectilecount":
                        return csv.GetMaxProjectCout(usePotionModifiers);

                    case "projectilecount":
                        // 发射器配置为默认值，通过药水修饰
                        return CsvManager.Instance.GetCsvEmitter(csv.emitterTid).count +
                               csv.GetExtraBulletCount(usePotionModifiers);

                    case "bulletchargetime":
                        return CsvManager.Instance.GetCsvProjectile(emitter.projectile_default).charge_interval / 1000f;
                    case "scatterbulletcount":
                        return CsvManager.Instance.GetCsvProjectile(emitter.projectile_default).scattering_count;
                    // hit_radius is in hundredths: 150 gives 1.5, and with RangeScale 0.2 it gives
                    // 1.5 * 1.2 = 1.8.
                    case "range":
                        if (usePotionModifiers == false)
                        {
                            return csv.hit_radius / 100f;
                        }
                        else
                        {
                            return csv.hit_radius / 100f *
                                   (1 + PotionUtils.GetPotionValueWithKey(modifierDic,PotionModifierEnum.RangeScale));
                        }

                    // Chain and penetrate counts start from the emitter's default projectile row.
                    // With modifiers, extra chains or the ExPenetreteTimes potion value are added
                    // on top.
                    case "chaintimes":
                        if (usePotionModifiers == false)
                        {
                            return CsvManager.Instance.GetCsvProjectile(emitter.projectile_default).chain_count;
                        }
                        else
                        {
                            return CsvManager.Instance.GetCsvProjectile(emitter.projectile_default).chain_count +
                                   csv.GetExtraChainCount();
                        }

                    case "penetretetimes":
                        if (usePotionModifiers == false)
                        {
                            return CsvManager.Instance.GetCsvProjectile(emitter.projectile_default).penetrate_count;
                        }
                        else
                        {
                            return CsvManager.Instance.GetCsvProjectile(emitter.projectile_default).penetrate_count +
                                   PotionUtils.GetPotionValueWithKey(modifierDic, PotionModifierEnum.ExPenetreteTimes);
                        }

                    case "trapcount":
                        if (usePotionModifiers == false)
                        {
                            return csv.GetCsvSkillValue("trapcount", 1f, entryid);
                        }
                        else
                        {
                            return csv.GetCsvSkillValue("trapcount", 1f, entryid) +
                                   csv.GetSkillPotionTrapCount();
                        }

                    case "addscale":
                        return csv.GetCsvSkillValue("addscale", 1f, entryid);

                    case "triggercount":
                        return csv.GetCsvSkillValue("triggercount", 1f, entryid);
                    // Unknown keys are only logged; control then leaves the switch and the method
                    // returns 0.
                    default:
                        Debug.Log($"miss key {key}  skillid = {csv.id}   entryid = {entryid}");
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return 0;
        }

        /// <summary>
        /// Reads an integer column from this row and divides it by scale; for example, delaytime
        /// 1500 with scale 1000 gives 1.5. When the key is absent, it scans the rows under the same
        /// bigskillname and logs each row that has the key, but still returns 0. Callers therefore
        /// cannot tell a missing key from a stored 0.
        /// </summary>
        public static float GetCsvSkillValue(this CsvSkill csvSkill, string k, float scale, int entryid)
        {
            int val;
            if (csvSkill.TryGetInt(k, out val))
            {
                return val / scale;
            }

            CsvSkillsEntry entrys = CsvManager.Instance.GetSkillEntrys(csvSkill.bigskillname);
            foreach (var tempid in entrys.Skill_Entrys_Dic.Keys)
            {
                CsvSkill temp = CsvManager.Instance.GetActorSkill(tempid);
                if (temp.TryGetInt(k, out val))
                {
                    Debug.Log(string.Format("skill {0} 词条 {1} 找不到关键字 {2},尝试匹配技能id {3} ",
                        temp.base_id, entryid, k, temp.base_id));
                }
            }

            return 0;
        }
    }
}
