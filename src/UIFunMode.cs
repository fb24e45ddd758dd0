/*
 * Lets the player ban unlocked organs for fun mode, using one grid for trigger organs and one for
 * effector organs. FunModeOrganPool lays out FunModeOrganMark entries in rows of HORIZONTAL_COUNT
 * and tracks one selected mark. It moves that mark with grid arithmetic and hands off through
 * Action_OnBottom or Action_OnTop when movement leaves its last or first row. UIFunMode fills both
 * pools in ShowUI and routes directional input and confirm to whichever pool is current. On
 * closing it saves the banned ids, unless every organ of one kind would be banned.
 */
using System.Collections.Generic;
using System.Linq;
using Swift;
using UnityEngine;

namespace Dradavio
{
    public class FunModeOrganMark : UIContent
    {
        [SerializeField]
        private OrganMark OrganMark;
        [SerializeField]
        private GameObject SelObj;
        [SerializeField]
        private GameObject BannedObj;
        [SerializeField]
        private UnityEngine.UI.Button OrganBtn;
        [SerializeField]
        private ImageSwitch SelectedSwitch;
        [SerializeField]
        private ImageSwitch BannedSwitch;

        public int OID { get; private set; }
        public bool Banned { get; private set; }
        

        protected override void Awake()
        {
            base.Awake();

            OrganBtn.AddClickOp(OnClickBtn);
        }
        
        public System.Action<FunModeOrganMark> Action_OnClickBtn;
        
        /// <summary>
        /// Both image switches take the same isTrigger flag, so a mark's selected and banned look
        /// depends on which pool shows it.
        /// </summary>
        public void ShowData(int oid, bool isTrigger)
        {
            OID = oid;
            this.OrganMark.Show(oid);
            SelectedSwitch.SetSwitch(isTrigger);
            BannedSwitch.SetSwitch(isTrigger);
        }

        public void SetSel(bool sel)
        {
            SelObj.SetActive(sel);
        }

        /// <summary>
        /// The flag and its overlay are set together, so the visible banned state matches what
        /// GetBanned reports.
        /// </summary>
        public void SetBanned(bool banned)
        {
            BannedObj.SetActive(banned);
            Banned = banned;
        }

        private void OnClickBtn()
        {
            Action_OnClickBtn?.Invoke(this);
        }
    }
    public class FunModeOrganPool : UIContent
    {
        [SerializeField]
        private RectTransform ContentTrans;

        [SerializeField]
        private int HORIZONTAL_COUNT = 4;
        
        private List<FunModeOrganMark> funModeOrganMarks = new List<FunModeOrganMark>();
        private List<int> m_organs;
        /// <summary>
        /// Holds the position of curMark in funModeOrganMarks, or -1 when nothing is selected; the
        /// CurMark setter keeps it in step.
        /// </summary>
        private int CurIndex;
        public System.Action<FunModeOrganMark> Action_OnClickMark;
        public System.Action<int> Action_OnTop;
        public System.Action<int> Action_OnBottom;

        FunModeOrganMark curMark;
        public FunModeOrganMark CurMark
        {
            get => curMark;
            // Setting the mark also repaints every selection frame, so at most one mark in the
            // pool looks selected.
            set
            {
                curMark = value;
                foreach (var mark in funModeOrganMarks)
                {
                    mark.SetSel(mark == curMark);
                }
                if (curMark == null)
                {
                    CurIndex = -1;
                }
                else
                {
                    CurIndex = funModeOrganMarks.IndexOf(curMark);
                }
            }
        }
        /// <summary>
        /// Marks are only ever added here. The pool grows to the list size, and marks beyond the
        /// current list are hidden but stay in funModeOrganMarks for reuse.
        /// </summary>
        public void ShowData(List<int> lst, List<int> banned, bool isTrigger)
        {
            m_organs = lst;

            while (funModeOrganMarks.Count < m_organs.Count)
            {
                var mark = UIManager.Instance.LoadUIContent<FunModeOrganMark>("FunModeOrganMark", ContentTrans);
                mark.Action_OnClickBtn = OnClickMark;
                funModeOrganMarks.Add(mark);
            }

            for (int i = 0; i < funModeOrganMarks.Count; i++)
            {
                var mark = funModeOrganMarks[i];
                var sel = i < m_organs.Count;
                mark.gameObject.SetActive(sel);
                if (sel)
                {
                    mark.ShowData(m_organs[i], isTrigger);
                    // A mark's banned state comes from the saved list, matched by organ id.
                    mark.SetBanned(banned.Contains(m_organs[i]));
                }
            }
        }

        private void OnClickMark(FunModeOrganMark mark)
        {
            Action_OnClickMark?.Invoke(mark);
        }

        public void OnSwitchBanned()
        {
            CurMark.SetBanned(!CurMark.Banned);
        }
        
        /// <summary>
        /// Worked example with HORIZONTAL_COUNT 4: CurIndex 2 is in row 0, so Action_OnTop receives
        /// column 2. CurIndex 6 moves up to mark 2.
        /// </summary>
        public void OnMoveUp()
        {
            if (CurIndex / HORIZONTAL_COUNT == 0)
            {
                Action_OnTop?.Invoke(CurIndex % HORIZONTAL_COUNT);
            }
            else
            {
                var index = CurIndex - HORIZONTAL_COUNT;
                if (index > -1)
                {
                    CurMark = funModeOrganMarks[index];
                }
            }
        }

        /// <summary>
        /// With 10 organs and 4 per row, the last row is 9 / 4 = 2. CurIndex 5 moves to 9. CurIndex
        /// 7 would go to 11, past the end, so it falls back to the last organ, 9. CurIndex 8 is in
        /// the last row, so it calls Action_OnBottom with column 0.
        /// </summary>
        public void OnMoveDown()
        {
            if (CurIndex / HORIZONTAL_COUNT == (m_organs.Count - 1) / HORIZONTAL_COUNT)
            {
                Action_OnBottom?.Invoke(CurIndex % HORIZONTAL_COUNT);
            }
            else
            {
                var index = CurIndex + HORIZONTAL_COUNT;
                if (index < m_organs.Count)
                {
                    CurMark = funModeOrganMarks[index];
                }
                else
                {
                    CurMark = funModeOrganMarks[m_organs.Count - 1];
                }
            }
        }

        /// <summary>
        /// Left and right step through the flat index, so they cross rows: from index 4, the first
        /// mark of row 1, left goes to 3, the last mark of row 0.
        /// </summary>
        public void OnMoveLeft()
        {
            var index = CurIndex - 1;
            if (index >= 0)
            {
                CurMark = funModeOrganMarks[index];
            }
        }

        public void OnMoveRight()
        {
            var index = CurIndex + 1;
            if (index <= m_organs.Count - 1)
            {
                CurMark = funModeOrganMarks[index];
            }
        }
        
        /// <summary>
        /// Any index outside the shown organs clears the selection; CurPool passes -1 for this.
        /// </summary>
        public void SetSel(int index)
        {
            if (index >= 0 && index < m_organs.Count)
            {
                CurMark = funModeOrganMarks[index];
            }
            else
            {
                CurMark = null;
            }
        }
        
        /// <summary>
        /// Picks a column in the first row; used when focus enters this pool from above.
        /// </summary>
        public void SetSelTop(int index)
        {
            if (index >= 0 && index < HORIZONTAL_COUNT)
            {
                CurMark = funModeOrganMarks[index];
            }
        }
        
        /// <summary>
        /// Maps a column onto the last row. With 8 organs and 4 per row the row is full, so column
        /// c picks mark 4 + c. With 10 organs the last row holds 2 marks starting at 8, and the
        /// column is passed through SetMax with 1 before it is added to 8.
        /// </summary>
        public void SetSelBottom(int index)
        {
            var bottomIndex = m_organs.Count % HORIZONTAL_COUNT;
            if (bottomIndex == 0)
            {
                CurMark = funModeOrganMarks[m_organs.Count - HORIZONTAL_COUNT + index];
            }
            else
            {
                index = index.SetMax(bottomIndex - 1);
                CurMark = funModeOrganMarks[m_organs.Count - bottomIndex + index];
            }
        }

        /// <summary>
        /// Only visible marks count, so hidden leftover marks from an earlier, longer list never
        /// add stale ids.
        /// </summary>
        public List<int> GetBanned()
        {
            return funModeOrganMarks.Where(m => m.gameObject.activeSelf && m.Banned).Select(m => m.OID).ToList();
        }

        /// <summary>
        /// Toggles the selected mark's ban, the same as OnSwitchBanned.
        /// </summary>
        public void OnClickSwitch()
        {
            CurMark.SetBanned(!CurMark.Banned);
        }

        /// <summary>
        /// Clears the ban on every mark, hidden ones included. The saved lists are untouched until
        /// CloseUI.
        /// </summary>
        public void OnClickReset()
        {
            foreach (var mark in funModeOrganMarks)
            {
                mark.SetBanned(false);
            }
        }
    }
    
    public class UIFunMode : UIMain
    {
        [SerializeField]
        private FunModeOrganPool TriggerPool;
        [SerializeField]
        private FunModeOrganPool EffectorPool;
        [SerializeField]
        private GeneralBottomBtns GeneralBottomBtns;

        /// <summary>
        /// Organ ids shown in each pool, kept so CloseUI can tell whether every organ of one kind
        /// is banned.
        /// </summary>
        List<int> triggers;
        List<int> effectors;
        FunModeOrganPool curPool;
        protected override void Awake()
        {
            base.Awake();
            
            GeneralBottomBtns.Show(
                (BottomBtnType.SwitchInFun, OnClickSwitch),
                (BottomBtnType.Reset, OnClickReset),
                (BottomBtnType.Return, CloseUI));

            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddLongPressV2InputRepeatOp(HotkeyDefine.DirectionMove, 0.2f, OnDirectionMove);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, OnMoveUp);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, OnMoveDown);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, OnMoveLeft);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, OnMoveRight);

            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickSwitch);
            AddHotkeyButtonOp(HotkeyDefine.ResetOp, OnClickReset);
            AddHotkeyButtonOp(HotkeyDefine.Escape, CloseUI);
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
        }

        public void ShowUI()
        {
            var data = GameData.GetData();

            // Only unlocked organs are listed. They are then split by node type, and organs of any
            // other type appear in neither pool.
            var funcs = CsvManager.Instance.GetCsvWeightSkillOrganDics().Where(kv =>
            {
                return data.IsOrganUnlocked(kv.Value.id);
            });
            
            triggers = funcs.Where(kv => (kv.Value.big_node_type == SkillBigNodeType.Trigger)).Select(kv =>
            {
                return kv.Key;
            }).ToList();
            effectors = funcs.Where(kv => (kv.Value.big_node_type == SkillBigNodeType.Effector)).Select(kv =>
            {
                return kv.Key;
            }).ToList();

            TriggerPool.ShowData(triggers, data.GetFunModeTriggers(), true);
            // Only the trigger pool's bottom edge and the effector pool's top edge are wired. The
            // trigger grid therefore sits above the effector grid, and moving up from the trigger
            // grid's first row or down from the effector grid's last row does nothing.
            TriggerPool.Action_OnBottom = OnTriggerBottom;
            TriggerPool.Action_OnClickMark = OnClickMarkInTrigger;
            
            EffectorPool.ShowData(effectors, data.GetFunModeEffectors(), false);
            EffectorPool.Action_OnTop = OnEffectorTop;
            EffectorPool.Action_OnClickMark = OnClickMarkInEffector;

            // Selection starts on the first trigger; with no triggers, SetSel(0) clears the
            // selection instead.
            CurPool = TriggerPool;
            CurPool.SetSel(0);
        }
        
        FunModeOrganPool CurPool
        {
            get => curPool;
            // Switching pools clears the other pool's selection; the caller then picks the mark in
            // the new pool.
            set
            {
                curPool = value;
                if (TriggerPool != curPool)
                {
                    TriggerPool.SetSel(-1);
                }
                if (EffectorPool != curPool)
                {
                    EffectorPool.SetSel(-1);
                }
            }
        }

        private void OnTriggerBottom(int index)
        {
            CurPool = EffectorPool;
            EffectorPool.SetSelTop(index);
        }

        private void OnEffectorTop(int index)
        {
            CurPool = TriggerPool;
            TriggerPool.SetSelBottom(index);
        }
        /// <summary>
        /// A click moves focus to the clicked mark's pool and toggles its ban in one step.
        /// </summary>
        private void OnClickMarkInTrigger(FunModeOrganMark mark)
        {
            CurPool = TriggerPool;
            TriggerPool.CurMark = mark;
            mark.SetBanned(!mark.Banned);
        }

        private void OnClickMarkInEffector(FunModeOrganMark mark)
        {
            CurPool = EffectorPool;
            EffectorPool.CurMark = mark;
            mark.SetBanned(!mark.Banned);
        }

        /// <summary>
        /// Both the direction hotkey and its long-press repeat every 0.2 seconds land here.
        /// Directions other than the four handled cases are ignored.
        /// </summary>
        private void OnDirectionMove(Vector2 v2)
        {
            var dir = v2.ToInputDirection();
            OnDirectionMove(dir);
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
            }
        }

        private void OnMoveUp()
        {
            CurPool.OnMoveUp();
        }

        private void OnMoveDown()
        {
            CurPool.OnMoveDown();
        }

        private void OnMoveLeft()
        {
            CurPool.OnMoveLeft();
        }

        private void OnMoveRight()
        {
            CurPool.OnMoveRight();
        }

        private void OnClickSwitch()
        {
            CurPool.OnClickSwitch();
        }

        private void OnClickReset()
        {
            TriggerPool.OnClickReset();
            EffectorPool.OnClickReset();
        }

        /// <summary>
        /// Closing is refused with a localized tip when every trigger or every effector organ is
        /// banned. An empty list also matches, since 0 equals 0. The bans are saved only after the
        /// check passes.
        /// </summary>
        public override void CloseUI()
        {
            var triggerBans = TriggerPool.GetBanned();
            var effectorBans = EffectorPool.GetBanned();
            
            if (triggerBans.Count == triggers.Count || effectorBans.Count == effectors.Count)
            {
                this.ShowGeneralTip("娱乐模式禁用限制提示".Localize());
                return;
            }
            
            base.CloseUI();
            GameData.GetData().SetFunModeBannedOrgans(TriggerPool.GetBanned(), EffectorPool.GetBanned());
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
