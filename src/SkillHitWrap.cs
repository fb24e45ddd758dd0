/*
 * Data carriers for skill hits, plus shared string constants. SkillHitWrap gathers one hit's
 * attacker, target, skill, position, direction, chain count, projectile row and damage modifiers.
 * It is an IPoolItem handed out by its nested Pool, filled with Init and cleared in OnRelease.
 * ActorDynamicSkillDataWrap holds per-use position and damage or range extras. SkillEventID names
 * skill events, and SkillCsvAnyKey names the keys for skill table values.
 */
using UnityEngine;

namespace Dradavio
{
    public class SkillHitWrap : IPoolItem
    {
        public Actor atker; //攻击者
        public Actor target; //被攻击重置
        public Skill hitSkill; //过程中的技能
        /// <summary>
        /// Zeroed on release along with hitDir.
        /// </summary>
        public Vector3 hitPos;
        public Vector3 hitDir;
        /// <summary>
        /// Remaining chain count for this hit, reset to 0 on release.
        /// </summary>
        public int remainChainTimes;
        public CsvProjectile m_csv;

        public int skillOverrideDamage; //技能直接命中的伤害伤害

        public DamageCalcResult DamageCalcResult;
        /// <summary>
        /// Reset to 0 on release, so a reused wrap adds no extra layers.
        /// </summary>
        public int ExAddEffectLayer;
        //技能伤害
        public float exSkillDamageScale;
        /// <summary>
        /// Both damage scales are zeroed on release, so an unset scale reads as 0, not 1.
        /// </summary>
        public float exSkillDamageEfficiencyScale;

        /// <summary>
        /// Cleared on release, so a reused wrap starts with it off.
        /// </summary>
        public bool ignoreCanDamageCheck;

        //最终命中时的子弹
        public BulletObj bulletObj;
        //子弹是否触发暴击
        public bool crite;

        /// <summary>
        /// Nothing is set when the wrap is handed out. It relies on OnRelease having cleared it and
        /// on Init for the core fields.
        /// </summary>
        public void OnGet()
        {
        }

        /// <summary>
        /// Drops the actor, skill, projectile, result and bullet references and zeros positions and
        /// numeric modifiers, so a reused wrap holds nothing from a previous hit.
        /// </summary>
        public void OnRelease()
        {
            atker = null;
            target = null;
            hitSkill = null;
            hitPos = Vector3.zero;
            hitDir = Vector3.zero;
            remainChainTimes = 0;
            m_csv = null;
            skillOverrideDamage = 0;
            DamageCalcResult = null;
            ExAddEffectLayer = 0;
            exSkillDamageScale = 0;
            ignoreCanDamageCheck = false;
            exSkillDamageEfficiencyScale = 0;
            bulletObj = null;
        }
        
        /// <summary>
        /// Sets only the three core fields. Everything else keeps its default from construction or
        /// release.
        /// </summary>
        public void Init(Actor _atker, Actor _target, Skill _hitSkill)
        {
            atker = _atker;
            target = _target;
            hitSkill = _hitSkill;
        }

        /// <summary>
        /// Supplies new SkillHitWrap instances to the ObjectPool base when it needs one.
        /// </summary>
        public class Pool : ObjectPool<SkillHitWrap>
        {
            protected override SkillHitWrap CreateNewOne()
            {
                return new SkillHitWrap();
            }
        }
    }

    /// <summary>
    /// Per-use extras for a dynamic skill: where it acts and in which direction, flat and scaled
    /// damage bonuses, a range scale, and the actors effects attach to.
    /// </summary>
    public class ActorDynamicSkillDataWrap
    {
        public Vector3 pos;
        public Vector3 dir;
        public int exDamageAdd;
        public float exDamageScale;
        public float exRangeAddScale;
        //跟随特效的角色
        public Actor AreaEffectFollowActor;
        public Actor EffectActor;
    }

    /// <summary>
    /// String names for skill events. Each value equals its constant's name.
    /// </summary>
    public class SkillEventID
    {
        public const string OnBattleStart = "OnBattleStart";
        public const string OnBattleEnd = "OnBattleEnd";

        public const string OnActorTouch = "OnActorTouch";
        public const string OnActorTouchNoneActor = "OnActorTouchNoneActor";
        public const string OnActorStayTouch = "OnActorStayTouch";
        public const string OnExitTouch = "OnExitTouch";
        public const string OnInteract = "OnInteract";
        public const string OnChestOpen = "OnChestOpen";

        public const string OnActorRemoved = "OnActorRemoved";
        public const string OnActorDied = "OnActorDied";


    }

    /// <summary>
    /// Key names for values read from skill table rows, all in lower case.
    /// </summary>
    public static class SkillCsvAnyKey
    {
        public const string BeamID = "beamid";
        public const string BeamMaxLength = "beammaxlength";
        
        public const string SummonDuration = "summonduration";
        public const string TrapDuration = "trapduration";
        public const string TrapCount = "trapcount";
        public const string RepelDistance = "repeldistance";
        
        public const string PerLayerLoseHP = "perlayerlosehp";
        public const string PerLayerAngleAdd = "perlayerangleadd";
        public const string DelayTime = "delaytime";
        public const string NextRangeAddScale = "nextrangeaddscale";
        public const string NextDamageAddScale = "nextdamageaddscale";

        public const string AddHPTo = "addhp";
        public const string ExcuteHpScale = "excutehpscale";
        public const string MinHp = "minhp";

        public const string HpToShdRate = "hptoshdrate";
        public const string AddScale = "addscale";
        public const string AddShd = "addshd";
        public const string MaxShd = "maxshd";
        
        public const string TriggerCount = "triggercount";

        public const string ExAngleAdd = "exangleadd";
        public const string MaxAngleAdd = "maxangleadd";
        public const string ExBullet = "exbullet";
        
        public const string MaxEnergy = "maxenergy";
        
        public const string GetEnergy = "getenergy";
        public const string ConsumeEnergy = "consumeenergy";

        public const string DamageESAddScale = "damageeaddscale";
        
        public const string dodge = "dodge";
        
        /// <summary>
        /// From here on the entries are static fields, not const, so they can be reassigned at run
        /// time.
        /// </summary>
        public static string MoveUpScale = "moveupscale";
        public static string AtkSpeedUpScale = "atkspeedupscale";

        public static string Actor = "actor1";
        public static string Skill = "skill1";
        public static string Skill2 = "skill2";
        public static string skill3 = "skill3";
        
        public static string HoverTime = "hover";
        public static string TimeOverHover = "timeoverhover";
        public static string HoverClearHitCountIntervel = "clearcount";
        public static string HoverOverBackBulletID = "hoverbackbulletid";
        public static string Touchplayerdestory = "touchplayerdestory";
        
        public static string PerScecondDamageAddScale = "persceconddamageaddscale";

        public static string PerScecondSpeedAddScale = "perscecondspeedaddscale";
        
        public static string MaxAddLayer = "maxaddlayer";
        
        public static string EmitterID2 = "emitter1";
        public static string Damage = "damage";
        
        public static string PerlayerDamage = "perlayerdamage";
        public static string PerSecondDamage = "perseconddamage";
        public static string ProjectileID1 = "projectile1";
        
        public static string PreLayerReduce = "perlayerreduce";
        
        public static string SufferDamageAddScale = "sufferdamageaddscale";
        
        public static string PerLayerRangeAddScale = "perlayerrangeaddscale";
        public static string Perlayertime = "perlayertime";
        
        public static string PerLayerDamageAddScale = "perlayerdamageaddscale";
        public static string PerLayerSpeedeAddScale = "perlayerspeedeaddscale";
        
        public static string KeepTime = "keeptime";
    }
}
