/*
 * A skill-tree node is built from a CSV row and a random seed, holds its child slots and its
 * parent link, and tracks whether it is linked to a brain, how deep it sits, and why it may run
 * abnormally. Setup goes through SetCsvData, which fixes ID, UID and seed and then calls the
 * overridable SetCsvData_Internal, and child slots start as EmptyNode placeholders. Links are kept
 * both as references and as UIDs: Sync persists the UIDs, and AfterAllTreeNodeCreatDone turns them
 * back into references once every node exists. Setting IsConnectWithBrain drives depth,
 * notifications and abnormal-reason checks, while ResolvesDamage feeds DamageCalc and fires kill
 * triggers.
 */
using Swift;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Subclasses extend SetCsvData_Internal and SyncNode to add their own drawn and persisted
    /// values.
    /// </summary>
    public class SkillNode : SerializableData, ITimeTask
    {
        public int ID;
        public string UID;

        public SkillBigNodeType SkillBigNodeType; //大节点类型
        /// <summary>
        /// Bit mask built from BackConnectTypes in SetBackConnect: each type id adds 1 &lt;&lt; id.
        /// </summary>
        public int BackConnectType; //节点挂载类型
        public EnumNodeType NodeType;

        public float AtkSpeed = 0; //攻速
        public float range = 0; //范围
        /// <summary>
        /// Kept so the node can be rebuilt: passing the same seed and row to SetCsvData yields the
        /// same drawn values.
        /// </summary>
        private int randomSeed = 0; //生成随机数种子
        /// <summary>
        /// Compared with each organ's min_wave in SetBackConnect.
        /// </summary>
        private int levelCount; //生成技能节点时的关卡数
        /// <summary>
        /// Summed from each ResolvesDamage result and capped at 1,000,000,000.
        /// </summary>
        public int LastWaveDamageSum = 0;
        /// <summary>
        /// 技能自然衰退比率
        /// </summary>
        public float Decay_Rate;
        /// <summary>
        /// 技能是不是生效的 是否生效规则参见 GetConnectivity 方法中的逻辑
        /// </summary>
        public bool Effecting;

        /// <summary>
        /// Raw scale drawn for trigger nodes; it is read through DamageEffectcale, which applies
        /// player bonuses.
        /// </summary>
        public float damageEffectcale;
        /// <summary>
        /// Default damage used by the two-argument ResolvesDamage.
        /// </summary>
        public int Damage;//伤害的数值，也是衰退更新后的数值
        public float CritProbility; //暴击几率

        /// <summary>
        /// The ParentNode setter keeps parentNodeUID equal to the parent's UID. Only the UID is
        /// synced, and AfterAllTreeNodeCreatDone restores the reference.
        /// </summary>
        private string parentNodeUID;
        private SkillNode parentNode;
        /// <summary>
        /// Equals the slot count made by SetMaxChildCount, with empty slots included.
        /// </summary>
        public int MaxChildNodeCount = 0;
        /// <summary>
        /// 大脑连接状态
        /// </summary>
        private bool connectWithBrain;
        //关联后端接口
        public List<int> BackConnectTypes = new List<int>();

        /// <summary>
        /// 一些任意的属性的字典
        /// </summary>
        public Dictionary<string, int> AnyDic = new Dictionary<string, int>();

        /// <summary>
        /// 异常状态原因
        /// </summary>
        public HashSet<SkillNodeUnNormalEffectReason> AbnormalEffectReason = new HashSet<SkillNodeUnNormalEffectReason>();
        /// <summary>
        /// Depth below the brain: 0 for the brain itself, the parent's depth + 1 when connected,
        /// and int.MaxValue when disconnected.
        /// </summary>
        public int DeepFormBrain = int.MaxValue;

        /// <summary>
        /// Cached on connect so the disconnect notification can name the brain the node left.
        /// </summary>
        private BrainNode curBrainNode;

        public SkillNode()
        {
        }

        /// <summary>
        /// Set only in SetCsvData_Internal, so it is null before setup, which ToString checks.
        /// </summary>
        public CsvSkillNode CsvSkillNode
        {
            get;
            private set;
        }

        public float Range(Actor atker)
        {
            return ParameterCal.GetNodeRangeWithAddScale(range, atker, this);
        }

        /// <summary>
        /// Example: a scaled range of 3 gives 9.
        /// </summary>
        public float RangeSquare(Actor atker)
        {
            return Mathf.Pow(Range(atker), 2);
        }

        /// <summary>
        ///     获取技能节点的间隔 单位 cuv
        /// </summary>
        /// <returns></returns>
        public float GetInterval(Actor actor)
        {
            // Without an actor the raw AtkSpeed is used; CalAbnormalReason passes the player.
            float atk = AtkSpeed;
            if (actor != null)
            {
                //攻速加成*
                atk = ParameterCal.GetAttackSpeed(AtkSpeed, actor, this);
            }

            // Example: an attack speed of 2 gives 1000 / 2 = 500.
            var timeInterval = 1000 / atk;
            return timeInterval;
        }

        public int RandomSeed
        {
            get { return randomSeed; }
        }

        public int LevelCount
        {
            get { return levelCount; }
        }

        /// <summary>
        /// True when no map scene is loaded; this also makes ResolvesDamage stop early.
        /// </summary>
        public bool BattleEnd
        {
            get
            {
                return MapSceneManager.CurMapScene == null
                          || MapSceneManager.CurMapScene.BattleEnd;
            }
        }

        #region CsvData

        /// <summary>
        /// 由CSV数据和随机数种子初始化数据。
        /// 注意这里的随机数仍然会被使用，如果几个节点要保证生成的数据一样，需赋值一样的种子。
        /// </summary>
        /// <param name="seed"></param>
        /// <returns></returns>
        public void SetCsvData(CsvSkillNode csv, SRandom srand, int lc)
        {
            ID = csv.id;
            // A new UID is created on every call, so a node rebuilt from a stored seed still gets
            // a new identity.
            UID = FC.CreateUID();
            // One value is drawn from the caller's generator and becomes this node's seed, and a
            // private generator is built from it. The node's values therefore depend only on that
            // seed, and the caller's sequence advances by one value per node.
            randomSeed = srand.Next();
            levelCount = lc;

            SRandom seedRandom = new SRandom(randomSeed);
            SetCsvData_Internal(csv, seedRandom);

        }

        /// <summary>
        /// Takes the seed directly, so passing a stored RandomSeed with the same row reproduces the
        /// values the first overload drew.
        /// </summary>
        public void SetCsvData(CsvSkillNode csv, int seed, int lc)
        {
            ID = csv.id;
            UID = FC.CreateUID();
            randomSeed = seed;
            levelCount = lc;
            SRandom seedRandom = new SRandom(randomSeed);
            SetCsvData_Internal(csv, seedRandom);

        }

        protected virtual void SetCsvData_Internal(CsvSkillNode csv, SRandom srand)
        {
            // Order matters here. CsvSkillNode must be set before SetMaxChildCount and
            // SetBackConnect read it, and each step consumes srand in turn, so reordering them
            // changes every value drawn for a given seed.
            CsvSkillNode = csv;

            SkillBigNodeType = csv.node_big_type;

            NodeType = (EnumNodeType)csv.NodeType;

            SetMaxChildCount(srand);
            AtkSpeed = SkillNodeCsvEx.GetRandomAtkSpeed(csv, this, srand);//攻速范围
            range = SkillNodeCsvEx.GetRange(csv, this, srand);
            // Example: a drawn decay of 15 becomes 0.15.
            Decay_Rate = SkillNodeCsvEx.GetDecayScale(this, srand) / 100f; //衰减范围
            // Each ranged extra value in the row is drawn, kept in AnyDic under its key, and
            // applied to the node as a property.
            foreach (var pair in CsvSkillNode.any.RangeDataDic)
            {
                var rangeData = pair.Value;
                int value = pair.Value.GetRandomValue(srand);
                AnyDic.Add(pair.Key, value);
                SkillNodeEx.SetSkillNodeProperty(this, rangeData.key, value, true);
            }
            // Back-connection types are drawn only for nodes that have at least one child slot.
            if (MaxChildNodeCount > 0)
            {
                SetBackConnect(srand);
            }
        }

        #endregion CsvData

        /// <summary>
        /// Looked up from GameCore on every access.
        /// </summary>
        private SkillNodesTimeManager TimeManager
        {
            get { return GameCore.I.Get<SkillNodesTimeManager>(); }
        }

        /// <summary>
        /// Update nodes are registered with the time manager before the effect is announced.
        /// </summary>
        public virtual void StartEffect()
        {
            Effecting = true;
            if (this is IUpdateNode)
                TimeManager.AddSkillNodeWithUpDate(this as IUpdateNode);
            SingletonObj<EventHub>.I.NotifySkillNodeEffect(this);
        }

        private void AfterSetCharacterTalent()
        {
            CalAbnormalReason();
        }

        /// <summary>
        /// Reverses StartEffect and also cancels every pending timed task of the node.
        /// </summary>
        public virtual void EndEffect()
        {
            Effecting = false;
            if (this is IUpdateNode)
                TimeManager.RemoveSkillNodeWithUpDate(this as IUpdateNode);
            SingletonObj<EventHub>.I.NotifySkillNodeLoseEffect(this);

            RemoveTask();
        }

        public Player Player
        {
            get
            {
                return Dradavio.Player.GetPlayer();
            }
        }

        /// <summary>
        /// Timed actions stored by key; RemoveTask goes through every key.
        /// </summary>
        private Dictionary<string, Action> skillTaskDic = new Dictionary<string, Action>();

        public Dictionary<string, Action> TaskDic
        {
            get
            {
                return skillTaskDic;
            }
        }

        public virtual void RemoveTask()
        {
            // Iterates a copy of the keys, so the loop is unaffected if RemovetimeTask changes
            // TaskDic.
            foreach (var c in TaskDic.Keys.ToArray())
            {
                SkillTimeEX.RemovetimeTask(this, c);
            }
        }

        /// <summary>
        /// 当前节点的影响系数 这个系数是受到当前节点的符文加成的影响的
        /// </summary>
        public float DamageEffectcale
        {
            get
            {
                // A raw scale of 0 returns 0 without applying bonuses; CalAbnormalReason treats 0
                // or less as LowDamageEffect.
                if (damageEffectcale == 0)
                {
                    return 0;
                }
                return ParameterCal.GetGetNodeDamageEffectWithActorAddScale(damageEffectcale, this, Player);
            }
        }

        /// <summary>
        /// 能不能伤害对方
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public virtual bool CanHitActor(Actor atker, Actor target)
        {
            // Decided by the attacker's side, unlike CanDamage, which checks against the player.
            return atker.IsEnemy(target);
        }

        public virtual bool CanDamage(Actor target)
        {
            // A target must be an enemy of the player and must not be on the
            // CanHitByPlayerSummoned team.
            if (!Dradavio.Player.GetPlayer().IsEnemy(target))
            {
                return false;
            }

            if (target.Team == Team.CanHitByPlayerSummoned)
            {
                return false;
            }
            return true;
        }

        public void ResolvesDamage(Actor atker, Actor target)
        {
            int damage = Damage;
            ResolvesDamage(atker, target, damage);
        }

        /// <summary>
        /// 触发伤害 
        /// </summary>
        /// <param name="target"></param>
        /// <param name="damage"></param>
        public void ResolvesDamage(Actor atker, Actor target, int damage)
        {
            //闪电链怪物击杀是是为空的报错
            if (BattleEnd)
            {
                return;
            }
            // A node that is not effecting still deals damage after this block. The first time, a
            // report listing every brain's nodes and this node's parent chain is sent, and a
            // PlayerPrefs flag stops later calls from sending it again. If building the report
            // throws, the hit is dropped.
            if (!Effecting)
            {
                try
                {
                    var key = "uneffect_skill";
                    if (!PlayerPrefs.HasKey(key))
                    {
                        PlayerPrefs.SetInt(key, 1);
                        var builder = new StringBuilder();
                        builder.AppendLine(string.Format("skill attach  connectwith brain = {0},  Effecting = {1}, this is {2}", IsConnectWithBrain, Effecting, ToString()));
                        builder.AppendLine("SkillNode:");
                        for (int i = 0; i < Player.Brains.Count; i++)
                        {
                            builder.AppendLine(string.Format("--------大脑{0}-------", i));
                            Player.Brains[i].ForeachNodeFromParent(n =>
                            {
                                builder.AppendLine("  " + n.ToString());
                            });
                        }

                        builder.AppendLine("---------------------self link info----------------------------");
                        // Walks from this node up through parentNode until it reaches a node with
                        // no parent.
                        void getInfoNode(SkillNode c_node)
                        {
                            if (c_node == null)
                                return;
                            builder.AppendLine($"{c_node.ToString()}");
                            getInfoNode(c_node.parentNode);
                        }
                        getInfoNode(this);
                        builder.AppendLine("---------------------self brain info----------------------------");
                        var selfBrain = SkillNodeEx.GetBrain(this);
                        if (selfBrain != null)
                        {
                            builder.AppendLine($"self brain abnormal count {selfBrain.AbnormalEffectReason.Count},brain effectinf = {selfBrain.Effecting}");
                        }
                        BugReporter.Instance.FrameEndToReport(builder.ToString(), string.Empty);
                    }
                    Debug.Log("effect error");
                }
                catch (Exception e)
                {
                    return;
                }
            }
            if (!CanDamage(target))
            {
                return;
            }

            // Pooled input object that carries the damage, target, node, crit chance and attacker.
            DamageCalcInputDataWrap data = ObjectPool<DamageCalcInputDataWrap>.I.Get();
            data.damage = damage;
            Player player = Dradavio.Player.GetPlayer();
            // Only non-DoT damage gets the player's NotDotDamageAddScale bonus.
            if (!SkillNodeEx.IsDotDamage(this))
            {
                data.skillAddScale += player.NotDotDamageAddScale;
            }
            data.target = target;
            data.SkillNode = this;
            data.criteProbility = ParameterCal.GetCritProbability(CsvSkillNode, CritProbility,player, this);
            data.attacker = atker;
            bool killed;
            // Returns the damage dealt and sets killed to show whether the target died.
            int damageValue = DamageCalc.Excute(data, out killed);

            LastWaveDamageSum += damageValue;
            // Example: a sum of 999,999,500 plus 800 is held at 1,000,000,000.
            if (LastWaveDamageSum >= 1000000000)
            {
                LastWaveDamageSum = 1000000000;
            }

            if (killed)
            {
                // Only effect nodes fire Kill. Each child actor-event trigger gets the attacker
                // and a list holding only the target.
                var notDotTrigger = this as SkillEffectNode;
                if (notDotTrigger != null)
                {
                    foreach (var actorTrigger in notDotTrigger.GetTrigggerChildNodes<IActorEventTrigger>())
                    {
                        actorTrigger.TriggerEvent(atker, NodeEvent.Kill, new List<Actor>() { target });
                    }
                }
            }
        }

        public SkillNode ParentNode
        {
            get
            {
                return parentNode;
            }
            set
            {
                // Assigning the current parent again does nothing, so no reasons are recomputed.
                if (parentNode == value)
                {
                    return;
                }

                parentNode = value;
                if (parentNode != null)
                {
                    parentNodeUID = value.UID;
                }
                else
                {
                    parentNodeUID = null;
                }

                // Detaching clears all abnormal reasons, and attaching recomputes them against the
                // new parent; neither changes the brain connection.
                if (parentNode == null)
                {
                    AbnormalEffectReason.Clear();
                }
                else
                {
                    CalAbnormalReason();
                }
            }
        }

        public int CurChildCount
        {
            get
            {
                // Counts the slots that are not empty placeholders.
                return ChildNodes.Count(c => !c.IsEmpty());
            }
        }

        /// <summary>
        /// Parallel to ChildNodes by index, with a null entry marking a free slot; this array is
        /// what Sync stores.
        /// </summary>
        public string[] ChildNodeUIDs = new string[0];
        protected SkillNode[] ChildNodes = new SkillNode[0];
        /// <summary>True once the node is disposed; its parent then skips it when listing children.</summary>
        public bool Disposeed { get; protected set; }

        /// <summary>
        /// 初始化子节点数量
        /// </summary>
        /// <param name="value"></param>
        public void SetMaxChildCount(SRandom srand)
        {
            // Example: an amount of 3 gives three EmptyNode placeholders with indices 0 to 2,
            // three null UIDs, and a MaxChildNodeCount of 3.
            var amount = SkillNodeCsvEx.GetRandomNodeCount(CsvSkillNode, this, srand);
            ChildNodes = new SkillNode[amount];
            for (int i = 0; i < amount; i++)
            {
                ChildNodes[i] = new EmptyNode(this, this.SkillBigNodeType.GetCanConnect(), i);
            }
            ChildNodeUIDs = new string[amount];
            MaxChildNodeCount = amount;
        }

        public void SetBackConnect(SRandom srand)
        {
            var csv = CsvSkillNode;
            // A fixed list takes priority and returns early after building the bit mask itself, so
            // the mask is not summed twice.
            if (csv.fixed_connect_type.Length > 0)
            {
                foreach (var value in csv.fixed_connect_type)
                {
                    BackConnectTypes.Add(value);
                    BackConnectType += 1 << value;
                }
                return;
            }
            int[] csvCanChoices = CsvManager.Instance.GetCsvBackInterface(csv.back_interface).back;
            // Below difficulty 5, every interface choice is kept.
            if ((int)Dradavio.Player.GetPlayer().PlayerGameData.Difficulty < 5)
            {
                BackConnectTypes = csvCanChoices.ToList();
            }
            else
            {
                var csvList = new List<int>();
                List<int> listWave = new List<int>();
                List<int> listNoWave = new List<int>();
                foreach (var connectId in csvCanChoices)
                {
                    var csvwave = CsvManager.Instance.GetCsvWeightSkillOrgan(connectId);
                    // Only unlocked organs qualify, and they are split by whether LevelCount has
                    // reached the organ's min_wave.
                    if (GameData.GetData().IsOrganUnlocked(connectId))
                    {
                        if (LevelCount >= csvwave.min_wave)
                        {
                            listWave.Add(connectId);
                        }
                        else
                        {
                            listNoWave.Add(connectId);
                        }
                    }
                }
                // The count is drawn between connect_type_min and connect_type_max + 1.
                var count = srand.Next(csv.connect_type_min, csv.connect_type_max + 1);
                var getRandom = listWave.GetRandom(count, srand);
                csvList.AddRange(getRandom);
                // Organs whose wave has been reached are taken first, and any shortfall is filled
                // from the rest. Example: a count of 3 with two reached organs draws one more from
                // listNoWave.
                int remiander = count - getRandom.Count;
                if (remiander > 0)
                {
                    var getRandom2 = listNoWave.GetRandom(remiander, srand);
                    csvList.AddRange(getRandom2);
                }
                BackConnectTypes = csvList;
            }
            foreach (var value in BackConnectTypes)
            {
                // Example: types 1 and 3 add 2 and 8, giving a mask of 10.
                BackConnectType += 1 << value;
            }
        }

        public void SetChildNode(SkillNode node, int index)
        {
            // Does not set the child's ParentNode.
            ChildNodes[index] = node;
            if (node != null)
            {
                ChildNodeUIDs[index] = node.UID;
            }
            else
            {
                ChildNodeUIDs[index] = null;
            }
            // Every non-empty child is rechecked, not only the one just placed.
            foreach (var item in ChildNodes)
            {
                if (!item.IsEmpty())
                {
                    item.CalAbnormalReason();
                }
            }
        }

        public SkillNode[] GetChildNode
        {
            get
            {
                // Returns the live array, placeholders included, so writes through it bypass
                // ChildNodeUIDs.
                return ChildNodes;
            }
        }

        #region 挂载和卸载 子父节点

        public virtual void AttachParentNode(SkillNode parent)
        {
            // A node whose parent is not connected stays disconnected.
            if (parent.IsConnectWithBrain)
            {
                this.ForeachNodeFromParent(n => n.IsConnectWithBrain = true, true);
            }

        }

        public virtual void DetachFromParentNode(SkillNode parent)
        {
            // Clears the flag whatever the parent's state is.
            this.ForeachNodeFromParent(n => n.IsConnectWithBrain = false, true);

        }

        public virtual void AttachChildNode(SkillNode child)
        {

        }

        public virtual void DetachFromChildNode(SkillNode child)
        {

        }

        public void CanAddChildNode()
        {
        }

        #endregion 挂载和卸载 子父节点

        public bool IsConnectWithBrain
        {
            get
            {
                return connectWithBrain;
            }
            set
            {
                // An unchanged value returns early, so the notifications fire once per change.
                if (connectWithBrain == value)
                {
                    return;
                }
                connectWithBrain = value;
                if (value)//value变为true才会尝试生效，false不会让节点生效，直接由大脑释放所有生效的技能节点比较好管理生命
                {
                    #region Excute

                    curBrainNode = SkillNodeEx.GetBrain(this);
                    if (this is BrainNode)
                    {
                        DeepFormBrain = 0;
                    }
                    else
                    {
                        // Needs ParentNode to be set; a parent connected earlier supplies its
                        // depth. Example: the brain is 0, its child 1, and a grandchild 2.
                        DeepFormBrain = ParentNode.DeepFormBrain + 1;
                    }
                    SingletonObj<EventHub>.I.NotifyOnConnectToBrain(Player, this);
                    CalAbnormalReason();


                    #endregion Excute
                }
                else
                {
                    #region Cancel DisConnect

                    this.DeepFormBrain = Int32.MaxValue;
                    // Ends the node's effect and announces the brain it left before the cache is
                    // cleared.
                    SingletonObj<SkillNodeManager>.I.NodeEndEffect(this);
                    SingletonObj<EventHub>.I.NotifyOnDisconnectFormBrain(Player, this, curBrainNode);
                    curBrainNode = null;
                    AbnormalEffectReason.Clear();
                }
                #endregion Cancel DisConnect
            }
        }

        public void CalAbnormalReason()
        {
            // Disconnected nodes keep their reasons unchanged; the setter clears them on
            // disconnect.
            if (!IsConnectWithBrain)
            {
                return;
            }

            // Each check adds or removes only its own reason and leaves the others as they were.
            if (this is SummonEffectNode summon)
            {
                if (summon.GetSummonCountWithEffectcale < 1)
                {
                    AbnormalEffectReason.Add(SkillNodeUnNormalEffectReason.LowSummonCount);
                }
                else
                {
                    AbnormalEffectReason.Remove(SkillNodeUnNormalEffectReason.LowSummonCount);
                }
            }

            if (this is SkillTriggerNode)
            {
                var triggerNode = this as SkillTriggerNode;
                if (triggerNode.parentNode is SkillEffectNode ser)
                {
                    // Triggers under buff or beam effects, or with zero attack speed, are never
                    // flagged. Otherwise the trigger is flagged when its interval is longer than
                    // the parent's Duration: speed 2 gives 500, so a Duration of 400 flags it. A
                    // trigger whose parent is not an effect node keeps its previous state.
                    if (ser is BuffEffectNode || ser is BeamEffectNode || triggerNode.AtkSpeed == 0)
                    {
                        AbnormalEffectReason.Remove(SkillNodeUnNormalEffectReason.LowAtkSpeed);
                    }
                    else if (triggerNode.GetInterval(Player) > ser.Duration)
                    {
                        AbnormalEffectReason.Add(SkillNodeUnNormalEffectReason.LowAtkSpeed);
                    }
                    else
                    {
                        AbnormalEffectReason.Remove(SkillNodeUnNormalEffectReason.LowAtkSpeed);
                    }
                }
            }

            if (this is SuppliesEffectNode supplies)
            {
                if (supplies.GetRecoverPowerWithAddScale < 1)
                {
                    AbnormalEffectReason.Add(SkillNodeUnNormalEffectReason.LowRecover);
                }
                else
                {
                    AbnormalEffectReason.Remove(SkillNodeUnNormalEffectReason.LowRecover);
                }
            }

            if (this is DirectTriggerNode dtn)
            {
                if (dtn.CsvSkillNode.event_id != NodeEvent.Hurt)
                {
                    AbnormalEffectReason.Remove(SkillNodeUnNormalEffectReason.ChildNoHurt);
                }
                else if (!(dtn.ParentNode is SummonEffectNode ssn) || ssn.CsvSkillNode.entry == 40)
                {
                    AbnormalEffectReason.Remove(SkillNodeUnNormalEffectReason.ChildNoHurt);
                }
                else
                {
                    AbnormalEffectReason.Add(SkillNodeUnNormalEffectReason.ChildNoHurt);
                }
            }

            if (this is SkillTriggerNode trigger)
            {
                // A damage scale of 0 or less flags the trigger.
                if (trigger.DamageEffectcale <= 0)
                {
                    AbnormalEffectReason.Add(SkillNodeUnNormalEffectReason.LowDamageEffect);
                }
                else
                {
                    AbnormalEffectReason.Remove(SkillNodeUnNormalEffectReason.LowDamageEffect);
                }
            }

        }

        public void AfterAllTreeNodeCreatDone(Dictionary<string, SkillNode> dic)
        {
            // Sets the field directly and bypasses the setter, so no reasons are recomputed. A
            // parent UID missing from dic leaves the link unset, but a missing child UID throws
            // from the indexer.
            if (!string.IsNullOrEmpty(parentNodeUID) && dic.TryGetValue(parentNodeUID, out SkillNode parentNode))
            {
                this.parentNode = parentNode;
            }
            FC.Assert(ChildNodes != null, () => "null ChildNodes " + ToString() + " ");
            for (int i = 0; i < ChildNodes.Length; i++)
            {
                var node = ChildNodeUIDs[i];
                if (!string.IsNullOrEmpty(node))
                {
                    // Slots without a UID keep their current object.
                    ChildNodes[i] = dic[node];
                }
            }
        }

        public List<SkillNodeProperty> listProperty_internal = new List<SkillNodeProperty>();

        public float GetValueProperty(string key)
        {
            // int.MinValue marks a key with no matching property.
            float value = int.MinValue;
            foreach (var ssn in listProperty_internal)
            {
                try
                {
                    if (ssn.csv.id == key)
                    {
                        value = ssn.value;
                        // Ranged extra properties scale by the parent's damage effect, and
                        // connected Buff nodes also by 1 + BuffEffectAddScale. Example: 10 with a
                        // scale of 1.5 and a bonus of 0.2 gives 18.
                        if (ssn.IsAnyProperty)
                        {
                            var effEx = ParentNode.DamageEffectcale;
                            if (IsConnectWithBrain && NodeType == EnumNodeType.Buff)
                            {
                                effEx *= (1 + Player.BuffEffectAddScale);
                            }
                            value *= effEx;
                            return value;
                        }

                        return value;
                    }
                }
                catch
                {
                    // On an exception, such as from a null ParentNode, a one-time report is sent
                    // and the search continues with the next property; if reporting itself throws,
                    // 0 is returned.
                    try
                    {
                        var key2 = "uneffect_skill";
                        if (!PlayerPrefs.HasKey(key2))
                        {
                            PlayerPrefs.SetInt(key2, 1);
                            var builder = new StringBuilder();
                            builder.AppendLine(string.Format("skill attach  connectwith brain = {0},  Effecting = {1}, this is {2}", IsConnectWithBrain, Effecting, ToString()));
                            builder.AppendLine("SkillNode:");
                            for (int i = 0; i < Player.Brains.Count; i++)
                            {
                                builder.AppendLine(string.Format("--------大脑{0}-------", i));
                                Player.Brains[i].ForeachNodeFromParent(n =>
                                {
                                    builder.AppendLine("  " + n.ToString());
                                });
                            }
                            BugReporter.Instance.FrameEndToReport(builder.ToString(), string.Empty);
                        }
                    }
                    catch
                    {
                        return 0;
                    }
                }
            }
            return value;
        }

        public List<SkillNodeProperty> ListProperty
        {
            get
            {
                var list = new List<SkillNodeProperty>();
                foreach (var ssn in listProperty_internal)
                {
                    // Each entry is copied, so scaling leaves listProperty_internal unchanged.
                    // Unlike GetValueProperty, a null ParentNode here just skips the scaling.
                    var o = new SkillNodeProperty(ssn.csv, ssn.value, ssn.CsvSkillNode) { SkillNode = ssn.SkillNode };
                    if (ssn.IsAnyProperty && ParentNode != null)
                    {
                        var effEx = ParentNode.DamageEffectcale;
                        if (IsConnectWithBrain && NodeType == EnumNodeType.Buff)
                        {
                            effEx *= (1 + Player.BuffEffectAddScale);
                        }
                        o.value *= effEx;
                    }
                    list.Add(o);
                }

                return list;
            }
        }

        protected override void Sync()
        {
            // SyncNode runs between BeginSync and EndSync, and subclasses override it to sync more
            // fields.
            base.BeginSync();
            SyncNode();
            base.EndSync();
        }

        public virtual void SyncNode()
        {
            // Only UIDs and plain values are synced, and references are rebuilt by
            // AfterAllTreeNodeCreatDone. connectWithBrain is written straight to the field, so
            // none of the setter's side effects run.
            SyncString(ref UID);

            SyncInt(ref ID);
            SyncString(ref parentNodeUID);
            SyncArrayString(ref ChildNodeUIDs);
            SyncInt(ref MaxChildNodeCount);
            SyncBool(ref connectWithBrain);

            this.SyncEnum(ref this.SkillBigNodeType);

            SyncFloat(ref AtkSpeed);
        }

        public override string ToString()
        {
            if (CsvSkillNode == null)
            {
                return base.ToString();
            }
            // A parent id of 0 means there is no parent; this text feeds the diagnostic reports.
            var parent = parentNode == null ? 0 : parentNode.ID;
            return string.Format("id {0}, desc {1}, seed {2}, parent id {3},hashcode ",
                CsvSkillNode.id, CsvSkillNode.desc, randomSeed, parent) +
                GetHashCode() + $",IsConnectWithBrain {IsConnectWithBrain},effecting {Effecting}";
        }

     
    }
}
