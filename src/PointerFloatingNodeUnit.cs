/*
 * Draws a skill node, or its whole map, on a layer that follows the mouse pointer while dragging.
 * ShowData activates the layer, draws the content into pooled items parented to Rect and snaps the
 * layer to the pointer. Update snaps it again each frame, but only in keyboard input mode. Hide
 * returns the pooled items and deactivates the layer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using static Dradavio.UISkillWorkshopUtils;

namespace Dradavio
{
    public class PointerFloatingNodeUnit : UIContent, IDrawSkillNodeMap
    {
        [SerializeField] RectTransform Rect;

        SkillNodeIcon.Pool mapIconPool;
        SkillNodeSlotUnit.Pool mapSlotPool;
        SkillNodeLineUnit.Pool mapLinePool;

        public List<SkillNodeIcon> SkillNodeIcons { get; } = new List<SkillNodeIcon>();
        public List<SkillNodeSlotUnit> SkillNodeSlotUnits { get; } = new List<SkillNodeSlotUnit>();
        public List<SkillNodeLineUnit> SkillNodeLineUnits { get; } = new List<SkillNodeLineUnit>();

        public BrainNodeUnit BrainNodeUnit => null;
        public DrawMapMode DrawMapMode => DrawMapMode.Drag;
        public SkillNodeIcon.Pool MapIconPool => mapIconPool;
        public SkillNodeSlotUnit.Pool MapSlotPool => mapSlotPool;
        public SkillNodeLineUnit.Pool MapLinePool => mapLinePool;

        protected override void Awake()
        {
            base.Awake();
            mapIconPool = new SkillNodeIcon.Pool(Rect);
            mapLinePool = new SkillNodeLineUnit.Pool(Rect);
        }

        protected override void Update()
        {
            base.Update();
            if (CustomInputManager.Instance.CurInputMode == InputMode.Keyboard)
            {
                // 强制同步位置
                UpdatePosition();
            }
        }
        public SkillNode SkillNode { get; private set; }
        /// <summary>
        /// With onlySelf true, a single pooled icon is set up in OtherMap mode and shifted right by
        /// DragModeOffset. Otherwise the node's full map is drawn through DrawSkillNodeMap, which
        /// uses this unit's Drag mode.
        /// </summary>
        public void ShowData(SkillNode node, bool onlySelf = false)
        {
            this.gameObject.SetActive(true);
            SkillNode = node;
            if (onlySelf)
            {
                var icon = this.GetMapSkillNodeUnit();
                icon.Initialize();
                icon.ShowData(node, SkillNodeIcon.Mode.OtherMap);
                icon.transform.localPosition = new Vector3(DragModeOffset, 0, 0);
            }
            else
            {
                this.DrawSkillNodeMap(node, false, out var _, out var _, out var _);
            }
            UpdatePosition();
        }

        public void Hide()
        {
            this.ReleaseAllMapItem();
            this.gameObject.SetActive(false);
        }

        private void UpdatePosition()
        {
            // Converts the mouse's screen position to world space with the main camera and keeps
            // the layer's own z, so only x and y follow the pointer.
            var v3 = Camera.main.ScreenToWorldPoint(Mouse.current.position.ReadValue());
            transform.position = new Vector3(v3.x, v3.y, transform.position.z);
        }

        public void SetDraggingReplaceState(DraggingReplaceState state)
        {
            // Applies the state only to the icon that shows the dragged node itself; if no icon
            // shows that node, nothing changes.
            SkillNodeIcons.FirstOrDefault(n => n.SkillNode == SkillNode)?.SetDraggingReplaceState(state);
        }
    }
}
