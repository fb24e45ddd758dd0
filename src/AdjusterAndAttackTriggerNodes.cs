/*
 * Two trigger node types fire their child effects in three forms: with a position, with a
 * transform, or with only the sender. Each run hands every live child of the matching effect
 * interface the same arguments, in slot order, and then announces activation through
 * TriggerActivate. The adjuster variant also has a capacity, drawn from the CSV row with the
 * node's seeded generator during setup. GetCapacity lowers that capacity according to the row's
 * entry value and the node's current children.
 */
using Swift;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using UnityEngine;

namespace Dradavio
{
    public class AdjusterTriggerNode : SkillTriggerNode, INoActorTrigger, IIntervalPosTrigger, IIntervalTransTrigger, INodeCapacity
    {
        /// <summary>
        /// Base capacity, drawn once at setup; GetCapacity derives the live value from it without
        /// changing it.
        /// </summary>
        private int capacity;
        protected override void SetCsvData_Internal(CsvSkillNode csv, SRandom srand)
        {
            base.SetCsvData_Internal(csv, srand);
            // Runs after the base setup has drawn its values, so the capacity draw comes later in
            // the same seeded sequence.
            capacity = SkillNodeCsvEx.GetNodeCapacity(this, srand);
        }
        /// <summary>
        /// Effects run in child-slot order, and activation is announced after them even when no
        /// child matches the interface.
        /// </summary>
        public void TriggerWithPos(Actor sender, Vector3 pos)
        {
            foreach (var item in GetEffectChildNodes<IEffectWithPos>()) //效果拆分，后续可做效果拆解
            {
                item.Effect(sender, pos);
            }
            TriggerActivate();
        }

        public void Trigger(Actor sender)
        {
            foreach (var item in GetEffectChildNodes<INoActorEffect>()) //效果拆分，后续可做效果拆解
            {
                item.Effect(sender);
            }
            TriggerActivate();
        }

        public void TriggerWithTrans(Actor sender, Transform trans)
        {
            foreach (var item in GetEffectChildNodes<IEffectWithTrans>()) //效果拆分，后续可做效果拆解
            {
                item.Effect(sender, trans);
            }
            TriggerActivate();
        }

        /// <summary>
        /// Entries outside 49 to 54 return the base capacity unchanged.
        /// </summary>
        public int GetCapacity()
        {
            int v = capacity;
            bool isBreak;
            switch (CsvSkillNode.entry)
            {
                case 49:// 单独类型依次增加1一点容量，最多增加5点容量
                    // Example: a capacity of 5 with two non-empty children gives 3.
                    v -= CurChildCount;
                    break;
                case 50://复数同类节点增加4点容量
                    // All non-empty children must share the first child's node type, because any
                    // other type stops the scan and cancels the reduction. Example: three children
                    // of one type subtract 4, while two different types, or a single child,
                    // subtract nothing.
                    isBreak = false;
                    List<EnumNodeType> list50 = new List<EnumNodeType>();
                    foreach(SkillNode node in this.GetChildNode)
                    {
                        if (node is EmptyNode)
                        {
                            continue;
                        }

                        if(list50.Count >0 && !list50.Contains(node.NodeType))
                        {
                            isBreak = true;
                            break;
                        }
                        list50.Add(node.NodeType);
                    }

                    if(!isBreak)
                    {
                        if (list50.Count > 1)
                        v -= 4;
                    }

                    break;
                case 51://复数同编号节点增加4点容量
                    // Same rule as entry 50, but it compares basic_id instead, so two children
                    // with id 7 subtract 4 while ids 7 and 8 do not.
                    isBreak = false;
                    List<int> list51 = new List<int>();
                    foreach (SkillNode node in this.GetChildNode)
                    {
                        if (node is EmptyNode)
                        {
                            continue;
                        }

                        if (list51.Count > 0 && !list51.Contains(node.CsvSkillNode.basic_id))
                        {
                            isBreak = true;
                            break;
                        }
                        list51.Add(node.CsvSkillNode.basic_id);
                    }

                    if (!isBreak)
                    {
                        if (list51.Count > 1)
                            v -= 4;
                    }

                    break;
                case 52://召唤物同同设定增加2点容量
                    // Subtracts 2 only once, at the first summon child, however many summon
                    // children there are.
                    foreach (SkillNode node in this.GetChildNode)
                    {
                        if (node is SummonEffectNode)
                        {
                            v -= 2;
                            break;
                        }
                        
                    }
                    break;
                case 53://同编号同设定增加2点容量
                    var list53 = new List<int>() ;
                    // This is the opposite of entry 51: every non-empty child needs a distinct
                    // basic_id. Ids 3 and 5 subtract 2, while a repeated id stops the scan and
                    // keeps the capacity.
                    isBreak = false;
                    foreach (SkillNode node in this.GetChildNode)
                    {
                        if (node is EmptyNode)
                        {
                            continue;
                        }

                        if(list53.Contains(node.CsvSkillNode.basic_id))
                        {
                            isBreak = true;
                            break;
                        }
                        list53.Add(node.CsvSkillNode.basic_id);
                    }

                    if (!isBreak)
                    {
                        if (list53.Count > 1)
                            v -= 2;
                    }
                    break;
                case 54: // 自己只要有子节点，最多就只能连接 0-1
                    // Only exactly one non-empty child subtracts 1; no children or several leave
                    // the capacity as it is.
                    if (CurChildCount == 1)
                    {
                        v -= 1;
                    }
                    break;
            }
            // The result passes through SetMin(0) before it is returned.
            return v.SetMin(0);
        }
    }
    /// <summary>
    /// Same three trigger forms as the adjuster node, with no capacity rules.
    /// </summary>
    public class AttackTriggerNode : SkillTriggerNode, INoActorTrigger, IIntervalPosTrigger, IIntervalTransTrigger
    {
        public void TriggerWithPos(Actor sender, Vector3 pos)
        {
            foreach(var item in GetEffectChildNodes<IEffectWithPos>())
            {
                item.Effect(sender, pos);
            }
            TriggerActivate();
        }

        public void Trigger(Actor sender)
        {
            foreach (var item in GetEffectChildNodes<INoActorEffect>())
            {
                item.Effect(sender);
            }
            TriggerActivate();
        }

        public void TriggerWithTrans(Actor sender, Transform trans)
        {
            foreach (var item in GetEffectChildNodes<IEffectWithTrans>())
            {
                item.Effect(sender,trans);
            }
            TriggerActivate();
        }
    }
}
