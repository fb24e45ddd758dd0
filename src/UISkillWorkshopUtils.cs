/*
 * Lays out a skill-node tree as pooled UI items on an IDrawSkillNodeMap, and tracks those items so
 * they can be handed back. DrawSkillNodeMap first releases every tracked item. It then walks the
 * layered (node, x, y) grid from SkillNodeEx.CalculateSkillMap, converts grid cells to local
 * positions through CalcNodePosition, and joins each child to its already drawn parent with a
 * line. Icons, slots and lines come from the map's three pools and are recorded in its three
 * lists. The Get and Release helpers keep each pool and list in step, and the release-all methods
 * empty the lists back into the pools.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

namespace Dradavio{
	public static class UISkillWorkshopUtils{
		public static readonly float MapModeOffset = 104f;
		public static readonly float DragModeOffset = -37f;

		public static readonly float MapNodeGapX = 112f;
		public static readonly float MapNodeGapY = 96f;
		
		public static readonly float InventoryComponentGapX = 32f;
		public static readonly float InventoryComponentGapY = 32f;
		public static readonly Vector3 InventoryComponentScale = new Vector3(0.5f, 0.5f, 1);
			
		public static readonly float ComponentDetailOffsetX = 282f;
		public static readonly float ComponentDetailOffsetY = 20f;

		/// <summary>
		/// The out bounds are in grid units, not pixels, and start at the opposite extremes so the
		/// first drawn node sets them. If the map yields no drawn nodes, maxX and maxY stay
		/// float.MinValue and minY stays float.MaxValue. The optional callbacks run once per icon
		/// or slot right after it is positioned.
		/// </summary>
		public static void DrawSkillNodeMap(this IDrawSkillNodeMap map, SkillNode headNode, bool showSlot, out float maxX, out float maxY, out float minY, Action<SkillNodeIcon> nodeAction = null, Action<SkillNodeSlotUnit> slotAction = null) {
			maxX = float.MinValue;
			minY = float.MaxValue;
			maxY = float.MinValue;
			map.ReleaseAllMapItem();
			// Set only when the brain node is met; the map owns a single brain unit that is reused
			// rather than pooled, so later children whose parent is the brain link to it.
			var brainUnit = default(BrainNodeUnit);
			var mode = map.DrawMapMode == DrawMapMode.MainMap ? SkillNodeIcon.Mode.MainMap : SkillNodeIcon.Mode.OtherMap;
			var data = SkillNodeEx.CalculateSkillMap(headNode);
			foreach (var layer in data) {
				foreach (var (node, x, y) in layer) {
					IConnectedByLine unit;
					var position = map.CalcNodePosition(x, y);
					if (node is BrainNode brainNode) {
						brainUnit = map.BrainNodeUnit;
						brainUnit.ShowData(brainNode);
						brainUnit.SetPosition(position.x, position.y);
						unit = brainUnit;
					} else if (node is EmptyNode emptyNode) {
						// A skipped slot also skips the line and bounds steps below, so hidden
						// slots do not widen maxX, maxY or minY.
						if (!showSlot) continue;
						var slot = map.MapSlotPool.Get();
						slot.Initialize();
						slot.ShowData(emptyNode);
						slot.SetPosition(position.x, position.y);
						// Inventory mode halves both axes of the item; its grid gaps are also
						// smaller, see CalcNodePosition.
						if (map.DrawMapMode == DrawMapMode.ComponentInventory)
							slot.transform.localScale = InventoryComponentScale;
						map.SkillNodeSlotUnits.Add(slot);
						unit = slot;
						slotAction?.Invoke(slot);
					} else {
						var icon = map.MapIconPool.Get();
						icon.Initialize();
						icon.ShowData(node, mode);
						icon.SetPosition(position.x, position.y);
						if (map.DrawMapMode == DrawMapMode.ComponentInventory)
							icon.transform.localScale = InventoryComponentScale;
						map.SkillNodeIcons.Add(icon);
						unit = icon;
						nodeAction?.Invoke(icon);
					}
					
					// The head node has no parent, so it gets no line.
					if (node != headNode) {
						IConnectedByLine parentUnit = null;
						if (node.ParentNode is BrainNode brain) {
							parentUnit = brainUnit;
						} else {
							// Only icons already added are searched, and brainUnit is set only
							// once the brain node has been met, so a parent must be drawn before
							// its child in the iteration order.
							parentUnit = map.SkillNodeIcons.Find(n => n.SkillNode == node.ParentNode);
						}
						var line = map.MapLinePool.Get();
						line.Initialize();
						line.SetPosition(unit.EndPos, parentUnit.StartPos);
						if (map.DrawMapMode == DrawMapMode.ComponentInventory)
							line.transform.localScale = new Vector3(1, 0.5f, 1);
						map.SkillNodeLineUnits.Add(line);
						// Moving the line to the first sibling draws it before, and so behind, the
						// node items under the same parent.
						line.transform.SetAsFirstSibling();
					}

					maxX = Math.Max(maxX, x);
					maxY = Math.Max(maxY, y);
					minY = Math.Min(minY, y);
				}
			}  
		}
		
		/// <summary>
		/// Unlike DrawSkillNodeMap, this neither initializes nor positions the icon; it only
		/// registers it so ReleaseAllSkillNodeUnit will return it.
		/// </summary>
		public static SkillNodeIcon GetMapSkillNodeUnit(this IDrawSkillNodeMap map) {
			var unit = map.MapIconPool.Get();
			map.SkillNodeIcons.Add(unit);
			return unit;
		}


		public static void ReleaseAllMapItem(this IDrawSkillNodeMap map) {
			map.ReleaseAllSkillNodeUnit();
			map.ReleaseAllSkillNodeSlotUnit();
			map.ReleaseAllSkillNodeLineUnit();
		}
		
		public static void ReleaseAllSkillNodeUnit(this IDrawSkillNodeMap map) {
			// Iterates a copy because each release removes from the list, and changing a List
			// during foreach throws.
			foreach (var unit in map.SkillNodeIcons.ToArray())
				map.ReleaseSkillNodeUnit(unit);
		}

		public static void ReleaseSkillNodeUnit(this IDrawSkillNodeMap map, SkillNodeIcon unit) {
			map.SkillNodeIcons.Remove(unit);
			map.MapIconPool.Release(unit);
		}

		public static SkillNodeSlotUnit GetSkillNodeSlotUnit(this IDrawSkillNodeMap map) {
			var unit = map.MapSlotPool.Get();
			map.SkillNodeSlotUnits.Add(unit);
			return unit;
		}
		

		public static void ReleaseAllSkillNodeSlotUnit(this IDrawSkillNodeMap map) {
			foreach (var unit in map.SkillNodeSlotUnits.ToArray()) 
				map.ReleaseSkillNodeSlotUnit(unit);
		}

		public static void ReleaseSkillNodeSlotUnit(this IDrawSkillNodeMap map, SkillNodeSlotUnit unit) {
			map.SkillNodeSlotUnits.Remove(unit);
			map.MapSlotPool.Release(unit);
		}


		public static SkillNodeLineUnit GetSkillNodeLineUnit(this IDrawSkillNodeMap map) {
			var unit = map.MapLinePool.Get();
			map.SkillNodeLineUnits.Add(unit);
			return unit;
		}

		public static void ReleaseAllSkillNodeLineUnit(this IDrawSkillNodeMap map) {
			foreach (var unit in map.SkillNodeLineUnits.ToArray())
				map.ReleaseSkillNodeLineUnit(unit);
		}


		public static void ReleaseSkillNodeLineUnit(this IDrawSkillNodeMap map, SkillNodeLineUnit unit) {
			map.SkillNodeLineUnits.Remove(unit);
			map.MapLinePool.Release(unit);
		}

		/// <summary>
		/// Grid y grows downward on screen, hence the negated gap. Example in MainMap with x=2,
		/// y=1: px = 2*112+104 = 328 and py = -96. In ComponentInventory the same cell gives (64,
		/// -32). A mode not listed returns (0, 0).
		/// </summary>
		public static Vector2 CalcNodePosition(this IDrawSkillNodeMap map, float x, float y) {
			float px = 0, py = 0;
			switch (map.DrawMapMode) {
				case DrawMapMode.MainMap:
					px = x * MapNodeGapX + MapModeOffset;
					py = y * -MapNodeGapY;
					break;
				case DrawMapMode.OtherMap:
					px = x * MapNodeGapX + ComponentDetailOffsetX;
					py = y * -MapNodeGapY + ComponentDetailOffsetY;
					break;
				case DrawMapMode.ComponentInventory:
					px = x * InventoryComponentGapX;
					py = y * -InventoryComponentGapY;
					break;
				case DrawMapMode.Drag:
					px = x * MapNodeGapX + DragModeOffset;
					py = y * -MapNodeGapY;
					break;
			}
			return new(px, py);
		}
	}
}
