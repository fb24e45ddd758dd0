/*
 * Term row keyed by tid; name and desc are fetched as localized text by tid on every read rather
 * than stored.
 */
using UnityEngine;

namespace Dradavio
{
    public class CsvTerm : CsvBase
    {
        public int tid;

        public string name {
            get {
                return CM.GetCsvLocalizeTerm(tid).GetContent("name");
            }
        }


        public string desc {
            get {
                return CM.GetCsvLocalizeTerm(tid).GetContent("desc");
            }
        }
        
    }

}
