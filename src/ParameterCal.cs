/*
 * Adjusts skill node parameter values for the actor that owns the node. GetParameterValue
 * dispatches on the parameter key to one adjuster per stat. Most adjusters return the input
 * unchanged when the actor or node is null or the node is not connected to the brain. When the
 * actor is the player or one of the player's summons, several adjusters add purchased bonuses,
 * stored in ten-thousandths. GetSkillNodeAttenuation supplies a depth-based term that the summon,
 * recover-power and damage paths multiply in.
 */
using Swift;

namespace Dradavio
{
    public static class ParameterCal
    {

        /// <summary>
        /// Keys with no case pass v through unchanged. The "damage" case scales with a null target
        /// and crit 1, so target-side terms such as SufferDamageAdd and debuff counts are left out.
        /// </summary>
        public static float GetParameterValue(this string para, float v, CsvSkillNode csv, Actor owner,SkillNode skillnode)
        {
            switch (para)
            {
                case "damage":
                    v = DamageCalc.GetDamageCalculeteRes((int)v, owner,null,1f,0,0,skillnode);
                    break;
                case "crit_probability":
                    v = GetCritProbability(csv, v, owner, skillnode);
                    break;
                case "summon_count":
                    v = GetSummonWithAddScale(v, owner, skillnode);
                    break;
                case "duration":
                    v = GetDurationEffectWithAddScale(v, skillnode, owner);
                    break;
                case "recover_power":
                    v = GetRecoverPowerWithAddScale(v, owner, skillnode);
                    break;
                case "range":
                    v = GetNodeRangeWithAddScale(v, owner, skillnode);
                    break;
                case "damage_efficiency":
                    v = GetGetNodeDamageEffectWithActorAddScale(v, skillnode, owner);
                    // Negative efficiencies are turned into 0 here.
                    v = v < 0 ? 0 : v;
                    break;
                case "bullet_speed":
                    v = GetBulletSpeedWithAddScale(v, owner, skillnode);
                    break;
                case "max_charge_times":
                    v = GetMaxChargeCount(v, owner, skillnode);
                    break;
                case "atk_speed":
                    v = GetAttackSpeed(v, owner, skillnode);
                    break;
                case "adjuster_brain_capacity":
                    v = GetAdjusterBrainCapacity(v, owner, skillnode);
                    break;
            }

            return v;
        }

        /// <summary>
        /// Sums OrganEfficiencyAddScale, the purchased efficiency bonus for the player or the
        /// player's summons, and EfficiencyAddScaleWhenChildNoSolt once for each non-empty child
        /// whose MaxChildNodeCount is 0 or less. Two such children at 0.1 each add 0.2.
        /// </summary>
        private static float GetActorEffectAddScale(Actor actor,SkillNode node)
        {
            if (actor == null)
            {
                return 0;
            }

            float res = 0;
            if (node != null && node.IsConnectWithBrain)
            {
                res = actor.OrganEfficiencyAddScale;

                 Player player = Player.GetPlayer();
                 if (actor == player || actor.Summoner == player)
                 {
                   var purchase= PlayerManager.I.GetPurchaseDamageEfficiencyIncrease() / 10000f;
                   res += purchase;
                 }
            }

            // 对于空位的技能, 如果有属性是当 闲置孔位 时的能力 x%
            if (node != null && node.IsConnectWithBrain && actor.EfficiencyAddScaleWhenChildNoSolt != 0)
            {
                foreach (var child in node.GetChildNode)
                {
                    if (!(child is EmptyNode))
                    {
                        if (child.MaxChildNodeCount <= 0)
                        {
                            res += actor.EfficiencyAddScaleWhenChildNoSolt;
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Steps run in order: add the purchased bonus, multiply by (1 +
        /// ExCritProbabilityMultScale), force 1 for MeleeCirt on melee nodes, then force 0 for
        /// NoCrite. Since NoCrite comes last, it wins. Example: 0.1 plus a purchase of 500 gives
        /// 0.15; × 1.2 gives 0.18.
        /// </summary>
        public static float GetCritProbability(CsvSkillNode csv, float basicProbility, Actor atker, SkillNode node)
        {

            if (atker == null || node == null || !node.IsConnectWithBrain)
            {
                return basicProbility;
            }

            // A range_crit_probability minimum of 0 returns the base probability without any
            // bonus.
            if (csv.range_crit_probability.min == 0)
            {
                return basicProbility;
            }
            
            var player = Player.GetPlayer();
            if (atker == player || atker.Summoner == player)
            {
                basicProbility += player.GetPurchasedValue(PurchaseType.CritIncrease) / 10000f;
                basicProbility *= (1 + player.ExCritProbabilityMultScale);
            }

            if (atker.MeleeCirt && node is MeleeEffectNode)
            {
                basicProbility = 1;
            }

            if (atker.NoCrite)
            {
                basicProbility = 0;
            }

            return basicProbility;
        }

        /// <summary>
        /// Scales the count by SummonCountAddScale, then by the parent's DamageEffectcale, then by
        /// (1 + attenuation). Example: 2 × 1.5 = 3, × parent 1.0, × (1 − 0.2) = 2.4. NoChildCount
        /// returns 0 only after all of this.
        /// </summary>
        public static float GetSummonWithAddScale(this float basicCount, Actor atker, SkillNode node)
        {
            if (atker == null || node == null || !node.IsConnectWithBrain)
            {
                return basicCount;
            }

            basicCount *= (1 + atker.SummonCountAddScale);


            if (node == null || node.ParentNode == null)
            {
                return basicCount;
            }

            // 计算来自父节点的伤害影响效果
            basicCount *= node.ParentNode.DamageEffectcale;

            // 这个是单个节点的道具臂疲劳影响
            basicCount = (1 + GetSkillNodeAttenuation(node, "summon_count", atker)) * basicCount;

            basicCount =  basicCount.SetMin(0);

            if (atker.NoChildCount)
            {
                return 0;
            }

            return basicCount;
        }


        public static float GetDurationEffectWithAddScale(this float basicTime, SkillNode node, Actor atker)
        {
            if (atker == null || node == null || !node.IsConnectWithBrain)
            {
                return basicTime;
            }

            // NodeDurationAddScale applies to every connected node. SuppliesEffectNode also adds
            // SuppliesDurationAddScale, so 0.2 + 0.3 multiplies the time by 1.5.
            float extraNodeAddScale = atker.NodeDurationAddScale;

            if (atker != null && node is SuppliesEffectNode)
            {
                extraNodeAddScale += atker.SuppliesDurationAddScale;
            }

            basicTime = basicTime * (1 + extraNodeAddScale);
            return basicTime;
        }


        public static float GetRecoverPowerWithAddScale(this float basicValue, Actor actor, SkillNode node)
        {
            if (actor == null )
            {
                return basicValue;
            }

            if (node == null || !node.IsConnectWithBrain)
            {
                return basicValue;
            }

            // 根节点
            if (node.ParentNode == null)
            {
                return basicValue;
            }

            // 计算来自父节点的伤害影响效果
            basicValue = (1 + GetSkillNodeAttenuation(node, "recover_power", actor)) * basicValue;

            basicValue *= node.ParentNode.DamageEffectcale;
            basicValue = basicValue.SetMin(0);
            return basicValue;
        }

        /// <summary>
        /// Unlike most adjusters, a node that is null or not connected still goes through the final
        /// multiply, with a scale of 0. Melee and Aura bonuses stack with ExNodeRangeAddScale and
        /// the purchase bonus.
        /// </summary>
        public static float GetNodeRangeWithAddScale(float basicValue, Actor actor, SkillNode node)
        {
            if (actor == null)
            {
                return basicValue;
            }
            
            float scale = 0;
            if (node != null && node.IsConnectWithBrain)
            {
                if (node is MeleeEffectNode)
                {
                    scale += actor.MeleeRangeAddScale;
                }

                if (node.NodeType == EnumNodeType.Aura)
                {
                    scale += actor.AuraRangeAddScale;
                }

                scale += actor.ExNodeRangeAddScale;

                var player = Player.GetPlayer();
                if (actor == player || actor.Summoner == player)
                {
                    scale += player.GetPurchasedValue(PurchaseType.SkillNodeRangeIncrease) / 10000f;
                }
            }

            basicValue *= (1f + scale);
            return basicValue;
        }

        /// <summary>
        /// Additive bonuses go onto the node's own efficiency, so 1.0 plus a direct-brain bonus of
        /// 0.1 gives 1.1. A base of 0 stays 0 whatever bonuses exist.
        /// </summary>
        public static float GetGetNodeDamageEffectWithActorAddScale(float basic, SkillNode node, Actor actor)
        {
            if (basic == 0)
            {
                return basic;
            }
            if (node == null || actor == null || !node.IsConnectWithBrain)
            {
                return basic;
            }

            // 与大脑直连的孔位的效率加成
            if (node.ParentNode != null && node.ParentNode is BrainNode)
            {
                basic += actor.DirConnectBrainEfficiencyAddScale;
            }

            if (node.NodeType== EnumNodeType.Monitoring)
            {
                basic += actor.CochleaDamageEffectAddScale;
            }

            basic += GetActorEffectAddScale(actor, node);

            // 当误触发器在第三层以下, 没有视网膜
            if (node.NodeType == EnumNodeType.MarkTrigger && node.DeepFormBrain > 4 && actor.RetinaDown)
            {
                basic = 0;
            }
            basic = basic.SetMin(0);
            return basic;
        }


        /// <summary>
        /// Only the summon_count, recover_power and damage keys attenuate; any other key gets 0.
        /// </summary>
        public static float GetSkillNodeAttenuation(SkillNode node,string key, Actor atker)
        {
            if (key != "summon_count" && key != "recover_power" && key!= "damage")
            {
                return 0;
            }

            return GetSkillNodeAttenuation(node, atker);
        }

        /// <summary>
        /// Returns -(parent depth × (Decay_Rate + horn term)). Example: parent depth 2, Decay_Rate
        /// 0.1 and HornDecay 0.05 give -0.3. The result is 0 for unconnected or root nodes, for
        /// nodes without summon, recover or damage values, and in the two exemptions below.
        /// </summary>
        public static float GetSkillNodeAttenuation(SkillNode node, Actor atker)
        {
            if (!node.IsConnectWithBrain || node.ParentNode == null || atker == null )
            {
                return 0;
            }

            if (string.IsNullOrEmpty(node.CsvSkillNode.summon_count)
                && string.IsNullOrEmpty(node.CsvSkillNode.recover_power) 
                   && string.IsNullOrEmpty(node.CsvSkillNode.damage) 
                )
            {
                return 0;
            }

            if (node is SuppliesEffectNode && atker.NoRootAttenuation)
            {
                return 0;
            }

            // With HornAntidecay, a node is exempt whenever any sibling other than itself is a
            // RayLine node.
            if (atker.HornAntidecay)
            {
                foreach (var child in node.ParentNode.GetChildNode)
                {
                    if (child.NodeType == EnumNodeType.RayLine)
                    {
                        if (child != node)
                        {
                            return 0;
                        }
                    }
                }
            }


            float decay = 0;
            // Only nodes with a damage value take a horn term: RayLine nodes take HornEnhance and
            // all others take HornDecay.
            if (!string.IsNullOrEmpty(node.CsvSkillNode.damage))
            {
                if (node.NodeType != EnumNodeType.RayLine)
                {
                    decay += atker.HornDecay;
                }
                else
                {
                    decay += atker.HornEnhance;
                }
            }

            // The result is passed through SetMin with -1 before callers use it in (1 +
            // attenuation).
            return (-node.ParentNode.DeepFormBrain * (node.Decay_Rate + decay)).SetMin(-1);
        }


        public static float GetBulletSpeedWithAddScale(this float basic, Actor atker, SkillNode node)
        {
            if (atker == null || node == null || !node.IsConnectWithBrain)
            {
                return basic;
            }

            float addScale = atker.BulletSpeedAddScale;

            return basic * (1 + addScale);
        }

        /// <summary>
        /// Int speeds (ProjectileNode stores its speed as an int) take the same scaling.
        /// </summary>
        public static float GetBulletSpeedWithAddScale(this int basic, Actor atker, SkillNode node)
        {
            return GetBulletSpeedWithAddScale((float)basic, atker, node);
        }


        /// <summary>
        /// The scaled count is truncated, so 3 × 1.5 = 4.5 becomes 4.
        /// </summary>
        public static int GetMaxChargeCount(float basic, Actor atker, SkillNode node)
        {
            if (atker == null || node == null || !node.IsConnectWithBrain)
            {
                return (int)basic;
            }

            float addScale = atker.MaxChargeAddScale;

            int res = (int)(basic * (1 + addScale));

            return res;
        }

        /// <summary>
        /// Sums the diffuse-trigger bonus, the purchased bonus, HPActivation × missing HP, and,
        /// while moving, −MoveAtkSpeedDown. The sum is passed through SetMin with -0.95 and the
        /// total is multiplied by AttackSpeed. Example: 0.1 + 0.001 × 200 − 0.1 = 0.2, so 1.0 × 1.2
        /// × 1.5 = 1.8.
        /// </summary>
        public static float GetAttackSpeed(float basic, Actor atker, SkillNode node)
        {
            if (atker == null || node == null || !node.IsConnectWithBrain)
            {
                return (int)basic;
            }
            float extraAddScale = 0;

            if (node.NodeType == EnumNodeType.DiffuseTrigger)
            {
                extraAddScale += atker.AreaDiffuseFrequencyAddScale;
            }

            var player = Player.GetPlayer();
            if (atker == player || atker.Summoner == player)
            {
                var purchased = player.GetPurchasedValue(PurchaseType.SkillNodeAtkSpeedIncrease);
                extraAddScale += purchased / 10000f;
            }

            extraAddScale += atker.HPActivation * (atker.MaxHP - atker.HP);

            if (atker.CurMoveSpeed > 0)
            {
                extraAddScale -= atker.MoveAtkSpeedDown;
            }

            extraAddScale = extraAddScale.SetMin(-0.95f);

            return basic * (1f + extraAddScale) * atker.AttackSpeed;
        }

        /// <summary>
        /// Returns a percentage, not a factor; DamageCalc divides it by 100. The purchased value is
        /// divided by 100, so 2500 adds 25 points to the base 150.
        /// </summary>
        public static int GetTargetCritDamageAddScale(Actor target)
        {
            if (target == null)
            {
                return 150;
            }

            int basic = 150;

            var player = Player.GetPlayer();
            if (target == player || target.Summoner == player)
            {
                int purchasedCriteDamage = PlayerManager.I.GetPurchasedCritDamageIncrease();
                basic += purchasedCriteDamage / 100;
            }

            return (int)(basic * (1 + target.ExCritDamageMultScale));
        }

        public static int GetAdjusterBrainCapacity(float basic, Actor atker, SkillNode node)
        {
            if (atker == null || node == null || !node.IsConnectWithBrain)
            {
                return (int)basic;
            }

            // Nodes that implement INodeCapacity replace the base value with their own capacity,
            // which is then truncated to int.
            if (node is INodeCapacity nodeCapacity)
            {
                basic= nodeCapacity.GetCapacity();
            }
            return (int)basic;
        }
    }
}
