/*
 * Shows one skill node in the component inventory: its own SkillNodeIcon in Inventory mode, plus a
 * miniature of the node's map drawn through DrawSkillNodeMap into pooled icons and lines under
 * AreaTrans. Units come from a prefab pool. OnGet resets a unit when it is taken, and OnRelease
 * returns the drawn map items, clears the drag callbacks and hides the unit. Clicks, drags and
 * pointer entry are passed out through the Action_ fields, while the description button opens the
 * detail UI directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Dradavio.UISkillWorkshopUtils;

namespace Dradavio
{
    public class NodeComponentUnit : UIContent, IPoolItem, IDrawSkillNodeMap, IDrag
    {
        /// <summary>
        /// When the pool needs another unit, it loads UI content named "NodeComponentUnit" under
        /// the pool's parent transform.
        /// </summary>
        public class Pool : PrefabPool<NodeComponentUnit>
        {
            public Pool(Transform trans) : base(trans) { }

            protected override NodeComponentUnit CreateNewOne()
            {
                return UIManager.Instance.LoadUIContent<NodeComponentUnit>("NodeComponentUnit", ParentTrans);
            }
        }

        [SerializeField] RectTransform AreaTrans;
        [SerializeField] SkillNodeIcon SkillNodeIcon;
        [SerializeField] RectTransform MapAreaTrans;
        [SerializeField] Button UnitBtn;
        [SerializeField] Button DescBtn;
        [SerializeField] Button SplitBtn;
        [SerializeField] GameObject HighlightObj;
        [SerializeField] GameObject ReplaceSelObj;

        SkillNodeIcon.Pool mapIconPool;
        SkillNodeSlotUnit.Pool mapSlotPool;
        SkillNodeLineUnit.Pool mapLinePool;

        public Action<NodeComponentUnit> Action_OnClickUnitBtn;
        public Action<NodeComponentUnit> Action_OnClickSplitBtn;
        public Action<NodeComponentUnit> Action_OnBeginDrag;
        public Action<NodeComponentUnit, PointerEventData> Action_OnDrag;
        public Action<NodeComponentUnit, PointerEventData> Action_OnEndDrag;
        public Action<NodeComponentUnit> Action_OnPointerEnter;
        public List<SkillNodeIcon> SkillNodeIcons { get; } = new List<SkillNodeIcon>();
        public List<SkillNodeSlotUnit> SkillNodeSlotUnits { get; } = new List<SkillNodeSlotUnit>();
        public List<SkillNodeLineUnit> SkillNodeLineUnits { get; } = new List<SkillNodeLineUnit>();

        protected override void Awake()
        {
            base.Awake();
            UnitBtn.AddClickOp(OnClickUnitBtn);
            DescBtn.AddClickOp(OnlickDescBtn);
            SplitBtn.AddClickOp(OnlickSplitBtn);
            // These map pools parent their items to AreaTrans, so the miniature drawn by ShowData
            // appears inside that area.
            mapIconPool = new SkillNodeIcon.Pool(AreaTrans);
            mapLinePool = new SkillNodeLineUnit.Pool(AreaTrans);
        }

        public SkillNode SkillNode { get; private set; }
        public void ShowData(SkillNode node)
        {
            SkillNode = node;
            SkillNodeIcon.SetToDefault();
            SkillNodeIcon.ShowData(node, SkillNodeIcon.Mode.Inventory);

            // The out results of DrawSkillNodeMap are discarded; the map is drawn here only for
            // display.
            this.DrawSkillNodeMap(node, false, out var _, out var _, out var _);
        }

        /// <summary>
        /// Called when the unit is taken from the pool. It resets the icon, shows the unit and
        /// clears any selection highlight left from an earlier use.
        /// </summary>
        public void OnGet()
        {
            SkillNodeIcon.SetToDefault();
            this.gameObject.SetActive(true);
            HighlightObj.SetActive(false);
        }


        /// <summary>
        /// Called when the unit goes back to the pool. It releases the drawn map items and drops
        /// the drag callbacks, so a reused unit does not call a previous owner's drag handlers
        /// until SetDragCallBack assigns new ones. Action_OnClickUnitBtn, Action_OnClickSplitBtn
        /// and Action_OnPointerEnter are not cleared here.
        /// </summary>
        public void OnRelease()
        {
            this.ReleaseAllMapItem();
            Action_OnBeginDrag = null;
            Action_OnDrag = null;
            Action_OnEndDrag = null;
            HighlightObj.SetActive(false);
            this.gameObject.SetActive(false);
        }


        public void OnBeginDrag(PointerEventData eventData)
        {
            Action_OnBeginDrag?.Invoke(this);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Action_OnDrag?.Invoke(this, eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            Action_OnEndDrag?.Invoke(this, eventData);
        }

        /// <summary>
        /// Replaces all three drag callbacks at once; passing null for one of them turns that stage
        /// into a no-op.
        /// </summary>
        public void SetDragCallBack(
            Action<NodeComponentUnit> onBegin,
            Action<NodeComponentUnit, PointerEventData> onDragging,
            Action<NodeComponentUnit, PointerEventData> onEnd)
        {
            Action_OnBeginDrag = onBegin;
            Action_OnDrag = onDragging;
            Action_OnEndDrag = onEnd;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Action_OnPointerEnter?.Invoke(this);
        }

        /// <summary>
        /// These members satisfy IDrawSkillNodeMap: the unit has no brain node, draws in
        /// ComponentInventory mode and supplies the pools created in Awake.
        /// </summary>
        public BrainNodeUnit BrainNodeUnit => null;
        public DrawMapMode DrawMapMode => DrawMapMode.ComponentInventory;
        public SkillNodeIcon.Pool MapIconPool => mapIconPool;
        public SkillNodeSlotUnit.Pool MapSlotPool => mapSlotPool;
        public SkillNodeLineUnit.Pool MapLinePool => mapLinePool;

        void OnClickUnitBtn()
        {
            Action_OnClickUnitBtn?.Invoke(this);
        }

        /// <summary>
        /// Opens the detail UI for the node most recently passed to ShowData.
        /// </summary>
        void OnlickDescBtn()
        {
            UIManager.Instance.ShowUIContent<UINodeComponentDetail>("UINodeComponentDetail").ShowUI(SkillNode);
        }

        void OnlickSplitBtn()
        {
            Action_OnClickSplitBtn?.Invoke(this);
        }

        public void SetCompatibleState(CompatibleState state)
        {
            SkillNodeIcon.SetCompatibleState(state);
        }

        /// <summary>
        /// Selected and ReplaceSelected each turn on their own marker, and any other state hides
        /// both.
        /// </summary>
        public void SetSelState(NodeSelState state)
        {
            HighlightObj.SetActive(state == NodeSelState.Selected);
            ReplaceSelObj.SetActive(state == NodeSelState.ReplaceSelected);
        }
    }
}
