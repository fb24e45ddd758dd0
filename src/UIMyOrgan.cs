/*
 * Runs a screen where the player picks one of their brains, sees its skill-node tree as a pannable
 * map, and browses an inventory of single skill nodes and node components beside it. Opening
 * rebuilds the brain tabs, redraws the map through UISkillWorkshopUtils.DrawSkillNodeMap, refills
 * both inventory tabs from pools, and clears every selection mark. Each click handler follows one
 * pattern: set CurSelNode, reset all marks, then tint map icons by replaceability and empty slots
 * by connectability. Dragging pans the map inside RectLimit, which is derived from the drawn map's
 * extents, and the background and frame images follow the pan through their UVs and positions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vector2 = UnityEngine.Vector2;
using Random = UnityEngine.Random;
using DG.Tweening;
using static Dradavio.AddressableExt;
using static UnityEngine.UI.Button;
using static UnityEngine.GraphicsBuffer;
using UnityEngine.Events;

namespace Dradavio
{
	/// <summary>
	/// Implements IDrawSkillNodeMap so the shared map drawer can be handed this object, including
	/// the map pools and the icon, slot and line lists exposed below.
	/// </summary>
	public class UIMyOrgan : UIMain, IDrawSkillNodeMap
	{
		[SerializeField] private RectTransform BrainTrans;		
		[SerializeField] private MapDragLayer MapDragLayer;

		//工坊区域
		[SerializeField] private RectTransform WorkshopAreaViewTrans;
		[SerializeField] private RectTransform WorkshopAreaTrans;
		/// <summary>
		/// This class only reads these three lists, treating them as the current map's contents for
		/// resets, compatibility marks, line refreshes and the centre search.
		/// </summary>
		public List<SkillNodeIcon> SkillNodeIcons { get; } = new List<SkillNodeIcon>();
		public List<SkillNodeSlotUnit> SkillNodeSlotUnits { get; } = new List<SkillNodeSlotUnit>();
		public List<SkillNodeLineUnit> SkillNodeLineUnits { get; } = new List<SkillNodeLineUnit>();

		//背包
		[SerializeField] private ScrollRect IconScroll;
		[SerializeField] private RectTransform IconInventoryTrans;
		[SerializeField] private ScrollRect ComponentScroll;
		[SerializeField] private RectTransform ComponentInventoryTrans;

		[SerializeField] private GameObject SkillNodeInventoryObj;
		[SerializeField] private GameObject ComponentInventoryObj;
		[SerializeField] private Button InventoryUnitBtn;
		[SerializeField] private GameObject InventoryUnitSelObj;
		[SerializeField] private Button InventoryComponentBtn;
		[SerializeField] private GameObject InventoryComponentSelObj;
		
		[SerializeField] private BrainNodeUnit BrainUnit;
		/// <summary>
		/// Each list holds exactly the pooled objects currently fetched for the inventory: the Get
		/// helpers add to it and the Release helpers remove from it.
		/// </summary>
		public readonly List<SkillNodeIcon> InventoryNodeUnits = new List<SkillNodeIcon>();
		public readonly List<NodeComponentUnit> InventoryComponentUnits = new List<NodeComponentUnit>();
		
		//背景
		[SerializeField] private RawImage AreaTopImg;
		[SerializeField] private RawImage AreaBotImg;
		[SerializeField] private RawImage AreaBgImg;

		[SerializeField] private SkillNodeInfoUnit SkillNodeInfoUnit;
		
		[SerializeField] private Button CloseBtn;
		[SerializeField] private Button DetailOnBtn;
		[SerializeField] private Button DetailOffBtn;
		
		[SerializeField] private GameObject CursorObj;
		
		[SerializeField] private GameObject BasedOnSkillNodeObj;
		[SerializeField] private SkillNodeIcon BasedOnSkillNode;

		/// <summary>
		/// A button's index doubles as its InventoryType value (0 is Single, 1 is Component), so
		/// this order must match the enum.
		/// </summary>
		private Button[] inventoryTypeBtns;

		private BrainPageIcon[] BrainPageIcons;
		/// <summary>
		/// Texture size in texels, used to turn map offsets into UV offsets for the background.
		/// </summary>
		private Vector2 areaBgSize;

		private Player Player => Player.GetPlayer();

		private SkillNode curSelNode;
		/// <summary>
		/// Assigning this also refreshes the info panel, but only while the panel is already open.
		/// </summary>
		private SkillNode CurSelNode
		{
			get => curSelNode;
			set
			{
				curSelNode = value;
				ShowNodeInfoIfActive(curSelNode);
			}
		}

		private BrainNode BrainNode;
		/// <summary>
		/// Index into Player.Brains and BrainPageIcons alike. Both ShowUI overloads reset it to 0.
		/// </summary>
		private int SkillIndex;
		
		/// <summary>
		/// Clamp bounds for WorkshopAreaTrans.anchoredPosition. xRight is the lowest allowed x and
		/// xLeft the highest; yTop is the highest allowed y and yBottom the lowest.
		/// </summary>
		private (float xRight, float xLeft, float yTop, float yBottom) RectLimit;
		
		// 地图边界 -> 在MapLimit基础上偏移的大小
		private float TopFrameOffset;
		/// <summary>
		/// Both offsets are added to the map's y position to place the top and bottom frame images.
		/// </summary>
		private float BottomFrameOffset;

		public DrawMapMode DrawMapMode { get; }
		public const int SkillNodeIconXCount = 3;
		public BrainNodeUnit BrainNodeUnit => BrainUnit;
		public SkillNodeIcon.Pool MapIconPool => mapIconPool;
		public SkillNodeSlotUnit.Pool MapSlotPool => mapSlotPool;
		public SkillNodeLineUnit.Pool MapLinePool => mapLinePool;

		#region Awake
		#region Pool
		private SkillNodeIcon.Pool mapIconPool;
		private SkillNodeSlotUnit.Pool mapSlotPool;
		private SkillNodeLineUnit.Pool mapLinePool;
		
		private SkillNodeIcon.Pool inventoryIconPool;
		private NodeComponentUnit.Pool inventoryComponmentUnitPool;
		
		#endregion

		/// <summary>
		/// Creates every pool under its container before anything can be drawn, and wires all
		/// buttons, drag callbacks and hotkeys. The ShowUI overloads rely on this having run.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			mapIconPool = new SkillNodeIcon.Pool(WorkshopAreaTrans);
			mapSlotPool = new SkillNodeSlotUnit.Pool(WorkshopAreaTrans);
			mapLinePool = new SkillNodeLineUnit.Pool(WorkshopAreaTrans);
			
			inventoryIconPool = new SkillNodeIcon.Pool(IconInventoryTrans);
			inventoryComponmentUnitPool = new NodeComponentUnit.Pool(ComponentInventoryTrans);
			
			SkillNodeInfoUnit.UpdateHighlight(false); // 不显示详情的样子
			
			// Page icons are found in child order, and the index given to each one ties it to the
			// brain at the same index in Player.Brains.
			BrainPageIcons = BrainTrans.GetComponentsInChildren<BrainPageIcon>();
			for (var i = 0; i < BrainPageIcons.Length; i++)
			{
				var icon = BrainPageIcons[i];
				icon.SetIndex(i);
				icon.Action_OnClickBrainIcon = OnClickBrainIcon;
			}

			inventoryTypeBtns = new[] { InventoryUnitBtn, InventoryComponentBtn };
			InventoryUnitBtn.SetHighlightSignObj(InventoryUnitSelObj);
			InventoryComponentBtn.SetHighlightSignObj(InventoryComponentSelObj);
			
			for (var i = 0; i < inventoryTypeBtns.Length; i++)
			{
				// Copies the loop variable because the lambda would otherwise capture the single
				// shared `i` and see its final value.
				var index = i;
				inventoryTypeBtns[i].AddClickOp(() =>
				{
					CurInventoryType = (InventoryType)index;
					ShowCurrentInventory();
				});
			}

			MapDragLayer.Action_OnBeginDrag = OnBeginDragMapDragLayer;
			MapDragLayer.Action_OnDrag = OnDraggingMapDragLayer;
			
			// Read once here. AreaBgImg must already have a texture assigned.
			areaBgSize = new Vector2(AreaBgImg.texture.width, AreaBgImg.texture.height);
			
			BrainUnit.Action_OnClickBrainBtn = OnClickBrainBtn;
			BasedOnSkillNode.Action_OnClickIconBtn = OnClickBasedOnSkillNode;
			
			CloseBtn.AddClickOp(ClickCloseBtn);
			DetailOnBtn.AddClickOp(ClickDetailBtn);
			DetailOffBtn.AddClickOp(ClickDetailBtn);
			
			AddHotkeyButtonOp(HotkeyDefine.Escape, ClickCloseBtn);
			AddHotkeyButtonOp(HotkeyDefine.Detail, ClickDetailBtn);
		}
		#endregion
		
		/// <summary>
		/// Order matters here. Drawing and resetting come first so that FindCenterNode searches the
		/// fresh map. The icon nearest the view centre is then selected as if it had been clicked,
		/// and the brain is selected instead only when the map has no icons.
		/// </summary>
		public void ShowUI() // 通用打开方式
		{
			BasedOnSkillNodeObj.SetActive(false);
			
			SkillIndex = 0;
			CursorObj.SetActive(false);
			
			ShowDataInternal();
			
			OnInputModeChangeTo(CustomInputManager.Instance.CurInputMode);

			var nodeIcon = FindCenterNode();
			if (nodeIcon != null)
			{
				OnClickSkillNodeIcon(nodeIcon);
				return;
			}
			ShowBrainSelect();
			// On this fallback path CurSelNode is left as it was, so the info panel is fed
			// BrainNode directly.
			ShowNodeInfoIfActive(BrainNode);
		}
		/// <summary>
		/// Shows the given node in the separate "based on" slot and selects it, so the map and the
		/// slots are tinted against that node straight away.
		/// </summary>
		public void ShowUI(SkillNode basedOn) // 打开部件仓库的样式
		{
			BasedOnSkillNodeObj.SetActive(true);
			BasedOnSkillNode.SetToDefault();
			BasedOnSkillNode.ShowData(basedOn, SkillNodeIcon.Mode.Inventory);
			
			SkillIndex = 0;
			CursorObj.SetActive(false);
			
			ShowDataInternal();
			
			OnInputModeChangeTo(CustomInputManager.Instance.CurInputMode);
			
			OnClickBasedOnSkillNode(BasedOnSkillNode);
		}

		// 显示数据内部细节
		private void ShowDataInternal()
		{
			// Passing false keeps the map position, but the call still sets BrainNode, which
			// ShowSkillWorkshop needs next.
			ShowBrain(false);
			ShowSkillWorkshop();
			ShowSkillNodeInventory();
			
			SetAllStateDefault();
		}
		
		// 统一设为Default状态
		private void SetAllStateDefault()
		{
			SetNodeMapAndInventoryIconDefault();
			
			ShowNodeInfoIfActive(null);
		}

		// 展示Brain的侧边和选中框
		private void ShowBrain(bool resetMapPos)
		{
			// SkillIndex must be a valid index into Player.Brains, or this throws.
			BrainNode = Player.Brains[SkillIndex];
			for (var i = 0; i < BrainPageIcons.Length; i++)
			{
				var brainIcon = BrainPageIcons[i];
				// Surplus tabs are hidden. For example, with 4 page icons and 2 brains, icons 2
				// and 3 are deactivated.
				bool active = i < Player.Brains.Count;
				brainIcon.gameObject.SetActive(active);
				if (active)
				{
					brainIcon.ShowData(Player.Brains[i]);
					brainIcon.UpdateHighlight(i == SkillIndex);
				}
			}

			if (resetMapPos)
			{
				SetMapAnchoredPosition(Vector2.zero);
			}
		}
		
		/// <summary>
		/// Moves the map to the origin and then redraws. That move is clamped with the RectLimit of
		/// the previously drawn map, because ShowSkillWorkshop recomputes RectLimit only
		/// afterwards.
		/// </summary>
		private void OnClickBrainIcon(int i)
		{
			SkillIndex = i;
			ShowBrain(true);
			ShowSkillWorkshop();
		}
		
#region 地图的展示
		private void ShowSkillWorkshop()
		{
			// The outputs are used as grid coordinates: below, each one is multiplied by a node
			// gap size to get UI units.
			UISkillWorkshopUtils.DrawSkillNodeMap(this, BrainNode, true, out float xRight, out float yBottom, out float yTop,
			nodeAction: SetSkillNodeUnitEvent, slotAction: SetSkillNodeSlotUnitEvent);
			
			// For example, if xRight were 4 and MapNodeGapX were 100, the map would be 500 wide.
			float rightIconMaxX = (xRight + 1) * UISkillWorkshopUtils.MapNodeGapX;// 由右向左偏移的最大值

			float halfViewHeight = WorkshopAreaViewTrans.rect.height / 2f;
#pragma warning disable CS0618 // Type or member is obsolete -> 求上下两个Icon的近似Y值差距
            float loosenY = UISkillWorkshopUtils.MapNodeGapY; // 上下为了一行能看见多出来的范围
#pragma warning restore CS0618 // Type or member is obsolete
            // Only the width follows the map's extent; the height keeps its current value.
            WorkshopAreaTrans.sizeDelta = new Vector2(rightIconMaxX, WorkshopAreaTrans.sizeDelta.y);
			
			// Example for the top bound, with yBottom = -3, MapNodeGapY = 80 and a view height of
			// 400: 3*80 - 80*1.5 + 200 = 320. The bottom bound mirrors this using yTop.
			RectLimit = (
				UISkillWorkshopUtils.MapNodeGapX - rightIconMaxX, // 右
				WorkshopAreaViewTrans.rect.width / 2f - UISkillWorkshopUtils.MapNodeGapX - 80f, // 左
				Math.Abs(yBottom) * UISkillWorkshopUtils.MapNodeGapY - loosenY * 1.5f + halfViewHeight, // 上
				-(Math.Abs(yTop) * UISkillWorkshopUtils.MapNodeGapY - loosenY * 1.5f + halfViewHeight)); // 下
			
			// With yTop = 2 and MapNodeGapY = 80, this gives -(160 - 96) = -64.
			TopFrameOffset = -(yTop * UISkillWorkshopUtils.MapNodeGapY - 96);
			BottomFrameOffset = -(yBottom * UISkillWorkshopUtils.MapNodeGapY + 96);

			// Called even without a drag, so the background matches the new map's offsets right
			// away.
			UpdateBgAndFrameUVAccordingToMap();

			for (var i = 0; i < BrainPageIcons.Length; i++)
			{
				Highlightable.Get(BrainPageIcons[i]).UpdateHighlight(i == SkillIndex);
			}
		}
#endregion
#region Inventory的展示
		private void ShowSkillNodeInventory()
		{
			SetInventoryContent(); 
			ShowCurrentInventory();
		}

		/// <summary>
		/// Empties both inventory lists back into their pools, then fetches one object per entry in
		/// the player's inventories. Each object runs Initialize before ShowData and then gets its
		/// click handler.
		/// </summary>
		void SetInventoryContent()
		{
			ReleaseAllInventorySkillNodeIcons();
			ReleaseAllInventoryComponentSetUnits();
			foreach (var skillNode in Player.SkillNodeInventory)
			{
				var icon = GetInventorySkillNodeIcon();
				icon.Initialize();
				icon.ShowData(skillNode, SkillNodeIcon.Mode.Inventory);
				SetSkillNodeIconEvent(icon);
			}
			foreach (var nodeComponent in Player.SkillNodeComponentInventory)
			{
				var unit = GetInventoryComponentSetUnit();
				unit.Initialize();
				unit.ShowData(nodeComponent);
				SetNodeComponentUnitEvent(unit);
			}
		}
		
		public enum InventoryType
		{
			Single,
			Component
		}
		
		/// <summary>
		/// Defaults to Single and is not reset by ShowUI, so the last chosen tab stays selected
		/// when the screen reopens.
		/// </summary>
		private InventoryType CurInventoryType;
		void ShowCurrentInventory()
		{
			SkillNodeInventoryObj.SetActive(CurInventoryType == InventoryType.Single);
			ComponentInventoryObj.SetActive(CurInventoryType == InventoryType.Component);

			for (var i = 0; i < inventoryTypeBtns.Length; i++)
			{
				Highlightable.Get(inventoryTypeBtns[i]).UpdateHighlight(i == (int)CurInventoryType);
			}
		}
#endregion

		private SkillNodeIcon GetInventorySkillNodeIcon()
		{
			var icon = inventoryIconPool.Get();
			InventoryNodeUnits.Add(icon);
			return icon;
		}
		private void ReleaseAllInventorySkillNodeIcons()
		{
			// Iterates a copy because the release helper removes from the same list, and changing
			// a List during foreach throws.
			foreach (var icon in InventoryNodeUnits.ToArray())
			{
				ReleaseInventorySkillNodeIcon(icon);
			}
		}
		private void ReleaseInventorySkillNodeIcon(SkillNodeIcon icon)
		{
			inventoryIconPool.Release(icon);
			InventoryNodeUnits.Remove(icon);
		}
		private NodeComponentUnit GetInventoryComponentSetUnit()
		{
			var unit = inventoryComponmentUnitPool.Get();
			InventoryComponentUnits.Add(unit);
			return unit;
		}
		private void ReleaseAllInventoryComponentSetUnits()
		{
			foreach (var nodeComponentUnit in InventoryComponentUnits.ToArray())
			{
				ReleaseInventoryComponentSetUnit(nodeComponentUnit);
			}
		}
		private void ReleaseInventoryComponentSetUnit(NodeComponentUnit unit)
		{
			inventoryComponmentUnitPool.Release(unit);
			InventoryComponentUnits.Remove(unit);
		}
		/// <summary>
		/// Records the pointer and the map position that later drag deltas are measured from.
		/// </summary>
		private void OnBeginDragMapDragLayer(Vector2 v2)
		{
			startDragMapPos = v2;
			startMapPosition = WorkshopAreaTrans.anchoredPosition;
		}
		private void OnDraggingMapDragLayer(Vector2 v2)
		{
			var deltaV2 = v2 - startDragMapPos;
			// Scales a pixel delta to a 960x540 reference space. On a 1920-wide screen, for
			// example, a 192-pixel move becomes 96 units.
			deltaV2 = new Vector2(deltaV2.x / Screen.width * 960f, deltaV2.y / Screen.height * 540f);
			SetMapAnchoredPosition(startMapPosition + deltaV2);
			
			// Re-anchoring on every event makes each drag step relative to the position after
			// clamping, so reversing at a bound moves the map back immediately.
			startDragMapPos = v2;
			startMapPosition = WorkshopAreaTrans.anchoredPosition;
		}
		private Vector2 startDragMapPos; private Vector2 startMapPosition;
		private void MoveMapAnchoredPosition(Vector2 offset)
		{
			Vector2 to = WorkshopAreaTrans.anchoredPosition + offset;
			SetMapAnchoredPosition(to);
		}
		/// <summary>
		/// Every position change goes through here, so the clamp, the line refresh and the
		/// background sync always run together.
		/// </summary>
		private void SetMapAnchoredPosition(Vector2 position)
		{
			// 边界设定
			if (position.x < RectLimit.xRight)
				position.x = RectLimit.xRight;
			if (position.x > RectLimit.xLeft)
				position.x = RectLimit.xLeft;
			if (position.y > RectLimit.yTop)
				position.y = RectLimit.yTop;
			if (position.y < RectLimit.yBottom)
				position.y = RectLimit.yBottom;

			// The lines are refreshed after the move because they are recomputed from positions on
			// the map.
			WorkshopAreaTrans.anchoredPosition = position;

			// 更新连线的位置
			foreach (var line in SkillNodeLineUnits)
			{
				line.UpdateOnUI();
			}

			UpdateBgAndFrameUVAccordingToMap(); // 跟着地图的偏移动
		}
		void UpdateBgAndFrameUVAccordingToMap()
		{
			var v2 = WorkshopAreaTrans.anchoredPosition;
			// The UV offset is the negated map position divided by texture size: for example, x =
			// -256 with a 512-wide texture gives u = 0.5. A UV width and height of 2 repeat the
			// texture twice across the image.
			AreaBgImg.uvRect = new Rect(-v2.x / areaBgSize.x, -v2.y / areaBgSize.y, 2, 2);
			
			// The top and bottom frames scroll only horizontally through UVs. Their vertical
			// placement follows the map through anchoredPosition plus the frame offsets.
			AreaTopImg.uvRect = new Rect(-v2.x / areaBgSize.x, 0, 2, 1);
			AreaBotImg.uvRect = new Rect(-v2.x / areaBgSize.x, 0, 2, 1);
			AreaTopImg.rectTransform.anchoredPosition = new Vector2(0, v2.y + TopFrameOffset);
			AreaBotImg.rectTransform.anchoredPosition = new Vector2(0, v2.y + BottomFrameOffset);
		}
		/// <summary>
		/// Passed to DrawSkillNodeMap as nodeAction so that every map icon gets this click handler.
		/// </summary>
		private void SetSkillNodeUnitEvent(SkillNodeIcon nodeIcon)
		{
			nodeIcon.Action_OnClickIconBtn = OnClickSkillNodeUnit;
		}
		/// <summary>
		/// Selecting a map node tints the other map icons by replaceability and the slots by
		/// connectability. It then reorders both inventory tabs so that the best replacements come
		/// first.
		/// </summary>
		private void OnClickSkillNodeUnit(SkillNodeIcon nodeIcon)
		{
			CurSelNode = nodeIcon.SkillNode;
			
			SetNodeMapAndInventoryIconDefault();
			nodeIcon.SetSelState(NodeSelState.PositionSelected);
			
			ShowMapSkillNodeReplaceableByNode();
			ShowAvailableSlotToInventory();
			
			SortContentByCurrentNode();
		}
		private void SetSkillNodeSlotUnitEvent( SkillNodeSlotUnit slotUnit)
		{
			slotUnit.Action_OnClickSlotBtn = OnClickSkillNodeSlotUnit;
		}
		/// <summary>
		/// A slot's selection is its EmptyNode. Only the inventory order changes here; no
		/// compatibility tints are applied.
		/// </summary>
		private void OnClickSkillNodeSlotUnit(SkillNodeSlotUnit slotUnit)
		{
			CurSelNode = slotUnit.EmptyNode;
			
			SetNodeMapAndInventoryIconDefault();
			slotUnit.SetSelState(NodeSelState.PositionSelected);
			
			SortContentByCurrentSlot();
		}
		private void SetSkillNodeIconEvent(SkillNodeIcon icon)
		{
			icon.Action_OnClickIconBtn = OnClickSkillNodeIcon;
		}
		/// <summary>
		/// Same marking as a map-icon click, but the inventory order is left unchanged.
		/// </summary>
		private void OnClickSkillNodeIcon(SkillNodeIcon icon)
		{
			CurSelNode = icon.SkillNode;
			
			SetNodeMapAndInventoryIconDefault();
			icon.SetSelState(NodeSelState.PositionSelected);
			
			ShowMapSkillNodeReplaceableByNode();
			ShowAvailableSlotToInventory();
		}
		private void SetNodeComponentUnitEvent(NodeComponentUnit unit)
		{
			unit.Action_OnClickUnitBtn = OnClickNodeComponentUnit;
		}
		/// <summary>
		/// Unlike the other handlers, this does not set a selection state on the clicked unit, and
		/// map icons are tested with the component-specific replace check.
		/// </summary>
		private void OnClickNodeComponentUnit(NodeComponentUnit componentUnit)
		{
			CurSelNode = componentUnit.SkillNode;
			
			SetNodeMapAndInventoryIconDefault();
			ShowMapSkillNodeReplaceableByComponent();
			ShowAvailableSlotToInventory();
		}
		
		//重置仓库和地图选择状态
		private void SetNodeMapAndInventoryIconDefault()
		{
			SetBasedOnDefault();
			SetInventorySkillNodeIconDefault();
			SetMapSkillNodeDefault();
			SetSkillNodeSlotDefault();
			SetNodeComponentUnitDefault();
		}
		
		private void SetBasedOnDefault()
		{
			BasedOnSkillNode.SetSelState(NodeSelState.Default);
		}
		
		private void SetMapSkillNodeDefault()
		{
			foreach (var unit in SkillNodeIcons)
			{
				unit.SetToDefault();
			}
		}
		private void SetInventorySkillNodeIconDefault()
		{
			foreach (var unit in InventoryNodeUnits)
			{
				unit.SetCompatibleState(CompatibleState.Default);
				unit.SetSelState(NodeSelState.Default);
			}
		}
		private void SetSkillNodeSlotDefault()
		{
			foreach (var unit in SkillNodeSlotUnits)
			{
				unit.SetAvailableState(SkillNodeSlotUnit.State.Default);
				unit.SetSelState(NodeSelState.Default);
			}
		}
		private void SetNodeComponentUnitDefault()
		{
			foreach (var unit in InventoryComponentUnits)
			{
				unit.SetCompatibleState(CompatibleState.Default);
			}
		}

		private void ShowBrainSelect()
		{
			BrainNodeUnit.SetSelState(NodeSelState.PositionSelected);
		}

		private void SetBrainDefault()
		{
			BrainNodeUnit.SetSelState(NodeSelState.Default);
		}

		/// <summary>
		/// Asks each slot's parent whether CurSelNode may attach at that slot's child index.
		/// ChildCountLimit still counts as available. CurSelNode must not be null here.
		/// </summary>
		private void ShowAvailableSlotToInventory()
		{
			foreach (var unit in SkillNodeSlotUnits)
			{
				var connectCheck = unit.EmptyNode.ParentNode.CanConnect(CurSelNode, unit.EmptyNode.ChildIndex);
				unit.SetAvailableState(connectCheck switch
				{
					ConnectCheck.Success => SkillNodeSlotUnit.State.Available,
					ConnectCheck.ChildCountLimit => SkillNodeSlotUnit.State.Available,
					_ => SkillNodeSlotUnit.State.Unavailable
				});
			}
		}
		
		private void ShowAvailableSlotToNode()
		{
			foreach (var unit in SkillNodeSlotUnits)
			{
				var connectCheck = unit.EmptyNode.ParentNode.CanConnect(CurSelNode, unit.EmptyNode.ChildIndex, true);
				unit.SetAvailableState(connectCheck switch
				{
					ConnectCheck.Success => SkillNodeSlotUnit.State.Available,
					ConnectCheck.ChildCountLimit => SkillNodeSlotUnit.State.Available,
					_ => SkillNodeSlotUnit.State.Unavailable
				});
			}
		}

		/// <summary>
		/// The icon showing the selected node itself stays neutral. Every other icon is tinted by
		/// whether the selected node can replace it fully (Yes), only by sending it to inventory
		/// (Warning), or not at all (No).
		/// </summary>
		private void ShowMapSkillNodeReplaceableByNode()
		{
			foreach (var iconUnit in SkillNodeIcons)
			{
				if (iconUnit.SkillNode == CurSelNode)
				{
					iconUnit.SetCompatibleState(CompatibleState.Default);
					continue;
				}
				var replaceableCheck = CurSelNode.SkillNodeCanReplace(iconUnit.SkillNode);
				iconUnit.SetCompatibleState(replaceableCheck switch
				{
					ReplaceableCheck.TotallyReplaced => CompatibleState.Yes,
					ReplaceableCheck.ReplacedToInventory => CompatibleState.Warning,
					_ => CompatibleState.No
				});
			}
		}
		/// <summary>
		/// Same as the node version, except that the selected node's own icon is set to None rather
		/// than Default.
		/// </summary>
		private void ShowMapSkillNodeReplaceableByComponent()
		{
			foreach (var iconUnit in SkillNodeIcons)
			{
				if (iconUnit.SkillNode == CurSelNode)
				{
					iconUnit.SetCompatibleState(CompatibleState.None);
					continue;
				}
				var replaceableCheck = CurSelNode.SkillNodeComponentCanReplace(iconUnit.SkillNode);
				iconUnit.SetCompatibleState(replaceableCheck switch
				{
					ReplaceableCheck.TotallyReplaced => CompatibleState.Yes,
					ReplaceableCheck.ReplacedToInventory => CompatibleState.Warning,
					_ => CompatibleState.No
				});
			}
		}

		/// <summary>
		/// Ranks inventory entries by whether they can replace the selected node: 0 for full
		/// replacement, 1 for replacement to inventory, 2 for None, 3 for anything else. LINQ
		/// OrderBy is stable, so ties keep their list order. Sibling indices then apply the order
		/// to the layout.
		/// </summary>
		private void SortContentByCurrentNode()
		{
			var iconRank = InventoryNodeUnits.OrderBy(icon =>
				icon.SkillNode.SkillNodeCanReplace(CurSelNode) switch
				{
					ReplaceableCheck.TotallyReplaced => 0,
                    ReplaceableCheck.ReplacedToInventory => 1,
                    ReplaceableCheck.None => 2,
                    _ => 3
				}).ToArray();
			for (var i = 0; i < iconRank.Length; i++)
			{
				iconRank[i].transform.SetSiblingIndex(i);
			}

			var componentRank = InventoryComponentUnits.OrderBy(c =>
				c.SkillNode.SkillNodeCanReplace(CurSelNode) switch
				{
					ReplaceableCheck.TotallyReplaced => 0,
                    ReplaceableCheck.ReplacedToInventory => 1,
                    ReplaceableCheck.None => 2,
                    _ => 3
				}).ToArray();
			for (var i = 0; i < componentRank.Length; i++)
			{
				componentRank[i].transform.SetSiblingIndex(i);
			}
			// Scrolls back to the top so the best-ranked entries are visible.
			ScrollToHead();
		}
		/// <summary>
		/// CurSelNode must be an EmptyNode here, which the slot click handler guarantees just
		/// before calling. Entries that can connect at that slot (0) are placed before all others
		/// (1).
		/// </summary>
		void SortContentByCurrentSlot()
		{
			EmptyNode curEmptyNode = CurSelNode as EmptyNode;
			var parentNode = curEmptyNode.ParentNode;

			var iconRank = InventoryNodeUnits.OrderBy(icon =>
				parentNode.CanConnect(icon.SkillNode, curEmptyNode.ChildIndex) switch
				{
					ConnectCheck.Success => 0,
					ConnectCheck.ChildCountLimit => 0,
					_ => 1
				}).ToArray();
			for (var i = 0; i < iconRank.Length; i++)
			{
				iconRank[i].transform.SetSiblingIndex(i);
			}

			var componentRank = InventoryComponentUnits.OrderBy(c =>
				parentNode.CanConnect(c.SkillNode, curEmptyNode.ChildIndex) switch
				{
					ConnectCheck.Success => 0,
					ConnectCheck.ChildCountLimit => 0,
					_ => 1
				}).ToArray();
			for (var i = 0; i < componentRank.Length; i++)
			{
				componentRank[i].transform.SetSiblingIndex(i);
			}
			
			ScrollToHead();
		}
		/// <summary>
		/// Sets both tabs' content back to the origin, including the tab that is currently hidden.
		/// </summary>
		private void ScrollToHead()
		{
			IconScroll.content.anchoredPosition = Vector2.zero;

			ComponentScroll.content.anchoredPosition = Vector2.zero;
		}

		private void ShowInventorySkillNodeCanConnectToSlot()
		{
			var emptyUnit = CurSelNode as EmptyNode;
			SkillNode parentNode = emptyUnit.ParentNode;
			int childIndex = emptyUnit.ChildIndex;
			
			foreach (var icon in InventoryNodeUnits)
			{
				var node = icon.SkillNode;
				icon.SetCompatibleState(parentNode.CanConnect(node, childIndex) switch
				{
					ConnectCheck.Success => CompatibleState.Yes,
					ConnectCheck.ChildCountLimit => CompatibleState.Yes,
					_ => CompatibleState.No
				});
			}

			foreach (var componentUnit in InventoryComponentUnits)
			{
				var node = componentUnit.SkillNode;
				componentUnit.SetCompatibleState(parentNode.CanConnect(node, childIndex) switch
				{
					ConnectCheck.Success => CompatibleState.Yes,
					ConnectCheck.ChildCountLimit => CompatibleState.Yes,
					_ => CompatibleState.No
				});
			}
		}
		
		private void ShowSkillNodeIconCompatible()
		{
			foreach (var icon in InventoryNodeUnits)
			{
				var replaceableState = icon.SkillNode.SkillNodeCanReplace(CurSelNode);
				icon.SetCompatibleState(replaceableState switch
				{
					ReplaceableCheck.TotallyReplaced => CompatibleState.Yes,
					ReplaceableCheck.ReplacedToInventory => CompatibleState.Warning,
					_ => CompatibleState.No
				});
			}
		}
		private void ShowSkillNodeComponentCompatible()
		{
			foreach (var icon in InventoryComponentUnits)
			{
				var replaceableState = icon.SkillNode.SkillNodeCanReplace(CurSelNode);
				icon.SetCompatibleState(replaceableState switch
				{
					ReplaceableCheck.TotallyReplaced => CompatibleState.Yes,
					ReplaceableCheck.ReplacedToInventory => CompatibleState.Warning,
					_ => CompatibleState.No
				});
			}
		}
		
		/// <summary>
		/// Only stores the mode; nothing else in this class reads it.
		/// </summary>
		private void OnInputModeChangeTo(InputMode mode)
		{
			CurInputMode = mode;
		}

		private InputMode CurInputMode;

		/// <summary>
		/// An open panel follows selection changes, while a closed panel stays closed.
		/// </summary>
		private void ShowNodeInfoIfActive(SkillNode node)
		{
			if (SkillNodeInfoUnit.gameObject.activeSelf) // 显示详情时
			{
				ShowNodeInfo(node);
			}
		}

		private void HideNodeInfo()
		{
			SkillNodeInfoUnit.gameObject.SetActive(false);
		}

		/// <summary>
		/// Null and EmptyNode selections return without opening the panel, and an open panel keeps
		/// its previous content.
		/// </summary>
		private void ShowNodeInfo(SkillNode node)
		{
			// 两种不用处理的情况
			if (node == null || node is EmptyNode)
			{
				return;
			}

			SkillNodeInfoUnit.gameObject.SetActive(true);
			SkillNodeInfoUnit.SetSkillNode(node);
		}

		/// <summary>
		/// Selects the brain root and marks only its unit. No map or slot tints are applied.
		/// </summary>
		private void OnClickBrainBtn(BrainNodeUnit unit)
		{
			CurSelNode = unit.BrainNode;
			SetNodeMapAndInventoryIconDefault();
			ShowBrainSelect();
		}
		
		private void OnClickBasedOnSkillNode(SkillNodeIcon icon)
		{
			CurSelNode = icon.SkillNode;
			SetNodeMapAndInventoryIconDefault();
			icon.SetSelState(NodeSelState.PositionSelected);
			
			ShowMapSkillNodeReplaceableByNode();
			ShowAvailableSlotToInventory();
		}

		private void ClickCloseBtn()
		{
			CloseUI();
		}
		/// <summary>
		/// Toggles the panel. When opening, it uses the current selection, so nothing opens if that
		/// selection is null or an empty slot.
		/// </summary>
		private void ClickDetailBtn()
		{
			if (SkillNodeInfoUnit.gameObject.activeSelf)
			{
				HideNodeInfo();
				return;
			}

			ShowNodeInfo(CurSelNode);
		}

		/// <summary>
		/// Returns the map icon nearest the view's horizontal centre line, or null when the map has
		/// no icons.
		/// </summary>
		private SkillNodeIcon FindCenterNode()
		{
			var firstOrDefault = SkillNodeIcons.OrderBy(nu => DistanceFromViewCenter(nu.transform)).ToArray();

			if (firstOrDefault.Count() == 0)
			{
				return null;
			}

			return firstOrDefault.FirstOrDefault();
		}
		private double DistanceFromViewCenter(Transform transform)
		{
			// Adds the icon and map local positions and measures squared distance to x = half the
			// view width, y = 0. No square root is taken because only the ordering matters. For
			// example, with a 960-wide view, an icon at (500, 30) scores 20² + 30² = 1300.
			var v3 = transform.localPosition + WorkshopAreaTrans.localPosition;
			return Math.Pow(v3.x - WorkshopAreaViewTrans.rect.width / 2f, 2) + Math.Pow(v3.y, 2);
		}
		
	}
}
