/*
 * Edits two training settings, a target HP and a refresh frequency, and writes them straight to
 * GameData. Each row cycles through a fixed set of options. The on-screen buttons pick their row
 * and then step it. Keys and sticks move between rows with up and down, and step the selected row
 * with left and right. ShowUI selects the HP row and records the opening values; closing compares
 * against them, so the refresh event fires only if something changed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static UIExt;

namespace Dradavio
{
    public class UITrainingSetting : UIMain
    {
        [SerializeField] Button ReturnBtn;

        [SerializeField] Button HPLeftBtn;
        [SerializeField] Button HPRightBtn;

        [SerializeField] Button FrequencyLeftBtn;
        [SerializeField] Button FrequencyRightBtn;

        [SerializeField] Text HPValueText;
        [SerializeField] Text FrequencyText;

        [SerializeField] GameObject FrequencyUnitObj;
        [SerializeField] Graphic[] HPSelGraphics;
        [SerializeField] Graphic[] FrequencyGraphics;

        /// <summary>
        /// Values recorded at ShowUI time and compared in OnClickCloseBtn.
        /// </summary>
        TrainHPOption orlHPOption;
        TrainFrequencyOption orlFrequencyOption;

        TrainOption curSelectOption;

        /// <summary>
        /// The number shown for each HP option. This dictionary's Count also bounds the HP cycling
        /// in SetOptionValue.
        /// </summary>
        public static Dictionary<TrainHPOption, int> TrainHPOptionDic = new Dictionary<TrainHPOption, int>
        {
            { TrainHPOption.Low,20 },
            { TrainHPOption.Middle,100 },
            { TrainHPOption.High,1500 },
            { TrainHPOption.VHight,9999999 },
        };

        /// <summary>
        /// Never maps to -1, which is never displayed: ShowFrequencyValue shows localized text and
        /// hides the unit object instead.
        /// </summary>
        public static Dictionary<TrainFrequencyOption, int> TrainFrequencyOptionDic = new Dictionary<TrainFrequencyOption, int>
        {
            { TrainFrequencyOption.Never,-1 },
            { TrainFrequencyOption.Low,5 },
            { TrainFrequencyOption.Middle,15 },
            { TrainFrequencyOption.High,30 },
        };

        protected override void Awake()
        {
            base.Awake();


            ReturnBtn.AddClickOp(OnClickCloseBtn, true);
            HPLeftBtn.AddClickOp(OnHPLeftClick, true);
            HPRightBtn.AddClickOp(OnHPRightClick, true);
            FrequencyLeftBtn.AddClickOp(OnFrequencyLeftClick, true);
            FrequencyRightBtn.AddClickOp(OnFrequencyRightClick, true);
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnMoveDown);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnMoveUp);


            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnMoveLeft);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnMoveRight);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickCloseBtn);

            // Held directions and held left or right repeat at a 0.1 interval; single presses are
            // bound above.
            AddLongPressV2InputRepeatOp(HotkeyDefine.DirectionMove, 0.1f,OnDirectionMove);
            AddLongPressButtonRepeatOp(HotkeyDefine.MoveLeft, 0.1f, OnMoveLeft);
            AddLongPressButtonRepeatOp(HotkeyDefine.MoveRight, 0.1f, OnMoveRight);
        }

        private void OnFrequencyRightClick()
        {
            EnterOption(TrainOption.Frequency);
            SetOptionValue(true);
        }

        private void OnFrequencyLeftClick()
        {
            EnterOption(TrainOption.Frequency);
            SetOptionValue(false);
        }

        private void OnHPRightClick()
        {
            EnterOption(TrainOption.HP);
            SetOptionValue(true);
        }

        private void OnHPLeftClick()
        {
            EnterOption(TrainOption.HP);
            SetOptionValue(false);
        }

        private void OnMoveRight()
        {
            SetOptionValue(true);
        }
        private void OnMoveLeft()
        {
            SetOptionValue(false);
        }

        private void OnMoveUp()
        {
            // Relies on HP and Frequency being adjacent TrainOption values with HP first. Up from
            // HP and down from Frequency are ignored; any other move steps by one.
            if (CurSelectOption == TrainOption.HP) return;
            EnterOption(CurSelectOption - 1);
        }

        void OnMoveDown()
        {
            if (CurSelectOption == TrainOption.Frequency) return;
            EnterOption(CurSelectOption + 1);
        }
        private void OnDirectionMove(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    OnMoveUp();
                    break;
                case InputDirection.Down:
                    OnMoveDown();
                    break;
                case InputDirection.Left:
                    OnMoveLeft();
                    break;
                case InputDirection.Right:
                    OnMoveRight();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The larger axis wins, and a tie goes to the vertical axis. Example: (0.3, -0.8) has the
        /// larger |y| with y below zero, so it moves down. Zero input is ignored.
        /// </summary>
        private void OnDirectionMove(Vector2 v2)
        {
            if (v2 == Vector2.zero) return;
            if (Mathf.Abs(v2.x) > Mathf.Abs(v2.y))
            {
                if (v2.x < 0)
                {
                    OnMoveLeft();
                }
                else
                {
                    OnMoveRight();
                }
            }
            else
            {
                if (v2.y > 0)
                {
                    OnMoveUp();
                }
                else
                {
                    OnMoveDown();
                }
            }
        }

        void OnClickCloseBtn()
        {
            CloseUI();

            // Changes are written to GameData as they are made, so closing only has to notify
            // listeners. No event fires if both options end where they started.
            if (GD.TrainHPOption != orlHPOption || GD.TrainFrequencyOption != orlFrequencyOption)
                SingletonObj<EventHub>.I.NotifyOnRefreshPuppeg();
        }

        GameData GD => GameData.GetData();

        public void ShowUI()
        {
            EnterOption(TrainOption.HP);

            ShowHPValue(GD.TrainHPOption);
            ShowFrequencyValue(GD.TrainFrequencyOption);

            orlHPOption = GD.TrainHPOption;
            orlFrequencyOption = GD.TrainFrequencyOption;
        }

        void ShowHPValue(TrainHPOption v)
        {
            HPValueText.text = TrainHPOptionDic[v].ToString();
        }

        void ShowFrequencyValue(TrainFrequencyOption v)
        {
            if (v == TrainFrequencyOption.Never)
            {
                FrequencyText.text = CsvLocalizeMiscExt.Localize("不刷新");
                FrequencyUnitObj.SetActive(false);
                return;
            }
            FrequencyText.text = TrainFrequencyOptionDic[v].ToString();
            FrequencyUnitObj.SetActive(true);
        }

        /// <summary>
        /// Steps the selected row's enum value with wraparound, writes it to GameData and updates
        /// the text. The enum's integer value is stepped, not the dictionary value, so the enum
        /// values must run from 0 to Count-1. Example with four entries: forward from 3 gives
        /// (3+1)%4 = 0, and back from 0 gives -1, which is reset to 3.
        /// </summary>
        void SetOptionValue(bool next)
        {
            int idx = 0;
            switch (CurSelectOption)
            {
                case TrainOption.HP:
                    idx = (int)GD.TrainHPOption;
                    if (next)
                    {
                        idx = (idx + 1) % TrainHPOptionDic.Count;
                    }
                    else
                    {

                        idx--;
                        if (idx < 0)
                        {
                            idx = TrainHPOptionDic.Count - 1;
                        }
                    }
                    GD.TrainHPOption = (TrainHPOption)idx;

                    ShowHPValue(GD.TrainHPOption);

                    break;
                case TrainOption.Frequency:
                    idx = (int)GD.TrainFrequencyOption;
                    if (next)
                    {
                        idx = (idx + 1) % TrainFrequencyOptionDic.Count;
                    }
                    else
                    {

                        idx--;
                        if (idx < 0)
                        {
                            idx = TrainFrequencyOptionDic.Count - 1;
                        }
                    }
                    GD.TrainFrequencyOption = (TrainFrequencyOption)idx;
                    ShowFrequencyValue(GD.TrainFrequencyOption);
                    break;
            }
        }

        void EnterOption(TrainOption option)
        {
            CurSelectOption = option;
        }

        /// <summary>
        /// Setting the row gives its graphics HPLeftBtn's selected color and the other row's
        /// graphics HPLeftBtn's normal color. Both rows take their colors from that one button's
        /// color block.
        /// </summary>
        TrainOption CurSelectOption
        {
            get => curSelectOption;
            set
            {
                curSelectOption = value;

                foreach (var item in HPSelGraphics)
                {
                    item.color = value == TrainOption.HP ? HPLeftBtn.colors.selectedColor : HPLeftBtn.colors.normalColor;
                }

                foreach (var item in FrequencyGraphics)
                {
                    item.color = value == TrainOption.Frequency ? HPLeftBtn.colors.selectedColor : HPLeftBtn.colors.normalColor;
                }
            }
        }
    }
}
