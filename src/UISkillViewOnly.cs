/*
 * Shows a read-only skill node map for one of the player's brains, chosen by index. Each redraw
 * asks UISkillWorkshopUtils to fill this class's icon, slot and line lists from pools parented
 * under WorkshopAreaTrans, then computes pan limits and frame offsets from the map extents. The
 * map pans by mouse drag or by gamepad stick; every move is clamped, redraws lines and scrolls the
 * background UVs. Selection is shared state: either one icon or one slot is current, and setting
 * one clears the other and updates highlights and the info panel. Input mode events swap keyboard
 * and gamepad tips and reselect the icon nearest the view centre.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.InputSystem;
using Random = UnityEngine.Random;

namespace Dradavio
{
/// <summary>
/// 念构的纯查看版UI，Q开始查看由设计表定义的脑上的技能
/// </summary>
public class UISkillViewOnly : UIMain, IDrawSkillNodeMap
{
#region Serialized Fields
 /// <summary>
 /// 所有节点单元共用的根节点
 /// </summary>
 [SerializeField]
 private RectTransform BrainTrans;
 /// <summary>
 /// 确保画布大小覆盖UIMainView左边
 /// </summary>
 [SerializeField]
 private MapDragLayer MapDragLayer;
 /// <summary>
 /// WorkshopAreaViewTrans is the fixed viewport used for centre and limit maths; WorkshopAreaTrans
 /// is the content whose anchoredPosition is panned.
 /// </summary>
 [SerializeField]
 private RectTransform WorkshopAreaViewTrans;
 [SerializeField]
 private RectTransform WorkshopAreaTrans;
 [SerializeField]
 private RectTransform PoolTrans;
 [SerializeField]
 private GameObject CursorObj;
 [SerializeField]
 private BrainNodeUnit BrainUnit;
 /// <summary>
 /// Units per second; MoveSkillNodeMapByDirection multiplies it by Time.deltaTime and the stick
 /// vector.
 /// </summary>
 [SerializeField]
 [DisplayName("手柄移动速度")]
 private float gamepadMoveSpeed = 200f;
 // 背景图
 [SerializeField]
 private RawImage AreaTopImg;
 [SerializeField]
 private RawImage AreaBotImg;
 [SerializeField]
 private RawImage AreaBgImg;
 [SerializeField]
 private SkillNodeInfoUnit SkillNodeInfoUnit;
 [SerializeField]
 private GameObject[] SwitchBrainHotkeyObjs;
 [SerializeField]
 private Button ShowDetailBtn;
 [SerializeField]
 private Button HideDetailBtn;
 [SerializeField]
 private Button CloseBtn;
 [SerializeField]
 private GameObject KBLeftTipObj;
 [SerializeField]
 private GameObject KBRightTipObj;
 [SerializeField]
 private GameObject PadLeftTipObj;
 [SerializeField]
 private GameObject PadRightTipObj;
 [SerializeField]
 private WorkshopOpTip KBShowDetailTip;
 [SerializeField]
 private WorkshopOpTip KBHideDetailTip;
 [SerializeField]
 private WorkshopOpTip PadShowDetailTip;
 [SerializeField]
 private WorkshopOpTip PadHideDetailTip;
#endregion

#region General
 private Player Player => Player.GetPlayer();
 /// <summary>
 /// Only updated while the panel is active, so ShowUI re-reads the current mode from
 /// CustomInputManager.
 /// </summary>
 private InputMode CurInputMode;
 private BrainPageIcon[] BrainPageIcons;
 // 将游戏中UI投射到CursorObj
 private PointerEventData CursorPointEventData;
 /// <summary>
 /// Texture size in pixels, used to turn the map offset into a UV offset.
 /// </summary>
 Vector2 areaBgSize;
 #endregion

#region Map
 /// <summary>
 /// 当前选中的节点icon
 /// </summary>
 private SkillNodeIcon curSkillNodeIcon;
 /// <summary>
 /// 当前选中的插槽
 /// </summary>
 private SkillNodeSlotUnit curSkillNodeSlotUnit;
 public List<SkillNodeIcon> SkillNodeIcons { get; } = new();
 public List<SkillNodeSlotUnit> SkillNodeSlotUnits { get; } = new();
 public List<SkillNodeLineUnit> SkillNodeLineUnits { get; } = new();
 /// <summary>
 /// The setter reads value.SkillNode, so it expects a non-null icon; it also clears the slot
 /// selection and resets all slot highlights.
 /// </summary>
 private SkillNodeIcon CurSkillNodeIcon
 {
  get => curSkillNodeIcon;
  set
  {
   curSkillNodeIcon = value;
   curSkillNodeSlotUnit = null;
   ShowNodeInfoIfActive(curSkillNodeIcon.SkillNode);
   foreach (var nu1 in SkillNodeIcons)
   {
    if (nu1 == curSkillNodeIcon)
     nu1.SetSelState(NodeSelState.Selected);
    else
     nu1.SetSelState(NodeSelState.Default);
   }
   foreach (var nu2 in SkillNodeSlotUnits)
   {
    nu2.SetSelState(NodeSelState.Default);
   }
  }
 }
 /// <summary>
 /// Mirror of CurSkillNodeIcon: the info panel shows the parent node of the slot's empty node, and
 /// all icons are reset to Default.
 /// </summary>
 private SkillNodeSlotUnit CurSkillNodeSlotUnit
 {
  get => curSkillNodeSlotUnit;
  set
  {
   curSkillNodeSlotUnit = value;
   curSkillNodeIcon = null;
   ShowNodeInfoIfActive(curSkillNodeSlotUnit.EmptyNode.ParentNode);
   foreach (var nu1 in SkillNodeIcons)
   {
    nu1.SetSelState(NodeSelState.Default);
   }
   foreach (var nu2 in SkillNodeSlotUnits)
   {
    if (nu2 == curSkillNodeSlotUnit)
     nu2.SetSelState(NodeSelState.Selected);
    else
     nu2.SetSelState(NodeSelState.Default);
   }
  }
 }

 private BrainNode BrainNode;
 int SkillIndex;
 Vector2 startDragMapPos;
 Vector2 startMapPosition;
 /// <summary>
 /// Bounds for WorkshopAreaTrans.anchoredPosition, rebuilt by ShowSkillWorkshop for each drawn
 /// brain.
 /// </summary>
 private (float minX, float maxX, float maxY, float minY) RectLimit;
 /// <summary>
 /// Vertical offsets added to the map's y so the top and bottom frame images follow the map
 /// vertically.
 /// </summary>
 private float TopFrameOffset;
 private float BottomFrameOffset;
 private SkillNodeIcon.Pool mapIconPool;
 private SkillNodeSlotUnit.Pool mapSlotPool;
 private SkillNodeLineUnit.Pool mapLinePool;
 // 摇杆控制移动地图的状态和方向
 bool movingMapByGamepad = false;
 Vector2 moveDirection;
 // 手柄移动地图的状态下，光标经过节点时自动选中
 bool continueInSelecting;
 // 右摇杆输入状态
 bool? scrollDown;
#endregion

 protected override void Awake()
 {
  base.Awake();
  SkillNodeInfoUnit.UpdateHighlight(false);
  SkillNodeInfoUnit.SetWithR(true);

  // Icons are indexed in hierarchy order; that index comes back through OnClickBrainIcon and must
  // match Player.Brains.
  BrainPageIcons = BrainTrans.GetComponentsInChildren<BrainPageIcon>();
  for (int i = 0; i < BrainPageIcons.Length; i++)
  {
   BrainPageIcon icon = BrainPageIcons[i];
   icon.SetIndex(i);
   icon.Action_OnClickBrainIcon = OnClickBrainIcon;
  }

  MapDragLayer.Action_OnBeginDrag = OnBeginDragMapDragLayer;
  MapDragLayer.Action_OnDrag = OnDraggingMapDragLayer;
  areaBgSize = new(AreaBgImg.texture.width, AreaBgImg.texture.height);

  AddHotkeyOp(HotkeyDefine.DirectionMove, OnDirectionMoveOnMap);
  AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopLT, OnSkillWorkShopLT);
  AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopRT, OnSkillWorkShopRT);
  AddHotkeyOp(HotkeyDefine.RightStick, OnRightStickMovePersistent);
  AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickEscape);
  AddHotkeyButtonOp(HotkeyDefine.Detail, OnClickDetail);
  ShowDetailBtn.AddClickOp(OnClickDetail);
  HideDetailBtn.AddClickOp(OnClickDetail);
  CloseBtn.AddClickOp(OnClickEscape);

  SingletonObj<EventHub>.I.OnInputModeChangeTo += OnInputModeChangeTo;
  SingletonObj<EventHub>.I.OnScreenResolutionChanged += OnScreenResolutionChanged;
  // Pools are parented under the panned content, so pooled units move with the map without extra
  // work.
  mapIconPool = new SkillNodeIcon.Pool(WorkshopAreaTrans);
  mapSlotPool = new SkillNodeSlotUnit.Pool(WorkshopAreaTrans);
  mapLinePool = new SkillNodeLineUnit.Pool(WorkshopAreaTrans);
 }

 protected override void Start()
 {
  base.Start();
  // 在CursorObj处放入虚拟光标
  var screenPoint = Camera.main.WorldToScreenPoint(CursorObj.transform.position);
  CursorPointEventData = new PointerEventData(EventSystem.current)
  {
   position = screenPoint
  };
 }

 protected override void Update()
 {
  base.Update();
  // The stick direction is stored by SetGamepadMoveMap and applied every frame until a zero vector
  // stops it.
  if (movingMapByGamepad && CurInputMode == InputMode.Gamepad)
  {
   MoveSkillNodeMapByDirection(moveDirection);
  }

  // Scrolling continues for as long as the stick is held past the threshold.
  if(scrollDown != null && SkillNodeInfoUnit.gameObject.activeSelf)
  {
   SkillNodeInfoUnit.ManualScroll(scrollDown.Value ? 1f : -1f);
  }
 }

 protected override void OnDestroy()
 {
  SingletonObj<EventHub>.I.OnInputModeChangeTo -= OnInputModeChangeTo;
  SingletonObj<EventHub>.I.OnScreenResolutionChanged -= OnScreenResolutionChanged;
  base.OnDestroy();
 }

 public void ShowUI()
 {
  movingMapByGamepad = false;
  // Opening always starts from the first brain.
  SkillIndex = 0;
  CursorObj.SetActive(false);
  ResetCursorPointEventData();
  ShowUIInternal();
  // Applies tips and the initial centre selection even if the input mode did not change while the
  // panel was hidden.
  OnInputModeChangeTo(CustomInputManager.Instance.CurInputMode);
 }

 private void ShowUIInternal()
 {
  // false keeps the current map position when the panel reopens.
  ShowBrain(false);
  ShowSkillWorkshop();
 }

 private void ShowBrain(bool resetMapPos)
 {
  // Requires Player.Brains to hold an entry at SkillIndex.
  BrainNode = Player.Brains[SkillIndex];
  for (int i = 0; i < BrainPageIcons.Length; i++)
  {
   var icon = BrainPageIcons[i];
   // Page icons beyond the number of brains are hidden.
   var active = i < Player.Brains.Count;
   icon.gameObject.SetActive(active);
   if(active)
   {
    icon.ShowData(Player.Brains[i]);
    icon.UpdateHighlight(i == SkillIndex);
   }
  }

  if (resetMapPos)
   SetMapAnchoredPosition(Vector2.zero);
 }

 private void OnClickBrainIcon(int i)
 {
  this.SkillIndex = i;
  ShowBrain(true);
  ShowSkillWorkshop();
 }

 private void ShowSkillWorkshop()
 {
  // The out values are map extents in grid steps, and the callback wires clicks on each drawn
  // icon; content width is (maxRight + 1) columns.
  UISkillWorkshopUtils.DrawSkillNodeMap(this, BrainNode, true, out var maxRight, out var maxDown, out var maxUp, SetSkillNodeUnitEvent);
  var rightX = (maxRight + 1) * UISkillWorkshopUtils.MapNodeGapX;
  var halfRectHeight = WorkshopAreaViewTrans.rect.height / 2;
  WorkshopAreaTrans.sizeDelta = new(rightX, WorkshopAreaTrans.sizeDelta.y);

  // Example: with MapNodeGapX 100 and maxRight 4, rightX is 500 and minX is -400, so the map can
  // slide left until the last column is one gap from the left edge; the y limits add half the view
  // height to the row extent minus 1.5 rows.
  RectLimit = (
      minX: UISkillWorkshopUtils.MapNodeGapX - rightX,
      maxX: WorkshopAreaViewTrans.rect.width / 2 - UISkillWorkshopUtils.MapNodeGapX - 80f,
      maxY: Math.Abs(maxDown) * UISkillWorkshopUtils.MapNodeGapY - UISkillWorkshopUtils.MapNodeGapY * 1.5f + halfRectHeight,
      minY: -(Math.Abs(maxUp) * UISkillWorkshopUtils.MapNodeGapY - UISkillWorkshopUtils.MapNodeGapY * 1.5f + halfRectHeight));

  // The frames sit 96 units beyond the outermost rows, in opposite directions for top and bottom.
  TopFrameOffset = -(maxUp * UISkillWorkshopUtils.MapNodeGapY - 96f);
  BottomFrameOffset = -(maxDown * UISkillWorkshopUtils.MapNodeGapY + 96f);
  UpdateBgAndFrameUVAccordingToMap();

  for (int i = 0; i < BrainPageIcons.Length; i++)
  {
   // Re-applies the page highlight after the redraw.
   var icon = Highlightable.Get(BrainPageIcons[i]);
   icon.UpdateHighlight(i == SkillIndex);
  }
 }

 private void OnBeginDragMapDragLayer(Vector2 v2)
 {
  startDragMapPos = v2;
  startMapPosition = WorkshopAreaTrans.anchoredPosition;
 }

 private void OnDraggingMapDragLayer(Vector2 v2)
 {
  // 左右是16/9
  var delta = v2 - startDragMapPos;
  // Converts the pixel delta into a 960×540 reference space; on a 1920-wide screen a 100 px drag
  // moves the map 50 units.
  delta = new(delta.x / Screen.width * 960, delta.y / Screen.height * 540);
  SetMapAnchoredPosition(startMapPosition + delta);
  // Re-basing on the clamped position after each step makes a drag back off a limit respond at
  // once instead of first using up the overshoot.
  startDragMapPos = v2;
  startMapPosition = WorkshopAreaTrans.anchoredPosition;
 }

 private void MoveMapAnchoredPosition(Vector2 offset)
 {
  var newPos = WorkshopAreaTrans.anchoredPosition + offset;
  SetMapAnchoredPosition(newPos);
 }

 private void SetMapAnchoredPosition(Vector2 position)
 {
  // X and y are clamped separately, so a move that hits one limit still slides along the other
  // axis.
  if (position.x < RectLimit.minX)
   position.x = RectLimit.minX;
  if (position.x > RectLimit.maxX)
   position.x = RectLimit.maxX;
  if (position.y > RectLimit.maxY)
   position.y = RectLimit.maxY;
  if (position.y < RectLimit.minY)
   position.y = RectLimit.minY;

  WorkshopAreaTrans.anchoredPosition = position;
  // Lines are refreshed after every move.
  foreach (var line in SkillNodeLineUnits)
  {
   line.UpdateOnUI();
  }

  UpdateBgAndFrameUVAccordingToMap();
 }

 private void UpdateBgAndFrameUVAccordingToMap()
 {
  var mapPos = WorkshopAreaTrans.anchoredPosition;
  // The UV offset is the negated map position over the texture size; a map x of -256 on a 512-wide
  // texture shifts u by 0.5. A width and height of 2 tile the texture twice.
  AreaBgImg.uvRect = new(-mapPos.x / areaBgSize.x, -mapPos.y / areaBgSize.y, 2, 2);
  // The frames scroll only horizontally by UV; their vertical tracking is done by anchoredPosition
  // below.
  AreaTopImg.uvRect = new(-mapPos.x / areaBgSize.x, 0, 2, 1);
  AreaBotImg.uvRect = new(-mapPos.x / areaBgSize.x, 0, 2, 1);

  AreaTopImg.rectTransform.anchoredPosition = new(0, mapPos.y + TopFrameOffset);
  AreaBotImg.rectTransform.anchoredPosition = new(0, mapPos.y + BottomFrameOffset);
 }

 /// <summary>
 /// Never assigned here, so it keeps the enum's default value.
 /// </summary>
 public DrawMapMode DrawMapMode { get; }
 public BrainNodeUnit BrainNodeUnit => BrainUnit;
 public SkillNodeIcon.Pool MapIconPool => mapIconPool;
 public SkillNodeSlotUnit.Pool MapSlotPool => mapSlotPool;
 public SkillNodeLineUnit.Pool MapLinePool => mapLinePool;

 private void SetSkillNodeUnitEvent(SkillNodeIcon nodeUnit)
 {
  nodeUnit.Action_OnClickIconBtn = OnClickSkillNodeUnit;
 }

 private void OnClickSkillNodeUnit(SkillNodeIcon nodeUnit)
 {
  CurSkillNodeIcon = nodeUnit;
 }

 private void RefreshNodeInfoIfActive()
 {
  if(SkillNodeInfoUnit.gameObject.activeSelf)
  {
   SkillNodeInfoUnit.Refresh();
  }
 }

 /// <summary>
 /// Selection only updates the panel if it is already open; it never opens it.
 /// </summary>
 private void ShowNodeInfoIfActive(SkillNode node)
 {
  if (SkillNodeInfoUnit.gameObject.activeSelf)
  {
   ShowNodeInfo(node);
  }
 }

 private void HideNodeInfo()
 {
  SkillNodeInfoUnit.gameObject.SetActive(false);
  RefreshTip();
 }

 private void ShowNodeInfo(SkillNode node)
 {
  // A null node is ignored here, while ShowEmptyNodeInfo passes null straight to the panel.
  if (node == null)
   return;
  ShowNodeInfoAndRefreshOps(node);
 }

 private void ShowNodeInfoAndRefreshOps(SkillNode node)
 {
  SkillNodeInfoUnit.gameObject.SetActive(true);
  SkillNodeInfoUnit.SetSkillNode(node);
  RefreshTip();
 }

 private void ShowEmptyNodeInfo()
 {
  this.ShowNodeInfoAndRefreshOps(null);
 }

 private void RefreshTip()
 {
  // Each tip offers the opposite action: show while the panel is hidden, hide while it is open.
  var showInfo = SkillNodeInfoUnit.gameObject.activeSelf;
  KBShowDetailTip.gameObject.SetActive(!showInfo);
  KBHideDetailTip.gameObject.SetActive(showInfo);
  PadShowDetailTip.gameObject.SetActive(!showInfo);
  PadHideDetailTip.gameObject.SetActive(showInfo);
 }

 private void ResetCursorPointEventData()
 {
  var screenPoint = Camera.main.WorldToScreenPoint(CursorObj.transform.position);
  CursorPointEventData = new PointerEventData(EventSystem.current)
  {
   position = screenPoint
  };
 }

 /// <summary>
 /// 根据光标选中节点
 /// </summary>
 private void MoveSkillNodeMapByDirection(Vector2 v2)
 {
  // The map is moved first, then the UI under the fixed virtual cursor is raycast.
  var mapPos = WorkshopAreaTrans.anchoredPosition;
  SetMapAnchoredPosition(mapPos + gamepadMoveSpeed * Time.deltaTime * v2);

  var inNode = false;
  List <RaycastResult> results = new();
  EventSystem.current.RaycastAll(CursorPointEventData, results);
  foreach (var itr in results)
  {
   var uiSkillNodeUnit = itr.gameObject.GetComponentInParent<SkillNodeIcon>();
   if (uiSkillNodeUnit != null)
   {
    // A brain icon under the cursor ends the search without setting inNode, so the selection latch
    // is released.
    if(uiSkillNodeUnit.SkillNode is BrainNode)
    {
     break;
    }
    inNode = true;
    // The latch selects a node once on entry; moving straight onto a touching node keeps the old
    // selection until the cursor crosses empty space.
    if (continueInSelecting)
    {
     break;
    }
    else
    {
     continueInSelecting = true;
    }
    CurSkillNodeIcon = uiSkillNodeUnit;
    break;
   }
  }
  if(!inNode)
  {
   continueInSelecting = false;
  }
 }

 private void OnDirectionMoveOnMap(Vector2 v2)
 {
  if (v2 != Vector2.zero)
  {
   SetGamepadMoveMap(v2);
  }
  else
  {
   StopGamepadMoveMap();
  }
 }

 private void SetGamepadMoveMap(Vector2 v2)
 {
  movingMapByGamepad = true;
  // Negated so that pushing the stick right moves the map left and the cursor appears to travel
  // right across it.
  moveDirection = -v2;
  CursorObj.SetActive(true);
 }

 private void StopGamepadMoveMap()
 {
  movingMapByGamepad = false;
  CursorObj.SetActive(false);
 }

 private void OnSkillWorkShopLT()
 {
  var count =  Player.GetPlayer().Brains.Count;
  // Wraps backwards: index 0 with 3 brains gives (0 + 3 - 1) % 3 = 2. Needs at least one brain.
  this.SkillIndex = (SkillIndex + count - 1) % count;
  ShowBrain(true);
  ShowSkillWorkshop();
 }

 private void OnSkillWorkShopRT()
 {
  this.SkillIndex = (SkillIndex + 1) % Player.GetPlayer().Brains.Count;
  ShowBrain(true);
  ShowSkillWorkshop();
 }

 private void OnRightStickMovePersistent(Vector2 v2)
 {
  // 0.5 acts as a dead zone; up sets scrollDown to false, i.e. scroll -1.
  if (v2.y > .5f)
  {
   OnScrollUp(true);
   return;
  }
  if (v2.y < -.5f)
  {
   OnScrollDown(true);
   return;
  }
  OnScrollUp(false);
  OnScrollDown(false);
 }

 /// <summary>
 /// Release only clears the state it owns, so clearing down never cancels an active up scroll.
 /// </summary>
 private void OnScrollDown(bool b)
 {
  if(b)
   scrollDown = true;
  else
  {
   if (scrollDown != null && scrollDown.Value)
    scrollDown = null;
  }
 }

 private void OnScrollUp(bool b)
 {
  if (b)
   scrollDown = false;
  else
  {
   if (scrollDown != null && !scrollDown.Value)
    scrollDown = null;
  }
 }

 private void OnInputModeChangeTo(InputMode mode)
 {
  // Ignored while inactive; ShowUI re-applies the mode on open.
  if (!gameObject.activeInHierarchy)
   return;
  CurInputMode = mode;
  SetSwitchBrainHotkeyObjs(mode == InputMode.Gamepad);
  KBLeftTipObj.SetActive(mode == InputMode.Keyboard);
  KBRightTipObj.SetActive(mode == InputMode.Keyboard);
  PadLeftTipObj.SetActive(mode == InputMode.Gamepad);
  PadRightTipObj.SetActive(mode == InputMode.Gamepad);

  // Unlike FindCenterNodeOrSlot, this search also includes the brain icon.
  var centerNode = FindCenterNode();
  if (centerNode != null)
   CurSkillNodeIcon = centerNode;
  else
   ShowNodeInfoIfActive(BrainNode);
 }

 private void SetSwitchBrainHotkeyObjs(bool show)
 {
  foreach (var go in SwitchBrainHotkeyObjs)
   go.SetActive(show);
 }

 /// <summary>
 /// 优先找节点
 /// </summary>
 private void FindCenterNodeOrSlot(out SkillNodeIcon nodeUnit, out SkillNodeSlotUnit slotUnit)
 {
  nodeUnit = null;
  slotUnit = null;
  // Brain icons get double.MaxValue so any other icon ranks first; on equal distance the slot is
  // returned, not the node.
  var result = SkillNodeIcons.OrderBy(nu => nu.SkillNode is BrainNode? double.MaxValue : DistanceFromViewCenter(nu.transform)).FirstOrDefault();
  var resultSlot = SkillNodeSlotUnits.OrderBy(su => DistanceFromViewCenter(su.transform)).FirstOrDefault();
  if(result == null)
  {
   slotUnit = resultSlot;
   return;
  }
  if(resultSlot == null)
  {
   nodeUnit = result;
   return;
  }
  if(DistanceFromViewCenter(resultSlot.transform) > DistanceFromViewCenter(result.transform))
  {
   nodeUnit = result;
   return;
  }
  slotUnit = resultSlot;
 }

 private SkillNodeIcon FindCenterNode()
 {
  var result = SkillNodeIcons.OrderBy(nu => DistanceFromViewCenter(nu.transform));
  // An empty list returns null, so OnInputModeChangeTo falls back to showing the brain node's
  // info.
  if (result.Count() == 0)
   return null;
  return result.FirstOrDefault();
 }

 private double DistanceFromViewCenter(Transform transform)
 {
  // Returns the squared distance (ordering needs no root) from x = half the view width, y = 0.
  // Example: local (300, 50), map (-100, 0), view width 400 gives x 0, y 50, result 2500.
  var posOnWorkshopView = transform.localPosition + (Vector3)WorkshopAreaTrans.anchoredPosition;
  var x = posOnWorkshopView.x - WorkshopAreaViewTrans.rect.width / 2;
  var y = posOnWorkshopView.y;
  return x * x + y * y;
 }

 private void OnScreenResolutionChanged()
 {
  if (!gameObject.activeInHierarchy)
   return;
  // The cursor's world position maps to a new screen point after a resolution change.
  ResetCursorPointEventData();
 }

 private void OnClickEscape()
 {
  CloseUI();
 }

 private void OnClickDetail()
 {
  // Acts as a toggle for both the button and the hotkey.
  if (SkillNodeInfoUnit.gameObject.activeSelf)
  {
   HideNodeInfo();
  }
  else
  {
   // After a slot is selected the icon is null, so the brain node's info is shown instead.
   if (CurSkillNodeIcon != null)
   {
    ShowNodeInfo(CurSkillNodeIcon.SkillNode); 
   }
   else
   {
    ShowNodeInfo(BrainNode);
   }
  }
 }
}
}
