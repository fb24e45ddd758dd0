/*
 * Shows one skill node as a pooled UI icon in one of three modes: the main map, another map or the
 * inventory. ShowData binds a node and sets its sprite, rarity frame, port points (inventory
 * only), outer frame and warning mark (main map only). The pool calls OnGet to restore layout and
 * clear the overlays, and OnRelease to drop the node and the drag and click callbacks. Owners get
 * drag, pointer-enter and click events through public delegate fields, which the icon forwards
 * with itself as sender. Four separate overlay states (compatibility, selection, drag-replace,
 * reserve) are each stored in a property and shown by toggling child objects.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dradavio
{
    public class SkillNodeIcon : UIContent, IPoolItem, IDrag, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IConnectedByLine
    {
        [SerializeField] private Animator Ani;
        [SerializeField] private Button IconBtn;
        [SerializeField] private GameObject FrontCompatibleObj;
        [SerializeField] private GameObject FullyCompatibleObj;
        [SerializeField] private GameObject SelFrameObj;
        [SerializeField] private GameObject ReplaceSelFrameObj;
        [SerializeField] private GameObject PositionSelFrameObj;
        [SerializeField] private GameObject ForbidTipObj;
        [SerializeField] private GameObject PermitTipObj;
        [SerializeField] private Transform[] GrayTranses;
        [SerializeField] private GameObject[] RarityImgs;
        [SerializeField] private RectTransform LineStartTrans;
        [SerializeField] private RectTransform LineEndTrans;
        [SerializeField] private RectTransform PortTrans;
        [SerializeField] private GameObject FrameObj;
        [SerializeField] private RectTransform IconContentTrans;
        [SerializeField] private Image IconImg;
        [SerializeField] private GameObject WarningMarkObj;
        [SerializeField] private GameObject ReserveTipObj;

        public RectTransform Rect { get; private set; }
        /// <summary>
        /// Filled once in Awake with every Image under GrayTranses, including inactive ones, plus
        /// IconImg; SetCompatibleState tints them all together.
        /// </summary>
        private List<Image> GrayTransImages = new();
        /// <summary>
        /// Port markers created on demand in ShowData; the list only grows, and surplus units are
        /// hidden rather than destroyed.
        /// </summary>
        private List<PortPointUnit> PortPointUnits = new();
        private SkillNodeImgAutoTrans[] ImgAutoTranses;

        /// <summary>
        /// Anchor points that connecting lines read through IConnectedByLine.
        /// </summary>
        public Transform StartPos => LineStartTrans;
        public Transform EndPos => LineEndTrans;

        /// <summary>
        /// Left-middle anchor and 76×76 size that OnGet restores on every reuse.
        /// </summary>
        public static readonly Vector2 anchor = new(0f, 0.5f);
        public static readonly Vector2 size = new(76, 76);

        /// <summary>
        /// Rect is cached before anything else uses it, and the grey image list is gathered once
        /// here because it never changes.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Rect = transform as RectTransform;
            IconBtn.AddClickOp(OnClickIconBtn);
            ImgAutoTranses = GetComponentsInChildren<SkillNodeImgAutoTrans>(true);
            foreach (var t in GrayTranses)
                GrayTransImages.AddRange(t.GetComponentsInChildren<Image>(true));
            GrayTransImages.Add(IconImg);
        }

        #region 数据相关

        public SkillNode SkillNode { get; private set; }
        public void ShowData(SkillNode node, Mode mode)
        {
            // Appending the hash code keeps names apart when several icons show the same table
            // entry.
            name = node.CsvSkillNode.id + node.CsvSkillNode.desc + node.GetHashCode();

            SkillNode = node;
            CurMode = mode;
            IconImg.sprite = AssetManager.LoadSkillIcon(node.CsvSkillNode.icon, gameObject);
            foreach (var i in ImgAutoTranses)
                i.SetType(SkillNode.SkillBigNodeType);
            // Shows only the frame whose index is quality minus one. Quality 3 enables
            // RarityImgs[2]; a quality below 1 or past the array enables none.
            for (int i = 0; i < RarityImgs.Length; i++)
                RarityImgs[i].SetActive(i == (int)node.CsvSkillNode.quality - 1);

            FrameObj.SetActive(mode == Mode.MainMap);
            var needPort = mode == Mode.Inventory;
            PortTrans.gameObject.SetActive(needPort);
            if (needPort)
            {
                // Example: a node with MaxChildNodeCount 3 and 5 existing units creates nothing;
                // units 3 and 4 are hidden in the next loop and units 0 to 2 are reset to Default.
                while (PortPointUnits.Count < node.MaxChildNodeCount)
                {
                    var openObj = UIManager.Instance.LoadUIContent<PortPointUnit>("PortPointUnit", PortTrans);
                    PortPointUnits.Add(openObj);
                }
                for (int i = 0; i < PortPointUnits.Count; i++)
                {
                    var need = i < node.MaxChildNodeCount;
                    var unit = PortPointUnits[i];
                    unit.gameObject.SetActive(need);
                    if (need)
                        unit.SetCompatible(CompatibleState.Default);
                }
            }
            // The mark appears only in main-map mode and only when the node reports at least one
            // abnormal-effect reason.
            WarningMarkObj.SetActive(mode == Mode.MainMap && node.AbnormalEffectReason.Count > 0);
        }

        #endregion

        #region SelfPoolItem

        /// <summary>
        /// A reused icon may carry another owner's anchors, scale, size or icon offset, so all of
        /// them are reset before the overlays are cleared and the object is shown.
        /// </summary>
        public void OnGet()
        {
            Rect.anchorMin = anchor;
            Rect.anchorMax = anchor;
            Rect.localScale = Vector3.one;
            Rect.sizeDelta = size;
            IconContentTrans.anchoredPosition = Vector3.zero;
            SetToDefault();
            gameObject.SetActive(true);
        }

        public void SetToDefault()
        {
            SetCompatibleState(CompatibleState.Default);
            SetSelState(NodeSelState.Default);
            SetDraggingReplaceState(DraggingReplaceState.Default);
            SetReserveState(false);
        }

        /// <summary>
        /// Clearing the node and the drag and click delegates stops a pooled icon from calling back
        /// into its previous owner.
        /// </summary>
        public void OnRelease()
        {
            name = "released icon";
            SkillNode = null;
            Action_OnBeginDrag = null;
            Action_OnDrag = null;
            Action_OnEndDrag = null;
            Action_OnClickIconBtn = null;
            gameObject.SetActive(false);
        }

        #endregion

        #region 显示控制相关

        /// <summary>
        /// The position is relative to the left-middle anchor that OnGet sets.
        /// </summary>
        public void SetPosition(float x, float y) => (transform as RectTransform).anchoredPosition = new Vector2(x, y);

        #endregion

        #region 拖拽移动相关

        public Action<SkillNodeIcon> Action_OnBeginDrag;
        public Action<SkillNodeIcon, PointerEventData> Action_OnDrag;
        public Action<SkillNodeIcon, PointerEventData> Action_OnEndDrag;
        public void OnBeginDrag(PointerEventData eventData) => Action_OnBeginDrag?.Invoke(this);
        public void OnDrag(PointerEventData eventData) => Action_OnDrag?.Invoke(this, eventData);
        public void OnEndDrag(PointerEventData eventData) => Action_OnEndDrag?.Invoke(this, eventData);

        /// <summary>
        /// Replaces all three drag handlers at once; passing null for one disables that event.
        /// </summary>
        public void SetDragCallBack(Action<SkillNodeIcon> onBegin, Action<SkillNodeIcon, PointerEventData> onDragging, Action<SkillNodeIcon, PointerEventData> onEnd)
        {
            Action_OnBeginDrag = onBegin;
            Action_OnDrag = onDragging;
            Action_OnEndDrag = onEnd;
        }

        #endregion

        #region 点击相关

        public Action<SkillNodeIcon> Action_OnPointerEnter;
        public Action<SkillNodeIcon> Action_OnClickIconBtn;
        public void OnPointerEnter(PointerEventData eventData) => Action_OnPointerEnter?.Invoke(this);
        private void OnClickIconBtn() => Action_OnClickIconBtn?.Invoke(this);

        #endregion

        #region IPoolItem

        /// <summary>
        /// The pool creates new icons through UIManager under its parent transform.
        /// </summary>
        public class Pool : PrefabPool<SkillNodeIcon>
        {
            public Pool(Transform trans) : base(trans) { }
            protected override SkillNodeIcon CreateNewOne() => UIManager.Instance.LoadUIContent<SkillNodeIcon>("SkillNodeIcon", ParentTrans);
        }

        #endregion

        #region 图标模式：节点图、其他地图、背包节点

        public Mode CurMode { get; private set; }

        public enum Mode
        {
            MainMap,
            OtherMap,
            Inventory,
            /// <summary>
            /// The workshop's name for an icon drawn on its map, which is MainMap.
            /// </summary>
            Map = MainMap,
        }

        #endregion

        #region 顶部显示状态

        /// <summary>
        /// 可用性状态
        /// </summary>
        public CompatibleState CurCompatibleState { get; private set; }

        /// <summary>
        /// None tints every grey image to 0.6; every other state restores white. Every port unit is
        /// reset to Default whatever the new state is.
        /// </summary>
        public void SetCompatibleState(CompatibleState state)
        {
            CurCompatibleState = state;
            FrontCompatibleObj.SetActive(state == CompatibleState.Front);
            FullyCompatibleObj.SetActive(state == CompatibleState.Fully);

            foreach (var i in GrayTransImages)
                i.color = state == CompatibleState.None ? new Color(0.6f, 0.6f, 0.6f, 1) : new Color(1, 1, 1, 1);

            foreach (var i in PortPointUnits)
                i.SetCompatible(CompatibleState.Default);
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
        /// 当前拖拽状态是否可以替换
        /// </summary>
        public DraggingReplaceState CurDragingReplaceState { get; private set; }

        /// <summary>
        /// Forbid and Permit each show their own tip; any other state hides both.
        /// </summary>
        public void SetDraggingReplaceState(DraggingReplaceState state)
        {
            CurDragingReplaceState = state;
            ForbidTipObj.SetActive(state == DraggingReplaceState.Forbid);
            PermitTipObj.SetActive(state == DraggingReplaceState.Permit);
        }

        /// <summary>
        /// 预制状态
        /// </summary>
        public bool CurReserveState { get; private set; }

        /// <summary>
        /// The reserve tip follows the flag directly.
        /// </summary>
        public void SetReserveState(bool reserve)
        {
            CurReserveState = reserve;
            ReserveTipObj.SetActive(reserve);
        }

        #endregion
    }
}
