/*
 * Builds a grid of character entries from the character table and keeps one of them selected. The
 * selected entry shows its health and shell icons, stats, talent text and clear record, or
 * placeholders and the unlock condition while it is locked. Every selection change, from a click,
 * a direction key or the stick, goes through the CurCharacterUnit setter, which updates the
 * highlight, the stored index and all detail panels. In ShowUI, the first call creates the entries
 * and later calls only refresh unlock states and details. Confirm opens the difficulty screen with
 * the chosen character id, and only for an unlocked character.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    // 人物选择
    public class UISelectCharacter : UIMain
    {
        [SerializeField] private ScrollRect CharacterScroll;
        [SerializeField] private RectTransform CharacterListTrans;
        [SerializeField] private GameObject UpMoreObj;
        [SerializeField] private GameObject DownMoreObj;
        /// <summary>
        /// Number of entries per grid row; up and down moves step the selection by this amount.
        /// </summary>
        [SerializeField] private int HorizentalCount = 7;

        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;

        [SerializeField] private Transform CharacterHPTrans;
        [SerializeField] private Text CharacterNameText;
        [SerializeField] private Text CharacterMoveSpeedText;
        [SerializeField] private Text CharacterDescText;
        [SerializeField] private Text CharacterFeatureText;
        [SerializeField] private GameObject CharacterHPObj;
        [SerializeField] private GameObject CharacterLockedHPObj;
        [SerializeField] private GameObject ClearedObj;
        [SerializeField] private GameObject NotClearedObj;
        [SerializeField] private Text ClearedMaxText;
        [SerializeField] private Text CrownClearedMaxText;

        /// <summary>
        /// Pool of icons under CharacterHPTrans. It grows to the largest hp plus shell seen so far
        /// and is never shrunk; surplus icons are hidden instead.
        /// </summary>
        private List<CharacterHpShell> hpShells = new List<CharacterHpShell>();
        /// <summary>
        /// Reused for building the talent text, and cleared before and after each use.
        /// </summary>
        private StringBuilder sb = new StringBuilder();
        private bool inited = false;
        /// <summary>
        /// Filled once by Init in table order; an entry's position here is what the direction moves
        /// step through.
        /// </summary>
        private SelCharacterUnit[] selCharacterUnits;
        private SelCharacterUnit curCharacterUnit;
        /// <summary>
        /// Position of the current unit in selCharacterUnits, kept in step by the CurCharacterUnit
        /// setter and read by the move handlers.
        /// </summary>
        private int index;


        protected override void Awake()
        {
            base.Awake();
            // The bottom buttons and the confirm and escape hotkeys share the same handlers, so
            // clicks and keys behave alike.
            GeneralBottomBtns.Show((BottomBtnType.Confirm, OnClickConfirm), (BottomBtnType.Return, OnClickClose));

            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickConfirm, true);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickClose, true);
          
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnMoveUp, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnMoveDown, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnMoveLeft, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnMoveRight, true);

            // Holding a direction repeats the move, with 0.3 passed as the repeat setting. The
            // stick vector is turned into a direction first, so it reuses the same step logic.
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveUp, 0.3f, (Vector2 p) => OnMoveUp());
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveDown, 0.3f, (Vector2 p) => OnMoveDown());
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveLeft, 0.3f, (Vector2 p) => OnMoveLeft());
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveRight, 0.3f, (Vector2 p) => OnMoveRight());
            AddLongPressV2InputRepeatOp(HotkeyDefine.DirectionMove, 0.3f, (Vector2 v) => OnDirectionMove(v.ToInputDirection()));

        }

        protected override void Update()
        {
            base.Update();

            // Both indicators depend on the list's vertical anchored position against the fixed
            // values 75 and 150, so both are on while the position lies between them.
            UpMoreObj.SetActive(CharacterListTrans.anchoredPosition.y > 75);
            DownMoreObj.SetActive(CharacterListTrans.anchoredPosition.y < 150);
        }

        public void ShowUI()
        {
            if (!inited)
            {
                Init();
            }
            else
            {
                // Assigning the property to itself reruns its setter, which refreshes the clear
                // record and detail text from the current save data.
                CurCharacterUnit = CurCharacterUnit;
                for (int i = 0; i < selCharacterUnits.Length; i++)
                {
                    var unit = selCharacterUnits[i];
                    // Each entry's lock state is re-read from the save data every time the screen
                    // is shown again.
                    unit.SetUnlocked(GameData.GetData().IsCharacterUnlocked(unit.CsvCharacter.id));
                }
            }
        }

        private void Init()
        {
            // At least one character row is needed: the first entry is selected afterwards, and
            // with none, indexing [0] throws.
            var csvCharacters = CsvManager.Instance.GetCsvCharacters();
            selCharacterUnits = new SelCharacterUnit[csvCharacters.Count];
            // This local counter shadows the field index; the field itself is set by the property
            // setter.
            int index = 0;
            foreach (var item in csvCharacters)
            {
                var csvCharacter = item.Value;
                var unit = AssetManager.LoadUIPrefabs<SelCharacterUnit>("SelCharacterUnit", true, CharacterListTrans);
                unit.name = $"character_{index}";
                unit.SetCharacter(csvCharacter, false);
                unit.Action_OnClickUnitBtn = OnClickCharacterUnit;
                selCharacterUnits[index] = unit;
                index++;
            }

            // Selecting through the property fills the detail panels before inited is set.
            CurCharacterUnit = selCharacterUnits[0];
            inited = true;

        }

        private SelCharacterUnit CurCharacterUnit
        {
            get
            {
                return curCharacterUnit;
            }
            set
            {
                curCharacterUnit = value;
                // IndexOf finds the position by reference; index then drives the move handlers.
                index = System.Array.IndexOf(selCharacterUnits, CurCharacterUnit);
                foreach (var unit in selCharacterUnits)
                {
                    unit.SetSelected(unit == curCharacterUnit);
                }
                var data = GameData.GetData().GetCharacterData(CurCharacterUnit.CID);
                NotClearedObj.SetActive(!data.Cleared);
                ClearedObj.SetActive(data.Cleared);
                if (data.Cleared)
                {
                    // The clear count goes through Swift.MU.SetMax with 5, and the result is
                    // written to both the crown text and the plain text.
                    var clearMax = Swift.MU.SetMax((int)data.ClearMax, 5);
                    string cs = clearMax.ToString();
                    CrownClearedMaxText.text = cs;
                    ClearedMaxText.text = cs;
                }

                UIExt.MakeSureScrollShowContentVertical(CharacterScroll, CurCharacterUnit.transform, 10);

                ShowCharacterAttribute();
            }
        }

        private void ShowCharacterAttribute()
        {
            var csvActor = CurCharacterUnit.CsvActor;

            // Example: hp 3 and shell 2 need 5 icons. If only 4 exist, one more is loaded, while a
            // pool of 7 keeps all 7.
            while (hpShells.Count < csvActor.hp + csvActor.shell)
            {
                hpShells.Add(AssetManager.LoadUIPrefabs<CharacterHpShell>("CharacterHpShell", true, CharacterHPTrans));

            }
            for (int i = 0; i < hpShells.Count; i++)
            {
                var item = hpShells[i];
                // With hp 3 and shell 2, icons 0 to 2 show health, 3 and 4 show shell, and any
                // above 4 are hidden.
                var active = i < csvActor.hp + csvActor.shell;
                item.gameObject.SetActive(active);
                if (active)
                {
                    if (i < csvActor.hp)
                    {
                        item.ShowHp();
                    }
                    else
                    {
                        item.ShowShell();
                    }
                }
            }

            ShowCharecterTextContent();
        }

        private void ShowCharecterTextContent()
        {
            var cid = CurCharacterUnit.CID;
            var unlocked = GameData.GetData().IsCharacterUnlocked(cid);
            CharacterHPObj.SetActive(unlocked);
            CharacterLockedHPObj.SetActive(!unlocked);

            var csvCharacter = CurCharacterUnit.CsvCharacter;
            if (unlocked)
            {
                CharacterNameText.text = csvCharacter.name;
                CharacterMoveSpeedText.text = CurCharacterUnit.CsvActor.move_speed.ToString();
                CharacterDescText.text = csvCharacter.desc;

                sb.Clear();
                // Each talent skill's description becomes one line, in the order of TalentSkills.
                foreach (var skillID in csvCharacter.TalentSkills)
                {
                    var csvSkill = CsvManager.Instance.GetCsvCharacterSkill(skillID);
                    sb.AppendLine(csvSkill.desc);

                }
                CharacterFeatureText.text = sb.ToString();
                // Cleared again so the builder holds no text between calls.
                sb.Clear();

            }
            else
            {
                // A locked character hides name, speed and talents behind placeholders. The
                // description is replaced by the localized unlock hint followed by the description
                // of the achievement named by unlock_by.
                CharacterNameText.text = "? ? ?";
                var csvAchievement = CsvManager.Instance.GetCsvAchievement(csvCharacter.unlock_by);
                string achievementDesc = csvAchievement.desc;
                CharacterDescText.text = CsvLocalizeMiscExt.Localize("解锁条件提示") + achievementDesc;
                CharacterFeatureText.text = "? ? ?";
                CharacterMoveSpeedText.text = "? ? ?";
            }
        }


        private void OnClickCharacterUnit(SelCharacterUnit unit)
        {
            // Clicking the entry that is already selected does nothing, so no full refresh runs.
            if (unit != CurCharacterUnit)
            {
                CurCharacterUnit = unit;
            }
        }

        private void OnDirectionMove(InputDirection dir)
        {
            // Any other direction is ignored.
            switch (dir)
            {
                case InputDirection.Left:
                    OnMoveLeft();
                    break;
                case InputDirection.Right:
                    OnMoveRight();
                    break;
                case InputDirection.Up:
                    OnMoveUp();
                    break;
                case InputDirection.Down:
                    OnMoveDown();
                    break;
            }
        }

        private void OnMoveUp()
        {
            // Example with 7 per row: index 9 moves to 2, while index 5 gives -2 and the move is
            // refused.
            var nextIndex = index - HorizentalCount;
            if (nextIndex < 0)
            {
                return;
            }
            CurCharacterUnit = selCharacterUnits[nextIndex];
        }

        private void OnMoveDown()
        {
            var nextIndex = index + HorizentalCount;
            var length = selCharacterUnits.Length;
            // If the jump overshoots but stays in the same row as the last entry, the last entry
            // is chosen. With 7 per row and 10 entries, index 5 aims at 12; 12/7 and 9/7 are both
            // 1, so it goes to 9. Index 9 aims at 16, row 2 against row 1, so nothing happens.
            if (nextIndex >= length && (nextIndex / HorizentalCount) == (length - 1) / HorizentalCount)
            {
                nextIndex = length - 1;
            }
            if (nextIndex >= length)
            {
                return;
            }
            CurCharacterUnit = selCharacterUnits[nextIndex];
        }

        private void OnMoveLeft()
        {
            // Left and right walk the flat array, so leaving a row's first entry lands on the
            // previous row's last entry.
            var nextIndex = index - 1;
            if (nextIndex < 0)
            {
                return;
            }
            CurCharacterUnit = selCharacterUnits[nextIndex];
        }

        private void OnMoveRight()
        {
            var nextIndex = index + 1;
            // No wrap: at the last entry the selection stays put.
            if (nextIndex >= selCharacterUnits.Length)
            {
                return;
            }
            CurCharacterUnit = selCharacterUnits[nextIndex];
        }

        private void OnClickConfirm()
        {
            var cid = CurCharacterUnit.CID;
            // A locked character shows a tip and keeps this screen open.
            if (!GameData.GetData().IsCharacterUnlocked(cid))
            {
                this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("人物未解锁提示"));
                return;
            }
            // This screen closes before the difficulty screen is shown, and the character id is
            // handed to that screen.
            CloseUI();
            var ui = UIManager.Instance.ShowUIContent<UISelectDifficulty>("UISelectDifficulty", UILayerType.General, null);
            ui.ShowUI(cid);
        }

        private void OnClickClose()
        {
            CloseUI();
        }
    }
}
