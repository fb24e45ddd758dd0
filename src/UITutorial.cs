/*
 * Tutorial browser built from CSV data: a list of tutorial entries and a paged content area
 * showing text with an image or an animation. Selecting an entry through CurTutorial marks it as
 * seen in PlayerPrefs, highlights it and resets to page 0, while setting CurPage renders that page
 * and updates the arrows, so assigning CurPage to itself re-renders. Hotkeys, direction input,
 * arrow buttons and list clicks all route into these two setters.
 */
using System;
using System.Linq;
using Swift;
using UnityEngine;
using UnityEngine.UI;


namespace Dradavio
{
    public class UITutorial : UIMain
    {
        [SerializeField] private RectTransform ListTrans;
        [SerializeField] private ArrowBtnSet ArrowBtnSet;

        [SerializeField] private Text TutorialContentText;
        [SerializeField] private Animator Ani;
        [SerializeField] private Image Image;
        [SerializeField] private Text PageText;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;
        
        private TutorialOptionUnit curTutorial;
        /// <summary>
        /// Index of the selected unit in tutorialOptionUnits, used by up/down navigation; -1 until
        /// a tutorial is selected.
        /// </summary>
        private int curIndex = -1;
        private int curPage;
        /// <summary>
        /// Set once the option units exist, so later shows refresh them instead of loading
        /// duplicates.
        /// </summary>
        private bool inited;

        private TutorialOptionUnit[] tutorialOptionUnits;

        protected override void Awake()
        {
            base.Awake();
            
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnClickLeft);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnClickRight);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnClickUp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnClickDown);
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickEscape);
            // Stays subscribed while hidden; the handler itself skips work when the panel is
            // inactive.
            EventHub.I.OnInputModeChangeTo += OnInputModeChangeTo;
            
            GeneralBottomBtns.Show(new (BottomBtnType, Action)[]
            {
                (BottomBtnType.Return, OnClickEscape),
            });
            ArrowBtnSet.Action_ClickLeftArrow = OnClickLeft;
            ArrowBtnSet.Action_ClickRightArrow = OnClickRight;
        }

        private void OnInputModeChangeTo(InputMode obj)
        {
            if (!gameObject.activeInHierarchy)
                return;
            
            // Self-assignment re-runs the setter to redraw the page after the input mode changes.
            CurPage = CurPage;
        }

        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            // Reloads the current page's content from CsvManager after the translatable text is
            // redisplayed.
            CurPage = CurPage;
        }

        private TutorialOptionUnit CurTutorial
        {
            get => curTutorial;
            set
            {
                curTutorial = value;
                // Writes the key that GetTutorialName builds from TID, the same form AutoShowUI
                // reads with its id.
                PlayerPrefs.SetInt(GetTutorialName(CurTutorial.TID), 1);
                for (var i = 0; i < tutorialOptionUnits.Length; i++)
                {
                    var unit = tutorialOptionUnits[i];
                    // Reference comparison; if value is not in the list, curIndex keeps its old
                    // value.
                    var select = unit == curTutorial;
                    unit.SetSelected(select);
                    if (select)
                        curIndex = i;
                }

                // Changing tutorial always restarts at its first page, which also redraws it.
                CurPage = 0;
            }
        }

        private int CurPage
        {
            get => curPage;
            set
            {
                curPage = value;

                // pages holds content ids; curPage indexes it and must stay between 0 and
                // pages.Length - 1, which the arrow handlers enforce.
                var content = CsvManager.Instance.GetCsvTutorialContent(CurTutorial.Csv.pages[curPage]);

                // Shown one-based: index 1 of three pages displays "2/3".
                PageText.text = $"{CurPage + 1}/{curTutorial.Csv.pages.Length}";
                Image.gameObject.SetActive(content.type == CsvTutorialContent.Type.Image);
                Ani.gameObject.SetActive(content.type == CsvTutorialContent.Type.Ani);
                TutorialContentText.text = content.content;
                switch (content.type)
                {
                    case CsvTutorialContent.Type.Image:
                        // The sprite arrives later through the callback; the image object is
                        // already active.
                        AssetManager.LoadTutorialAsync(content.res, gameObject, s => Image.sprite = s);
                        break;
                    case CsvTutorialContent.Type.Ani:
                        Ani.SetTrigger(content.res);
                        break;
                    default:
                        break;
                }

                // Left arrow only after the first page, right arrow only before the last; with one
                // page neither shows.
                ArrowBtnSet.SetShow(CurPage > 0, CurPage < CurTutorial.Csv.pages.Length - 1);
            }
        }

        public void ShowUI()
        {
            if (!inited)
            {
                InitUI();
            }
            else
            {
                foreach (var unit in tutorialOptionUnits)
                {
                    unit.Refresh();
                }
            }
            
            // Always starts on the first entry, so at least one tutorial must exist.
            CurTutorial = tutorialOptionUnits[0];
        }

        private void InitUI()
        {
            var dic = CsvManager.Instance.GetCsvTutorials();
            tutorialOptionUnits = new TutorialOptionUnit[dic.Count];
            CsvTutorial first = null;
            // Units are created under ListTrans in the dictionary's order, and the index i fixes
            // their position in the array used for navigation.
            dic.ForEach((i, kv) =>
            {
                var csv       = kv.Value;
                var optionUnit = UIManager.Instance.LoadUIContent<TutorialOptionUnit>("TutorialOptionUnit", ListTrans);
                tutorialOptionUnits[i] = optionUnit;
                optionUnit.SetTutorial(csv);
                optionUnit.Action_OnClickUnitBtn = OnClickTutorialOptionUnit;
                if (i == 0)
                    first = csv;
            });
            inited = true;
        }

        public void ShowUI(int id)
        {
            if (!inited)
            {
                InitUI();
            }
            else
            {
                foreach (var unit in tutorialOptionUnits)
                {
                    unit.Refresh();
                }
            }

            // id must match some entry's Csv.id; otherwise First throws InvalidOperationException.
            CurTutorial = tutorialOptionUnits.First(u => u.Csv.id == id);
        }

        private static string GetTutorialName(int id) => "tutorial" + id;

        public static void AutoShowUI(int id)
        {
            var name = GetTutorialName(id);
            // Opens only when the flag is 0 or missing, then sets it to 1, so each tutorial
            // auto-shows at most once per PlayerPrefs store.
            if (PlayerPrefs.GetInt(name, 0) == 0)
            {
                UIManager.Instance.ShowUIContent<UITutorial>("UITutorial").ShowUI(id);
                PlayerPrefs.SetInt(name, 1);
            }
        }

        private void OnDirectionMove(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    OnClickUp();
                    break;
                case InputDirection.Right:
                    OnClickRight();
                    break;
                case InputDirection.Down:
                    OnClickDown();
                    break;
                case InputDirection.Left:
                    OnClickLeft();
                    break;
            }
        }
        
        private void OnClickLeft()
        {
            if (CurPage>0)
            {
                CurPage--;
            }
        }

        private void OnClickRight()
        {
            if (CurPage < curTutorial.Csv.pages.Length - 1)
            {
                CurPage++;
            }
        }

        private void OnClickUp()
        {
            // Up and down move through the list without wrapping.
            if (curIndex > 0) CurTutorial = tutorialOptionUnits[curIndex - 1];
        }

        private void OnClickDown()
        {
            if (curIndex < tutorialOptionUnits.Length - 1) CurTutorial = tutorialOptionUnits[curIndex + 1];
        }

        private void OnClickTutorialOptionUnit(TutorialOptionUnit unit)
        {
            // Ignoring a click on the selected entry keeps the current page instead of resetting
            // it to 0.
            if (CurTutorial == unit)
                return;
            CurTutorial = unit;
        }

        private void OnClickEscape()
        {
            CloseUI();
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the Awake subscription so the hub no longer calls into a destroyed panel.
            EventHub.I.OnInputModeChangeTo -= OnInputModeChangeTo;
        }
    }
}
