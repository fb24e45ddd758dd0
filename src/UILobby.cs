/*
 * Runs the lobby screen shown between levels. Four lobby buttons (workshop, shop, training, next
 * level) share one selected mode that drives their highlight, and a confirm action opens the
 * screen or scene for that mode. Side panels list the current character's talent skills and, in
 * daily challenge runs, the daily buffs. Awake wires the button callbacks and hotkeys once; ShowUI
 * must run on each opening to reset the selection, save data, refresh both panels and set the
 * music. The right stick sets a scroll direction field that Update applies every frame to the buff
 * list.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace Dradavio
{
    public class UILobby : UIMain
    {
        [SerializeField] private LobbyBtn WorkshopBtn;
        [SerializeField] private LobbyBtn ShopBtn;
        [SerializeField] private LobbyBtn TrainLevelBtn;
        [SerializeField] private LobbyBtn NextLevelBtn;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;
        [SerializeField] private Text LevelCountText;
        [SerializeField] private GameObject CharacterFeatureObj;
        [SerializeField] private Transform CharacterFeatureTrans;
        [SerializeField] private GameObject DailyChallengeObj;
        [SerializeField] private Transform DailyChallengeBuffTrans;
        [SerializeField] private ScrollRect ScrollRect;
        [SerializeField] private RectTransform BuffTrans;
        [SerializeField] private MoreHint MoreHint;

        /// <summary>
        /// Pivot (0,0) keeps the buff content at the bottom-left while it fits; (0,1) pins it to
        /// the top-left once it overflows, so scrolling starts from the top.
        /// </summary>
        private Vector2 pivotDefault = new Vector2(0, 0);
        private Vector2 pivotOnOverflow = new Vector2(0, 1);

        /// <summary>
        /// Pooled rows, grown on demand and never destroyed; rows beyond the current count are
        /// hidden and reused on the next ShowUI.
        /// </summary>
        private List<CharacterFeatureUnit> characterFeatureUnits = new List<CharacterFeatureUnit>();
        private List<CharacterFeatureUnit> dailyChallengeBuffsUnits = new List<CharacterFeatureUnit>();

        /// <summary>
        /// Left/right navigation relies on Workshop, Shop and Train being 0 to 2; NextLevel (3)
        /// sits outside that ring and is reached only with down.
        /// </summary>
        private enum Mode { Workshop, Shop, Train, NextLevel }
        /// <summary>
        /// lastMode holds whatever curMode was before the latest assignment, even when the new
        /// value is the same, and up uses it to leave NextLevel.
        /// </summary>
        private Mode curMode, lastMode;

        /// <summary>
        /// null means no scrolling, true scrolls down and false scrolls up; only the right stick
        /// handlers write it.
        /// </summary>
        private bool? scrollDown = null;

        protected override void Awake()
        {
            base.Awake();

            // Entering a button only selects its mode; its click then confirms CurMode, which the
            // enter callback has already set to that button.
            WorkshopBtn.Action_OnEnterLobbyBtn = () => CurMode = Mode.Workshop;
            ShopBtn.Action_OnEnterLobbyBtn = () => CurMode = Mode.Shop;
            TrainLevelBtn.Action_OnEnterLobbyBtn = () => CurMode = Mode.Train;
            NextLevelBtn.Action_OnEnterLobbyBtn = () => CurMode = Mode.NextLevel;

            WorkshopBtn.Action_OnClickBtn = OnClickConfirm;
            ShopBtn.Action_OnClickBtn = OnClickConfirm;
            TrainLevelBtn.Action_OnClickBtn = OnClickConfirm;
            NextLevelBtn.Action_OnClickBtn = OnClickConfirm;

            MoreHint.SetWithR(true);

            // The bottom confirm button and the confirm hotkey run the same handler as the four
            // lobby buttons.
            GeneralBottomBtns.Show((BottomBtnType.Confirm, OnClickConfirm));

            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickConfirm, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnClickLeftBtn, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnClickRightBtn, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnClickUpBtn, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnClickDownBtn, true);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickEscape, true);
            AddHotkeyOp(HotkeyDefine.RightStick, OnRightStickMovePersistent);
        }

        protected override void Update()
        {
            base.Update();

            if (scrollDown.HasValue)
            {
                // Runs each frame while the stick is held, passing 1 for down and -1 for up.
                ScrollRect.ManualScrollVertical(scrollDown.Value ? 1 : -1);
            }

            BuffTrans.pivot = ScrollRect.VerticalOverflow() ? pivotOnOverflow : pivotDefault;
            // The "more" hint is visible exactly when the buff list overflows its viewport.
            MoreHint.gameObject.SetActive(ScrollRect.VerticalOverflow());
        }

        /// <summary>
        /// Every assignment goes through this setter, so all four highlights stay in step with the
        /// mode.
        /// </summary>
        private Mode CurMode
        {
            get => curMode;
            set
            {
                lastMode = curMode;
                curMode = value;

                UpdateHighlight();
            }
        }

        public void ShowUI()
        {
            // Each opening resets the selection to Workshop.
            CurMode = Mode.Workshop;

            // The level count is shown one-based: a CurLevelCount of 0 displays "1".
            LevelCountText.text = (Player.GetPlayer().CurLevelCount + 1).ToString();

            // Opening the lobby records the player and saves all data each time.
            GameSaveManager.Instance.RecordPlayer();
            GameDriver.I.SaveAllData();

            ShowCharacterFeature();
            ShowDailyChallengeBuff();

            SoundManager.Instance.PlayBattleBgm();
            SoundManager.Instance.SetBgmVolumeLow();
        }

        /// <summary>
        /// Reads the talent skill ids of the player's character from CSV data and hides the whole
        /// panel when there are none.
        /// </summary>
        private void ShowCharacterFeature()
        {
            int[] raw = CsvManager.Instance.GetCsvCharacter(Player.GetPlayer().CharacterID).TalentSkills;
            bool show = raw.Length > 0;
            CharacterFeatureObj.SetActive(show);
            if (show)
            {
                // Grows the pool to the number of skills; for example, with 5 pooled rows and 3
                // skills, rows 0 to 2 are filled and rows 3 and 4 are hidden.
                while (characterFeatureUnits.Count < raw.Length)
                {
                    CharacterFeatureUnit unit = UIManager.Instance.LoadUIContent<CharacterFeatureUnit>("CharacterFeatureUnit", CharacterFeatureTrans);
                    characterFeatureUnits.Add(unit);
                }

                for (int i = 0; i < characterFeatureUnits.Count; i++)
                {
                    bool valid = i < raw.Length;
                    CharacterFeatureUnit unit = characterFeatureUnits[i];
                    unit.gameObject.SetActive(valid);
                    if (valid)
                    {
                        unit.SetContent(raw[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Works like ShowCharacterFeature, but for the player's daily skills, and each row shows
        /// the id of the skill's talent.
        /// </summary>
        private void ShowDailyChallengeBuff()
        {

            var player = Player.GetPlayer();
            DailyChallengeObj.SetActive(player.DailyChallenge);
            if (player.DailyChallenge)
            {
                while (player.DailySkills.Count > dailyChallengeBuffsUnits.Count)
                {
                    CharacterFeatureUnit unit = UIManager.Instance.LoadUIContent<CharacterFeatureUnit>("CharacterFeatureUnit", DailyChallengeBuffTrans);
                    dailyChallengeBuffsUnits.Add(unit);
                }

                for (int i = 0; i < dailyChallengeBuffsUnits.Count; i++)
                {
                    var b = dailyChallengeBuffsUnits[i];
                    var flag = i < player.DailySkills.Count;
                    b.gameObject.SetActive(flag);
                    if (flag)
                    {
                        var cs = player.DailySkills[i];
                        b.SetContent(cs.CsvCharacterTalent.id);
                    }
                }
            }
        }

        private void UpdateHighlight()
        {
            WorkshopBtn.UpdateHighlight(CurMode == Mode.Workshop);
            ShopBtn.UpdateHighlight(CurMode == Mode.Shop);
            TrainLevelBtn.UpdateHighlight(CurMode == Mode.Train);
            NextLevelBtn.UpdateHighlight(CurMode == Mode.NextLevel);
        }

        #region 按键相关

        /// <summary>
        /// Workshop and pause open over the lobby without closing it; shop, training and next level
        /// close the lobby first.
        /// </summary>
        private void OnClickConfirm()
        {
            switch (CurMode)
            {
                case Mode.Workshop:
                    UIManager.Instance.ShowUIContent<UISkillWorkshop>("UISkillWorkshop").ShowUI();
                    break;
                case Mode.Shop:
                    CloseUI();
                    UIManager.Instance.ShowUIContent<UIShop>("UIShop").ShowUI();
                    break;
                case Mode.Train:
                    // Training and the next level are refused, with a tip, when battle-start HP
                    // costs would use up the player's max HP.
                    if (!CheckSkillLoseHPState())
                    {
                        return;
                    }
                    CloseUI();
                    MapSceneManager.Instance.EnterTrainScene(Player.GetPlayer());
                    SoundManager.Instance.SetBgmVolumeRecover();
                    break;
                case Mode.NextLevel:
                    if (!CheckSkillLoseHPState())
                    {
                        return;
                    }
                    // If any brain has a reason other than NormalEffect, the player must accept a
                    // warning window, which then calls EnterNextLevel.
                    bool flag = false;
                    foreach (var item in Player.GetPlayer().Brains)
                    {
                        if (item.UnEffectReason != BrainUnEffectReason.NormalEffect)
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (flag)
                    {
                        UIManager.Instance.ShowUIContent<UIGeneralConfirmWindow>("UIGeneralConfirmWindow").ShowUI("存在大脑瘫痪提示".Localize(), EnterNextLevel);
                    }
                    else
                    {
                        EnterNextLevel();
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds up LoseValue over the talent skills that implement IBattleStartLoseHP; equal to max
        /// HP also fails, so MaxHP 100 with costs 60 and 40 is blocked.
        /// </summary>
        private bool CheckSkillLoseHPState()
        {
            int allLoseHP = 0;
            Player player = Player.GetPlayer();
            foreach (var item in player.CharacterTalentSkills)
            {
                if (item is IBattleStartLoseHP i) allLoseHP += i.LoseValue;
            }
            if (allLoseHP >= player.MaxHP)
            {
                this.ShowGeneralTip("血量不足以抵扣的入场提示".Localize());
                return false;
            }
            return true;
        }

        private void EnterNextLevel()
        {
            CloseUI();
            // The player's stored difficulty is passed as its integer value.
            MapSceneManager.Instance.EnterMapScene((int)Player.GetPlayer().PlayerGameData.Difficulty, true);
            SoundManager.Instance.SetBgmVolumeRecover();
        }

        private void OnDirectionMove(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up: OnClickUpBtn(); break;
                case InputDirection.Down: OnClickDownBtn(); break;
                case InputDirection.Left: OnClickLeftBtn(); break;
                case InputDirection.Right: OnClickRightBtn(); break;
            }
        }

        private void OnClickLeftBtn()
        {
            if (CurMode != Mode.NextLevel)
            {
                // Steps back through the three top modes: Workshop (0) goes to Train ((0+2)%3=2),
                // Shop goes to Workshop. Left and right do nothing on NextLevel.
                CurMode = (Mode)(((int)CurMode + 2) % 3);
            }
        }

        private void OnClickRightBtn()
        {
            if (CurMode != Mode.NextLevel)
            {
                // Steps forward with wraparound: Train (2) goes to Workshop ((2+1)%3=0).
                CurMode = (Mode)(((int)CurMode + 1) % 3);
            }
        }

        private void OnClickUpBtn()
        {
            // Returns to the top button that was selected before moving down.
            if (CurMode == Mode.NextLevel)
            {
                CurMode = lastMode;
            }
        }

        private void OnClickDownBtn()
        {
            if (CurMode != Mode.NextLevel)
            {
                CurMode = Mode.NextLevel;
            }
        }

        private void OnClickEscape()
        {
            UIManager.Instance.ShowUIContent<UIPause>("UIPause").ShowUI(false);
        }

        private void OnRightStickMovePersistent(Vector2 v2)
        {
            // Only a tilt past 0.5 either way scrolls; inside that dead zone both directions are
            // released.
            if (v2.y > 0.5f)
            {
                OnScrollUp(true);
            }
            else if (v2.y < -0.5f)
            {
                OnScrollDown(true);
            }
            else
            {
                OnScrollUp(false);
                OnScrollDown(false);
            }
        }

        private void OnScrollDown(bool b)
        {
            // Releasing clears the field only if it still holds this direction, so releasing down
            // does not cancel an active scroll up.
            if (b)
            {
                scrollDown = true;
            }
            else if (scrollDown == true)
            {
                scrollDown = null;
            }
        }

        private void OnScrollUp(bool b)
        {
            // Stick up sets false, which Update turns into -1 for ManualScrollVertical.
            if (b)
            {
                scrollDown = false;
            }
            else if (scrollDown == false)
            {
                scrollDown = null;
            }
        }

        #endregion
    }
}
