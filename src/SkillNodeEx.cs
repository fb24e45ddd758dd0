/*
 * Helper extensions for a tree of skill nodes whose children sit in fixed slots, where a slot
 * holds a child, an EmptyNode or null. Connection and replacement checks compare BackConnectType
 * masks against each node's NodeType. Traversals visit the non-empty nodes of a subtree, and the
 * layout routine gives every slot a depth column and a row position through
 * CountSkillNodeTotalTail. Capacity, recycle-value and brain helpers fold subtree values with
 * player bonuses. The create methods build buffs, area and aura skills, summons and supplies from
 * a node and register them with their singleton managers, some with a timed removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Swift;

namespace Dradavio
{
    public static class SkillNodeEx
    {
        /// <summary>
        /// Entry point that always marks the call as the head, so the player's scale is applied
        /// exactly once to the whole sum.
        /// </summary>
        public static int RecycleCellNum(this SkillNode node, Player p, bool includeChild = false)
        {
            return RecycleCellNum(node, p, includeChild, true);
        }

        /// <summary>
        /// A four-argument call picks this overload; recursive calls pass ishead false so that
        /// children add only their raw value.
        /// </summary>
        static int RecycleCellNum(this SkillNode node, Player p, bool includeChild = false, bool ishead = true)
        {
            // Base value by quality: Medium gives 50, Low gives 30 and any other quality gives 70.
            int num = node.CsvSkillNode.quality == SkillNodeRarity.Medium ? 50 :node.CsvSkillNode.quality == SkillNodeRarity.Low?30:70;


            // Only non-empty slots add their own recursive total, so empty or null slots are worth
            // nothing.
            if (includeChild)
            {
                foreach (var item in node.GetChildNode)
                {
                    if (!item.IsEmpty())
                    {
                        num += RecycleCellNum(item, p, includeChild, false);
                    }
                }
            }

            // The scale is applied once at the head and the int cast truncates. For example, a
            // Medium head with a Low child and one child of another quality sums 50 + 30 + 70 =
            // 150, and with a scale of 0.2 it returns 180.
            if (ishead)
            {
                num = (int)(num * (1 + p.ExRecycleCellNummAddScale));
            }

            return num;

        }


        //检查父子关系
        public static bool CheckParentChildRelation(SkillNode node0, SkillNode node1, out SkillNode parent, out SkillNode child)
        {
            // IsParent looks through all ancestors, not just the direct parent, so either node may
            // sit several levels above the other. When both arguments are the same node, both
            // checks fail and both outs are null.
            if (node0.IsParent(node1))
            {
                parent = node0;
                child = node1;
                return true;
            }

            if (node1.IsParent(node0))
            {
                parent = node1;
                child = node0;
                return true;
            }

            parent = null;
            child = null;
            return false;
        }

        //parent 是 child 的父节点
        public static bool IsParent(this SkillNode parent, SkillNode child, bool includingSelf = false)
        {
            if (includingSelf && parent == child)
            {
                return true;
            }
            // Walks from the child's parent up to the root; the child itself matches only when
            // includingSelf is set.
            for (var n = child.ParentNode; n != null; n = n.ParentNode)
            {
                if (n == parent)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure is returned, so a call that breaks
        /// several rules reports the earliest one. index is the parent slot the child would fill.
        /// </summary>
        public static ConnectCheck CanConnect(this SkillNode parent, SkillNode child, int index, bool allowReplace = false)
        {
            if (parent == child)
            {
                return ConnectCheck.ConnectToSelf;
            }
            // With allowReplace the child may still hang elsewhere and the slot may be occupied,
            // since a swap is meant.
            if (!allowReplace)
            {
                if (child.ParentNode != null)
                {
                    return ConnectCheck.AlreadyConnected;
                }
                if(!parent.GetChildNode[index].IsEmpty())
                {
                    return ConnectCheck.ChildExisted;
                }
            }
            // Nodes of the same big type may never connect directly, whatever their interfaces.
            if(parent.CsvSkillNode.node_big_type == child.CsvSkillNode.node_big_type)
            {
                return ConnectCheck.SameNodeType;
            }
            // If the child is already an ancestor of the parent, linking it below would close a
            // loop in the tree.
            for (var n = parent.ParentNode; n != null; n = n.ParentNode)
            {
                if (n == child)
                {
                    return ConnectCheck.RingConnection;
                }
            }
			// Success needs at least one shared bit between the parent's accepted types and the
			// child's type flag.
			if ((parent.BackConnectType & child.CsvSkillNode.NodeType) > 0)
            {
                return ConnectCheck.Success;
            }
            else
            {
                return ConnectCheck.ErrorInterface;
            }
        }

        /// <summary>
        /// True only for a one-level link in either direction; grandparents do not count, and a
        /// null on either side gives false.
        /// </summary>
        public static bool IsDirectConnectNode(this SkillNode node,SkillNode node2)
        {
            if (node == null ||node2 == null)
                return false;

            return node.ParentNode == node2 || node2.ParentNode == node;
        }

        /// <summary>
        /// Pre-order walk: a node is handled before its slots, which are taken left to right.
        /// containSelf affects only the starting node, since every non-empty descendant is visited
        /// with it set. The filter skips only the action, so children of a filtered node are still
        /// visited.
        /// </summary>
        public static void ForeachNodeFromParent(this SkillNode node, Action<SkillNode> action, bool containSelf = false, Func<SkillNode, bool> filter = null, Func<bool> breakCondition = null)
        {
            // Checked on entry to each node, so once it turns true each remaining node returns at
            // once without acting.
            if(breakCondition != null && breakCondition())
            {
                return;
            }
            if (containSelf)
            {
                if (filter == null || filter(node))
                {
                    action?.Invoke(node);
                }
            }
            foreach (var item in node.GetChildNode)
            {
                if (!item.IsEmpty())
                {
                    ForeachNodeFromParent(item, action, true, filter, breakCondition);
                }
            }
        }

        /// <summary>
        /// Post-order counterpart: every non-empty child subtree is handled before the node itself,
        /// and there is no break condition.
        /// </summary>
        public static void ForeachNodeFromChild(this SkillNode node, Action<SkillNode> action, bool containSelf = false, Func<SkillNode, bool> filter = null)
        {
            foreach (var item in node.GetChildNode)
            {
                if (!item.IsEmpty())
                {
                    ForeachNodeFromChild(item, action, true, filter);
                }
            }
            if (containSelf)
            {
                if (filter == null || filter(node))
                {
                    action?.Invoke(node);
                }
            }
        }

        public static bool IsEmpty(this SkillNode node)
        {
            return node == null || node is EmptyNode;
        }

        /// <summary>
        /// Keeps the input order and drops every element that is not a T, nulls included.
        /// </summary>
        public static List<T> GetSkillNodeType<T>(this IEnumerable<SkillNode> nodes) where T : SkillNode
        {
            var res = new List<T>();
            foreach (var n in nodes)
            {
                if (n is T t)
                {
                    res.Add(t);
                }
            }
            return res;
        }


        /// <summary>
        /// Searches the node first and then its ancestors for the first T.
        /// </summary>
        public static T GetSkllNodeTypeInParents<T>(this SkillNode node) where T : SkillNode
        {
            if (node == null)
                return default;

            // A node without a parent yields default here, before the type test. The root of a
            // tree is therefore never returned, even when it is a T.
            if (node.ParentNode == null)
                return default;

            if (node is T t)
                return t;

            return GetSkllNodeTypeInParents<T>(node.ParentNode);

        }


        /// <summary>
        /// Lays the tree out left to right: x is the depth and y a row position, each parent is
        /// centred on its slots, and the head is moved to (0, 0). The returned array is indexed by
        /// depth and holds every node and EmptyNode slot; null slots get no entry. Example: take a
        /// head whose two slots hold a leaf A and an EmptyNode E, with a non-zero CurChildCount. It
        /// ends with the head at (0, 0), A at (1, -0.5) and E at (1, 0.5).
        /// </summary>
        public static List<(SkillNode node, float x, float y)>[] CalculateSkillMap(this SkillNode head)
        {
            var dic = new Dictionary<SkillNode, (int depth, int size)>();
            var total = 0;
            // Fills dic with the depth and leaf-slot size of each node and EmptyNode. It also sets
            // total to the deepest depth reached, so total + 1 rows are needed.
            CountSkillNodeTotalTail(head, 0, dic,ref total);
            var lineNodes = new List<SkillNode>[total + 1];
            foreach (var kp in dic)
            {
                var (n, d) = (kp.Key, kp.Value.depth);
                if (lineNodes[d] == null)
                {
                    lineNodes[d] = new List<SkillNode>();
                }
                lineNodes[d].Add(n);
            }

            // The first pass runs in depth order, so a parent's y is always set before its
            // children read it.
            var layoutDic = new Dictionary<SkillNode, (int x, int y)>();
            for (int i = 0; i < lineNodes.Length; i++)
            {
                for (int j = 0; j < lineNodes[i].Count; j++)
                {
                    var n = lineNodes[i][j];
                    if (n == head)
                    {
                        layoutDic[n] = (0, 0);
                    }
                    else
                    {
                        // The row offset is the sum of the sizes of the slots before this one. An
                        // empty or null slot takes one row, and a subtree takes as many rows as it
                        // has leaf slots. A child in slot 2, after a subtree of size 3 and an
                        // empty slot, sits 4 rows below its parent's y.
                        var idx = n.ParentNode.GetChildNode.IndexOf(n);
                        var acc = 0;
                        for (int k = 0; k < idx; k++)
                        {
                            var cn = n.ParentNode.GetChildNode[k];
                            if (cn.IsEmpty())
                            {
                                acc++;
                            }
                            else
                            {
                                acc += dic[cn].size;
                            }
                        }
                        layoutDic[n] = (i, acc + layoutDic[n.ParentNode].y);
                    }
                }
            }

            var resArr = new List<(SkillNode node, float x, float y)>[total + 1];
            // The second pass runs from the deepest row up, so the final y of every child in row i
            // + 1 is known when its parent in row i is placed.
            for (int i = lineNodes.Length - 1; i >= 0; i--)
            {
                resArr[i] = new List<(SkillNode node, float x, float y)>();
                for (int j = 0; j < lineNodes[i].Count; j++)
                {
                    var n = lineNodes[i][j];
                    var (x, y) = layoutDic[n];
                    // Leaves and empty slots keep the y from the first pass.
                    if (n.IsEmpty()||n.MaxChildNodeCount == 0)
                    {
                        resArr[i].Add((n, x, y));
                    }
                    else if(n.CurChildCount == 0)
                    {
                        // A node with slots but no children is centred over its own slots: with 3
                        // slots it moves down by (3 - 1) / 2 = 1.
                        resArr[i].Add((n, x, y + (n.MaxChildNodeCount - 1f) / 2));
                    }
                    else
                    {
                        var children = n.GetChildNode;
                        var sum = 0f;
                        var slotY = y;
                        foreach (var c in children)
                        {
                            // A null slot has no entry in row i + 1, so it adds the running start
                            // row of its slot instead. Every other slot adds its final y.
                            sum += c == null ? slotY : resArr[i + 1].First(p => p.node == c).y;
                            slotY += c.IsEmpty() ? 1 : dic[c].size;
                        }
                        // Dividing by MaxChildNodeCount averages over all slots, so the parent
                        // sits midway between its first and last slot.
                        resArr[i].Add((n, x, sum / n.MaxChildNodeCount));
                    }
                }
            }

            // Row 0 holds only the head, so subtracting its position moves the head to the origin
            // and shifts everything else with it.
            var (_, centerX, centerY) = resArr[0][0];
            for (int i = resArr.Length - 1; i >= 0; i--)
            {
                var lineArr = resArr[i];
                for (int j = 0; j < lineArr.Count; j++)
                {
                    resArr[i][j] = (resArr[i][j].node, resArr[i][j].x - centerX, resArr[i][j].y - centerY);
                }
            }

            return resArr;
        }

        /// <summary>
        /// Returns the number of leaf slots under node, which is the number of rows the subtree
        /// takes, and records (depth, count) for node in dic. Example: slots holding a leaf, a
        /// null, and a child whose two slots are empty give 1 + 1 + 2 = 4.
        /// </summary>
        public static int CountSkillNodeTotalTail(this SkillNode node, int depth, Dictionary<SkillNode, (int, int)> dic,ref int maxDepth)
        {
            var count = 0;
            
            maxDepth = Math.Max(depth, maxDepth);

            // A node with no slots is a leaf and takes one row.
            if (node.MaxChildNodeCount == 0)
            {
                count = 1;

            }

            else
            {
                foreach (var child in node.GetChildNode)
                {
                    // Empty and null slots each take one row.
                    if (child == null || child is EmptyNode)
                    {
                        count += 1;
                        // Null slots are only counted and have no entry in dic. EmptyNode slots
                        // are keyed one by one.
                        if (child != null)
                        {
                            dic[child] = (depth + 1, 1);
                            maxDepth = Math.Max(depth + 1, maxDepth);
                        }
                    }
                    else
                    {
                        count += child.CountSkillNodeTotalTail(depth + 1, dic,ref maxDepth);
                    }
                }
            }
            // This is written after the children, so dic holds every descendant before the node
            // itself.
            dic[node] = (depth, count);
            return count;
        }

        /// <summary>
        /// Counts only the open slots (null or EmptyNode) below node; unlike
        /// CountSkillNodeTotalTail, a node without slots adds nothing. maxDepth is raised for each
        /// node visited but not for empty slots, and no dictionary is filled.
        /// </summary>
        public static int CountTotalChildNodeInterface(this SkillNode node, int depth, ref int maxDepth)
        {
            var count = 0;
            maxDepth = Math.Max(depth, maxDepth);
            foreach (var child in node.GetChildNode)
            {
                if (child == null||child is EmptyNode)
                {
                   count += 1;
                }
                else
                {
                    count += child.CountTotalChildNodeInterface(depth + 1, ref maxDepth);
                }
            }
            return count;
        }

        /// <summary>
        /// Returns maxDepth + 2 and the number of open slots in the subtree.
        /// </summary>
        public static (int ,int) CalculateSkillNodeArea(this SkillNode node)
        {
            var maxDepth = 0;
            var cap = CountTotalChildNodeInterface(node, 0, ref maxDepth);
            return (maxDepth + 2, cap);
        }

        /// <summary>
        /// Counts the non-empty descendants, plus the node itself when containsSelf is set.
        /// </summary>
        public static int ChildNodeCount(this SkillNode node ,bool containsSelf = false)
        {
            var total = 0;
            ForeachNodeFromParent(node,(n) =>
            {
                total++;
            },containsSelf,filter:n=>!n.IsEmpty());
           
            return total;
        }

        /// <summary>
        /// Sums a capacity over the non-empty nodes of the subtree. Each node adds GetCapacity when
        /// it implements INodeCapacity, or 1 otherwise. Debuff and AttackTrigger nodes add the
        /// matching player bonus, and every node that shares its basic_id with another adds
        /// SameNodeCapacityAdd once.
        /// </summary>
        public static int ChildNodeCapacity(this SkillNode node, bool containsSelf = false)
        {
            var total = 0;
            // When no player is found, all player bonuses are skipped and only node capacities
            // count.
            var player = Player.GetPlayer();
            var basic_nodes = new List<int>();
            var same_nodes = new List<int>();
            ForeachNodeFromParent(node, (n) =>
            {
                if(player != null && n.NodeType == EnumNodeType.Debuff)
                {
                    total += player.BellyExBrainCapacity;
                }
                if (player != null && n.NodeType == EnumNodeType.AttackTrigger)
                {
                    total += player.SpineExBrainCapacity;
                }
                if (n is INodeCapacity nc)
                {
                    total += nc.GetCapacity();
                }
                else
                {
                    total +=1;
                }
                

                var basic_id = n.CsvSkillNode.basic_id;
                // same_nodes ends up with one entry per node whose basic_id occurs more than once.
                // The second occurrence adds two entries, covering the first, and each later one
                // adds one. basic_ids A, A, A, B give three entries.
                if(basic_nodes.Contains(basic_id))
                {
                    if(same_nodes.Contains(basic_id))
                    {
                        same_nodes.Add(basic_id);
                    }
                    else
                    {
                        same_nodes.Add(basic_id);
                        same_nodes.Add(basic_id);
                    }
                }
                basic_nodes.Add(basic_id);

            }, containsSelf, filter: n => !n.IsEmpty());
            
            // With the three entries from A, A, A, B, the bonus is 3 times SameNodeCapacityAdd.
            if(same_nodes.Count >0 && player != null)
            {
                total += player.SameNodeCapacityAdd * same_nodes.Count;
            }

            return total;
        }


        /// <summary>
        /// The buff is set up with the node, duration and maxlayer before it is handed to
        /// BuffManager, which then receives the requested layer count.
        /// </summary>
        public static ActorBuff CreateAndAddBuff(this SkillNode node,int buffID, Actor target, Actor releaser, float duration, int maxlayer, int layer = 1)
        {
            var buff = SingletonObj<SkillFactory>.I.CreateActorBuff(buffID, target, releaser, 1);
            buff.InitSkillNode(node);
            buff.DurationTime = duration;
            buff.MaxLayer = maxlayer;
            SingletonObj<BuffManager>.I.AddActorBuff(buff, layer);
            return buff;
        }

		/// <summary>
		/// Creates the ray through the factory by name, fills in the node and releaser, then
		/// registers it with SkillManager.
		/// </summary>
		public static ActorRaySkill CreateAndAddActorRaySkill(this RayEffectNode node,  Actor realeaser, Actor target)
		{
            var skill = SingletonObj<SkillFactory>.I.CreateMapFuncSkill("ActorRaySkill", target) as ActorRaySkill;
            skill.ReleaseNode = node;
            skill.Releaser = realeaser;
            
			SingletonObj<SkillManager>.I.AddActorRaySkill(skill);
            return skill;
		}


        /// <summary>
        /// Gives the big type allowed on the other side of a link: triggers pair with effectors,
        /// effectors and initial nodes pair with triggers, and any other type throws.
        /// </summary>
        public static SkillBigNodeType GetCanConnect(this SkillBigNodeType type)
        {
            return type switch
            {
                SkillBigNodeType.Trigger => SkillBigNodeType.Effector,
                SkillBigNodeType.Effector or SkillBigNodeType.Initial => SkillBigNodeType.Trigger,
                _ => throw new Exception($"error on GetCanConnect {type}")
            };
        }
     

        /// <summary>
        /// Decides whether node can take target's place. None means a parent refuses the types,
        /// ReplacedToInventory means a slot or child-type check fails, and TotallyReplaced means
        /// all checks pass. target must have a parent, since its ParentNode is read without a
        /// check.
        /// </summary>
        public static ReplaceableCheck SkillNodeCanReplace(this SkillNode node, SkillNode target)
        {
            if (node == target)
            {
                return ReplaceableCheck.None;
            }
            bool canBeParent, canReplace;
            // A detached node is a one-way move: only target's parent must accept node, and node
            // must accept target's children and have at least as many slots.
            if (node.ParentNode == null) 
            {
                canBeParent = target.ParentNode.BackConnectTypes.Contains(node.CsvSkillNode.node_type);
                canReplace = node.CanSucceedTargetChildren(target) && !(node.MaxChildNodeCount < target.CurChildCount);
            }
            else
            {
                // An attached node means a swap, so each parent must accept the other node and
                // each node must be able to take over the other's children.
                canBeParent = target.ParentNode.BackConnectTypes.Contains(node.CsvSkillNode.node_type)
                    && node.ParentNode.BackConnectTypes.Contains(target.CsvSkillNode.node_type);
                var ex = node.CanSucceedTargetChildren(target) && !(node.MaxChildNodeCount < target.CurChildCount);
                var ez = target.CanSucceedTargetChildren(node) && !(target.MaxChildNodeCount < node.CurChildCount);
                canReplace = ex && ez;
            }

            // Parent acceptance is checked first, so it outranks the children check.
            if (!canBeParent)
            {
                return ReplaceableCheck.None;
            }
            if (!canReplace)
            {
                return ReplaceableCheck.ReplacedToInventory;
            }

            return ReplaceableCheck.TotallyReplaced;
            
        }

        /// <summary>
        /// Adds one rule to SkillNodeCanReplace: if target is an ancestor of node, the result drops
        /// to ReplacedToInventory.
        /// </summary>
        public static ReplaceableCheck SkillNodeComponentCanReplace(this SkillNode node, SkillNode target)
        {
            if (node.SkillNodeCanReplace(target) == ReplaceableCheck.None)
            {
                return ReplaceableCheck.None;
            }
            if (target.IsParent(node))
            {
                return ReplaceableCheck.ReplacedToInventory;
            }
            return ReplaceableCheck.TotallyReplaced;
        }


        /// <summary>
        /// True when every non-empty child of target shares at least one type bit with node's
        /// BackConnectType; a target without children passes.
        /// </summary>
        private static bool CanSucceedTargetChildren(this SkillNode node, SkillNode target)
        {
            foreach (var item in target.GetChildNode)
            {
                if (!item.IsEmpty() && (node.BackConnectType & item.CsvSkillNode.NodeType) == 0)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Returns the node itself when it is a brain. Otherwise the loop overwrites res at each
        /// ancestor up to the root, so the result is the root cast to BrainNode, or null when the
        /// root is not one.
        /// </summary>
        public static BrainNode GetBrain(this SkillNode node)
        {
            if (node is BrainNode brain)
                return brain;
            BrainNode res = null;
            for (var tmpNode = node.ParentNode; tmpNode != null; tmpNode = tmpNode.ParentNode)
            {
                res = tmpNode as BrainNode;
            }
            return res;
        }


        /// <summary>
        /// Builds an area skill that ticks every 0.25 s, sets its damage as below, initialises it
        /// from the node and registers it with SkillManager.
        /// </summary>
        public static AreaSkill CreateAreaskill(this SkillNode node, Actor releaser, UnityEngine.Vector3 pos, int buffid, float durationTime, int effectID, float range,int damage = 0,ActorBuff createBuff = null)
        {

            var skill = new AreaSkill
            {
                Interval = 0.25f,
                DurationTime = durationTime,
                Pos = pos,
                BuffID = buffid,
                Range = range,
                AreaEffectID = effectID,
                Releaser = releaser,
                CreateBuff = createBuff
            };
            // A damage of 0 means the node's own Damage is used, but only for entries that deal
            // area damage; otherwise the given value, 0 included, is used.
            if(damage == 0 && node.SkillNodeAreaCauseDamage())
            {
                skill.Damage = node.Damage;
            }
            else
            {
                skill.Damage = damage;
            }
            skill.InitWithNode(node);

            SingletonObj<SkillManager>.I.AddAreaSkill(skill);
            return skill;
        }

        /// <summary>
        /// True only for the listed entry values.
        /// </summary>
        static bool SkillNodeAreaCauseDamage(this SkillNode node)
        {
            var entry = node.CsvSkillNode.entry;
            switch(entry)
            {
                case 21:
                case 23:
                case 24:
                case 25:
                case 26:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The follow transform is set before AddAuraSkill, so the aura is registered already bound
        /// to it.
        /// </summary>
        public static AreaSkillAura CreateAureole(this SkillNode node, Actor releaser, UnityEngine.Transform trans, int buffid, float durationTime, int effectID, float range)
        {
            var skill = CreateAreaskillAura(node, releaser, buffid, durationTime, effectID, range);
            skill.FollowTrans = trans;

            SingletonObj<SkillManager>.I.AddAuraSkill(skill, trans);
            return skill;
        }


        static AreaSkillAura CreateAreaskillAura(SkillNode node, Actor releaser, int buffid, float durationTime, int effectID, float range)
        {
            var skill = new AreaSkillAura
            {
                Interval = 0.25f,
                DurationTime = durationTime,
            };
            // Aura damage comes only from the node, with no override, and only for entries that
            // deal area damage.
            if (node.SkillNodeAreaCauseDamage())
            {
                skill.Damage = node.Damage;
            }
            skill.BuffID = buffid;
            skill.Range = range;
            skill.AreaEffectID = effectID;
            skill.Releaser = releaser;
            skill.InitWithNode(node);
            return skill;
        }

        /// <summary>
        /// The buff inherits the area skill's node, duration and releaser. Its layer cap comes from
        /// a BuffEffectNode or falls back to 1, and one layer is added.
        /// </summary>
        public static ActorBuff CreateAndAddActorBuff(this AreaSkill areaSkill, int buffID, Actor target)
        {
            var buff = SingletonObj<SkillFactory>.I.CreateActorBuff(buffID, target, null, 1);
            buff.InitSkillNode(areaSkill.ReleaseNode);
            buff.DurationTime = areaSkill.DurationTime;
            buff.Releaser = areaSkill.Releaser;
            if (areaSkill.ReleaseNode is BuffEffectNode releaseNode)
            {
                buff.MaxLayer = releaseNode.Maxlayer;
            }
            else
            {
                buff.MaxLayer = 1;
            }
            SingletonObj<BuffManager>.I.AddActorBuff(buff, 1);
            return buff;
        }


        /// <summary>
        /// Only creates and sets up the actor; unlike SummonActor, it does not add the actor to
        /// ActorManager, track it or schedule its end.
        /// </summary>
        public static Actor CreateSummonActorData(this SummonEffectNode node, Actor summoner, int actorID, Pos pos )
        {
            return SingletonObj<ActorFactory>.I.CreateActor(actorID, pos.x, pos.y, a =>
             {
                 a.Summoner = summoner;
                 a.SummonEffectNode = node;
                 a.IsTrap = node.IsTrapNode;
                 if (node.IsMasochisticNode)
                 {
                     a.Team = Team.CanHitByPlayerSummoned;
                 }
             });
        }

        /// <summary>
        /// Creates the summon and tracks it in the node's summonedLst, raising the summoner's count
        /// when tmpActor.IsSummon, then adds it to ActorManager. A Duration below zero means the
        /// summon has no timed end.
        /// </summary>
        public static void SummonActor(this SummonEffectNode node, Actor summoner, int actorID, Pos pos, Action<Actor> afterAdd = null)
        {
            var tmpActor = SingletonObj<ActorFactory>.I.CreateActor(actorID, pos.x, pos.y, a =>
             {
                 a.Summoner = summoner;
                 a.SummonEffectNode = node;
                 a.IsTrap = node.IsTrapNode;
                 if (node.IsMasochisticNode)
                 {
                     a.Team = Team.CanHitByPlayerSummoned;
                 }
             });
            node.summonedLst.Add(tmpActor);

            if (tmpActor.IsSummon)
            {
                summoner.SummerCount++;
            }
            SingletonObj<ActorManager>.I.AddActor(tmpActor, (a) =>
            {
                afterAdd?.Invoke(a);

                var time = node.Duration;
                if (time >= 0)
                {
                    var taskId = SkillTimeEX.AddTimeTask(node, time, () =>
                    {
                        // The timer acts only while the actor is still in summonedLst, so it does
                        // nothing for a summon already taken out of that list.
                        if (node.summonedLst.Contains(tmpActor))
                        {
                            SingletonObj<ActorManager>.I.ActorDie(tmpActor);
                            if (summoner != null && tmpActor.IsSummon)
                            {
                                summoner.SummerCount--;
                            }
                            // The task id is cleared and the actor untracked once it has died.
                            tmpActor.SummonDurationTaskID = null;
                            node.summonedLst.Remove(tmpActor);
                        }
                    });
                    tmpActor.SummonDurationTaskID = taskId;
                    
                }
            });
        }

        /// <summary>
        /// Works like SummonActor but with no tracking list or count. A Duration of zero or more
        /// removes the supply with the reason timeend when the task fires.
        /// </summary>
        public static void CreateSupplies(this SuppliesEffectNode node, Actor sender, int actorID, Pos pos, Action<Actor> afterAdd)
        {
            var tmpActor = SingletonObj<ActorFactory>.I.CreateActor(actorID, pos.x, pos.y, a =>
            {
                a.SuppliesEffectNode = node;
                a.Summoner = sender;
            });
            SingletonObj<ActorManager>.I.AddActor(tmpActor, (a) =>
            {
                afterAdd?.Invoke(a);

                var time = node.Duration;
                if (time >= 0)
                {
                    var taskId = SkillTimeEX.AddTimeTask(node, time, () =>
                    {
                        SingletonObj<ActorManager>.I.RemoveActor(tmpActor, "timeend");
                        tmpActor.SummonDurationTaskID = null;
                    });
                    tmpActor.SummonDurationTaskID = taskId;
                }
            });
        }



        /// <summary>
        /// Adds or updates a property on the node. listProperty_internal stays sorted by csv layer:
        /// a new property goes before the first entry of a higher layer, or at the end. With layers
        /// 1, 1, 3, a layer 2 property lands at index 2.
        /// </summary>
        public static void SetSkillNodeProperty(this SkillNode node, string key, float value, bool fromAnyDic = false)
        {
            //根据注入的名称 添加数据
            if (node == null)
            {
                return;
            }
            var csv = CsvManager.Instance.GetCsvSkillNodeProperty(key);
            // Unknown keys are ignored, and so is a zero value unless the property is marked
            // show_zero.
            if (csv == null || (value == 0 && !csv.show_zero))
            {
                return;
            }

            var prop = new SkillNodeProperty(csv, value, node.CsvSkillNode);
            prop.SkillNode = node;
            prop.IsAnyProperty = fromAnyDic;
            for (int i = 0; i < node.listProperty_internal.Count; i++)
            {
                var item = node.listProperty_internal[i];
                if (item.csv.layer > csv.layer)
                {
                    node.listProperty_internal.Insert(i, prop);
                    return;
                }
                else if (item.csv.layer == csv.layer && item.csv.id == key)
                {
                    // A matching key on the same layer only has its value updated; the new prop
                    // and its IsAnyProperty flag are dropped.
                    item.value = value;
                    return;
                }
            }
            node.listProperty_internal.Add(prop);
        }


        /// <summary>
        /// Pooled object with empty get and release hooks; its pool makes new instances through
        /// CreateNewOne.
        /// </summary>
        public class SkillNodeMap : IPoolItem
        {

#pragma warning disable CS0169
#pragma warning disable CS0649
#pragma warning disable CS0414
#pragma warning restore CS0414
            public class SkillNodeMapPool : global::ObjectPool<global::Dradavio.SkillNodeEx.SkillNodeMap>
            {

                /// <inheritdoc/>
                protected override global::Dradavio.SkillNodeEx.SkillNodeMap CreateNewOne()
                {
                    return new global::Dradavio.SkillNodeEx.SkillNodeMap();
                }
            }
#pragma warning restore CS0414
#pragma warning restore CS0649
#pragma warning restore CS0169
            public void OnGet()
            {

            }

            public void OnRelease()
            {

            }
        }



        /// <summary>
        /// Looks two levels down: for each non-empty child that has children, the first
        /// BuffEffectNode grandchild supplies its buff's buff_effect. Returns "default" when the
        /// node has no children or no such grandchild exists.
        /// </summary>
        public static string GetMutationSuffix(this SkillNode node)
        {
            string mutationEffect = "default";
            if (node.CurChildCount == 0)
            {
                return mutationEffect;
            }
            foreach (var childNode in node.GetChildNode)
            {
                if (childNode != null && !(childNode is EmptyNode) && childNode.CurChildCount != 0)
                {
                    foreach (var child in childNode.GetChildNode)
                    {
                        if (child is BuffEffectNode)
                        {
                            return CsvManager.Instance.GetCsvActorBuff(child.CsvSkillNode.buff_id).buff_effect;
                        }
                    }

                }
            }
            return mutationEffect;
        }

        /// <summary>
        /// Only melee and projectile nodes get a name, built as ani_folder, an underscore and the
        /// mutation suffix; a folder f with no buff below gives f_default.
        /// </summary>
        public static string GetMutationAniNameMeleeOrProjectile(this SkillNode node)
        {
            if (!(node is MeleeEffectNode) && !(node is ProjectileNode))
            {
                return null;
            }
            return $"{node.CsvSkillNode.ani_folder}_{GetMutationSuffix(node)}";
        }

        

        /// <summary>
        /// Builds the effect name from the node's prefabs_name plus a suffix. It falls back to the
        /// _default form whenever no suffix is found or the combined name is not listed by
        /// GetCsvOrganEffectInventory.
        /// </summary>
        public static string GetOrganEffectSuffix(this SkillNode node)
        {
            string effectName = null;

            effectName = CsvManager.Instance.GetCsvSkillNodeEffect(node.CsvSkillNode.basic_id).prefabs_name;
            var defaultRes = $"{effectName}_default";



            if (node.CurChildCount == 0)
            {
                return defaultRes;
            }
            // A buff two levels below the node decides first.
            var res = GetNearBuffNodeRes(node);
            
            if(!string.IsNullOrEmpty(res))
            {
                res = $"{effectName}_{res}";
                var csvRes = CsvManager.Instance.GetCsvOrganEffectInventory(res);
                if (csvRes == null)
                {
                    return defaultRes;
                }
                else
                {
                    return res;
                }
            }
            else if(node is SummonEffectNode sNode)
            {
                // For a summon without such a buff, the first non-summon SkillEffectNode
                // grandchild decides alone through its own grandchildren. Its result or the
                // default is returned at once.
                foreach (var childNode in sNode.GetChildNode)
                {
                    if (childNode != null && !(childNode is EmptyNode) && childNode.CurChildCount != 0)
                    {
                        foreach (var child in childNode.GetChildNode)
                        {
                            if(child is SkillEffectNode son && !(son is SummonEffectNode))
                            {
                                var sonRes = GetNearBuffNodeRes(child);
                                res = $"{effectName}_{sonRes}";
                                if (string.IsNullOrEmpty(sonRes) || CsvManager.Instance.GetCsvOrganEffectInventory(res) == null)
                                {
                                    return defaultRes;
                                }
                                else
                                {
                                    return res;
                                }
                            }
                           
                        }
                    }
                }
                return defaultRes;
            }
            else
            {
                return defaultRes;
            }
        }

        /// <summary>
        /// Same two-level search as GetMutationSuffix, but returns null when nothing is found.
        /// </summary>
        static string GetNearBuffNodeRes(SkillNode node)
        {
            string effect = null;
            foreach (var childNode in node.GetChildNode)
            {
                if (childNode != null && !(childNode is EmptyNode) && childNode.CurChildCount != 0)
                {
                    foreach (var child in childNode.GetChildNode)
                    {
                        if (child is BuffEffectNode)
                        {
                            effect = CsvManager.Instance.GetCsvActorBuff(child.CsvSkillNode.buff_id).buff_effect;
                            return effect;
                        }
                    }

                }
            }
            return null;
        }

        /// <summary>
        /// The first matching case wins: a created buff gives the explosion variant, then comes an
        /// area effect, then an aura; otherwise the result is null.
        /// </summary>
        public static string GetMutationAniAreaEffect(this BuffEffectNode node, AreaSkill area)
        {
            var buffEffect = CsvManager.Instance.GetCsvActorBuff(node.CsvSkillNode.buff_id);
            if (area.CreateBuff != null )
            {
                return $"area_{buffEffect.buff_effect}explosion";
            }
            else if(node.IsAreaEffect)
            {
                return $"area_{buffEffect.buff_effect}";
            }
            else if(node.IsAuraEffect)
            {
                return $"aura_{buffEffect.buff_effect}";
            }
            return null;
        }

        /// <summary>
        /// 只通过节点id判定
        /// </summary>
        public static bool IsDotDamage(this SkillNode node)
        {
            // Both entry values are also in the SkillNodeAreaCauseDamage list.
            if (node.CsvSkillNode.entry == 25 || node.CsvSkillNode.entry == 26)
                return true;
            return false;
        }

        /// <summary>
        /// Counts how many distinct type bits are used by the nodes below the brain that owns this
        /// node; the result is 0 when no brain is found.
        /// </summary>
        public static int GetBrainInLinkOrganTypeCount(this SkillNode node)
        {
            int types = 0;
            var counter = 0;
            var brain = GetBrain(node);
            if (brain == null)
                return 0;

            // The brain itself is not included, and the traversal skips empty slots.
            ForeachNodeFromParent(brain, n => types |= n.CsvSkillNode.NodeType);

			// Counts set bits one at a time; types 0b1011 gives 3.
			while (types > 0)
			{
				counter += types % 2;
				types >>= 1;
			}

            return counter;
		}

        /// <summary>
        /// 移除让脑子不能工作的理由
        /// </summary>
        public static void EffectBrainLink(this BrainNode brain, BrainUnEffectReason reason)
		{
			if (brain == null)
			{
                UnityEngine.Debug.Log("try EffectBrainLink null brain");
                return;
            }
				
			// Removing a reason that is not recorded changes nothing and sends no event.
			if (!brain.UnEffectReasons.Remove(reason))
				return;

			// While other reasons remain, the brain stays off and shows the most recently added
			// reason. Only when the list is empty does it return to NormalEffect and announce
			// re-effect.
			if (brain.UnEffectReasons.Count > 0)
			{
				brain.UnEffectReason = brain.UnEffectReasons.Last();
				SingletonObj<EventHub>.I.NotifyOnBrainLoseEffect(brain, brain.UnEffectReason);
			}
			else
			{
				brain.UnEffectReason = BrainUnEffectReason.NormalEffect;
				SingletonObj<EventHub>.I.NotifyOnBrainReEffect(brain);
			}
		}

        /// <summary>
        /// 让脑子不能工作的理由
        /// </summary>
		public static void LoseEffectBrainLink(this BrainNode brain, BrainUnEffectReason reason)
		{
			if (brain == null)
			{
                UnityEngine.Debug.Log("try LoseEffectBrainLink null brain");
                return;
            }
				
			// A reason already recorded is ignored, so each reason is stored once and end effects
			// are not sent again for it.
			if (brain.UnEffectReasons.Contains(reason))
				return;

			// Ends the effect of the brain and every non-empty node below it before the reason is
			// recorded and the event sent.
			brain.ForeachNodeFromParent(n =>SingletonObj<SkillNodeManager>.I.NodeEndEffect(n), true);
			brain.UnEffectReason = reason;
			brain.UnEffectReasons.Add(reason);
			SingletonObj<EventHub>.I.NotifyOnBrainLoseEffect(brain, reason);
		}
	}
}
