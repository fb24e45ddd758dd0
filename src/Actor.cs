/*
 * Holds one map actor's live state: identity, position, facing, team, HP and many modifier fields
 * that other systems read and write directly. Static data comes from the CSV row looked up by TID
 * on every Csv access. Assigning Map starts the actor's AI and clearing it stops it, which ties AI
 * lifetime to map membership. Buffs, marks and map functions are plain lists changed through add
 * and remove pairs, and Sync carries only a small subset of the fields.
 */
using System.Collections.Generic;
using Swift;
using Swift.Math;
using Dradavio.AI;

namespace Dradavio
{
    public class Actor : SerializableData
    {
        /** basic */
        public string UID;
        /// <summary>
        /// Key for the CSV row. Csv queries CsvManager again on each access, so changing TID
        /// changes every Csv-derived value at once.
        /// </summary>
        public int TID;
        ActorType actorType;
        MapRoomData map;
        public float x, y;
        /// <summary>
        /// Origin used by DistanceFromWeapon; nothing in this class keeps it in step with x and y.
        /// </summary>
        public Pos CenterPoint;
        public Dir Dir { get; set; }
        /// <summary>
        /// Non-null for summoned actors. IsSummon reads it, and IsEnemy and CheckBuffCanAdd switch
        /// to the summoner's team when SuppliesEffectNode is also set.
        /// </summary>
        public Actor Summoner;
        //上一次召唤该单位的时间。如果该单位自行消失将会删除
        public string SummonDurationTaskID;
        public bool IsTrap = false;
        public bool IsGhost = false;

        public ActorType Type
        {
            get { return actorType; }
            set { actorType = value;}
        }
        public CsvActor Csv
        {
            get
            {
                return CsvManager.Instance.GetCsvActor(TID);
            }
        }
        /// <summary>
        /// A non-null map calls StartAI and null calls StopAI. Assigning a map again while one is
        /// already set calls StartAI a second time.
        /// </summary>
        public MapRoomData Map
        {
            get { return map; }
            set
            {
                map = value;
                if (map != null)
                {
                    this.StartAI();
                }
                else
                {
                    this.StopAI();
                }
            }
        }
        /// <summary>
        /// Built from x and y on each read and written back into them on set, so modifying a
        /// returned Pos does not move the actor.
        /// </summary>
        public Pos Pos
        {
            get { return new Pos(x, y); }
            set
            {
                x = value.x;
                y = value.y;
            }
        }

        public List<MapActorFuncs> MapFuncs = new List<MapActorFuncs>();

        public List<ActorBuff> Buffs = new List<ActorBuff>();
        public List<ActorMark> Marks = new List<ActorMark>();

        public int HP = 2;
        public int MaxHP = 2;
        /// <summary>
        /// HP 1 of MaxHP 2 gives 0.5. With MaxHP 0, float division gives infinity or NaN instead of
        /// throwing.
        /// </summary>
        public float GetHPScale { get { return (float)HP / (float)MaxHP; } }
        public int Level = 1;
        public float BasicAttackSpeed = 1;
        /// <summary>
        /// Derived on each read: BasicAttackSpeed 1 with AttackSpeedAddScale 0.5 gives 1.5, and a
        /// scale of -1 gives 0.
        /// </summary>
        public float AttackSpeed { get {return BasicAttackSpeed * (1 + AttackSpeedAddScale); } }
        public float SightRange;
        public float AttackRange;
        public float EscapeRange;//可用于撤退的参数
        public float AttackSpeedAddScale;
        public float ExtraSpeedAddScale;
        public float SpeedBase = 12;
        public float SpeedDash = 20;
        /// <summary>
        /// These are getter-only, so unlike SpeedBase and SpeedDash they stay at 12 and 8 unless a
        /// constructor of this class assigns them.
        /// </summary>
        public float NormalSpeed { get; }= 12;
        public float PushingSpeed { get; }=8;
        public float CurMoveSpeed;
        public ActorState State;
        public Team Team;
        public float DamageAddScale;
        public float SufferDamageAddScale;
        public int SufferDamageAdd;
        public float ExTreatAddScale;
        public bool BanTreat;
        /// <summary>
        /// Death means State == Dead only; HP reaching 0 does not count by itself.
        /// </summary>
        public bool IsDead()
        {
            return State == ActorState.Dead;
        }
        public SummonEffectNode SummonEffectNode;
        public SuppliesEffectNode SuppliesEffectNode;
        /// <summary>
        /// Needs both a Summoner and a CSV type of Unit; a summoned actor of another CSV type is
        /// not counted.
        /// </summary>
        public bool IsSummon { get { return Summoner != null && Csv.type == ActorType.Unit; } }
        public bool IsChillState = false;
        public bool IsGumantongHitCD = false;
        public bool CanChainSelf = false;
        public bool OnlyOneSkill = false;
        public bool MaxHPIsOne = false;
        public bool CloseCombat = false;
        public int SummerCount = 0;
        public bool Legacy = false;
        public List<NodeEvent> ShareChargeConditions = new List<NodeEvent>();
        public bool Bait = false;
        public bool CritTrans = false;
        public bool CantAddHp = false;
        public int SkillMaxLevelLimit = 3;
        public float ExRerollSkillPotionCostAddScale = 0;
        public bool MeleeCirt = false;
        public bool DotInfect = false;
        public float NotDotDamageAddScale = 0;
        public float TargetDebuffAddDamageScale = 0;
        public float SummonCountAddScale = 0;
        public bool NoCrite = false;
        public bool CochleaMultTrigger = false;
        public float NodeDurationAddScale = 0;
        public float PhaseTimeAddScale = 0;
        public float OrganEfficiencyAddScale = 0;
        public float DirConnectBrainEfficiencyAddScale = 0;
        public float CellAddDamageScale_20_Cell = 0;
        public bool NoDamage = false;
        public bool PhaseKill = false;
        public float ExCritDamageMultScale = 0;
        public float ExCritProbabilityMultScale = 0;
        public bool NoCritNoDamage = false;
        public int ExChargeTimes = 0;
        public bool NoRootAttenuation = false;
        public bool NoChildCount = false;
        public float EfficiencyAddScaleWhenChildNoSolt = 0;
        public float ExProjectileNodeCountAddDamageScale = 0;
        public int ExProjectileCount = 0;
        public int SameNodeCapacityAdd = 0;
        public bool FobidRollNode = false;
        public float HPActivation = 0;
        public float MoveAtkSpeedDown = 0;
        public float StationaryDamage = 0;
        public bool HornAntidecay = false;
        public float HornDecay = 0.003f;
        public float HornEnhance = 1;
        public bool SummonRespawn = false;
        //straylight
        public int GetCellWithBattleTime = 0;
        public float CellManagementAddScaleAtBattleStart = 0;
        public bool CellErase = false;
        public bool RecycleUnConnectNodeAtBattleStart = false;
        public float ExRecycleCellNummAddScale = 0;
        public bool NoCellDrop = false;
        public bool CopySkillNode = false;
        public int AdditionalSelect = 0;
        public int RefreshRarity = 0;
        public int FixedRollCost = 0;
        public float ExNodeRangeAddScale = 0;
        //愿负之枢
        public float MissCellOnPickUp = -1;
        public int BossDamage = 0;
        public bool BossCopy = false;
        //光学侦察仪
        public float AlertDown = 0;
        //卷轴扳手
        public float RerollAddScale = 0;
        //云母表壳
        public bool RecyclePickOrgan = false;
        //潮汐药剂
        public float BuffEffectAddScale = 0;
        //断联腹腔
        public int BellyExBrainCapacity = 0;
        //断联脊柱
        public int SpineExBrainCapacity = 0;
        //泥魇内容
        public float PoisonDamageAddScale = 0;

        //增幅剂供品
        public float SuppliesDurationAddScale = 0;

        public float BulletSpeedAddScale = 0;
        public float MeleeRangeAddScale = 0;
        public float BeamDamageAddScale = 0;
        //黎明飙升器
        public float MaxChargeAddScale = 0;
        public float IndirectTriggerMissProbability = 0;
        public float CochleaDamageEffectAddScale = 0;
        public float AreaDiffuseFrequencyAddScale = 0;
        public float AuraRangeAddScale = 0;
        //古纳通提灯
        public bool RetinaDown = false;

        /// <summary>
        /// Only TID, type, x, y, HP, team, UID and SightRange are carried, in this fixed order.
        /// MaxHP, State, Dir, buffs, marks and all modifier fields are not carried.
        /// </summary>
        protected override void Sync()
        {
            BeginSync();
            SyncInt(ref TID);
            this.SyncEnum(ref actorType);
            SyncFloat(ref x);
            SyncFloat(ref y);
            SyncInt(ref HP);
            this.SyncEnum(ref Team);
            SyncString(ref UID);
            SyncFloat(ref SightRange);
            EndSync();
        }

        /// <summary>
        /// These use List semantics: adding the same buff twice stores it twice, and
        /// RemoveActorBuff drops only the first match. Marks and map functions behave the same way.
        /// </summary>
        public void AddActorBuff(ActorBuff buff)
        {
            Buffs.Add(buff);
        }

        public void RemoveActorBuff(ActorBuff buff)
        {
            Buffs.Remove(buff);
        }

        public void AddActorMapFuncs(MapActorFuncs funcs)
        {
            MapFuncs.Add(funcs);
        }

        public void RemoveMapFuncs(MapActorFuncs funcs)
        {
            MapFuncs.Remove(funcs);
        }

        public void AddActorMark(ActorMark mark)
        {
            Marks.Add(mark);
        }

        public void RemoveActorMark(ActorMark mark)
        {
            Marks.Remove(mark);
        }
    }
}
