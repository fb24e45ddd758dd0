/*
 * Holds the skill and potion ids paired with one entry, each split into a core list and a general
 * list.
 */
using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    ///  配套技能与药水
    /// </summary>
    public class CsvRyuuContent : CsvBase
    {
        public int id;
    
        public List<int> core_skills = new List<int>();
    
        public List<int> general_skills = new List<int>();

        /// <summary>
        /// Combined list built on the first read of skills, with core ids first and then general
        /// ids. It is never rebuilt, so later edits to either source list do not reach it.
        /// </summary>
        List<int> ss;
        public List<int> skills {
            get {
                if (ss == null)
                {
                    ss = new List<int>();
                    ss.AddRange(core_skills);
                    ss.AddRange(general_skills);
                }
                return  ss;
            }
        }

        public List<int> core_potions = new List<int>();
    
        public List<int> general_potions = new List<int>();

        /// <summary>
        /// Same one-time concatenation as ss, made from core_potions then general_potions.
        /// </summary>
        List<int> ps;

        public List<int> potoins
        {
            get
            {
                if (ps == null)
                {
                    ps = new List<int>();
                    ps.AddRange(core_potions);
                    ps.AddRange(general_potions);
                }
                return ps;
            }
        }

        /// <summary>
        /// Any ItemType other than Skill gets the potion list. The list returned is the field
        /// itself, so a caller that modifies it changes this row.
        /// </summary>
        public List<int> CoreContent(ItemType type)
        {
            if (type == ItemType.Skill)
            {
                return core_skills;
            }else
                return core_potions;
        }

        public List<int> GeneralContent(ItemType type)
        {
            if (type == ItemType.Skill)
            {
                return general_skills;
            }
            else
                return general_potions;
        }
    }
}
