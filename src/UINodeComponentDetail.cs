/*
 * Shows a pannable map of skill nodes drawn around one given node and shows details for whichever
 * node is selected. The map can be dragged with the mouse or moved with the gamepad. While the
 * gamepad moves it, a fixed on-screen cursor raycasts to pick the node underneath. ShowUI computes
 * RectLimit, and every later pan is clamped against it. Awake must build the pools before ShowUI
 * draws. Start must build the cursor's pointer data before Update moves the map. The right stick
 * scrolls the detail panel through the tri-state scrollDown field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

namespace Dradavio
{
    public class UINodeComponentDetail : UIMain, IDrawSkillNodeMap
    {
        [SerializeField] private MapDragLayer MapDragLayer;
        [SerializeField] private RectTransform WorkshopAreaViewTrans;
        [SerializeField] private RectTransform WorkshopAreaTrans;
        [SerializeField] private Button        CloseBtn;

        [SerializeField] private SkillNodeInfoUnit SkillNodeInfoUnit;
        [SerializeField] private GameObject        CursorObj;

        [SerializeField]
        [DisplayName("手柄移动速度")]
        private float gamepadMoveSpeed = 300;

        [SerializeField] private GameObject KbHotkeyObj;
        [SerializeField] private GameObject PadHotkeyObj;

        private SkillNodeIcon.Pool     mapIconPool;
        private SkillNodeSlotUnit.Pool mapSlotPool;
        private SkillNodeLineUnit.Pool mapLinePool;
        public DrawMapMode DrawMapMode => DrawMapMode.OtherMap;


        public BrainNodeUnit BrainNodeUnit => null;


        public List<SkillNodeIcon> SkillNodeIcons { get; } = new List<SkillNodeIcon>();

        public List<SkillNodeSlotUnit> SkillNodeSlotUnits { get; } = new List<SkillNodeSlotUnit>();
        public List<SkillNodeLineUnit> SkillNodeLineUnits { get; } = new List<SkillNodeLineUnit>();

        public SkillNodeIcon.Pool MapIconPool => mapIconPool;


        public SkillNodeSlotUnit.Pool MapSlotPool => mapSlotPool;


        public SkillNodeLineUnit.Pool MapLinePool => mapLinePool;
        /// <summary>
        /// The clamp treats Item1 and Item4 as minimums for x and y, and Item2 and Item3 as
        /// maximums.
        /// </summary>
        private (float, float, float, float) RectLimit; //left,right,up,down

        private SkillNodeIcon currentSelectSkillNodeIcon;

        /// <summary>
        /// Marks only the assigned icon as Select and every other icon as NotActive, then feeds its
        /// SkillNode to the info panel. The value must be non-null because its SkillNode is read.
        /// </summary>
        private SkillNodeIcon CurrentSelectSkillNodeIcon
        {
            get => currentSelectSkillNodeIcon;
            set
            {
                currentSelectSkillNodeIcon = value;
                foreach (var skillNodeIcon in SkillNodeIcons)
                {
                    skillNodeIcon.SetSelState(skillNodeIcon == currentSelectSkillNodeIcon
                                                  ? NodeSelState.Select
                                                  : NodeSelState.NotActive);
                }

                SkillNodeInfoUnit.SetSkillNode(currentSelectSkillNodeIcon.SkillNode);
            }
        }
        /// <summary>
        /// Wiring happens once here. The pools created below must exist before ShowUI asks the
        /// drawing utility to place icons and lines.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            MapDragLayer.Action_OnBeginDrag = OnBeginDragMapDragLayer;
            MapDragLayer.Action_OnDrag      = OnDraggingMapDragLayer;
            CloseBtn.AddClickOp(OnClickCloseBtn);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickCloseBtn);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopComponent, OnClickCloseBtn);
            AddHotkeyOp(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyOp(HotkeyDefine.RightStick, OnRightStickMovePersistent);

            mapIconPool = new SkillNodeIcon.Pool(WorkshopAreaTrans);

            mapLinePool = new SkillNodeLineUnit.Pool(WorkshopAreaTrans);

            SkillNodeInfoUnit.SetWithR(true);

            SingletonObj<EventHub>.I.OnInputModeChangeTo += OnInputModeChangeTo;
        }

        protected override void Start()
        {
            base.Start();
            // The cursor's screen position is captured once. The cursor stays put while the map
            // slides beneath it, so every gamepad raycast probes this same point.
            var pos = Camera.main.WorldToScreenPoint(CursorObj.transform.position);
            cursorPointEventData = new PointerEventData(EventSystem.current)
            {
                position = pos
            };
        }

        protected override void Update()
        {
            // Each frame the gamepad pan runs only while the stick is held and the mode is
            // Gamepad. The info panel scrolls while scrollDown is set: true gives 1, false gives
            // -1.
            base.Update();
            if (movingMapByGamepad
             && CurInputMode == InputMode.Gamepad)
            {
                MoveSkillNodeMapByDirection(moveDirection);
            }

            if (scrollDown.HasValue
             && SkillNodeInfoUnit.gameObject.activeInHierarchy)
            {
                SkillNodeInfoUnit.ManualScroll(scrollDown.Value ? 1 : -1);
            }
        }

        public void ShowUI(SkillNode skillNode)
        {
            // The drawing call fills the icon and line lists through the pools and reports how far
            // the map extends left, up and down. The callback hooks each icon's click.
            UISkillWorkshopUtils.DrawSkillNodeMap(this, skillNode, false,
                                                  out var leftMax,
                                                  out var upMax, out var downMax,
                                                  SetSkillNodeUnitEvent);
            //控制进入的时候,只显示右边的RectTransform
            var workShopWidth = (leftMax + 1) * UISkillWorkshopUtils.MapNodeGapX;
            // The width spans leftMax+1 columns. For example, leftMax 3 with a gap of 100 gives
            // 400.
            var halfHeight    = WorkshopAreaViewTrans.rect.height / 2;
            WorkshopAreaTrans.sizeDelta = new Vector2(workShopWidth, WorkshopAreaTrans.sizeDelta.y);

            // With width 400, gap 100 and a view width of 800, x is clamped to the range -300 to
            // 300. Vertically, with upMax 2, gapY 80 and halfHeight 200, the top limit is
            // 160-40+200=320. The bottom limit mirrors this using downMax.
            RectLimit = (UISkillWorkshopUtils.MapNodeGapX - workShopWidth,
                         WorkshopAreaViewTrans.rect.width / 2 - UISkillWorkshopUtils.MapNodeGapX,
                         Math.Abs(upMax) * UISkillWorkshopUtils.MapNodeGapY - UISkillWorkshopUtils.MapNodeGapY * 0.5f +
                         halfHeight,
                         -(Math.Abs(downMax) * UISkillWorkshopUtils.MapNodeGapY - UISkillWorkshopUtils.MapNodeGapY * 0.5f +
                           halfHeight));
            // Starts at the origin, passed through the clamp so it still respects the new limits.
            SetSkillNodeMapAnchoredPosition(Vector3.zero);

            // OnInputModeChangeTo returns early while the object is inactive, so this resync only
            // takes effect if the panel is already active.
            OnInputModeChangeTo(CustomInputManager.Instance.CurInputMode);

            // Find returns null if no drawn icon carries the requested node.
            CurrentSelectSkillNodeIcon = SkillNodeIcons.Find(icon => icon.SkillNode == skillNode);
        }


        #region 事件

        private void OnBeginDragMapDragLayer(Vector2 v2)
        {
            startDragMapPos    = v2;
            startMapPosition   = WorkshopAreaTrans.anchoredPosition;
        }


        private void OnDraggingMapDragLayer(Vector2 v2)
        {
            var aimPos = v2 - startDragMapPos;
            // Converts a screen-pixel delta into a 960x540 reference space. For example, a
            // 192-pixel drag on a 1920-wide screen moves the map 96 units.
            aimPos = new Vector2(aimPos.x / Screen.width  * 960,
                                 aimPos.y / Screen.height * 540);
            SetSkillNodeMapAnchoredPosition(startMapPosition + aimPos);
            // The baseline is reset after every step, so each call applies only the incremental
            // delta. Because the clamped position becomes the new base, dragging past a limit does
            // not build up hidden offset.
            startDragMapPos    = v2;
            startMapPosition   = WorkshopAreaTrans.anchoredPosition;
        }


        /// <summary>
        /// Each axis is clamped separately, so the map can still slide along one axis while pinned
        /// on the other.
        /// </summary>
        private void SetSkillNodeMapAnchoredPosition(Vector3 position)
        {
            if (position.x < RectLimit.Item1)
            {
                position.x = RectLimit.Item1;
            }

            if (position.x > RectLimit.Item2)
            {
                position.x = RectLimit.Item2;
            }

            if (position.y > RectLimit.Item3)
            {
                position.y = RectLimit.Item3;
            }

            if (position.y < RectLimit.Item4)
            {
                position.y = RectLimit.Item4;
            }

            WorkshopAreaTrans.anchoredPosition = position;
        }
        #endregion

        private Vector2 startDragMapPos;
        private Vector2 startMapPosition;
        private bool    movingMapByGamepad;
        private Vector2 moveDirection;

        private void OnDirectionMove(Vector2 v2)
        {
            if (v2 == Vector2.zero)
            {
                StopGamepadMoveMap();
            }
            else
            {
                SetGamepadMoveMap(v2);
            }
        }

        private void SetGamepadMoveMap(Vector2 v2)
        {
            movingMapByGamepad = true;
            // The direction is negated so the map moves against the stick. This makes the fixed
            // cursor appear to travel the way the stick points.
            moveDirection      = -v2;
            CursorObj.SetActive(true);
        }

        private void StopGamepadMoveMap()
        {
            movingMapByGamepad = false;
            CursorObj.SetActive(false);
        }

        PointerEventData cursorPointEventData;


        /// <summary>
        /// Distance is speed times frame time. At 300 and 0.016 seconds, full tilt moves about 4.8
        /// units per frame.
        /// </summary>
        private void MoveSkillNodeMapByDirection(Vector2 v2)
        {
            var aimPos = WorkshopAreaTrans.anchoredPosition;

            SetSkillNodeMapAnchoredPosition(
                aimPos + gamepadMoveSpeed * Time.deltaTime * v2);

            var isOnSelectSkillNodeIcon = false;
            var results                 = new List<RaycastResult>();
            // The first raycast hit whose parent chain has a SkillNodeIcon decides the outcome.
            // Later hits are ignored.
            EventSystem.current.RaycastAll(cursorPointEventData, results);
            foreach (var raycastResult in results)
            {
                var skillNodeIcon = raycastResult.gameObject.GetComponentInParent<SkillNodeIcon>();
                {
                    if (skillNodeIcon != null)
                    {
                        isOnSelectSkillNodeIcon = true;
                        // While the cursor stays over icons, continueInSelecting stops the
                        // selection being reassigned every frame. It clears only after a frame
                        // with no icon under the cursor.
                        if (continueInSelecting)
                        {
                            break;
                        }

                        continueInSelecting    = true;
                        CurrentSelectSkillNodeIcon = skillNodeIcon;
                        break;
                    }
                }
            }

            if (!isOnSelectSkillNodeIcon)
            {
                continueInSelecting = false;
            }
        }

        private bool           continueInSelecting;
        private InputMode      CurInputMode;
        private bool?          scrollDown;

        private void SetSkillNodeUnitEvent(SkillNodeIcon nodeIcon)
        {
            nodeIcon.Action_OnClickIconBtn = OnClickSkillNodeUnit;
        }

        private void OnClickSkillNodeUnit(SkillNodeIcon nodeIcon)
        {
            CurrentSelectSkillNodeIcon = nodeIcon;
        }

        private void OnInputModeChangeTo(InputMode mode)
        {
            // Changes that arrive while hidden are dropped, which leaves CurInputMode and the
            // hotkey hints stale until ShowUI resyncs them.
            if (!gameObject.activeInHierarchy) return;

            CurInputMode = mode;
            KbHotkeyObj.SetActive(mode == InputMode.Keyboard);
            PadHotkeyObj.SetActive(mode == InputMode.Gamepad);
        }

        private void OnClickCloseBtn()
        {
            CloseUI();
        }

        private void OnRightStickMovePersistent(Vector2 v2)
        {
            // A threshold of ±0.5 acts as a deadzone. Anything inside it releases both scroll
            // directions.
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
        /// <summary>
        /// scrollDown is true for down, false for up and null for stopped. A release clears it only
        /// if it matches that direction, so releasing one direction never cancels the other.
        /// </summary>
        private void OnScrollDown(bool b)
        {
            if (b)
            {
                scrollDown = true;
            }
            else
            {
                if (scrollDown is { } && scrollDown.Value)
                    scrollDown = null;
            }
        }

        /// <summary>
        /// This mirrors OnScrollDown: pressing sets false, and a release clears only a pending
        /// upward scroll.
        /// </summary>
        private void OnScrollUp(bool b)
        {
            if (b)
            {
                scrollDown = false;
            }
            else
            {
                if (scrollDown is { } && !scrollDown.Value)
                    scrollDown = null;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribing keeps the hub from calling back into a destroyed object.
            SingletonObj<EventHub>.I.OnInputModeChangeTo -= OnInputModeChangeTo;
        }
    }
}
