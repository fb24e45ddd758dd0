/*
 * Shows an empty node slot on the map as a pooled placeholder. ShowData binds the EmptyNode and
 * picks trigger or effector art for it, and clicks are reported through Action_OnClickSlotBtn.
 * Selection frames and an availability tint and tip work the same way as on a skill node icon.
 * OnGet resets both states before use; OnRelease drops the node and the click callback and resets
 * availability. StartPos and EndPos give connecting lines their anchor points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class SkillNodeSlotUnit : SkillWorkshopUnit, IPoolItem, IConnectedByLine
    {
        public class Pool : PrefabPool<SkillNodeSlotUnit>
        {
            public Pool(Transform trans) : base(trans) { }
            protected override SkillNodeSlotUnit CreateNewOne() => UIManager.Instance.LoadUIContent<SkillNodeSlotUnit>("SkillNodeSlotUnit", ParentTrans);
        }

        [SerializeField] private RectTransform RectTrans;
        [SerializeField] private RectTransform LineStartTrans;
        [SerializeField] private RectTransform LineEndTrans;
        [SerializeField] private GameObject SelFrameObj;
        [SerializeField] private GameObject ReplaceSelFrameObj;
        [SerializeField] private GameObject PositionSelFrameObj;
        [SerializeField] private GameObject AvalibleTipObj;
        [SerializeField] private Button IconBtn;
        [SerializeField] private Transform[] GrayTranses;

        public EmptyNode EmptyNode { get; private set; }
        private List<Image> GrayTransImages = new();

        public Transform StartPos => LineStartTrans;
        public Transform EndPos => LineEndTrans;
        public RectTransform Rect { get; private set; }
        private SkillNodeImgAutoTrans[] ImgAutoTranses;

        /// <summary>
        /// Unlike the node icon, only images under GrayTranses are collected; no separate icon
        /// image is added.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Rect = transform as RectTransform;
            IconBtn.AddClickOp(ClickSlotBtn);
            ImgAutoTranses = GetComponentsInChildren<SkillNodeImgAutoTrans>(true);
            foreach (var t in GrayTranses)
                GrayTransImages.AddRange(t.GetComponentsInChildren<Image>(true));
        }

        #region SelfPoolItem

        public void OnGet()
        {
            gameObject.SetActive(true);
            SetSelState(NodeSelState.Default);
            SetAvailableState(State.Default);
        }

        public void OnRelease()
        {
            // The click callback is cleared so a pooled slot cannot call its previous owner.
            Action_OnClickSlotBtn = null;
            EmptyNode = null;
            SetAvailableState(State.Default);
            gameObject.SetActive(false);
        }

        #endregion

        #region 数据相关

        /// <summary>
        /// The art follows the empty node's big-node type through every SkillNodeImgAutoTrans below
        /// this slot.
        /// </summary>
        public void ShowData(EmptyNode empty)
        {
            EmptyNode = empty;
            foreach (var i in ImgAutoTranses)
                i.SetType(empty.SkillBigNodeType);
        }

        #endregion

        #region 显示控制相关

        /// <summary>
        /// Sets the anchored position in the parent's layout space, the same way
        /// SkillNodeIcon.SetPosition does.
        /// </summary>
        public void SetPosition(float x, float y) => (transform as RectTransform).anchoredPosition = new Vector2(x, y);

        #endregion

        #region 拖拽及点击相关

        public Action<SkillNodeSlotUnit> Action_OnClickSlotBtn;
        private void ClickSlotBtn() => Action_OnClickSlotBtn?.Invoke(this);

        #endregion

        #region 显示状态

        /// <summary>
        /// 槽位可用性。是否可以放进节点
        /// </summary>
        public State CurAvailableState { get; private set; }

        /// <summary>
        /// NotAvailable tints every grey image to 0.6 and any other state restores white; the tip
        /// is shown only for Available, so Default shows neither.
        /// </summary>
        public void SetAvailableState(State state)
        {
            CurAvailableState = state;
            foreach (var i in GrayTransImages)
                i.color = state == State.NotAvailable ? new Color(0.6f, 0.6f, 0.6f, 1) : new Color(1, 1, 1, 1);
            AvalibleTipObj.SetActive(state == State.Available);
        }

        /// <summary>
        /// 选择状态
        /// </summary>
        public NodeSelState CurIconSelState { get; private set; }

        /// <summary>
        /// Exactly one of the three frames is shown for a matching state, and none for Default.
        /// </summary>
        public void SetSelState(NodeSelState state)
        {
            CurIconSelState = state;
            SelFrameObj.SetActive(state == NodeSelState.Selected);
            ReplaceSelFrameObj.SetActive(state == NodeSelState.ReplaceSelected);
            PositionSelFrameObj.SetActive(state == NodeSelState.PositionSelected);
        }

        /// <summary>
        /// 槽位可用性
        /// </summary>
        public enum State
        {
            /// <summary>
            /// 显示默认
            /// </summary>
            Default,
            /// <summary>
            /// 可以放下节点
            /// </summary>
            Available,
            /// <summary>
            /// 不可放下节点
            /// </summary>
            NotAvailable,
            /// <summary>
            /// Other screens' names for NotAvailable.
            /// </summary>
            Unavailable = NotAvailable,
            Forbidden = NotAvailable,
        }
        #endregion
    }
}
