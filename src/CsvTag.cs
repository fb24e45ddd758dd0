/*
 * Tag row whose name is localized by tid on each read and whose '&'-joined modifier column is
 * parsed into an int array.
 */
using Swift;
using UnityEngine;

namespace Dradavio
{
    public class CsvTag : CsvBase
    {
        public int tid;
        public string name {
            get {
                return CM.GetCsvLocalizeTag(this.tid).GetContent("name");
            }
        }

        
        public string  modifier;
        public bool hidedesc;
        
        int[] modifiers;


        public int[] Modifiers {
            get {
                // Parsed on first read and cached after that.
                if (modifiers == null)
                    modifiers = modifier.SplitToIntArray('&');
                return modifiers;
            }
        }
    }
}
