/*
 * Runs the end-of-run summary screen. ShowUI fills in the time, difficulty, level and character
 * level, plus the score for daily challenges, then marks the summary phase and saves the player.
 * Escape and Retry both end in ExitWithAutoRetry. For a daily challenge they first go through
 * CheckScoreNeedUploaded, which uploads the leaderboard score before calling the exit. In an
 * endless run with reserve points, the reserve screen returns its picks through
 * TempReserveSkillNode, and the exit commits them. The exit then shows achievement rewards, a new
 * game or the start screen.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Dradavio.CsvLocalizeMiscExt;
using static Dradavio.CustomInputManager;
using static UIExt;
using HD = HotkeyDefine;

namespace Dradavio
{
    public class UISummary : UIMain
    {
        [SerializeField] Text TimeText;
        [SerializeField] GameObject DifficultyObj;
        [SerializeField] Text DifficultyText;
        [SerializeField] Text LevelCountText;
        [SerializeField] Text CharacterLvText;
        [SerializeField] GameObject ScoreObj;
        [SerializeField] Text ScoreText;

        [SerializeField] GameObject EndlessRelatedObj;

        [SerializeField] GeneralBottomBtns GeneralBottomBtns;
        [SerializeField] Button ReserveBtn;

        [SerializeField] GameObject KBHotkeyTipObj;
        [SerializeField] GameObject PadHotkeyTipObj;

        private DailyChallengeManager DM;

        protected override void Awake()
        {
            base.Awake();

            DM = GameCore.I.Get<DailyChallengeManager>();

            AddHotkeyButtonOp(HD.Escape, OnClickEscape);
            AddHotkeyButtonOp(HD.Retry, OnClickRetry);
            AddHotkeyButtonOp(HD.Inventory, OnClickInventory);
            AddHotkeyButtonOp(HD.Reserve, OnClickReserveBtn);

            ReserveBtn.AddClickOp(OnClickReserveBtn, true);

            GeneralBottomBtns.Show((BottomBtnType.ReturnToMainMenu, OnClickEscape),
                                   (BottomBtnType.Retry, OnClickRetry),
                                   (BottomBtnType.Inventory, OnClickInventory));
        }

        /// <summary>
        /// Each frame, shows the keyboard or gamepad hotkey tip to match the current input mode. In
        /// any other mode both tips are hidden.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            var mode = CustomInputManager.Instance.CurInputMode;
            KBHotkeyTipObj.SetActive(mode == InputMode.Keyboard);
            PadHotkeyTipObj.SetActive(mode == InputMode.Gamepad);

        }

        public void ShowUI()
        {
            m_Player = Player.GetPlayer();
            // Drops reserve picks left over from an earlier summary, so only picks made on this
            // screen are committed.
            tempReserves.Clear();

            m_Player.SummaryPhase = true;
            GameSaveManager.Instance.RecordPlayer();

            var ts = TimeSpan.FromSeconds(m_Player.PlayerGameData.GameElapsed);
            // Formats hours:minutes:seconds with two-digit minutes and seconds. The (object)0 lets
            // the ternary mix an empty string with a zero. Example: 3725 seconds gives 1:02:05,
            // and 90000 seconds gives 25:00:00, because TotalHours does not wrap at a day.
            TimeText.text = $"{(int)ts.TotalHours}:{(ts.Minutes >= 10 ? "" : (object)0)}{ts.Minutes}:{(ts.Seconds >= 10 ? "" : (object)0)}{ts.Seconds}";
            DifficultyObj.SetActive(!m_Player.DailyChallenge);
            if (!m_Player.DailyChallenge)
                DifficultyText.text = ((int)m_Player.PlayerGameData.Difficulty).ToString();
            LevelCountText.text = m_Player.CurLevelCount.ToString();
            CharacterLvText.text = m_Player.Level.ToString();

            // Shown under the same test that OnClickReserveBtn and ExitWithAutoRetry use: endless
            // mode with reserve points above zero.
            EndlessRelatedObj.SetActive(m_Player.EndlessMode && GameData.GetData().GetEndlessReservePoints() > 0);

            ScoreObj.SetActive(m_Player.DailyChallenge);
            if (m_Player.DailyChallenge)
            {
                var score = m_Player.CalculateDailyChallengeScore();
                ScoreText.text = score.ToString();

                m_ScoreUploaded = false;
                successAni = false;
            }
        }

        /// <summary>
        /// m_ScoreUploaded stops the same score from being uploaded twice. successAni is set once a
        /// result tip has been shown, and after that any later check returns without calling back.
        /// </summary>
        bool m_ScoreUploaded;
        bool successAni;
        Player m_Player;

        /// <summary>
        /// Runs callback once the score has been dealt with. If the score is already uploaded or is
        /// zero, callback runs at once. Otherwise the upload happens behind a waiting window: its
        /// return button drops the exit, and its skip button exits without waiting.
        /// </summary>
        void CheckScoreNeedUploaded(Action callback)
        {
            if (successAni) return;

            if (m_ScoreUploaded || m_Player.CalculateDailyChallengeScore() == 0)
            {
                callback?.Invoke();
                return;
            }

            // Records that the user left the waiting window, so a late upload result neither opens
            // more windows nor runs the callback a second time.
            bool stopped = false;
            UIManager.Instance.ShowUIContent<UIGeneralConfirmWindow>(UIContentDefine.UIGeneralConfirmWindow)
                .ShowUIReturnSkip("正在上传分数提示".Localize(),
                                  () => stopped = true,
                                  () =>
                                  {
                                      stopped = true;
                                      callback?.Invoke();
                                  });

            DM.UploadLeaderboardScore(m_Player.DailyChallengeContent.DateTime,
                                      m_Player.CalculateDailyChallengeScore(),
                                      (r, f) =>
                                      {
                                          // The window is already gone. A score that landed still
                                          // counts as uploaded so that pressing again does not
                                          // upload a second time; a failed one is tried again.
                                          if (stopped)
                                          {
                                              if (!f)
                                                  m_ScoreUploaded = true;
                                              return;
                                          }

                                          // A set f is treated as a failed upload. A confirm
                                          // window offers to run the whole check again with the
                                          // same callback, or to skip straight to it.
                                          if (f)
                                          {
                                              UIManager.Instance.ShowUIContent<UIGeneralConfirmWindow>(UIContentDefine.UIGeneralConfirmWindow)
                                              .ShowUIConfirmSkip("上传失败重试提示".Localize(), () => CheckScoreNeedUploaded(callback), callback);
                                              return;
                                          }
                                          else
                                          {
                                              m_ScoreUploaded = true;
                                              successAni = true;
                                              UIManager.Instance.HideUIContent<UIGeneralConfirmWindow>();
                                              this.ShowGeneralTip("上传成功提示".Localize(), callback);
                                          }
                                      },
                                      () =>
                                      {
                                          successAni = true;
                                          UIManager.Instance.HideUIContent<UIGeneralConfirmWindow>();
                                          this.ShowGeneralTip("挑战内容过期提示".Localize(), callback);
                                      });
        }

        void OnClickEscape()
        {
            if (m_Player.DailyChallenge)
            {
                CheckScoreNeedUploaded(() => ExitWithAutoRetry(false));
                return;
            }
            ExitWithAutoRetry(false);
        }
        void OnClickRetry()
        {
            if (m_Player.DailyChallenge)
            {
                CheckScoreNeedUploaded(() => ExitWithAutoRetry(true));
                return;
            }
            ExitWithAutoRetry(true);

        }
        /// <summary>
        /// Order matters here. The player is read into a local before SetPlayer(null). Reserves are
        /// committed and the game-end event fires while the player is still set, and every later
        /// step uses the local copy.
        /// </summary>
        void ExitWithAutoRetry(bool retry)
        {
            var player = Player.GetPlayer();

            if (player.EndlessMode && GameData.GetData().GetEndlessReservePoints() > 0)
                GameData.GetData().ReserveSkillNode(player, tempReserves);

            SingletonObj<EventHub>.I.NotifyGameEnd(player);
            Player.SetPlayer(null);

            CloseUI();

            // Collects the reward ids of each achievement the run earned; achievements with no
            // rewards add nothing. If there are any rewards, the reward screen takes over and is
            // given the player only when retrying (null otherwise).
            var arl = new List<int>();
            foreach (var aid in player.PlayerGameData.Achievements)
            {
                var a = CsvManager.Instance.GetCsvAchievement(aid);
                if (a.rewards.Length == 0) continue;
                arl.AddRange(a.rewards);
            }
            if (arl.Count > 0)
                UIManager.Instance.ShowUIContent<UIAchievementReward>(UIContentDefine.UIAchievementReward).ShowUI(arl, retry ? player : null);
            else
            {
                // A retry starts a new game with the same character, difficulty, endless, fun and
                // daily challenge settings.
                if (retry)
                    UISelectDifficulty.CreateNewGame(player.CharacterID, player.PlayerGameData.Difficulty, player.EndlessMode, player.FunMode, player.DailyChallenge, player.DailyChallengeContent);
                else
                    UIManager.Instance.ShowUIContent<UIStartGame>(UIContentDefine.UIStartGame).ShowUI();
            }
        }

        void OnClickInventory()
        {
            UIManager.Instance.ShowUIContent<UISkillViewOnly>(UIContentDefine.UISkillViewOnly).ShowUI();
        }

        /// <summary>
        /// Ignored outside endless mode or with no reserve points left. If there are no skill nodes
        /// to keep, a tip is shown instead of the reserve screen.
        /// </summary>
        void OnClickReserveBtn()
        {
            var player = Player.GetPlayer();
            if (!player.EndlessMode || GameData.GetData().GetEndlessReservePoints() == 0) return;
            if (player.AllSkillNodes.Count == 0)
            {
                this.ShowGeneralTip("没有器官可保留提示".Localize());
                return;
            }
            UIManager.Instance.ShowUIContent<UIReserveOrgan>(UIContentDefine.UIReserveOrgan).ShowUI();
        }

        /// <summary>
        /// Skill nodes picked on the reserve screen. TempReserveSkillNode replaces the list
        /// reference, and ExitWithAutoRetry passes it to ReserveSkillNode.
        /// </summary>
        List<SkillNode> tempReserves = new List<SkillNode>();
        public void TempReserveSkillNode(List<SkillNode> es) => tempReserves = es;
    }
}
