/*
 * Runs per-frame updates for skill nodes that implement IUpdateNode; the component registers
 * itself with GameDriver in Init and unregisters in OnRemoved. Nodes added or removed while the
 * update loop is running are held in cache lists and applied after the loop, because changing a
 * List during foreach throws. Battle start clears each tracked node's counters. RangeInt parses a
 * split range string and draws values from it, and SkillNodeProperty pairs a property CSV row with
 * a value.
 */
using System;
using System.Collections.Generic;
using Swift;


namespace Dradavio
{
    /// <summary>
    /// 有时间概念的技能节点的管理器，所有有时间概念的技能节点都在这里更新
    /// </summary>
    public class SkillNodesTimeManager: Component, IUpdate
    {
        /// <summary>
        /// nodeWithTimes is the live list. The two cache lists hold changes made while InForeach is
        /// true.
        /// </summary>
        private List<IUpdateNode> nodeWithTimes    = new List<IUpdateNode>();
        private List<IUpdateNode> nodesCacheAdd    = new List<IUpdateNode>();
        private List<IUpdateNode> nodesCacheRemove = new List<IUpdateNode>();
        private bool              InForeach;

        public override void Init()
        {
            base.Init();
            GameDriver.I.RegUpdate(this);
            SingletonObj<EventHub>.I.OnBattleStart_Last += OnBattleStart;
        }

        private void OnBattleStart(MapRoomData obj)
        {
            foreach (var node in nodeWithTimes)
            {
                node.ClearCount();
            }
        }

        public override void OnRemoved()
        {
            base.OnRemoved();
            GameDriver.I.RegUpdate(this, false);
            SingletonObj<EventHub>.I.OnBattleStart_Last -= OnBattleStart;
        }

        public void OnUpdate(float deltaTime)
        {
            // An exception from any node update is reported through BugReporter instead of
            // propagating to GameDriver.
            try
            {
                InForeach = true;
                foreach (var node in nodeWithTimes)
                {
                    node.UpDate(deltaTime);
                }

                InForeach = false;
                // Queued additions are applied before queued removals. A node that is both added
                // and removed in one frame is reconciled by the Add and Remove methods, so it sits
                // in at most one queue.
                foreach (var node in nodesCacheAdd)
                {
                    nodeWithTimes.Add(node);
                }
                nodesCacheAdd.Clear();
                foreach (var node in nodesCacheRemove)
                {
                    nodeWithTimes.Remove(node);
                }
                nodesCacheRemove.Clear();
            }
            catch (Exception e)
            {
                BugReporter.Instance.FrameEndToReport(e.Message, e.StackTrace);
            }
        }
        public void AddSkillNodeWithUpDate(IUpdateNode node)
        {
            if (InForeach)
            {
                // If the node was pending removal, that removal is cancelled. It is queued again
                // only if it is not already live. Example: a live node removed and then re-added
                // in the same loop is dropped from the remove queue and stays live without a
                // duplicate.
                if (!nodesCacheRemove.Remove(node) || !nodeWithTimes.Contains(node))
                {
                    nodesCacheAdd.Add(node);
                }
            }
            else
            {
                nodeWithTimes.Add(node);
            }
        }
        public void RemoveSkillNodeWithUpDate(IUpdateNode node)
        {
            if (InForeach)
            {
                // Queues the removal and cancels any add still pending for the same node.
                nodesCacheRemove.Add(node);
                nodesCacheAdd.Remove(node);
            }
            else
            {
                nodeWithTimes.Remove(node);
            }
        }
    }

    /// <summary>
    /// 掉落概率。
    /// </summary>
    public struct RangeInt
    {
        public int    min;
        public int    max;
        public string key;

        public int GetRandomValue(SRandom srand)
        {
            // The range is meant as inclusive, hence max + 1 as the upper argument; for "2~5" the
            // drawn values run from 2 to 5.
            return srand.Next(min, max + 1);
        }

        //区间范围值。[minL,minR]
        public RangeInt(string _key, string value, char split = '~')
        {
            key = _key;
            if (string.IsNullOrEmpty(value))
            {
                min = max = 0;
                return;
            }

            var args = value.SplitToIntArray(split);
            if (args.Length == 0)
            {
                min = max = 0;
                return;
            }

            if (args.Length == 1)
            {
                min = max = args[0];
                return;
            }

            min = args[0];
            max = args[1];
            if (min > max)
            {
                min = args[1];
                max = args[0];
            }
        }
    }

    public class SkillNodeProperty
    {
        public CsvSkillNodeProperty csv;
        public CsvSkillNode CsvSkillNode;
        public SkillNode SkillNode;
        public bool IsAnyProperty;
        public float     value { get; set; }//效果数值比率
        public SkillNodeProperty(CsvSkillNodeProperty _csv, float v, CsvSkillNode csvSkillNode) {
            csv = _csv;
            value = v;
            this.CsvSkillNode = csvSkillNode;
        }
        /// <summary>
        /// For an unknown id the property is only logged, leaving csv and CsvSkillNode null and
        /// value at 0.
        /// </summary>
        public SkillNodeProperty(string id, float v, CsvSkillNode csvSkillNode)
        {
            CsvSkillNodeProperty csvProp = CsvManager.Instance.GetCsvSkillNodeProperty(id);
            if (csvProp == null)
            {
                UnityEngine.Debug.Log($"null CsvSkillNodeProperty with id = {id}");
                return;
            }

            csv   = csvProp;
            value = v;
            this.CsvSkillNode = csvSkillNode;
        }
    }
}
