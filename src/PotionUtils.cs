/*
 * Builds and reshapes the modifier dictionaries that potions give a skill, keyed by modifier id
 * with percent values. PotionModifiers sums each potion's modifiers for the skill's tags, applies
 * fixed key and tag rules, runs the potion-effect pass, and caches the result per skill on the
 * player. The effect pass calls PotionModifiers again with changed tags and dealPotionEffect set
 * to false, which stops further recursion. The other helpers map between modifier and talent
 * enums, scale talent values, collect modifier ids from tags and add values into dictionaries.
 */
using System;
using System.Collections.Generic;
using Swift;

namespace Dradavio
{
    public static class PotionUtils
    {
        /// <summary>
        /// A missing key reads as 0; a stored 35 returns 0.35.
        /// </summary>
        public static float GetPotionValueWithKey(this Dictionary<int,float> dic, PotionModifierEnum modifierEnum)
        {
            float v;
            dic.TryGetValue((int) modifierEnum, out v);
            return v / 100f;
        }
        /// <summary>
        /// Covers ten modifiers. Anything else returns false with the out value left at
        /// AbnomalProbability, so callers must check the result.
        /// </summary>
        public static bool PotionEnumToTalentType(PotionModifierEnum modifierEnum , out TalentType TalentType)
        {
            TalentType = TalentType.AbnomalProbability;
            switch (modifierEnum)
            {
                case PotionModifierEnum.AtkSpeedScale:
                    TalentType = TalentType.AttackSpeed;
                    return true;
                case PotionModifierEnum.CDScale:
                    TalentType = TalentType.Cooldown;
                    return true;
                case PotionModifierEnum.ExButtle:
                    TalentType = TalentType.ExtraProjectileNum;
                    return true;
                case PotionModifierEnum.DamageScale:
                    TalentType = TalentType.PlayerDamage;
                    return true;
                case PotionModifierEnum.SummonDamgeScale:
                    TalentType = TalentType.SummonDamage;
                    return true;
                case PotionModifierEnum.CirtProbality:
                    TalentType = TalentType.CriticalProbability;
                    return true;
                case PotionModifierEnum.CritDamageScale:
                    TalentType = TalentType.CriticalDamage;
                    return true;
                case PotionModifierEnum.Abnormalprobability:
                    TalentType = TalentType.AbnomalProbability;
                    return true;
                case PotionModifierEnum.RangeScale:
                    TalentType = TalentType.AreaRange;
                    return true;
                case PotionModifierEnum.Enlighten:
                    TalentType = TalentType.SkillInitialLevel;
                    return true;
 
            }

            return false;
        }
        /// <summary>
        /// Inverse of PotionEnumToTalentType for the same ten pairs. On false, the out value is
        /// AbnormalDurationScale.
        /// </summary>
        public static bool TalentTypeToPotionEnum(TalentType talentType , out PotionModifierEnum modifierEnum)
        {
            modifierEnum = PotionModifierEnum.AbnormalDurationScale;
            switch (talentType)
            {
                case TalentType.AttackSpeed:
                    modifierEnum = PotionModifierEnum.AtkSpeedScale;
                    return true;
                case TalentType.Cooldown:
                    modifierEnum = PotionModifierEnum.CDScale;
                    return true;
                case TalentType.ExtraProjectileNum:
                    modifierEnum = PotionModifierEnum.ExButtle;
                    return true;
                case TalentType.PlayerDamage:
                    modifierEnum = PotionModifierEnum.DamageScale;
                    return true;
                case TalentType.SummonDamage:
                    modifierEnum = PotionModifierEnum.SummonDamgeScale;
                    return true;
                case TalentType.CriticalProbability:
                    modifierEnum = PotionModifierEnum.CirtProbality;
                    return true;
                case TalentType.CriticalDamage:
                    modifierEnum = PotionModifierEnum.CritDamageScale;
                    return true;
                case TalentType.AbnomalProbability:
                    modifierEnum = PotionModifierEnum.Abnormalprobability;
                    return true;
                case TalentType.AreaRange:
                    modifierEnum = PotionModifierEnum.RangeScale;
                    return true;
                case TalentType.SkillInitialLevel:
                    modifierEnum = PotionModifierEnum.Enlighten;
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Only ExtraProjectileNum is scaled, so 2 becomes 200. Every other type, listed or not,
        /// returns v unchanged.
        /// </summary>
        public static int TalentValueToPotionValue(TalentType talentType , int v)
        {
            switch (talentType)
            {

                case TalentType.ExtraProjectileNum:
                    v *= 100;
                    break;
                case TalentType.MaxHp:
                case TalentType.AttackSpeed:
                case TalentType.Cooldown:
                case TalentType.ExtraSkillSelection:
                case TalentType.ExtraPotionSelection:
                case TalentType.SkillRerollCostReduce:
                case TalentType.PotionRerollCostReduce:
                case TalentType.PlayerDamage:
                case TalentType.SummonDamage:
                case TalentType.MoveSpeed:
                case TalentType.CriticalProbability:
                case TalentType.CriticalDamage:
                case TalentType.AbnomalProbability:
                case TalentType.AreaRange:
                case TalentType.RebornTimes:
                case TalentType.InitialShield:
                case TalentType.SkillInitialLevel:
                case TalentType.BronzeChestDropProbability:
                case TalentType.ExtraTechPointOnGiveUpReward:
                case TalentType.ExtraSkillLevelUpProbability:
                case TalentType.BossClone:
                case TalentType.GainCellNumPromote:

                    break;
            }

            return v;
        }
        /// <summary>
        /// Gathers each tag's CsvTag modifier ids through AddWithoutDuplicated, in tag order.
        /// </summary>
        public static List<int> Modifiers(IList<int> tags)
        {
            var dic = new List<int>();
            foreach (int tag in tags)
            {
                var csvTag = CsvManager.Instance.GetCsvTag(tag);
                foreach (int id in csvTag.Modifiers)
                {
                    dic.AddWithoutDuplicated((int) id);
                }
            }
            return dic;
        }

        public static Dictionary<int, float> TalentModifiers(IList<int> tags)
        {
            return null;
        }

        public static Dictionary<int, float> ExperimentModifiers(IList<int> tags)
        {
            return null;
        }

        /// <summary>
        /// Edits dic in place. With CritTransToDamageEfficiency, {16: 10, 2: 5} becomes {2: 15},
        /// and a lone 16: 10 becomes 2: 10.
        /// </summary>
        public static void SkillEffectModifiers(CsvSkill skill, Dictionary<int, float> dic)
        {
            if (skill.CheckSpecicalEntryFunc(SpecicalEntryFuncEnum.CritTransToDamageEfficiency))
            {
                var critprobality = 16;
                var critEfficiency = 2;
                if (dic.TryGetValue(critprobality, out float cp))
                {
                    if (dic.ContainsKey(critEfficiency))
                    {
                        dic[critEfficiency] += cp;
                    }
                    else
                    {
                        dic[critEfficiency] = cp;
                    }
                    dic.Remove(critprobality);
                }
            }
            
        }
        
        public static Dictionary<int, float> PotionModifiers(CsvSkill skill,
            IList<int> tg,bool dealPotionEffect = true /* 正式调用为true,内部递归调用为false */)
        {
            // A cache hit skips all computation but still raises the usage event with the cached
            // dictionary.
            if (Player.GetPlayer().SkillPotionCacheDic.TryGetValue(skill,out  var cacheDic))
            {
                SingletonObj<EventHub>.I.NotifyOnUsePotionModifiers(skill, cacheDic);
                return cacheDic;
            }
            var dic = new Dictionary<int, float>();
            for (int i = 0; i < Player.GetPlayer().Potions.Count; i++)
            {
                var p = Player.GetPlayer().Potions[i];
                var tdic = p.GetModifiersWithTags(tg);
    
                // Keeps the dictionary AddDic returns, so each potion's values are merged in turn.
                dic = dic.AddDic(tdic);
            }


            var pt = TalentModifiers(tg);
            dic = dic.AddDic(pt);

            var pe = ExperimentModifiers(tg);
            dic = dic.AddDic(pe);

            SkillEffectModifiers(skill, dic);
            
            // These tag rules run after the crit transfer: tag 10 drops key 11, and a positive key
            // 1063 drops key 4.
            if (tg.Contains(10))
            {
                dic.Remove(11);
            }
            if (dic.TryGetValue(1063, out float apt) && apt>0)
            {
                dic.Remove(4);
            }

            // Recursive calls pass false here, so the effect pass runs once per top-level call.
            if (dealPotionEffect)
            {
                dic =  PotionModifiersWithPotionEffectPart(skill, tg, dic);
            }
            

            // Written after the effect pass, so this replaces anything a nested call stored for
            // the same skill.
            Player.GetPlayer().SkillPotionCacheDic[skill] = dic;
            SingletonObj<EventHub>.I.NotifyOnUsePotionModifiers(skill, dic);
            return dic;
        }

        /// <summary>
        /// Applies cross-potion rules to mdic using the caller's tags, then returns that same
        /// dictionary.
        /// </summary>
        static Dictionary<int,float> PotionModifiersWithPotionEffectPart(CsvSkill csvSkill ,IList<int> tg,Dictionary<int,float> mdic)
        {
            var potions = Player.GetPlayer().Potions;
            if (mdic.TryGetValue(1053, out var sp))  // 偷袭者发射物
            {
                if (tg.Contains(1))
                {
                    // For a tag-1 skill, keys 1 and 4 from each potion's ProjectileTag modifiers
                    // overwrite mdic as value × sp, for example 20 × 0.5 = 10. A later potion
                    // replaces the value set by an earlier one.
                    foreach (var p in potions)
                    {
                        var tdic = p.GetModifiersWithTags(SneakAttack.ProjectileTag);
                        foreach (KeyValuePair<int,float> kp in tdic)
                        {
                            if (kp.Key == 1 || kp.Key == 4)
                            {
                                mdic[kp.Key] = kp.Value * sp;
                            }
                        }
                    }
                }
            }
            
 
            // When tag 12 is present, key 11 is removed. Otherwise, for a tag-3 skill, key 11 from
            // a recomputation with tag 3 swapped for 12 is added to Abnormalprobability.
            if (mdic.ContainsKey(1059) )
            {
                var n = 11;
                var newTags = new List<int>(tg);
                if (tg.Contains(12))
                {
                    mdic.Remove(n);
                }
                else if (tg.Contains(3))
                {
                    newTags.Remove(3);
                    newTags.Add(12);
                    var temp = PotionModifiers(csvSkill, newTags, false);  // 使用递归先计算效果词条
                    if (temp.TryGetValue(n, out float sn))
                    {
                        mdic.AddPotionDicValue(PotionModifierEnum.Abnormalprobability, sn);
                    }
                }
            }

            if (mdic.ContainsKey(1058))
            {
 
                var n1 = 13;
                var n2 = 14;
                var n3 = 15;

                // Only for tag-12 skills: the tags are recomputed with 12 replaced by 3, 1 and 11.
                // That result's keys 13, 14 and 15 are added to DamageScale, DamageEffeiencesScale
                // and AtkSpeedScale.
                if (tg.Contains(12))
                {
                    var newTags = new List<int>(tg);
                    newTags.Remove(12);
                    newTags.Add(3);
                    newTags.Add(1);
                    newTags.Add(11);
                    var temp = PotionModifiers(csvSkill, newTags, false);  // 使用递归先计算效果词条
                    if (temp.TryGetValue(n1, out float s1))
                    {
                        mdic.AddPotionDicValue(PotionModifierEnum.DamageScale, s1);
                    }
                    
                    if (temp.TryGetValue(n2, out float s2))
                    {
                        mdic.AddPotionDicValue(PotionModifierEnum.DamageEffeiencesScale, s2);
                    }
                    
                    if (temp.TryGetValue(n3, out float s3))
                    {
                        mdic.AddPotionDicValue(PotionModifierEnum.AtkSpeedScale, s3);
                    }

                }
                
            }
            
            
            return mdic;
        }
        
        /// <summary>
        /// Adds v to an existing entry or inserts it, so adding 10 then 5 gives 15.
        /// </summary>
        static void AddPotionDicValue(this Dictionary<int, float> dic,  PotionModifierEnum modifierEnum,float v)
        {
            var n = (int) modifierEnum;
            if (dic.ContainsKey(n))
            {
                dic[n] += v;
            }
            else
            {
                dic[n] = v;
            }
        }

        /// <summary>
        /// Same collection as Modifiers, written as an extension on the tag list.
        /// </summary>
        public static List<int> GetModifiersFromTag(this IList<int> tags)
        {
            var dic = new List<int>();
            foreach (int tag in tags)
            {
                var csvTag = CsvManager.Instance.GetCsvTag(tag);
                foreach (int id in csvTag.Modifiers)
                {
                    dic.AddWithoutDuplicated((int) id);
                }
            }

            return dic;
        }

        /// <summary>
        /// Same add-or-insert as AddPotionDicValue, but with a raw modifier id.
        /// </summary>
        public static void AddModifiers(this Dictionary<int, float> dic, int modifier, float v)
        {
            if (dic.ContainsKey(modifier))
            {
                dic[modifier] += v;
            }
            else
            {
                dic[modifier] = v;
            }
        }
    }
}
