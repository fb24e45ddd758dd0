/*
 * Numbers every potion modifier explicitly. Stat scales, abnormal chance and duration, summon and
 * crit values take 0 to 18, and rule-changing modifiers start at 1000, so the two groups can be
 * told apart by range. Because each number is written out, moving members never changes their
 * values.
 */
using UnityEngine;

namespace Dradavio
{
    public enum PotionModifierEnum
    {
        //技能升级
        UnDefine = 0, DamageScale = 1, DamageEffeiencesScale = 2, RangeScale = 3, AtkSpeedScale = 4, CDScale = 5, BulletSpeedScale = 6, ExButtle = 7, ExChainTimes = 8, ExPenetreteTimes = 9, DurationScale = 10,
        //附加异常状态
        Abnormalprobability = 11, AbnormalEffect = 12,
        //召唤体相关
        SummonDamgeScale = 13, SummonDamageEffeienceScale = 14, SummonAtkSpeedScale = 15,
        //暴击相关
        CirtProbality = 16, CritDamageScale = 17,
        //异常状态持续时间
        AbnormalDurationScale = 18,
        //异常相关的词条 转化 
        AbnormalEffectMustAdd = 1000,      //所有技能的异常状态必定能附加
        CannotAddAbnormalEffect = 1001,     //该技能无法附加异常状态
        PoisonToPhy = 1002, FireToLight = 1003, ColdToFire = 1004, LightToAcid = 1005,      //将相应属性异常状态转为另一种异常状态
        AllisFire = 1006,       //所有异常状态都会变成火
        /// <summary>
        /// 1007 has no member, so casting 1007 gives an unnamed value; numbering resumes here at
        /// 1008.
        /// </summary>
        MoveDamageEffiencyScale = 1008, UnMoveDamageEffiencyScale = 1009, AddDamageScaleToChill = 1010,
        Infection = 1011, Scrap = 1012, Domino = 1013, Suppress = 1014, Enlighten = 1015, Ghost = 1016, Recycle = 1017,
        FarShot = 1018, DualWield = 1019, Nightblade = 1020, Onslaught = 1021,
        CounterDamage = 1022,
        Detonate = 1023,
        Unbound = 1024,
        Colorful = 1025,
        Imbalance = 1026,
        Reckless = 1027,
        CritTrans = 1028,
        MultiTrap = 1029,
        TrapTeleport = 1030,
        Reverse = 1031,
        PointBlank = 1032,
        Inoculation = 1033,
        Charging = 1034,
        PerfectAgony = 1035,
        Hedgehog = 1036,
        CloseCombat = 1037,
        MultiStrike = 1038,
        Zerker = 1039,
        Surgery = 1040,
        LoneChampion = 1041,
        BloodLust = 1042,
        Bait = 1043,
        Machine = 1044,
        LifeCycle = 1045,
        MultiMinion = 1046,
        Legion = 1047,
        ColdSnap = 1048,
        LightningBlast = 1049,
        Permafrost = 1050,
        HeavyStun = 1051,
        Legacy = 1052,
        SneakAttack = 1053,
        FireMinion = 1054,
        LifeInc = 1055,
        Cadence = 1056,
        Fort = 1057,
        Coordinate = 1058,
        VoidManipulation = 1059,
        ShieldBlast = 1060,
        SkillLevelAdd = 1061,
        PlayerMoveSpeedAddScale = 1062,
        HeavyHilt = 1063,
        BrutePills = 1064,
        DecapitatorMask = 1065,
        /// <summary>
        /// LethalVine, at 1066, is the highest value; a new member needs its own explicit number,
        /// since none here is implicit.
        /// </summary>
        LethalVine = 1066,
    }
}
