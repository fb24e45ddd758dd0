/*
 * Runs the skill workshop screen. It shows the map of the brain being edited, made of node icons,
 * empty slots and lines, which the player can pan. It also shows two inventories: single nodes in
 * a scrolling grid and component sets as pooled units. The player can connect, replace,
 * disconnect, recycle and split nodes. Mouse and keyboard input moves through a MouseOpState
 * machine driven by the click and drag callbacks wired onto each pooled icon; gamepad input moves
 * through a GamepadOpState and GamepadOpTarget pair driven by hotkey callbacks. Each edit calls
 * SkillNodeManager, redraws the map and inventories, then shifts the map so the changed spot stays
 * where the player was looking. Awake must wire the pools and events before ShowUI opens the
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Swift;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Dradavio {
    /// <summary>
    /// It passes itself to UISkillWorkshopUtils.DrawSkillNodeMap as the IDrawSkillNodeMap target,
    /// so the drawer works with the map pools, brain unit and lists it exposes. The same object
    /// also owns every inventory, tip and input handler of the screen.
    /// </summary>
    public class UISkillWorkshop : UIMain, IDrawSkillNodeMap {

        /// <summary>
        /// The three map collections are never added to here. They are only read by every map-wide
        /// pass: selection highlight, compatibility marking, center search and line refresh.
        /// </summary>
        public List<SkillNodeIcon> SkillNodeIcons { get; } = new List<SkillNodeIcon>();
        public List<SkillNodeSlotUnit> SkillNodeSlotUnits { get; } = new List<SkillNodeSlotUnit>();
        public List<SkillNodeLineUnit> SkillNodeLineUnits { get; } = new List<SkillNodeLineUnit>();
        /// <summary>
        /// Holds each component unit taken from the pool, in display order. The sorting passes
        /// reorder this list and copy the order into sibling indices, and gamepad up/down
        /// navigation steps through it by index. Release goes through
        /// ReleaseInventoryComponentSetUnit so the list and the pool stay in step.
        /// </summary>
        public List<NodeComponentUnit> InventoryComponentUnits = new List<NodeComponentUnit>();
        private Dictionary<SkillNode, int> sortDic = new Dictionary<SkillNode, int>();

        [SerializeField]
        private RectTransform BrainTrans;
        [SerializeField]
        private MapDragLayer MapDragLayer;
        [SerializeField]
        private RectTransform WorkshopAreaViewTrans;
        [SerializeField]
        private RectTransform WorkshopAreaTrans;
        [SerializeField]
        private RectTransform PoolTrans;
        [SerializeField]
        private ScrollRect IconScroll;
        [SerializeField]
        private RectTransform IconInventoryTrans;
        [SerializeField]
        private SkillNodeInventoryScroll SkillNodeInventoryScroll;
        [SerializeField]
        private ScrollRect ComponentScroll;
        [SerializeField]
        private RectTransform ComponentInventoryTrans;
        [SerializeField]
        private GameObject DisconnetcAreaSet;
        [SerializeField]
        private DisconnectArea DisconnectOnlyUnitArea;
        [SerializeField]
        private DisconnectArea DisconnectUnitArea;
        [SerializeField]
        private DisconnectArea DisconnectComponentArea;
        [SerializeField]
        private GameObject SkillNodeInventoryObj;
        [SerializeField]
        private GameObject ComponentInventoryObj;
        [SerializeField]
        private PointerFloatingNodeUnit PointerFloating;
        [SerializeField]
        private GameObject CursorObj;
        [SerializeField]
        private WorkshopOpTipPanel WorkshopOpTipPanel;
        [SerializeField]
        private Button InventoryUnitBtn;
        [SerializeField]
        private GameObject InventoryUnitSelObj;
        [SerializeField]
        private Button InventoryComponentBtn;
        [SerializeField]
        private GameObject InventoryComponentSelObj;
        [SerializeField]
        private BrainNodeUnit BrainUnit;
        [SerializeField]
        private RawImage AreaTopImg;
        [SerializeField]
        private RawImage AreaBotImg;
        [SerializeField]
        private RawImage AreaBgImg;
        [SerializeField]
        private SkillNodeInfoUnit SkillNodeInfoUnit;
        [SerializeField]
        private Text CellNumText;
        [SerializeField]
        private MapComponentSelectFrame MapComponentSelectFrame;
        [SerializeField]
        private Button RecycleBtn;
        [SerializeField]
        private Button DetailOnBtn;
        [SerializeField]
        private Button DetailOffBtn;
        [SerializeField]
        private Button CloseBtn;
        [SerializeField]
        private GameObject BasedOnSkillNodeObj;
        [SerializeField]
        private SkillNodeIcon BasedOnSkillNode;
        [SerializeField]
        private Button BasedOnSkillBtn;
        [SerializeField]
        private GameObject BrainWarningObj;
        [SerializeField]
        private Text BrainWaringText;
        [SerializeField]
        private Animator IntoInventoryAni;
        [SerializeField]
        private GameObject NewComponentTipObj;
        [SerializeField]
        private Animator RecycleAni;
        [SerializeField]
        private Text RecycleAniNumText;
        [SerializeField]
        private GameObject InventoryAreaSelObj;
        [SerializeField]
        private GameObject[] SwitchBrainHotkeyObjs;
        [SerializeField]
        private GameObject PanelUnselectMask;
        [SerializeField]
        private GameObject InventoryUnselectMask;

        /// <summary>
        /// The gamepad map-panning speed, in map units per second, used both for stick panning and
        /// for mouse edge-scrolling while dragging a map node.
        /// </summary>
        [SerializeField]
        [DisplayName("手柄移动速度")]
        private float gamepadMoveSpeed = 300;
        /// <summary>
        /// How long Y or X must be held before their long-press action fires. The same value sets
        /// the length of the fill animation drawn on the op tip.
        /// </summary>
        [SerializeField]
        [DisplayName("额外长按时间")]
        private float longPressTime = 1.2f;

        /// <summary>
        /// Set to PoolTrans in Awake so code outside this class can reach the parent used for
        /// pooled objects.
        /// </summary>
        public static RectTransform GetPoolTrans;
        
        private Button[] inventoryTypeBtns;
        private BrainPageIcon[] BrainPageIcons;
        private PointerEventData CursorPointEventData;
        /// <summary>
        /// The background texture size in pixels. UpdateBgAndFrameUVAccordingToMap divides the map
        /// offset by it to turn map scrolling into a UV offset.
        /// </summary>
        private Vector2 areaBgSize;
        /// <summary>
        /// Built in Awake in the order only-unit, unit, component, so a drag can highlight exactly
        /// the area under the pointer.
        /// </summary>
        private DisconnectArea[] disconnectAreas;
        private BrainNode BrainNode;
        /// <summary>
        /// Index into Player.Brains of the brain shown on the map. ShowBrain reads Player.Brains at
        /// this index, so it must stay below Brains.Count; LT and RT wrap it modulo that count.
        /// </summary>
        private int SkillIndex;
        /// <summary>
        /// Clamp for the map's anchored position as (min x, max x, max y, min y). ShowSkillWorkshop
        /// recomputes it from the drawn tree's extent and SetMapAnchoredPosition enforces it.
        /// </summary>
        private (float, float, float, float) RectLimit;
        /// <summary>
        /// Vertical offsets of the top and bottom frame images from the map's y position, so the
        /// frames stay just outside the tree's highest and lowest rows.
        /// </summary>
        private float TopFrameOffset;
        private float BottomFrameOffset;
        /// <summary>
        /// Number of columns in the single-node inventory grid. GetOffsetInventoryIcon steps by a
        /// literal 3 for up and down, which has to agree with this value.
        /// </summary>
        public const int SkillNodeIconXCount = 3;

        private InventoryType CurInventoryType;
        private SkillNodeIcon.Pool mapIconPool;
        private SkillNodeSlotUnit.Pool mapSlotPool;
        private SkillNodeLineUnit.Pool mapLinePool;
        private SkillNodeIcon.Pool inventoryIconPool;
        private NodeComponentUnit.Pool inventoryComponmentUnitPool;        
        /// <summary>
        /// Awake casts each inventory tab button's index to this enum, so the value order must
        /// match inventoryTypeBtns: unit tab first, component tab second.
        /// </summary>
        public enum InventoryType {
            Single,
            Component,
        }

        /// <summary>
        /// The Select states choose a source on one side. The matching ReplaceOrConnect state,
        /// entered with A, chooses where that source goes on the other side. SelectBasedOnSkillNode
        /// focuses the extra node passed to ShowUI.
        /// </summary>
        private enum GamepadOpState {
            Default,
            SelectOnMap,
            SelectReplaceOrConnectOnMap,
            SelectOnInventory,
            SelectReplaceOrConnectOnInventory,
            SelectBasedOnSkillNode,
        }

        /// <summary>
        /// What the gamepad highlight currently rests on. The Replace and Connect targets exist
        /// only in the ReplaceOrConnect states, and None means there was nothing to select.
        /// </summary>
        private enum GamepadOpTarget {
            None,
            SkillNode,
            SkillNodeSlot,
            SkillNodeReplace,
            SkillNodeSlotConnect,
            InventoryNode,
            InventoryComponent,
            InventoryNodeReplace,
            InventoryComponentReplace,
            BasedOnSkillNode,
        }

        /// <summary>
        /// Each Select state shows highlights and an op tip for one clicked item. Each Drag state
        /// also shows the floating pointer icon. SetMouseOperationState is the only place that
        /// turns a state into visuals.
        /// </summary>
        private enum MouseOpState {
            Default,
            SelectInventorySkillNodeIcon,
            DragInventorySkillNodeIcon,
            SelectInventoryComponentSetUnit,
            DragInventoryComponentSetUnit,
            SelectSkillNodeUnit,
            SelectNodeComponent,
            DragSkillNodeUnit,
            DragSkillNodeComponentSet,
            SelectSkillNodeSlotUnit,
            SelectBasedOnSkillNode,
        }

        /// <summary>
        /// Each of the following references belongs to one MouseOpState and is read only while that
        /// state is current. They are set just before the matching SetMouseOperationState call.
        /// </summary>
        private MouseOpState CurrentMouseOpState;
        private SkillNodeIcon CurrentSelectInventorySkillNode;
        private SkillNodeIcon CurrentDragInventorySkillNode;
        private NodeComponentUnit CurrentSelectComponentSet;
        private NodeComponentUnit CurrentDragInventoryComponentSet;
        private SkillNodeIcon CurrentSelectMapSkillNode;
        private SkillNodeIcon CurrentSelectMapNodeComponent;
        private SkillNodeIcon CurrentDragMapSkillNode;
        private SkillNodeIcon CurrentDragMapSkillNodeComponent;
        private SkillNodeSlotUnit CurrentSelectSkillNodeSlot;

        /// <summary>
        /// Updated from the SkillNodeComponentOp hotkey. While true, clicking or dragging a map
        /// node that has children acts on it as a component set instead of a single node.
        /// </summary>
        private bool groupOpEnabled;

        /// <summary>
        /// Pointer position and map position at the last drag step. Each drag step re-bases both,
        /// so every move is applied as an increment.
        /// </summary>
        private Vector2 startDragMapPos;
        private Vector2 startMapPosition;

        /// <summary>
        /// The setter of CurrentGamepadOpState copies the old value into lastGamepadOpState only on
        /// a real change. A confirm or cancel can therefore return to the state that opened the
        /// replace or connect step.
        /// </summary>
        private GamepadOpState currentGamepadOpState = GamepadOpState.Default;
        private GamepadOpState lastGamepadOpState = GamepadOpState.Default;
        private GamepadOpTarget currentGamepadOpTarget = GamepadOpTarget.None;
        /// <summary>
        /// Set by A just before moving from a source state to a target state. It records which kind
        /// of item was picked as the source, so the confirm step and the tip know whether to
        /// replace or to connect.
        /// </summary>
        private GamepadOpTarget LastGamepadOpTarget = GamepadOpTarget.None;

        /// <summary>
        /// Gamepad selections kept per state and target, so B can restore the source selection and
        /// A can pair a source with its target.
        /// </summary>
        private SkillNodeIcon CurrentSelectNodeOnMap_Gamepad;
        private SkillNodeIcon CurrentSelectNodeReplaceOnMap_Gamepad;
        private SkillNodeSlotUnit CurrentSelectSlotOnMap_Gamepad;
        private SkillNodeSlotUnit CurrentSelectSlotConnectOnMap_Gamepad;
        private SkillNodeIcon currentSelectNodeOnInventory_Gamepad;
        private SkillNodeIcon currentSelectNodeReplaceOnInventory_Gamepad;
        private NodeComponentUnit currentSelectComponentOnInventory_Gamepad;
        private NodeComponentUnit currentSelectComponentReplaceOnInventory_Gamepad;
        private Player Player => Player.GetPlayer();
        /// <summary>
        /// True while the stick is pushing the map. Update then pans by moveDirection every frame,
        /// which is the stick vector negated.
        /// </summary>
        private bool movingMapByGamepad;
        private Vector2 moveDirection;
        /// <summary>
        /// Set once the fixed cursor lands on an item and selects it. Further panning does not
        /// reselect the same item each frame; the flag clears when the cursor is over nothing or
        /// when the gamepad state is set again.
        /// </summary>
        private bool continueInSelecting;
        /// <summary>
        /// Right-stick scroll request for the info panel: true scrolls down, false scrolls up, null
        /// means no scrolling.
        /// </summary>
        private bool? scrollDown;

        private InputMode CurInputMode;

        /// <summary>
        /// True while the matching intake animation state is playing. They are set by the animator
        /// enter and exit callbacks and block retriggering until the clip ends.
        /// </summary>
        private bool nodeInventoryAni;
        private bool componentInventoryAni;

        protected override void Awake() {
            base.Awake();

            // Publishes the pool parent before any pools are built, for code that needs it
            // statically.
            GetPoolTrans = PoolTrans;
             
            SkillNodeInfoUnit.UpdateHighlight(false);
            SkillNodeInfoUnit.SetWithR(true);
            // Brain page icons are found among BrainTrans's children. Their child order becomes
            // their index, which is the brain index passed back on click.
            BrainPageIcons = BrainTrans.GetComponentsInChildren<BrainPageIcon>();
            for(int i = 0; i < BrainPageIcons.Length; ++i) {
                var icon = BrainPageIcons[i];
                icon.SetIndex(i);
                icon.Action_OnClickBrainIcon = OnClickBrainIcon;
            }
            disconnectAreas = new DisconnectArea[] {
                DisconnectOnlyUnitArea,
                DisconnectUnitArea,
                DisconnectComponentArea,
            };
            // Each button's lambda captures its own copy of the loop index. That copy is cast to
            // InventoryType, so clicking the first button picks Single and the second picks
            // Component.
            inventoryTypeBtns = new[] { InventoryUnitBtn, InventoryComponentBtn };
            InventoryUnitBtn.SetHighlightSignObj(InventoryUnitSelObj);
            InventoryComponentBtn.SetHighlightSignObj(InventoryComponentSelObj);
            for(int i = 0; i < inventoryTypeBtns.Length; ++i) {
                var btn = inventoryTypeBtns[i];
                int index = i;
                btn.AddClickOp(() => {
                    CurInventoryType = (InventoryType)index;
                    ShowCurrentInventory();
                });
            }
            // Dragging empty map space pans the map; the begin callback records the anchors that
            // each drag step then offsets.
            MapDragLayer.Action_OnBeginDrag = OnBeginDragMapDragLayer;
            MapDragLayer.Action_OnDrag = OnDraggingMapDragLayer;

            // Reads the texture's pixel size once. The background's UV rectangle is later derived
            // from it.
            areaBgSize = new Vector2(AreaBgImg.texture.width, AreaBgImg.texture.height);

            BrainUnit.Action_OnClickBrainBtn = OnClickBrainBtn;

            // The inventory scroll calls this for each icon it fills with data, so recycled pooled
            // icons always carry this screen's handlers.
            SkillNodeInventoryScroll.Action_OnSetData = SetSkillNodeIconEvent;

            // DirectionMove feeds three listeners. The raw vector pans the map, the discrete
            // direction moves one step in the inventory, and a held direction repeats that step
            // every 0.1 seconds.
            AddHotkeyOp(HotkeyDefine.SkillNodeComponentOp, OnSetSkillNodeComponentOpState);
            AddHotkeyOp(HotkeyDefine.DirectionMove, OnDirectionMoveOnMap);
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMoveInInventory);
            AddLongPressV2InputRepeatOp(HotkeyDefine.DirectionMove, 0.1f, OnDirectionMoveInInventory);
            // Each hotkey is registered as a button op. The handlers themselves check the input
            // mode or gamepad state before acting.
            AddHotkeyButtonOp(HotkeyDefine.Escape, ClickEscape, true);
            AddHotkeyButtonOp(HotkeyDefine.Detail, ClickDetailBtn, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillNodeRecycle, ClickRecycleBtn, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopY, OnSkillWorkShopY, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopX, OnSkillWorkShopX, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopA, OnSkillWorkShopA, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopB, OnSkillWorkShopB, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopLB, OnSkillWorkShopLB, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopRB, OnSkillWorkShopRB, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopLT, OnSkillWorkShopLT, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopRT, OnSkillWorkShopRT, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopComponent, OnSkillWorkShopComponent, true);
            AddHotkeyOp(HotkeyDefine.RightStick, OnRightStickMovePersistent);
            
            // Y and X also get a long-press op and a raw hotkey listener. The raw listener sees
            // the release and cancels the fill animation started when the press turned long.
            AddLongPressButtonOp(HotkeyDefine.SkillWorkShopY, longPressTime, 
                OnChangeToLongPressSkillWorkShopY, OnLongPressSkillWorkShopY);
            AddHotkeyOp(HotkeyDefine.SkillWorkShopY, OnHotkeySkillWorkShopY);
            AddLongPressButtonOp(HotkeyDefine.SkillWorkShopX, longPressTime, 
                OnChangeToLongPressSkillWorkShopX, OnLongPressSkillWorkShopX);
            AddHotkeyOp(HotkeyDefine.SkillWorkShopX, OnHotkeySkillWorkShopX);

            RecycleBtn.AddClickOp(ClickRecycleBtn);
            CloseBtn.AddClickOp(ClickEscape);
            DetailOnBtn.AddClickOp(ClickDetailBtn);
            DetailOffBtn.AddClickOp(ClickDetailBtn);
            BasedOnSkillBtn.AddClickOp(OnClickBasedOnSkillNode);
            // Clicking the based-on icon or its button both select the based-on node; the icon's
            // own node argument is ignored.
            BasedOnSkillNode.Action_OnClickIconBtn = (n) => OnClickBasedOnSkillNode();

            // The EventHub subscriptions added here are removed in OnDestroy. Handlers that touch
            // visible UI return early while the object is inactive.
            SingletonObj<EventHub>.I.OnInputModeChangeTo += OnInputModeChangeTo;
            SingletonObj<EventHub>.I.OnPlayerCellNumUpdated += OnPlayerCellNumUpdated;
            SingletonObj<EventHub>.I.OnBrainUnEffect += OnBrainUnEffect;
            SingletonObj<EventHub>.I.OnBrainReEffect += OnBrainReEffect;
            SingletonObj<EventHub>.I.OnGetSkillNodeInventory += OnNodeInventoryAdd;
            SingletonObj<EventHub>.I.OnGetSkillNodeComponentInventory += OnComponentInventoryAdd;
            SingletonObj<EventHub>.I.OnScreenResolutionChanged += OnScreenResolutionChanged;

            // Map pools parent their objects under the scrolling map area, so panning moves every
            // icon, slot and line together. Inventory pools parent under their own containers.
            mapIconPool = new SkillNodeIcon.Pool(WorkshopAreaTrans);
            mapSlotPool = new SkillNodeSlotUnit.Pool(WorkshopAreaTrans);
            mapLinePool = new SkillNodeLineUnit.Pool(WorkshopAreaTrans);
            inventoryIconPool = new SkillNodeIcon.Pool(IconInventoryTrans);
            inventoryComponmentUnitPool = new NodeComponentUnit.Pool(ComponentInventoryTrans);
            SkillNodeInventoryScroll.SetPool(inventoryIconPool);

            // Animator state callbacks keep the two intake flags in step with the playing clip. A
            // recycle state exit hides the recycle popup.
            IntoInventoryAni.Regist(AnimatorStateBehaviour.StateType.OnStateEnter, OnInventoryAniStateEnter);
            IntoInventoryAni.Regist(AnimatorStateBehaviour.StateType.OnStateExit, OnInventoryAniStateExit);

            RecycleAni.Regist(AnimatorStateBehaviour.StateType.OnStateExit, OnRecycleAniStateExit);
        }

        protected override void Start() {
            base.Start();
        }

        /// <summary>
        /// Every frame, in order: pan the map while the gamepad stick is held; pan it when a
        /// dragged map node nears a screen edge; scroll the info panel if the right stick asks for
        /// it; update the masks over the area not being worked in.
        /// </summary>
        protected override void Update() {
            base.Update();

            if(movingMapByGamepad && CurInputMode == InputMode.Gamepad) {
                MoveSkillNodeMapByDirection(moveDirection);
            }
            
            if(CurInputMode == InputMode.Keyboard) {
                if(CurrentMouseOpState == MouseOpState.DragSkillNodeUnit || 
                    CurrentMouseOpState == MouseOpState.DragSkillNodeComponentSet) {
                    // The mouse position is in screen pixels. Being within 2 pixels of the right
                    // or top edge, or at or past the left or bottom edge, pans the map so content
                    // beyond that edge comes into view. On a 1920-wide screen, x at 1918 adds
                    // left.
                    Vector2 mousePos = Mouse.current.position.ReadValue();
                    Vector2 dir = Vector2.zero;
                    if(mousePos.x >= Screen.width - 2) {
                        dir +=  Vector2.left;
                    }
                    if(mousePos.x <= 0) {
                        dir += Vector2.right;
                    }
                    if(mousePos.y >= Screen.height - 2) {
                        dir += Vector2.down;
                    }
                    if(mousePos.y <= 0) {
                        dir += Vector2.up;
                    }
                    // Opposite edges can both hit only if the screen is tiny; corners add two
                    // directions, so a corner pans diagonally.
                    if(dir != Vector2.zero) {
                        MoveSkillNodeMapByDirection(dir);
                    }
                }
            }

            // ManualScroll receives 1 for down and -1 for up. It only runs while the info panel is
            // open.
            if(scrollDown.HasValue && SkillNodeInfoUnit.gameObject.activeSelf) {
                SkillNodeInfoUnit.ManualScroll(scrollDown.Value ? 1 : -1);
            }

            // In gamepad mode the map panel is masked while an inventory state is active, and the
            // inventory is masked while a map state is active. In keyboard mode both masks stay
            // off.
            PanelUnselectMask.SetActive(CurInputMode == InputMode.Gamepad &&
                (CurrentGamepadOpState == GamepadOpState.SelectOnInventory || 
                CurrentGamepadOpState == GamepadOpState.SelectReplaceOrConnectOnInventory));
            InventoryUnselectMask.SetActive(CurInputMode == InputMode.Gamepad &&
                (CurrentGamepadOpState == GamepadOpState.SelectOnMap || 
                CurrentGamepadOpState == GamepadOpState.SelectReplaceOrConnectOnMap));
        }
        
        protected override void LateUpdate() {
            base.LateUpdate();
        }

        #region show node

        /// <summary>
        /// Opens the workshop on the first brain with the based-on slot hidden and group ops off.
        /// ShowUIInternal must run before OnInputModeChangeTo, because that call picks the node
        /// nearest the view center from the freshly drawn map.
        /// </summary>
        public void ShowUI() {
            BasedOnSkillNodeObj.SetActive(false);
            SkillIndex = 0;
            groupOpEnabled = false;
            movingMapByGamepad = false;
            CursorObj.SetActive(false);
            CellNumText.text = Player.Cell.ToString();
            ResetCursorPointEventData();
            ShowUIInternal();
            OnInputModeChangeTo(CustomInputManager.Instance.CurInputMode);
            UITutorial.AutoShowUI(TutorialType.Brain);
        }

        /// <summary>
        /// Opens the workshop with basedOn shown as an extra inventory-mode icon. After the usual
        /// setup it puts the mouse state into SelectBasedOnSkillNode, so that node starts
        /// highlighted with matching slots and replaceable nodes marked.
        /// </summary>
        public void ShowUI(SkillNode basedOn) {
            BasedOnSkillNodeObj.SetActive(true);
            BasedOnSkillNode.SetToDefault();
            BasedOnSkillNode.ShowData(basedOn, SkillNodeIcon.Mode.Inventory);
            SkillIndex = 0;
            groupOpEnabled = false;
            movingMapByGamepad = false;
            CursorObj.SetActive(false);
            CellNumText.text = Player.Cell.ToString();
            ResetCursorPointEventData();
            ShowUIInternal();
            OnInputModeChangeTo(CustomInputManager.Instance.CurInputMode);
            OnClickBasedOnSkillNode();
            UITutorial.AutoShowUI(TutorialType.Brain);
        }

        /// <summary>
        /// Full redraw. It keeps the map position, rebuilds the map and both inventories, then
        /// clears every selection.
        /// </summary>
        private void ShowUIInternal() {
            ShowBrain(false);
            ShowSkillWorkshop();
            ShowSkillNodeInventory();
            SetMouseOpStateDefault();
        }

        /// <summary>
        /// Loads Player.Brains[SkillIndex] as the edited brain. It shows one page icon per brain
        /// and hides the rest, so with two brains and five icons, icons 2 to 4 are hidden. The
        /// brain warning is shown only when the brain's UnEffectReason is not NormalEffect.
        /// </summary>
        private void ShowBrain(bool resetMapPos) {
            BrainNode = Player.Brains[SkillIndex];
            for(int i = 0; i < BrainPageIcons.Length; i++) {
                var icon = BrainPageIcons[i];
                bool active = i < Player.Brains.Count;
                icon.gameObject.SetActive(active);
                if(active) {
                    icon.ShowData(Player.Brains[i]);
                    icon.UpdateHighlight(i == SkillIndex);
                }
            }
            // Switching brains recenters the map, since the old offset means nothing for another
            // tree. Edits pass false and then shift the map themselves.
            if(resetMapPos) {
                SetMapAnchoredPosition(Vector2.zero);
            }
            bool showUnEffect = BrainNode.UnEffectReason != BrainUnEffectReason.NormalEffect;
            BrainWarningObj.SetActive(showUnEffect);
            if(showUnEffect) {
                ShowBrainUneffectTip(BrainNode.UnEffectReason);
            }
        }

        /// <summary>
        /// Clicking a page icon switches the edited brain and redraws only the brain state and the
        /// map. The inventories do not depend on which brain is shown.
        /// </summary>
        private void OnClickBrainIcon(int i) {
            SkillIndex = i;   
            ShowBrain(true);
            ShowSkillWorkshop();
        }

        /// <summary>
        /// Redraws the map tree and derives its scroll limits from the offsets the drawer reports,
        /// counted in grid steps from the brain.
        /// </summary>
        private void ShowSkillWorkshop() {
            UISkillWorkshopUtils.DrawSkillNodeMap(
                this, BrainNode, 
                showSlot: true, 
                out float maxOffsetX, 
                out float maxOffsetY, 
                out float minOffsetY, 
                SetSkillNodeUnitEvent, 
                SetSkillNodeSlotUnitEvent);
            // The map area is one column wider than the furthest column. With maxOffsetX 3 and a
            // gap of 100 it is 400 wide, so the left clamp becomes 100 - 400 = -300. The right
            // clamp keeps one column plus 80 inside the view's center.
            float areaWidth = (maxOffsetX + 1) * UISkillWorkshopUtils.MapNodeGapX;
            float halfAreaHeight = WorkshopAreaViewTrans.rect.height / 2;
            WorkshopAreaTrans.sizeDelta = new Vector2(areaWidth, WorkshopAreaTrans.sizeDelta.y);
            // The y clamps allow scrolling until the outermost row sits 1.5 rows short of the
            // view's half height. With maxOffsetY 2, a gap of 100 and half height 300, the upper
            // limit is 200 - 150 + 300 = 350.
            RectLimit = (
                UISkillWorkshopUtils.MapNodeGapX - areaWidth,
                WorkshopAreaViewTrans.rect.width / 2 - UISkillWorkshopUtils.MapNodeGapX - 80,
                Math.Abs(maxOffsetY) * UISkillWorkshopUtils.MapNodeGapY - UISkillWorkshopUtils.MapNodeGapY * 1.5f + halfAreaHeight,
                -(Math.Abs(minOffsetY) * UISkillWorkshopUtils.MapNodeGapY - UISkillWorkshopUtils.MapNodeGapY * 1.5f + halfAreaHeight)
            );
            // The frames sit 96 units beyond the tree's lowest and highest rows, so they bracket
            // the nodes as the map scrolls vertically.
            TopFrameOffset = -(minOffsetY * UISkillWorkshopUtils.MapNodeGapY - 96);
            BottomFrameOffset = -(maxOffsetY * UISkillWorkshopUtils.MapNodeGapY + 96);
            UpdateBgAndFrameUVAccordingToMap();

            // Only the page icon of the edited brain stays highlighted.
            for(int i = 0; i < BrainPageIcons.Length; i++) {
                Highlightable.Get(BrainPageIcons[i]).UpdateHighlight(i == SkillIndex);
            }
        }

        private void ShowSkillNodeInventory() {
            SetInventoryContent();
            ShowCurrentInventory();
        }

        /// <summary>
        /// Releases every pooled inventory icon before handing the scroll the player's list, so no
        /// stale icon survives a reorder.
        /// </summary>
        private void ShowInventoryNodeList() {
            SkillNodeInventoryScroll.ReleaseAllInventorySkillNodeIcons();
            SkillNodeInventoryScroll.Setup(Player.SkillNodeInventory);
        }

        /// <summary>
        /// Rebuilds every component unit from the player's component inventory. Sibling index i
        /// keeps the hierarchy in data order, which the gamepad relies on when it picks the first
        /// child of ComponentInventoryTrans.
        /// </summary>
        private void ShowInventoryComponentList() {
            ReleaseAllInventoryComponentSetUnits();
            for(int i = 0; i < Player.SkillNodeComponentInventory.Count; ++i) {
                var nodeComp = Player.SkillNodeComponentInventory[i];
                var unit = GetInventoryComponentSetUnit();
                unit.Initialize();
                unit.ShowData(nodeComp);
                SetNodeComponentUnitEvent(unit);
                unit.transform.SetSiblingIndex(i);
            }
        }

        private void SetInventoryContent() {
            ShowInventoryNodeList();
            ShowInventoryComponentList();
        }

        /// <summary>
        /// Shows the active tab's container and highlights its button. Viewing the component tab
        /// clears the new-component marker on the player. Viewing the single tab shows the marker
        /// if it is still set.
        /// </summary>
        private void ShowCurrentInventory() {
            SkillNodeInventoryObj.SetActive(CurInventoryType == InventoryType.Single);
            ComponentInventoryObj.SetActive(CurInventoryType == InventoryType.Component);
            for(int i = 0; i < inventoryTypeBtns.Length; ++i) {
                Highlightable.Get(inventoryTypeBtns[i]).UpdateHighlight(i == (int)CurInventoryType);
            }
            if(CurInventoryType == InventoryType.Component) {
                NewComponentTipObj.SetActive(false);
                Player.GetPlayer().NewComponentTip = false;
            } else {
                NewComponentTipObj.SetActive(Player.GetPlayer().NewComponentTip);
            }
        }

        /// <summary>
        /// Releases the icons, then calls Refresh rather than Setup. It is used after edits that
        /// change what the player holds.
        /// </summary>
        private void RefreshSkillNodeInventory() {
            SkillNodeInventoryScroll.ReleaseAllInventorySkillNodeIcons();
            SkillNodeInventoryScroll.Refresh(Player.SkillNodeInventory);
        }

        public DrawMapMode DrawMapMode { get; }
        /// <summary>
        /// IDrawSkillNodeMap members. The drawer takes map objects from these pools and reaches the
        /// brain unit through this property.
        /// </summary>
        public BrainNodeUnit BrainNodeUnit => BrainUnit;
        public SkillNodeIcon.Pool MapIconPool => mapIconPool;
        public SkillNodeSlotUnit.Pool MapSlotPool => mapSlotPool;
        public SkillNodeLineUnit.Pool MapLinePool => mapLinePool;

        /// <summary>
        /// Every unit handed out is recorded in InventoryComponentUnits, so the release pass can
        /// find it.
        /// </summary>
        private NodeComponentUnit GetInventoryComponentSetUnit() {
            var unit = inventoryComponmentUnitPool.Get();
            InventoryComponentUnits.Add(unit);
            return unit;
        }

        private void ReleaseAllInventoryComponentSetUnits() {
            // Iterates a copy because each release removes the unit from the list being walked.
            foreach(var unit in InventoryComponentUnits.ToArray()) {
                ReleaseInventoryComponentSetUnit(unit);
            }
        }

        private void ReleaseInventoryComponentSetUnit(NodeComponentUnit unit) {
            inventoryComponmentUnitPool.Release(unit);
            InventoryComponentUnits.Remove(unit);
        }

        #endregion

        #region mouse op

        /// <summary>
        /// Switching straight from one non-default state to another first resets everything, so
        /// highlights from the old selection do not linger. When the target is Default the flag is
        /// never set, so that case always does the reset itself.
        /// </summary>
        private void SetMouseOperationState(MouseOpState state) {
            bool reselect = false;
            if(CurrentMouseOpState != MouseOpState.Default
                && state != MouseOpState.Default) {
                reselect = true;
                SetMouseOpStateDefault();
            }

            // Assigned after the optional reset, because the reset sets CurrentMouseOpState back
            // to Default.
            CurrentMouseOpState = state;

            switch(state) {
            case MouseOpState.Default:
                if(!reselect) {
                    SetMouseOpStateDefault();
                }
                break;

            // An inventory node shows where it could go: slots it may connect to and map nodes it
            // could replace. The op tip offers recycle with the single-node cell value, because
            // the last argument is false.
            case MouseOpState.SelectInventorySkillNodeIcon:
                ShowInventoryIconSelect(CurrentSelectInventorySkillNode, NodeSelState.Selected);
                ShowAvailableSlotToInventory(CurrentSelectInventorySkillNode.SkillNode);
                ShowMapSkillNodeReplaceableByNode(CurrentSelectInventorySkillNode.SkillNode);
                ShowNodeInfoIfActive(CurrentSelectInventorySkillNode.SkillNode);

                // The detail entry shows hide or show to match whether the info panel is open now.
                // The other op tip cases build their flags the same way.
                WorkshopOpTip.OpDefine ops1 = 0;
                ops1 |= WorkshopOpTip.OpDefine.KB_Recycle;
                ops1 |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.KB_HideDetail : WorkshopOpTip.OpDefine.KB_ShowDetail;
                ops1 |= WorkshopOpTip.OpDefine.KB_Return;
                WorkshopOpTipPanel.Show(ops1);
                var recycleNum1 = SkillNodeEx.RecycleCellNum(CurrentSelectInventorySkillNode.SkillNode, Player, false);
                WorkshopOpTipPanel.SetRecycleNum(recycleNum1);
                break;

            // Selection highlight is not set here. OnBeginDragSkillNodeIcon applies it right after
            // this call.
            case MouseOpState.DragInventorySkillNodeIcon:
                ShowAvailableSlotToInventory(CurrentDragInventorySkillNode.SkillNode);
                ShowMapSkillNodeReplaceableByNode(CurrentDragInventorySkillNode.SkillNode);
                ShowPointerFloatingSkillNode(CurrentDragInventorySkillNode.SkillNode, true);
                ShowNodeInfoIfActive(CurrentDragInventorySkillNode.SkillNode);
                break;

            // A component set is marked by component-replace rules and by slot fit. Its recycle
            // value counts the whole set, because the last argument is true.
            case MouseOpState.SelectInventoryComponentSetUnit:
                ShowInventoryComponentSelect(CurrentSelectComponentSet, NodeSelState.Selected);
                ShowMapSkillNodeReplaceableByComponent(CurrentSelectComponentSet.SkillNode);
                ShowAvailableSlotToInventory(CurrentSelectComponentSet.SkillNode);
                ShowNodeInfoIfActive(CurrentSelectComponentSet.SkillNode);

                WorkshopOpTip.OpDefine ops2 = 0;
                ops2 |= WorkshopOpTip.OpDefine.KB_Recycle;
                ops2 |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.KB_HideDetail : WorkshopOpTip.OpDefine.KB_ShowDetail;
                ops2 |= WorkshopOpTip.OpDefine.KB_Return;
                WorkshopOpTipPanel.Show(ops2);
                var recycleNum2 = SkillNodeEx.RecycleCellNum(CurrentSelectComponentSet.SkillNode, Player, true);
                WorkshopOpTipPanel.SetRecycleNum(recycleNum2);
                break;

            case MouseOpState.DragInventoryComponentSetUnit:
                ShowInventoryComponentSelect(CurrentDragInventoryComponentSet, NodeSelState.Selected);
                ShowPointerFloatingSkillNode(CurrentDragInventoryComponentSet.SkillNode, false);
                ShowMapSkillNodeReplaceableByComponent(CurrentDragInventoryComponentSet.SkillNode);
                ShowAvailableSlotToInventory(CurrentDragInventoryComponentSet.SkillNode);
                ShowNodeInfoIfActive(CurrentDragInventoryComponentSet.SkillNode);
                break;

            // Selecting a map node reorders both inventories so the best replacements come first.
            // It marks their compatibility, and offers take-apart only when the node has children.
            case MouseOpState.SelectSkillNodeUnit:
                
                ShowMapSkillNodeSelect(CurrentSelectMapSkillNode, NodeSelState.Selected);
                ShowMapSkillNodeReplaceableByNode(CurrentSelectMapSkillNode.SkillNode);
                SortContentByCurrentNode(CurrentSelectMapSkillNode.SkillNode);
                ShowSkillNodeIconCompatible(CurrentSelectMapSkillNode.SkillNode);
                ShowSkillNodeComponentCompatible(CurrentSelectMapSkillNode.SkillNode);
                ShowNodeInfoIfActive(CurrentSelectMapSkillNode.SkillNode);

                WorkshopOpTip.OpDefine ops3 = 0;
                ops3 |= WorkshopOpTip.OpDefine.KB_Recycle;
                ops3 |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.KB_HideDetail : WorkshopOpTip.OpDefine.KB_ShowDetail;
                ops3 |= CurrentSelectMapSkillNode.SkillNode.CurChildCount > 0 ? WorkshopOpTip.OpDefine.KB_TakeLeft : 0;
                ops3 |= WorkshopOpTip.OpDefine.KB_Return;
                WorkshopOpTipPanel.Show(ops3);
                var recycleNum3 = SkillNodeEx.RecycleCellNum(CurrentSelectMapSkillNode.SkillNode, Player, false);
                WorkshopOpTipPanel.SetRecycleNum(recycleNum3);
                break;

            // A component selected on the map also shows the component frame around it. Its
            // recycle value includes the whole subtree.
            case MouseOpState.SelectNodeComponent:
                ShowMapSkillNodeSelect(CurrentSelectMapNodeComponent, NodeSelState.Selected);
                SortContentByCurrentNode(CurrentSelectMapNodeComponent.SkillNode);
                ShowSkillNodeIconCompatible(CurrentSelectMapNodeComponent.SkillNode);
                ShowSkillNodeComponentCompatible(CurrentSelectMapNodeComponent.SkillNode);
                ShowNodeInfoIfActive(CurrentSelectMapNodeComponent.SkillNode);
                ShowMapNodeComponentSelect(CurrentSelectMapNodeComponent);

                WorkshopOpTip.OpDefine ops4 = 0;
                ops4 |= WorkshopOpTip.OpDefine.KB_Recycle;
                ops4 |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.KB_HideDetail : WorkshopOpTip.OpDefine.KB_ShowDetail;
                ops4 |= WorkshopOpTip.OpDefine.KB_Return;
                WorkshopOpTipPanel.Show(ops4);
                var recycleNum4 = SkillNodeEx.RecycleCellNum(CurrentSelectMapNodeComponent.SkillNode, Player, true);
                WorkshopOpTipPanel.SetRecycleNum(recycleNum4);
                break;

            // Dragging a single map node shows only the only-unit disconnect area, so dropping
            // there detaches just this node.
            case MouseOpState.DragSkillNodeUnit:
                ShowMapSkillNodeSelect(CurrentDragMapSkillNode, NodeSelState.Selected);
                ShowPointerFloatingSkillNode(CurrentDragMapSkillNode.SkillNode, true);
                ShowDisconnectArea(CurrentDragMapSkillNode.SkillNode, true);
                ShowMapSkillNodeReplaceableByNode(CurrentDragMapSkillNode.SkillNode);
                ShowAvailableSlotToMapNode(CurrentDragMapSkillNode.SkillNode);
                ShowNodeInfoIfActive(CurrentDragMapSkillNode.SkillNode);
                break;

            // Dragging a component set shows the unit and component disconnect areas instead of
            // the only-unit one.
            case MouseOpState.DragSkillNodeComponentSet:
                ShowMapSkillNodeSelect(CurrentDragMapSkillNodeComponent, NodeSelState.Selected);
                ShowPointerFloatingSkillNode(CurrentDragMapSkillNodeComponent.SkillNode, false);
                ShowDisconnectArea(CurrentDragMapSkillNodeComponent.SkillNode, false);
                ShowMapSkillNodeReplaceableByComponent(CurrentDragMapSkillNodeComponent.SkillNode);
                ShowAvailableSlotToMapNode(CurrentDragMapSkillNodeComponent.SkillNode);
                ShowMapNodeComponentSelect(CurrentDragMapSkillNodeComponent);
                break;

            // A selected empty slot sorts both inventories so items that can connect there come
            // first, and marks which ones can.
            case MouseOpState.SelectSkillNodeSlotUnit:
                ShowMapSkillNodeSlotSelect(CurrentSelectSkillNodeSlot, NodeSelState.Selected);
                SortContentByCurrentSlot(CurrentSelectSkillNodeSlot.EmptyNode);
                ShowInventorySkillNodeCanConnectToSlot(CurrentSelectSkillNodeSlot.EmptyNode);

                WorkshopOpTip.OpDefine ops5 = 0;
                ops5 |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.KB_HideDetail : WorkshopOpTip.OpDefine.KB_ShowDetail;
                ops5 |= WorkshopOpTip.OpDefine.KB_Return;
                WorkshopOpTipPanel.Show(ops5);
                break;

            // The based-on node is handled like an inventory node. No op tip is set, so the
            // previous tip stays.
            case MouseOpState.SelectBasedOnSkillNode:
                BasedOnSkillNode.SetSelState(NodeSelState.Selected);
                ShowMapSkillNodeReplaceableByNode(BasedOnSkillNode.SkillNode);
                ShowAvailableSlotToInventory(BasedOnSkillNode.SkillNode);
                ShowNodeInfoIfActive(BasedOnSkillNode.SkillNode);
                break;
            }
        }

        /// <summary>
        /// Clears every visual of the mouse state machine. ShowNodeInfoIfActive(null) reaches
        /// ShowNodeInfo, which ignores null, so an open info panel keeps the last node it showed.
        /// </summary>
        private void SetMouseOpStateDefault() {
            CurrentMouseOpState = MouseOpState.Default;
            HidePointerFloatingSkillNode();
            HideDisconnectArea();
            HideComponentSelectFrame();
            SetNodeMapAndInventoryIconDefault();
            SetOpTipDefault();
            ShowNodeInfoIfActive(null);
        }

        private void SetNodeMapAndInventoryIconDefault() {
            SetInventorySkillNodeIconDefault();
            SetMapSkillNodeDefault();
            SetSkillNodeSlotDefault();
            SetNodeComponentUnitDefault();
            SetBasedOnSkillNodeDefault();
        }

        private void SetMapSkillNodeDefault() {
            foreach(var nodeUnit in SkillNodeIcons) {
                nodeUnit.SetToDefault();
            }
        }

        private void SetInventorySkillNodeIconDefault() {
            SkillNodeInventoryScroll.SetSkillNodeIconDefault();
        }

        /// <summary>
        /// Slots lose both their availability marking and their selection highlight.
        /// </summary>
        private void SetSkillNodeSlotDefault() {
            foreach(var unit in SkillNodeSlotUnits) {
                unit.SetAvailableState(SkillNodeSlotUnit.State.Default);
                unit.SetSelState(NodeSelState.Default);
            }
        }

        private void SetNodeComponentUnitDefault() {
            foreach(var unit in InventoryComponentUnits) {
                unit.SetCompatibleState(CompatibleState.Default);
                unit.SetSelState(NodeSelState.Default);
            }
        }

        private void SetBasedOnSkillNodeDefault() {
            BasedOnSkillNode.SetSelState(NodeSelState.Default);
        }

        /// <summary>
        /// Shows the gamepad return entry together with the keyboard detail toggle that matches the
        /// panel's visibility.
        /// </summary>
        private void SetOpTipDefault() {
            var ops = WorkshopOpTip.OpDefine.GP_Return
                | (SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.KB_HideDetail : WorkshopOpTip.OpDefine.KB_ShowDetail);
            WorkshopOpTipPanel.Show(ops);
        }

        /// <summary>
        /// onlySelf is true for single nodes and false for component sets. The floating icon uses
        /// it to decide how much of the tree to show.
        /// </summary>
        private void ShowPointerFloatingSkillNode(SkillNode node, bool onlySelf = false) {
            PointerFloating.ShowData(node, onlySelf);
        }

        private void HidePointerFloatingSkillNode() {
            PointerFloating.Hide();
        }

        /// <summary>
        /// onlyUnit true shows just the only-unit area. False shows the unit and component areas
        /// instead.
        /// </summary>
        private void ShowDisconnectArea(SkillNode node, bool onlyUnit) {
            DisconnetcAreaSet.SetActive(true);
            DisconnectOnlyUnitArea.SetShow(onlyUnit);
            DisconnectUnitArea.SetShow(!onlyUnit);
            DisconnectComponentArea.SetShow(!onlyUnit);
        }

        private void HideDisconnectArea() {
            DisconnetcAreaSet.SetActive(false);
        }

        private void HideComponentSelectFrame() {
            MapComponentSelectFrame.Hide();
        }

        /// <summary>
        /// The slot test passes false, meaning the node comes from the inventory. ChildCountLimit
        /// still marks a slot Available, so the slot looks usable, and a drop there is refused with
        /// the limit tip.
        /// </summary>
        private void ShowAvailableSlotToInventory(SkillNode node) {
            foreach(var slot in SkillNodeSlotUnits) {
                var check = SkillNodeEx.CanConnect(slot.EmptyNode.ParentNode, node, slot.EmptyNode.ChildIndex, false);
                slot.SetAvailableState(check == ConnectCheck.Success || check == ConnectCheck.ChildCountLimit 
                    ? SkillNodeSlotUnit.State.Available 
                    : SkillNodeSlotUnit.State.Forbidden);
            }
        }

        /// <summary>
        /// The same test with true, because the node being moved is already on the map.
        /// </summary>
        private void ShowAvailableSlotToMapNode(SkillNode node) {
            foreach(var slot in SkillNodeSlotUnits) {
                var check = SkillNodeEx.CanConnect(slot.EmptyNode.ParentNode, node, slot.EmptyNode.ChildIndex, true);
                slot.SetAvailableState(check == ConnectCheck.Success || check == ConnectCheck.ChildCountLimit
                    ? SkillNodeSlotUnit.State.Available
                    : SkillNodeSlotUnit.State.Forbidden);
            }
        }

        /// <summary>
        /// The dragged or selected node itself stays Default. Every other map node is Full if the
        /// node would replace it outright, Partial if the replaced node would go to the inventory,
        /// and Forbidden otherwise.
        /// </summary>
        private void ShowMapSkillNodeReplaceableByNode(SkillNode node) {
            foreach(var nodeUnit in SkillNodeIcons) {
                if(nodeUnit.SkillNode == node) {
                    nodeUnit.SetCompatibleState(CompatibleState.Default);
                } else {
                    var check = SkillNodeEx.SkillNodeCanReplace(node, nodeUnit.SkillNode);
                    nodeUnit.SetCompatibleState(
                        check == ReplaceableCheck.TotallyReplaced
                        ? CompatibleState.Full
                        : check == ReplaceableCheck.ReplacedToInventory
                        ? CompatibleState.Partial
                        : CompatibleState.Forbidden);
                }
            }
        }

        /// <summary>
        /// Same marking for a component set, except the set's own node is set to None rather than
        /// Default.
        /// </summary>
        private void ShowMapSkillNodeReplaceableByComponent(SkillNode node) {
            foreach(var nodeUnit in SkillNodeIcons) {
                if(nodeUnit.SkillNode == node) {
                    nodeUnit.SetCompatibleState(CompatibleState.None);
                } else {
                    var check = SkillNodeEx.SkillNodeComponentCanReplace(node, nodeUnit.SkillNode);
                    nodeUnit.SetCompatibleState(
                        check == ReplaceableCheck.TotallyReplaced
                        ? CompatibleState.Full
                        : check == ReplaceableCheck.ReplacedToInventory
                        ? CompatibleState.Partial
                        : CompatibleState.Forbidden);
                }
            }
        }

        #endregion

        #region content sorting

        /// <summary>
        /// Reduces the long difference to -1, 0 or 1 instead of casting it, since the difference
        /// can exceed the int range.
        /// </summary>
        private int NodeComparisonToTargetNode(SkillNode node1, SkillNode node2, SkillNode target) {
            long sort1 = NodeSortValueToTargetNode(node1, target);
            long sort2 = NodeSortValueToTargetNode(node2, target);
            var result = sort1 - sort2;
            if(result != 0) {
                if(result <= 0) {
                    return -1;
                } else {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// The replace priority is weighted by one billion, so it outranks any smaller
        /// SkillNodeSortValue. Example: a total replacement with value 21,515,022 sorts before a
        /// partial one with value 5, whose key is 1,000,000,005.
        /// </summary>
        private long NodeSortValueToTargetNode(SkillNode node, SkillNode target) {
            var check = SkillNodeEx.SkillNodeCanReplace(node, target);
            int checkPriority =
                check == ReplaceableCheck.TotallyReplaced ? 0
                : check == ReplaceableCheck.ReplacedToInventory ? 1
                : check == ReplaceableCheck.None ? 2 : 3;
            var value = checkPriority * 1000000000L + SkillNodeSortValue(node);
            return value;
        }

        /// <summary>
        /// Builds a key from the node's data: type first, then basic id, then id adjusted by
        /// quality, then quality. With type 2, basic 15, id 1503 and quality 1 it gives 20,000,000
        /// + 1,500,000 + 15,020 + 2 = 21,515,022. A higher quality up to 3 lowers the last digit.
        /// </summary>
        private long SkillNodeSortValue(SkillNode node) {
            var csv = node.CsvSkillNode;
            return csv.node_type * 10000000 
                + csv.basic_id * 100000 
                + (csv.id - (int)csv.quality) * 10 
                + (3 - (int)csv.quality);
        }

        /// <summary>
        /// Reorders the player's own inventory list, not just the view, so the new order stays
        /// until the next sort. OrderBy keeps ties in their previous order. The list is then
        /// rebuilt.
        /// </summary>
        private void SortContentByCurrentNode(SkillNode node) {
            Player.GetPlayer().SkillNodeInventory =
                Player.GetPlayer().SkillNodeInventory
                .OrderBy(n => NodeSortValueToTargetNode(n, node)).ToList();
            ShowInventoryNodeList();

            // Component units are ordered by the same four replace priorities, without the data
            // tiebreak. Sibling indices are rewritten so the hierarchy and gamepad navigation
            // follow the new order.
            InventoryComponentUnits = InventoryComponentUnits.SwiftSort(c => {
                var check = SkillNodeEx.SkillNodeCanReplace(c.SkillNode, node);
                return check == ReplaceableCheck.TotallyReplaced ? 0
                : check == ReplaceableCheck.ReplacedToInventory ? 1
                : check == ReplaceableCheck.None ? 2 : 3;
            });
            for(int i = 0; i < InventoryComponentUnits.Count; ++i) {
                InventoryComponentUnits[i].transform.SetSiblingIndex(i);
            }

            ScrollToHead();
        }

        private int NodeComparisonToTargetEmptyNode(SkillNode node1, SkillNode node2, EmptyNode target) {
            long sort1 = NodeSortValueToTargetEmptyNode(node1, target);
            long sort2 = NodeSortValueToTargetEmptyNode(node2, target);
            var result = sort1 - sort2;
            if(result != 0) {
                if(result <= 0) {
                    return -1;
                } else {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Only two priorities here: 0 if the node can connect to the slot, counting
        /// ChildCountLimit as connectable, otherwise 1. The data key breaks ties.
        /// </summary>
        private long NodeSortValueToTargetEmptyNode(SkillNode node, EmptyNode emptyNode) {
            var check = SkillNodeEx.CanConnect(emptyNode.ParentNode, node, emptyNode.ChildIndex, false);
            int checkPriority = check == ConnectCheck.Success
                || check == ConnectCheck.ChildCountLimit
                ? 0 : 1;
            var value = checkPriority * 1000000000L + SkillNodeSortValue(node);
            return value;
        }

        /// <summary>
        /// Same reorder as SortContentByCurrentNode, but keyed on whether each item can connect to
        /// the given empty slot.
        /// </summary>
        private void SortContentByCurrentSlot(EmptyNode emptyNode) {
            var parentNode = emptyNode.ParentNode;
            Player.SkillNodeInventory =
                Player.SkillNodeInventory
                .OrderBy(n => NodeSortValueToTargetEmptyNode(n, emptyNode)).ToList();
            ShowInventoryNodeList();

            InventoryComponentUnits = InventoryComponentUnits.SwiftSort(c => {
                var check = SkillNodeEx.CanConnect(parentNode, c.SkillNode, emptyNode.ChildIndex, false);
                return check == ConnectCheck.Success 
                || check == ConnectCheck.ChildCountLimit ? 0 : 1;
            });
            for(int i = 0; i < InventoryComponentUnits.Count; ++i) {
                InventoryComponentUnits[i].transform.SetSiblingIndex(i);
            }

            ScrollToHead();
        }

        /// <summary>
        /// Puts both inventory contents back at anchored position zero, the start of each list, so
        /// the best-fitting items are visible after a sort.
        /// </summary>
        private void ScrollToHead() {
            IconScroll.content.anchoredPosition = Vector2.zero;
            ComponentScroll.content.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Node icons are marked by the inventory scroll. Component units are marked Full when they
        /// can connect (ChildCountLimit included) and Forbidden otherwise; there is no partial
        /// state for slots.
        /// </summary>
        private void ShowInventorySkillNodeCanConnectToSlot(EmptyNode emptyNode) {
            var parentNode = emptyNode.ParentNode;
            int index = emptyNode.ChildIndex;
            SkillNodeInventoryScroll.ShowInventorySkillNodeCanConnectToSlot(emptyNode);
            foreach(var nodeUnit in InventoryComponentUnits) {
                var nodeChild = nodeUnit.SkillNode;
                var check = SkillNodeEx.CanConnect(parentNode, nodeChild, index, false);
                nodeUnit.SetCompatibleState(
                    check == ConnectCheck.Success
                    || check == ConnectCheck.ChildCountLimit ? CompatibleState.Full : CompatibleState.Forbidden);
            }
        }

        private void ShowSkillNodeIconCompatible(SkillNode node) {
            SkillNodeInventoryScroll.ShowSkillNodeIconCompatible(node);
        }

        /// <summary>
        /// Marks each component unit by whether its node could take the given map node's place,
        /// using the same three-way mapping as the map marking.
        /// </summary>
        private void ShowSkillNodeComponentCompatible(SkillNode node) {
            foreach(var unit in InventoryComponentUnits) {
                var check = SkillNodeEx.SkillNodeCanReplace(unit.SkillNode, node);
                unit.SetCompatibleState(
                    check == ReplaceableCheck.TotallyReplaced ? CompatibleState.Full
                    : check == ReplaceableCheck.ReplacedToInventory ? CompatibleState.Partial
                    : CompatibleState.Forbidden);
            }
        }

        #endregion

        #region skill node icon op

        /// <summary>
        /// Passed to the map drawer, so every map icon it produces gets the drag and click handlers
        /// below.
        /// </summary>
        private void SetSkillNodeUnitEvent(SkillNodeIcon nodeUnit) {
            nodeUnit.Action_OnBeginDrag = OnBeginDragSkillNodeUnit;
            nodeUnit.Action_OnDrag = OnDragSkillNodeUnit;
            nodeUnit.Action_OnEndDrag = OnEndDragSkillNodeUnit;
            nodeUnit.Action_OnClickIconBtn = OnClickSkillNodeUnit;
        }

        /// <summary>
        /// The brain cannot be dragged. If a map component is selected and the dragged node is
        /// related to it as IsParent reports, the whole selected component is dragged. With group
        /// ops on, a node that has children is dragged as a component. Otherwise only the node
        /// moves.
        /// </summary>
        private void OnBeginDragSkillNodeUnit(SkillNodeIcon nodeUnit) {
            if(nodeUnit.SkillNode.SkillBigNodeType == SkillBigNodeType.Brain) {
                return;
            }
            if(CurrentMouseOpState == MouseOpState.SelectNodeComponent
                && SkillNodeEx.IsParent(CurrentSelectMapNodeComponent.SkillNode, nodeUnit.SkillNode, true)) {
                CurrentDragMapSkillNodeComponent = CurrentSelectMapNodeComponent;
                SetMouseOperationState(MouseOpState.DragSkillNodeComponentSet);
            } else if(groupOpEnabled && nodeUnit.SkillNode.CurChildCount > 0) {
                CurrentDragMapSkillNodeComponent = nodeUnit;
                SetMouseOperationState(MouseOpState.DragSkillNodeComponentSet);
            } else {
                CurrentDragMapSkillNode = nodeUnit;
                SetMouseOperationState(MouseOpState.DragSkillNodeUnit);
            }
        }

        /// <summary>
        /// Works from the stored dragged unit rather than the icon reporting the event. Only the
        /// topmost raycast hit is examined on each drag step.
        /// </summary>
        private void OnDragSkillNodeUnit(SkillNodeIcon nodeUnit, PointerEventData pointerEvent) {
            if(CurrentMouseOpState == MouseOpState.DragSkillNodeUnit) {
                nodeUnit = CurrentDragMapSkillNode;
            } else if(CurrentMouseOpState == MouseOpState.DragSkillNodeComponentSet) {
                nodeUnit = CurrentDragMapSkillNodeComponent;
            } else {
                return;
            }

            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEvent, results);
            if(results.Count == 0) {
                return;
            }
            var gObj = results[0].gameObject;
            // Lights the disconnect area under the pointer and turns off the others. When the
            // pointer is over no area, all three go dark.
            var disconnectArea = gObj.GetComponentInParent<DisconnectArea>();
            if(disconnectArea != null) {
                foreach(var area in disconnectAreas) {
                    area.UpdateHighlight(area == disconnectArea);
                }
            } else {
                foreach(var area in disconnectAreas) {
                    area.UpdateHighlight(false);
                }
            } 

            var icon = gObj.GetComponentInParent<SkillNodeIcon>();
            if(icon != null && icon.CurMode == SkillNodeIcon.Mode.Map && icon.SkillNode != nodeUnit.SkillNode) {
                var node = nodeUnit.SkillNode;
                var targetNode = icon.SkillNode;
                ShowMapSkillNodeSelect(
                    n => n.SkillNode == node ? NodeSelState.Selected 
                    : n == icon ? NodeSelState.PositionSelected 
                    : NodeSelState.Default
                );
                // Over another map node, the floating icon shows partial when no replacement is
                // possible, or when the node would go to the inventory while the dragged node is
                // the target's parent. Otherwise it shows total.
                var check = SkillNodeEx.SkillNodeCanReplace(node, targetNode);
                PointerFloating.SetDraggingReplaceState((check == ReplaceableCheck.None 
                    || (check == ReplaceableCheck.ReplacedToInventory 
                    && SkillNodeEx.IsParent(node, targetNode, false)))
                    ? DraggingReplaceState.PartialReplaced : DraggingReplaceState.TotallyReplaced);
            } else {
                var slot = gObj.GetComponentInParent<SkillNodeSlotUnit>();
                if(slot != null) {
                    ShowMapSkillNodeSlotSelect(
                        s => s == slot ? NodeSelState.PositionSelected : NodeSelState.Default
                    );
                    // Over a slot, only a plain Success shows total. ChildCountLimit shows partial
                    // even though the slot is marked Available.
                    var check = SkillNodeEx.CanConnect(slot.EmptyNode.ParentNode, nodeUnit.SkillNode, slot.EmptyNode.ChildIndex, true);
                    PointerFloating.SetDraggingReplaceState(
                        check == ConnectCheck.Success ? DraggingReplaceState.TotallyReplaced : DraggingReplaceState.PartialReplaced);
                } else {
                    PointerFloating.SetDraggingReplaceState(DraggingReplaceState.Default);
                    ShowMapSkillNodeSelect(n => n.SkillNode == nodeUnit.SkillNode ? NodeSelState.Selected : NodeSelState.Default);
                }
            }
        }

        /// <summary>
        /// Walks every raycast hit from the top, and the first hit that matches decides the drop. A
        /// disconnect area wins, then a slot, then a different map node; dropping on itself does
        /// nothing.
        /// </summary>
        private void OnEndDragSkillNodeUnit(SkillNodeIcon nodeUnit, PointerEventData pointerEvent) {
            if(CurrentMouseOpState == MouseOpState.DragSkillNodeUnit) {
                nodeUnit = CurrentDragMapSkillNode;
            } else if(CurrentMouseOpState == MouseOpState.DragSkillNodeComponentSet) {
                nodeUnit = CurrentDragMapSkillNodeComponent;
            } else {
                return;
            }

            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEvent, results);
            for(int i = 0; i < results.Count; i++) {
                var result = results[i];
                var gObj = result.gameObject;

                var disconnectArea = gObj.GetComponentInParent<DisconnectArea>();
                if(disconnectArea != null) {
                    // Only detaches just this node and Component detaches the whole set. An area
                    // of any other type ends the search without an action.
                    if(disconnectArea.Type == DisconnectType.Only) {
                        DisconnectSkillNode(nodeUnit, true);
                    } else if(disconnectArea.Type == DisconnectType.Component) {
                        DisconnectSkillNode(nodeUnit, false);
                    }
                    break;
                }

                var slot = gObj.GetComponentInParent<SkillNodeSlotUnit>();
                if(slot != null) {
                    // ChangeConnectFromMapToSlot reads the drag state to choose single or
                    // component, so it runs before SetMouseOpStateDefault below resets that state.
                    ChangeConnectFromMapToSlot(nodeUnit, slot);
                    break;
                }

                var icon = gObj.GetComponentInParent<SkillNodeIcon>();
                if(icon != null && icon.CurMode == SkillNodeIcon.Mode.Map) {
                    if(icon.SkillNode == nodeUnit.SkillNode) {
                        break;
                    }
                    ReplaceSkillNodeFromMap(nodeUnit, icon);
                    break;
                }
            }

            // Always ends the drag, whether or not a target accepted it.
            SetMouseOpStateDefault();
        }

        private void OnClickSkillNodeUnit(SkillNodeIcon nodeUnit) {
            // With group ops on, a node that has children is selected as a component; otherwise as
            // a single node.
            if(groupOpEnabled && nodeUnit.SkillNode.CurChildCount > 0) {
                CurrentSelectMapNodeComponent = nodeUnit;
                SetMouseOperationState(MouseOpState.SelectNodeComponent);
            } else {
                CurrentSelectMapSkillNode = nodeUnit;
                SetMouseOperationState(MouseOpState.SelectSkillNodeUnit);
            }
        }

        private void OnEnterSkillNodeUnit(SkillNodeIcon nodeUnit) {

        }

        private void SetSkillNodeSlotUnitEvent(SkillNodeSlotUnit slotUnit) {
            slotUnit.Action_OnClickSlotBtn = OnClickSkillNodeSlotUnit;
        }

        private void OnClickSkillNodeSlotUnit(SkillNodeSlotUnit slotUnit) {
            CurrentSelectSkillNodeSlot = slotUnit;
            SetMouseOperationState(MouseOpState.SelectSkillNodeSlotUnit);
        }

        /// <summary>
        /// Given to the inventory scroll, which applies it to each icon it fills, so reused icons
        /// always point at these handlers.
        /// </summary>
        private void SetSkillNodeIconEvent(SkillNodeIcon icon) {
            icon.Action_OnBeginDrag = OnBeginDragSkillNodeIcon;
            icon.Action_OnDrag = OnDragSkillNodeIcon;
            icon.Action_OnEndDrag = OnEndDragSkillNodeIcon;
            icon.Action_OnPointerEnter = OnPointerEnterSkillNodeIcon;
            icon.Action_OnClickIconBtn = OnClickSkillNodeIcon;
        }

        /// <summary>
        /// The drag state case does not set the icon's highlight, so it is applied after the state
        /// switch.
        /// </summary>
        private void OnBeginDragSkillNodeIcon(SkillNodeIcon icon) {
            CurrentDragInventorySkillNode = icon;
            SetMouseOperationState(MouseOpState.DragInventorySkillNodeIcon);
            ShowInventoryIconSelect(CurrentDragInventorySkillNode, NodeSelState.Selected);
        }

        /// <summary>
        /// Accepts both inventory drag states. Only the topmost hit is checked, and only map-mode
        /// icons count as replace targets.
        /// </summary>
        private void OnDragSkillNodeIcon(SkillNodeIcon nodeUnit, PointerEventData pointerEvent) {
            if(CurrentMouseOpState != MouseOpState.DragInventorySkillNodeIcon 
                && CurrentMouseOpState != MouseOpState.DragInventoryComponentSetUnit) {
                return;
            }

            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEvent, results);
            if(results.Count == 0) {
                return;
            }
            var gObj = results[0].gameObject;
            var icon = gObj.GetComponentInParent<SkillNodeIcon>();
            if(icon != null && icon.CurMode == SkillNodeIcon.Mode.Map && icon.SkillNode != nodeUnit.SkillNode) {
                ShowMapSkillNodeSelect(n => n.SkillNode == nodeUnit.SkillNode ? NodeSelState.Selected
                    : n == icon ? NodeSelState.PositionSelected
                    : NodeSelState.Default
                );
                // From the inventory, any replacement other than None shows total. There is no
                // parent check here, unlike a drag that starts on the map.
                var check = SkillNodeEx.SkillNodeCanReplace(nodeUnit.SkillNode, icon.SkillNode);
                PointerFloating.SetDraggingReplaceState(check == ReplaceableCheck.None 
                    ? DraggingReplaceState.PartialReplaced : DraggingReplaceState.TotallyReplaced);
            } else {
                var slot = gObj.GetComponentInParent<SkillNodeSlotUnit>();
                if(slot != null) {
                    ShowMapSkillNodeSlotSelect(s => s == slot ? NodeSelState.PositionSelected : NodeSelState.Default);
                    var check = SkillNodeEx.CanConnect(slot.EmptyNode.ParentNode, nodeUnit.SkillNode, slot.EmptyNode.ChildIndex, false);
                    PointerFloating.SetDraggingReplaceState(
                        check == ConnectCheck.Success ? DraggingReplaceState.TotallyReplaced : DraggingReplaceState.PartialReplaced);
                } else {
                    PointerFloating.SetDraggingReplaceState(DraggingReplaceState.Default);
                    ShowMapSkillNodeSelect(n => n.SkillNode == nodeUnit.SkillNode ? NodeSelState.Selected : NodeSelState.Default);
                    ShowMapSkillNodeSlotSelect(s => NodeSelState.Default);
                }
            }
        }

        /// <summary>
        /// Only a node-icon drag lands here. A slot under the pointer is preferred over a map node,
        /// and inventory icons under the pointer are ignored.
        /// </summary>
        private void OnEndDragSkillNodeIcon(SkillNodeIcon icon, PointerEventData pointerEvent) {
            if(CurrentMouseOpState != MouseOpState.DragInventorySkillNodeIcon) {
                return;
            }

            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEvent, results);
            for(int i = 0; i < results.Count; i++) {
                var result = results[i];
                var gObj = result.gameObject;

                var slot = gObj.GetComponentInParent<SkillNodeSlotUnit>();
                if(slot != null) {
                    ConnectFromInventory(icon, slot);
                    break;
                }

                var nodeIcon = gObj.GetComponentInParent<SkillNodeIcon>();
                if(nodeIcon != null && nodeIcon.CurMode == SkillNodeIcon.Mode.Map) {
                    ReplaceSkillNodeFromInventoryNodeUnit(icon, nodeIcon);
                    break;
                }
            }

            SetMouseOpStateDefault();
        }

        private void OnPointerEnterSkillNodeIcon(SkillNodeIcon icon) {

        }

        private void OnClickSkillNodeIcon(SkillNodeIcon icon) {
            CurrentSelectInventorySkillNode = icon;
            SetMouseOperationState(MouseOpState.SelectInventorySkillNodeIcon);
        }
        #endregion

        #region node compoment op

        /// <summary>
        /// Applied to every component unit built by ShowInventoryComponentList, including the split
        /// button.
        /// </summary>
        private void SetNodeComponentUnitEvent(NodeComponentUnit unit) {
            unit.Action_OnBeginDrag = OnBeginDragNodeComponentUnit;
            unit.Action_OnDrag = OnDragNodeComponentUnit;
            unit.Action_OnEndDrag = OnEndDragNodeComponentUnit;
            unit.Action_OnPointerEnter = OnPointerEnterNodeComponentUnit;
            unit.Action_OnClickUnitBtn = OnClickNodeComponentUnit;
            unit.Action_OnClickSplitBtn = OnClickNodeComponentUnitSplit;
        }

        private void OnBeginDragNodeComponentUnit(NodeComponentUnit unit) {
            CurrentDragInventoryComponentSet = unit;
            SetMouseOperationState(MouseOpState.DragInventoryComponentSetUnit);
        }

        private void OnDragNodeComponentUnit(NodeComponentUnit unit, PointerEventData pointerEvent) {
            if(CurrentMouseOpState != MouseOpState.DragInventorySkillNodeIcon
                && CurrentMouseOpState != MouseOpState.DragInventoryComponentSetUnit) {
                return;
            }

            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEvent, results);
            if(results.Count == 0) {
                return;
            }
            var gObj = results[0].gameObject;
            var icon = gObj.GetComponentInParent<SkillNodeIcon>();
            if(icon != null && icon.CurMode == SkillNodeIcon.Mode.Map && icon.SkillNode != unit.SkillNode) {
                ShowMapSkillNodeSelect(n => n.SkillNode == unit.SkillNode ? NodeSelState.Selected
                    : n == icon ? NodeSelState.PositionSelected
                    : NodeSelState.Default
                );
                var check = SkillNodeEx.SkillNodeCanReplace(unit.SkillNode, icon.SkillNode);
                PointerFloating.SetDraggingReplaceState(check == ReplaceableCheck.None 
                    ? DraggingReplaceState.PartialReplaced : DraggingReplaceState.TotallyReplaced);
            } else {
                var slot = gObj.GetComponentInParent<SkillNodeSlotUnit>();
                if(slot != null) {
                    ShowMapSkillNodeSlotSelect(s => s == slot ? NodeSelState.PositionSelected : NodeSelState.Default);
                    var check = SkillNodeEx.CanConnect(slot.EmptyNode.ParentNode, unit.SkillNode, slot.EmptyNode.ChildIndex, false);
                    PointerFloating.SetDraggingReplaceState(
                        check == ConnectCheck.Success ? DraggingReplaceState.TotallyReplaced : DraggingReplaceState.PartialReplaced);
                } else {
                    PointerFloating.SetDraggingReplaceState(DraggingReplaceState.Default);
                    ShowMapSkillNodeSelect(n => n.SkillNode == unit.SkillNode ? NodeSelState.Selected : NodeSelState.Default);
                    ShowMapSkillNodeSlotSelect(s => NodeSelState.Default);
                }
            }
        }

        /// <summary>
        /// A component drop connects to a slot or replaces a map node, whichever the first matching
        /// hit is, then resets the mouse state.
        /// </summary>
        private void OnEndDragNodeComponentUnit(NodeComponentUnit unit, PointerEventData pointerEvent) {
            if(CurrentMouseOpState != MouseOpState.DragInventoryComponentSetUnit) {
                return;
            }

            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEvent, results);
            for(int i = 0; i < results.Count; i++) {
                var result = results[i];
                var gObj = result.gameObject;

                var slot = gObj.GetComponentInParent<SkillNodeSlotUnit>();
                if(slot != null) {
                    ConnectFromComponentInventory(unit, slot);
                    break;
                }

                var icon = gObj.GetComponentInParent<SkillNodeIcon>();
                if(icon != null && icon.CurMode == SkillNodeIcon.Mode.Map) {
                    ReplaceSkillNodeFromInventoryComponentSet(unit, icon);
                    break;
                }
            }

            SetMouseOpStateDefault();
        }

        private void OnPointerEnterNodeComponentUnit(NodeComponentUnit unit) {

        }

        private void OnClickNodeComponentUnit(NodeComponentUnit unit) {
            CurrentSelectComponentSet = unit;
            SetMouseOperationState(MouseOpState.SelectInventoryComponentSetUnit);
            
        }

        /// <summary>
        /// Splitting goes straight to the manager without changing the selection;
        /// SplitNodeComponent refreshes the inventories.
        /// </summary>
        private void OnClickNodeComponentUnitSplit(NodeComponentUnit unit) {
            SplitNodeComponent(unit);
        }

        #endregion

        #region shortcut

        private void OnSetSkillNodeComponentOpState(bool b) {
            groupOpEnabled = b;
        }
        #endregion

        #region map drag
        private void OnBeginDragMapDragLayer(Vector2 v2) {
            startDragMapPos = v2;
            startMapPosition = WorkshopAreaTrans.anchoredPosition;
        }

        /// <summary>
        /// Converts the pixel delta into a 960x540 reference space. On a 1920-wide screen, a
        /// 100-pixel drag moves the map 50 units. Re-basing on the clamped position means dragging
        /// back after hitting a limit responds at once.
        /// </summary>
        private void OnDraggingMapDragLayer(Vector2 v2) {
            var offset = v2 - startDragMapPos;
            offset = new Vector2(offset.x / Screen.width * 960, offset.y / Screen.height * 540);
            SetMapAnchoredPosition(startMapPosition + offset);
            startDragMapPos = v2;
            startMapPosition = WorkshopAreaTrans.anchoredPosition;
        }

        /// <summary>
        /// Used after edits with offset = old item position - new item position, so the changed
        /// item appears where the player was looking.
        /// </summary>
        private void MoveMapAnchoredPosition(Vector2 offset) {
            var position = WorkshopAreaTrans.anchoredPosition + offset;
            SetMapAnchoredPosition(position);
        }

        /// <summary>
        /// Clamps each axis to RectLimit. Item3 is the upper bound and Item4 the lower bound for y.
        /// </summary>
        private void SetMapAnchoredPosition(Vector2 position) {
            if(position.x < RectLimit.Item1) {
                position.x = RectLimit.Item1;
            }
            if(position.x > RectLimit.Item2) {
                position.x = RectLimit.Item2;
            }
            if(position.y > RectLimit.Item3) {
                position.y = RectLimit.Item3;
            }
            if(position.y < RectLimit.Item4) {
                position.y = RectLimit.Item4;
            }

            WorkshopAreaTrans.anchoredPosition = position;
            // Lines are redrawn after each move, then the background and frames are re-aligned to
            // the new offset.
            foreach(var unit in SkillNodeLineUnits) {
                unit.UpdateOnUI();
            }
            UpdateBgAndFrameUVAccordingToMap();
        }

        /// <summary>
        /// The background UV offset is minus the map position over the texture size. A map x of
        /// -512 with a 1024-wide texture gives a UV x of 0.5. The top and bottom frames only scroll
        /// horizontally in UV; their y follows the map through their anchored position plus the
        /// frame offsets.
        /// </summary>
        private void UpdateBgAndFrameUVAccordingToMap() {
            Vector2 mapPos = WorkshopAreaTrans.anchoredPosition;
            AreaBgImg.uvRect = new Rect(-mapPos.x / areaBgSize.x, -mapPos.y / areaBgSize.y, 2, 2);
            AreaTopImg.uvRect = new Rect(-mapPos.x / areaBgSize.x, 0, 2, 1);
            AreaBotImg.uvRect = new Rect(-mapPos.x / areaBgSize.x, 0, 2, 1);
            AreaTopImg.rectTransform.anchoredPosition = new Vector2(0, mapPos.y + TopFrameOffset);
            AreaBotImg.rectTransform.anchoredPosition = new Vector2(0, mapPos.y + BottomFrameOffset);
        }


        #endregion

        #region gamepad

        /// <summary>
        /// The setter ignores assigning the same state, so refresh calls such as
        /// SetGamepadOpState(CurrentGamepadOpState) keep the earlier last state that confirm and
        /// cancel return to.
        /// </summary>
        private GamepadOpState CurrentGamepadOpState {
            get {
                return currentGamepadOpState;
            }
            set {
                // 相同无变更
                if(currentGamepadOpState == value) {
                    return;
                }
                lastGamepadOpState = currentGamepadOpState;
                currentGamepadOpState = value;
            }
        }

        private GamepadOpState LastGamepadOpState => lastGamepadOpState;

        private GamepadOpTarget CurrentGamepadOpTarget {
            get {
                return currentGamepadOpTarget;
            }
            set {
                if(currentGamepadOpTarget == value) {
                    return;
                }
                currentGamepadOpTarget = value;
            }
        }

        /// <summary>
        /// Stores the target, then rebuilds everything the target implies: highlights, inventory
        /// order, compatibility, info panel, brain-switch hints and op tip. Many handlers call it
        /// again with the same target just to refresh those visuals.
        /// </summary>
        private void SetCurrentGamepadOpTarget(GamepadOpTarget target) {
            CurrentGamepadOpTarget = target;
            switch(target) {
            case GamepadOpTarget.None:
                // With nothing selected, the tip depends on the state. In SelectBasedOnSkillNode
                // the tip is left as it was.
                switch(CurrentGamepadOpState) {
                case GamepadOpState.SelectBasedOnSkillNode:
                    break;
                case GamepadOpState.Default: {
                        var ops = WorkshopOpTip.OpDefine.GP_Return;
                        if(SkillNodeInfoUnit.gameObject.activeSelf) {
                            ops |= WorkshopOpTip.OpDefine.GP_HideDetail;
                        }
                        WorkshopOpTipPanel.Show(ops);
                    }
                    break;
                case GamepadOpState.SelectOnMap: {
                        var ops = WorkshopOpTip.OpDefine.GP_Return
                        | WorkshopOpTip.OpDefine.GP_AreaSwitch
                        | WorkshopOpTip.OpDefine.GP_SwitchBrain;
                        if(SkillNodeInfoUnit.gameObject.activeSelf) {
                            ops |= WorkshopOpTip.OpDefine.GP_HideDetail;
                        }
                        WorkshopOpTipPanel.Show(ops);
                    }
                    break;
                case GamepadOpState.SelectReplaceOrConnectOnMap: {
                        var ops = WorkshopOpTip.OpDefine.GP_Return
                        | (SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : 0)
                        | WorkshopOpTip.OpDefine.GP_ReplaceTip;
                        WorkshopOpTipPanel.Show(ops);
                    }
                    break;
                case GamepadOpState.SelectOnInventory: {
                        var ops = WorkshopOpTip.OpDefine.GP_Return
                        | WorkshopOpTip.OpDefine.GP_AreaSwitch
                        | WorkshopOpTip.OpDefine.GP_SwitchBrain;
                        if(SkillNodeInfoUnit.gameObject.activeSelf) {
                            ops |= WorkshopOpTip.OpDefine.GP_HideDetail;
                        }
                        WorkshopOpTipPanel.Show(ops);
                    }
                    break;
                case GamepadOpState.SelectReplaceOrConnectOnInventory: {
                        var ops = WorkshopOpTip.OpDefine.GP_Return
                        | (SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : 0)
                        | WorkshopOpTip.OpDefine.GP_ReplaceTip;
                        WorkshopOpTipPanel.Show(ops);
                    }
                    break;
                }
                break;
            // A map node selected as a source sorts both inventories for it and marks their fit.
            // Its tip offers the moves available from it, with the single-node recycle value.
            case GamepadOpTarget.SkillNode: {
                    SortContentByCurrentNode(CurrentSelectNodeOnMap_Gamepad.SkillNode);
                    ShowSkillNodeIconCompatible(CurrentSelectNodeOnMap_Gamepad.SkillNode);
                    ShowSkillNodeComponentCompatible(CurrentSelectNodeOnMap_Gamepad.SkillNode);
                    ShowMapSkillNodeSelect(CurrentSelectNodeOnMap_Gamepad, NodeSelState.Selected);
                    ShowMapSkillNodeSlotSelect(s => NodeSelState.Default);
                    ShowNodeInfoIfActive(CurrentSelectNodeOnMap_Gamepad.SkillNode);
                    SetSwitchBrainHotkeyObjs(true);

                    var ops = WorkshopOpTip.OpDefine.GP_Return
                        | WorkshopOpTip.OpDefine.GP_IntoInventory
                        | WorkshopOpTip.OpDefine.GP_Replace
                        | WorkshopOpTip.OpDefine.GP_Recycle
                        | WorkshopOpTip.OpDefine.GP_LongpressTip
                        | WorkshopOpTip.OpDefine.GP_AreaSwitch
                        | (SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail);
                    WorkshopOpTipPanel.Show(ops);
                    var recycleNum = SkillNodeEx.RecycleCellNum(CurrentSelectNodeOnMap_Gamepad.SkillNode, Player, false);
                    WorkshopOpTipPanel.SetRecycleNum(recycleNum);
                }
                break;
            // For a slot, the info panel shows the slot's parent node, since an empty slot has no
            // node of its own.
            case GamepadOpTarget.SkillNodeSlot:
                ShowMapSkillNodeSlotSelect(CurrentSelectSlotOnMap_Gamepad, NodeSelState.Selected);
                ShowMapSkillNodeSelect(n => NodeSelState.Default);
                ShowNodeInfoIfActive(CurrentSelectSlotOnMap_Gamepad.EmptyNode.ParentNode);
                SortContentByCurrentSlot(CurrentSelectSlotOnMap_Gamepad.EmptyNode);
                ShowInventorySkillNodeCanConnectToSlot(CurrentSelectSlotOnMap_Gamepad.EmptyNode);
                SetSwitchBrainHotkeyObjs(true);
                {
                    var ops = WorkshopOpTip.OpDefine.GP_Return
                        | WorkshopOpTip.OpDefine.GP_Connect
                        | WorkshopOpTip.OpDefine.GP_AreaSwitch
                        | (SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail);
                    WorkshopOpTipPanel.Show(ops);
                }
                break;
            // A map node selected as a replace target uses the ReplaceSelected look. The
            // brain-switch hints are hidden, because LT and RT do nothing in replace states.
            case GamepadOpTarget.SkillNodeReplace:
                ShowMapSkillNodeSelect(CurrentSelectNodeReplaceOnMap_Gamepad, NodeSelState.ReplaceSelected);
                ShowNodeInfoIfActive(CurrentSelectNodeReplaceOnMap_Gamepad.SkillNode);
                ShowMapSkillNodeSlotSelect(s => NodeSelState.Default);
                SetSwitchBrainHotkeyObjs(false);
                {
                    var ops = WorkshopOpTip.OpDefine.GP_Replace
                        | WorkshopOpTip.OpDefine.GP_Return
                        | (SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail)
                        | WorkshopOpTip.OpDefine.GP_ReplaceTip;
                    WorkshopOpTipPanel.Show(ops);
                }
                break;
            case GamepadOpTarget.SkillNodeSlotConnect:
                ShowMapSkillNodeSlotSelect(CurrentSelectSlotConnectOnMap_Gamepad, NodeSelState.ReplaceSelected);
                ShowNodeInfoIfActive(CurrentSelectSlotConnectOnMap_Gamepad.EmptyNode.ParentNode);
                ShowMapSkillNodeSelect(n => NodeSelState.Default);
                SetSwitchBrainHotkeyObjs(false);
                {
                    var ops = WorkshopOpTip.OpDefine.GP_Connect
                        | WorkshopOpTip.OpDefine.GP_Return
                        | (SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail)
                        | WorkshopOpTip.OpDefine.GP_ReplaceTip;
                    WorkshopOpTipPanel.Show(ops);
                }
                break;
            // Selecting in the inventory stops any stick panning still running, so the map does
            // not keep moving while the player works in the inventory.
            case GamepadOpTarget.InventoryNode:
                ShowInventoryIconSelect(CurrentSelectNodeOnInventory_Gamepad, NodeSelState.Selected);
                ShowNodeInfoIfActive(CurrentSelectNodeOnInventory_Gamepad.SkillNode);
                ShowMapSkillNodeReplaceableByNode(CurrentSelectNodeOnInventory_Gamepad.SkillNode);
                ShowAvailableSlotToInventory(CurrentSelectNodeOnInventory_Gamepad.SkillNode);
                StopGamepadMoveMap();
                SetSwitchBrainHotkeyObjs(true);
                {
                    var ops = WorkshopOpTip.OpDefine.GP_Return
                        | WorkshopOpTip.OpDefine.GP_AreaSwitch
                        | WorkshopOpTip.OpDefine.GP_Connect
                        | WorkshopOpTip.OpDefine.GP_Recycle
                        | (SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail);
                    WorkshopOpTipPanel.Show(ops);
                    var recycleNum = SkillNodeEx.RecycleCellNum(CurrentSelectNodeOnInventory_Gamepad.SkillNode, Player, false);
                    WorkshopOpTipPanel.SetRecycleNum(recycleNum);
                }
                break;
            case GamepadOpTarget.InventoryComponent:
                ShowInventoryComponentSelect(CurrentSelectComponentOnInventory_Gamepad, NodeSelState.Selected);
                ShowNodeInfoIfActive(CurrentSelectComponentOnInventory_Gamepad.SkillNode);
                ShowMapSkillNodeReplaceableByComponent(CurrentSelectComponentOnInventory_Gamepad.SkillNode);
                ShowAvailableSlotToInventory(CurrentSelectComponentOnInventory_Gamepad.SkillNode);
                StopGamepadMoveMap();
                SetSwitchBrainHotkeyObjs(true);
                {
                    var ops = WorkshopOpTip.OpDefine.GP_Return
                        | WorkshopOpTip.OpDefine.GP_AreaSwitch
                        | WorkshopOpTip.OpDefine.GP_Connect
                        | WorkshopOpTip.OpDefine.GP_Splite
                        | WorkshopOpTip.OpDefine.GP_Recycle
                        | WorkshopOpTip.OpDefine.GP_ShowComponentDetail;
                    WorkshopOpTipPanel.Show(ops);
                    var recycleNum = SkillNodeEx.RecycleCellNum(CurrentSelectComponentOnInventory_Gamepad.SkillNode, Player, true);
                    WorkshopOpTipPanel.SetRecycleNum(recycleNum);
                }
                break;
            // The confirm entry depends on the source: a map node source offers replace, and a
            // slot source offers connect.
            case GamepadOpTarget.InventoryNodeReplace:
                ShowInventoryIconSelect(CurrentSelectNodeReplaceOnInventory_Gamepad, NodeSelState.ReplaceSelected);
                StopGamepadMoveMap();
                SetSwitchBrainHotkeyObjs(false);
                {
                    var ops = WorkshopOpTip.OpDefine.GP_AreaSwitch
                        | WorkshopOpTip.OpDefine.GP_Return
                        | WorkshopOpTip.OpDefine.GP_ReplaceTip
                        | (SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail);
                    if(LastGamepadOpTarget == Dradavio.UISkillWorkshop.GamepadOpTarget.SkillNode) {
                        ops |= WorkshopOpTip.OpDefine.GP_Replace;
                    } else if(LastGamepadOpTarget == Dradavio.UISkillWorkshop.GamepadOpTarget.SkillNodeSlot) {
                        ops |= WorkshopOpTip.OpDefine.GP_Connect;
                    }
                    WorkshopOpTipPanel.Show(ops);
                }
                break;
            case GamepadOpTarget.InventoryComponentReplace:
                ShowInventoryComponentSelect(CurrentSelectComponentReplaceOnInventory_Gamepad, NodeSelState.ReplaceSelected);
                StopGamepadMoveMap();
                SetSwitchBrainHotkeyObjs(false);
                {
                    var ops = WorkshopOpTip.OpDefine.GP_AreaSwitch
                    | WorkshopOpTip.OpDefine.GP_Return
                    | WorkshopOpTip.OpDefine.GP_ShowComponentDetail
                    | WorkshopOpTip.OpDefine.GP_ReplaceTip;
                    if(LastGamepadOpTarget == Dradavio.UISkillWorkshop.GamepadOpTarget.SkillNode) {
                        ops |= WorkshopOpTip.OpDefine.GP_Replace;
                    } else if(LastGamepadOpTarget == Dradavio.UISkillWorkshop.GamepadOpTarget.SkillNodeSlot) {
                        ops |= WorkshopOpTip.OpDefine.GP_Connect;
                    }
                    WorkshopOpTipPanel.Show(ops);
                }
                break;
            case GamepadOpTarget.BasedOnSkillNode:
                ShowMapSkillNodeReplaceableByNode(BasedOnSkillNode.SkillNode);
                ShowAvailableSlotToInventory(BasedOnSkillNode.SkillNode);
                ShowNodeInfoIfActive(BasedOnSkillNode.SkillNode);
                SetSwitchBrainHotkeyObjs(true);
                {
                    var ops = WorkshopOpTip.OpDefine.GP_Return
                    | WorkshopOpTip.OpDefine.GP_AreaSwitch
                    | (SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail);
                    WorkshopOpTipPanel.Show(ops);
                }
                break;
            }
        }

        /// <summary>
        /// Setting a non-null icon scrolls it into view with a 10-unit margin and updates the info
        /// panel if it is open. The component setters below do the same with ComponentScroll.
        /// </summary>
        private SkillNodeIcon CurrentSelectNodeOnInventory_Gamepad {
            get {
                return currentSelectNodeOnInventory_Gamepad;
            }
            set {
                currentSelectNodeOnInventory_Gamepad = value;
                if(value != null) {
                    IconScroll.MakeSureScrollShowContentVertical2(value.transform, 10);
                    ShowNodeInfoIfActive(value.SkillNode);
                }
            }
        }

        private SkillNodeIcon CurrentSelectNodeReplaceOnInventory_Gamepad {
            get {
                return currentSelectNodeReplaceOnInventory_Gamepad;
            }
            set {
                currentSelectNodeReplaceOnInventory_Gamepad = value;
                if(value != null) {
                    IconScroll.MakeSureScrollShowContentVertical2(value.transform, 10);
                    ShowNodeInfoIfActive(value.SkillNode);
                }
            }
        }

        private NodeComponentUnit CurrentSelectComponentOnInventory_Gamepad {
            get {
                return currentSelectComponentOnInventory_Gamepad;
            }
            set {
                currentSelectComponentOnInventory_Gamepad = value;
                if(value != null) {
                    ComponentScroll.MakeSureScrollShowContentVertical(value.transform, 10);
                    ShowNodeInfoIfActive(value.SkillNode);
                }
            }
        }

        private NodeComponentUnit CurrentSelectComponentReplaceOnInventory_Gamepad {
            get {
                return currentSelectComponentReplaceOnInventory_Gamepad;
            }
            set {
                currentSelectComponentReplaceOnInventory_Gamepad = value;
                if(value != null) {
                    ComponentScroll.MakeSureScrollShowContentVertical(value.transform, 10);
                    ShowNodeInfoIfActive(value.SkillNode);
                }
            }
        }

        /// <summary>
        /// Moves the gamepad to a state and picks its starting target. It clears
        /// continueInSelecting so the cursor can pick an item again. It returns true in every case.
        /// </summary>
        private bool SetGamepadOpState(GamepadOpState state) {
            CurrentGamepadOpState = state;
            continueInSelecting = false;
            switch(state) {
            case GamepadOpState.Default:
                SetGamepadOpStateDefault();
                break;

            // Clears all highlights, then starts on whichever map node or slot lies nearest the
            // view center.
            case GamepadOpState.SelectOnMap:
                SetMapSkillNodeDefault();
                SetSkillNodeSlotDefault();
                SetInventorySkillNodeIconDefault();
                SetNodeComponentUnitDefault();
                SetBasedOnSkillNodeDefault();
                SetInventoryAreaSelected(false);

                FindCenterNodeOrSlot(out var centerSkillNode, out var centerSlot);
                if(centerSkillNode != null) {
                    CurrentSelectNodeOnMap_Gamepad = centerSkillNode;
                    SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNode);
                } else if(centerSlot != null) {
                    CurrentSelectSlotOnMap_Gamepad = centerSlot;
                    SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeSlot);
                } else {
                    SetCurrentGamepadOpTarget(GamepadOpTarget.None);
                }
                break;

            // Leaves the existing highlights alone, so the inventory source stays marked while a
            // map target is chosen.
            case GamepadOpState.SelectReplaceOrConnectOnMap:
                SetInventoryAreaSelected(false);

                FindCenterNodeOrSlot(out var centerSkillNode2, out var centerSlot2);
                if(centerSkillNode2 != null) {
                    CurrentSelectNodeReplaceOnMap_Gamepad = centerSkillNode2;
                    SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeReplace);
                } else if(centerSlot2 != null) {
                    CurrentSelectSlotConnectOnMap_Gamepad = centerSlot2;
                    SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeSlotConnect);
                } else {
                    SetCurrentGamepadOpTarget(GamepadOpTarget.None);
                }
                break;

            case GamepadOpState.SelectOnInventory:
                SetMapSkillNodeDefault();
                SetSkillNodeSlotDefault();
                SetInventorySkillNodeIconDefault();
                SetNodeComponentUnitDefault();
                SetBasedOnSkillNodeDefault();
                SetInventoryAreaSelected(true);

                // Starts at the first child of the active inventory container, which after sorting
                // is the item that fits best.
                switch(CurInventoryType) {
                case InventoryType.Single:
                    if(Player.SkillNodeInventory.Count > 0) {
                        CurrentSelectNodeOnInventory_Gamepad = IconInventoryTrans.GetChild(0).GetComponent<SkillNodeIcon>();
                        SetCurrentGamepadOpTarget(GamepadOpTarget.InventoryNode);
                    } else {
                        CurrentSelectNodeOnInventory_Gamepad = null;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.None);
                    }
                    break;
                case InventoryType.Component:
                    if(Player.SkillNodeComponentInventory.Count > 0) {
                        CurrentSelectComponentOnInventory_Gamepad = ComponentInventoryTrans.GetChild(0).GetComponent<NodeComponentUnit>();
                        SetCurrentGamepadOpTarget(GamepadOpTarget.InventoryComponent);
                    } else {
                        CurrentSelectComponentOnInventory_Gamepad = null;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.None);
                    }
                    break;
                }

                break;

            // The replace step also starts at the first child of the active container, but decides
            // by the container's child count.
            case GamepadOpState.SelectReplaceOrConnectOnInventory:
                SetInventoryAreaSelected(true);

                switch(CurInventoryType) {
                case InventoryType.Single:
                    if(IconInventoryTrans.childCount > 0) {
                        CurrentSelectNodeReplaceOnInventory_Gamepad = IconInventoryTrans.GetChild(0).GetComponent<SkillNodeIcon>();
                        SetCurrentGamepadOpTarget(GamepadOpTarget.InventoryNodeReplace);

                    } else {
                        CurrentSelectNodeReplaceOnInventory_Gamepad = null;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.None);
                    }
                    break;
                case InventoryType.Component:
                    if(ComponentInventoryTrans.childCount > 0) {
                        CurrentSelectComponentReplaceOnInventory_Gamepad = ComponentInventoryTrans.GetChild(0).GetComponent<NodeComponentUnit>();
                        SetCurrentGamepadOpTarget(GamepadOpTarget.InventoryComponentReplace);
                    } else {
                        CurrentSelectComponentReplaceOnInventory_Gamepad = null;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.None);
                    }
                    break;
                }

                break;
            // The based-on node becomes the target. No other item stays highlighted.
            case GamepadOpState.SelectBasedOnSkillNode:
                SetMapSkillNodeDefault();
                SetSkillNodeSlotDefault();
                SetInventorySkillNodeIconDefault();
                SetNodeComponentUnitDefault();
                BasedOnSkillNode.SetSelState(NodeSelState.Selected);
                SetInventoryAreaSelected(false);
                SetCurrentGamepadOpTarget(GamepadOpTarget.BasedOnSkillNode);
                break;
            }
            return true;
        }

        private void SetGamepadOpStateDefault() {
            WorkshopOpTipPanel.Show(WorkshopOpTip.OpDefine.GP_Return);
            SetNodeMapAndInventoryIconDefault();
            SetInventoryAreaSelected(false);
            SetSwitchBrainHotkeyObjs(false);
        }

        private void SetInventoryAreaSelected(bool show) {
            InventoryAreaSelObj.SetActive(show);
        }

        /// <summary>
        /// The brain's distance is MaxValue, so it is never chosen. A slot wins ties and any case
        /// where it is at least as close: slot 400 and node 900 gives the slot. If either list is
        /// empty, the other's nearest item is returned.
        /// </summary>
        private void FindCenterNodeOrSlot(out SkillNodeIcon nodeUnit, out SkillNodeSlotUnit slotUnit) {
            nodeUnit = null;
            slotUnit = null;
            var nodeItem = SkillNodeIcons.OrderBy(
                nu => (nu.SkillNode is BrainNode) ? double.MaxValue : DistanceFromViewCenter(nu.transform)
            ).FirstOrDefault();
            var slotItem = SkillNodeSlotUnits.OrderBy(
                su => DistanceFromViewCenter(su.transform)
            ).FirstOrDefault();
            if(nodeItem == null) {
                slotUnit = slotItem;
                return;
            }
            if(slotItem == null) {
                nodeUnit = nodeItem;
                return;
            }
            if(DistanceFromViewCenter(slotItem.transform) > DistanceFromViewCenter(nodeItem.transform)) {
                nodeUnit = nodeItem;
            } else {
                slotUnit = slotItem;
            }
        }

        /// <summary>
        /// Returns the map icon nearest the view center, or null when the map has none.
        /// </summary>
        private SkillNodeIcon FindCenterNode() {
            var items = SkillNodeIcons.OrderBy(
                nu => DistanceFromViewCenter(nu.transform)
            );
            if(items.Count() == 0) {
                return null;
            }
            return items.FirstOrDefault();
        }

        /// <summary>
        /// Measures from the view's horizontal center and the map's y zero, and returns the squared
        /// distance, which is enough for ordering. Local (300,50) on a map at (-100,0) in an
        /// 800-wide view gives x = -200, so 40000 + 2500 = 42500.
        /// </summary>
        private double DistanceFromViewCenter(Transform transform) {
            Vector2 pos = (Vector2)transform.localPosition + WorkshopAreaTrans.anchoredPosition;
            float x = pos.x - WorkshopAreaViewTrans.rect.width / 2;
            float y = pos.y;
            return x * x + y * y;//不用开方
        }

        private void ShowBrainSelect() {
            BrainNodeUnit.SetSelState(NodeSelState.Selected);
        }

        private void SetBrainDefault() {
            BrainNodeUnit.SetSelState(NodeSelState.Default);
        }

        /// <summary>
        /// Sets the given icon to the state and every other icon to Default. A Selected state also
        /// clears the brain's selection.
        /// </summary>
        private void ShowMapSkillNodeSelect(SkillNodeIcon nodeUnit, NodeSelState state) {
            foreach(var iter in SkillNodeIcons) {
                iter.SetSelState(iter == nodeUnit ? state : NodeSelState.Default);
            }
            if(state == NodeSelState.Selected) {
                SetBrainDefault();
            }
        }

        /// <summary>
        /// Same, with a per-icon state function. This lets a drag mark the dragged node Selected
        /// and the hovered node PositionSelected in one pass.
        /// </summary>
        private void ShowMapSkillNodeSelect(Func<SkillNodeIcon, NodeSelState> getState) {
            foreach(var iter in SkillNodeIcons) {
                var state = getState(iter);
                iter.SetSelState(state);
                if(state == NodeSelState.Selected) {
                    SetBrainDefault();
                }
            }
        }

        private void ShowMapSkillNodeSlotSelect(SkillNodeSlotUnit slotUnit, NodeSelState state) {
            foreach(var iter in SkillNodeSlotUnits) {
                iter.SetSelState(iter == slotUnit ? state : NodeSelState.Default);
            }
            if(state == NodeSelState.Selected) {
                SetBrainDefault();
            }
        }

        private void ShowMapSkillNodeSlotSelect(Func<SkillNodeSlotUnit, NodeSelState> getState) {
            foreach(var iter in SkillNodeSlotUnits) {
                var state = getState(iter);
                iter.SetSelState(state);
                if(state == NodeSelState.Selected) {
                    SetBrainDefault();
                }
            }
        }

        private void ShowMapNodeComponentSelect(SkillNodeIcon icon) {
            MapComponentSelectFrame.ShowData(icon);
        }

        /// <summary>
        /// Selecting an inventory node clears every component unit's selection, so at most one
        /// inventory item looks selected.
        /// </summary>
        private void ShowInventoryIconSelect(SkillNodeIcon nodeIcon, NodeSelState state) {
            SkillNodeInventoryScroll.ShowInventoryIconSelect(nodeIcon, state);
            foreach(var unit in InventoryComponentUnits) {
                unit.SetSelState(NodeSelState.Default);
            }
            if(state == NodeSelState.Selected) {
                SetBrainDefault();
            }
        }

        /// <summary>
        /// Selecting a component clears every node icon's selection and always clears the brain's
        /// selection.
        /// </summary>
        private void ShowInventoryComponentSelect(NodeComponentUnit componentUnit, NodeSelState state) {
            SkillNodeInventoryScroll.SetSkillNodeIconDefault();
            foreach(var unit in InventoryComponentUnits) {
                unit.SetSelState(unit == componentUnit ? state : NodeSelState.Default);
            }
            SetBrainDefault();
        }

        private void SetSwitchBrainHotkeyObjs(bool show) {
            foreach(var obj in SwitchBrainHotkeyObjs) {
                obj.SetActive(show);
            }
        }

        #endregion

        #region

        /// <summary>
        /// The raw stick vector pans the map only in the two map states. A zero vector stops the
        /// panning.
        /// </summary>
        private void OnDirectionMoveOnMap(Vector2 v2) {
            switch(CurrentGamepadOpState) {
            case GamepadOpState.SelectOnMap:
            case GamepadOpState.SelectReplaceOrConnectOnMap:
                MoveSkillNodeMap(v2);
                break;
            }
        }

        /// <summary>
        /// Turns a discrete direction from the repeat input into a unit vector, which always passes
        /// the deadzone below.
        /// </summary>
        private void OnDirectionMoveInInventory(InputDirection dir) {
            switch(dir) {
            case InputDirection.Up:
                OnDirectionMoveInInventory(Vector2.up);
                break;
            case InputDirection.Down:
                OnDirectionMoveInInventory(Vector2.down);
                break;
            case InputDirection.Left:
                OnDirectionMoveInInventory(Vector2.left);
                break;
            case InputDirection.Right:
                OnDirectionMoveInInventory(Vector2.right);
                break;
            }
        }

        /// <summary>
        /// Ignores input weaker than 0.8, so a diagonal of (0.5, 0.5), length about 0.71, does
        /// nothing. A successful step re-applies the current target to refresh highlights and tips.
        /// </summary>
        private void OnDirectionMoveInInventory(Vector2 v2) {
            if(v2.sqrMagnitude < 0.8f * 0.8f) { // 缓动一下
                return;
            }
            switch(CurrentGamepadOpState) {
            case GamepadOpState.SelectOnInventory:
                if(CurrentGamepadOpTarget == GamepadOpTarget.InventoryNode) {
                    var targetIcon = GetOffsetInventoryIcon(CurrentSelectNodeOnInventory_Gamepad, v2);
                    if(targetIcon != null) {
                        CurrentSelectNodeOnInventory_Gamepad = targetIcon;
                        SetCurrentGamepadOpTarget(CurrentGamepadOpTarget);
                    }
                } else if(CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponent) {
                    var targetSet = GetOffsetNodeComponentUnit(CurrentSelectComponentOnInventory_Gamepad, v2);
                    if(targetSet != null) {
                        CurrentSelectComponentOnInventory_Gamepad = targetSet;
                        SetCurrentGamepadOpTarget(CurrentGamepadOpTarget);
                    }
                }
                break;

            case GamepadOpState.SelectReplaceOrConnectOnInventory:
                if(CurrentGamepadOpTarget == GamepadOpTarget.InventoryNodeReplace) {
                    var targetIcon = GetOffsetInventoryIcon(CurrentSelectNodeReplaceOnInventory_Gamepad, v2);
                    if(targetIcon != null) {
                        CurrentSelectNodeReplaceOnInventory_Gamepad = targetIcon;
                        SetCurrentGamepadOpTarget(CurrentGamepadOpTarget);
                    }
                } else if(CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponentReplace) {
                    var targetSet = GetOffsetNodeComponentUnit(CurrentSelectComponentReplaceOnInventory_Gamepad, v2);
                    if(targetSet != null) {
                        CurrentSelectComponentReplaceOnInventory_Gamepad = targetSet;
                        SetCurrentGamepadOpTarget(CurrentGamepadOpTarget);
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Treats the inventory as a 3-wide grid: left and right step by 1 and can wrap to the next
        /// row, up and down step by 3. A step past the end lands on the last item if it is still on
        /// the last row. With 8 items, down from index 5 gives 8, which is on row 2 like index 7,
        /// so it goes to 7; down from 7 gives 10, which is off the grid, so it returns null.
        /// </summary>
        private SkillNodeIcon GetOffsetInventoryIcon(SkillNodeIcon icon, Vector2 v2) {
            int index = SkillNodeInventoryScroll.Datas.IndexOf(icon.SkillNode);
            var max = SkillNodeInventoryScroll.Datas.Count;
            if(Mathf.Abs(v2.x) > Mathf.Abs(v2.y)) {
                if(v2.x > 0) {
                    index += 1;
                } else {
                    index -= 1;
                }
            } else {
                if(v2.y > 0) {
                    index -= 3;
                } else {
                    index += 3;
                }
            }
            if(index >= max) {
                if(index / 3 == (max - 1) / 3) { //修正到最后一行
                    index = max - 1;
                }
            }

            if(index < 0 || index >= max) {
                return null;
            }
            return SkillNodeInventoryScroll.GetIconAtIndex(index);
        }

        /// <summary>
        /// Component units form one column. Horizontal input leaves the index unchanged and returns
        /// the same unit, so the selection stays where it is.
        /// </summary>
        private NodeComponentUnit GetOffsetNodeComponentUnit(NodeComponentUnit component, Vector2 v2) {
            int index = InventoryComponentUnits.IndexOf(component);
            if(Mathf.Abs(v2.x) > Mathf.Abs(v2.y)) {
                //只考虑上下两行滑动
            } else {
                if(v2.y > 0) {
                    index -= 1;
                } else {
                    index += 1;
                }
            }

            if(index < 0 || index >= InventoryComponentUnits.Count) {
                return null;
            }
            return InventoryComponentUnits[index];
        }

        private void MoveSkillNodeMap(Vector2 v2) {
            if(v2 != Vector2.zero) {
                SetGamepadMoveMap(v2);
            } else {
                StopGamepadMoveMap();
            }
        }

        /// <summary>
        /// The cursor stays still while the map slides, so pushing right moves the map left and the
        /// cursor seems to travel right across it. The cursor marker is visible only while panning.
        /// </summary>
        private void SetGamepadMoveMap(Vector2 v2) {
            movingMapByGamepad = true;
            moveDirection = -v2;
            CursorObj.SetActive(true);
        }

        private void StopGamepadMoveMap() {
            movingMapByGamepad = false;
            CursorObj.SetActive(false);
        }

        //unity坐标(光标或节点物体)到视口坐标
        private void ResetCursorPointEventData() {//一开始确定
            // Caches the cursor's screen position in a PointerEventData for the raycasts done
            // while panning. It is rebuilt on open and when the screen resolution changes.
            Vector2 cursorViewportPos = Camera.main.WorldToScreenPoint(CursorObj.transform.position);
            CursorPointEventData = new PointerEventData(EventSystem.current) { position = cursorViewportPos };
        }

        /// <summary>
        /// Pans by speed times frame time: at 300 and 60 fps, about 5 units per frame. It then
        /// raycasts at the fixed cursor. The first node or slot found becomes the selection, once
        /// per visit, and leaving all items re-arms the selection.
        /// </summary>
        private void MoveSkillNodeMapByDirection(Vector2 v2) {
            var originLocalPos = WorkshopAreaTrans.anchoredPosition;
            //使用的是local，避免屏幕大小改变影响移动
            SetMapAnchoredPosition(originLocalPos + gamepadMoveSpeed * Time.deltaTime * v2);
            bool foundItem = false;
            var results = new List<RaycastResult>();
            //使用屏幕坐标系下的位置，与unity坐标无关
            EventSystem.current.RaycastAll(CursorPointEventData, results);
            foreach(var result in results) {
                var gObj = result.gameObject;
                var icon = gObj.GetComponentInParent<SkillNodeIcon>();
                if(icon != null) {
                    // The brain under the cursor ends the search without counting as found, so it
                    // neither becomes the selection nor blocks the next one.
                    if(icon.SkillNode is BrainNode) {
                        break;
                    }
                    foundItem = true;
                    if(continueInSelecting) {
                        break;
                    }
                    continueInSelecting = true;
                    if(CurrentGamepadOpState == GamepadOpState.SelectOnMap) {
                        CurrentSelectNodeOnMap_Gamepad = icon;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNode);
                    } else if(CurrentGamepadOpState == GamepadOpState.SelectReplaceOrConnectOnMap) {
                        CurrentSelectNodeReplaceOnMap_Gamepad = icon;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeReplace);
                    }
                    break;
                }
                var slot = gObj.GetComponentInParent<SkillNodeSlotUnit>();
                if(slot != null) {
                    foundItem = true;
                    if(continueInSelecting) {
                        break;
                    }
                    continueInSelecting = true;
                    if(CurrentGamepadOpState == GamepadOpState.SelectOnMap) {
                        CurrentSelectSlotOnMap_Gamepad = slot;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeSlot);
                    } else if(CurrentGamepadOpState == GamepadOpState.SelectReplaceOrConnectOnMap) {
                        CurrentSelectSlotConnectOnMap_Gamepad = slot;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeSlotConnect);
                    }
                    break;
                }
            }
            if(!foundItem) {
                continueInSelecting = false;
            }
        }

        /// <summary>
        /// A Y tap detaches the selected map node with includeInside true, or splits the selected
        /// inventory component. It then re-enters the same state, which picks a fresh target
        /// nearest the center.
        /// </summary>
        private void OnSkillWorkShopY() {
            if(CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode) {
                DisconnectSkillNode(CurrentSelectNodeOnMap_Gamepad, true);
                SetGamepadOpState(CurrentGamepadOpState);
            } else if(CurrentGamepadOpState == GamepadOpState.SelectOnInventory && CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponent) {
                SplitNodeComponent(CurrentSelectComponentOnInventory_Gamepad);
                SetGamepadOpState(CurrentGamepadOpState);
            }
        }

        private void OnHotkeySkillWorkShopY(bool b) {
            if(!b) {
                WorkshopOpTipPanel.ClearFillAni(WorkshopOpTip.OpDefine.GP_IntoInventory);
            }
        }

        /// <summary>
        /// On releasing X, the fill animation is cleared and the single-node recycle value comes
        /// back, replacing the with-children value shown when the press turned long.
        /// </summary>
        private void OnHotkeySkillWorkShopX(bool b) {
            if(!b) {
                WorkshopOpTipPanel.ClearFillAni(WorkshopOpTip.OpDefine.GP_Recycle);
                if(CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode) {
                    var recycleNum = SkillNodeEx.RecycleCellNum(CurrentSelectNodeOnMap_Gamepad.SkillNode, Player, false);
                    WorkshopOpTipPanel.SetRecycleNum(recycleNum);
                }
            }
        }

        /// <summary>
        /// Starts the fill animation on the into-inventory entry once Y is held past the long-press
        /// threshold, but only while a map node is the target.
        /// </summary>
        private void OnChangeToLongPressSkillWorkShopY() {
            if(CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode) {
                WorkshopOpTipPanel.StartFillAni(WorkshopOpTip.OpDefine.GP_IntoInventory, longPressTime);
            }
        }

        /// <summary>
        /// A long Y press detaches the node with includeInside false, instead of true as the tap
        /// does.
        /// </summary>
        private void OnLongPressSkillWorkShopY() {
            if(CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode) {
                DisconnectSkillNode(CurrentSelectNodeOnMap_Gamepad, false);
                SetGamepadOpState(GamepadOpState.SelectOnMap);
            }
        }

        /// <summary>
        /// An X tap recycles just the selected map node or the selected inventory item, then
        /// refreshes the state. On the map, a long press recycles the node with its children
        /// instead.
        /// </summary>
        private void OnSkillWorkShopX() {
            if(CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode) {
                RecycleSkillNodeOnMap(CurrentSelectNodeOnMap_Gamepad, false);
                SetGamepadOpState(CurrentGamepadOpState);

            } else if(CurrentGamepadOpState == GamepadOpState.SelectOnInventory) {
                if(CurrentGamepadOpTarget == GamepadOpTarget.InventoryNode) {
                    RecycleSkillNodeInInventory(CurrentSelectNodeOnInventory_Gamepad);
                } else if(CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponent) {
                    RecycleSkillNodeInComponentInventory(CurrentSelectComponentOnInventory_Gamepad);
                }
                SetGamepadOpState(CurrentGamepadOpState);
            }
        }

        /// <summary>
        /// When X turns into a long press, the tip switches to the recycle value including
        /// children, since that is what the long press will recycle.
        /// </summary>
        private void OnChangeToLongPressSkillWorkShopX() {
            if(CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode) {
                WorkshopOpTipPanel.StartFillAni(WorkshopOpTip.OpDefine.GP_Recycle, longPressTime);
                var recycleNum = SkillNodeEx.RecycleCellNum(CurrentSelectNodeOnMap_Gamepad.SkillNode, Player, true);
                WorkshopOpTipPanel.SetRecycleNum(recycleNum);
            }
        }

        private void OnLongPressSkillWorkShopX() {
            if(CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode) {
                RecycleSkillNodeOnMap(CurrentSelectNodeOnMap_Gamepad, true);
                SetGamepadOpState(CurrentGamepadOpState);
            }
        }

        /// <summary>
        /// A works in two steps. From a Select state it records the target and moves to the
        /// opposite side's ReplaceOrConnect state. There it pairs the saved source with the current
        /// target. On success it goes back to LastGamepadOpState, the source state; on failure it
        /// stays, so another target can be tried.
        /// </summary>
        private void OnSkillWorkShopA() {
            if(CurrentGamepadOpTarget == GamepadOpTarget.None) {
                return;
            }
            switch(CurrentGamepadOpState) {
            case GamepadOpState.SelectOnMap:
                LastGamepadOpTarget = CurrentGamepadOpTarget;
                SetGamepadOpState(GamepadOpState.SelectReplaceOrConnectOnInventory);
                break;

            case GamepadOpState.SelectReplaceOrConnectOnMap: {
                    bool done = false;
                    if(CurrentGamepadOpTarget == GamepadOpTarget.SkillNodeSlotConnect) {
                        if(LastGamepadOpTarget == GamepadOpTarget.InventoryNode) {
                            done = ConnectFromInventory(CurrentSelectNodeOnInventory_Gamepad, CurrentSelectSlotConnectOnMap_Gamepad);
                        } else if(LastGamepadOpTarget == GamepadOpTarget.InventoryComponent) {
                            done = ConnectFromComponentInventory(CurrentSelectComponentOnInventory_Gamepad, CurrentSelectSlotConnectOnMap_Gamepad);
                        }
                    } else if(CurrentGamepadOpTarget == GamepadOpTarget.SkillNodeReplace) {
                        if(LastGamepadOpTarget == GamepadOpTarget.InventoryNode) {
                            done = ReplaceSkillNodeFromInventoryNodeUnit(CurrentSelectNodeOnInventory_Gamepad, CurrentSelectNodeReplaceOnMap_Gamepad);
                        } else if(LastGamepadOpTarget == GamepadOpTarget.InventoryComponent) {
                            done = ReplaceSkillNodeFromInventoryComponentSet(CurrentSelectComponentOnInventory_Gamepad, CurrentSelectNodeReplaceOnMap_Gamepad);
                        }
                    }
                    if(done) {
                        SetGamepadOpState(LastGamepadOpState);
                    }
                }
                break;

            case GamepadOpState.SelectOnInventory: {
                    LastGamepadOpTarget = CurrentGamepadOpTarget;
                    SetGamepadOpState(GamepadOpState.SelectReplaceOrConnectOnMap);
                }
                break;

            case GamepadOpState.SelectReplaceOrConnectOnInventory: {
                    bool done = false;
                    if(CurrentGamepadOpTarget == GamepadOpTarget.InventoryNodeReplace) {
                        if(LastGamepadOpTarget == GamepadOpTarget.SkillNode) {
                            done = ReplaceSkillNodeFromInventoryNodeUnit(CurrentSelectNodeReplaceOnInventory_Gamepad, CurrentSelectNodeOnMap_Gamepad);
                        } else if(LastGamepadOpTarget == GamepadOpTarget.SkillNodeSlot) {
                            done = ConnectFromInventory(CurrentSelectNodeReplaceOnInventory_Gamepad, CurrentSelectSlotOnMap_Gamepad);
                        }
                    } else if(CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponentReplace) {
                        if(LastGamepadOpTarget == GamepadOpTarget.SkillNode) {
                            done = ReplaceSkillNodeFromInventoryComponentSet(CurrentSelectComponentReplaceOnInventory_Gamepad, CurrentSelectNodeOnMap_Gamepad);
                        } else if(LastGamepadOpTarget == GamepadOpTarget.SkillNodeSlot) {
                            done = ConnectFromComponentInventory(CurrentSelectComponentReplaceOnInventory_Gamepad, CurrentSelectSlotOnMap_Gamepad);
                        }
                    }
                    if(done) {
                        SetGamepadOpState(LastGamepadOpState);
                    }
                }
                break;
            }
        }

        /// <summary>
        /// B cancels the replace or connect step. The source selection is saved first, because
        /// SetGamepadOpState picks a new default target. The map position is kept when going back
        /// to the map. In any other state B closes the workshop.
        /// </summary>
        private void OnSkillWorkShopB() {
            switch(CurrentGamepadOpState) {
            case GamepadOpState.SelectReplaceOrConnectOnMap:
                if(LastGamepadOpTarget == GamepadOpTarget.InventoryNode) {
                    var lastTarget = CurrentSelectNodeOnInventory_Gamepad;
                    SetGamepadOpState(LastGamepadOpState);
                    CurrentSelectNodeOnInventory_Gamepad = lastTarget;
                    SetCurrentGamepadOpTarget(GamepadOpTarget.InventoryNode);
                } else if(LastGamepadOpTarget == GamepadOpTarget.InventoryComponent) {
                    var lastTarget = CurrentSelectComponentOnInventory_Gamepad;
                    SetGamepadOpState(LastGamepadOpState);
                    CurrentSelectComponentOnInventory_Gamepad = lastTarget;
                    SetCurrentGamepadOpTarget(GamepadOpTarget.InventoryComponent);
                }
                break;
            case GamepadOpState.SelectReplaceOrConnectOnInventory:
                if(LastGamepadOpTarget == GamepadOpTarget.SkillNode) {
                    var pos = WorkshopAreaTrans.localPosition;
                    var lastTarget = CurrentSelectNodeOnMap_Gamepad;
                    SetGamepadOpState(LastGamepadOpState);
                    CurrentSelectNodeOnMap_Gamepad = lastTarget;
                    WorkshopAreaTrans.localPosition = pos;
                    SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNode);
                } else if(LastGamepadOpTarget == GamepadOpTarget.SkillNodeSlot) {
                    var pos = WorkshopAreaTrans.localPosition;
                    var lastTarget = CurrentSelectSlotOnMap_Gamepad;
                    SetGamepadOpState(LastGamepadOpState);
                    CurrentSelectSlotOnMap_Gamepad = lastTarget;
                    WorkshopAreaTrans.localPosition = pos;
                    SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeSlot);
                }
                break;

            default:
                CloseUI();
                break;
            }
        }

        /// <summary>
        /// LB cycles one way through the areas: map, then the based-on node if shown, then
        /// component inventory, then single inventory, then back to the map. In the inventory
        /// replace state it just switches the inventory tab.
        /// </summary>
        private void OnSkillWorkShopLB() {
            switch(currentGamepadOpState) {
            case GamepadOpState.SelectOnMap: {
                    if(BasedOnSkillNodeObj.activeSelf) {
                        SetGamepadOpState(GamepadOpState.SelectBasedOnSkillNode);
                    } else {
                        CurInventoryType = InventoryType.Component;
                        ShowCurrentInventory();
                        SetGamepadOpState(GamepadOpState.SelectOnInventory);
                    }
                }
                break;
            case GamepadOpState.SelectOnInventory: {
                    if(CurInventoryType == InventoryType.Component) {
                        CurInventoryType = InventoryType.Single;
                        ShowCurrentInventory();
                        SetGamepadOpState(GamepadOpState.SelectOnInventory);
                    } else {
                        SetGamepadOpState(GamepadOpState.SelectOnMap);
                    }
                }
                break;
            case GamepadOpState.SelectReplaceOrConnectOnInventory: {
                    if(CurInventoryType == InventoryType.Single) {
                        CurInventoryType = InventoryType.Component;
                        ShowCurrentInventory();
                        SetGamepadOpState(GamepadOpState.SelectReplaceOrConnectOnInventory);
                    } else {
                        CurInventoryType = InventoryType.Single;
                        ShowCurrentInventory();
                        SetGamepadOpState(GamepadOpState.SelectReplaceOrConnectOnInventory);
                    }
                }
                break;
            case GamepadOpState.SelectBasedOnSkillNode: {
                    CurInventoryType = InventoryType.Component;
                    ShowCurrentInventory();
                    SetGamepadOpState(GamepadOpState.SelectOnInventory);
                }
                break;
            }
        }

        /// <summary>
        /// RB cycles the same areas in the other direction: map, single inventory, component
        /// inventory, then the based-on node if shown, then the map.
        /// </summary>
        private void OnSkillWorkShopRB() {
            switch(CurrentGamepadOpState) {
            case GamepadOpState.SelectOnMap: {
                    CurInventoryType = InventoryType.Single;
                    ShowCurrentInventory();
                    SetGamepadOpState(GamepadOpState.SelectOnInventory);
                }
                break;
            case GamepadOpState.SelectOnInventory: {
                    if(CurInventoryType == InventoryType.Single) {
                        CurInventoryType = InventoryType.Component;
                        ShowCurrentInventory();
                        SetGamepadOpState(GamepadOpState.SelectOnInventory);
                    } else {
                        if(BasedOnSkillNodeObj.activeSelf) {
                            SetGamepadOpState(GamepadOpState.SelectBasedOnSkillNode);
                        } else {
                            SetGamepadOpState(GamepadOpState.SelectOnMap);
                        }
                    }
                }
                break;
            case GamepadOpState.SelectReplaceOrConnectOnInventory: {
                    if(CurInventoryType == InventoryType.Single) {
                        CurInventoryType = InventoryType.Component;
                        ShowCurrentInventory();
                        SetGamepadOpState(GamepadOpState.SelectReplaceOrConnectOnInventory);
                    } else {
                        CurInventoryType = InventoryType.Single;
                        ShowCurrentInventory();
                        SetGamepadOpState(GamepadOpState.SelectReplaceOrConnectOnInventory);
                    }
                }
                break;
            case GamepadOpState.SelectBasedOnSkillNode: {
                    SetGamepadOpState(GamepadOpState.SelectOnMap);
                }
                break;
            }
        }

        /// <summary>
        /// Steps to the previous brain with wraparound: with 3 brains, index 0 becomes (0 + 3 - 1)
        /// % 3 = 2. Only allowed while choosing a source, never during a replace or connect step.
        /// The brain and map are redrawn before the state is re-entered.
        /// </summary>
        private void OnSkillWorkShopLT() {
            if(CurrentGamepadOpState == GamepadOpState.SelectOnMap || 
                CurrentGamepadOpState == GamepadOpState.SelectOnInventory || 
                currentGamepadOpState == GamepadOpState.SelectBasedOnSkillNode) {
                int index = Player.GetPlayer().Brains.Count;
                SkillIndex = (SkillIndex + index - 1) % index;
                ShowBrain(true);
                ShowSkillWorkshop();
                SetGamepadOpState(CurrentGamepadOpState);
            }
        }

        /// <summary>
        /// Steps to the next brain with wraparound: with 3 brains, index 2 becomes (2 + 1) % 3 = 0.
        /// </summary>
        private void OnSkillWorkShopRT() {
            if(CurrentGamepadOpState == GamepadOpState.SelectOnMap || 
                CurrentGamepadOpState == GamepadOpState.SelectOnInventory || 
                currentGamepadOpState == GamepadOpState.SelectBasedOnSkillNode) {
                int index = Player.GetPlayer().Brains.Count;
                SkillIndex = (SkillIndex + 1) % index;
                ShowBrain(true);
                ShowSkillWorkshop();
                SetGamepadOpState(CurrentGamepadOpState);
            }
        }

        /// <summary>
        /// Opens the component detail view for the component selected as a source or as a replace
        /// target.
        /// </summary>
        private void OnSkillWorkShopComponent() {
            if(CurrentGamepadOpState == GamepadOpState.SelectOnInventory && CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponent) {
                var ui = UIManager.Instance.ShowUIContent<UINodeComponentDetail>("UINodeComponentDetail", UILayerType.General);
                ui.ShowUI(CurrentSelectComponentOnInventory_Gamepad.SkillNode);
            } else if(CurrentGamepadOpState == GamepadOpState.SelectReplaceOrConnectOnInventory && CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponentReplace) {
                var ui = UIManager.Instance.ShowUIContent<UINodeComponentDetail>("UINodeComponentDetail", UILayerType.General);
                ui.ShowUI(CurrentSelectComponentReplaceOnInventory_Gamepad.SkillNode);
            }
        }

        /// <summary>
        /// Beyond ±0.5 on the y axis the right stick asks for continuous scrolling of the info
        /// panel, which Update applies each frame. Inside that band both directions are released.
        /// </summary>
        private void OnRightStickMovePersistent(Vector2 v2) {
            if(v2.y > 0.5f) {
                OnScrollUp(true);
            } else if(v2.y < -0.5f) {
                OnScrollDown(true);
            } else {
                OnScrollUp(false);
                OnScrollDown(false);
            }
        }

        /// <summary>
        /// A release only clears the request if it was in this direction, so releasing down does
        /// not cancel a scroll up.
        /// </summary>
        private void OnScrollDown(bool b) {
            if(b) {
                scrollDown = true;
            } else if(scrollDown.HasValue && scrollDown.Value) {
                scrollDown = null;
            }
        }

        private void OnScrollUp(bool b) {
            if(b) {
                scrollDown = false;
            } else if(scrollDown.HasValue && !scrollDown.Value) {
                scrollDown = null;
            }
        }

        #endregion

        /// <summary>
        /// Ignored while the screen is hidden; ShowUI calls it directly when opening. Switching to
        /// keyboard drops every gamepad state and selects the map node nearest the center with the
        /// mouse state machine, or the brain if the map has none. Switching to gamepad starts in
        /// SelectOnMap on the nearest node or slot.
        /// </summary>
        private void OnInputModeChangeTo(InputMode mode) {
            if(!gameObject.activeInHierarchy) {
                return;
            }
            CurInputMode = mode;
            switch(mode) {
            case InputMode.Keyboard: {
                    SetGamepadOpState(GamepadOpState.Default);
                    SetSwitchBrainHotkeyObjs(false);
                    var node = FindCenterNode();
                    if(node != null) {
                        CurrentSelectMapSkillNode = node;
                        SetMouseOperationState(MouseOpState.SelectSkillNodeUnit);
                    } else {
                        SetMouseOpStateDefault();
                        ShowBrainSelect();
                        ShowNodeInfoIfActive(BrainNode);
                    }
                }
                break;
            case InputMode.Gamepad: {
                    SetGamepadOpStateDefault();
                    SetGamepadOpState(GamepadOpState.SelectOnMap);
                    FindCenterNodeOrSlot(out var centerSkillNode, out var centerSlot);
                    if(centerSkillNode != null) {
                        CurrentSelectNodeOnMap_Gamepad = centerSkillNode;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNode);
                    } else if(centerSlot != null) {
                        CurrentSelectSlotOnMap_Gamepad = centerSlot;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeSlot);
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Captures the icon's position and the node's index among its parent's children before the
        /// manager removes it. After the redraw, an empty slot appears at that parent and index,
        /// and the map is shifted so the slot sits where the node was.
        /// </summary>
        public void DisconnectSkillNode(SkillNodeIcon nodeUnit, bool includeInside) {
            var node = nodeUnit.SkillNode;
            var parent = node.ParentNode;
            var parentPos = nodeUnit.Rect.anchoredPosition;
            int index = Array.IndexOf(parent.GetChildNode, node);
            SingletonObj<SkillNodeManager>.I.DisconnectSkillNode(Player, node, includeInside);
            ShowUIInternal();
            var slotPos = SkillNodeSlotUnits.Find(u => u.EmptyNode.ParentNode == parent && u.EmptyNode.ChildIndex == index).Rect.anchoredPosition;
            MoveMapAnchoredPosition(parentPos - slotPos);
            RefreshNodeInfoIfActive();
        }

        /// <summary>
        /// On success, the brain, map, node inventory and component list are redrawn and the mouse
        /// state is cleared. The map is shifted so the new node sits where the slot was, and a
        /// sound plays. A negative attenuation on the parent triggers a tutorial. Each failure
        /// check has its own tip. The return value tells gamepad callers whether to leave the
        /// connect step.
        /// </summary>
        public bool ConnectFromInventory(SkillNodeIcon icon, SkillNodeSlotUnit slotUnit) {
            var parent = slotUnit.EmptyNode.ParentNode;
            var index = slotUnit.EmptyNode.ChildIndex;
            var child = icon.SkillNode;
            var check = SingletonObj<SkillNodeManager>.I.ConnectFromInventory(Player, parent, child, index);
            if(check == ConnectCheck.Success) {
                var slotPos = slotUnit.Rect.anchoredPosition;
                ShowBrain(false);
                ShowSkillWorkshop();
                RefreshSkillNodeInventory();
                ShowInventoryComponentList();
                SetMouseOpStateDefault();
                var childPos = SkillNodeIcons.Find(u => u.SkillNode == child).Rect.anchoredPosition;
                MoveMapAnchoredPosition(slotPos - childPos);
                RefreshNodeInfoIfActive();
                PlayOpSE();
                if(ParameterCal.GetSkillNodeAttenuation(parent, Player) < 0) {
                    UITutorial.AutoShowUI(TutorialType.NodeAttenuation);
                }
            } else if(check == ConnectCheck.ChildCountLimit) {
                this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("超出节点数量限制提示"));
                BrainPageIcons[SkillIndex].PlayLimitAni();
            } else if(check == ConnectCheck.SameNodeType || check == ConnectCheck.ErrorInterface) {
                this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("器官不兼容提示"));
            }
            return check == ConnectCheck.Success;
        }

        /// <summary>
        /// The component version redraws through ShowUIInternal. A SameNodeType result gets no tip
        /// here, unlike the single-node version.
        /// </summary>
        public bool ConnectFromComponentInventory(NodeComponentUnit unit, SkillNodeSlotUnit slotUnit) {
            var parent = slotUnit.EmptyNode.ParentNode;
            var index = slotUnit.EmptyNode.ChildIndex;
            var child = unit.SkillNode;
            var check = SingletonObj<SkillNodeManager>.I.ConnectFromComponentInventory(Player, parent, child, index);
            if(check == ConnectCheck.Success) {
                var slotPos = slotUnit.Rect.anchoredPosition;
                ShowUIInternal();
                var childPos = SkillNodeIcons.Find(u => u.SkillNode == child).Rect.anchoredPosition;
                MoveMapAnchoredPosition(slotPos - childPos);
                RefreshNodeInfoIfActive();
                PlayOpSE();
            } else if(check == ConnectCheck.ChildCountLimit) {
                this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("超出节点数量限制提示"));
                BrainPageIcons[SkillIndex].PlayLimitAni();
            } else if(check == ConnectCheck.ErrorInterface) {
                this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("器官不兼容提示"));
            }
            return check == ConnectCheck.Success;
        }

        /// <summary>
        /// On success, the map is shifted so the new node appears where the replaced one was. A
        /// failure shows the not-compatible tip for that key; any other key shows the literal
        /// fallback text.
        /// </summary>
        public bool ReplaceSkillNodeFromInventoryNodeUnit(SkillNodeIcon icon, SkillNodeIcon nodeUnit) {
            var node = icon.SkillNode;
            var targetNode = nodeUnit.SkillNode;
            var done = SingletonObj<SkillNodeManager>.I.ReplaceSkillNodeFromInventoryNode(Player, node, targetNode, out string tipKey);
            if(done) {
                var targetPos = nodeUnit.Rect.anchoredPosition;
                ShowBrain(false);
                ShowSkillWorkshop();
                RefreshSkillNodeInventory();
                ShowInventoryComponentList();
                SetMouseOpStateDefault();
                var nodePos = SkillNodeIcons.Find(u => u.SkillNode == node).Rect.anchoredPosition;
                MoveMapAnchoredPosition(targetPos - nodePos);
                RefreshNodeInfoIfActive();
                PlayOpSE();
            } else {
                var tip = "missing tip";
                if(tipKey == "notcompatible") {
                    tip = CsvLocalizeMiscExt.Localize("器官不兼容提示");
                }
                this.ShowGeneralTip(tip);
            }
            return done;
        }

        /// <summary>
        /// Like the single-node replace, but the child-count-limit key also plays the limit
        /// animation on the current brain's page icon.
        /// </summary>
        public bool ReplaceSkillNodeFromInventoryComponentSet(NodeComponentUnit componentUnit, SkillNodeIcon nodeUnit) {
            var node = componentUnit.SkillNode;
            var targetNode = nodeUnit.SkillNode;
            bool done = SingletonObj<SkillNodeManager>.I.ReplaceSkillNodeFromInventoryComponentSet(Player, node, targetNode, out string tipKey);
            if(done) {
                var targetPos = nodeUnit.Rect.anchoredPosition;
                ShowUIInternal();
                var nodePos = SkillNodeIcons.Find(u => u.SkillNode == node).Rect.anchoredPosition;
                MoveMapAnchoredPosition(targetPos - nodePos);
                RefreshNodeInfoIfActive();
                PlayOpSE();
            } else {
                var tip = "missing tip";
                switch(tipKey) {
                case "childcountlimit":
                    tip = CsvLocalizeMiscExt.Localize("超出节点数量限制提示");
                    BrainPageIcons[SkillIndex].PlayLimitAni();
                    break;
                case "notcompatible":
                    tip = CsvLocalizeMiscExt.Localize("器官不兼容提示");
                    break;
                }
                this.ShowGeneralTip(tip);
            }
            return done;
        }

        /// <summary>
        /// Chooses the single-node or component manager call from the current drag state, so it has
        /// to run before that state is reset. The map is shifted so the moved node appears where
        /// the slot was.
        /// </summary>
        private void ChangeConnectFromMapToSlot(SkillNodeIcon nodeUnit, SkillNodeSlotUnit slotUnit) {
            var node = nodeUnit.SkillNode;
            if(CurrentMouseOpState == MouseOpState.DragSkillNodeUnit) {
                var check = SingletonObj<SkillNodeManager>.I.ChangeConnectFromMapSkillNodeToSlot(Player, node, slotUnit.EmptyNode);
                if(check == ConnectCheck.Success) {
                    var targetPos = slotUnit.Rect.anchoredPosition;
                    ShowUIInternal();
                    var nodePos = SkillNodeIcons.Find(u => u.SkillNode == node).Rect.anchoredPosition;
                    MoveMapAnchoredPosition(targetPos - nodePos);
                    RefreshNodeInfoIfActive();
                    PlayOpSE();
                } else if(check == ConnectCheck.ChildCountLimit) {
                    this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("超出节点数量限制提示"));
                    BrainPageIcons[SkillIndex].PlayLimitAni();
                }
            } else if(CurrentMouseOpState == MouseOpState.DragSkillNodeComponentSet) {
                var check = SingletonObj<SkillNodeManager>.I.ChangeConnectFromMapNodeComponentToSlot(Player, node, slotUnit.EmptyNode);
                if(check == ConnectCheck.Success) {
                    var targetPos = slotUnit.Rect.anchoredPosition;
                    ShowUIInternal();
                    var nodePos = SkillNodeIcons.Find(u => u.SkillNode == node).Rect.anchoredPosition;
                    MoveMapAnchoredPosition(targetPos - nodePos);
                    RefreshNodeInfoIfActive();
                    PlayOpSE();
                } else if(check == ConnectCheck.ChildCountLimit) {
                    this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("超出节点数量限制提示"));
                    BrainPageIcons[SkillIndex].PlayLimitAni();
                }
            }
        }

        /// <summary>
        /// Again the drag state decides between a single-node and a component replace. Only the
        /// parent-conflict and not-compatible keys show a tip; other failures stay silent.
        /// </summary>
        private void ReplaceSkillNodeFromMap(SkillNodeIcon nodeUnit, SkillNodeIcon targetUnit) {
            var node = nodeUnit.SkillNode;
            if(CurrentMouseOpState == MouseOpState.DragSkillNodeUnit) {
                if(SingletonObj<SkillNodeManager>.I.ReplaceSkillNodeFromMapSkillNode(Player, nodeUnit.SkillNode, targetUnit.SkillNode, out var tipKey)) {
                    var targetPos = targetUnit.Rect.anchoredPosition;
                    ShowUIInternal();
                    var nodePos = SkillNodeIcons.Find(u => u.SkillNode == node).Rect.anchoredPosition;
                    MoveMapAnchoredPosition(targetPos - nodePos);
                    RefreshNodeInfoIfActive();
                    PlayOpSE();
                } else {
                    string tip = string.Empty;
                    switch(tipKey) {
                    case "parentconflict":
                        tip = CsvLocalizeMiscExt.Localize("父子级关系冲突提示");
                        break;
                    case "notcompatible":
                        tip = CsvLocalizeMiscExt.Localize("器官不兼容提示");
                        break;
                    }
                    if(tip != string.Empty) {
                        this.ShowGeneralTip(tip);
                    }
                }
            } else if(CurrentMouseOpState == MouseOpState.DragSkillNodeComponentSet) {
                if(SingletonObj<SkillNodeManager>.I.ReplaceSkillNodeFromMapNodeComponent(Player, nodeUnit.SkillNode, targetUnit.SkillNode, out var tipKey)) {
                    var targetPos = targetUnit.Rect.anchoredPosition;
                    ShowUIInternal();
                    var nodePos = SkillNodeIcons.Find(u => u.SkillNode == node).Rect.anchoredPosition;
                    MoveMapAnchoredPosition(targetPos - nodePos);
                    RefreshNodeInfoIfActive();
                    PlayOpSE();
                } else {
                    string tip = string.Empty;
                    switch(tipKey) {
                    case "parentconflict":
                        tip = CsvLocalizeMiscExt.Localize("父子级关系冲突提示");
                        break;
                    case "notcompatible":
                        tip = CsvLocalizeMiscExt.Localize("器官不兼容提示");
                        break;
                    }
                    if(tip != string.Empty) {
                        this.ShowGeneralTip(tip);
                    }
                }
            }
        }

        /// <summary>
        /// The cell value and the child index are read before the manager removes the node. The map
        /// is then shifted so the slot left behind sits where the node was, and in keyboard mode
        /// the mouse state is cleared.
        /// </summary>
        private void RecycleSkillNodeOnMap(SkillNodeIcon nodeUnit, bool includeChild) {
            var node = nodeUnit.SkillNode;
            var parent = node.ParentNode;
            var parentPos = nodeUnit.Rect.anchoredPosition;
            int index = FC.IndexOf(parent.GetChildNode, node, 0);
            int recycleNum = SkillNodeEx.RecycleCellNum(nodeUnit.SkillNode, Player, includeChild);
            SingletonObj<SkillNodeManager>.I.RecycleConnectedSkillNode(Player, node, includeChild);

            ShowRecycleCellNum(recycleNum);
            ShowUIInternal();
            var slotPos = SkillNodeSlotUnits.Find(s => s.EmptyNode.ParentNode == parent && s.EmptyNode.ChildIndex == index).Rect.anchoredPosition;
            MoveMapAnchoredPosition(parentPos - slotPos);
            if(CurInputMode == InputMode.Keyboard) {
                SetMouseOpStateDefault();
            }
        }

        /// <summary>
        /// Recycles one inventory node with its single-node value, then refreshes the node list and
        /// rebuilds the component list.
        /// </summary>
        private void RecycleSkillNodeInInventory(SkillNodeIcon nodeIcon) {
            int recycleNum = nodeIcon.SkillNode.RecycleCellNum(Player, false);
            SingletonObj<SkillNodeManager>.I.RecycleSkillNodeInInventory(Player, nodeIcon.SkillNode);

            ShowRecycleCellNum(recycleNum);
            RefreshSkillNodeInventory();
            ShowInventoryComponentList();
            if(CurInputMode == InputMode.Keyboard) {
                SetMouseOpStateDefault();
            }
        }

        /// <summary>
        /// Recycles a whole component set with its with-children value, then rebuilds both
        /// inventories.
        /// </summary>
        private void RecycleSkillNodeInComponentInventory(NodeComponentUnit componentUnit) {
            int recycleNum = componentUnit.SkillNode.RecycleCellNum(Player, true);
            SingletonObj<SkillNodeManager>.I.RecycleSkillNodeInComponentInventory(Player, componentUnit.SkillNode);
            ShowRecycleCellNum(recycleNum);
            ShowSkillNodeInventory();
            if(CurInputMode == InputMode.Keyboard) {
                SetMouseOpStateDefault();
            }
        }

        /// <summary>
        /// The manager splits the set; both inventories are rebuilt so the results appear.
        /// </summary>
        private void SplitNodeComponent(NodeComponentUnit componentUnit) {
            SingletonObj<SkillNodeManager>.I.SplitNodeComponent(Player, componentUnit.SkillNode);
            ShowSkillNodeInventory();
            if(CurInputMode == InputMode.Keyboard) {
                SetMouseOpStateDefault();
            }
        }

        private void RefreshNodeInfoIfActive() {
            if(SkillNodeInfoUnit.gameObject.activeSelf) {
                SkillNodeInfoUnit.Refresh();
            }
        }

        /// <summary>
        /// Only updates the panel when it is already open, so selection changes never open it.
        /// </summary>
        private void ShowNodeInfoIfActive(SkillNode node) {
            if(SkillNodeInfoUnit.gameObject.activeSelf) {
                ShowNodeInfo(node);
            }
        }

        /// <summary>
        /// Hides the panel and switches the tip's detail entry to show. The ops -= ops &amp; flag
        /// idiom removes only that bit; in gamepad mode show is offered only when something is
        /// selected.
        /// </summary>
        private void HideNodeInfo() {
            SkillNodeInfoUnit.gameObject.SetActive(false);
            var ops = WorkshopOpTipPanel.CurOps;
            switch(CurInputMode) {
            case InputMode.Keyboard:
                ops -= ops & WorkshopOpTip.OpDefine.KB_HideDetail;
                ops |= WorkshopOpTip.OpDefine.KB_ShowDetail;
                break;
            case InputMode.Gamepad:
                ops -= ops & WorkshopOpTip.OpDefine.GP_HideDetail;
                if(CurrentGamepadOpTarget != GamepadOpTarget.None) {
                    ops |= WorkshopOpTip.OpDefine.GP_ShowDetail;
                }
                break;
            }
            WorkshopOpTipPanel.Show(ops);
        }

        /// <summary>
        /// Null is ignored, so callers that clear a selection leave the panel on its last node.
        /// </summary>
        private void ShowNodeInfo(SkillNode node) {
            if(node == null) {
                return;
            }
            ShowNodeInfoAndRefreshOps(node);
        }

        /// <summary>
        /// Opens the panel on the node and flips the tip's detail entry from show to hide, using
        /// the same bit-removal idiom as HideNodeInfo.
        /// </summary>
        private void ShowNodeInfoAndRefreshOps(SkillNode node) {
            SkillNodeInfoUnit.gameObject.SetActive(true);
            SkillNodeInfoUnit.SetSkillNode(node);
            var ops = WorkshopOpTipPanel.CurOps;
            switch(CurInputMode) {
            case InputMode.Keyboard:
                ops -= ops & WorkshopOpTip.OpDefine.KB_ShowDetail;
                ops |= WorkshopOpTip.OpDefine.KB_HideDetail;
                break;
            case InputMode.Gamepad:
                ops -= ops & WorkshopOpTip.OpDefine.GP_ShowDetail;
                if(CurrentGamepadOpTarget != GamepadOpTarget.None) {
                    ops |= WorkshopOpTip.OpDefine.GP_HideDetail;
                }
                break;
            }
            WorkshopOpTipPanel.Show(ops);
        }

        /// <summary>
        /// Bypasses ShowNodeInfo's null check, so the panel opens with no node set.
        /// </summary>
        private void ShowEmptyNodeInfo() {
            ShowNodeInfoAndRefreshOps(null);
        }

        /// <summary>
        /// Clicking the brain clears every other highlight before selecting the brain and showing
        /// it in the info panel.
        /// </summary>
        private void OnClickBrainBtn(BrainNodeUnit unit) {
            SetNodeMapAndInventoryIconDefault();
            ShowBrainSelect();
            ShowNodeInfoIfActive(unit.BrainNode);
        }

        private void OnClickBasedOnSkillNode() {
            SetMouseOperationState(MouseOpState.SelectBasedOnSkillNode);
        }

        /// <summary>
        /// Escape closes the screen only in keyboard mode; with a gamepad, B does it.
        /// </summary>
        private void ClickEscape() {
            if(CurInputMode != InputMode.Keyboard) return;
            CloseUI();
        }

        /// <summary>
        /// Toggles the info panel. When opening, it shows whatever the current mouse state or
        /// gamepad target refers to; states with no entry here leave the panel closed.
        /// </summary>
        private void ClickDetailBtn() {
            if(SkillNodeInfoUnit.gameObject.activeSelf) {
                HideNodeInfo();
            } else {
                switch(CurInputMode) {
                case InputMode.Keyboard:
                    switch(CurrentMouseOpState) {
                    case MouseOpState.Default:
                        ShowEmptyNodeInfo();
                        break;
                    case MouseOpState.SelectInventorySkillNodeIcon:
                        ShowNodeInfo(CurrentSelectInventorySkillNode.SkillNode);
                        break;
                    case MouseOpState.DragInventorySkillNodeIcon:
                        break;
                    case MouseOpState.SelectInventoryComponentSetUnit:
                        ShowNodeInfo(CurrentSelectComponentSet.SkillNode);
                        break;
                    case MouseOpState.DragInventoryComponentSetUnit:
                        break;
                    case MouseOpState.SelectSkillNodeUnit:
                        ShowNodeInfo(CurrentSelectMapSkillNode.SkillNode);
                        break;
                    case MouseOpState.SelectNodeComponent:
                        break;
                    case MouseOpState.DragSkillNodeUnit:
                        break;
                    case MouseOpState.DragSkillNodeComponentSet:
                        break;
                    case MouseOpState.SelectSkillNodeSlotUnit:
                        break;
                    case MouseOpState.SelectBasedOnSkillNode:
                        break;
                    }
                    break;
                case InputMode.Gamepad:
                    switch(CurrentGamepadOpTarget) {
                    case GamepadOpTarget.None: {
                            ShowEmptyNodeInfo();
                        }
                        break;
                    case GamepadOpTarget.SkillNode:
                        ShowNodeInfo(CurrentSelectNodeOnMap_Gamepad.SkillNode);
                        break;
                    case GamepadOpTarget.SkillNodeSlot:
                        ShowNodeInfo(CurrentSelectSlotOnMap_Gamepad.EmptyNode.ParentNode);
                        break;
                    case GamepadOpTarget.SkillNodeReplace:
                        ShowNodeInfo(CurrentSelectNodeReplaceOnMap_Gamepad.SkillNode);
                        break;
                    case GamepadOpTarget.SkillNodeSlotConnect:
                        ShowNodeInfo(CurrentSelectSlotConnectOnMap_Gamepad.EmptyNode.ParentNode);
                        break;
                    case GamepadOpTarget.InventoryNode:
                        ShowNodeInfo(CurrentSelectNodeOnInventory_Gamepad.SkillNode);
                        break;
                    case GamepadOpTarget.InventoryComponent:
                        ShowNodeInfo(CurrentSelectComponentOnInventory_Gamepad.SkillNode);
                        break;
                    case GamepadOpTarget.InventoryNodeReplace:
                        ShowNodeInfo(CurrentSelectNodeReplaceOnInventory_Gamepad.SkillNode);
                        break;
                    case GamepadOpTarget.InventoryComponentReplace:
                        ShowNodeInfo(CurrentSelectComponentReplaceOnInventory_Gamepad.SkillNode);
                        break;
                    case GamepadOpTarget.BasedOnSkillNode:
                        ShowNodeInfo(BasedOnSkillNode.SkillNode);
                        break;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Keyboard only. A component selected on the map is recycled with its children; other
        /// states do nothing.
        /// </summary>
        private void ClickRecycleBtn() {
            if(CurInputMode != InputMode.Keyboard) return;
            switch(CurrentMouseOpState) {
            case MouseOpState.SelectInventorySkillNodeIcon:
                RecycleSkillNodeInInventory(CurrentSelectInventorySkillNode);
                break;
            case MouseOpState.SelectInventoryComponentSetUnit:
                RecycleSkillNodeInComponentInventory(CurrentSelectComponentSet);
                break;
            case MouseOpState.SelectSkillNodeUnit:
                RecycleSkillNodeOnMap(CurrentSelectMapSkillNode, false);
                break;
            case MouseOpState.SelectNodeComponent:
                RecycleSkillNodeOnMap(CurrentSelectMapNodeComponent, true);
                break;
            }
        }

        private void OnPlayerCellNumUpdated() {
            if(!gameObject.activeInHierarchy) {
                return;
            }
            CellNumText.text = Player.Cell.ToString();
        }

        /// <summary>
        /// The warning only changes for the brain currently shown.
        /// </summary>
        private void OnBrainUnEffect(BrainNode brain, BrainUnEffectReason reason) {
            if(brain == BrainNode) {
                BrainWarningObj.SetActive(true);
                ShowBrainUneffectTip(reason);
            }
        }

        /// <summary>
        /// Maps each reason to a localization key. Any other reason gives an empty key.
        /// </summary>
        private void ShowBrainUneffectTip(BrainUnEffectReason reason) {
            string str = null;
            switch(reason) {
            case BrainUnEffectReason.DiffNodeConnecttLimitBrainEffect:
                str = "已连接大于未连接提示";
                break;
            case BrainUnEffectReason.DiffOrganCountLimitBrainEffect:
                str = "已连接种类限制提示";
                break;
            case BrainUnEffectReason.OnlyMaxNodeBrainCanEffect:
                str = "节点最多的大脑才生效提示";
                break;
            case BrainUnEffectReason.HeartCountLimitBrainEffect:
                str = "多心脏脑瘫";
                break;
            case BrainUnEffectReason.BrainNodeCapacityLimit:
                str = "节点超上限脑瘫";
                break;
            default:
                str = "";
                break;
            }
            BrainWaringText.text = str.Localize();
        }

        private void OnBrainReEffect(BrainNode brain) {
            BrainWarningObj.SetActive(false);
        }

        /// <summary>
        /// A new node entering the inventory plays the intake animation, unless one is already
        /// playing.
        /// </summary>
        private void OnNodeInventoryAdd(SkillNode node) {
            if(!gameObject.activeInHierarchy || nodeInventoryAni) {
                return;
            }
            IntoInventoryAni.SetTrigger("node");
        }

        /// <summary>
        /// If the player is on the single tab, the new-component marker is shown and stored on the
        /// player, so it stays until the component tab is opened.
        /// </summary>
        private void OnComponentInventoryAdd(SkillNode component) {
            if(!gameObject.activeInHierarchy || componentInventoryAni) {
                return;
            }
            IntoInventoryAni.SetTrigger("component");
            if(CurInventoryType == InventoryType.Single) {
                NewComponentTipObj.SetActive(true);
                Player.GetPlayer().NewComponentTip = true;
            }
        }


        private void OnInventoryAniStateEnter(AnimatorStateInfo stateInfo, int layerIndex) {
            if(stateInfo.IsName("node")) {
                nodeInventoryAni = true;
            } else if(stateInfo.IsName("component")) {
                componentInventoryAni = true;
            }
        }

        private void OnInventoryAniStateExit(AnimatorStateInfo stateInfo, int layerIndex) {
            if(stateInfo.IsName("node")) {
                nodeInventoryAni = false;
            } else if(stateInfo.IsName("component")) {
                componentInventoryAni = false;
            }
        }

        private void OnRecycleAniStateExit(AnimatorStateInfo stateInfo, int layerIndex) {
            RecycleAni.gameObject.SetActive(false);
        }

        private void OnScreenResolutionChanged() {
            if(!gameObject.activeInHierarchy) {
                return;
            }
            ResetCursorPointEventData();
        }

        private void PlayOpSE() {
            SoundManager.Instance.PlaySE("organload");
        }

        /// <summary>
        /// Deactivating and reactivating the object restarts its animator, so rapid recycles replay
        /// the popup from the start with the new value.
        /// </summary>
        private void ShowRecycleCellNum(int num) {
            if(RecycleAni.gameObject.activeSelf) {
                RecycleAni.gameObject.SetActive(false);
            }
            RecycleAni.gameObject.SetActive(true);
            RecycleAniNumText.text = num.ToString();
        }

        /// <summary>
        /// Clears the animation flags and hides the recycle popup before closing, so the next
        /// opening does not suppress intake animations. It then saves the player and announces that
        /// the workshop closed.
        /// </summary>
        public override void CloseUI() {
            nodeInventoryAni = false;
            componentInventoryAni = false;
            RecycleAni.gameObject.SetActive(false);
            base.CloseUI();
            GameSaveManager.Instance.RecordPlayer();
            SingletonObj<EventHub>.I.NotifyOnWorkShopClose();
        }

        /// <summary>
        /// Removes every EventHub handler subscribed in Awake.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnInputModeChangeTo -= OnInputModeChangeTo;
            SingletonObj<EventHub>.I.OnPlayerCellNumUpdated -= OnPlayerCellNumUpdated;
            SingletonObj<EventHub>.I.OnBrainUnEffect -= OnBrainUnEffect;
            SingletonObj<EventHub>.I.OnBrainReEffect -= OnBrainReEffect;
            SingletonObj<EventHub>.I.OnGetSkillNodeInventory -= OnNodeInventoryAdd;
            SingletonObj<EventHub>.I.OnGetSkillNodeComponentInventory -= OnComponentInventoryAdd;
            SingletonObj<EventHub>.I.OnScreenResolutionChanged -= OnScreenResolutionChanged;
        }
    }
}
