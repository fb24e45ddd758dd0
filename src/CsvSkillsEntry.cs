/*
 * Collects skill-entry ids per skill and offers their combined list.
 */
using System.Collections.Generic;
using Swift;

namespace Dradavio
{
    public class CsvSkillsEntry : CsvBase
    {
        public Dictionary<int, List<int>> Skill_Entrys_Dic = new Dictionary<int, List<int>>();

        public int Tid;

        /// <summary>
        /// Only level-1 skills are recorded, and each skill id only once; repeated calls and other
        /// levels are ignored.
        /// </summary>
        public void AddSkill(CsvSkill csv) {
            if (Skill_Entrys_Dic.ContainsKey(csv.id)) return;
            if(csv.level !=1) return;
            if(csv.Skill_Entrys == null) return;
            Skill_Entrys_Dic.Add(csv.id, new List<int>( csv.Skill_Entrys ) );
        }
        List<int> entrys;
        /// <summary>
        /// Built once, from all recorded skills, through AddWithoutDuplicated. Skills added after
        /// the first read are not reflected.
        /// </summary>
        public List<int> GetEntrys {
            get {
                if (entrys != null) return entrys;
                entrys = new List<int>();
                foreach (var des in Skill_Entrys_Dic) {
                    foreach (var de in des.Value) {
                        entrys.AddWithoutDuplicated(de);
                    }
                }
                return entrys;
            }
        }


    }
}
