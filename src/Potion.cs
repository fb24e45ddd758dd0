/*
 * Base class for potions: it loads its table row by id, keeps a stack count starting at 1, and
 * turns the row's modifier entries into numbers for the player and for skills. PotionManager calls
 * EffectOnAdd and then OnAttach on a first add, and AddCount on later stacks, which reapplies
 * EffectOnAdd. OnAttach and OnDetach register and unregister the potion for GameDriver updates.
 * Subclasses override EffectOnAdd, CanAdd, the attach hooks and OnUpdate, and can scale values
 * through ExAddPotionValueScale.
 */
using Swift;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dradavio
{
    public abstract class Potion : IUpdate
    {
        public Potion(int id)
        {
            Csv = CsvManager.Instance.GetCsvPotion(id);
            Count = 1;
        }

        public CsvPotion Csv { get; private set;}

        public int Count { get; private set; }

        /// <summary>
        /// No owner is stored per instance; every potion reports the current player as its owner.
        /// </summary>
        public Actor Owner
        {
            get
            {
                return Player.GetPlayer();
            }
        }

        /// <summary>
        /// Increments first, then reapplies the add effect, so additive effects stack once per add
        /// rather than being rescaled by Count.
        /// </summary>
        public void AddCount()
        {
            Count += 1;
            EffectOnAdd();
        }

        public virtual void EffectOnAdd()
        {
            // Treats the summed PlayerMoveSpeedAddScale entries as a percentage: entries totalling
            // 10 with the default scale of 1 add 0.1.
            Owner.ExtraSpeedAddScale += GetPotionModifierValue((int)PotionModifierEnum.PlayerMoveSpeedAddScale) / 100f * ExAddPotionValueScale(PotionModifierEnum.PlayerMoveSpeedAddScale, null);
        }


        /// <summary>
        /// Sums every entry with that modifier id, ignoring tags and Count; returns 0 when none
        /// match.
        /// </summary>
        protected float GetPotionModifierValue(int modifier)
        {
            float value = 0;
            foreach (var item in Csv.ModifierInfos)
            {
                if (item.modifier == modifier)
                {
                    value += item.value;
                }
            }
            return value;
        }

        public virtual bool CanAdd {
            get 
            {
                return true;
            }
        }


        public virtual void OnAttach() 
        {
            GameDriver.I.RegUpdate(this, true);
        }

        public virtual void OnDetach() 
        {
            GameDriver.I.RegUpdate(this, false);
        }

        /// <summary>
        /// An entry qualifies if its modifier is in the set derived from the tags or is marked
        /// spicial, then it must pass its tag check, and every OrTags group must share at least one
        /// tag with the given tags. Its value is multiplied by Count and the scale, e.g. 5 with
        /// Count 3 gives 15; a later entry with the same modifier overwrites an earlier one.
        /// </summary>
        public Dictionary<int, float> GetModifiersWithTags(IList<int> tags)
        {
            var modifiers = PotionUtils.GetModifiersFromTag(tags);
            Dictionary<int, float> result = new();
            foreach (var modifierInfo in Csv.ModifierInfos)
            {
                if (modifiers.Contains(modifierInfo.modifier) || CsvManager.Instance.GetCsvPotionModifier(modifierInfo.modifier).spicial)
                {
                    bool suc = true;
                    // Entries without tags skip this check; otherwise the entry is dropped when
                    // FC.Contains returns false.
                    if (modifierInfo.tags != null && modifierInfo.tags.Count > 0 && !FC.Contains(tags, modifierInfo.tags))
                    {
                        suc = false;
                    }
                    if (suc)
                    {
                        if (modifierInfo.OrTags != null)
                        {
                            foreach (var item in modifierInfo.OrTags)
                            {
                                // One OrTags group with no overlap is enough to reject the whole
                                // entry.
                                if (item.Intersect(tags).Count() == 0)
                                {
                                    suc = false;
                                    break;
                                }
                            }
                        }
                        
                        if (suc)
                        {
                            result[modifierInfo.modifier] = modifierInfo.value * Count * ExAddPotionValueScale((PotionModifierEnum)modifierInfo.modifier, tags);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Defaults to 1; overrides can weight a modifier, optionally per tag list, which may be
        /// null when called from EffectOnAdd.
        /// </summary>
        public virtual float ExAddPotionValueScale(PotionModifierEnum modifierEnum, IList<int> tags)
        {
            return 1;
        }

        public virtual void OnUpdate(float deltaTime)
        { 
        }

        public override string ToString()
        {
            return $"id: {Csv.tid} name: {Csv.debugName} count:{Count} hashcode:{GetHashCode()}";
        }

        public string ToString(string format)
        {
            if (format == "log" || format == "LOG" || format == "L" || format == "l")
            {
                return $"id: {Csv.tid} name: {Csv.debugName} count:{Count}";
            }
            return ToString();
        }
    }
}
