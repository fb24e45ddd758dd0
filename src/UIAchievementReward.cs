/*
 * Presents a list of achievement rewards one at a time. ShowUI stores the reward ids and an
 * optional player, and ShowReward shows the entry at rewardIndex and then advances the index. The
 * confirm button stays hidden until the animator leaves a state. While it is hidden, confirm
 * clicks and hotkeys are ignored. After the last reward, confirm closes the screen. It then starts
 * a new game with the stored player's settings, or opens the start screen when no player was
 * given.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UIAchievementReward : UIMain
    {
        [SerializeField]
        private Animator Ani;
        [SerializeField]
        private GameObject CharacterRewardObj;
        [SerializeField]
        private GameObject DifficultyRewardObj;
        [SerializeField]
        private GameObject EndlessDifficultyRewardObj;
        [SerializeField]
        private GameObject OrganRewardObj;
        [SerializeField]
        private GameObject EndlessReservePointObj;
        [SerializeField]
        private GameObject FunModeObj;
        [SerializeField]
        private GameObject DailyChallengObj;

        [SerializeField]
        private SelCharacterUnit SelCharacterUnit;

        [SerializeField]
        private Image DifficultyImg;
        [SerializeField]
        private Image EndlessDifficultyImg;
        [SerializeField]
        private Image OrganImg;

        [SerializeField]
        private GeneralBottomBtns GeneralBottomBtns;
        [SerializeField]
        private Text RewardNameText;
        [SerializeField]
        private Text RewardDescText;

        [SerializeField]
        private ParticleSystemRenderer PSR;
        [SerializeField]
        private Canvas ChildCanvas;

        /// <summary>
        /// Reward ids to show; ShowReward reads rewards[rewardIndex], so the list needs at least
        /// one entry.
        /// </summary>
        List<int> rewards;
        /// <summary>
        /// Index of the next reward to show, one past the reward on screen.
        /// </summary>
        int rewardIndex;
        Player m_player;

        protected override void Awake()
        {
            base.Awake();

            GeneralBottomBtns.Show(
                (BottomBtnType.Confirm, OnClickConfirm)
            );

            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickConfirm, true);

            // OnStateExit re-enables the confirm button once an animator state ends.
            Ani.Regist(AnimatorStateBehaviour.StateType.OnStateExit, OnStateExit);
        }
        protected override void Update()
        {
            base.Update();
            // Reapplied every frame so the particles and child canvas stay in front if the panel's
            // order changes. Example: canvas order 10 gives particles 11 and the child canvas 12.
            PSR.sortingOrder = m_canvas.sortingOrder + 1;
            ChildCanvas.sortingOrder = m_canvas.sortingOrder + 2;
        }

        public void ShowUI(List<int> achievementRewards, Player playerToRetry)
        {
            rewards = achievementRewards;
            rewardIndex = 0;
            m_player = playerToRetry;
            ShowReward();
        }

        private void ShowReward()
        {
            // Hidden until the reveal animation leaves its state.
            GeneralBottomBtns.gameObject.SetActive(false);
            var rewardInfo = CsvManager.Instance.GetCsvAchievementReward(rewards[rewardIndex]);
            var type = rewardInfo.type;
            // One reward object is active per type. ReservePoint, FunMode and DailyChallenge have
            // no case below, so they show only their object and the name.
            CharacterRewardObj.SetActive(type == Achievement.AchievementReward.Character);
            DifficultyRewardObj.SetActive(type == Achievement.AchievementReward.Difficulty);
            EndlessDifficultyRewardObj.SetActive(type == Achievement.AchievementReward.EndlessDifficulty);
            OrganRewardObj.SetActive(type == Achievement.AchievementReward.Organ);
            EndlessReservePointObj.SetActive(type == Achievement.AchievementReward.ReservePoint);
            FunModeObj.SetActive(type == Achievement.AchievementReward.FunMode);
            DailyChallengObj.SetActive(type == Achievement.AchievementReward.DailyChallenge);
            switch (type)
            {
                case Achievement.AchievementReward.Character:
                    var characterCsv = CsvManager.Instance.GetCsvCharacter(rewardInfo.value);
                    SelCharacterUnit.SetCharacter(characterCsv);
                    SelCharacterUnit.PlayIdle();
                    break;
                case Achievement.AchievementReward.Organ:
                    var organCsv = CsvManager.Instance.GetCsvSkillOrganInfo(rewardInfo.value);
                    OrganImg.sprite = AssetManager.LoadSkillIcon(organCsv.icon, gameObject);
                    break;
                case Achievement.AchievementReward.Difficulty:
                    CsvDifficulty difficulty = CsvManager.Instance.GetCsvDifficulty(rewardInfo.value);
                    DifficultyImg.sprite = AssetManager.LoadMapIcon(difficulty.icon, gameObject);
                    break;
                case Achievement.AchievementReward.EndlessDifficulty:
                    CsvDifficulty endlessDifficulty = CsvManager.Instance.GetCsvDifficulty(rewardInfo.value);
                    EndlessDifficultyImg.sprite = AssetManager.LoadMapIcon(endlessDifficulty.icon, gameObject);
                    break;
            }
            RewardNameText.text = rewardInfo.rewardname;
            // Advanced after display. Example with 2 rewards: ShowUI leaves the index at 1, the
            // first confirm shows reward 1 and sets 2, and the second confirm closes.
            rewardIndex += 1;
        }

        private void OnStateExit(AnimatorStateInfo stateInfo, int layer)
        {
            GeneralBottomBtns.gameObject.SetActive(true);
        }

        private void OnClickConfirm()
        {
            // Also blocks the confirm hotkey while the animation runs.
            if (!GeneralBottomBtns.gameObject.activeSelf)
            {
                return;
            }
            if (rewardIndex < rewards.Count)
            {
                Ani.SetTrigger("start");
                ShowReward();
            }
            else
            {
                CloseUI();
                if (m_player != null)
                {
                    // Starts a fresh game with the same character, difficulty, endless, fun-mode
                    // and daily-challenge settings as the stored player.
                    UISelectDifficulty.CreateNewGame(m_player.CharacterID, m_player.PlayerGameData.Difficulty, m_player.EndlessMode, m_player.FunMode, m_player.DailyChallenge, m_player.DailyChallengeContent);
                }
                else
                {
                    UIManager.Instance.ShowUIContent<UIStartGame>(nameof(UIStartGame), UILayerType.General).ShowUI();
                }
                // Cleared so a later pass through this screen does not restart with a stale
                // player.
                m_player = null;
            }
        }
    }
}
