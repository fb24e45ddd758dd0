/*
 * Lists inventory skill nodes in a vertical infinite scroll that recycles SkillNodeIcons. Because
 * an icon is rebound to different nodes as the list scrolls, selection and compatibility are kept
 * per node in pooled SkillNodeIconStateData records, and NodeDic maps each node to the icon
 * showing it now. State changes go through the record, whose callback passes them to the mapped
 * icon if one exists, and SetData reapplies the stored state each time an icon is bound. Setup and
 * Refresh release every record and clear the map, so states do not carry over to a new data list.
 * SetPool supplies the icon pool that the base scroll reads through Pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Dradavio
{
    public class SkillNodeInventoryScroll : VerticalInfinityScroll<SkillNodeIcon, SkillNode>
    {
        /// <summary>
        /// Every icon the base scroll hands out, added by the Action_OnGet hook set in Awake.
        /// </summary>
        private List<SkillNodeIcon> Icons = new();
        private Dictionary<SkillNode, SkillNodeIcon> NodeDic = new();
        private Dictionary<SkillNode, SkillNodeIconStateData> StateDatas = new();
        private PrefabPool<SkillNodeIcon> m_Pool;

        public override PrefabPool<SkillNodeIcon> Pool => m_Pool;

        public Action<SkillNodeIcon> Action_OnSetData;

        protected override void Awake()
        {
            base.Awake();
            Action_OnGet = content =>
            {
                Icons.Add(content);
            };
        }

        public override void Setup(List<SkillNode> data)
        {
            foreach (var i in StateDatas)
                ObjectPool<SkillNodeIconStateData>.I.Release(i.Value);
            StateDatas.Clear();
            NodeDic.Clear();
            base.Setup(data);
        }

        public override void Refresh(List<SkillNode> data)
        {
            foreach (var i in StateDatas)
                ObjectPool<SkillNodeIconStateData>.I.Release(i.Value);
            StateDatas.Clear();
            NodeDic.Clear();
            base.Refresh(data);
        }

        public void SetPool(PrefabPool<SkillNodeIcon> p) => m_Pool = p;

        /// <summary>
        /// The old mapping is removed first; otherwise callbacks for the icon's previous node would
        /// restyle an icon that now shows another node. The stored states are applied after
        /// ShowData so they sit on top of the freshly bound node.
        /// </summary>
        public override void SetData(SkillNodeIcon content, SkillNode node)
        {
            if (content.SkillNode != null)
                NodeDic.Remove(content.SkillNode);
            content.Initialize();

            content.ShowData(node, SkillNodeIcon.Mode.Inventory);
            var stateData = MakeSureStateData(node);
            content.SetSelState(stateData.NodeSelState);
            content.SetCompatibleState(stateData.CompatibleState);

            NodeDic[node] = content;
            Action_OnSetData?.Invoke(content);
        }

        /// <summary>
        /// The list is copied to an array first because releasing an icon removes it from Icons
        /// during the loop.
        /// </summary>
        public void ReleaseAllInventorySkillNodeIcons()
        {
            var tempIcons = Icons.ToArray();
            foreach (var i in tempIcons)
            {
                ReleaseInventorySkillNodeIcon(i);
                Icons.Remove(i);
            }
        }

        public void ReleaseInventorySkillNodeIcon(SkillNodeIcon icon)
        {
            // The icon is returned to the pool, dropped from Icons and moved under the workshop's
            // pool transform.
            Pool.Release(icon);
            Icons.Remove(icon);
            icon.transform.SetParent(UISkillWorkshop.GetPoolTrans);
        }

        /// <summary>
        /// 背包里所有技能设置为default
        /// </summary>
        public void SetSkillNodeIconDefault()
        {
            // Goes through the data list rather than the visible icons, so off-screen nodes are
            // reset too; a node with no record gets one.
            foreach (var i in Datas)
            {
                SetNodeSelState(i, NodeSelState.Default);
                SetCompatibleState(i, CompatibleState.Default);
            }
        }

        /// <summary>
        /// 显示对应图标的可用性
        /// </summary>
        public void ShowSkillNodeIconCompatible(SkillNode target)
        {
            // ReplacedToInventory maps to Front, TotallyReplaced maps to Fully, and any other
            // result maps to None, which greys the icon.
            foreach (var data in Datas)
            {
                SetCompatibleState(data,
                    SkillNodeEx.SkillNodeCanReplace(data, target) switch
                    {
                        ReplaceableCheck.ReplacedToInventory => CompatibleState.Front,
                        ReplaceableCheck.TotallyReplaced => CompatibleState.Fully,
                        _ => CompatibleState.None,
                    }
                );
            }
        }

        /// <summary>
        /// 显示图标是否可以放到某个空节点上
        /// </summary>
        public void ShowInventorySkillNodeCanConnectToSlot(EmptyNode emptyNode)
        {
            var parentNode = emptyNode.ParentNode;
            var childIndex = emptyNode.ChildIndex;
            foreach (var data in Datas)
            {
                // Success and ChildCountLimit both count as Fully; any other connect result greys
                // the node.
                SetCompatibleState(data, parentNode.CanConnect(data, childIndex) switch
                {
                    ConnectCheck.Success => CompatibleState.Fully,
                    ConnectCheck.ChildCountLimit => CompatibleState.Fully,
                    _ => CompatibleState.None,
                });
            }
        }

        public void ShowInventoryIconSelect(SkillNodeIcon nodeIcon, NodeSelState state)
        {
            // Nodes equal to the icon's node receive the state, and every other node is reset to
            // Default.
            foreach (var data in Datas)
                SetNodeSelState(data, nodeIcon.SkillNode == data ? state : NodeSelState.Default);
        }

        #region State Handle

        public void SetNodeSelState(SkillNode node, NodeSelState state)
        {
            MakeSureStateData(node).SetNodeSelState(state);
        }

        public void SetCompatibleState(SkillNode node, CompatibleState state)
        {
            MakeSureStateData(node).SetCompatibleState(state);
        }

        /// <summary>
        /// Takes a record from the shared pool on first use and wires it to this scroll's
        /// callbacks, so later state changes reach the matching icon.
        /// </summary>
        private SkillNodeIconStateData MakeSureStateData(SkillNode node)
        {
            if (!StateDatas.TryGetValue(node, out var data))
            {
                StateDatas[node] = ObjectPool<SkillNodeIconStateData>.I.Get();
                data = StateDatas[node];
                data.SetSkillNode(node);
                data.Action_OnSetNodeSelState = OnSetNodeSelState;
                data.Action_OnSetCompatibleState = OnSetCompatibleState;
            }
            return data;
        }

        private void OnSetNodeSelState(SkillNode node, NodeSelState state)
        {
            // A node with no visible icon keeps its state only in its record, and SetData applies
            // it when an icon is bound later.
            if (NodeDic.TryGetValue(node, out var icon))
                icon.SetSelState(state);
        }

        private void OnSetCompatibleState(SkillNode node, CompatibleState state)
        {
            if (NodeDic.TryGetValue(node, out var icon))
                icon.SetCompatibleState(state);
        }
        #endregion

        #region 吸附表现

        public SkillNodeIcon GetIconAtIndex(int toIndex)
        {
            // Inside the visible range [m_FirstIndex, m_LastIndex] the icon is found directly.
            // Otherwise the content is moved by one Height in y, upward for later indices and
            // downward for earlier ones, and the buffer is rebuilt before searching. Find returns
            // null if the node is still not shown. Example: with 4 to 9 visible, index 10 moves
            // the content up once.
            if (toIndex >= m_FirstIndex && toIndex <= m_LastIndex)
                return Icons.Find(i => i.SkillNode == Datas[toIndex]);
            else if (toIndex > m_LastIndex)
            {
                FakeContentRect.anchoredPosition += new UnityEngine.Vector2(0, Height);
                UpdateContentBuffer();
                return Icons.Find(i => i.SkillNode == Datas[toIndex]);
            }
            else
            {
                FakeContentRect.anchoredPosition -= new UnityEngine.Vector2(0, Height);
                UpdateContentBuffer();
                return Icons.Find(i => i.SkillNode == Datas[toIndex]);
            }
        }

        #endregion
    }
}
