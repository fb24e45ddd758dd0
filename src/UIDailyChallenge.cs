/*
 * Runs the daily challenge screen. It shows the challenge date, the character, the buff and debuff
 * descriptions, a countdown to the next day, and a paged Steam leaderboard that switches between
 * global and friend entries. ShowUI must run before the screen is used, because it sets m_Content
 * and the countdown that Update and the text refresh read. Every page change goes through the
 * PageIndex setter, which updates the page buttons and then redraws the current leaderboard type
 * from entries DailyChallengeManager has already downloaded. Starting a game checks for a save to
 * overwrite and for a day rollover, and a rollover reopens the daily challenge from the start
 * screen.
 */
using System;
using Steamworks;
using Swift;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Dradavio
{
    public class UIDailyChallenge : UIMain
    {
        private enum LeaderboardType
        {
            Global,
            Friend,
        }
        
        [SerializeField] private Text DateText;
        [SerializeField] private SelCharacterUnit CharacterUnit;
        [SerializeField] private GameObject DetailPadTipObj;
        [SerializeField] private GameObject DetailKbTipObj;
        [SerializeField] private Button DetailKbBtn;
        [SerializeField] private Text CharacterText;
        [SerializeField] private ScrollRect ChallengeBuffScroll;
        [SerializeField] private Text ChallengeBuffText;
        [SerializeField] private Text ChallengeDebuffText;
        [SerializeField] private Button StartGameBtn;
        [SerializeField] private GameObject StartGamePadTipObj;
        [SerializeField] private Text LeftTimeText;
        [SerializeField] private RectTransform UnitsTrans;
        [SerializeField] private Button LeftPageBtn;
        [SerializeField] private Button RightPageBtn;
        [SerializeField] private GameObject PageGamepadTipObj;
        [SerializeField] private GameObject LeftPageGamepadTipObj;
        [SerializeField] private GameObject RightPageGamepadTipObj;
        [SerializeField] private Button SelfRankBtn;
        [SerializeField] private GameObject SelfRankGamepadTipObj;
        [SerializeField] private GameObject SelfRankKbTipObj;
        [SerializeField] private Button GlobalBtn;
        [SerializeField] private GameObject GlobalObj;
        [SerializeField] private Button FriendBtn;
        [SerializeField] private GameObject FriendObj;
        [SerializeField] private GameObject TypeGamepadTipObj;
        [SerializeField] private MoreHint MoreHint;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;
        
        /// <summary>
        /// Supplies downloaded leaderboard entries, entry counts, ranks, player names and the
        /// current time; fetched once in Awake.
        /// </summary>
        private DailyChallengeManager DM;

        /// <summary>
        /// Rows found under UnitsTrans in hierarchy order; the same rows are reused for every page
        /// and both leaderboard types.
        /// </summary>
        private LeaderboardUnit[] LeaderboardUnits;

        private DailyChallengeContent m_Content;

        /// <summary>
        /// Countdown to the next day, reduced by each frame's delta time; its default of zero would
        /// make Update treat the day as over if Update ran before ShowUI set it.
        /// </summary>
        private TimeSpan m_TodayLeftTime;

        private int m_PageIndex;
        /// <summary>
        /// Setting this always redraws, even when the value is unchanged, so assigning it is how
        /// callers force a refresh of the buttons and the current board.
        /// </summary>
        private int PageIndex 
        {
            get => m_PageIndex;
            set
            {
                m_PageIndex = value;
                RefreshPageBtn();
                switch (CurLeaderboardType)
                {
                    case LeaderboardType.Global:
                        RefreshGlobalLeaderboard(m_PageIndex);
                        break;
                    case LeaderboardType.Friend:
                        RefreshFriendLeaderboard(m_PageIndex);
                        break;
                }
            }
        }

        /// <summary>
        /// Holds the number of leaderboard rows, which the page-count and self-rank maths use as
        /// rows per page.
        /// </summary>
        private int PageCount;

        private LeaderboardType CurLeaderboardType;

        /// <summary>
        /// Null means no scrolling; true scrolls the buff text with +1 and false with -1 on every
        /// frame while set by the right stick.
        /// </summary>
        private bool? scrollDown;

        protected override void Awake()
        {
            base.Awake();
            DM = GameCore.I.Get<DailyChallengeManager>();
            LeaderboardUnits = UnitsTrans.GetComponentsInChildren<LeaderboardUnit>();
            for (int i = 0; i < LeaderboardUnits.Length; i++)
            {
                // The index comes from the GetComponentsInChildren order, so rearranging the rows
                // in the hierarchy changes their numbering.
                LeaderboardUnits[i].SetIndex(i);
                LeaderboardUnits[i].HideInfo();
            }

            PageCount = LeaderboardUnits.Length;
            
            DetailKbBtn.AddClickOp(ShowCharacterAndDifficultyDetail);
            StartGameBtn.AddClickOp(OnClickStartGame);
            LeftPageBtn.AddClickOp(OnClickLeftPageBtn);
            RightPageBtn.AddClickOp(OnClickRightPageBtn);
            SelfRankBtn.AddClickOp(OnClickSelfRankBtn);
            GlobalBtn.AddClickOp(OnClickGlobalBtn);
            FriendBtn.AddClickOp(OnClickFriendBtn);
            
            //快捷键
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickReturn);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopX, OnClickStartGame);
            AddHotkeyButtonOp(HotkeyDefine.GeneralLB, OnClickLeftPageBtn);
            AddHotkeyButtonOp(HotkeyDefine.GeneralRB, OnClickRightPageBtn);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopLT, OnChangeType);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopRT, OnChangeType);
            AddHotkeyButtonOp(HotkeyDefine.GeneralPadSelect, OnClickSelfRankBtn);
            AddHotkeyButtonOp(HotkeyDefine.GeneralPadStart, ShowCharacterAndDifficultyDetail);
            // Registered with AddHotkeyOp, so OnRightStickMovePersistent receives the stick
            // vector, including the centred position that stops the scrolling.
            AddHotkeyOp(HotkeyDefine.RightStick, OnRightStickMovePersistent);
            
            //常规底部按钮
            GeneralBottomBtns.Show((BottomBtnType.Return, OnClickReturn));
            
            MoreHint.SetWithR(true);
            // Removed again in OnDestroy, so the shared EventHub keeps no reference to a destroyed
            // screen.
            SingletonObj<EventHub>.I.OnInputModeChangeTo += RefreshInputTip;
        }

        protected override void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnInputModeChangeTo -= RefreshInputTip;
            base.OnDestroy();
        }

        protected override void Update()
        {
            base.Update();
            // The label is written before the subtraction, so it lags one frame; the "hh" format
            // drops whole days from the value.
            LeftTimeText.text = m_TodayLeftTime.ToString(@"hh\:mm\:ss");
            m_TodayLeftTime = m_TodayLeftTime.Subtract(TimeSpan.FromSeconds(Time.deltaTime));

            // When the countdown reaches zero, it is clamped to zero, and RefreshNewDayData closes
            // this screen so the next day's challenge is loaded.
            if (m_TodayLeftTime <= TimeSpan.Zero)
            {
                m_TodayLeftTime = TimeSpan.Zero;
                RefreshNewDayData();
            }
            
            if (scrollDown != null)
            {
                ChallengeBuffScroll.ManualScrollVertical(scrollDown.Value ? 1 : -1);
            }
        }

        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            ShowTextContent();
        }

        public void ShowUI(DailyChallengeContent content)
        {
            var date = content.DateTime;
            // Month and day are written without zero padding.
            DateText.text = $"-{date.Year}/{date.Month}/{date.Day}-";
            m_Content = content;

            var csv = CsvManager.Instance.GetCsvCharacter(content.CharacterID);
            CharacterUnit.SetCharacter(csv, true);
            CharacterUnit.PlayIdle();

            ShowTextContent();

            //明日剩余时间
            m_TodayLeftTime = DM.GetCurrentTime.TodayLeftTime();
            
            // The type must be set before PageIndex, because the setter picks the board to redraw
            // from CurLeaderboardType.
            CurLeaderboardType = LeaderboardType.Global;
            PageIndex = 0;
            RefreshLeaderboardType();
            // The PageIndex assignment above has already drawn global page 0, so this draws the
            // same page a second time.
            RefreshGlobalLeaderboard(0);
            RefreshInputTip(CustomInputManager.Instance.CurInputMode);
        }

        /// <summary>
        /// Both trigger hotkeys map here, so either one flips between the global and friend boards.
        /// </summary>
        private void OnChangeType()
        {
            if (CurLeaderboardType == LeaderboardType.Global)
            {
                OnClickFriendBtn();
            }
            else
            {
                OnClickGlobalBtn();
            }
        }

        private void OnClickGlobalBtn()
        {
            // The early return keeps the current page when the active type is chosen again; a real
            // switch always resets to page 0.
            if (CurLeaderboardType == LeaderboardType.Global)
            {
                return;
            }
            
            CurLeaderboardType = LeaderboardType.Global;
            RefreshLeaderboardType();
            PageIndex = 0;
        }

        private void OnClickFriendBtn()
        {
            if (CurLeaderboardType == LeaderboardType.Friend)
            {
                return;
            }

            CurLeaderboardType = LeaderboardType.Friend;
            RefreshLeaderboardType();
            PageIndex = 0;
        }

        private void RefreshLeaderboardType()
        {
            // The button for the active type is hidden and its panel shown, so only the other
            // type's button can be clicked.
            GlobalBtn.gameObject.SetActive(CurLeaderboardType != LeaderboardType.Global);
            GlobalObj.SetActive(CurLeaderboardType == LeaderboardType.Global);
            
            FriendBtn.gameObject.SetActive(CurLeaderboardType != LeaderboardType.Friend);
            FriendObj.SetActive(CurLeaderboardType == LeaderboardType.Friend);
        }

        private void RefreshGlobalLeaderboard(int page)
        {
            // Page p covers indices p*10 to p*10+9; for example, page 2 reads entries 20 to 29.
            var start = page * 10;
            var end = (page + 1) * 10 - 1;
            // If the first index of the page is not downloaded, the rows keep whatever they showed
            // before.
            if (DM.IndexExistedInDownloadedEntries(start))
            {
                for (int i = 0; i < LeaderboardUnits.Length; i++)
                {
                    LeaderboardUnits[i].HideInfo();
                }
                var index = 0;
                DM.ForEachDownloadedEntries(start, end, (entry) =>
                {
                    // The row is taken before the SteamID check, so an entry with ID 0 still uses
                    // up a row and leaves it hidden.
                    var unit = LeaderboardUnits[index];
                    index++;
                    if (entry.m_steamIDUser.m_SteamID == 0)
                    {
                        return;
                    }
                    // The name arrives through a callback, and the captured unit keeps a late
                    // callback writing to the row its entry was assigned; the last argument marks
                    // the local user's own entry.
                    DM.GetPlayerName(entry.m_steamIDUser, (nickName) =>
                    {
                        unit.SetInfo(entry.m_nGlobalRank, nickName, entry.m_nScore, entry.m_steamIDUser == SteamUser.GetSteamID());
                    });
                });
            }
        }
        
        private void RefreshFriendLeaderboard(int page)
        {
            var start = page * 10;
            var end = (page + 1) * 10 - 1;
            if (DM.IndexExistedInDownloadedFriendEntries(start))
            {
                for (int i = 0; i < LeaderboardUnits.Length; i++)
                {
                    LeaderboardUnits[i].HideInfo();
                }
                // This writes the backing field directly rather than the setter, which avoids
                // re-entering the refresh.
                m_PageIndex = page;
                var index = 0;
                DM.ForEachDownloadedFriendEntries(start, end, (entry) =>
                {
                    var unit = LeaderboardUnits[index];
                    index++;
                    if (entry.m_steamIDUser.m_SteamID == 0)
                    {
                        return;
                    }
                    DM.GetPlayerName(entry.m_steamIDUser, (nickName) =>
                    {
                        unit.SetInfo(entry.m_nGlobalRank, nickName, entry.m_nScore, entry.m_steamIDUser == SteamUser.GetSteamID());
                    });
                });
            }
        }
        
        private void ShowTextContent()
        {
            // Reads m_Content, so it only works after ShowUI; it runs again when the language
            // changes, through TranslatableTextContentDisplay.
            CharacterText.text = CsvManager.Instance.GetCsvCharacter(m_Content.CharacterID).name;
            ChallengeBuffText.text = CsvManager.Instance.GetCsvCharacterSkill(m_Content.Buff).desc;
            ChallengeDebuffText.text = CsvManager.Instance.GetCsvCharacterSkill(m_Content.Debuff).desc;
        }

        private void RefreshPageBtn()
        {
            //left
            LeftPageBtn.gameObject.SetActive(PageIndex > 0);
            LeftPageGamepadTipObj.SetActive(PageIndex > 0);
            
            //right
            var dataCount = CurLeaderboardType == LeaderboardType.Global ? DM.GlobalEntriesCount : DM.FriendEntriesCount;
            // This is ceiling division; for example, 25 entries with 10 rows gives (25+9)/10 = 3
            // pages, so the right button shows on pages 0 and 1.
            var pageCount = (dataCount + PageCount - 1) / PageCount;
            
            var showRightBtn = pageCount > (PageIndex + 1);
            RightPageBtn.gameObject.SetActive(showRightBtn);
            RightPageGamepadTipObj.SetActive(showRightBtn);
        }

        private void ShowCharacterAndDifficultyDetail()
        {
            var ui = UIManager.Instance.ShowUIContent<UIDailyChallengeDetail>(nameof(UIDailyChallengeDetail));
            ui.ShowUI(m_Content.CharacterID);
        }

        private void RefreshInputTip(InputMode mode)
        {
            DetailKbTipObj.SetActive(mode == InputMode.Keyboard);
            DetailPadTipObj.SetActive(mode == InputMode.Gamepad);

            // The more-content hint appears only with a gamepad, and only when the buff text
            // overflows its scroll view.
            MoreHint.gameObject.SetActive(mode == InputMode.Gamepad && UIExt.VerticalOverflow(ChallengeBuffScroll));
            
            StartGamePadTipObj.SetActive(mode == InputMode.Gamepad);
            
            PageGamepadTipObj.SetActive(mode == InputMode.Gamepad);
            TypeGamepadTipObj.SetActive(mode == InputMode.Gamepad);
            
            SelfRankGamepadTipObj.SetActive(mode == InputMode.Gamepad);
            SelfRankKbTipObj.SetActive(mode == InputMode.Keyboard);
        }

        private void OnClickStartGame()
        {
            // If a save could be continued, a localized confirmation is shown first, and
            // TryStartGame runs only from its callback.
            if (GameSaveData.ContinueValid())
            {
                this.ShowGeneralConfirmReturn(CsvLocalizeMiscExt.Localize("覆盖存档提示"), TryStartGame);
            }
            else
            {
                TryStartGame();
            }
        }

        private void TryStartGame()
        {
            // If the content's date is a different day from the current time, the board is
            // reloaded instead of starting yesterday's challenge.
            if (m_Content.DateTime.IsDifferentDay_0Oclock(DM.GetCurrentTime))
            {
                RefreshNewDayData();
                return;
            }
            CloseUI();
            UIManager.Instance.HideUIContent<UIStartGame>();
            // Starts a new run with the challenge's character and Difficulty.Daily, passing
            // m_Content along with it.
            UISelectDifficulty.CreateNewGame(m_Content.CharacterID, Difficulty.Daily, false, false, true, m_Content);
        }

        private void RefreshNewDayData()
        {
            // Closes everything, reopens the start screen, and then opens its daily challenge
            // view, which rebuilds this screen with fresh content.
            CloseUI();
            UIManager.Instance.HideAllUIContent();
            var ui = UIManager.Instance.ShowUIContent<UIStartGame>(nameof(UIStartGame));
            ui.ShowUI();
            UIManager.Instance.GetUIContent<UIStartGame>().ShowDailyChallenge();
        }

        private void OnClickLeftPageBtn()
        {
            // This guard keeps the page from going below zero.
            if (PageIndex >= 1)
            {
                PageIndex -= 1;
            }
        }

        private void OnClickRightPageBtn()
        {
            switch (CurLeaderboardType)
            {
                case LeaderboardType.Global:
                    // Uses the same ceiling page count as RefreshPageBtn, so the page never moves
                    // past the last page that holds entries.
                    var pageCount = (DM.GlobalEntriesCount + PageCount - 1) / PageCount;
                    if (pageCount > (PageIndex + 1))
                    {
                        PageIndex += 1;
                    }
                    break;
                case LeaderboardType.Friend:
                    pageCount = (DM.FriendEntriesCount + PageCount - 1) / PageCount;
                    if (pageCount > (PageIndex + 1))
                    {
                        PageIndex += 1;
                    }
                    break;
            }
        }

        private void OnClickSelfRankBtn()
        {
            // Ranks start at 1, and 0 means the player has no entry, in which case a tip is shown
            // instead of jumping.
            var rank = CurLeaderboardType == LeaderboardType.Global ? DM.GlobalRank : DM.FriendRank;
            if (rank == 0)
            {
                this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("没有玩家排名提示"));
                return;
            }
            // For example, rank 23 with 10 rows goes to page (23-1)/10 = 2.
            PageIndex = (rank - 1) / PageCount;
        }

        private void OnRightStickMovePersistent(Vector2 v2)
        {
            // There is a dead zone of 0.5 on the vertical axis; inside it, both directions are
            // released and scrolling stops.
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
            if (b)
            {
                scrollDown = true;
            }
            else
            {
                // A release clears the flag only when it matches this direction, so releasing one
                // direction never cancels the other.
                if (scrollDown!= null && scrollDown.Value)
                {
                    scrollDown = null;
                }
            }
        }
        
        private void OnScrollUp(bool b)
        {
            if (b)
            {
                scrollDown = false;
            }
            else
            {
                if (scrollDown!= null && scrollDown.Value == false)
                {
                    scrollDown = null;
                }
            }
        }

        private void OnClickReturn()
        {
            CloseUI();
        }
    }
}
