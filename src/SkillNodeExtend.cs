/*
 * This file defines a NodePos grid coordinate, integer ids for skill node kinds, and extension
 * methods that roll a node's randomized stats from its CSV row. Most getters draw a value from a
 * range field with the given SRandom and record the raw roll on the node through
 * SetSkillNodeProperty under that range's key. They then return the roll either unchanged or
 * scaled down, with duration divided by 1000 and the percentage-like stats divided by 100.
 * GetMaxLinkRange and GetMaxRayEffectRange roll and scale a value but never record it.
 * GetNodePurchaseAdd rolls nothing and instead reads purchased bonuses from the current player.
 */
using Swift;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// A plain integer X/Y pair; the constructor only assigns both fields.
    /// </summary>
    public struct NodePos
    {
        public int X;
        public int Y;
        public NodePos(int x, int y)
        {
            X = x; Y = y;
        }
    }
    /// <summary>
    /// These are integer ids for node kinds. Values 11 to 15 are not defined here, so the ids jump
    /// from Monitoring = 10 to ProjectileEffect = 16.
    /// </summary>
    public class SkillNodeIndex
    {
        public const int Direct = 1;
        public const int InDirect = 2;
        public const int ProjectileTrigger = 3;
        public const int AttackTrigger = 4;
        public const int Charge = 5;
        public const int Mark = 6;
        public const int Aura = 7;
        public const int Adjuster = 8;
        public const int Diffuse = 9;
        public const int Monitoring = 10;

        public const int ProjectileEffect = 16;
        public const int Melee = 17;
        public const int Beam = 18;
        public const int Area = 19;
        public const int Buff = 20;
        public const int Debuff = 21;
        public const int Dot = 22;
        public const int RayLine = 23;
        public const int Summon = 24;
    }
    public static class SkillNodeCsvEx
    {
        /// <summary>
        /// 根据CSV数据返回一个随机攻速百分比（只在技能创建时调用）
        /// </summary>
        public static float GetRandomAtkSpeed(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            // The node property keeps the raw roll, and this method returns it unscaled as well.
            float speed = csv.range_atk_speed.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_atk_speed.key, speed);
            return speed;
        }

        /// <summary>
        /// 根据CSV数据返回一个随机节点连接数（只在技能创建时调用）
        /// </summary>
        public static int GetRandomNodeCount(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            // The connection count is an integer roll, stored and returned as drawn.
            var nodeCount = csv.range_connect_node.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_connect_node.key, nodeCount);
            return nodeCount;
        }

        /// <summary>
        /// 根据CSV数据返回一个持续时间（只在技能创建时调用）
        /// </summary>
        public static float GetDuration(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            // The stored property is the unscaled roll while the return value is scaled: a roll of
            // 1500 is stored as 1500 and returned as 1.5.
            float v = csv.range_duration.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_duration.key, v);
            v /= 1000f;
            return v;
        }

        /// <summary>
        /// 根据CSV数据返回一个作用范围（只在技能创建时调用）
        /// </summary>
        public static float GetRange(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            // A roll of 250 is stored as 250 and returned as 2.5.
            float v = csv.range_range.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_range.key, v);
            v /= 100f;
            return v;
        }

        /// <summary>
        /// 根据CSV数据获取单体效能（只在技能创建时调用）
        /// </summary>
        public static float GetDamageEffectScale(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            // A roll of 80 is stored as 80 and returned as 0.8.
            float v = csv.range_damage_efficiency.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_damage_efficiency.key, v);
            v /= 100f;
            return v;
        }

        /// <summary>
        /// 根据CSV数据返回一个伤害（只在技能创建时调用）
        /// </summary>
        public static int GetDamage(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            // This and the following integer getters store and return the roll with no scaling.
            var v = csv.range_damage.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_damage.key, v);
            return v;
        }

        /// <summary>
        /// 根据CSV数据返回一个子弹速度（只在技能创建时调用）
        /// </summary>
        public static int GetBulletSpeed(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            var v = csv.range_bullet_speed.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_bullet_speed.key, v);
            return v;
        }

        /// <summary>
        /// 根据CSV数据返回一个子弹穿透数量（只在技能创建时调用）
        /// </summary>
        public static int GetBulletPenetrateCount(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            var v = csv.range_penetrate_count.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_penetrate_count.key, v);
            return v;
        }

        /// <summary>
        /// 根据CSV数据返回一个子弹连锁弹跳数（只在技能创建时调用）
        /// </summary>
        public static int GetBulletChainCount(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            var v = csv.range_chain_count.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_chain_count.key, v);
            return v;
        }

        /// <summary>
        /// 根据CSV数据返回一个子弹数量（只在技能创建时调用）
        /// </summary>
        public static int GetBulletCount(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            var v = csv.range_bullet_count.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_bullet_count.key, v);
            return v;
        }

        /// <summary>
        /// 根据CSV数据返回一个最大存在子弹数量（只在技能创建时调用）
        /// </summary>
        public static int GetMaxBulletCount(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            var v = csv.range_max_projectile_count.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_max_projectile_count.key, v);
            return v;
        }

        /// <summary>
        /// 根据CSV数据返回一个子弹扇形角度（只在技能创建时调用）
        /// </summary>
        public static int GetFanAngle(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            var v = csv.range_fan_angle.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_fan_angle.key, v);
            return v;
        }

        /// <summary>
        /// 技能暴击概率
        /// </summary>
        public static float GetCirtProbability(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            // A roll of 25 is stored as 25 and returned as 0.25.
            float v = csv.range_crit_probability.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_crit_probability.key, v);
            v /= 100f;
            return v;
        }

        /// <summary>
        /// 技能中随机召唤物数量
        /// </summary>
        public static float GetSummonCount(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            // The count is returned as a float divided by 100, so a roll of 150 comes back as 1.5
            // rather than a whole number.
            float v = csv.range_summon_count.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_summon_count.key, v);
            v /= 100f;
            return v;
        }

        /// <summary>
        /// 根据节点属性返回充能型技能最大充能次数（只在技能创建时调用）
        /// </summary>
        public static int GetMaxChargeCount(this SkillNode node, SRandom srand)
        {
            // Node-based getters read the range from the node's own CsvSkillNode instead of taking
            // a separate csv argument.
            var v = node.CsvSkillNode.range_max_charge_times.GetRandomValue(srand);
            node.SetSkillNodeProperty(node.CsvSkillNode.range_max_charge_times.key, v);
            return v;
        }

        /// <summary>
        /// 根据节点属性返回充能型节点充能系数 （只在技能创建时调用）
        /// </summary>
        public static float GetRecover(this SkillNode node, SRandom srand)
        {
            float v = node.CsvSkillNode.range_recover_power.GetRandomValue(srand);
            node.SetSkillNodeProperty(node.CsvSkillNode.range_recover_power.key, v);
            // A roll of 120 is stored as 120 and returned as 1.2.
            v /= 100f;

            return v;
        }

        public static float GetMaxLinkRange(this SkillNode node, SRandom srand)
        {
            // Nothing is recorded on the node here, so every call draws a fresh value and two
            // calls can return different ranges.
            var v = node.CsvSkillNode.range_max_link_range.GetRandomValue(srand);
            return v / 100f;
        }

        public static float GetMaxRayEffectRange(this SkillNode node, SRandom srand)
        {
            // As with the link range, this is rolled and divided by 100 without being recorded on
            // the node.
            var v = node.CsvSkillNode.range_ray_effect_range.GetRandomValue(srand);
            return v / 100f;
        }

        public static int GetMaxRayEffectCount(this SkillNode node, SRandom srand)
        {
            var v = node.CsvSkillNode.range_ray_effect_count.GetRandomValue(srand);
            node.SetSkillNodeProperty(node.CsvSkillNode.range_ray_effect_count.key, v);
            return v;
        }

        public static int GetDecayScale(this SkillNode node, SRandom srand)
        {
            // The decay value is stored and returned as the raw integer, with no division.
            var v = node.CsvSkillNode.range_decay_rate.GetRandomValue(srand);
            node.SetSkillNodeProperty(node.CsvSkillNode.range_decay_rate.key, v);

            return v;
        }

        public static float GetMaxSummonCount(this SkillNode node, SRandom srand)
        {
            // Like GetSummonCount, this returns the roll divided by 100 as a float, so a roll of
            // 300 gives 3.
            float v = node.CsvSkillNode.range_max_summon_count.GetRandomValue(srand);
            node.SetSkillNodeProperty(node.CsvSkillNode.range_max_summon_count.key, v);
            v /= 100f;
            return v;
        }

        public static int GetNodeCapacity(this SkillNode node, SRandom srand)
        {
            var v = node.CsvSkillNode.range_adjuster_brain_capacity.GetRandomValue(srand);
            node.SetSkillNodeProperty(node.CsvSkillNode.range_adjuster_brain_capacity.key, v);
            return v;
        }

        public static int GetMaxLayer(this CsvSkillNode csv, SkillNode node, SRandom srand)
        {
            var v = csv.range_max_layer.GetRandomValue(srand);
            node.SetSkillNodeProperty(csv.range_max_layer.key, v);
            return v;
        }

        /// <summary>
        /// No random draw and no property write happen here. Without a current player, every
        /// purchase type yields 0.
        /// </summary>
        public static float GetNodePurchaseAdd(this CsvSkillNode csv, PurchaseType type)
        {
            var player = Player.GetPlayer();
            if (player == null)
            {
                return 0;
            }
            switch (type)
            {
                case PurchaseType.CritIncrease:
                    //技能初始暴击概率确定则不受购买品影响
                    if (csv.range_crit_probability.min == 0)
                    {
                        return 0;
                    }
                    // Purchased values are divided by 10000, so a purchased value of 500 adds
                    // 0.05.
                    return player.GetPurchasedValue(type) / 10000f;
                case PurchaseType.SkillNodeDamageIncrease:
                    return player.GetPurchasedValue(type) / 10000f;
                // Purchase types other than the two handled above contribute nothing to skill
                // nodes.
                default:
                    return 0;
            }
        }
    }
}
