/*
 * One weighted item row from CSV: up to four slots, each holding a ryuu value, a RyuuPart and a
 * weight, plus '&'-separated lists of prerequisite skills, prerequisite potions and characters.
 * Derived views are parsed once on first access and then cached, so later edits to the raw fields
 * do not show up in them.
 */
using System;
using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio
{
    public class CsvWeightItem : CsvBase
    {

        public int id;
        public ItemType type;
        public int ryuu0;
        public RyuuPart type0;
        public int weight0;
        public int ryuu1;
        public RyuuPart type1;
        public int weight1;
        public int ryuu2;
        public RyuuPart type2;
        public int weight2;
        public int ryuu3;
        public RyuuPart type3;
        public int weight3;
        public int initial;
        public string preskill = string.Empty;
        public string prepotion = string.Empty;
        public string character = string.Empty;

        #region 
        private List<(int, int, RyuuPart, int)> weights;
        /// <summary>
        /// Lists (row id, ryuu, part, weight) for each filled slot, treating ryuu 0 as empty. For
        /// example, ryuu0 5, ryuu1 0, ryuu2 8 and ryuu3 0 give two entries, for slots 0 and 2 in
        /// that order.
        /// </summary>
        public List<(int, int, RyuuPart, int)> Weights
        {
            get
            {
                if (weights == null)
                {
                    weights = new List<(int, int, RyuuPart, int)>();
                    if (ryuu0 != 0)
                    {
                        weights.Add((id, ryuu0, type0, weight0));
                    }
                    if (ryuu1 != 0)
                    {
                        weights.Add((id, ryuu1, type1, weight1));
                    }
                    if (ryuu2 != 0)
                    {
                        weights.Add((id, ryuu2, type2, weight2));
                    }
                    if (ryuu3 != 0)
                    {
                        weights.Add((id, ryuu3, type3, weight3));
                    }
                }
                return weights;
            }
        }

        private int[] preskills;
        /// <summary>
        /// Parsed from preskill on '&amp;' once. The returned array is the cached instance, so
        /// altering it alters every later read.
        /// </summary>
        public int[] PreSkills
        {
            get
            {
                if (preskills == null)
                {
                    preskills = preskill.SplitToIntArray('&');
                }
                return preskills;
            }
        }

        private int[] prepotions;
        public int[] PrePotions
        {
            get
            {
                if (prepotions == null)
                {
                    prepotions = prepotion.SplitToIntArray('&');
                }
                return prepotions;
            }
        }

        private HashSet<int> byCharacters;
        public HashSet<int> ByCharacters
        {
            get
            {
                if (byCharacters == null)
                {
                    byCharacters = new HashSet<int>((character.SplitToIntArray('&')));
                }
                return byCharacters;
            }
        }
        #endregion
        public int TotalWeight(Player p, Func<(int, int, RyuuPart, int), int> trans)
        {
            Debug.LogError("新技能");
            return 0;
        }

        /// <summary>
        /// Copies the raw fields and the entries of any.DataDic into a fresh CsvAny, so adding or
        /// replacing entries on the clone leaves the source untouched. The cached Weights,
        /// PreSkills, PrePotions and ByCharacters are not copied and are rebuilt on first access.
        /// </summary>
        public CsvWeightItem Clone()
        {
            CsvWeightItem item = new CsvWeightItem();
            item.id = id;
            item.type = type;
            item.preskill = preskill;
            item.prepotion = prepotion;
            item.ryuu0 = ryuu0;
            item.type0 = type0;
            item.weight0 = weight0;
            item.ryuu1 = ryuu1;
            item.type1 = type1;
            item.weight1 = weight1;
            item.ryuu2 = ryuu2;
            item.type2 = type2;
            item.weight2 = weight2;
            item.ryuu3 = ryuu3;
            item.type3 = type3;
            item.weight3 = weight3;
            item.initial = initial;
            item.character = character;
            item.any = new CsvAny();
            foreach (var it in any.DataDic)
            {
                item.any.DataDic[it.Key] = it.Value;
            }
            return item;
        }
    }
}
