/*
 * Lets the player pick a difficulty for a character chosen on the previous screen, toggle endless
 * and fun mode, and start a run. ShowUI takes the character id, builds one entry per difficulty
 * row marked can_select on first use, and refreshes lock states and panels. With the keyboard,
 * left and right cycle difficulties and confirm starts the game. With the gamepad, directions move
 * a focus between the start button and the mode switches, while the shoulder buttons cycle
 * difficulties. The static CreateNewGame builds the Player with seeded random streams, applies the
 * modes and enters the map scene.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine;
using Swift;
using UnityEngine.UI;

namespace Dradavio
{
    // 难度选择
    public class UISelectDifficulty : UIMain
    {
        [SerializeField] private Text DifficultyNameText;
        [SerializeField] private Text DifficultyDescText;

        [SerializeField] private RectTransform MapListTrans;


        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;

        [SerializeField] private Button EnterGameBtn;
        [SerializeField] private ImageSwitch EnterGameSwitchImg;

        [SerializeField] private Button EndlessSwitchBtn;
        [SerializeField] private ImageSwitch EndlessSwitchImg;

        [SerializeField] private Button FunSwitchBtn;
        [SerializeField] private ImageSwitch FunSwitchImg;

        [SerializeField] private Button EditFunBtn;

        [SerializeField] private GameObject EndlessSwitchObj;
        [SerializeField] private GameObject EndlessLockedObj;
        [SerializeField] private GameObject EndlessNAObj;
        [SerializeField] private GameObject SelEndlessObj;

        [SerializeField] private GameObject FunModeObj;
        [SerializeField] private GameObject FunLockedObj;
        [SerializeField] private GameObject FunHintObj;
        [SerializeField] private GameObject SelFunObj;
        [SerializeField] private GameObject SelEditFunObj;

        [SerializeField] private GameObject LBTipObj;
        [SerializeField] private GameObject RBTipObj;

        /// <summary>
        /// Character id passed in by ShowUI and used when the run is created.
        /// </summary>
        private int chararcterID;
        private bool inited = false;
        /// <summary>
        /// Filled once by Init in table order after filtering; left and right cycle through it with
        /// wraparound.
        /// </summary>
        private SelDifficultyUnit[] selDifficultyUnits;
        private SelDifficultyUnit curDifficultyUnit;
        private int curIndex;
        /// <summary>
        /// The endless and fun toggles are shared by all difficulties and kept while this object
        /// exists, so they survive a change of difficulty. CreateNewGame checks the save data again
        /// before applying them.
        /// </summary>
        private bool endlessMode;
        private bool funMode;
        /// <summary>
        /// Which mode switch the gamepad focus is on while in ModeSwitch; it starts on Endless.
        /// </summary>
        private ModeTarget curModeTarget = ModeTarget.Endless;

        protected override void Awake()
        {
            base.Awake();
            // ShowUI replaces this through RefreshBottomBtn, which drops the confirm button for
            // keyboard input.
            GeneralBottomBtns.Show((BottomBtnType.Confirm, OnClickConfirm), (BottomBtnType.Return, OnClickClose));

            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickConfirm, true);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickClose, true);

            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnClickMoveLeft, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnClickMoveRight, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnClickMoveUp, true);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnClickMoveDown, true);
            // The shoulder buttons cycle difficulties in any input mode, since gamepad left and
            // right are taken by the focus movement.
            AddHotkeyButtonOp(HotkeyDefine.GeneralLB, OnClickLB, true);
            AddHotkeyButtonOp(HotkeyDefine.GeneralRB, OnClickRB, true);


            EnterGameBtn.AddClickOp(TryEnterGame);
            EndlessSwitchBtn.AddClickOp(SetEndlessMode);
            FunSwitchBtn.AddClickOp(SetFunMode);
            EditFunBtn.AddClickOp(EditFunMode);

            // Subscribed here and removed in OnDestroy, so the hub stops calling into a destroyed
            // screen.
            EventHub.I.OnInputModeChangeTo += OnInputModeChangeTo;
        }

        protected override void OnDestroy()
        {
            EventHub.I.OnInputModeChangeTo -= OnInputModeChangeTo;
            base.OnDestroy();
        }

        public void ShowUI(int cid)
        {
            this.chararcterID = cid;
            if (!inited)
            {
                Init();
            }
            else
            {
                // Self-assignment reruns the setter, refreshing text, highlight and the endless
                // panel from the current save data.
                CurDifficultyUnit = CurDifficultyUnit;
            }
            // Lock states are applied every time the screen is shown, after either Init or the
            // refresh.
            foreach (var selDifficultyUnit in selDifficultyUnits)
            {
                selDifficultyUnit.SetUnlocked(GameData.GetData().IsDifficultyUnlocked(selDifficultyUnit.DID));
            }
            FunModeObj.SetActive(GameData.GetData().IsFunModeUnlocked());

            RefreshBottomBtn();
            RefreshHotkeyTip();
            RefreshFunModeObj();
        }

        private InputMode CurInputMode
        {
            get
            {
                return CustomInputManager.Instance.CurInputMode;
            }
        }

        private void Init()
        {
            // Only rows with can_select become entries, in enumeration order. At least one must
            // pass, or selecting index 0 throws.
            var csvMaps = CsvManager.Instance.GetCsvDifficultys().Where(kv => kv.Value.can_select).ToList();
            selDifficultyUnits = new SelDifficultyUnit[csvMaps.Count];
            int index = 0;
            foreach (var item in csvMaps)
            {
                var csvMap = item.Value;
                var unit = AssetManager.LoadUIPrefabs<SelDifficultyUnit>("SelDifficultyUnit", true, MapListTrans);
                unit.name = $"map_{index}";
                unit.SetMap(csvMap);
                unit.Action_OnClickUnitBtn = OnClickMapUnit;
                selDifficultyUnits[index] = unit;
                index++;
            }

            // Selecting through the property fills the panels; ShowUI then applies lock states to
            // the entries.
            CurDifficultyUnit = selDifficultyUnits[0];
            inited = true;
        }

        private SelDifficultyUnit CurDifficultyUnit
        {
            get
            {
                return curDifficultyUnit;
            }
            set
            {
                curDifficultyUnit = value;
                // The array's position of the unit becomes curIndex, the base for the wraparound
                // steps.
                curIndex = selDifficultyUnits.IndexOf(curDifficultyUnit);
                foreach (var unit in selDifficultyUnits)
                {
                    unit.SetSelected(unit == curDifficultyUnit);
                }
                ShowDifficultyAttribute();
            }
        }

        private void ShowDifficultyAttribute()
        {

            ShowCharecterTextContent();
            RefreshSelObj();
            RefreshEndlessObj();
        }

        private void ShowCharecterTextContent()
        {
            // A locked difficulty shows a placeholder name, and its description becomes the
            // localized unlock hint followed by the description of the achievement named by
            // unlock_by.
            var unlocked = GameData.GetData().IsDifficultyUnlocked(CurDifficultyUnit.DID);
            var csvDifficulty = CurDifficultyUnit.CsvDifficulty;
            if (unlocked)
            {
                DifficultyNameText.text = csvDifficulty.name;
                DifficultyDescText.text = csvDifficulty.desc;
            }
            else
            {
                DifficultyNameText.text = "? ? ?";
                var csvAchievement = CsvManager.Instance.GetCsvAchievement(csvDifficulty.unlock_by);
                string achievementDesc = csvAchievement.desc;
                DifficultyDescText.text = CsvLocalizeMiscExt.Localize("解锁条件提示") + achievementDesc;
            }
        }

        private void OnClickMapUnit(SelDifficultyUnit unit)
        {
            // Clicking the current entry skips the refresh.
            if (unit != CurDifficultyUnit)
            {
                CurDifficultyUnit = unit;
            }
        }

        private void OnClickConfirm()
        {

            // Keyboard confirm always tries to start the game; gamepad confirm acts on whatever
            // the focus is on.
            if (CustomInputManager.Instance.CurInputMode == InputMode.Keyboard)
            {
                TryEnterGame();
            }
            else
            {
                switch (CurOpMode)
                {
                    case OpMode.ModeSwitch:
                        switch (CurModeTarget)
                        {
                            case ModeTarget.Endless:
                                SetEndlessMode();
                                break;
                            case ModeTarget.Fun:
                                SetFunMode();
                                break;
                            case ModeTarget.EditFun:
                                EditFunMode();
                                break;
                        }
                        break;
                    case OpMode.EnterGame:
                        TryEnterGame();
                        break;
                }
            }
        }

        private void TryEnterGame()
        {
            // A locked difficulty shows a tip and nothing is closed.
            var unlocked = GameData.GetData().IsDifficultyUnlocked(CurDifficultyUnit.DID);
            if (!unlocked)
            {
                this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("难度未解锁提示"));
                return;
            }
            // Both this screen and the start screen are hidden before the run is created; no daily
            // challenge is passed from here.
            CloseUI();
            UIManager.Instance.HideUIContent<UIStartGame>();

            CreateNewGame(chararcterID, CurDifficultyUnit.CsvDifficulty.difficulty, endlessMode, funMode, false, null);
        }

        public static void CreateNewGame(int chararcterID, Difficulty difficulty, bool endlessMode, bool funmode, bool dailyChallenge, DailyChallengeContent challengeContent)
        {
            // Master random source created without an explicit seed. Its seed is logged, and every
            // other stream in the run is seeded from its Next values.
            var seed = new Swift.SRandom();

            Debug.Log($"start game. seed {seed.Seed}");

            var gameData = GameData.GetData();
            var csvCharacter = CsvManager.Instance.GetCsvCharacter(chararcterID);
            var player = ActorFactory.I.CreateActor(csvCharacter.actorid, int.MaxValue, int.MaxValue) as Player;
            player.CharacterID = chararcterID;
            // Draws from the master source come in a fixed order: player stream, battle stream,
            // battle debuff seed, then the endless level stream for endless runs only. Reordering
            // these would give each stream a different value for the same logged seed.
            player.SRandom = new Swift.SRandom(seed.Next());
            player.BattleSRandom = new Swift.SRandom(seed.Next());

            player.PlayerGameData.Difficulty = difficulty;
            player.PlayerGameData.BattleDebuffSeed = seed.Next();
            player.DailyChallengeContent = challengeContent;

            // 解锁无尽模式是为了让无尽模式的入口显示出来
            // 查询当前存档数据是否解锁无尽模式也是为了鉴别是不是真的到达了无尽模式
            if (endlessMode && gameData.IsEndlessDifficultyUnlocked((int)difficulty))
            {
                player.EndlessMode = true;
                player.EndlessLevelSrand = new Swift.SRandom(seed.Next());
                // TakeReserve may return null, and the player then starts without reserved nodes.
                // Otherwise each entry is rebuilt from its ID, seed and level count and added both
                // to AllSkillNodes and to the inventory.
                var endlessSeeds = gameData.TakeReserve(chararcterID, (int)difficulty);
                if (endlessSeeds != null)
                {
                    // 继续保留残留的节点，同时让角色装备了技能树
                    endlessSeeds.Travel(data =>
                    {
                        var node = SkillNodeFactory.I.CreateNode(data.ID, data.Seed, data.LevelCount);
                        player.AllSkillNodes.Add(node);
                        player.SkillNodeInventory.Add(node);
                    });


                }
            }

            if (funmode && gameData.IsFunModeUnlocked())
            {
                // Fun mode likewise needs both the request and the unlock. The banned organ list
                // is copied into a new list held by the player.
                player.FunMode = true;
                player.FunModeBannedOrgans = new List<int>(gameData.GetFunModeAllBannedOrgans());

            }

            if (dailyChallenge)
            {

                // Written only when true; DailyChallengeContent was already assigned above in
                // every case.
                player.DailyChallenge = dailyChallenge;
                player.DailyChallengeContent = challengeContent;

            }


            // These setup calls run after every seed and mode flag above has been assigned.
            player.SetTalent();
            player.SetDailySkill();
            player.SetInitSkillNodes();
            RandomManager.Instance.RandomGameType(player);

            // The scene is entered with the difficulty as an int. Listeners then get the new game
            // notification before the start notification.
            MapSceneManager.Instance.EnterMapScene((int)difficulty, false);
            EventHub.I.NotifyCreateNewGame(player);
            EventHub.I.NotifyStartGame(player);
            


        }
    

   
        private void OnDirectionMove(InputDirection dir)
        {
            // With the keyboard, only left and right act here, changing the difficulty; up and
            // down are ignored.
            if (CustomInputManager.Instance.CurInputMode == InputMode.Keyboard)
            {
                switch (dir)
                {
                    case InputDirection.Left:
                        OnClickMoveLeft();
                        break;
                    case InputDirection.Right:
                        OnClickMoveRight();
                        break;
                }
            }
            else
            {
                OnDirectionMoveInGamepad(dir);
            }
        }

        private void OnClickMoveLeft()
        {
            // Keyboard steps the difficulty; gamepad moves the focus instead.
            if (CurInputMode == InputMode.Keyboard)
            {
                SelLeftDifficulty();
            }
            else
            {
                OnDirectionMoveInGamepad(InputDirection.Left);
            }
        }

        private void OnClickMoveRight()
        {
            if (CurInputMode == InputMode.Keyboard)
            {
                SelRightDifficulty();
            }
            else
            {
                OnDirectionMoveInGamepad(InputDirection.Right);
            }
        }

        private void OnClickMoveUp()
        {
            // Up and down do nothing with the keyboard.
            if (CurInputMode != InputMode.Keyboard)
            {
                OnDirectionMoveInGamepad(InputDirection.Up);
            }
        }


        private void OnClickMoveDown()
        {
            if (CurInputMode != InputMode.Keyboard)
            {
                OnDirectionMoveInGamepad(InputDirection.Down);
            }
        }

        private void SelLeftDifficulty()
        {
            // Adding the length keeps the operand non-negative: with 4 entries and curIndex 0, (0
            // + 4 - 1) % 4 = 3, the last entry.
            CurDifficultyUnit = selDifficultyUnits[(curIndex + selDifficultyUnits.Length - 1) % selDifficultyUnits.Length];
        }

        private void SelRightDifficulty()
        {
            // With 4 entries, curIndex 3 gives 4 % 4 = 0, wrapping to the first entry.
            CurDifficultyUnit = selDifficultyUnits[(curIndex + 1) % selDifficultyUnits.Length];
        }

        private void SetEndlessMode()
        {
            // The toggle only works when the current difficulty has endless unlocked. The flag
            // then covers all entries, but each one shows the endless mark only if its own endless
            // is unlocked.
            if (!GameData.GetData().IsEndlessDifficultyUnlocked(CurDifficultyUnit.DID))
            {
                return;
            }
            endlessMode = !endlessMode;
            foreach (var unit in selDifficultyUnits)
            {
                unit.SetEndless(endlessMode && GameData.GetData().IsEndlessDifficultyUnlocked(unit.DID));
            }

            RefreshEndlessObj();
        }

        private void SetFunMode()
        {
            if (!GameData.GetData().IsFunModeUnlocked())
            {
                return;
            }
            // Every entry shows the same fun mark.
            funMode = !funMode;
            foreach (var unit in selDifficultyUnits)
            {
                unit.SetFun(funMode);
            }

            RefreshFunModeObj();
        }

        private void EditFunMode()
        {
            if (!GameData.GetData().IsFunModeUnlocked())
            {
                return;
            }
            // The fun mode editor opens on top without closing this screen.
            var ui = UIManager.Instance.ShowUIContent<UIFunMode>("UIFunMode", UILayerType.General, null);
            ui.ShowUI();
        }

        private void OnClickClose()
        {
            // Return goes back to the character screen, whose ShowUI refreshes rather than
            // rebuilds after its first use.
            CloseUI();
            var ui = UIManager.Instance.ShowUIContent<UISelectCharacter>("UISelectCharacter", UILayerType.General, null);
            ui.ShowUI();
        }

        private void OnInputModeChangeTo(InputMode mode)
        {
            // Tips, bottom buttons and focus markers all depend on the input mode.
            RefreshHotkeyTip();
            RefreshBottomBtn();
            RefreshSelObj();
        }

        private void RefreshHotkeyTip()
        {
            // The shoulder-button tips show only for gamepad input.
            bool active = CustomInputManager.Instance.CurInputMode == InputMode.Gamepad;
            LBTipObj.SetActive(active);
            RBTipObj.SetActive(active);
        }

        /// <summary>
        /// Gamepad focus level: EnterGame for the start button, ModeSwitch for the row of mode
        /// toggles.
        /// </summary>
        private OpMode curOpMode = OpMode.EnterGame;

        private OpMode CurOpMode
        {
            get
            {
                return curOpMode;
            }
            set
            {
                // Both setters refresh the focus markers so they follow every change.
                curOpMode = value;
                RefreshSelObj();
            }
        }

        private ModeTarget CurModeTarget
        {
            get
            {
                return curModeTarget;
            }
            set
            {
                curModeTarget = value;
                RefreshSelObj();
            }
        }

        private void RefreshSelObj()
        {
            switch (CustomInputManager.Instance.CurInputMode)
            {
                case InputMode.Gamepad:
                    // At most one mode marker is lit, and only while the focus is on the mode row.
                    SelEndlessObj.SetActive(CurOpMode == OpMode.ModeSwitch && CurModeTarget == ModeTarget.Endless);
                    SelFunObj.SetActive(CurOpMode == OpMode.ModeSwitch && CurModeTarget == ModeTarget.Fun);
                    SelEditFunObj.SetActive(CurOpMode == OpMode.ModeSwitch && CurModeTarget == ModeTarget.EditFun);
                    EnterGameSwitchImg.SetSwitch(CurOpMode == OpMode.EnterGame);
                    break;
                // Keyboard hides all focus markers and leaves the enter-game switch image as it
                // was.
                case InputMode.Keyboard:
                    SelEndlessObj.SetActive(false);
                    SelFunObj.SetActive(false);
                    SelEditFunObj.SetActive(false);
                    break;
            }
        }

        private void RefreshEndlessObj()
        {
            // Difficulty.First has no endless option and shows only the not-available marker.
            // Above it, the switch shows when endless is unlocked and the locked marker when it is
            // not.
            bool allowEndless = CurDifficultyUnit.CsvDifficulty.difficulty > Difficulty.First;
            var endlessUnlocked = GameData.GetData().IsEndlessDifficultyUnlocked(CurDifficultyUnit.DID);
            EndlessLockedObj.SetActive(allowEndless && !endlessUnlocked);
            EndlessSwitchObj.SetActive(allowEndless && endlessUnlocked);
            EndlessNAObj.SetActive(!allowEndless);

            if (allowEndless && endlessUnlocked)
            {
                // The switch image is only updated while it is visible.
                EndlessSwitchImg.SetSwitch(endlessMode);
            }
        }

        private void RefreshFunModeObj()
        {
            // Fun mode is unlocked for the whole save, not per difficulty, so these objects do not
            // change with the selection.
            var funModeUnlocked = GameData.GetData().IsFunModeUnlocked();
            FunModeObj.SetActive(funModeUnlocked);
            FunHintObj.SetActive(funModeUnlocked);
            FunLockedObj.SetActive(!funModeUnlocked);
            if (funModeUnlocked)
            {
                FunSwitchImg.SetSwitch(funMode);
            }
        }

        private void RefreshBottomBtn()
        {
            // The keyboard bottom bar keeps only Return; the confirm hotkey still works.
            if (CustomInputManager.Instance.CurInputMode == InputMode.Keyboard)
            {
                GeneralBottomBtns.Show((BottomBtnType.Return, OnClickClose));
            }
            else
            {
                GeneralBottomBtns.Show((BottomBtnType.Confirm, OnClickConfirm), (BottomBtnType.Return, OnClickClose));
            }
        }


        private enum ModeTarget
        {
            Endless,
            Fun,
            EditFun,

            /// <summary>
            /// All is a count, not a target: it is the modulus for cycling and equals 3.
            /// </summary>
            All
        }
        private enum OpMode
        {
            ModeSwitch,
            EnterGame
        }

        private void OnDirectionMoveInGamepad(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    // Up enters the mode row only when the current difficulty has endless
                    // unlocked.
                    if (CurOpMode == OpMode.EnterGame && GameData.GetData().IsEndlessDifficultyUnlocked(CurDifficultyUnit.DID))
                    {
                        CurOpMode = OpMode.ModeSwitch;
                    }
                    break;
                case InputDirection.Down:
                    if (CurOpMode == OpMode.ModeSwitch)
                    {
                        CurOpMode = OpMode.EnterGame;
                    }
                    break;
                case InputDirection.Left:
                    // Left and right change the target only when fun mode is unlocked; otherwise
                    // the target stays where it is.
                    if (CurOpMode == OpMode.ModeSwitch && GameData.GetData().IsFunModeUnlocked())
                    {
                        // From Endless (0), (0 - 1 + 3) % 3 = 2 gives EditFun; from EditFun, right
                        // gives (2 + 1) % 3 = 0.
                        CurModeTarget = (ModeTarget)(((int)CurModeTarget - 1 + (int)ModeTarget.All) % (int)ModeTarget.All);
                    }
                    break;
                case InputDirection.Right:
                    if (CurOpMode == OpMode.ModeSwitch && GameData.GetData().IsFunModeUnlocked())
                    {
                        CurModeTarget = (ModeTarget)(((int)CurModeTarget + 1) % (int)ModeTarget.All);
                    }
                    break;
            }

        }

        private void OnClickLB()
        {
            // Wraps around to the last difficulty from the first.
            SelLeftDifficulty();
        }

        private void OnClickRB()
        {
            SelRightDifficulty();
        }
    }
}
