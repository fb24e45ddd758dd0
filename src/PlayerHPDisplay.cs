/*
 * Draws the player's HP and shields in one of two styles. With few units it shows one pooled icon
 * per unit; with more, it shows number texts. Every HP event for the player and every shell or
 * temp-shell event triggers a full resync.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class PlayerHPDisplay : MonoBehaviour
    {
        [SerializeField] private GameObject HPTextPatternObj;
        [SerializeField] private GameObject ShieldPatternObj;
        [SerializeField] private Text HPText;
        [SerializeField] private Text ShieldText;
        private List<PlayerHPUnit> PlayerHPUnits = new List<PlayerHPUnit>();
        private Player Player => Player.GetPlayer();

        /// <summary>
        /// Icons are used up to a total of 9; for example, 6 max HP + 2 shell + 1 temp shell = 9
        /// keeps icons, and 10 switches to text.
        /// </summary>
        private const int SwitchTextPatternMinValue = 9;
        private void Awake()
        {
            SingletonObj<EventHub>.I.OnActorAddMaxHP += OnActorHPChanged;
            SingletonObj<EventHub>.I.OnActorAddHP += OnActorHPChanged;
            SingletonObj<EventHub>.I.OnActorLoseMaxHP += OnActorHPChanged;
            SingletonObj<EventHub>.I.OnActorLoseHP += OnActorHPChanged;
            SingletonObj<EventHub>.I.OnPlayerAddShell += OnPlayerShellChanged;
            SingletonObj<EventHub>.I.OnPlayerLoseShell += OnPlayerShellChanged;
            SingletonObj<EventHub>.I.OnPlayerAddTempShell += OnPlayerShellChanged;
            SingletonObj<EventHub>.I.OnPlayerLoseTempShell += OnPlayerShellChanged;
        }
        public void ShowData()
        {
            this.SyncPlayerCurrentHP();
        }
        /// <summary>
        /// Shell events carry no actor and always resync.
        /// </summary>
        private void OnPlayerShellChanged(int num)
        {
            this.SyncPlayerCurrentHP();
        }
        /// <summary>
        /// HP events for other actors are ignored.
        /// </summary>
        private void OnActorHPChanged(Actor actor, int num)
        {
            if (actor != Player.GetPlayer())
            {
                return;
            }
            this.SyncPlayerCurrentHP();
        }

        private void SyncPlayerCurrentHP()
        {
            //在根节点上切换两种样式
            bool pattern = Player.MaxHP + Player.Shell + Player.TempShell > SwitchTextPatternMinValue;
            // Shell and temp shell are shown as one combined number.
            int shell = Player.Shell + Player.TempShell;
            HPTextPatternObj.SetActive(pattern);
            // The shield text shows only in text style and only with a shell above zero.
            ShieldPatternObj.SetActive(pattern && shell > 0);
            HPText.text = Player.HP.ToString();
            ShieldText.text = shell.ToString();

            //在图标list上切换两种样式
            if (pattern)
            {
                // Icons are hidden but kept in the pool for a later switch back.
                foreach (var x in PlayerHPUnits)
                {
                    x.gameObject.SetActive(false);
                }
                return;
            }
            else
            {
                // Grows the pool to the total unit count. It never shrinks; the last loop hides
                // the surplus.
                while (PlayerHPUnits.Count < Player.MaxHP + Player.Shell + Player.TempShell)
                {
                    PlayerHPUnit unit = UIManager.Instance.LoadUIContent<PlayerHPUnit>("PlayerHPUnit", transform);
                    PlayerHPUnits.Add(unit);
                }
            }

            int index = 0;
            // The first MaxHP icons show HP, filled below the current HP: with MaxHP 5 and HP 3,
            // icons 0–2 are full and 3–4 are empty.
            for (int i = index; i < Player.MaxHP; i++)
            {
                PlayerHPUnits[i].gameObject.SetActive(true);
                PlayerHPUnits[i].SetUnitType(i < Player.HP ? PlayerHPUnit.UnitType.HP : PlayerHPUnit.UnitType.EmptyHP);
                index++;
            }

            // Shell and temp shell get icons here. Icons beyond MaxHP plus all shell are hidden.
            for (int i = index; i < Player.MaxHP + Player.Shell + Player.TempShell; i++)
            {
                PlayerHPUnits[i].gameObject.SetActive(true);
                PlayerHPUnits[i].SetUnitType(PlayerHPUnit.UnitType.Shell);
                index++;
            }

            for (int i = index; i < PlayerHPUnits.Count; i++)
            {
                PlayerHPUnits[i].gameObject.SetActive(false);
            }
        }
        private void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnActorAddMaxHP -= OnActorHPChanged;
            SingletonObj<EventHub>.I.OnActorAddHP -= OnActorHPChanged;
            SingletonObj<EventHub>.I.OnActorLoseMaxHP -= OnActorHPChanged;
            SingletonObj<EventHub>.I.OnActorLoseHP -= OnActorHPChanged;
            SingletonObj<EventHub>.I.OnPlayerAddShell -= OnPlayerShellChanged;
            SingletonObj<EventHub>.I.OnPlayerLoseShell -= OnPlayerShellChanged;
            SingletonObj<EventHub>.I.OnPlayerAddTempShell -= OnPlayerShellChanged;
            SingletonObj<EventHub>.I.OnPlayerLoseTempShell -= OnPlayerShellChanged;
        }
    }
}
