/*
 * Shows the details of one skill node, taken either from a live SkillNode (with runtime
 * properties, warnings and last-wave damage) or from a static CsvSkillNode table row. SetSkillNode
 * and SetCsvSkillNode record the active source in isNode and clear the other source. Each then
 * fills the icon, the quality banner and the trigger/effector markers, and calls its matching
 * Show...TextContent method. Refresh and TranslatableTextContentDisplay re-run whichever path
 * isNode selects, so a language change rebuilds the text from the same source. Child pieces
 * (ports, warnings, back-organ mark sets, property rows) are pooled in lists that only grow: each
 * refresh activates the entries it needs and hides the rest. Clicks and pointer entry are passed
 * to the owner through the public Action callbacks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Dradavio
{
    public class SkillNodeInfoUnit : UIContent, IPointerClickHandler, IPointerEnterHandler
    {
        [SerializeField]
        private Transform[] TransBannersQualitys = new Transform[3];
        [SerializeField]
        private Text[] TextNames = new Text[3];
        [SerializeField]
        private Image IconImg;
        [SerializeField]
        private GameObject PortCountInfoObj;
        [SerializeField]
        private Transform TransformPortsParent;
        [SerializeField]
        private Transform TransformInfoParent;
        [SerializeField]
        private Text TextDesc;
        [SerializeField]
        private Text ForePortsInfos;
        [SerializeField]
        private GameObject HighlightFrameObj;
        [SerializeField]
        private Button UnitBtn;
        [SerializeField]
        private ScrollRect ScrollRect;
        [SerializeField]
        private GameObject BackOrganObj;
        [SerializeField]
        private OrganMark OrganMark;
        [SerializeField]
        private Transform BackOrganMarkSetTrans;
        [SerializeField]
        private MoreHint MoreHint;
        [SerializeField]
        private Text BackInterfaceNumText;
        [SerializeField]
        private GameObject TriggerObj;
        [SerializeField]
        private GameObject EffecterObj;
        [SerializeField]
        private Transform NodeWarningTrans;
        [SerializeField]
        private GameObject SegmentLineChildAndDesc;
        [SerializeField]
        private GameObject SegmentLineDescAndProperts;
        [SerializeField]
        private GameObject SegmentLinePropersAndPorts;
        [SerializeField]
        private GameObject DescObj;
        [SerializeField]
        private GameObject EmptyObj;

        /// <summary>
        /// Created on first need by MakeSureHighlight from HighlightFrameObj.
        /// </summary>
        private Highlightable Highlightable;

        /// <summary>
        /// Pools reused across refreshes. Entries are added when more are needed and only hidden,
        /// never destroyed.
        /// </summary>
        List<GameObject> PortObjs = new List<GameObject>();
        List<ItemSkillnodeProperty> PropertiesItems = new List<ItemSkillnodeProperty>();
        /// <summary>
        /// Extra row for the last-wave damage sum, created on first use and placed right after the
        /// "damage" property row.
        /// </summary>
        private ItemSkillnodeProperty DamageSumItem;

        [SerializeField]
        private GameObject ObjPortModel;
        [SerializeField]
        private GameObject ObjProperty;

        private static StringBuilder SB = new StringBuilder();

        private readonly UnityEvent ClickEvent = new UnityEvent();

        /// <summary>
        /// True while a live SkillNode is shown and false for a CSV row. Refresh and
        /// TranslatableTextContentDisplay use it to choose the path.
        /// </summary>
        bool isNode;
        /// <summary>
        /// Set only by SetSkillNode. While it is true, LateUpdate leaves MoreHint alone.
        /// </summary>
        bool IsEmptyNode;

        List<BackOrganMarkSet> backOrganMarkSets = new List<BackOrganMarkSet>();
        List<NodeWarningUnit> nodeWarningUnits = new List<NodeWarningUnit>();

        protected override void Awake()
        {
            base.Awake();
            MakeSureHighlight();
            // The button and the op manager's default op both end in OnClickUnitBtn. ClickEvent is
            // raised from OnPointerClick for clicks outside the button.
            UnitBtn.AddClickOp(OnClickUnitBtn);
            OpManager.Instance.AddClickOp(ClickEvent, "DefaultOpName", () => { OnClickUnitBtn(); });
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (IsEmptyNode)
            {
                return;
            }
            // Checked every frame so the more-content hint follows the content height after each
            // refresh: it is visible only while the scroll content overflows vertically.
            MoreHint.gameObject.SetActive(ScrollRect.VerticalOverflow());
        }

        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            // Rebuilds the localized texts from whichever source is current.
            if (isNode)
            {
                ShowSkillNodeTextContent();
            }
            else
            {
                ShowCsvSkillNodeTextContent();
            }
        }

        public SkillNode SkillNode { get; private set; }

        public void Refresh()
        {
            // Does nothing until one of the Set methods has stored a source.
            if (SkillNode == null && CsvSkillNode == null)
            {
                return;
            }
            if (isNode)
            {
                SetSkillNode(SkillNode);
            }
            else
            {
                SetCsvSkillNode(CsvSkillNode);
            }
        }

        public void SetSkillNode(SkillNode node)
        {
            // A null node shows EmptyObj and returns before isNode and SkillNode change, so the
            // previously stored node and mode stay as they were.
            IsEmptyNode = node == null;
            EmptyObj.SetActive(IsEmptyNode);
            DescObj.SetActive(!IsEmptyNode);
            MoreHint.gameObject.SetActive(!IsEmptyNode);
            OrganMark.gameObject.SetActive(!IsEmptyNode);
            if (IsEmptyNode)
            {
                return;
            }
            isNode = true;
            this.SkillNode = node;
            // Only one source is kept at a time, so Refresh can trust isNode.
            CsvSkillNode = null;
            SetShowByMode();

            IconImg.sprite = AssetManager.LoadSkillIcon(node.CsvSkillNode.icon, gameObject);

            TriggerObj.SetActive(node.SkillBigNodeType == SkillBigNodeType.Trigger);
            EffecterObj.SetActive(node.SkillBigNodeType == SkillBigNodeType.Effector);

            // Port icons and their divider appear only for nodes that accept children.
            bool showPort = node.MaxChildNodeCount > 0;
            PortCountInfoObj.gameObject.SetActive(showPort);
            SegmentLineChildAndDesc.SetActive(showPort);

            // The pool grows to MaxChildNodeCount and surplus entries are hidden. Example: with 5
            // pooled ports and MaxChildNodeCount 3, indices 0 to 2 are shown and 3 to 4 are
            // hidden.
            if (showPort)
            {
                while (PortObjs.Count < SkillNode.MaxChildNodeCount)
                {
                    GameObject obj = GameObject.Instantiate(ObjPortModel, this.TransformPortsParent);
                    PortObjs.Add(obj);
                }
                for (int i = 0; i < PortObjs.Count; i++)
                {
                    bool b = i < SkillNode.MaxChildNodeCount;
                    PortObjs[i].SetActive(b);
                }
            }

            // Quality is 1-based, so quality 2 activates banner index 1. A quality with no
            // matching index leaves every banner hidden.
            for (int i = 0; i < TransBannersQualitys.Length; i++)
            {
                TransBannersQualitys[i].gameObject.SetActive(i == (int)SkillNode.CsvSkillNode.quality - 1);
            }

            ShowSkillNodeTextContent();
            GameData.GetData().DiscoverNode(node.CsvSkillNode.basic_id);
        }

        private void ShowSkillNodeTextContent()
        {
            // Every name text gets the name, but only the one matching the quality stays visible.
            for (int i = 0; i < TextNames.Length; i++)
            {
                TextNames[i].text = SkillNode.CsvSkillNode.name;
                TextNames[i].gameObject.SetActive(i == (int)SkillNode.CsvSkillNode.quality - 1);
            }

            this.TextDesc.text = SkillNode.CsvSkillNode.Desc;

            // The warning area is shown only when the node reports abnormal-effect reasons. Its
            // units are pooled like the other lists.
            bool showEffectReason = SkillNode.AbnormalEffectReason.Count > 0;
            NodeWarningTrans.gameObject.SetActive(showEffectReason);
            if (showEffectReason)
            {
                while (nodeWarningUnits.Count < SkillNode.AbnormalEffectReason.Count)
                {
                    var warningUnit = UIManager.Instance.LoadUIContent<NodeWarningUnit>("NodeWarningUnit", NodeWarningTrans);
                    nodeWarningUnits.Add(warningUnit);
                }
                // warningCount advances for every reason, including ones the switch does not map,
                // so each unit index matches the position of its reason.
                int warningCount = 0;
                foreach (var reason in SkillNode.AbnormalEffectReason)
                {
                    string warning = null;
                    switch (reason)
                    {
                        case SkillNodeUnNormalEffectReason.LowSummonCount:
                            warning = "召唤物不繁殖提示".Localize();
                            break;
                        case SkillNodeUnNormalEffectReason.LowAtkSpeed:
                            warning = "效果器无法激活提示".Localize();
                            break;
                        case SkillNodeUnNormalEffectReason.LowRecover:
                            warning = "补给品不出现提示".Localize();
                            break;
                        case SkillNodeUnNormalEffectReason.ChildNoHurt:
                            warning = "受伤心脏不生效提示".Localize();
                            break;
                        case SkillNodeUnNormalEffectReason.LowDamageEffect:
                            warning = "效能过低提示".Localize();
                            break;
                    }
                    if (warning != null)
                    {
                        nodeWarningUnits[warningCount].ShowWarning(warning);
                        nodeWarningUnits[warningCount].gameObject.SetActive(true);
                    }
                    warningCount++;
                }
                // Units beyond the number of reasons are hidden.
                for (int i = warningCount; i < nodeWarningUnits.Count; i++)
                {
                    nodeWarningUnits[i].gameObject.SetActive(false);
                }
            }

            SB.Clear();
            this.OrganMark.Show(SkillNode.CsvSkillNode.node_type);

            // Back-connection marks are built only for nodes that accept children. Otherwise
            // BackOrganObj is hidden below and the sets are left untouched.
            if (SkillNode.MaxChildNodeCount > 0)
            {
                int backInterfaceCount = SkillNode.BackConnectTypes.Count;
                // Ceiling division: each BackOrganMarkSet shows up to three connect types,
                // starting at i * 3. Example: 7 types give (7 + 2) / 3 = 3 sets, starting at 0, 3
                // and 6.
                int backOrganMarkSetCount = (backInterfaceCount + 3 - 1) / 3;
                while (backOrganMarkSets.Count < backOrganMarkSetCount)
                {
                    BackOrganMarkSet setUnit = UIManager.Instance.LoadUIContent<BackOrganMarkSet>("BackOrganMarkSet", BackOrganMarkSetTrans);
                    backOrganMarkSets.Add(setUnit);
                }
                for (int i = 0; i < backOrganMarkSets.Count; i++)
                {
                    var setUnit = backOrganMarkSets[i];
                    bool b = i * 3 < backInterfaceCount;
                    setUnit.gameObject.SetActive(b);
                    if (b)
                    {
                        setUnit.ShowData(SkillNode.BackConnectTypes, i * 3);
                    }
                }
            }

            // The back-organ section and its divider need both back-connect types and child
            // capacity.
            BackOrganObj.SetActive(SkillNode.BackConnectTypes.Count > 0 && SkillNode.MaxChildNodeCount > 0);
            SegmentLinePropersAndPorts.SetActive(SkillNode.BackConnectTypes.Count > 0 && SkillNode.MaxChildNodeCount > 0);

            // Row index of the property whose csv id is "damage", or -1 if there is none. If
            // several match, the last one wins.
            int damageIndex = -1;
            // The property-row pool grows by the shortfall only. Rows past the node's property
            // count are hidden in the loop below.
            int diff = SkillNode.ListProperty.Count - PropertiesItems.Count;
            if (diff > 0)
            {
                for (int i = 0; i < diff; i++)
                {
                    var obj = AssetManager.LoadUIPrefabs<ItemSkillnodeProperty>("StateUnit", true, TransformInfoParent).GetComponent<ItemSkillnodeProperty>();
                    PropertiesItems.Add(obj);
                }
            }
            for (int i = 0; i < PropertiesItems.Count; i++)
            {
                ItemSkillnodeProperty infoItem = PropertiesItems[i];
                if (i >= SkillNode.ListProperty.Count)
                {
                    infoItem.gameObject.SetActive(false);
                }
                else
                {
                    infoItem.gameObject.SetActive(true);
                    infoItem.SetInfo(SkillNode.ListProperty[i]);
                    if (SkillNode.ListProperty[i].csv.id == "damage")
                    {
                        damageIndex = i;
                    }
                }
            }
            SegmentLineDescAndProperts.SetActive(SkillNode.ListProperty.Count > 0);

            // Hidden first, so the damage-sum row appears only when this node has a damage row and
            // a nonzero last-wave sum.
            if (DamageSumItem != null)
            {
                DamageSumItem.gameObject.SetActive(false);
            }
            if (damageIndex >= 0)
            {
                if (SkillNode.LastWaveDamageSum != 0)
                {
                    SkillNodeProperty preProp = new SkillNodeProperty("damage_sum", SkillNode.LastWaveDamageSum, SkillNode.CsvSkillNode);
                    if (DamageSumItem == null)
                    {
                        DamageSumItem = AssetManager.LoadUIPrefabs<ItemSkillnodeProperty>("StateUnit", true, TransformInfoParent).GetComponent<ItemSkillnodeProperty>();
                    }
                    DamageSumItem.gameObject.SetActive(true);
                    DamageSumItem.SetInfo(preProp);
                    // Placed at sibling index damageIndex + 1. Example: damage at row 2 puts the
                    // sum at position 3, directly below it while the property rows occupy the
                    // first positions under TransformInfoParent.
                    DamageSumItem.transform.SetSiblingIndex(damageIndex + 1);
                }
            }
        }

        public CsvSkillNode CsvSkillNode { get; private set; }

        /// <summary>
        /// CSV mode never shows the empty state. It switches isNode off and clears SkillNode so
        /// only the row is kept.
        /// </summary>
        public void SetCsvSkillNode(CsvSkillNode csv)
        {
            IsEmptyNode = false;
            EmptyObj.SetActive(false);
            DescObj.SetActive(true);
            OrganMark.gameObject.SetActive(true);
            isNode = false;
            SkillNode = null;
            this.CsvSkillNode = csv;
            SetShowByMode();

            IconImg.sprite = AssetManager.LoadSkillIcon(CsvSkillNode.icon, gameObject);

            TriggerObj.SetActive(csv.node_big_type == SkillBigNodeType.Trigger);
            EffecterObj.SetActive(csv.node_big_type == SkillBigNodeType.Effector);

            // Visible only in CSV mode; SetShowByMode hides it for live nodes.
            BackInterfaceNumText.text = csv.connect_node;

            for (int i = 0; i < TransBannersQualitys.Length; i++)
            {
                TransBannersQualitys[i].gameObject.SetActive(i == (int)CsvSkillNode.quality - 1);
            }

            ShowCsvSkillNodeTextContent();
            GameData.GetData().DiscoverNode(csv.basic_id);
        }

        private void ShowCsvSkillNodeTextContent()
        {
            for (int i = 0; i < TextNames.Length; i++)
            {
                TextNames[i].text = CsvSkillNode.name;
                TextNames[i].gameObject.SetActive(i == (int)CsvSkillNode.quality - 1);
            }

            this.TextDesc.text = CsvSkillNode.Desc;

            // Runtime warnings do not exist for a table row, so their area is always hidden here.
            NodeWarningTrans.gameObject.SetActive(false);
            SB.Clear();
            this.OrganMark.Show(CsvSkillNode.node_type);

            // The back-connect types are looked up through the row's back_interface key. Unlike
            // the live path, they are shown whenever any exist, whatever the child capacity.
            var backinterface = CsvManager.Instance.GetCsvBackInterface(CsvSkillNode.back_interface).back;
            int backInterfaceCount = backinterface.Length;
            if (backInterfaceCount > 0)
            {
                int backOrganMarkSetCount = (backInterfaceCount + 3 - 1) / 3;
                while (backOrganMarkSets.Count < backOrganMarkSetCount)
                {
                    BackOrganMarkSet setUnit = UIManager.Instance.LoadUIContent<BackOrganMarkSet>("BackOrganMarkSet", BackOrganMarkSetTrans);
                    backOrganMarkSets.Add(setUnit);
                }
                for (int i = 0; i < backOrganMarkSets.Count; i++)
                {
                    var setUnit = backOrganMarkSets[i];
                    bool b = i * 3 < backInterfaceCount;
                    setUnit.gameObject.SetActive(b);
                    if (b)
                    {
                        setUnit.ShowData(backinterface, i * 3);
                    }
                }
            }
            BackOrganObj.SetActive(backInterfaceCount > 0);
            SegmentLinePropersAndPorts.SetActive(backInterfaceCount > 0);

            // Property rows come straight from the CSV row, with no damage detection.
            var properties = CsvSkillNode.props;
            int diff = properties.Count - PropertiesItems.Count;
            if (diff > 0)
            {
                for (int i = 0; i < diff; i++)
                {
                    var obj = AssetManager.LoadUIPrefabs<ItemSkillnodeProperty>("StateUnit", true, TransformInfoParent).GetComponent<ItemSkillnodeProperty>();
                    PropertiesItems.Add(obj);
                }
            }
            for (int i = 0; i < PropertiesItems.Count; i++)
            {
                ItemSkillnodeProperty infoItem = PropertiesItems[i];
                if (i >= properties.Count)
                {
                    infoItem.gameObject.SetActive(false);
                }
                else
                {
                    infoItem.gameObject.SetActive(true);
                    infoItem.SetInfo(properties[i]);
                }
            }
            // Hides a damage-sum row left over from a live node shown earlier.
            if (DamageSumItem != null)
            {
                DamageSumItem.gameObject.SetActive(false);
            }
        }

        private void SetShowByMode()
        {
            BackInterfaceNumText.gameObject.SetActive(!isNode);
        }

        /// <summary>
        /// Called from both Awake and UpdateHighlight, so the highlight exists whichever of them
        /// runs first.
        /// </summary>
        private void MakeSureHighlight()
        {
            if (Highlightable == null)
            {
                Highlightable = this.SetHighlightSignObj(HighlightFrameObj);
            }
        }
        public void UpdateHighlight(bool b)
        {
            MakeSureHighlight();
            Highlightable?.UpdateHighlight(b);
        }

        public Action<SkillNodeInfoUnit> Action_OnClickUnitBtn;

        private void OnClickUnitBtn()
        {
            Action_OnClickUnitBtn?.Invoke(this);
        }

        public void ManualScroll(float v)
        {
            ScrollRect.ManualScrollVertical(v);
        }

        /// <summary>
        /// Clicks that land on UnitBtn are skipped here because the button already calls
        /// OnClickUnitBtn through its own click op.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.pointerCurrentRaycast.gameObject != UnitBtn.gameObject)
            {
                ClickEvent?.Invoke();
            }
        }

        public Action<SkillNodeInfoUnit> Action_OnPointerEnter;

        public void OnPointerEnter(PointerEventData eventData)
        {
            Action_OnPointerEnter?.Invoke(this);
        }

        public void SetWithR(bool b)
        {
            MoreHint.SetWithR(b);
        }
    }
}
