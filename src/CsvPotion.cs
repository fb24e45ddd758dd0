/*
 * Turns a potion row's five modifier/value/tag column groups into PotionModifierInfo objects and
 * builds the potion's localized description from them. ModifierInfos is built once on first read
 * and skips slots whose modifier is 0. DescString feeds those values into the localized desc text
 * and caches the result until the language-change event clears it. Name, description and tips are
 * not stored; they are looked up by tid on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SuperTiled2Unity;
using Swift;
using UnityEngine;

namespace Dradavio
{

    /// <summary>
    /// Shared shape of a parsed modifier: its id, the scaled value, ids from the '&amp;'-joined tag
    /// text in tags, and '|'-joined groups in OrTags.
    /// </summary>
    public class BasePotionModifierInfo
    {
        public int modifier;
        public float value;
        public List<int> tags;
        public List<int[]> OrTags;
    }




    public class PotionModifierInfo : BasePotionModifierInfo
    {
        public PotionModifierInfo(int m, int v, string ts)
        {
            this.modifier = m;
            var cm = CsvManager.Instance.GetCsvPotionModifier(m);
            // The raw integer is divided by the modifier's exscale when that is nonzero. For
            // example, 150 with exscale 100 becomes 1.5, while exscale 0 keeps 150.
            this.value = v;
        
            if(cm.exscale!=0)
             this.value/=cm.exscale;


            // Tag text containing '|' fills OrTags; if it also contains '&', tags is filled as
            // well. For example, "3&(5|6)" gives tags [3] and OrTags [[5,6]], because each
            // non-integer part loses its first and last character before the '|' split.
            if (ts.Contains("|"))
            {
                this.OrTags = new List<int[]>();
                if (ts.Contains("&"))
                {
                    this.tags = new List<int>();
                    var s1 = ts.Split('&');
                    foreach (var s2 in s1)
                    {
                        if (int.TryParse(s2, out int n))
                        {
                            this.tags.Add(n);
                        }
                        else
                        {

                            // A part shorter than two characters is only logged; the Substring
                            // call below still runs on it.
                            if(s2.Length <2)
                                Debug.Log("error type at potion tag " +ts+"  " + s2);
                            var s3 = s2.Substring(1,s2.Length-2);
                    
                            this.OrTags.Add(s3.SplitToIntArray('|'));
                        }
                    }
                }
                else
                {
                    // With '|' but no '&', the whole string is one group, so "(5|6)" gives OrTags
                    // [[5,6]] and tags stays null.
                    var s2 = ts.Substring(1, ts.Length - 2);
                    
                    this.OrTags.Add(s2.SplitToIntArray('|'));
                }  
            }
            else
            {
                // Without '|', only tags is set and OrTags stays null.
                this.tags = ts.SplitToIntArray('&').ToList();
            }
        }
    }

    public class CsvPotion : CsvBase
    {
        public int tid;
        public string script;

        public string name
        {
            get { return CM.GetCsvLocalizePotion(tid).GetContent("name"); }
        }
        
        public string debugName
        {
            // Always requests the Chinese_Simplified text, whatever the current language is.
            get { return CM.GetCsvLocalizePotion(tid).GetContent("name",GameLanguage.Chinese_Simplified); }
        }

        public string desc
        {
            get { return CM.GetCsvLocalizePotion(tid).GetContent("desc"); }
        }

        public string select_tips
        {
            get { return CM.GetCsvLocalizePotion(tid).GetContent("select_tips"); }
        }

        public PotionType type;
        public string icon;
        public bool stackable;
        public int modifier0;
        public int value0;
        public string tags0;

        public int modifier1;
        public int value1;
        public string tags1;

        public int modifier2;
        public int value2;
        public string tags2;

        public int modifier3;
        public int value3;
        public string tags3;

        public int modifier4;
        public int value4;
        public string tags4;
    
    
        List<PotionModifierInfo> modifierInfos;

        /// <summary>
        /// Built once, and slots whose modifier is 0 are skipped. With modifier0 = 0 and modifier1
        /// = 7, the list's index 0 comes from slot 1.
        /// </summary>
        public List<PotionModifierInfo> ModifierInfos
        {
            get
            {
                if (modifierInfos == null)
                {
                    modifierInfos = new List<PotionModifierInfo>();
                    if (this.modifier0 != 0)
                    {
                        modifierInfos.Add(new PotionModifierInfo(this.modifier0, this.value0, this.tags0));
                    }
                    if (this.modifier1 != 0)
                    {
                        modifierInfos.Add(new PotionModifierInfo(this.modifier1, this.value1, this.tags1));
                    }
                    if (this.modifier2 != 0)
                    {
                        modifierInfos.Add(new PotionModifierInfo(this.modifier2, this.value2, this.tags2));
                    }
                    if (this.modifier3 != 0)
                    {
                        modifierInfos.Add(new PotionModifierInfo(this.modifier3, this.value3, this.tags3));
                    }
                    if (this.modifier4 != 0)
                    {
                        modifierInfos.Add(new PotionModifierInfo(this.modifier4, this.value4, this.tags4));
                    }
                }
                return modifierInfos;
            }
        }
    
       /// <summary>
       /// Each row subscribes to the language event, so DescString is rebuilt in the new language
       /// on its next read.
       /// </summary>
       public CsvPotion() {
           SingletonObj<EventHub>.I.OnSetLanguage += x => {
               descString = null;
           };
       }

        string descString;
        public string DescString
        {
            get
            {
                if (descString == null)
                {
               
                    descString = this.desc;
                    // Placeholders are keyed by list position, not slot number, so "v0" gets the
                    // first nonzero slot. Each value is truncated to int before being passed, so
                    // 1.5 is passed as 1.
                    for(int i=0;i<ModifierInfos.Count;i++)
                    {
                        var key = "v"+i;
                        descString = StringFormat.Format(descString, key, (int)ModifierInfos[i].value);
                    }
                }
                return descString;
            }
        }
        


    }
}
