/*
 * Drives the in-battle HUD. ShowUI fills the counters and lays out the screen when it opens; after
 * that, EventHub events subscribed in Awake keep the cell, stored-cell and looted-node texts
 * current and trigger the hurt, boss-warning and freeze effects, while the per-frame OnUpdate
 * counts the level timer down. Awake also binds the escape, inventory and training-setting hotkeys
 * and the matching bottom buttons, and OnDestroy removes every event handler that Awake added.
 * Train mode changes the layout, leaves the timer alone, and is the only mode in which the
 * inventory and training-setting inputs open anything.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UICombatStage : UIMain, IUpdate
    {
        [SerializeField] private PlayerExpDisplay PlayerExpBar;
        [SerializeField] private PlayerHPDisplay PlayerHPDisplay;
        [SerializeField] private PlayerBuffsDisplay PlayerBuffsDisplay;
        [SerializeField] private Text TimeText;
        [SerializeField] private Animator BossWarningAni;

        [SerializeField] private Animator HurtAni;

        // level
        [SerializeField] private Text LevelCountText;
        [SerializeField] private Text CellNumText;
        [SerializeField] private Text StoredCellNumText;

        [SerializeField] private Text LootedNodeCountText;

        [SerializeField] private GameObject LevelObj;
        [SerializeField] private GameObject CellObj;
        [SerializeField] private GameObject StoredCellObj;
        [SerializeField] private GameObject ExpObj;
        [SerializeField] private GameObject TipObj;
        [SerializeField] private GameObject TimeObj;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;
        [SerializeField] private FPSMonitor FPSMonitor;

        [SerializeField] private BladderCounterGroup BladderCounterGroup;

        [SerializeField] private ParticleSystem ParticleSystem;

        private LevelManager LM;

        protected override void Awake()
        {
            base.Awake();
            // Each handler added here has a matching removal in OnDestroy. A subscription added
            // without its removal would leave the hub calling into a destroyed object.
            SingletonObj<EventHub>.I.OnClearBattleEffect += OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnBossFormation += OnBossFormation;
            SingletonObj<EventHub>.I.OnActorLoseHP += OnActorLoseHP;
            SingletonObj<EventHub>.I.OnPlayerLoseShell += OnPlayerLoseShell;
            SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
            SingletonObj<EventHub>.I.OnPlayerCellNumUpdated += OnPlayerCellNumUpdated;
            SingletonObj<EventHub>.I.OnLootNewSkillNode += OnLootNewSkillNode;
            SingletonObj<EventHub>.I.OnPlayerStoredCellNumUpdated += OnPlayerStoredCellNumUpdated;
            SingletonObj<EventHub>.I.OnFreezeAllEnemy += OnFreezeAllEnemy;

            AddHotkeyButtonOp(HotkeyDefine.Escape, OnInputEscape);
            AddHotkeyButtonOp(HotkeyDefine.Inventory, OnInputTab);
            AddHotkeyButtonOp(HotkeyDefine.TrainOpenSetting, OnInputTrainSetting);

            // The bottom buttons call the same handlers as the hotkeys, so mouse and keyboard
            // input share one code path.
            GeneralBottomBtns.Show((BottomBtnType.Return, OnInputEscape), (BottomBtnType.SkillNode, OnInputTab),
                (BottomBtnType.TrainSetting, OnInputTrainSetting));
            // Registers this object for OnUpdate ticks. OnUpdate itself returns early while the
            // object is inactive.
            this.RegUpdate(true);

            // When an effect animation leaves its final state, the callbacks below deactivate its
            // object, so the next event re-enables it instead of retriggering it.
            AnimatorStateBehaviour.Regist(HurtAni, AnimatorStateBehaviour.StateType.OnStateExit, OnHurtAniExit);
            AnimatorStateBehaviour.Regist(BossWarningAni, AnimatorStateBehaviour.StateType.OnStateExit,
                OnBossWarningAniExit);
            LM = GameCore.I.Get<LevelManager>();
            // The FPS monitor is shown only when the launch arguments include the exact token
            // -fps.
            FPSMonitor.gameObject.SetActive(ClientCfg.CommandLineArgs.Contains("-fps"));
        }

        public void OnUpdate(float deltaTime)
        {
            if (!gameObject.activeInHierarchy)
                return;
            // In train mode the timer text is left untouched, and ShowUI hides it.
            if (LevelManager.I.OnTrainMode)
                return;

            var elapsed = LevelManager.I.Elapsed;
            CsvLevel csvLevel = Player.GetPlayer().CurCsvLevel;
            // Remaining time is the level duration, stored in milliseconds, minus the elapsed
            // seconds, formatted as minutes and seconds. For example, a duration of 300000 and
            // elapsed 75.4 give 224.6 seconds, shown as 03:44.
            TimeText.text = (System.TimeSpan.FromMilliseconds(csvLevel.duration) - System.TimeSpan.FromSeconds(elapsed))
                .ToString(@"mm\:ss");
        }

        public void ShowUI()
        {
            PlayerExpBar.ShowData();
            PlayerHPDisplay.ShowData();
            PlayerBuffsDisplay.ShowData();
            // Effect objects start hidden, and the event handlers activate them on demand.
            BossWarningAni.gameObject.SetActive(false);
            HurtAni.gameObject.SetActive(false);
            ParticleSystem.gameObject.SetActive(false);

            // Counter texts are filled once here and afterwards change only through the matching
            // update events.
            CellNumText.text = Player.GetPlayer().Cell.ToString();
            StoredCellNumText.text = Player.GetPlayer().StoredCell.ToString();
            LevelCountText.text = Player.GetPlayer().CurLevelCount.ToString();
            LootedNodeCountText.text = Player.GetPlayer().LevelLooted.Count.ToString();

            SoundManager.Instance.PlayBattleBgm();
            SoundManager.Instance.SetBgmVolumeRecover();
            UITutorial.AutoShowUI(1);

            // Train mode hides the level, cell, stored-cell, experience and timer elements and
            // shows only the tip object; other modes do the opposite.
            bool nonTrainMode = !GameCore.I.Get<LevelManager>().OnTrainMode;
            LevelObj.SetActive(nonTrainMode);
            CellObj.SetActive(nonTrainMode);
            StoredCellObj.SetActive(nonTrainMode);
            ExpObj.SetActive(nonTrainMode);
            TipObj.SetActive(!nonTrainMode);
            TimeObj.SetActive(nonTrainMode);
            LevelCountText.gameObject.SetActive(nonTrainMode);
            TimeText.gameObject.SetActive(nonTrainMode);
            BladderCounterGroup.Show();
        }

        private void OnPlayerCellNumUpdated()
        {
            CellNumText.text = Player.GetPlayer().Cell.ToString();
        }

        private void OnPlayerStoredCellNumUpdated()
        {
            StoredCellNumText.text = Player.GetPlayer().StoredCell.ToString();
        }
        private void OnLootNewSkillNode(SkillNode obj)
        {
            LootedNodeCountText.text = Player.GetPlayer().LevelLooted.Count.ToString();
        }

        private void OnClearBattleEffect()
        {
            // Ignores the event while the HUD is not active, so CloseUI runs only for a HUD that
            // is showing.
            if (!gameObject.activeInHierarchy)
                return;
            CloseUI();
        }

        private void OnInputEscape()
        {
            var mapScene = MapSceneManager.CurMapScene;
            // On a train map, Escape raises NotifyBattleEndWithOutLevel and skips the pause menu.
            // The null check covers the case where there is no current map scene.
            if (mapScene != null && mapScene.MapRoomData.MapMode == MapMode.Train)
            {
                SingletonObj<EventHub>.I.NotifyBattleEndWithOutLevel();
                return;
            }

            // Pausing opens UIPause and lowers the background music. ShowUI calls
            // SetBgmVolumeRecover when the HUD is shown again.
            UIManager.Instance.ShowUIContent<UIPause>("UIPause").ShowUI(true);
            SoundManager.Instance.SetBgmVolumeLow();
        }


        private void OnInputTab()
        {
            // The inventory and training-setting inputs are bound in every mode but do nothing
            // outside train mode.
            if (LevelManager.I.OnTrainMode)
            {
                UIManager.Instance.ShowUIContent<UISkillWorkshop>("UISkillWorkshop").ShowUI();
            }
        }

        private void OnInputTrainSetting()
        {
            if (LevelManager.I.OnTrainMode)
            {
                UIManager.Instance.ShowUIContent<UITrainingSetting>("UITrainingSetting").ShowUI();
            }
        }

        public override void CloseUI()
        {
            base.CloseUI();
        }

        private void OnBossFormation()
        {
            // A hidden warning plays by being activated. One that is still showing is replayed
            // through the show trigger instead.
            if (!BossWarningAni.gameObject.activeSelf)
            {
                BossWarningAni.gameObject.SetActive(true);
            }
            else
            {
                BossWarningAni.SetTrigger("show");
            }
        }

        private void OnActorLoseHP(Actor actor, int dhp)
        {
            // Only the player's HP loss flashes the hurt effect. Shell loss below flashes it
            // without any actor check.
            if (actor != Player.GetPlayer())
                return;
            ShowHurtAni();
        }

        private void OnPlayerLoseShell(int dshell)
        {
            ShowHurtAni();
        }

        private void ShowHurtAni()
        {
            if (!HurtAni.gameObject.activeSelf)
            {
                HurtAni.gameObject.SetActive(true);
            }
            else
            {
                HurtAni.SetTrigger("show");
            }
        }

        private void OnHurtAniExit(AnimatorStateInfo state, int layer)
        {
            // Deactivates only when the HurtHint state is exited, so exits from other states leave
            // the effect on screen.
            if (state.IsName("HurtHint"))
            {
                HurtAni.gameObject.SetActive(false);
            }
        }

        private void OnBossWarningAniExit(AnimatorStateInfo state, int layer)
        {
            // The boss warning hides once its idle state is exited.
            if (state.IsName("idle"))
            {
                BossWarningAni.gameObject.SetActive(false);
            }
        }

        private void OnGameFreeze(bool freeze)
        {
            // A speed of zero pauses both animators in their current state while the game is
            // frozen.
            BossWarningAni.speed = freeze ? 0 : 1;
            HurtAni.speed = freeze ? 0 : 1;

            if (freeze)
            {
                ParticleSystem.Pause();
            }
            else
            {
                // On unfreeze, only a system that is not stopped resumes, so unfreezing does not
                // restart a stopped effect.
                if (!ParticleSystem.isStopped)
                {
                    ParticleSystem.Play();
                }
            }
        }

        private void OnFreezeAllEnemy(Actor arg1, SkillNode arg2)
        {
            // An already active system restarts through Play, while a hidden one is only activated
            // here.
            if (ParticleSystem.gameObject.activeSelf)
            {
                ParticleSystem.Play();
            }
            else
            {
                ParticleSystem.gameObject.SetActive(true);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnClearBattleEffect -= OnClearBattleEffect;
            SingletonObj<EventHub>.I.OnBossFormation -= OnBossFormation;
            SingletonObj<EventHub>.I.OnActorLoseHP -= OnActorLoseHP;
            SingletonObj<EventHub>.I.OnPlayerLoseShell -= OnPlayerLoseShell;
            SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
            SingletonObj<EventHub>.I.OnPlayerCellNumUpdated -= OnPlayerCellNumUpdated;
            SingletonObj<EventHub>.I.OnLootNewSkillNode -= OnLootNewSkillNode;
            SingletonObj<EventHub>.I.OnPlayerStoredCellNumUpdated -= OnPlayerStoredCellNumUpdated;
            SingletonObj<EventHub>.I.OnFreezeAllEnemy -= OnFreezeAllEnemy;
        }
    }
}
