/*
 * Extension methods on CsvSkill that fold potion modifier values into skill numbers: trap count,
 * durations, extra bullets and chains, the projectile cap and damage scales. Special entry
 * functions on the skill redirect ExButtle values: ExbulletToChain moves them into the chain
 * count, ExbulletToMaxBullet into the projectile cap, and either makes GetExtraBulletCount return
 * 0. PenetreAllEnemy zeroes extra chains. Entry and skill data come from CsvManager.Instance.
 */
using System;
using System.Collections.Generic;

namespace Dradavio
{
    public static class PotionAndSkillEx
    {
        public static int GetSkillPotionTrapCount(this CsvSkill csvSkill)
        {
            // Each value is truncated to int separately before summing, so 1.5 and 1.5 give 2, not
            // 3.
            return 0 + (int)csvSkill.GetPotionValueWithKey(PotionModifierEnum.TrapTeleport) + (int)csvSkill.GetPotionValueWithKey(PotionModifierEnum.MultiTrap);
        }

        /// <summary>
        /// Picks a base time by type from the duration column or a named int field, scaled by
        /// 1/1000 (2500 becomes 2.5); a missing field or an unlisted type leaves 0, which stays 0
        /// after scaling.
        /// </summary>
        public static float GetSkillPotionDuration(this CsvSkill csvSkill, SkillDurationType type, bool usePotionModifers)
        {
            float baseTime = 0;
            switch (type)
            {
                case SkillDurationType.normal:
                    baseTime = csvSkill.duration / 1000f;
                    break;
                case SkillDurationType.trap:
                    if (csvSkill.TryGetInt("trapduration", out int trapLast))
                    {
                        baseTime = trapLast / 1000f;
                    }
                    break;
                case SkillDurationType.summon:
                    if (csvSkill.TryGetInt("summonduration", out int summonLast))
                    {
                        baseTime = summonLast / 1000f;
                    }
                    break;
                case SkillDurationType.keep:
                    if(csvSkill.TryGetInt(SkillCsvAnyKey.KeepTime, out int keepTime))
                    {
                        baseTime = keepTime / 1000f;
                    }
                    break;
                default:
                    break;
            }
            // Callers that want the unmodified table value stop here.
            if(usePotionModifers == false)
            {
                return baseTime;
            }
            var modifiers = csvSkill.PotionModifiers(false);
            // Both duration scales add to one factor: base 2.5 with 0.2 and 0.1 gives 2.5 * 1.3 =
            // 3.25.
            var result = baseTime * (1 + modifiers.GetPotionValueWithKey(PotionModifierEnum.DurationScale) + modifiers.GetPotionValueWithKey(PotionModifierEnum.AbnormalDurationScale));
            // Only this one skill id gets the extra multiplier from its Ghost value, applied after
            // the other scales.
            if (csvSkill.id == 900601)
            {
                result *= 1 + csvSkill.GetPotionValueWithKey(PotionModifierEnum.Ghost);
            }
            return result;
        }

        public static int GetExtraBulletCount(this CsvSkill csvSkill, bool usePotion)
        {
            // The redirect checks run before the usePotion flag, so either redirect entry forces 0
            // regardless of it.
            if (csvSkill.CheckSpecicalEntryFunc(SpecicalEntryFuncEnum.ExbulletToChain))
            {
                return 0;
            }
            if (csvSkill.CheckSpecicalEntryFunc(SpecicalEntryFuncEnum.ExbulletToMaxBullet))
            {
                return 0;
            }
            if(!usePotion)
            {
                return 0;
            }
            return (int)csvSkill.GetPotionValueWithKey(PotionModifierEnum.ExButtle);
        }

        public static int GetExtraChainCount(this CsvSkill csvSkill)
        {
            // Skills carrying PenetreAllEnemy get no extra chains, even from ExbulletToChain.
            if(csvSkill.CheckSpecicalEntryFunc(SpecicalEntryFuncEnum.PenetreAllEnemy))
            {
                return 0;
            }

            // Rounds before casting, so 1.6 gives 2 where a plain cast would give 1; Math.Round
            // rounds halves to even, so 2.5 gives 2.
            int result = (int)Math.Round(csvSkill.GetPotionValueWithKey(PotionModifierEnum.ExChainTimes));
            // ExButtle is added once per matching entry, so two ExbulletToChain entries add it
            // twice.
            foreach (var entryId in csvSkill.Skill_Entrys)
            {
                if (CsvManager.Instance.GetCsvEntry(entryId).GetEntryFunc == SpecicalEntryFuncEnum.ExbulletToChain)
                {
                    result += (int)csvSkill.GetPotionValueWithKey(PotionModifierEnum.ExButtle);
                }
            }
            return result;
        }

        /// <summary>
        /// Starts from the table cap; with potion modifiers, each ExbulletToMaxBullet entry adds
        /// the truncated ExButtle value.
        /// </summary>
        public static int GetMaxProjectCout(this CsvSkill csvSkill, bool usePotionModifiers)
        {
            int max = csvSkill.maxProjectileCount;
            if (!usePotionModifiers)
            {
                return max;
            }
            foreach (var entryId in csvSkill.Skill_Entrys)
            {
                if (CsvManager.Instance.GetCsvEntry(entryId).GetEntryFunc == SpecicalEntryFuncEnum.ExbulletToMaxBullet)
                {
                    max += (int)csvSkill.GetPotionValueWithKey(PotionModifierEnum.ExButtle);
                }
            }
            return max;
        }

        /// <summary>
        /// Sums the skill's own DamageScale, the summon damage scale, and the DamageScale obtained
        /// through TagGetPotionValueFromTag for tag 10 and tag 2.
        /// </summary>
        public static float GetDamageAddScale(this CsvSkill csvSkill)
        {
            float value1 = csvSkill.GetPotionValueWithKey(PotionModifierEnum.DamageScale);
            float value2 = csvSkill.GetPotionValueWithKey(PotionModifierEnum.SummonDamgeScale);
            float value3 = csvSkill.TagGetPotionValueFromTag(10, 2, PotionModifierEnum.DamageScale, SpecicalEntryFuncEnum.ProjectDamageAddScaleToDotDamage);
            return value1 + value2 + value3;
        }

        /// <summary>
        /// Same three-part sum as GetDamageAddScale, using the efficiency modifiers.
        /// </summary>
        public static float GetDamageEffeiencesScale(this CsvSkill csvSkill)
        {
            var value1 = csvSkill.GetPotionValueWithKey(PotionModifierEnum.DamageEffeiencesScale);
            var value2 = csvSkill.GetPotionValueWithKey(PotionModifierEnum.SummonDamageEffeienceScale);
            var value3 = csvSkill.TagGetPotionValueFromTag(10, 2, PotionModifierEnum.DamageEffeiencesScale, SpecicalEntryFuncEnum.ProjectDamageAddScaleToDotDamage);
            var player = Player.GetPlayer();
            return value1 + value2 + value3;
        }

        /// <summary>
        /// Returns 0 unless the skill carries tag; otherwise it scans the big skill's entry lists
        /// and, at the first entry whose function matches funcEnum, reads the modifier from potion
        /// modifiers computed for byTag alone, then leaves both loops so the value is added at most
        /// once.
        /// </summary>
        private static float TagGetPotionValueFromTag(this CsvSkill csvSkill, int tag, int byTag, PotionModifierEnum modifierEnum, SpecicalEntryFuncEnum funcEnum)
        {
            float value = 0f;
            if (csvSkill.Tags.Contains(tag))
            {
                var csvSkillEntrys = CsvManager.Instance.GetSkillEntrys(csvSkill.bigskillname);
                bool hasFuncEntry = false;
                foreach (var key in csvSkillEntrys.Skill_Entrys_Dic.Keys)
                {
                    foreach (int id in csvSkillEntrys.Skill_Entrys_Dic[key])
                    {
                        if (CsvManager.Instance.GetCsvEntry(id).GetEntryFunc == funcEnum)
                        {
                            var modifiers = PotionUtils.PotionModifiers(csvSkill, new List<int>() { byTag }, true);
                            value += modifiers.GetPotionValueWithKey(modifierEnum);
                            hasFuncEntry = true;
                            break;
                        }
                    }

                    if (hasFuncEntry)
                    {
                        break;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Returns true at the first entry whose function matches; an empty entry list gives false.
        /// </summary>
        public static bool CheckSpecicalEntryFunc(this CsvSkill csvSkill, SpecicalEntryFuncEnum funcEnum)
        {
            foreach (var id in csvSkill.Skill_Entrys)
            {
                if (CsvManager.Instance.GetCsvEntry(id).GetEntryFunc == funcEnum)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
