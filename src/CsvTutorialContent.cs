/*
 * Tutorial page row: type holds Image or Ani, and res and content are localized text fetched by id
 * on every read.
 */
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    ///     教学内容配置
    /// </summary>
    public class CsvTutorialContent : CsvBase
    {
        public enum Type
        {
            Image
            , Ani
        }

        public int id;
        public Type type;
    
        public string res
        {
            get { return CsvManager.Instance.GetCsvLocalizeTutorialContent(id).GetContent("res"); }
        }

        public  string content
        {
            get
            {
                return CsvManager.Instance.GetCsvLocalizeTutorialContent(id).GetContent("content");
            }
        }
    }

}
