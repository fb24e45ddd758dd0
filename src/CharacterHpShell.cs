/*
 * Switches a character display between its HP view and its shell view. Each call activates one
 * object and deactivates the other.
 */
using UnityEngine;

namespace Dradavio
{
    public class CharacterHpShell : UIContent
    {
        [SerializeField] private GameObject HpObj;
        [SerializeField] private GameObject ShellObj;
        public void ShowHp()
        {
            HpObj.SetActive(true);
            ShellObj.SetActive(false);
        }

        public void ShowShell()
        {
            HpObj.SetActive(false);
            ShellObj.SetActive(true);
        }
    }
}
