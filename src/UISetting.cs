/*
 * Runs the settings panel for music volume, sound effect volume, effect alpha, language,
 * resolution and a mouse-move switch, navigable by mouse, keyboard or gamepad. CurState holds the
 * selected row, and its setter repaints every row. Up/down cycle through CurSels, which leaves out
 * the mouse-move row in gamepad mode. Left/right act on the selected row: volume bars step by one
 * within 0..Total, and the language and resolution rows fire their page buttons, which drive
 * PageUpDown instances that call back OnSetLanguageBtn or OnSetResolutionBtn. Each change is
 * written through GameDataManager at once, and ShowUI reads the stored values back from GameData
 * when the panel opens.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using Swift;

namespace Dradavio
{
    public class UISetting : UIMain
    {
        /// <summary>
        /// Graphic groups recolored by the CurState setter using the highlighted and normal colors
        /// of ColorBlock.
        /// </summary>
        [SerializeField] private Graphic[] MusicSels;
        [SerializeField] private Graphic[] SoundEffectSels;
        [SerializeField] private Graphic[] EffectAlphaSels;
        [SerializeField] private Graphic[] LanguageSels;
        [SerializeField] private Graphic[] ResolutionSels;
        [SerializeField] private Graphic[] ReturnSels;
        [SerializeField] private Graphic[] MouseMoveSels;
        [SerializeField] private VolumeBar MusicBar;
        [SerializeField] private VolumeBar SoundEffectBar;
        [SerializeField] private VolumeBar EffectAlphaBar;
        [SerializeField] private Text LanguageText;
        [SerializeField] private Button LangPageUpBtn;
        [SerializeField] private Button LangPageDownBtn;
        [SerializeField] private Text ResolutionText;
        [SerializeField] private Button ResPageUpBtn;
        [SerializeField] private Button ResPageDownBtn;
        [SerializeField] private Button ReturnBtn;

        [SerializeField] private ColorBlock ColorBlock;
        [SerializeField] private GameObject MouseMoveObj;
        [SerializeField] private SettingSwitch MouseMoveSwitch;

        /// <summary>
        /// Built in Awake over every enum value, starting at the saved setting; changes come back
        /// through OnSetLanguageBtn and OnSetResolutionBtn.
        /// </summary>
        private PageUpDown<GameLanguage> Language;
        private PageUpDown<GameResolution> Resolution;
        /// <summary>
        /// None is -1 so the real rows number from 0; navigation order comes from the arrays below,
        /// not from these values.
        /// </summary>
        public enum SelState
        {
            None=-1,
            Music,
            SoundEffect,
            EffectAlpha,
            Language,
            Resolution,
            MouseMove,
            Return,
        }

        /// <summary>
        /// Re-evaluated on each access, so navigation switches lists as soon as the input mode
        /// changes.
        /// </summary>
        private SelState[] CurSels => CustomInputManager.Instance.CurInputMode == InputMode.Keyboard ? KeyBoardSels : PadSels;
        private SelState[] KeyBoardSels = new[]
        {
            SelState.Music,
            SelState.SoundEffect,
            SelState.EffectAlpha,
            SelState.Language,
            SelState.Resolution,
            SelState.MouseMove,
            SelState.Return,
        };
        /// <summary>
        /// Leaves out MouseMove because RefreshByInputMode hides that row outside keyboard mode.
        /// </summary>
        private SelState[] PadSels = new[]
        {
            SelState.Music,
            SelState.SoundEffect,
            SelState.EffectAlpha,
            SelState.Language,
            SelState.Resolution,
            SelState.Return,
        };
        
        protected override void Awake()
        {
            base.Awake();
            // All three bars share the left/right handlers, which receive a SelState from the bar
            // and select that row first.
            MusicBar.Action_OnSetValue = OnSetMusicValue;
            MusicBar.Action_OnClickLeftBtn = OnMoveLeftInBar;
            MusicBar.Action_OnClickRightBtn = OnMoveRightInBar;
            SoundEffectBar.Action_OnSetValue = OnSetSoundEffectValue;
            SoundEffectBar.Action_OnClickLeftBtn = OnMoveLeftInBar;
            SoundEffectBar.Action_OnClickRightBtn = OnMoveRightInBar;
            EffectAlphaBar.Action_OnSetValue = OnSetEffectAlphaValue;
            EffectAlphaBar.Action_OnClickLeftBtn = OnMoveLeftInBar;
            EffectAlphaBar.Action_OnClickRightBtn = OnMoveRightInBar;
            Language = new PageUpDown<GameLanguage>(Utils.EnumArray<GameLanguage>(), OnSetLanguageBtn, true, GameData.GetData().GameLanguage);
            Resolution = new PageUpDown<GameResolution>(Utils.EnumArray<GameResolution>(), OnSetResolutionBtn, true, GameData.GetData().Resolution);
            
            LangPageUpBtn.AddClickOp(ClickLangPageUpBtn);
            LangPageDownBtn.AddClickOp(ClickLangPageDownBtn);
            ResPageUpBtn.AddClickOp(ClickResPageUpBtn);
            ResPageDownBtn.AddClickOp(ClickResPageDownBtn);
            ReturnBtn.AddClickOp(OnClickCloseBtn);

            MouseMoveSwitch.Action_OnClickBtn = OnClickMouseMoveSwitch;
            
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnMoveDown);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnMoveUp);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnMoveLeft);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnMoveRight);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnConfirm);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickCloseBtn);
            
            // Holding a direction or the left/right hotkeys repeats the step at a 0.1 interval, on
            // top of the single-press bindings above.
            AddLongPressV2InputRepeatOp(HotkeyDefine.DirectionMove,0.1f,OnDirectionMove);
            AddLongPressButtonRepeatOp(HotkeyDefine.MoveLeft,0.1f,OnMoveLeft);
            AddLongPressButtonRepeatOp(HotkeyDefine.MoveRight,0.1f,OnMoveRight);

            // Keeps the mouse-move row and selection in step with input mode; OnDestroy removes
            // the handler.
            SingletonObj<EventHub>.I.OnInputModeChangeTo += OnInputModeChangeTo;
        }

        protected override void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnInputModeChangeTo -= OnInputModeChangeTo;
            base.OnDestroy();
        }

        private SelState curState;

        /// <summary>
        /// Every assignment repaints all rows, so only the new row shows highlighted, and the
        /// mouse-move switch is told whether it is selected.
        /// </summary>
        private SelState CurState
        {
            get => curState;
            set
            {
                curState = value;
                MusicBar.SetHighlight(curState == SelState.Music);
                SoundEffectBar.SetHighlight(curState == SelState.SoundEffect);
                EffectAlphaBar.SetHighlight(curState == SelState.EffectAlpha);
                foreach (var sel in MusicSels)
                    sel.color = curState == SelState.Music ? ColorBlock.highlightedColor : ColorBlock.normalColor;
                foreach (var sel in SoundEffectSels)
                    sel.color = curState == SelState.SoundEffect ? ColorBlock.highlightedColor : ColorBlock.normalColor;
                foreach (var sel in EffectAlphaSels)
                    sel.color = curState == SelState.EffectAlpha ? ColorBlock.highlightedColor : ColorBlock.normalColor;
                foreach (var sel in LanguageSels)
                    sel.color = curState == SelState.Language ? ColorBlock.highlightedColor : ColorBlock.normalColor;
                foreach (var sel in ResolutionSels)
                    sel.color = curState == SelState.Resolution ? ColorBlock.highlightedColor : ColorBlock.normalColor;
                foreach (var sel in ReturnSels)
                    sel.color = curState == SelState.Return ? ColorBlock.highlightedColor : ColorBlock.normalColor;
                foreach(var sel in MouseMoveSels)
                    sel.color = curState == SelState.MouseMove ? ColorBlock.highlightedColor : ColorBlock.normalColor;
                MouseMoveSwitch.SetSel(curState == SelState.MouseMove);
            }
        }

        /// <summary>
        /// Opening always selects Music and loads all values from saved data; the language label is
        /// the localized name key.
        /// </summary>
        public void ShowUI()
        {
            CurState = SelState.Music;
            MusicBar.SetValue(GameData.GetData().MusicVolume10);
            SoundEffectBar.SetValue(GameData.GetData().SEVolume10);
            EffectAlphaBar.SetValue(GameData.GetData().EAVolume10);
            LanguageText.text = "语言名".Localize();
            ResolutionText.text = ResolutionTextDisplay(GameData.GetData().Resolution);
            RefreshByInputMode();
        }

        /// <summary>
        /// The mouse-move row is visible only in keyboard mode, and its switch shows the stored
        /// value.
        /// </summary>
        private void RefreshByInputMode()
        {
            var keyboard = CustomInputManager.Instance.CurInputMode == InputMode.Keyboard;
            MouseMoveObj.SetActive(keyboard);
            MouseMoveSwitch.SetSwitch(GameData.GetData().MouseMove);
        }

        /// <summary>
        /// Changing a bar directly selects its row first, so the highlight follows the mouse before
        /// the volume is saved.
        /// </summary>
        private void OnSetMusicValue(int value)
        {
            if (CurState != SelState.Music)
                CurState = SelState.Music;
            GameDataManager.Instance.SetMusicVolume(value);
        }

        private void OnSetSoundEffectValue(int value)
        {
            if (CurState != SelState.SoundEffect)
                CurState = SelState.SoundEffect;
            GameDataManager.Instance.SetSEVolume(value);
        }

        private void OnSetEffectAlphaValue(int value)
        {
            if (CurState != SelState.EffectAlpha)
                CurState = SelState.EffectAlpha;
            GameDataManager.Instance.SetEffectAlpha(value);
        }

        /// <summary>
        /// Bar arrow buttons select their row, then reuse the keyboard stepping path, so bounds
        /// checks and saving are the same for both.
        /// </summary>
        private void OnMoveLeftInBar(SelState state)
        {
            if (CurState != state)
                CurState = state;
            OnMoveLeft();
        }
        
        private void OnMoveRightInBar(SelState state)
        {
            if (CurState != state)
                CurState = state;
            OnMoveRight();
        }
        
        /// <summary>
        /// The language is saved first, then the label re-reads its localized name key.
        /// </summary>
        private void OnSetLanguageBtn(GameLanguage language)
        {
            GameDataManager.Instance.SetLanguage(language);
            LanguageText.text = "语言名".Localize();
        }
        
        /// <summary>
        /// Clicking a page button selects its row as well as paging.
        /// </summary>
        private void ClickLangPageUpBtn()
        {
            CurState = SelState.Language;
            Language.PageUp();
        }
        
        private void ClickLangPageDownBtn()
        {
            CurState = SelState.Language;
            Language.PageDown();
        }
        
        /// <summary>
        /// Labels for windowed sizes. Fullscreen is handled separately by ResolutionTextDisplay,
        /// and any other value missing here makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<GameResolution, string> resolutionDisplay = new()
        {
            { GameResolution.W960_H540, "960*540" },
            { GameResolution.W1280_H720, "1280*720" },
            { GameResolution.W1600_H900, "1600*900" },
            { GameResolution.W1920_H1080, "1920*1080" },
        };
        /// <summary>
        /// Fullscreen gets a localized label; windowed sizes use fixed text such as "1280*720".
        /// </summary>
        private string ResolutionTextDisplay(GameResolution resolution)
        {
            return resolution == GameResolution.Fullscreen 
                ? "全屏提示".Localize() 
                : resolutionDisplay[resolution];
        }
        private void OnSetResolutionBtn(GameResolution resolution)
        {
            ResolutionText.text = ResolutionTextDisplay(resolution);
            GameDataManager.Instance.SetResolution(resolution);
        }

        /// <summary>
        /// Re-renders the resolution label when translatable text refreshes, since the fullscreen
        /// label is localized.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            ResolutionText.text = ResolutionTextDisplay(GameData.GetData().Resolution);
        }

        private void ClickResPageUpBtn()
        {
            CurState = SelState.Resolution;
            Resolution.PageUp();
        }
        
        private void ClickResPageDownBtn()
        {
            CurState = SelState.Resolution;
            Resolution.PageDown();
        }

        /// <summary>
        /// Single presses map each of the four directions straight to a step.
        /// </summary>
        private void OnDirectionMove(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    OnMoveUp();break;
                case InputDirection.Down:
                    OnMoveDown();break;
                case InputDirection.Left:
                    OnMoveLeft();break;
                case InputDirection.Right:
                    OnMoveRight();break;
            }
        }

        /// <summary>
        /// Held input: zero is ignored and the dominant axis wins, with ties going vertical. For
        /// example, (0.5, -0.7) moves down.
        /// </summary>
        private void OnDirectionMove(Vector2 v2)
        {
            if (v2 == Vector2.zero)
                return;
            if (Mathf.Abs(v2.x) > Mathf.Abs(v2.y))
            {
                if (v2.x < 0)
                    OnMoveLeft();
                else 
                    OnMoveRight();
            }
            else
            {
                if (v2.y > 0)
                    OnMoveUp();
                else
                    OnMoveDown();
            }
        }
        
        /// <summary>
        /// Wraps at the end: in keyboard mode Return sits at index 6, and (6+1)%7 = 0 returns to
        /// Music.
        /// </summary>
        private void OnMoveDown()
        {
            var curIndex = CurSels.IndexOf(CurState);
            CurState = CurSels[(curIndex + 1) % CurSels.Length];
        }
        /// <summary>
        /// Adds the length before the modulo so index 0 wraps: in gamepad mode, (0-1+6)%6 = 5 moves
        /// from Music to Return.
        /// </summary>
        private void OnMoveUp()
        {
            var curIndex = CurSels.IndexOf(CurState);
            CurState = CurSels[(curIndex - 1 + CurSels.Length) % CurSels.Length];
        }

        /// <summary>
        /// Bars drop by one and stop at 0, saving the new value. Language and resolution invoke
        /// their page-down button's onClick, which also reselects the row. MouseMove turns the
        /// switch off.
        /// </summary>
        private void OnMoveLeft()
        {
            switch (CurState)
            {
                case SelState.Music:
                    if (MusicBar.Value == 0)
                        return;
                    MusicBar.SetValue(MusicBar.Value - 1);
                    GameDataManager.Instance.SetMusicVolume(MusicBar.Value);
                    break;
                case SelState.SoundEffect:
                    if (SoundEffectBar.Value == 0)
                        return;
                    SoundEffectBar.SetValue(SoundEffectBar.Value - 1);
                    GameDataManager.Instance.SetSEVolume(SoundEffectBar.Value);
                    break;
                case SelState.EffectAlpha:
                    if (EffectAlphaBar.Value == 0)
                        return;
                    EffectAlphaBar.SetValue(EffectAlphaBar.Value - 1);
                    GameDataManager.Instance.SetEffectAlpha(EffectAlphaBar.Value);
                    break;
                case SelState.Language:
                    LangPageDownBtn.onClick?.Invoke();
                    break;
                case SelState.Resolution:
                    ResPageDownBtn.onClick?.Invoke();
                    break;
                case SelState.MouseMove:
                    SetMouseMoveAndRefresh(false);break;
            }
        }

        /// <summary>
        /// Mirror of OnMoveLeft: bars rise by one up to Total, the page-up buttons fire, and
        /// MouseMove turns the switch on.
        /// </summary>
        private void OnMoveRight()
        {
            switch (CurState)
            {
                case SelState.Music:
                    if (MusicBar.Value == MusicBar.Total)
                        return;
                    MusicBar.SetValue(MusicBar.Value + 1);
                    GameDataManager.Instance.SetMusicVolume(MusicBar.Value);
                    break;
                case SelState.SoundEffect:
                    if (SoundEffectBar.Value == SoundEffectBar.Total)
                        return;
                    SoundEffectBar.SetValue(SoundEffectBar.Value + 1);
                    GameDataManager.Instance.SetSEVolume(SoundEffectBar.Value);
                    break;
                case SelState.EffectAlpha:
                    if (EffectAlphaBar.Value == EffectAlphaBar.Total)
                        return;
                    EffectAlphaBar.SetValue(EffectAlphaBar.Value + 1);
                    GameDataManager.Instance.SetEffectAlpha(EffectAlphaBar.Value);
                    break;
                case SelState.Language:
                    LangPageUpBtn.onClick?.Invoke();
                    break;
                case SelState.Resolution:
                    ResPageUpBtn.onClick?.Invoke();
                    break;
                case SelState.MouseMove:
                    SetMouseMoveAndRefresh(true);break;
            }
        }

        /// <summary>
        /// Confirm only acts on the Return and MouseMove rows; the other rows are changed with
        /// left/right.
        /// </summary>
        private void OnConfirm()
        {
            if (CurState == SelState.Return)
                ReturnBtn.onClick?.Invoke();
            if (CurState == SelState.MouseMove)
                SetMouseMoveAndRefresh(!GameData.GetData().MouseMove);
        }

        private void OnClickCloseBtn()
        {
            CloseUI();
        }

        /// <summary>
        /// Switching to gamepad while MouseMove is selected moves the selection to Music, because
        /// that row leaves PadSels and is hidden.
        /// </summary>
        private void OnInputModeChangeTo(InputMode mode)
        {
            RefreshByInputMode();
            if (CurState == SelState.MouseMove && mode == InputMode.Gamepad)
                CurState = SelState.Music;
        }

        /// <summary>
        /// Clicking the switch selects its row and flips the stored value.
        /// </summary>
        private void OnClickMouseMoveSwitch()
        {
            CurState = SelState.MouseMove;
            SetMouseMoveAndRefresh(!GameData.GetData().MouseMove);
        }

        /// <summary>
        /// The switch reads the stored value back from GameData rather than using b directly, so it
        /// shows what was actually saved.
        /// </summary>
        private void SetMouseMoveAndRefresh(bool b)
        {
            GameDataManager.Instance.SetMouseMove(b);
            MouseMoveSwitch.SetSwitch(GameData.GetData().MouseMove);
        }
    }

}
