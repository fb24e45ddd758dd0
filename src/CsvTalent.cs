/*
 * Talent row whose cost and value columns are '&'-joined ints, parsed lazily; the number of costs
 * sets the maximum level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Swift;

namespace Dradavio
{
    public class CsvTalent : CsvBase
    {
        public int id;

        public string name {
            get {
                return CM.GetCsvLocalizeTalent(id).GetContent("name");
            }
        }

    
        public string desc {
            get {
                return  CM.GetCsvLocalizeTalent(id).GetContent("desc");
            }
        }
        
        public string cost;

        public string value;

        List<int> cs;
        List<int> vs;
        /// <summary>
        /// The talent id doubles as its TalentType value.
        /// </summary>
        public TalentType type => (TalentType)id;

        /// <summary>
        /// With cost "10&amp;20&amp;40", the talent has 3 levels.
        /// </summary>
        public int max_level => Costs.Count;

        public List<int> Costs
        {
            get
            {
                if (cs == null)
                {
                    cs = cost.SplitToIntList('&');
                }
                return cs;
            }
        
        }
    
        public List<int> Values
        {
            get
            {
                if (vs == null)
                {
                    vs = value.SplitToIntList('&');
                }
                return vs;
            }
        }

        public string Desc(int lv)
        {
            // Fills sum1 with the value for the given level (0 at level 0) and value1 with the
            // first value. For Values [5, 10, 15] and lv 2, sum1 is 10 and value1 is 5.
            return StringFormat.Format(StringFormat.Format(desc, "sum1", lv == 0 ? 0 : Values[lv - 1]), "value1", Values[0]);
        }

        public string tags;
        List<int> tg;
        public List<int> Tags
        {
            get
            {
                if (tg != null)
                    return tg;
                // An empty tags column caches an empty list, and a non-numeric part makes
                // int.Parse throw.
                tg = new List<int>();
                if (!string.IsNullOrEmpty(tags))
                {
                    string[] tag = tags.Split('&');
                    tg = tag.Map(s => int.Parse(s)).ToList();
                }

                return tg;
            }
        }
    }

}
