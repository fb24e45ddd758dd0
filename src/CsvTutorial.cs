/*
 * Tutorial row listing page ids for keyboard and gamepad play; name is localized by id on each
 * read.
 */
using UnityEngine;

namespace Dradavio
{
    public class CsvTutorial : CsvBase
    {
        public int id;
    
        public string name
        {
            get { return CsvManager.Instance.GetCsvLocalizeTutorial(id).GetContent("name"); }
        }
        
        /// <summary>
        ///     键盘教程内容
        /// </summary>
        public int[] keyboard_pages;
    
        /// <summary>
        ///     手柄教程内容
        /// </summary>
        public int[] gamepad_pages;
    
        public int[] pages {
            get {
                // Evaluated on every read, so switching input mode changes which pages are
                // returned.
                var isGamepad = CustomInputManager.Instance.CurInputMode == InputMode.Gamepad;
                return isGamepad ? gamepad_pages : keyboard_pages;
            }
        }
    }

}
