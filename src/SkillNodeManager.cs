/*
 * Manages the player's skill-node trees: starting and ending node effects on battle events, adding
 * looted or granted nodes, recycling nodes into cells, and connecting, disconnecting, replacing
 * and splitting nodes. Structural changes go through DataSideConnectSkillNode and
 * DataSideDisconnectWithParent. These keep ParentNode, the parent's child-array slot and the
 * attach/detach links in step, and fill a vacated slot with an EmptyNode. A node leaving a tree
 * goes to the component inventory if it still has children, otherwise to the node inventory. The
 * public methods raise EventHub notifications for listeners.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using System;
using System.Text;
using Swift;

namespace Dradavio
{
    public class SkillNodeManager : SingletonObj<SkillNodeManager>
    {
        private SkillNodesTimeManager TimeManager => GameCore.I.Get<SkillNodesTimeManager>();

        /// <summary>
        /// The singleton wires its battle-level, battle-end, battle-start and workshop-close
        /// handlers when it is first constructed.
        /// </summary>
        public SkillNodeManager()
        {
            SingletonObj<EventHub>.I.OnBattleStarWithLevel += OnStartMapLevel;
            SingletonObj<EventHub>.I.OnBattleEndLogic += OnBattleEnd;
            SingletonObj<EventHub>.I.OnBattleStart += OnBattleStart;
            SingletonObj<EventHub>.I.OnWorkShopClose += OnWorkShopClose;
        }

        private void OnWorkShopClose()
        {
            // Effects are applied only while a map scene exists, its battle has not ended, and it
            // is in train mode. Because NodeEffect skips nodes that are already effecting, running
            // this again does no harm.
            if (MapSceneManager.CurMapScene != null && !MapSceneManager.CurMapScene.BattleEnd)
            {
                if (MapSceneManager.CurMapScene.IsTrainMode)
                {
                    PlayerBrainsEffect();
                }
            }
        }

        private void OnBattleStart(MapRoomData obj)
        {
            PlayerBrainsEffect();
        }
        public void PlayerBrainsEffect()
        {
            foreach (var root in Player.GetPlayer().Brains)
            {
                // A brain with any un-effect reason applies none of its nodes.
                if (root.UnEffectReasons.Count == 0)
                {
                    // Walks the brain's tree and calls NodeEffect on each visited node.
                    root.ForeachNodeFromParent(s =>
                    {
                        NodeEffect(s);
                    }, true);
                }
                else
                {
                    //NOTE:如果大脑无法生效，这是基础设施出现了故障
                    if (root.UnEffectReason == BrainUnEffectReason.AbnormalReasons)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine($"brain abnormal uneffect ,count = {root.UnEffectReasons.Count}");
                        foreach (BrainUnEffectReason reason in root.UnEffectReasons)
                        {
                            sb.AppendLine(reason.ToString());
                        }

                        var key = "brain_uneffect";

                        // The PlayerPrefs key works as a once-per-device flag: the bug report is
                        // sent only the first time, while the log line is written every time.
                        if (!PlayerPrefs.HasKey(key))
                        {
                            PlayerPrefs.SetInt(key,1);
                            BugReporter.Instance.FrameEndToReport(sb.ToString(), string.Empty);
                        }

                        Debug.Log(sb.ToString());
                    }
                }
            }
            // Resets the per-wave damage total on every owned node, including nodes sitting in
            // inventories, not only effecting ones.
            foreach (var sN in Player.GetPlayer().AllSkillNodes)
            {
                sN.LastWaveDamageSum = 0;
            }
        }

        /// <summary>
        /// Ends effects on every brain whatever its un-effect reasons, since NodeEndEffect ignores
        /// nodes that are not effecting.
        /// </summary>
        private void OnBattleEnd()
        {
            foreach (var root in Player.GetPlayer().Brains)
            {
                root.ForeachNodeFromParent(s =>
                {
                    NodeEndEffect(s);
                }, true);
            }
        }
        /// <summary>
        /// The per-level looted and remaining lists start empty at each level.
        /// </summary>
        private void OnStartMapLevel()
        {
            var player = Player.GetPlayer();
            player.LevelLooted.Clear();
            player.LevelRemained.Clear();   
        }

        /// <summary>
        /// The Effecting guard makes StartEffect run at most once until EndEffect. EmptyNode
        /// placeholders never take effect.
        /// </summary>
        public void NodeEffect(SkillNode node)
        {
            if (node.Effecting)
                return;
            if(node is EmptyNode)
                return;
            node.StartEffect();
        }

        public void NodeEndEffect(SkillNode node)
        {
            if(!node.Effecting)
                return;
            node.EndEffect();
        }
        
        #region 生成SkillNode逻辑

        public void AddRemainedSkillNode(Player player, SkillNode node)
        {
            player.LevelRemained.Add(node);
        }

        /// <summary>
        /// Moves the node from the level's remaining list to its looted list, registers it in
        /// AllSkillNodes and the node inventory, notifies listeners and marks its basic_id as
        /// discovered. When CopySkillNode is on, a duplicate is built from the same CSV row, seed
        /// and level count, then looted with copyEnable false, so only one extra copy is made.
        /// </summary>
        public void LootNewSkillNode(Player player, SkillNode skillNode, bool copyEnable = true)
        {
            player.LevelLooted.Add(skillNode);
            player.LevelRemained.Remove(skillNode);
            player.AllSkillNodes.Add(skillNode);
            player.GetSkillNodeInventory(skillNode);
            SingletonObj<EventHub>.I.NotifyLootNewSkillNode(skillNode);
            GameData.GetData().DiscoverNode(skillNode.CsvSkillNode.basic_id);
            if (player.CopySkillNode && copyEnable)
            {
                var newSkillNode = SkillNodeFactory.I.CreateNode(skillNode.CsvSkillNode, skillNode.RandomSeed,skillNode.LevelCount);
                LootNewSkillNode(player, newSkillNode, false);
            }
        }

        /// <summary>
        /// Same registration as LootNewSkillNode but without the per-level lists, and with a
        /// different notification. The copy rule likewise yields at most one duplicate.
        /// </summary>
        public void GetNewSkillNode(Player player, SkillNode skillNode, bool copyEnable = true)
        {
            player.AllSkillNodes.Add(skillNode);
            player.GetSkillNodeInventory(skillNode);
            SingletonObj<EventHub>.I.NotifyGetNewSkillNode(skillNode);
            GameData.GetData().DiscoverNode(skillNode.CsvSkillNode.basic_id);
            if (player.CopySkillNode && copyEnable)
            {
                var newSkillNode = SkillNodeFactory.I.CreateNode(skillNode.CsvSkillNode, skillNode.RandomSeed,skillNode.LevelCount);
                GetNewSkillNode(player, newSkillNode, false);
            }
        }
        
        #endregion

        #region 回收SkillNode逻辑 
        /// <summary>
        /// Removes the node from AllSkillNodes and credits the cells computed by RecycleCellNum.
        /// Tree links and inventories are left to the callers.
        /// </summary>
        private void RecycleSkillNode(Player player, SkillNode skillNode)
        {
            player.AllSkillNodes.Remove(skillNode);
            int changeCell = SkillNodeEx.RecycleCellNum(skillNode, player, false);
            PlayerManager.I.AddCell( player, changeCell);
        }
        
        /// <summary>
        /// Converts the level's remaining nodes into cells using the amount the player computes.
        /// </summary>
        public void TransLevelRemainedToCell(Player player)
        {
            var changeCell = player.GetRemainedTransCell();
            PlayerManager.I.AddCell(player, changeCell);
        }
        
        /// <summary>
        /// With includeChild, every non-empty node in the subtree is detached and recycled. Without
        /// it, each non-empty child is detached and kept: it goes to the component inventory if it
        /// still has children, otherwise to the node inventory. Only the node itself is then
        /// detached and recycled.
        /// </summary>
        public void RecycleConnectedSkillNode(Player player, SkillNode skillNode, bool includeChild)
        {
            if (includeChild)
            {
                skillNode.ForeachNodeFromParent(node =>
                {
                    // EmptyNode placeholders are skipped; they are not recycled.
                    if(node.IsEmpty())
                        return;
                    DataSideDisconnectWithParent(node);
                    RecycleSkillNode(player, node);
                });
            }
            else//保留子一级的信息返回检查器
            {
                foreach (var child in skillNode.GetChildNode)
                {
                    if (child.IsEmpty())
                        continue;
                    DataSideDisconnectWithParent(child);
                    if (child.CurChildCount > 0)
                    {
                        player.GetSkillNodeComponentInventory(child);
                    }
                    else
                    {
                        player.GetSkillNodeInventory(child);
                    }
                }
                DataSideDisconnectWithChildren(skillNode);
                // The node's remaining child links are cleared before its parent link, and only
                // then is it recycled for cells.
                DataSideDisconnectWithParent(skillNode);
                RecycleSkillNode(player, skillNode);
            }
        }

        /// <summary>
        /// The node leaves the inventory before being recycled, so it is not left in both places.
        /// </summary>
        public void RecycleSkillNodeInInventory(Player player, SkillNode skillNode)
        {
            player.RemoveSkillNodeInventory(skillNode);
            RecycleSkillNode(player, skillNode);
        }
        
        /// <summary>
        /// A component is recycled as a whole: every non-empty node in its subtree is detached and
        /// turned into cells.
        /// </summary>
        public void RecycleSkillNodeInComponentInventory(Player player, SkillNode skillNode)
        {
            player.RemoveSkillNodeComponentInventory(skillNode);
            skillNode.ForeachNodeFromParent(node =>
            {
                if (node.IsEmpty())
                    return;
                DataSideDisconnectWithParent(node);
                RecycleSkillNode(player, node);
            });
        }
        #endregion

        #region 连接SkillNode逻辑

        /// <summary>
        /// The inventory changes only on success, so a failed connection check leaves the child
        /// where it was.
        /// </summary>
        public ConnectCheck ConnectFromInventory(Player player, SkillNode parent, SkillNode child, int index)
        {
            var checker = ConnectSkillNode(parent, child, index);
            if (checker == ConnectCheck.Success)
            {
                player.RemoveSkillNodeInventory(child);
                SingletonObj<EventHub>.I.NotifyInventoryRemove(child);
            }
            return checker;
        }
        
        public ConnectCheck ConnectFromComponentInventory(Player player, SkillNode parent, SkillNode child, int index)
        {
            var checker = ConnectSkillNode(parent, child, index);
            if (checker == ConnectCheck.Success)
            {
                player.RemoveSkillNodeComponentInventory(child);
                SingletonObj<EventHub>.I.NotifyComponentInventoryRemove(child);
            }
            return checker;
        }
        
        /// <summary>
        /// Uses the same check and linking as ConnectSkillNode but sends no NotifyConnectSuccess
        /// event.
        /// </summary>
        public ConnectCheck ConnectBySystem(SkillNode parent ,SkillNode child, int index)
        {
            var checker = SkillNodeEx.CanConnect(parent, child, index);
            if (checker != ConnectCheck.Success)
            {
                return checker;
            }
            DataSideConnectSkillNode(parent, child, index);
            return checker;
        }

        private ConnectCheck ConnectSkillNode(SkillNode parent ,SkillNode child, int index)
        {
            var checker = SkillNodeEx.CanConnect(parent, child, index);
            if (checker != ConnectCheck.Success)
            {
                return checker;
            }
            DataSideConnectSkillNode(parent, child, index);
            SingletonObj<EventHub>.I.NotifyConnectSuccess(parent, child, index);
            return checker;
        }
        
        /// <summary>
        /// Sets all four links. The child's ParentNode and the parent's slot at index come first,
        /// then the attach callbacks on both sides. index must be a valid slot in the parent's
        /// child array.
        /// </summary>
        private void DataSideConnectSkillNode(SkillNode parent ,SkillNode child, int index)
        {
            child.ParentNode = parent;
            parent.SetChildNode(child, index);
            child.AttachParentNode(parent);
            parent.AttachChildNode(child);
        }
        #endregion

        #region 拆分SkillNode逻辑

        /// <summary>
        /// Root nodes and EmptyNode placeholders are left alone. Otherwise the node is detached,
        /// its subtree is marked as no longer connected to a brain, and it is stored in an
        /// inventory chosen by its remaining child count.
        /// </summary>
        public void DisconnectSkillNode(Player player, SkillNode node, bool includeInside)
        {
            //根节点无法拆分
            if(node.ParentNode == null)
                return;
            //伪节点无法拆分
            if(node.IsEmpty())
                return;
            DataSideDisconnectWithParent(node);
            // With includeInside, each visited node is disconnected in turn, breaking the subtree
            // into separate inventory entries. Without it, the subtree moves as one component. A
            // recursive call on a node that is already detached returns at the root check.
            node.ForeachNodeFromParent(c =>
            {
                c.IsConnectWithBrain = false;
                if (includeInside)
                {
                    DisconnectSkillNode(player, c, includeInside);
                }
            });
            // A node that still has children is stored as a component with its subtree; a leaf
            // goes to the node inventory.
            if (node.CurChildCount > 0)
            {
                player.GetSkillNodeComponentInventory(node);
                SingletonObj<EventHub>.I.NotifyComponentInventoryAdd(node);
            }
            else
            {
                player.GetSkillNodeInventory(node);
                SingletonObj<EventHub>.I.NotifyNodeInventoryAdd(node);
            }
        }
        
        /// <summary>
        /// The slot index is read before any change. Listeners are notified while the old links
        /// still exist. The vacated slot then gets a new EmptyNode built with the parent's
        /// connectable types and the same index. Finally both sides of the link are cleared. A node
        /// without a parent is left unchanged.
        /// </summary>
        private void DataSideDisconnectWithParent(SkillNode node)
        {
            if(node.ParentNode == null)
                return;
            var parent = node.ParentNode;
            var index  = parent.GetChildNode.IndexOf(node);//记录子节点位置
            SingletonObj<EventHub>.I.NotifyOnBeforeDisConnectFormParentNode(node);
            //连接置空节点
            parent.SetChildNode(new EmptyNode(parent, parent.CsvSkillNode.node_big_type.GetCanConnect() ,index), index);
            parent.DetachFromChildNode(node);
            node.ParentNode = null;
            node.DetachFromParentNode(parent);
        }

        private void DataSideDisconnectWithChildren(SkillNode node)
        {
            foreach (var child in node.GetChildNode)
            {
                if(child.IsEmpty())
                    continue;
                DataSideDisconnectWithParent(child);
            }
        }

        #endregion

        #region 替换SkillNode逻辑

        /// <summary>
        /// TotallyReplaced puts node into target's slot and reattaches target's non-empty children
        /// to node, packed from index 0. For example, target children [A, Empty, B] become node
        /// children A at 0 and B at 1, and target goes to the node inventory. ReplacedToInventory
        /// sends target's children and target to inventories separately before node takes the slot.
        /// None reports "notcompatible".
        /// </summary>
        public bool ReplaceSkillNodeFromInventoryNode(Player player ,SkillNode node, SkillNode target, out string fail)
        {
            fail = string.Empty;
            ReplaceableCheck replace  = SkillNodeEx.SkillNodeCanReplace(node, target);
            switch (replace)
            {
                //相同节点大小替换
                case ReplaceableCheck.TotallyReplaced:
                    var parent = target.ParentNode;
                    // The index must be read before detaching, because afterwards target is no
                    // longer in the parent's array.
                    var index  = Array.IndexOf(parent.GetChildNode, target);//记录子节点位置
                    
                    DataSideDisconnectWithParent(target);
                    // The children are copied first, because detaching writes EmptyNodes into
                    // target's own child array.
                    var childNodes = target.GetChildNode.ToArray();
                    DataSideDisconnectWithChildren(target);
                    
                    DataSideConnectSkillNode(parent, node, index);
                    player.RemoveSkillNodeInventory(node);
                    player.GetSkillNodeInventory(target);
                    int i = 0;
                    foreach (var child in childNodes)
                    {
                        if(child.IsEmpty())
                            continue;
                        DataSideConnectSkillNode(node, child, i);
                        i++;
                    }
                    return  true;
                //大节点替换小节点
                case ReplaceableCheck.ReplacedToInventory:
                    var parent1 = target.ParentNode;
                    var index1  = Array.IndexOf(parent1.GetChildNode, target);//记录子节点位置
                    //基础设施的子节点无法替换，需要遍历整颗分离
                    foreach (var child in target.GetChildNode)
                    {
                        // Each child leaves with its own subtree; empty slots return at the
                        // placeholder check. Target then goes to an inventory based on its own
                        // remaining child count.
                        DisconnectSkillNode(player, child, false);
                    }
                    DisconnectSkillNode(player, target, false);
                    DataSideConnectSkillNode(parent1, node, index1);
                    player.RemoveSkillNodeInventory(node);
                    return  true;
                case ReplaceableCheck.None:
                    fail = "notcompatible";
                    break;
            }
            return false;
        }
        
        /// <summary>
        /// Both replaceable results take the same path: the replaced component leaves with its
        /// subtree intact, and node takes its slot from the component inventory.
        /// </summary>
        public bool ReplaceSkillNodeFromInventoryComponentSet(Player player ,SkillNode node, SkillNode replaced, out string fail)
        {
            fail = string.Empty;
            ReplaceableCheck replace  = SkillNodeEx.SkillNodeComponentCanReplace(node, replaced);
            switch (replace)
            {
                case ReplaceableCheck.TotallyReplaced:
                case ReplaceableCheck.ReplacedToInventory:
                    var parent = replaced.ParentNode;
                    var index  = Array.IndexOf(parent.GetChildNode, replaced);
                    DisconnectSkillNode(player, replaced, false);
                    DataSideConnectSkillNode(parent, node, index);
                    player.RemoveSkillNodeComponentInventory(node);
                    return true;
                case ReplaceableCheck.None:
                    fail = "notcompatible";
                    break;
            }
            return false;
        }

        /// <summary>
        /// Only the node itself moves into the empty slot. It is first detached from its old
        /// parent, and each of its non-empty children goes to an inventory with its own subtree.
        /// </summary>
        public ConnectCheck ChangeConnectFromMapSkillNodeToSlot(Player player,SkillNode node, EmptyNode emptyNode)
        {
            var parent = emptyNode.ParentNode;
            var index  = emptyNode.ChildIndex;
            
            var checker = SkillNodeEx.CanConnect(parent, node, index, true);
            if(checker != ConnectCheck.Success)
                return checker;

            DataSideDisconnectWithParent(node);
            foreach (var child in node.GetChildNode)
            {
                if(child.IsEmpty())
                    continue;
                DisconnectSkillNode(player, child, false);
            }
            DataSideConnectSkillNode(parent, node, index);
            return ConnectCheck.Success;
        }
        
        /// <summary>
        /// Unlike the single-node move, the node keeps its whole subtree and is simply relinked
        /// into the slot.
        /// </summary>
        public ConnectCheck ChangeConnectFromMapNodeComponentToSlot(Player player,SkillNode node, EmptyNode emptyNode)
        {
            var parent = emptyNode.ParentNode;
            var index  = emptyNode.ChildIndex;
            
            var checker = SkillNodeEx.CanConnect(parent, node, index, true);
            if(checker != ConnectCheck.Success)
                return checker;

            DataSideDisconnectWithParent(node);
            DataSideConnectSkillNode(parent, node, index);
            return ConnectCheck.Success;
        }
        
        /// <summary>
        /// A parent relation between the two nodes blocks only ReplacedToInventory. A
        /// TotallyReplaced swap is allowed, since it exchanges nodes within the same slots.
        /// </summary>
        public bool ReplaceSkillNodeFromMapSkillNode(Player player ,SkillNode node, SkillNode target, out string fail)
        {
            fail = string.Empty;
            ReplaceableCheck replace = SkillNodeEx.SkillNodeCanReplace(node, target);
            //两个节点父子关系冲突
            if (SkillNodeEx.IsParent(node, target, false) && replace == ReplaceableCheck.ReplacedToInventory)
            {
                //同格替换不需要判断父子关系
                fail = "parentconflict";
                return false;
            }
            switch (replace)
            {
                case ReplaceableCheck.TotallyReplaced:
                    //target回退
                    var parent = target.ParentNode;
                    var index  = Array.IndexOf(parent.GetChildNode, target); 
                    // Both nodes are detached and their children saved before any reconnection.
                    // Then node takes target's slot with target's children, and target takes
                    // node's slot with node's children, each packed from index 0.
                    DataSideDisconnectWithParent(target);
                    var childNodes = target.GetChildNode.ToArray();
                    DataSideDisconnectWithChildren(target);
                    
                    //node回退
                    var parent1 = node.ParentNode;
                    var index1  = Array.IndexOf(parent1.GetChildNode, node);
                    DataSideDisconnectWithParent(node);
                    var childNodes1 = node.GetChildNode.ToArray();
                    DataSideDisconnectWithChildren(node);
                    
                    //node放入target位置
                    DataSideConnectSkillNode(parent, node, index);
                    int i = 0;
                    foreach (var child in childNodes)
                    {
                        if(child.IsEmpty())
                            continue;
                        DataSideConnectSkillNode(node, child, i);
                        i++;
                    }
                    //target放入node位置
                    DataSideConnectSkillNode(parent1, target, index1);
                    i = 0;
                    foreach (var child in childNodes1)
                    {
                        if(child.IsEmpty())
                            continue;
                        DataSideConnectSkillNode(target, child, i);
                        i++;
                    }
                    return  true;
                //大节点替换小节点
                case ReplaceableCheck.ReplacedToInventory:
                    // Node is pulled from its old slot first. Target's children and target go to
                    // inventories, and so do node's own non-empty children, so node lands alone in
                    // target's slot.
                    var parent2 = target.ParentNode;
                    var index2  = Array.IndexOf(parent2.GetChildNode, target);//记录子节点位置
                    //push小节点
                    DataSideDisconnectWithParent(node);
                    //基础设施的子节点无法替换，需要遍历整颗分离
                    foreach (var child in target.GetChildNode)
                    {
                        DisconnectSkillNode(player, child, false);
                    }
                    DisconnectSkillNode(player, target, false);
                    foreach (var child in node.GetChildNode)
                    {
                        if(child.IsEmpty())
                            continue;
                        DisconnectSkillNode(player, child, false);
                    }
                    //放入该位置
                    DataSideConnectSkillNode(parent2, node, index2);
                    return  true;
                default:
                    fail = "notcompatible";
                    return false;
            }
        }
        
        /// <summary>
        /// Any parent relation between the two blocks the move. TotallyReplaced swaps the two
        /// subtrees between their slots. ReplacedToInventory moves node's subtree into the slot and
        /// sends replaced, whole, to an inventory.
        /// </summary>
        public bool ReplaceSkillNodeFromMapNodeComponent(Player player ,SkillNode node, SkillNode replaced, out string fail)
        {
            fail = string.Empty;
            //两个节点父子关系冲突
            if (SkillNodeEx.IsParent(node, replaced, false))
            {
                fail = "parentconflict";
                return false;
            }
            ReplaceableCheck replace  = SkillNodeEx.SkillNodeComponentCanReplace(node, replaced);
            switch (replace)
            {
                case ReplaceableCheck.TotallyReplaced:
                    var parent = replaced.ParentNode;
                    var index  = Array.IndexOf(parent.GetChildNode, replaced);
                    DataSideDisconnectWithParent(replaced);
                    var parent1 = node.ParentNode;
                    var index1 = Array.IndexOf(parent1.GetChildNode, node);
                    DataSideDisconnectWithParent(node);
                    DataSideConnectSkillNode(parent, node, index);
                    DataSideConnectSkillNode(parent1, replaced, index1);
                    return true;
                case ReplaceableCheck.ReplacedToInventory:
                    DataSideDisconnectWithParent(node);
                    var parent2 = replaced.ParentNode;
                    var index2 = Array.IndexOf(parent2.GetChildNode, replaced);
                    DisconnectSkillNode(player, replaced, false);
                    DataSideConnectSkillNode(parent2, node, index2);
                    return true;
            }
            // Reached for None or any other check result.
            fail = "notcompatible";
            return false;
        }        
        #endregion
        
        #region 拆分组件
                    
        /// <summary>
        /// Removes the component from its inventory and breaks every node of its subtree apart into
        /// separate inventory entries. The root has no parent, so its own disconnect call returns
        /// at the root check, and it is then stored as a single node.
        /// </summary>
        public void SplitNodeComponent(Player player, SkillNode skillNode)
        {
            player.RemoveSkillNodeComponentInventory(skillNode);
            skillNode.ForeachNodeFromParent(node =>
            {
                DisconnectSkillNode(player, node, true);
            }, false);
            player.GetSkillNodeInventory(skillNode);
        }
        #endregion
    }
}
