namespace Dradavio
{
    //每一个Type 都对应着一个配置表 以及 一个解锁变量  --  解锁变量 和 购买变量 有所区别 
    public enum PurchaseType
    {
        /// <summary>
        /// The numbers are set explicitly; those at 101 and above are the endless-mode upgrades,
        /// kept clear of the base range 1 to 17.
        /// </summary>
        SkillNodeReward = 1,        //技能奖励个数 +1   猎手 --》 科技点 + 2
        SkillNodeDropIncrease = 2,  //技能掉落概率 + 30% 猎手 --》 战列品掉落概率 + 30%
        SkillNodeRarityIncrease = 3,//技能稀有概率 + 30% 猎手 --》 战列品稀有概率 + 30%
        GainCellNumIncrease = 4,    //金币获取个数 + 25% 猎手 --》 科技点 + 1
        SkillNodeRewardCostReduce = 5,  //技能重置费用减免 减免35% 猎手 --》 刷新费减免至 25%
        NewBrain = 6,       //新的大脑 --》 转为 初始大脑 猎手【大脑
        ExtraMaxHp = 7,     //额外血量 200% 猎手 --》 额外血量 110%
        MoveSpeedIncrease = 8,  //移动速度上升 50% 猎手 --》 切换为 额外附加 5%
        BrainNodeIncrease = 9,  //大脑节点增加 + 1
        CritIncrease = 10,  //暴击触发率上升 + 10
        LootCellCopy = 11,  //拾取道具复制 变化10%
        LootCellRange = 12, //拾取范围 + 50% 
        SkillNodeDamageIncrease = 13, //全技能伤害无尽修正伤害 +10%
        CritDamageScaleIncrease = 14, //暴击伤害 + 10%
        SkillNodeAtkSpeedIncrease = 15,
        SkillNodeRangeIncrease = 16,
        MoveSpeedAndDamegeEfficiencyIncrease = 17,  //移动速度则伤害系数上升 +10% 上限为选择的难度回复时间上限
        EndlessSkillNodeDamageIncrease = 101,                         //全技能伤害进一步上升 5%
        EndlessCritDamageScaleIncrease = 102,                         //进一步提升暴击伤害 5%
        EndlessMoveSpeedIncrease = 103,                                     //进一步增加移动速度 3%
        EndLessMoveSpeedAndDamegeEfficiencyIncrease = 104, //提升移动速度对应的伤害系数上限 + 10%
    }
}
