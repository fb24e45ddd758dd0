/*
 * Runs the experiment selection screen. Awake builds one list entry per experiment record, links
 * their buttons into a vertical navigation chain, and binds buttons, hotkeys and hub events.
 * ShowUI must then be called with a character id and a map id to fill the entries and select the
 * first one. Selecting an entry through CurUnit moves the highlight, loads that record, and
 * refreshes the name, description, term detail and scroll position. Clicking the selected entry
 * again or pressing the switch button asks GameDataManager to switch experiment. Confirming closes
 * this screen and the start screen, builds a seeded player and enters the map.
 */
using System.Collections.Generic;
using System.Linq;
using Swift;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio 
{
    public class UIExperiment : UIMain
    {
        private GameDataManager GDM;

        [SerializeField]
        private RectTransform ExperimentListTrans;
        [SerializeField]
        private ScrollRect UnitListScroll;
        [SerializeField]
        private Text CurExperimentNameText;
        [SerializeField]
        private Text CurExperimentDescText;
        [SerializeField]
        private GeneralBottomBtns GeneralBottomBtns;
        [SerializeField]
        private MoreHint MoreDetailHint;
        
        [SerializeField]
        private ScrollRect DetailScroll;
        [SerializeField]
        private Text CellGainScale;
        [SerializeField]
        private Text TermsDetailText;

        [SerializeField]
        private Button EnterGameBtn;

        [SerializeField]
        private GameObject KeySpaceTipObj;
        [SerializeField]
        private GameObject PadATipObj;

        private CsvExperiment csv;

        protected override void Awake()
        {
            base.Awake();

            GDM = GameDataManager.Instance;

            // Each bottom button pairs a type with its handler; the Switch entry uses the
            // parameterless OnSwitchExperiment overload.
            GeneralBottomBtns.Show((BottomBtnType.Switch, OnSwitchExperiment),
                (BottomBtnType.Return, OnClickBottomReturn),
                (BottomBtnType.Detail, OnClickDetail));
            EnterGameBtn.AddClickOp(OnConfirmEnterGame);

            // These hub subscriptions are removed in OnDestroy; otherwise the hub's delegates
            // would keep referencing a destroyed screen.
            EventHub.I.OnSwitchExperiment += OnSwitchExperiment;
            EventHub.I.OnNotifySetInfoDetail += OnNotifySetInfoDetail;

            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnConfirmEnterGame);
            AddHotkeyButtonOp(HotkeyDefine.SwitchExperiment, OnSwitchExperiment);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickBottomReturn);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnHotkeyOpMoveUp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnHotkeyOpMoveDown);
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveUp, 0.1f, (v2) =>
            {
                OnHotkeyOpMoveUp();
            });
            AddLongPressV2InputRepeatOp(HotkeyDefine.MoveDown, 0.1f, (v2) =>
            {
                OnHotkeyOpMoveDown();
            });
            // Long presses repeat every 0.1 seconds. The stick only moves the selection once its
            // vertical value passes 0.2 in either direction.
            AddLongPressV2InputRepeatOp(HotkeyDefine.DirectionMove, 0.1f, OnLongPressLeftStick);

            // Entries are created once here, one per experiment record, and ShowUI later relies on
            // index i matching the record order.
            var csv = CsvManager.Instance.GetCsvExperiments();
            int count = csv.Count;
            for (int i = 0; i < count; i++)
            {
                var unit = UIManager.Instance.LoadUIContent<ExperimentUnit>("ExperimentUnit", ExperimentListTrans);
                unit.Action_OnClickUnitBtn = OnClickExperimentUnit;
                experimentUnits.Add(unit);
            }

            var arr = experimentUnits.Map((u) => u.GetBtn()).ToArray();
            UIUtils.SetButtonLinearNavigation(Navigation.Mode.Vertical, false, arr);
        }


        protected override void Update()
        {
            base.Update();

            // Only the prompt for the current input mode is shown. It is checked every frame, so
            // it follows device switches.
            KeySpaceTipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Keyboard);
            PadATipObj.SetActive(CustomInputManager.Instance.CurInputMode == InputMode.Gamepad);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // The more-detail hint is shown only while the experiment list overflows its view
            // vertically.
            MoreDetailHint.gameObject.SetActive(UnitListScroll.VerticalOverflow());
        }
        
        /// <summary>
        /// The field initializer runs before Awake, so this list exists when Awake adds entries to
        /// it.
        /// </summary>
        private List<ExperimentUnit> experimentUnits = new List<ExperimentUnit>();
        public ExperimentUnit CurUnit
        {
            get => curUnit;
            // csv must be loaded before RefreshTermDetail, because that method reads csv.desc. The
            // scroll call afterwards brings the new entry into view.
            private set
            {
                curUnit = value;
                foreach (var unit in experimentUnits)
                {
                    Highlightable.Get(unit).UpdateHighlight(unit == curUnit);
                }

                csv = CsvManager.Instance.GetCsvExperiment(curUnit.ID);
                CurExperimentNameText.text = csv.name;
                CurExperimentDescText.text = TermExtract.ExtractTerm(csv.desc);
                RefreshTermDetail();
                UnitListScroll.MakeSureScrollShowContentVertical((RectTransform)curUnit.transform);
            }
        }

        private ExperimentUnit curUnit;
        private int CID;
        private int MID;
        public void ShowUI(int cid, int mid)
        {
            CID = cid;
            MID = mid;
            CellGainScale.text = GDM.GetCellGainScaleByExperiment().ToString();
            CsvManager.Instance.GetCsvExperiments().ForEach((i, kv) =>
            {
                experimentUnits[i].SetExperiment(kv.Key);
            });
            CurUnit = experimentUnits[0];
        }

        private void OnHotkeyOpMoveUp()
        {
            // Movement follows the navigation chain built in Awake. When the current button has no
            // Button above it, the selection stays where it is.
            if (CurUnit.GetBtn().navigation.selectOnUp is Button navBtn)
            {
                CurUnit = navBtn.GetComponentInParent<ExperimentUnit>();
            }
        }

        private void OnHotkeyOpMoveDown()
        {
            if (CurUnit.GetBtn().navigation.selectOnDown is Button navBtn)
            {
                CurUnit = navBtn.GetComponentInParent<ExperimentUnit>();
            }
        }

        private void OnDirectionMove(Vector2 v2)
        {
            if (v2.y > 0.2f)
            {
                OnHotkeyOpMoveUp();
            }
            else if (v2.y < -0.2f)
            {
                OnHotkeyOpMoveDown();
            }
        }
        
        private void OnLongPressLeftStick(Vector2 v2)
        {
            if (v2.y > 0.2f)
            {
                OnHotkeyOpMoveUp();
            }
            else if (v2.y < -0.2f)
            {
                OnHotkeyOpMoveDown();
            }
        }

        /// <summary>
        /// Hub handler for experiment switches: it only refreshes the cell gain scale text, and the
        /// id and flag are not used.
        /// </summary>
        private void OnSwitchExperiment(int id, bool b)
        {
            CellGainScale.text = GDM.GetCellGainScaleByExperiment().ToString();
        }

        private void OnSwitchExperiment()
        {
            GDM.SwitchExperiment(CurUnit.ID);
        }

        private void OnClickBottomReturn()
        {
            CloseUI();
        }

        /// <summary>
        /// One master generator is created and its seed logged. The player's two generators are
        /// seeded from its next two draws, in the order written, so swapping the lines swaps which
        /// generator gets which seed.
        /// </summary>
        private void OnConfirmEnterGame()
        {
            CloseUI();
            UIManager.Instance.HideUIContent<UIStartGame>();
            var sRandom = new SRandom();
            Debug.Log($"start game. seed {sRandom.Seed}");
            var csvCharacter = CsvManager.Instance.GetCsvCharacter(CID);
            var player = (Player)ActorFactory.I.CreateActor(csvCharacter.actorid, int.MaxValue, int.MaxValue);
            player.CharacterID = CID;
            player.SRandom = new SRandom(sRandom.Next());
            player.BattleSRandom = new SRandom(sRandom.Next());
            player.SetTalent();
            player.SetInitSkillNodes();
            RandomManager.Instance.RandomGameType(player);
            MapSceneManager.Instance.EnterMapScene(MID, false);
        }

        /// <summary>
        /// The first click on an entry only selects it; a click on the already selected entry
        /// switches to its experiment.
        /// </summary>
        private void OnClickExperimentUnit(ExperimentUnit unit, int id)
        {
            if (unit != CurUnit)
            {
                CurUnit = unit;
            }
            else
            {
                GDM.SwitchExperiment(id);
            }
        }

        /// <summary>
        /// The detail toggle is stored in GameDataManager rather than in this screen.
        /// </summary>
        private bool ShowDetail
        {
            get => GameDataManager.Instance.GetInfoDetail();
            set => GameDataManager.Instance.SetInfoDetail(value);
        }

        private void OnClickDetail()
        {
            ShowDetail = !ShowDetail;
        }

        /// <summary>
        /// Refreshes the term detail whenever the hub reports a change to the detail setting.
        /// </summary>
        private void OnNotifySetInfoDetail(bool b)
        {
            RefreshTermDetail();
        }

        /// <summary>
        /// The detail text is hidden while detail is off, and is rebuilt from the current record
        /// only while it is on.
        /// </summary>
        private void RefreshTermDetail()
        {
            TermsDetailText.gameObject.SetActive(ShowDetail);
            if (ShowDetail)
            {
                TermsDetailText.text = TermExtract.CombineTermDesc(csv.desc);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
                
            EventHub.I.OnSwitchExperiment -= OnSwitchExperiment;
            EventHub.I.OnNotifySetInfoDetail -= OnNotifySetInfoDetail;
        }
    }
}
