/*
 * Computes and broadcasts damage. Excute gets a pooled DamageCalcResult from Calc, raises the
 * execute and after-execute events on EventHub, then releases the result, which also releases its
 * input wrap. The wrap path rolls crit, lets listeners change the roll, then scales damage. The
 * plain path skips crit and skill terms. Both paths scale damage through GetDamageCalculeteRes,
 * which ParameterCal also uses for the "damage" parameter. Player debug flags are applied last on
 * both paths.
 */
using Swift;

namespace Dradavio
{

    public static class DamageCalc
    {
        /// <summary>
        /// Skill path. DataWrap must not be null, since its fields are read without a check, and
        /// the returned result owns DataWrap through result.Wrap.
        /// </summary>
        private static DamageCalcResult Calc(DamageCalcInputDataWrap DataWrap)
        {
            DamageCalcResult result = ObjectPool<DamageCalcResult>.I.Get();
            result.Damage = DataWrap.damage;
            result.Damaged = DataWrap.target;
            result.Wrap = DataWrap;

            int originDamage = DataWrap.damage;

            /// 计算暴击
            bool criteRaw = FC.GetRandomResult0_1(DataWrap.criteProbility, Player.GetPlayer().BattleSRandom);
            /// 关于Crit 的事件,可能会出现不同ntf顺序不同的情况
            int dummy = 0;
            // Listeners get criteRaw by ref and may overturn the roll before it is stored. dummy
            // only fills the second ref argument and is not read afterwards.
            SingletonObj<EventHub>.I.NotifyOnChangeCritRes(DataWrap.target, DataWrap.SkillNode, ref criteRaw, ref dummy);
            result.crit = criteRaw;

            // The multiplier comes from the attacker's crit percentage. The base 150 becomes 1.5.
            // With a purchased value of 2500 and ExCritDamageMultScale 0.2, it is (int)(175 × 1.2)
            // = 210, or 2.1. A non-crit hit passes 1 instead.
            float critdamage = ParameterCal.GetTargetCritDamageAddScale(DataWrap.attacker) / 100f;
            // The target's flat SufferDamageAdd is added inside GetDamageCalculeteRes.

            result.Damage = DamageCalc.GetDamageCalculeteRes(originDamage, DataWrap.attacker,
                DataWrap.target, criteRaw ? critdamage : 1, DataWrap.skillAddScale, DataWrap.skillEffiencyScale, DataWrap.SkillNode);

            if (DataWrap.attacker != null)
            {
                // With NoCritNoDamage set, every non-crit hit is zeroed after scaling, so only
                // crits deal damage.
                if (DataWrap.attacker.NoCritNoDamage)
                {
                    if (!criteRaw)
                    {
                        result.Damage = 0;
                    }
                }

            }

            // Player debug flags run after all scaling. The branches exclude each other: when the
            // player is the target, only GodMode is checked, even if the player is also the
            // attacker.
            if (result.Wrap?.target == Player.GetPlayer())
            {
                if (Player.GetPlayer().GodMode)
                {
                    result.Damage = 0;
                }
            }
            else if (result.Wrap?.attacker == Player.GetPlayer())
            {
                if (Player.GetPlayer().DamageInfinity)
                {
                    result.Damage *= 1000;
                }

                // Damage1 is checked after DamageInfinity, so with both set the result is 1.
                if (Player.GetPlayer().Damage1)
                {
                    result.Damage = 1;
                }
            }

            return result;
        }

        /// <summary>
        /// Plain path with no skill node and no crit roll. It builds its own pooled wrap, which
        /// goes back to its pool when the result is released.
        /// </summary>
        private static DamageCalcResult Calc(Actor atker, Actor target, int damage)
        {
            DamageCalcResult result = ObjectPool<DamageCalcResult>.I.Get();
            result.Damaged = target;
            // Scaled with the default crit of 1 and no skill terms, so only attacker and target
            // modifiers apply.
            damage = DamageCalc.GetDamageCalculeteRes(damage, atker,target);
            var wrap = ObjectPool<DamageCalcInputDataWrap>.I.Get();
            wrap.damage = damage;
            result.Damage = damage;
            wrap.target = target;
            wrap.attacker = atker;
            result.Wrap= wrap;

            if (result.Wrap?.target == Player.GetPlayer())
            {
                if (Player.GetPlayer().GodMode)
                {
                    result.Damage = 0;
                }
            }
            else if (result.Wrap?.attacker == Player.GetPlayer())
            {
                if (Player.GetPlayer().DamageInfinity)
                {
                    result.Damage *= 1000;
                }

                if (Player.GetPlayer().Damage1)
                {
                    result.Damage = 1;
                }
            }

            return result;
        }

        /// <summary>
        /// Damage and crit are copied out before Release, because OnRelease resets both the result
        /// and the wrap. Listeners to either notification must not keep the result, since it
        /// returns to the pool right after.
        /// </summary>
        public static int Excute(DamageCalcInputDataWrap dataWrap, out bool isCrite)
        {
            var result = Calc(dataWrap);
            int flout = result.Damage;
            isCrite = result.crit;
            SingletonObj<EventHub>.I.NotifyExcuteDamageResult(result);
            SingletonObj<EventHub>.I.NotifyAfterExcuteDamageResult(result);
            // dataWrap is attached to result.Wrap, so the result's OnRelease returns it to its pool.
            ObjectPool<DamageCalcResult>.I.Release(result);

            return flout;
        }

        /// <summary>
        /// Same notify-then-release sequence as the wrap overload, but the computed amount is not
        /// returned to the caller.
        /// </summary>
        public static void Excute(Actor atker, Actor target, int damage)
        {
            var result = Calc(atker,target, damage);

            SingletonObj<EventHub>.I.NotifyExcuteDamageResult(result);
            SingletonObj<EventHub>.I.NotifyAfterExcuteDamageResult(result);
            ObjectPool<DamageCalcResult>.I.Release(result);
        }

        /// <summary>
        /// Result = (basicDamage + target SufferDamageAdd) × (1 + effector) × (1 + self add) × (1 +
        /// skill effect add) × critdamage × (1 + target taken). Example: 100 + 10 = 110, effector
        /// 0.2, self 0.5, effect 0, crit 1.5 and taken 0 give 110 × 1.2 × 1.5 × 1.5 = 297.
        /// </summary>
        public static int GetDamageCalculeteRes(int basicDamage, Actor atker, Actor target, float critdamage = 1, float outDamageAddScale = 0, float outDamageEffectAddScale = 0, SkillNode node = null)
        {
            float selfDamageAddScale = 0;
            float totalOutDamageEffectAddScale = outDamageEffectAddScale;
            if (node != null && node.ParentNode != null)
            {
                // The parent's DamageEffectcale counts as an offset from 1, so a parent value of
                // 1.2 adds 0.2.
                totalOutDamageEffectAddScale += node.ParentNode.DamageEffectcale - 1;
            }
            float damageEffectorScale = 0;

            if (atker != null)
            {
                if (node != null)
                {
                    // Poison, beam and stationary bonuses apply only to brain-connected nodes. Dot
                    // nodes take the poison bonus; among the other nodes, only BeamEffectNode
                    // takes the beam bonus.
                    if (node.IsConnectWithBrain)
                    {
                        if (node.NodeType == EnumNodeType.Dot)
                        {
                            damageEffectorScale += atker.PoisonDamageAddScale;
                        }
                        else
                        {
                            if (node is BeamEffectNode)
                            {
                                damageEffectorScale += atker.BeamDamageAddScale;
                            }
                        }

                        if (atker.StationaryDamage != 0)
                        {
                            if (atker.CurMoveSpeed == 0)
                            {
                                damageEffectorScale += atker.StationaryDamage;
                            }
                        }
                    }
                }
            }

            if (node != null)
            {
                // Node attenuation goes into the same effector term, so an attenuation of -0.3
                // lowers that factor by 0.3.
                damageEffectorScale += ParameterCal.GetSkillNodeAttenuation(node, atker);
            }

            selfDamageAddScale += outDamageAddScale;

            if (atker != null)
            {
                selfDamageAddScale += atker.DamageAddScale;
                var player = Player.GetPlayer();
                if (atker == player || atker.Summoner == player)
                {
                    var purchaseData = PlayerManager.I.GetPurchasedDamageIncrease();
                    // Purchase values are stored in ten-thousandths, so 1500 adds 0.15.
                    float addScale = purchaseData / 10000f;
                    selfDamageAddScale += addScale;

                    if (atker is Player)
                    {
                        // Integer division counts only full blocks of 20 Cell. For example, Cell
                        // 45 gives 2 parts.
                        int parts = Player.GetPlayer().Cell / 20;
                        selfDamageAddScale += parts * atker.CellAddDamageScale_20_Cell;
                    }
                }
            }

            /// 后端可能会出现null的情况.. 原因未知
            float targetTakenScale = 0;
            if (target != null)
            {
                targetTakenScale += target.SufferDamageAddScale;

                basicDamage += target.SufferDamageAdd;

                if (atker != null)
                {
                    // The set counts distinct buff ids, so two AbnormalBuff instances with the
                    // same id count once. Three distinct ids at a scale of 0.1 add 0.3.
                    System.Collections.Generic.HashSet<int> all = new System.Collections.Generic.HashSet<int>();
                    foreach (var item in target.Buffs)
                    {
                        if (item is AbnormalBuff)
                        {
                            all.Add(item.CsvActorBuff.id);
                        }
                    }

                    targetTakenScale += all.Count * atker.TargetDebuffAddDamageScale;

                }
            }

            float finalResult = basicDamage * (1f + damageEffectorScale) * (1f + selfDamageAddScale) * (1f + totalOutDamageEffectAddScale) * critdamage * (1f + targetTakenScale);

            finalResult = Swift.MU.SetMin(finalResult, 0);

            if (atker?.NoDamage == true)
            {
                finalResult = 0;
            }

            // The cap of 100000000 is applied before the int cast, which keeps the value well
            // inside int range.
            if (finalResult > 100000000f)
            {
                finalResult = 100000000f;
            }

            return (int)finalResult;
        }

    }
}
