/*
 * Runs the start menu. It wires up its buttons and keeps one highlighted button in CurSelBtn,
 * which drives the highlight animators and the directional navigation used by hotkeys, the stick
 * and the pointer. ShowUI chooses between start and continue visuals from the save state and
 * starts the start music, which CloseUI stops. Each button opens another UI; continuing a run also
 * restores the player and picks the scene to resume. The daily challenge loads remote data, then
 * waits before opening its window unless the user has dismissed the waiting prompt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Dradavio{
    public class UIStartGame : UIMain, IPointerDownHandler{
        [SerializeField] private DradavioButton StartOrContinueBtn;
        [SerializeField] private DradavioButton MenuBtn;
        [SerializeField] private DradavioButton ExitBtn;
        [SerializeField] private DradavioButton CollectionBtn;
        [SerializeField] private DradavioButton StartNewBtn;
        [SerializeField] private DradavioButton TutorialBtn;
        [SerializeField] private DradavioButton ContactUsBtn;
        [SerializeField] private DradavioButton DailyChallengeBtn;
        [SerializeField] private Animator StartOrContinueAni;
        [SerializeField] private Animator MenuAni;
        [SerializeField] private Animator ExitAni;
        [SerializeField] private Animator CollectionAni;
        [SerializeField] private Animator StartNewAni;
        [SerializeField] private Animator TutorialAni;
        [SerializeField] private Animator ContactUsAni;
        [SerializeField] private Animator DailyChallengeAni;
        [SerializeField] private Text VersionText;
        [SerializeField] private GameObject StartObj;
        [SerializeField] private GameObject ContinueObj;
        [SerializeField] private GameObject StartNewObj;
        [SerializeField] private GameObject DailyChallengeObj;
        private DailyChallengeManager DM;

        protected override void Awake() {
            base.Awake();
            // Cached once here; ShowDailyChallenge uses it to load data.
            DM = GameCore.I.Get<DailyChallengeManager>();
            StartOrContinueBtn.AddClickOp(OnClickStartOrContinueBtn);
            MenuBtn.AddClickOp(OnClickMenuBtn);
            ExitBtn.AddClickOp(OnClickExitBtn);
            CollectionBtn.AddClickOp(OnClickCollectionBtn);
            StartNewBtn.AddClickOp(OnClickStartNewBtn);
            ContactUsBtn.AddClickOp(OnClickShowWishListBtn);
            TutorialBtn.AddClickOp(OnClickTutorialBtn);
            DailyChallengeBtn.AddClickOp(ShowDailyChallenge);
            // StartNewBtn and DailyChallengeBtn are left out of this ring on purpose of the
            // layout: left and right cycle only through these six, and the two extra buttons are
            // reached with up and down.
            TopBtns = new DradavioButton[]{StartOrContinueBtn, MenuBtn, ExitBtn, ContactUsBtn, TutorialBtn, CollectionBtn};
            UIUtils.SetButtonLinearNavigation(Navigation.Mode.Horizontal, true, TopBtns);
            StartOrContinueBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            MenuBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            ExitBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            CollectionBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            StartNewBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            ContactUsBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            TutorialBtn.Action_OnPointerEnter = OnPointerEnterBtn;
            DailyChallengeBtn.Action_OnPointerEnter = OnPointerEnterBtn;

            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnMoveLeftOp);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnMoveRightOp);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnMoveUpOp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnMoveDownOp);
            // Confirm clicks whichever button is currently highlighted, not the EventSystem
            // selection.
            AddHotkeyButtonOp(HotkeyDefine.Confirm, () => CurSelBtn.onClick.Invoke());

            VersionText.text = $"Version {GameVersion.BuildVer}";
        }

        /// <summary>
        /// Captured in ShowUI and read by ShowDailyChallenge and OnMoveUpOp, so it reflects the
        /// unlock state at the time the menu was last shown.
        /// </summary>
        private bool DailyChallengeEnable;
        public void ShowUI() {
            AssetManager.UnloadManually();
            CurSelBtn = StartOrContinueBtn;
            CurSelBtn.Select();
            
            bool continueValid = GameSaveData.ContinueValid();
            // With a valid continue save, the main button shows Continue and the StartNew button
            // appears; without one, only Start shows.
            StartObj.SetActive(!continueValid);
            ContinueObj.SetActive(continueValid);
            StartNewObj.SetActive(continueValid);
            DailyChallengeEnable = GameData.GetData().IsDailyChallengeUnlocked();
            DailyChallengeObj.SetActive(DailyChallengeEnable);
            SoundManager.Instance.PlayStartBgm();
            SoundManager.Instance.SetBgmVolumeRecover();
        }

        private void OnPointerEnterBtn(DradavioButton btn, PointerEventData pointerEventData) {
            // Reassigning the same button would copy it into lastBtn, and up or down from StartNew
            // or DailyChallenge would then return to the button itself.
            if (btn != CurSelBtn) {
                CurSelBtn = btn;
            }
        }

        /// <summary>
        /// Order sets left and right cycling: StartOrContinue, Menu, Exit, ContactUs, Tutorial,
        /// Collection.
        /// </summary>
        private DradavioButton[] TopBtns;
        private DradavioButton curSelBtn;
        /// <summary>
        /// Becomes -1 while StartNewBtn or DailyChallengeBtn is selected, since neither is in
        /// TopBtns; the move handlers treat those two first for that reason.
        /// </summary>
        private int selIndex;
        /// <summary>
        /// The previous selection, used to return from StartNew or DailyChallenge to the top-row
        /// button they were entered from.
        /// </summary>
        private DradavioButton lastBtn;

        private DradavioButton CurSelBtn {
            get => curSelBtn;
            set {
                lastBtn = CurSelBtn;
                curSelBtn = value;
                selIndex = TopBtns.IndexOf(curSelBtn);
                // Exactly one animator gets highlight true; each button has its own animator, so
                // adding a button means adding a line here.
                StartOrContinueAni.SetBool("highlight", curSelBtn == StartOrContinueBtn);
                MenuAni.SetBool("highlight", curSelBtn == MenuBtn);
                ExitAni.SetBool("highlight", curSelBtn == ExitBtn);
                CollectionAni.SetBool("highlight", curSelBtn == CollectionBtn);
                StartNewAni.SetBool("highlight", curSelBtn == StartNewBtn);
                TutorialAni.SetBool("highlight", curSelBtn == TutorialBtn);
                ContactUsAni.SetBool("highlight", curSelBtn == ContactUsBtn);
                DailyChallengeAni.SetBool("highlight", curSelBtn == DailyChallengeBtn);
            } 
        }

        private void OnDirectionMove(InputDirection dir) {
            switch (dir) {
                case InputDirection.Up:
                    OnMoveUpOp();
                    break;
                case InputDirection.Right:
                    OnMoveRightOp();
                    break;
                case InputDirection.Down:
                    OnMoveDownOp();
                    break;
                case InputDirection.Left:
                    OnMoveLeftOp();
                    break;
            }
        }

        private void OnMoveLeftOp() {
            if (CurSelBtn == StartNewBtn) {
                CurSelBtn = CollectionBtn;
            } else if (CurSelBtn == DailyChallengeBtn) {
                CurSelBtn = ContactUsBtn;
            } else {
                // Wraps around: from index 0, (0 - 1 + 6) % 6 = 5, so StartOrContinue moves left
                // to Collection.
                CurSelBtn = TopBtns[(selIndex - 1 + TopBtns.Length) % TopBtns.Length];
            }
        }

        private void OnMoveRightOp() {
            if (CurSelBtn == StartNewBtn) {
                CurSelBtn = MenuBtn;
            } else if (CurSelBtn == DailyChallengeBtn) {
                CurSelBtn = StartOrContinueBtn;
            } else {
                // Wraps around: from Collection at index 5, (5 + 1) % 6 = 0 gives StartOrContinue.
                CurSelBtn = TopBtns[(selIndex + 1) % TopBtns.Length];
            }
        }

        private void OnMoveDownOp() {
            // Down from any top-row button goes to StartNew only while it is shown, which happens
            // only when a continue save exists.
            if (TopBtns.IndexOf(CurSelBtn) != -1 && StartNewObj.activeSelf) {
                CurSelBtn = StartNewBtn;
            } else if (CurSelBtn == DailyChallengeBtn && DailyChallengeObj.activeSelf) {
                // DailyChallenge sits above the row, so down returns to the top-row button it was
                // entered from.
                CurSelBtn = lastBtn;
            }
        }

        private void OnMoveUpOp() {
            if (CurSelBtn == StartNewBtn) {
                if (StartNewObj.activeSelf) {
                    CurSelBtn = lastBtn;
                }
            } else if (DailyChallengeEnable) {
                // Only Tutorial and Collection lead up to DailyChallenge.
                if (CurSelBtn == TutorialBtn || CurSelBtn == CollectionBtn) {
                    CurSelBtn = DailyChallengeBtn;
                }
            }
        }

        private void OnClickStartOrContinueBtn() {
            // No save: the menu stays open under character selection.
            if (GameSaveData.GetData() == null) {
                UIManager.Instance.ShowUIContent<UISelectCharacter>(
                    "UISelectCharacter",
                    UILayerType.General,
                    null
                ).ShowUI();
            } else {
                Player player = GameSaveManager.Instance.RecoverPlayer();
                if (player.SummaryPhase) {
                    UIManager.Instance.ShowUIContent<UISummary>(
                            "UISummary",
                            UILayerType.General,
                            null
                        ).ShowUI();
                } else {
	                int difficulty = (int)player.PlayerGameData.Difficulty;
	                int levelID = player.CurLevelID;
	                int levelCount = player.CurLevelCount;
	                bool levelFinished = player.CurLevelFinished;
	                // Resuming a first-count level that was not finished goes straight back into
	                // its battle.
	                if (levelFinished == false && levelCount == 1) {
		                MapSceneManager.Instance.EnterMapSceneAndContinueBattle(difficulty);
	                } else {
		                // Any pending skill-node selection chance is handed out before the lobby
		                // is reached.
		                if (player.PassLevelSkillNodeSelectChance > 0 || player.LevelUpSkillNodeSelectChance > 0) {
			                PlayerManager.I.ProvideSkillNodeRewardRemainds();
		                } else
			                UIManager.Instance.ShowUIContent<UILobby>("UILobby", UILayerType.General, null).ShowUI();
                    }
                    // Sent in every resumed non-summary case, after the destination is chosen.
                    SingletonObj<EventHub>.I.NotifyStartGame(player);
                }
                // A continued run closes the menu, which also stops the start music; character
                // selection opens over it, so its Return comes back here.
                CloseUI();
            }
        }

        private void OnClickMenuBtn() {
            UIManager.Instance.ShowUIContent<UISetting>(
                "UISetting",
                UILayerType.General,
                null).ShowUI();
        }

        private void OnClickExitBtn() {
            UnityEngine.Application.Quit();
        }

        private void OnClickCollectionBtn() {
            UIManager.Instance.ShowUIContent<UIGallery>(
                "UIGallery",
                UILayerType.General,
                null
            ).ShowUI();
        }

        private void OnClickStartNewBtn() {
            if (GameSaveData.ContinueValid()) {
                // An existing run would be overwritten, so the user must confirm; TryStartNew runs
                // only on confirm.
                this.ShowGeneralConfirmReturn(CsvLocalizeMiscExt.Localize("覆盖存档提示"),TryStartNew);   
            } else {
                TryStartNew();
            }
        }

        private void TryStartNew() {
			UIManager.Instance.ShowUIContent<UISelectCharacter>(
				"UISelectCharacter",
				UILayerType.General,
				null
			).ShowUI();
		}

        private void OnClickShowWishListBtn() {
            UIManager.Instance.ShowUIContent<UIContactUs>("UIContactUs",UILayerType.General, null).ShowUI();
        }

        public void OnPointerDown(PointerEventData eventData) {
            // A press outside any button puts the EventSystem selection back on the highlighted
            // button, so empty space does not leave nothing selected.
            if (UIExt.GetCurrentPointerObj().GetComponentInParent<DradavioButton>() == null) {
                EventSystem.current.SetSelectedGameObject(CurSelBtn.gameObject);
            }
        }

        private void OnClickTutorialBtn() {
            UIManager.Instance.ShowUIContent<UITutorial>("UITutorial", UILayerType.General, null).ShowUI();
        }

        public void ShowDailyChallenge() {
            if (DailyChallengeEnable == false) return;
            // The lambda passed to the coroutine captures this local by reference, so closing the
            // waiting prompt after loading starts is still seen when the wait ends.
            bool stopped = false;
            this.ShowGeneralReturn(CsvLocalizeMiscExt.Localize("获取每日挑战数据提示"), () => stopped = true);
            DM.LoadData(content => StartCoroutine(WaitSomeTimeForNickName(content, () => stopped)), () => {
                // 连接失败
                this.ShowGeneralConfirm(CsvLocalizeMiscExt.Localize("连接失败提示"));
            });
        }


        private IEnumerator WaitSomeTimeForNickName(DailyChallengeContent content, System.Func<bool> stopped) {
            // Always waits two seconds after the data arrives before checking whether the prompt
            // was dismissed.
            yield return new WaitForSeconds(2);
            if (!stopped()) {
                // Removes the waiting prompt before opening the challenge window.
                UIManager.Instance.HideUIContent<UIGeneralConfirmWindow>();
                UIManager.Instance.ShowUIContent<UIDailyChallenge>("UIDailyChallenge", 
                    UILayerType.General, null).ShowUI(content);
            }
        }
        
        public override void CloseUI() {
	        base.CloseUI();
	        // Stops the music that ShowUI started, so every path that leaves this menu through
	        // CloseUI silences it.
	        SoundManager.Instance.StopStartBgm();
        }
    }

}
