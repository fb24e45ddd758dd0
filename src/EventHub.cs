/*
 * Raises game-wide notifications. Each public event is a multicast delegate that other code joins
 * with += and leaves with -=, and each Notify method invokes one or a few of them synchronously on
 * the caller's thread, so every handler has finished before the Notify call returns. Events built
 * on the ref delegates let handlers rewrite a value that the caller then reads back, and
 * NotifyDirInput returns a handler's bool. A few Notify methods raise several events in a fixed
 * sequence, which gives a stage order that subscription order cannot change. The hub keeps no
 * state besides the subscriber lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AnimationDradavio;

namespace Dradavio
{
    /// <summary>
    /// The game's event hub: plain C# events that managers, nodes and UI subscribe to, and the
    /// Notify methods that raise them at once, in subscription order (no queueing). One instance
    /// serves both EventHub.I and SingletonObj&lt;EventHub&gt;.I.
    /// </summary>
    public class EventHub
    {
        /// <summary>
        /// The same instance as SingletonObj&lt;EventHub&gt;.I, created on first access.
        /// </summary>
        public static EventHub I
        {
            // Nothing is cached here. Each access forwards to SingletonObj<EventHub>.I, so the
            // instance that call returns is the one whose events are subscribed to and raised.
            get { return SingletonObj<EventHub>.I; }
        }

        #region Delegates with ref parameters (handlers may change the value)

        /// <summary>
        /// Each of these delegates passes at least one argument by ref. With several handlers
        /// subscribed, they run in subscription order on one shared variable, so each handler sees
        /// the value the previous one left and the caller reads back the last write. With no
        /// handlers, the caller's value is left as it was.
        /// </summary>
        public delegate void CheckSkillCanLevelUpDelegate(CsvSkill csvSkill, ref bool canLevelUp);
        /// <summary>
        /// Raised through NotifyOnDlgBrainCapacityChange, whose changeNum arrives here as capacity.
        /// For example, 3 passed in and one handler adding 2 gives the caller 5.
        /// </summary>
        public delegate void BrainCapacityChangeDelegate(BrainNode brain, ref int capacity);
        /// <summary>
        /// Raised through NotifyOnChangeCritRes; the caller's isCrit and changeLevel arrive here as
        /// crit and value.
        /// </summary>
        public delegate void ChangeCritResDelegate(Actor target, SkillNode node, ref bool crit, ref int value);
        public delegate void InterceptDieDelegate(Actor actor, ref bool canDie);
        /// <summary>
        /// Raised through NotifyOnCreatActorWithMaxHP, whose changeRes argument arrives here as
        /// changeHpByLevel.
        /// </summary>
        public delegate void CreatActorWithMaxHPDelegate(CsvActor csvActor, ref int maxHP, ref bool changeHpByLevel);
        /// <summary>
        /// Raised only through NotifyBeforeActorLoseHP; hp is the caller's amount, and handlers may
        /// rewrite it.
        /// </summary>
        public delegate void BeforeActorLoseHPDelegate(Actor actor, ref int hp);

        #endregion

        #region Events

        /// <summary>
        /// These are field-like events. Outside EventHub they can only be joined with += or left
        /// with -=, never invoked or cleared, so the Notify methods below are the only way other
        /// code can raise them. A handler added twice is called twice, and each -= removes one of
        /// those copies.
        /// </summary>
        public event Action<Actor> AfterActorDied;
        public event Action<Actor> AfterCreateActor;
        /// <summary>
        /// Has no On prefix but is raised like the others, by NotifyCheckSkillCanLevelUp; handlers
        /// may flip canLevelUp, and the last write is what the caller reads.
        /// </summary>
        public event CheckSkillCanLevelUpDelegate CheckSkillCanLevelUp;
        public event BrainCapacityChangeDelegate DlgBrainCapacityChange;
        public event ChangeCritResDelegate DlgChangeCritRes;
        /// <summary>
        /// DlgInterceptDie and OnBeforeActorDie share InterceptDieDelegate but keep separate
        /// subscriber lists. NotifyOnCheckInterceptDie raises only this one and
        /// NotifyBeforeActorDie only the other, so a handler hears a check only if it joined the
        /// event that the caller's Notify method raises.
        /// </summary>
        public event InterceptDieDelegate DlgInterceptDie;
        public event Action<Actor, bool> EnterPhasedState;
        public event Action<Actor, int> OnActorAddHP;
        public event Action<Actor, int> OnActorAddMaxHP;
        public event Action<string> OnActorBornAnimationEnd;
        public event Action<Actor, ActorBuff> OnActorBuffAddLayer;
        public event Action<Actor, ActorBuff, int> OnActorBuffAddLayerEffect;
        public event Action<Actor, ActorBuff, int> OnActorBuffRemoveLayerEffect;
        public event Action<SkillNode, Actor, Actor, int> OnActorBuffResolveDamage;
        public event Action<Actor, Actor> OnActorColliderEnter;
        public event Action<Actor, Actor> OnActorColliderExit;
        public event Action<Actor, Actor, SkillNode> OnActorDied;
        public event Action<Actor, SkillNode> OnActorFireSkill;
        public event Action<Actor, bool> OnActorFreeze;
        public event Action<Actor, int> OnActorLevelUp;
        public event Action<Actor, int> OnActorLoseHP;
        public event Action<Actor, int> OnActorLoseMaxHP;
        public event Action<ActorObj> OnActorObjAddToMapEnd;
        public event Action<ActorObj> OnActorObjDestory;
        public event Action<Actor> OnActorReBorn;
        public event Action<string> OnActorSkillAnimationEnd;
        public event Action<ICooldown> OnActorSkillCooldownEnd;
        public event Action<MapActorSkill, float> OnActorSkillCooldownStart;
        public event Action<Skill, bool> OnActorSkillEffect;
        public event Action<MapActorSkill> OnActorSkillEffectEnd;
        public event Action<MapActorSkill> OnActorSkillEffectStart;
        public event Action<MapActorSkill> OnActorSkillExcuted;
        public event Action<Skill> OnActorSkillLevelUP;
        public event Action<MapActorSkill[]> OnActorSkillOverflow;
        public event Action<Actor, string> OnActorTouchNoneActor;
        public event Action<Actor> OnAddActor;
        public event Action<ActorBuff> OnAddActorBuff;
        public event Action<ActorEffectCtrl> OnAddActorBuffObj;
        public event Action<Actor, string, bool> OnAddActorEffect;
        public event Action<ActorMark> OnAddActorMark;
        public event Action<ActorRaySkill> OnAddActorRaySkill;
        public event Action<MapActorSkill> OnAddActorSkill;
        public event Action<AreaEffect> OnAddAreaObj;
        public event Action<AreaSkill> OnAddAreaSkill;
        public event Action<BattleEffect> OnAddBattleDebuff;
        public event Action<BeamSkill, Transform, Transform, BeamSkill.UpdateType> OnAddBeam;
        public event Action OnAddDeathRing;
        public event Action<string, float, float, Vector2> OnAddNoSkillAreaEffect;
        public event Action<Player> OnAddOrganEffect;
        public event Action<Potion> OnAddPotion;
        public event Action<ActorObj> OnAfterActorBorn;
        public event Action<ActorObj> OnAfterAtorDestory;
        public event Action<DamageCalcResult> OnAfterExcuteDamageResult;
        public event Action<ActorObj> OnAfterReBornAnimationEnd;
        public event Action<string, bool> OnAnimationFreeze;
        public event Action<bool> OnApplicationFocusChanged;
        public event Action<string> OnAttackEnd;
        /// <summary>
        /// The four events of NotifyBattleEndWithLevel run as stages in this order:
        /// OnBattleEnd_FinishLevelFirst, OnBattleEndWithLevel, OnBattleEndLogic,
        /// OnBattleEndWithResult. A handler's stage, not its subscription time, decides whether it
        /// runs before or after another handler.
        /// </summary>
        public event Action<bool> OnBattleEnd_FinishLevelFirst;
        public event Action OnBattleEndLogic;
        public event Action<bool> OnBattleEndWithLevel;
        public event Action<bool> OnBattleEndWithResult;
        public event Action OnBattleEndWithTrain;
        public event Action<bool, bool> OnBattleResult;
        /// <summary>
        /// OnBattleStart and OnBattleStart_Last are raised for level battles and training battles
        /// alike. OnBattleStart_LoadLevelFirst and OnBattleStarWithLevel are raised only by
        /// NotifyBattleStartWithLevel.
        /// </summary>
        public event Action<MapRoomData> OnBattleStart;
        public event Action<MapRoomData> OnBattleStart_Last;
        public event Action OnBattleStart_LoadLevelFirst;
        public event Action OnBattleStarWithLevel;
        public event Action<BeamSkill> OnBeamEffect;
        public event Action<BeamSkill, List<Actor>> OnBeamHitActors;
        public event Action<BeamObj> OnBeamObjEffect;
        public event Action<BeamObj> OnBeamObjRemove;
        public event Action<BeamSkill> OnBeamResume;
        /// <summary>
        /// Raised by NotifyBeforeActorDie. DlgInterceptDie has the same signature but a separate
        /// subscriber list.
        /// </summary>
        public event InterceptDieDelegate OnBeforeActorDie;
        public event BeforeActorLoseHPDelegate OnBeforeActorLoseHP;
        /// <summary>
        /// Raised only as the first half of NotifyOnAddActorBuff, immediately before OnAddActorBuff
        /// and with the same ActorBuff.
        /// </summary>
        public event Action<ActorBuff> OnBeforeAddActorBuff;
        /// <summary>
        /// Each OnBefore...HitActor(s) event is raised only as the first half of its Notify pair
        /// (NotifyBeamHitActors, NotifyBulletHitActor, NotifyOnMeleeHitActors,
        /// NotifyOnRaySkillHitActor). It gets the same arguments as the hit event that follows it.
        /// </summary>
        public event Action<BeamSkill, List<Actor>> OnBeforeBeamHitActors;
        public event Action<ProjectileHitActorDataWrap> OnBeforeBulletHitActor;
        public event Action<SkillNode> OnBeforeDisConnectFormParentNode;
        public event Action<DamageCalcResult> OnBeforeExecuteDamageResult;
        public event Action<MeleeEffectNode, Actor, List<Actor>> OnBeforeMeleeHitActors;
        public event Action<ActorRaySkill, Actor> OnBeforeRaySkillHitActor;
        public event Action OnBossFormation;
        public event Action OnBrainCapacityAdd;
        public event Action<BrainNode> OnBrainReEffect;
        public event Action<BrainNode, BrainUnEffectReason> OnBrainUnEffect;
        public event Action<ActorBuff> OnBuffExplode;
        public event Action<BulletObj> OnBulletAdd;
        public event Action<int, Vector3, Vector3> OnBulletChargeOver;
        public event Action<ProjectileHitActorDataWrap> OnBulletHitActor;
        public event Action<BulletObj> OnBulletReleased;
        public event Action<GameObject, Actor, Vector3, Vector3> OnButtleHitNotActor;
        public event Action OnCheckBrainCapacity;
        public event Action<Actor> OnChestOpen;
        public event Action<Potion[], ChestType, bool, int, int> OnChestRewardForSelect;
        public event Action OnClearBattleEffect;
        public event Action OnClientStarted;
        public event Action<Vector2> OnCompleteMove;
        public event Action<SkillNode> OnComponentInventoryAdd;
        public event Action<SkillNode> OnComponentInventoryRemove;
        public event Action<SkillNode, SkillNode, int> OnConnectSuccess;
        public event Action<Actor, SkillNode> OnConnectToBrain;
        public event Action<MapRoomData> OnContinueSpecifiedLevel;
        public event CreatActorWithMaxHPDelegate OnCreatActorWithMaxHP;
        public event Action<MapRoomData> OnCreateLevelByMapRoomData;
        public event Action<Player> OnCreateNewGame;
        public event Action<MapRoomData> OnCreateNextLevel;
        public event Action<string> OnDieAnimationEnd;
        /// <summary>
        /// The only event here with a return value. A multicast Func hands back just the last
        /// handler's result, and NotifyDirInput passes that result on.
        /// </summary>
        public event Func<Vector2, Vector2, bool> OnDirInput;
        public event Action<Actor, SkillNode, BrainNode> OnDisconnectFromBrain;
        public event Action<Actor> OnDodgeRoll;
        public event Action<string> OnDodgeRollEnd;
        public event Action<Actor> OnDodgeRollInput;
        public event Action OnEffectAlphaUpdated;
        public event Action OnEndGetReward;
        public event Action<int[]> OnEndlessEnemyFormation;
        public event Action<string> OnEnemyFormation;
        public event Action<Player> OnEquipEmitter;
        public event Action<Player> OnEquipProjectile;
        public event Action<DamageCalcResult> OnExcuteDamageResult;
        public event Action<HealCalcResult> OnExcuteHealResult;
        public event Action<Dradavio.Achievement.Achievement> OnFinishAchievement;
        public event Action OnForceRemoveDeathRing;
        public event Action<Actor, SkillNode> OnFreezeAllEnemy;
        public event Action OnGameDataCellNumUpdated;
        public event Action<Player> OnGameEnd;
        public event Action<bool> OnGameFreeze;
        public event Action<SkillNode, SkillNode, Actor, ActorObj> OnGameobjectReportActor;
        public event Action<SkillNode, SkillNode, Actor, AreaEffect> OnGameobjectReportArea;
        public event Action<SkillNode, SkillNode, Actor, BeamObj> OnGameobjectReportBeam;
        public event Action<SkillNode, SkillNode, Actor, ActorEffectCtrl> OnGameobjectReportBuff;
        public event Action<SkillNode, SkillNode, Actor, BulletObj> OnGameobjectReportBullet;
        public event Action<BrainNode> OnGetNewBrain;
        public event Action<SkillNode> OnGetNewSkillNode;
        public event Action<SkillNode> OnGetSkillNodeComponentInventory;
        public event Action<SkillNode> OnGetSkillNodeInventory;
        public event Action<HealCalc, List<int>> OnHealCalcEfficiencies;
        public event Action<HealCalc, List<int>> OnHealCalcMultis;
        public event Action<InputMode> OnInputModeChangeTo;
        public event Action OnInteract;
        public event Action<SkillNode> OnInventoryRemove;
        public event Action<int, int, bool> OnItemNumChange;
        public event Action<int> OnLevelUpTalent;
        public event Action<SkillNode> OnLootNewSkillNode;
        public event Action OnMagnetAll;
        public event Action OnManuallyStopBattle;
        public event Action OnManuallyStopGame;
        public event Action OnMapCreateCompleted;
        public event Action<MeleeEffectNode, Actor, Vector3, Vector3> OnMeleeAttack;
        public event Action<MeleeSkillEffectCtrlBase> OnMeleeEffectRelease;
        public event Action<MeleeEffectNode, Actor, List<Actor>> OnMeleeHitActors;
        public event Action<Vector2> OnMoving;
        public event Action OnMusicUpdated;
        public event Action<SkillNode> OnNodeInventoryAdd;
        public event Action<Actor> OnNormalAttack;
        public event Action<Actor> OnNormalAttackInput;
        public event Action<Actor, float, float> OnNotifyActorAIEscape;
        public event Action<Actor, bool> OnNotifyActorAIKeepMoving;
        public event Action<Actor, float, float> OnNotifyActorAIMove;
        public event Action<AreaSkill, List<Actor>> OnNotifyAreaEffectHitActors;
        public event Action<bool> OnNotifySetInfoDetail;
        public event Action<Actor, int> OnOverfollowAddHP;
        public event Action<Actor> OnPickUpCell;
        public event Action<int> OnPlayerAddShell;
        public event Action<int> OnPlayerAddTempShell;
        public event Action OnPlayerCellNumUpdated;
        public event Action<Actor> OnPlayerGainlootAni;
        public event Action<int> OnPlayerGetExp;
        public event Action<MapActorSkill[]> OnPlayerInitialSkill;
        public event Action<int> OnPlayerLoseShell;
        public event Action<int> OnPlayerLoseTempShell;
        public event Action OnPlayerStoredCellNumUpdated;
        public event Action<MapActorSkill[], int> OnPlayerUpgradeReward;
        public event Action<Potion> OnPotionAddCount;
        public event Action OnPotionRerollCostUpdated;
        public event Action<ProjectileNode> OnProjectileNodeLoseEffect;
        public event Action<ProjectileNode, ProjectileDataWrap> OnProjectileShoot;
        public event Action<int> OnPurchasedContent;
        public event Action<SkillNode[]> OnPurchaseSkillNodeSelection;
        public event Action<RayEffectNode, ActorRayEffect> OnRayEffectRelease;
        public event Action<ActorRaySkill, Actor> OnRaySkillHitActor;
        public event Action<string> OnReBornAnimationEnd;
        public event Action OnReceiveAllReward;
        public event Action<SkillNode[]> OnReceiveLevelUpReward;
        public event Action<SkillNode[]> OnReceivePassLevelReward;
        public event Action<MapActorSkill> OnRefreshActorSkill;
        public event Action OnRefreshPuppeg;
        public event Action<Actor, string> OnRemoveActor;
        public event Action<ActorBuff> OnRemoveActorBuff;
        public event Action<ActorEffectCtrl> OnRemoveActorBuffObj;
        public event Action<ActorMark> OnRemoveActorMark;
        public event Action<ActorRaySkill> OnRemoveActorRaySkill;
        public event Action<MapActorSkill> OnRemoveActorSkill;
        public event Action<AreaEffect> OnRemoveAreaObj;
        public event Action<AreaSkill> OnRemoveAreaSkill;
        public event Action<BattleEffect> OnRemoveBattleDebbuff;
        public event Action<BeamSkill> OnRemoveBeam;
        public event Action OnRemoveDeathRing;
        public event Action<AreaEffect> OnRemoveNoSkillAreaEffect;
        public event Action<OrganObj> OnRemoveOrganObj;
        public event Action<SkillNode> OnRemoveSkillNodeComponentInventory;
        public event Action<SkillNode> OnRemoveSkillNodeInventory;
        public event Action<Actor, Vector3> OnRepel;
        public event Action<MapActorSkill[]> OnRerollInitialSkill;
        public event Action<Potion[]> OnRerollPotion;
        public event Action<MapActorSkill[]> OnRerollSkills;
        public event Action OnResetTalent;
        public event Action<bool> OnSceneClearEnd;
        public event Action OnScreenResolutionChanged;
        public event Action<GameLanguage> OnSetLanguage;
        public event Action OnSEVolumeUpdated;
        public event Action<ActorObj> OnShowActorSceenEdge;
        public event Action OnShowUIBattleResultHintKey;
        public event Action<ActorBuff> OnSkillBuffOutburst;
        public event Action<ICharge, bool> OnSkillChargeChange;
        public event Action<ICharge, bool, int> OnSkillEnergyChange;
        public event Action<SkillNode> OnSkillNodeActivate;
        public event Action<SkillNode> OnSkillNodeEffect;
        public event Action<SkillNode, Actor, List<Actor>> OnSkillNodeHitActor;
        public event Action<SkillNode> OnSkillNodeLoseEffect;
        public event Action OnSkillRerollCostUpdated;
        public event Action<Actor> OnSpecialAttack;
        public event Action<Actor> OnSpecialAttackInput;
        public event Action<Player> OnStartGame;
        /// <summary>
        /// Carries the caller's moving and end callbacks to the subscribers; the hub never calls
        /// them itself.
        /// </summary>
        public event Action<List<Vector2>, Action<Vector2>, Action<Vector2>> OnStartMove;
        public event Action<Action> OnStopMove;
        public event Action<int, bool> OnSwitchExperiment;
        public event Action OnTechPointUpdated;
        public event Action<AreaSkill> OnTimeResetAreaSkill;
        public event Action<Player> OnUpdateDir;
        public event Action<CsvSkill, Dictionary<int, float>> OnUsePotionModifiers;
        public event Action OnWaitForNextLevel;
        public event Action OnWorkShopClose;
        public event Action<string, EntityState> PlayActorStateAni;
        public event Action StopAllSE;

        #endregion

        #region Notify

        /// <summary>
        /// Raises OnRayEffectRelease. Like every Notify method here, it reads the event once
        /// through ?., so a handler that subscribes or unsubscribes during the call changes only
        /// later raises. An exception thrown by a handler skips the handlers after it and reaches
        /// the caller.
        /// </summary>
        public void NofityOnRayEffectRelease(RayEffectNode node, ActorRayEffect effect)
        {
            OnRayEffectRelease?.Invoke(node, effect);
        }

        /// <summary>
        /// Raises OnSkillChargeChange, although the method name reads SkillChange; add is passed
        /// through as the event's bool.
        /// </summary>
        public void NofityOnSkillChangeAdd(ICharge node, bool add)
        {
            OnSkillChargeChange?.Invoke(node, add);
        }

        /// <summary>
        /// Raises OnAddAreaSkill. The method is spelled Notif, so a search for Notify will not find
        /// it.
        /// </summary>
        public void NotifAddAreaSkill(AreaSkill skill)
        {
            OnAddAreaSkill?.Invoke(skill);
        }

        /// <summary>
        /// Raises only OnActorAddHP. Overflow healing has its own event through
        /// NotifyOnOverfollowAddHP, and max HP gains go through NotifyActorAddMaxHP, so a handler
        /// must join each one it needs.
        /// </summary>
        public void NotifyActorAddHP(Actor actor, int hp)
        {
            OnActorAddHP?.Invoke(actor, hp);
        }

        public void NotifyActorAddMaxHP(Actor actor, int maxHP)
        {
            OnActorAddMaxHP?.Invoke(actor, maxHP);
        }

        /// <summary>
        /// Called by the AI (AIExt): the actor's object runs away from (x, y).
        /// </summary>
        public void NotifyActorAIEscape(Actor actor, float x, float y)
        {
            OnNotifyActorAIEscape?.Invoke(actor, x, y);
        }

        /// <summary>
        /// Called by the AI (AIExt): whether the actor's object keeps moving.
        /// </summary>
        public void NotifyActorAIKeepMoving(Actor actor, bool keepMoving)
        {
            OnNotifyActorAIKeepMoving?.Invoke(actor, keepMoving);
        }

        /// <summary>
        /// Called by the AI (AIExt): the actor's object moves toward (x, y).
        /// </summary>
        public void NotifyActorAIMove(Actor actor, float x, float y)
        {
            OnNotifyActorAIMove?.Invoke(actor, x, y);
        }

        public void NotifyActorBuffAddLayer(Actor owner, ActorBuff buff)
        {
            OnActorBuffAddLayer?.Invoke(owner, buff);
        }

        /// <summary>
        /// actor and other are passed in that order. The hub raises no mirrored call with the two
        /// swapped, so a handler that cares about both sides checks both arguments.
        /// </summary>
        public void NotifyActorColliderEnter(Actor actor, Actor other)
        {
            OnActorColliderEnter?.Invoke(actor, other);
        }

        public void NotifyActorColliderExit(Actor actor, Actor other)
        {
            OnActorColliderExit?.Invoke(actor, other);
        }

        /// <summary>
        /// Raises OnActorLoseHP with h as given. Unlike NotifyBeforeActorLoseHP, h is passed by
        /// value, so nothing a handler does changes it for the caller.
        /// </summary>
        public void NotifyActorLoseHP(Actor actor, int h)
        {
            OnActorLoseHP?.Invoke(actor, h);
        }

        public void NotifyActorLoseMaxHP(Actor actor, int num)
        {
            OnActorLoseMaxHP?.Invoke(actor, num);
        }

        public void NotifyActorObjAddToMapEnd(ActorObj actorObj)
        {
            OnActorObjAddToMapEnd?.Invoke(actorObj);
        }

        public void NotifyActorSkillCooldownEnd(ICooldown skill)
        {
            OnActorSkillCooldownEnd?.Invoke(skill);
        }

        public void NotifyActorSkillExcuted(MapActorSkill skill)
        {
            OnActorSkillExcuted?.Invoke(skill);
        }

        public void NotifyActorTouchNoneActor(Actor actor, string touched)
        {
            OnActorTouchNoneActor?.Invoke(actor, touched);
        }

        public void NotifyAddAreaObj(AreaEffect ae)
        {
            OnAddAreaObj?.Invoke(ae);
        }

        /// <summary>
        /// start and end are Transform objects, so handlers receive the same objects the caller
        /// holds, not copies of their positions.
        /// </summary>
        public void NotifyAddBeam(BeamSkill skill, Transform start, Transform end, BeamSkill.UpdateType type)
        {
            OnAddBeam?.Invoke(skill, start, end, type);
        }

        /// <summary>
        /// The death ring has three separate events: this one, NotifyRemoveDeathRing and
        /// NotifyForceRemoveDeathRing, each with its own subscribers. A handler joined to
        /// OnRemoveDeathRing does not hear NotifyForceRemoveDeathRing.
        /// </summary>
        public void NotifyAddDeathRing()
        {
            OnAddDeathRing?.Invoke();
        }

        public void NotifyAddPotion(Potion potion)
        {
            OnAddPotion?.Invoke(potion);
        }

        /// <summary>
        /// AfterActorDied and OnActorDied are separate lists. This one passes only the actor, while
        /// NotifyOnActorDied also passes the attacker and the skill node, and the caller decides
        /// the order of the two.
        /// </summary>
        public void NotifyAfterActorDied(Actor actor)
        {
            AfterActorDied?.Invoke(actor);
        }

        public void NotifyAfterCreateActor(Actor target)
        {
            AfterCreateActor?.Invoke(target);
        }

        public void NotifyAfterExcuteDamageResult(DamageCalcResult damageCalcResult)
        {
            OnAfterExcuteDamageResult?.Invoke(damageCalcResult);
        }

        public void NotifyApplicationFocus(bool focus)
        {
            OnApplicationFocusChanged?.Invoke(focus);
        }

        /// <summary>
        /// All OnNotifyAreaEffectHitActors handlers share this targets list, so a change made by
        /// one is seen by the next and by the caller. Unlike beam, bullet, melee and ray hits, area
        /// hits have no Before stage.
        /// </summary>
        public void NotifyAreaEffectHitActors(AreaSkill skill, List<Actor> targets)
        {
            OnNotifyAreaEffectHitActors?.Invoke(skill, targets);
        }

        public void NotifyAttackEnd(string token)
        {
            OnAttackEnd?.Invoke(token);
        }

        /// <summary>
        /// A battle without a level (training) starts: no level events.
        /// </summary>
        public void NotifyBatleStartWithOutLevel(MapRoomData mapRoomData)
        {
            // Raises the same two stages, in the same order, as the tail of
            // NotifyBattleStartWithLevel. A handler on OnBattleStart or OnBattleStart_Last
            // therefore cannot tell from the event alone whether a level was loaded.
            OnBattleStart?.Invoke(mapRoomData);
            OnBattleStart_Last?.Invoke(mapRoomData);
        }

        /// <summary>
        /// A level battle ends: the level finishes first, then the per-level handlers, the battle
        /// logic, and last the scene, which clears the map.
        /// </summary>
        public void NotifyBattleEndWithLevel(bool win)
        {
            // The four invocations run one after another with no catch. If a handler throws, the
            // rest of that event's handlers and every later stage are skipped, and the exception
            // reaches the caller.
            OnBattleEnd_FinishLevelFirst?.Invoke(win);
            OnBattleEndWithLevel?.Invoke(win);
            OnBattleEndLogic?.Invoke();
            OnBattleEndWithResult?.Invoke(win);
        }

        /// <summary>
        /// A battle without a level (training) ends: the battle logic, then the scene.
        /// </summary>
        public void NotifyBattleEndWithOutLevel()
        {
            // OnBattleEndWithResult and OnBattleEnd_FinishLevelFirst are not raised here, so their
            // handlers never run for a training battle. OnBattleEndLogic is the only end stage
            // both kinds of battle share.
            OnBattleEndLogic?.Invoke();
            OnBattleEndWithTrain?.Invoke();
        }

        /// <summary>
        /// Independent of the battle-end stages: OnBattleResult is raised only here, and its timing
        /// relative to them depends on the caller.
        /// </summary>
        public void NotifyBattleResult(bool win, bool autoShowHintObj)
        {
            OnBattleResult?.Invoke(win, autoShowHintObj);
        }

        /// <summary>
        /// A level battle starts: the level is loaded first, then the per-level handlers, then every
        /// battle-start handler, and the _Last handlers after all of them.
        /// </summary>
        public void NotifyBattleStartWithLevel(MapRoomData mapRoomData)
        {
            // The first two stages get no arguments; mapRoomData reaches only OnBattleStart and
            // OnBattleStart_Last.
            OnBattleStart_LoadLevelFirst?.Invoke();
            OnBattleStarWithLevel?.Invoke();
            OnBattleStart?.Invoke(mapRoomData);
            OnBattleStart_Last?.Invoke(mapRoomData);
        }

        /// <summary>
        /// Beam notices come in two layers, each with separate subscribers. The BeamSkill events
        /// are raised here and by NotifyBeamResume and NotifyRemoveBeam; the BeamObj events are
        /// raised by NotifyOnBeamObjEffect and NotifyOnBeamObjRemove.
        /// </summary>
        public void NotifyBeamEffect(BeamSkill beam)
        {
            OnBeamEffect?.Invoke(beam);
        }

        /// <summary>
        /// The Before handlers (marks) see the hit before the handlers that apply it.
        /// </summary>
        public void NotifyBeamHitActors(BeamSkill beam, List<Actor> targets)
        {
            // Both events receive the same List<Actor> object. A Before handler that adds or
            // removes actors therefore changes which targets the OnBeamHitActors handlers see.
            OnBeforeBeamHitActors?.Invoke(beam, targets);
            OnBeamHitActors?.Invoke(beam, targets);
        }

        public void NotifyBeamResume(BeamSkill skill)
        {
            OnBeamResume?.Invoke(skill);
        }

        /// <summary>
        /// Handlers may set canDie to false to keep the actor alive.
        /// </summary>
        public void NotifyBeforeActorDie(Actor actor, ref bool canDie)
        {
            // Handlers run in order on one canDie. For example, with true passed in, one handler
            // setting false and a later one setting true, the caller reads true.
            OnBeforeActorDie?.Invoke(actor, ref canDie);
        }

        /// <summary>
        /// Handlers may change hp before it is taken.
        /// </summary>
        public void NotifyBeforeActorLoseHP(Actor actor, ref int hp)
        {
            // Worked example: hp 10 passed in, a first handler halves it to 5 and a second
            // subtracts 2, so the caller reads 3. With no handlers it reads the 10 it passed.
            OnBeforeActorLoseHP?.Invoke(actor, ref hp);
        }

        public void NotifyBossFormation()
        {
            OnBossFormation?.Invoke();
        }

        /// <summary>
        /// The Before handlers (marks) see the hit before the handlers that apply it.
        /// </summary>
        public void NotifyBulletHitActor(ProjectileHitActorDataWrap data)
        {
            // Both events get the same data argument, and every OnBeforeBulletHitActor handler
            // finishes before any OnBulletHitActor handler starts.
            OnBeforeBulletHitActor?.Invoke(data);
            OnBulletHitActor?.Invoke(data);
        }

        public void NotifyButtleHitNotActor(GameObject gameObject, Actor owner, Vector3 pos, Vector3 dir)
        {
            OnButtleHitNotActor?.Invoke(gameObject, owner, pos, dir);
        }

        public void NotifyCheckSkillCanLevelUp(CsvSkill csvSkill, ref bool canLevelUp)
        {
            CheckSkillCanLevelUp?.Invoke(csvSkill, ref canLevelUp);
        }

        public void NotifyChestOpen(Actor actor)
        {
            OnChestOpen?.Invoke(actor);
        }

        public void NotifyChestRewardForSelect(Potion[] potions, ChestType chestType, bool gainCell, int num, int giveUpTechPoint)
        {
            OnChestRewardForSelect?.Invoke(potions, chestType, gainCell, num, giveUpTechPoint);
        }

        public void NotifyClientStarted()
        {
            OnClientStarted?.Invoke();
        }

        /// <summary>
        /// NotifyMoving and NotifyCompleteMove report Vector2 positions through their own events.
        /// They are separate from the moving and end callbacks that NotifyStartMove hands to
        /// subscribers.
        /// </summary>
        public void NotifyCompleteMove(Vector2 pos)
        {
            OnCompleteMove?.Invoke(pos);
        }

        public void NotifyComponentInventoryAdd(SkillNode node)
        {
            OnComponentInventoryAdd?.Invoke(node);
        }

        public void NotifyComponentInventoryRemove(SkillNode node)
        {
            OnComponentInventoryRemove?.Invoke(node);
        }

        public void NotifyConnectSuccess(SkillNode parent, SkillNode child, int index)
        {
            OnConnectSuccess?.Invoke(parent, child, index);
        }

        public void NotifyContinueLevel(MapRoomData mapRoomData)
        {
            OnContinueSpecifiedLevel?.Invoke(mapRoomData);
        }

        public void NotifyCreateLevelByRoomData(MapRoomData mapRoomData)
        {
            OnCreateLevelByMapRoomData?.Invoke(mapRoomData);
        }

        public void NotifyCreateNewGame(Player player)
        {
            OnCreateNewGame?.Invoke(player);
        }

        public void NotifyCreateNextLevel(MapRoomData mapRoomData)
        {
            OnCreateNextLevel?.Invoke(mapRoomData);
        }

        /// <summary>
        /// Returns what the (last) handler answered, false when nobody listens.
        /// </summary>
        public bool NotifyDirInput(Vector2 start, Vector2 dir)
        {
            // Example: handlers A then B return true then false. The && sees false from B, so the
            // caller gets false and A's answer is discarded.
            return OnDirInput != null && OnDirInput(start, dir);
        }

        /// <summary>
        /// Dodge roll has three separate events: NotifyDodgeRollInput, this one, and
        /// NotifyDodgeRollEnd, which takes a string token instead of an Actor.
        /// </summary>
        public void NotifyDodgeRoll(Actor actor)
        {
            OnDodgeRoll?.Invoke(actor);
        }

        public void NotifyDodgeRollEnd(string token)
        {
            OnDodgeRollEnd?.Invoke(token);
        }

        public void NotifyDodgeRollInput(Actor actor)
        {
            OnDodgeRollInput?.Invoke(actor);
        }

        public void NotifyEffectAlphaUpdated()
        {
            OnEffectAlphaUpdated?.Invoke();
        }

        public void NotifyEndGetReward()
        {
            OnEndGetReward?.Invoke();
        }

        public void NotifyEndlessEnemyFormation(int[] enemies)
        {
            OnEndlessEnemyFormation?.Invoke(enemies);
        }

        public void NotifyEnemyFormation(string f)
        {
            OnEnemyFormation?.Invoke(f);
        }

        /// <summary>
        /// Raises EnterPhasedState, which has no On prefix; enter is passed through for both
        /// entering and leaving.
        /// </summary>
        public void NotifyEnterPhasedState(Actor actor, bool enter)
        {
            EnterPhasedState?.Invoke(actor, enter);
        }

        public void NotifyEquipEmitter(Player player)
        {
            OnEquipEmitter?.Invoke(player);
        }

        public void NotifyEquipProjectile(Player player)
        {
            OnEquipProjectile?.Invoke(player);
        }

        /// <summary>
        /// Damage results go through three separate events: OnBeforeExecuteDamageResult,
        /// OnExcuteDamageResult and OnAfterExcuteDamageResult. Each is raised by its own Notify
        /// method, so unlike the hit pairs their order is set by the caller.
        /// </summary>
        public void NotifyExcuteDamageResult(DamageCalcResult damageCalcResult)
        {
            OnExcuteDamageResult?.Invoke(damageCalcResult);
        }

        public void NotifyExcuteHealResult(HealCalcResult healCalcResult)
        {
            OnExcuteHealResult?.Invoke(healCalcResult);
        }

        public void NotifyFinishAchievement(Dradavio.Achievement.Achievement achievement)
        {
            OnFinishAchievement?.Invoke(achievement);
        }

        public void NotifyForceRemoveDeathRing()
        {
            OnForceRemoveDeathRing?.Invoke();
        }

        public void NotifyGameEnd(Player player)
        {
            OnGameEnd?.Invoke(player);
        }

        /// <summary>
        /// Game freeze, actor freeze (NotifyOnActorFreeze) and animation freeze by uid
        /// (NotifyOnAnimationFreeze) are three unrelated events.
        /// </summary>
        public void NotifyGameFreeze(bool freeze)
        {
            OnGameFreeze?.Invoke(freeze);
        }

        public void NotifyGetNewSkillNode(SkillNode node)
        {
            OnGetNewSkillNode?.Invoke(node);
        }

        /// <summary>
        /// efficiencies is the caller's List&lt;int&gt; object, so entries a handler adds or
        /// changes are visible to the caller after the call. NotifyHealCalcMultis passes its multis
        /// list the same way.
        /// </summary>
        public void NotifyHealCalcEfficiencies(HealCalc calc, List<int> efficiencies)
        {
            OnHealCalcEfficiencies?.Invoke(calc, efficiencies);
        }

        public void NotifyHealCalcMultis(HealCalc calc, List<int> multis)
        {
            OnHealCalcMultis?.Invoke(calc, multis);
        }

        public void NotifyInputModeChangeTo(InputMode mode)
        {
            OnInputModeChangeTo?.Invoke(mode);
        }

        public void NotifyInteract()
        {
            OnInteract?.Invoke();
        }

        public void NotifyInventoryRemove(SkillNode node)
        {
            OnInventoryRemove?.Invoke(node);
        }

        public void NotifyItemNumChange(int id, int num, bool add)
        {
            OnItemNumChange?.Invoke(id, num, add);
        }

        public void NotifyLootNewSkillNode(SkillNode skillNode)
        {
            OnLootNewSkillNode?.Invoke(skillNode);
        }

        public void NotifyManuallyStopBattle()
        {
            OnManuallyStopBattle?.Invoke();
        }

        public void NotifyManuallyStopGame()
        {
            OnManuallyStopGame?.Invoke();
        }

        public void NotifyMapCreateCompleted()
        {
            OnMapCreateCompleted?.Invoke();
        }

        public void NotifyMeleeAttack(MeleeEffectNode node, Actor atker, Vector3 hitDir, Vector3 pos)
        {
            OnMeleeAttack?.Invoke(node, atker, hitDir, pos);
        }

        public void NotifyMoving(Vector2 pos)
        {
            OnMoving?.Invoke(pos);
        }

        public void NotifyMusicVolumeUpdated()
        {
            OnMusicUpdated?.Invoke();
        }

        public void NotifyNodeInventoryAdd(SkillNode node)
        {
            OnNodeInventoryAdd?.Invoke(node);
        }

        /// <summary>
        /// Attacks follow the dodge pattern: NotifyNormalAttackInput and NotifySpecialAttackInput
        /// are separate events from NotifyNormalAttack and NotifySpecialAttack.
        /// </summary>
        public void NotifyNormalAttack(Actor actor)
        {
            OnNormalAttack?.Invoke(actor);
        }

        public void NotifyNormalAttackInput(Actor actor)
        {
            OnNormalAttackInput?.Invoke(actor);
        }

        /// <summary>
        /// Born, die, reborn and skill animation ends are separate events keyed by a string, passed
        /// through as given. OnAfterReBornAnimationEnd is separate again and takes an ActorObj.
        /// </summary>
        public void NotifyOnActorBornAnimationEnd(string uid)
        {
            OnActorBornAnimationEnd?.Invoke(uid);
        }

        public void NotifyOnActorBuffAddLayerEffect(Actor actor, ActorBuff buff, int layer)
        {
            OnActorBuffAddLayerEffect?.Invoke(actor, buff, layer);
        }

        public void NotifyOnActorBuffRemoveLayerEffect(Actor actor, ActorBuff buff, int layer)
        {
            OnActorBuffRemoveLayerEffect?.Invoke(actor, buff, layer);
        }

        public void NotifyOnActorBuffResolveDamage(SkillNode node, Actor releaser, Actor target, int damage)
        {
            OnActorBuffResolveDamage?.Invoke(node, releaser, target, damage);
        }

        public void NotifyOnActorDied(Actor actor, Actor attacker, SkillNode node)
        {
            OnActorDied?.Invoke(actor, attacker, node);
        }

        public void NotifyOnActorFireSkill(Actor atker, SkillNode node)
        {
            OnActorFireSkill?.Invoke(atker, node);
        }

        public void NotifyOnActorFreeze(Actor actor, bool freeze)
        {
            OnActorFreeze?.Invoke(actor, freeze);
        }

        public void NotifyOnActorLevelUp(Actor actor, int lv)
        {
            OnActorLevelUp?.Invoke(actor, lv);
        }

        public void NotifyOnActorObjDestory(ActorObj actorObj)
        {
            OnActorObjDestory?.Invoke(actorObj);
        }

        public void NotifyOnActorSkillAnimationEnd(string token)
        {
            OnActorSkillAnimationEnd?.Invoke(token);
        }

        /// <summary>
        /// OnAddActor and AfterCreateActor (NotifyAfterCreateActor) both take an Actor but are
        /// separate lists raised by separate calls.
        /// </summary>
        public void NotifyOnAddActor(Actor actor)
        {
            OnAddActor?.Invoke(actor);
        }

        /// <summary>
        /// The Before handlers (marks) see the buff before the other add handlers.
        /// </summary>
        public void NotifyOnAddActorBuff(ActorBuff buff)
        {
            // Every buff add reaches the OnBeforeAddActorBuff handlers first; both events get the
            // same ActorBuff.
            OnBeforeAddActorBuff?.Invoke(buff);
            OnAddActorBuff?.Invoke(buff);
        }

        /// <summary>
        /// Two overloads share this name. This one, with an effect name and ignoreTimeFreeze
        /// defaulting to false, raises OnAddActorEffect; the ActorEffectCtrl overload raises
        /// OnAddActorBuffObj. The argument types alone decide which subscribers hear the call.
        /// </summary>
        public void NotifyOnAddActorEffect(Actor actor, string name, bool ignoreTimeFreeze = false)
        {
            OnAddActorEffect?.Invoke(actor, name, ignoreTimeFreeze);
        }

        /// <summary>
        /// A buff's effect object was placed on an actor.
        /// </summary>
        public void NotifyOnAddActorEffect(ActorEffectCtrl ctrl)
        {
            OnAddActorBuffObj?.Invoke(ctrl);
        }

        public void NotifyOnAddActorMark(ActorMark mark)
        {
            OnAddActorMark?.Invoke(mark);
        }

        public void NotifyOnAddActorRaySkill(ActorRaySkill raySkill)
        {
            OnAddActorRaySkill?.Invoke(raySkill);
        }

        /// <summary>
        /// The add notice gives an id, duration, range and position rather than an AreaEffect. The
        /// matching removal arrives through OnNotifyRemoveAreaObj as an AreaEffect.
        /// </summary>
        public void NotifyOnAddNoSkillAreaEffect(string id, float duration, float range, Vector2 pos)
        {
            OnAddNoSkillAreaEffect?.Invoke(id, duration, range, pos);
        }

        public void NotifyOnAddOrganEffect(Player player)
        {
            OnAddOrganEffect?.Invoke(player);
        }

        public void NotifyOnAfterActorBorn(ActorObj actorObj)
        {
            OnAfterActorBorn?.Invoke(actorObj);
        }

        /// <summary>
        /// Raises OnAfterAtorDestory, spelled Ator. It is a different event from OnActorObjDestory,
        /// raised by NotifyOnActorObjDestory, and the caller decides which runs first.
        /// </summary>
        public void NotifyOnAfterAtorDestory(ActorObj actorObj)
        {
            OnAfterAtorDestory?.Invoke(actorObj);
        }

        public void NotifyOnAfterReBornAnimationEnd(ActorObj actorObj)
        {
            OnAfterReBornAnimationEnd?.Invoke(actorObj);
        }

        public void NotifyOnAnimationFreeze(string uid, bool freeze)
        {
            OnAnimationFreeze?.Invoke(uid, freeze);
        }

        public void NotifyOnBeamObjEffect(BeamObj beamObj)
        {
            OnBeamObjEffect?.Invoke(beamObj);
        }

        public void NotifyOnBeamObjRemove(BeamObj beamObj)
        {
            OnBeamObjRemove?.Invoke(beamObj);
        }

        public void NotifyOnBeforeDisConnectFormParentNode(SkillNode node)
        {
            OnBeforeDisConnectFormParentNode?.Invoke(node);
        }

        public void NotifyOnBeforeExecuteDamageResult(DamageCalcResult damageCalcResult)
        {
            OnBeforeExecuteDamageResult?.Invoke(damageCalcResult);
        }

        public void NotifyOnBrainCapacityAdd()
        {
            OnBrainCapacityAdd?.Invoke();
        }

        /// <summary>
        /// Raises OnBrainUnEffect, although the method name says LoseEffect. The reverse notice,
        /// NotifyOnBrainReEffect, takes no reason.
        /// </summary>
        public void NotifyOnBrainLoseEffect(BrainNode brain, BrainUnEffectReason reason)
        {
            OnBrainUnEffect?.Invoke(brain, reason);
        }

        public void NotifyOnBrainReEffect(BrainNode brain)
        {
            OnBrainReEffect?.Invoke(brain);
        }

        public void NotifyOnBuffExplode(ActorBuff ab)
        {
            OnBuffExplode?.Invoke(ab);
        }

        public void NotifyOnBulletAdd(BulletObj bulletObj)
        {
            OnBulletAdd?.Invoke(bulletObj);
        }

        /// <summary>
        /// pos and dir are Vector3 structs, so each handler gets a copy and cannot change the
        /// caller's vectors.
        /// </summary>
        public void NotifyOnBulletChargeOver(int bulletID, Vector3 pos, Vector3 dir)
        {
            OnBulletChargeOver?.Invoke(bulletID, pos, dir);
        }

        public void NotifyOnBulletReleased(BulletObj bulletObj)
        {
            OnBulletReleased?.Invoke(bulletObj);
        }

        public void NotifyOnChangeCritRes(Actor target, SkillNode node, ref bool isCrit, ref int changeLevel)
        {
            // isCrit and changeLevel pass through every DlgChangeCritRes handler in turn. For
            // example, false and 0 in, and one handler setting crit true and value 2, give the
            // caller true and 2 unless a later handler rewrites them.
            DlgChangeCritRes?.Invoke(target, node, ref isCrit, ref changeLevel);
        }

        public void NotifyOnCheckBrainCapacity()
        {
            OnCheckBrainCapacity?.Invoke();
        }

        /// <summary>
        /// Handlers may set canDie to false to keep the actor alive.
        /// </summary>
        public void NotifyOnCheckInterceptDie(Actor target, ref bool die)
        {
            // Raises DlgInterceptDie, not OnBeforeActorDie. The argument here is named die, and
            // whatever the last handler wrote to it is what the caller reads.
            DlgInterceptDie?.Invoke(target, ref die);
        }

        public void NotifyOnClearBattleEffect()
        {
            OnClearBattleEffect?.Invoke();
        }

        public void NotifyOnConnectToBrain(Actor actor, SkillNode node)
        {
            OnConnectToBrain?.Invoke(actor, node);
        }

        public void NotifyOnCreatActorWithMaxHP(CsvActor csv, ref int maxHP, ref bool changeRes)
        {
            // maxHP and changeRes come back to the caller after every handler has run. For
            // example, maxHP 100 in and one handler adding 20 gives 120.
            OnCreatActorWithMaxHP?.Invoke(csv, ref maxHP, ref changeRes);
        }

        public void NotifyOnDieAnimationEnd(string uid)
        {
            OnDieAnimationEnd?.Invoke(uid);
        }

        public void NotifyOnDisconnectFormBrain(Actor actor, SkillNode node, BrainNode brain)
        {
            OnDisconnectFromBrain?.Invoke(actor, node, brain);
        }

        public void NotifyOnDlgBrainCapacityChange(BrainNode brain, ref int changeNum)
        {
            // changeNum reaches DlgBrainCapacityChange handlers as capacity; with no handlers it
            // returns to the caller unchanged.
            DlgBrainCapacityChange?.Invoke(brain, ref changeNum);
        }

        public void NotifyOnFreezeAllEnemy(Actor sender, SkillNode node)
        {
            OnFreezeAllEnemy?.Invoke(sender, node);
        }

        /// <summary>
        /// The five NotifyOnGameobjectReport methods share one shape: a report node, an interval
        /// node, the sender and the object of their kind. Each raises only the event for its kind,
        /// so a handler that wants every kind joins all five.
        /// </summary>
        public void NotifyOnGameobjectReportActor(SkillNode reportNode, SkillNode intervalNode, Actor sender, ActorObj actorObj)
        {
            OnGameobjectReportActor?.Invoke(reportNode, intervalNode, sender, actorObj);
        }

        public void NotifyOnGameobjectReportArea(SkillNode reportNode, SkillNode inervalNode, Actor sender, AreaEffect area)
        {
            OnGameobjectReportArea?.Invoke(reportNode, inervalNode, sender, area);
        }

        public void NotifyOnGameobjectReportBeam(SkillNode reportNode, SkillNode intervalNode, Actor sender, BeamObj beam)
        {
            OnGameobjectReportBeam?.Invoke(reportNode, intervalNode, sender, beam);
        }

        public void NotifyOnGameobjectReportBuff(SkillNode node, SkillNode inervalNode, Actor sender, ActorEffectCtrl buffObj)
        {
            OnGameobjectReportBuff?.Invoke(node, inervalNode, sender, buffObj);
        }

        public void NotifyOnGameobjectReportBullet(SkillNode reportNode, SkillNode intervalNode, Actor sender, BulletObj bulletObj)
        {
            OnGameobjectReportBullet?.Invoke(reportNode, intervalNode, sender, bulletObj);
        }

        public void NotifyOnGetNewBrain(BrainNode node)
        {
            OnGetNewBrain?.Invoke(node);
        }

        /// <summary>
        /// Node inventories have separate events for get (NotifyOnGetSkillNodeInventory,
        /// NotifyOnGetSkillNodeComponentInventory), add (NotifyNodeInventoryAdd,
        /// NotifyComponentInventoryAdd) and remove (NotifyInventoryRemove,
        /// NotifyOnRemoveSkillNodeInventory, NotifyComponentInventoryRemove,
        /// NotifyOnRemoveSkillNodeComponentInventory). None of them raises another.
        /// </summary>
        public void NotifyOnGetSkillNodeComponentInventory(SkillNode skillNode)
        {
            OnGetSkillNodeComponentInventory?.Invoke(skillNode);
        }

        public void NotifyOnGetSkillNodeInventory(SkillNode skillNode)
        {
            OnGetSkillNodeInventory?.Invoke(skillNode);
        }

        public void NotifyOnMagnetAll()
        {
            OnMagnetAll?.Invoke();
        }

        public void NotifyOnMeleeEffectRelease(MeleeSkillEffectCtrlBase effect)
        {
            OnMeleeEffectRelease?.Invoke(effect);
        }

        /// <summary>
        /// The Before handlers (marks) see the hit before the handlers that apply it.
        /// </summary>
        public void NotifyOnMeleeHitActors(MeleeEffectNode node, Actor actor, List<Actor> target)
        {
            // Both events get the same target list, so a Before handler that changes it changes
            // what the OnMeleeHitActors handlers see.
            OnBeforeMeleeHitActors?.Invoke(node, actor, target);
            OnMeleeHitActors?.Invoke(node, actor, target);
        }

        public void NotifyOnOverfollowAddHP(Actor actor, int value)
        {
            OnOverfollowAddHP?.Invoke(actor, value);
        }

        public void NotifyOnPickUpCell(Actor actor)
        {
            OnPickUpCell?.Invoke(actor);
        }

        public void NotifyOnPlayerGainlootAni(Actor actor)
        {
            OnPlayerGainlootAni?.Invoke(actor);
        }

        public void NotifyOnProjectileNodeLoseEffect(ProjectileNode projectileNode)
        {
            OnProjectileNodeLoseEffect?.Invoke(projectileNode);
        }

        /// <summary>
        /// The Before handlers (marks) see the hit before the handlers that apply it.
        /// </summary>
        public void NotifyOnRaySkillHitActor(ActorRaySkill skill, Actor target)
        {
            // A single target is passed rather than a list, and every OnBeforeRaySkillHitActor
            // handler has finished before any OnRaySkillHitActor handler runs.
            OnBeforeRaySkillHitActor?.Invoke(skill, target);
            OnRaySkillHitActor?.Invoke(skill, target);
        }

        public void NotifyOnRebornAnimationEnd(string uid)
        {
            OnReBornAnimationEnd?.Invoke(uid);
        }

        public void NotifyOnRefreshPuppeg()
        {
            OnRefreshPuppeg?.Invoke();
        }

        /// <summary>
        /// reason is forwarded as given; the hub neither checks nor interprets it.
        /// </summary>
        public void NotifyOnRemoveActor(Actor actor, string reason)
        {
            OnRemoveActor?.Invoke(actor, reason);
        }

        /// <summary>
        /// Removing an ActorBuff and removing its effect object (NotifyOnRemoveActorBuffObj) are
        /// separate events, and the caller decides whether and in which order both are raised.
        /// </summary>
        public void NotifyOnRemoveActorBuff(ActorBuff buff)
        {
            OnRemoveActorBuff?.Invoke(buff);
        }

        public void NotifyOnRemoveActorBuffObj(ActorEffectCtrl actorEffectCtrl)
        {
            OnRemoveActorBuffObj?.Invoke(actorEffectCtrl);
        }

        public void NotifyOnRemoveActorMark(ActorMark mark)
        {
            OnRemoveActorMark?.Invoke(mark);
        }

        public void NotifyOnRemoveActorRaySkill(ActorRaySkill raySkill)
        {
            OnRemoveActorRaySkill?.Invoke(raySkill);
        }

        public void NotifyOnRemoveAreaSkill(AreaSkill skill)
        {
            OnRemoveAreaSkill?.Invoke(skill);
        }

        public void NotifyOnRemoveSkillNodeComponentInventory(SkillNode skillNode)
        {
            OnRemoveSkillNodeComponentInventory?.Invoke(skillNode);
        }

        public void NotifyOnRemoveSkillNodeInventory(SkillNode skillNode)
        {
            OnRemoveSkillNodeInventory?.Invoke(skillNode);
        }

        /// <summary>
        /// Spelled Renove; it raises OnRemoveOrganObj.
        /// </summary>
        public void NotifyOnRenoveOrganObj(OrganObj organObj)
        {
            OnRemoveOrganObj?.Invoke(organObj);
        }

        public void NotifyOnSceneClearEnd(bool win)
        {
            OnSceneClearEnd?.Invoke(win);
        }

        public void NotifyOnShowActorSceenEdge(ActorObj actorObj)
        {
            OnShowActorSceenEdge?.Invoke(actorObj);
        }

        public void NotifyOnShowBattleResultHintKey()
        {
            OnShowUIBattleResultHintKey?.Invoke();
        }

        public void NotifyOnSkillBuffOutburst(ActorBuff buff)
        {
            OnSkillBuffOutburst?.Invoke(buff);
        }

        public void NotifyOnSkillNodeActivate(SkillNode node)
        {
            OnSkillNodeActivate?.Invoke(node);
        }

        public void NotifyOnSkillNodeHitActors(SkillNode node, Actor atker, List<Actor> targets)
        {
            // Raises OnSkillNodeHitActor (singular) with the whole targets list, the same object
            // the caller holds.
            OnSkillNodeHitActor?.Invoke(node, atker, targets);
        }

        public void NotifyOnStopAllSE()
        {
            // Raises StopAllSE, which has no On prefix.
            StopAllSE?.Invoke();
        }

        public void NotifyOnTimeResetAreaSkill(AreaSkill skill)
        {
            OnTimeResetAreaSkill?.Invoke(skill);
        }

        public void NotifyOnUsePotionModifiers(CsvSkill skill, Dictionary<int, float> modifiers)
        {
            // modifiers is a Dictionary passed by reference, so entries a handler adds or changes
            // are visible to later handlers and to the caller.
            OnUsePotionModifiers?.Invoke(skill, modifiers);
        }

        public void NotifyOnWorkShopClose()
        {
            OnWorkShopClose?.Invoke();
        }

        /// <summary>
        /// Called by AnimationStatesManager when an actor's state starts playing.
        /// </summary>
        public void NotifyPlayActorStateAni(string token, EntityState state)
        {
            PlayActorStateAni?.Invoke(token, state);
        }

        /// <summary>
        /// Shell and temporary shell gains and losses are four separate events carrying only the
        /// amount. num is forwarded as given, and nothing here checks its sign or range.
        /// </summary>
        public void NotifyPlayerAddShell(int num)
        {
            OnPlayerAddShell?.Invoke(num);
        }

        public void NotifyPlayerAddTempShell(int num)
        {
            OnPlayerAddTempShell?.Invoke(num);
        }

        /// <summary>
        /// Player cells, stored cells (NotifyPlayerStoredCellNumUpdated) and game data cells use
        /// three argument-free events; handlers read the new counts elsewhere.
        /// </summary>
        public void NotifyPlayerCellNumUpdated()
        {
            OnPlayerCellNumUpdated?.Invoke();
        }

        public void NotifyPlayerGetExp(int num)
        {
            OnPlayerGetExp?.Invoke(num);
        }

        public void NotifyPlayerLoseShell(int num)
        {
            OnPlayerLoseShell?.Invoke(num);
        }

        public void NotifyPlayerLoseTempShell(int num)
        {
            OnPlayerLoseTempShell?.Invoke(num);
        }

        public void NotifyPlayerStoredCellNumUpdated()
        {
            OnPlayerStoredCellNumUpdated?.Invoke();
        }

        public void NotifyPlayerUpgradeReward(MapActorSkill[] skills, int giveUpTechPoint)
        {
            OnPlayerUpgradeReward?.Invoke(skills, giveUpTechPoint);
        }

        public void NotifyPotionAddCount(Potion potion)
        {
            OnPotionAddCount?.Invoke(potion);
        }

        public void NotifyPotionRerollCostUpdated()
        {
            OnPotionRerollCostUpdated?.Invoke();
        }

        /// <summary>
        /// Raises OnProjectileShoot; the method name adds Node.
        /// </summary>
        public void NotifyProjectileNodeShoot(ProjectileNode node, ProjectileDataWrap wrap)
        {
            OnProjectileShoot?.Invoke(node, wrap);
        }

        public void NotifyPurchasedContent(int id)
        {
            OnPurchasedContent?.Invoke(id);
        }

        public void NotifyPurchaseSkillNodeSelection(SkillNode[] nodes)
        {
            OnPurchaseSkillNodeSelection?.Invoke(nodes);
        }

        public void NotifyReceiveAllReward()
        {
            OnReceiveAllReward?.Invoke();
        }

        /// <summary>
        /// Level-up rewards and pass-level rewards (NotifyReceivePassLevelReward) are separate
        /// events, each getting the caller's SkillNode array object.
        /// </summary>
        public void NotifyReceiveLevelUpReward(SkillNode[] nodes)
        {
            OnReceiveLevelUpReward?.Invoke(nodes);
        }

        public void NotifyReceivePassLevelReward(SkillNode[] nodes)
        {
            OnReceivePassLevelReward?.Invoke(nodes);
        }

        public void NotifyRemoveBeam(BeamSkill beamSkill)
        {
            OnRemoveBeam?.Invoke(beamSkill);
        }

        public void NotifyRemoveDeathRing()
        {
            OnRemoveDeathRing?.Invoke();
        }

        /// <summary>
        /// The three reroll notices (initial skills, potions, skills) each have their own event and
        /// carry the caller's array object.
        /// </summary>
        public void NotifyRerollInitialSkill(MapActorSkill[] skills)
        {
            OnRerollInitialSkill?.Invoke(skills);
        }

        public void NotifyRerollPotion(Potion[] potions)
        {
            OnRerollPotion?.Invoke(potions);
        }

        public void NotifyRerollSkills(MapActorSkill[] skills)
        {
            OnRerollSkills?.Invoke(skills);
        }

        public void NotifyScreenResolutionChanged()
        {
            OnScreenResolutionChanged?.Invoke();
        }

        public void NotifySetInfoDetail(bool show)
        {
            // Raises OnNotifySetInfoDetail, whose name keeps the Notify prefix.
            OnNotifySetInfoDetail?.Invoke(show);
        }

        public void NotifySetLanguage(GameLanguage language)
        {
            OnSetLanguage?.Invoke(language);
        }

        public void NotifySEVolumeUpdated()
        {
            OnSEVolumeUpdated?.Invoke();
        }

        /// <summary>
        /// OnSkillNodeEffect and OnSkillNodeLoseEffect are separate from OnSkillNodeActivate and
        /// from OnProjectileNodeLoseEffect.
        /// </summary>
        public void NotifySkillNodeEffect(SkillNode node)
        {
            OnSkillNodeEffect?.Invoke(node);
        }

        public void NotifySkillNodeLoseEffect(SkillNode node)
        {
            OnSkillNodeLoseEffect?.Invoke(node);
        }

        public void NotifySkillRerollCostUpdated()
        {
            OnSkillRerollCostUpdated?.Invoke();
        }

        public void NotifySpecialAttack(Actor actor)
        {
            OnSpecialAttack?.Invoke(actor);
        }

        public void NotifySpecialAttackInput(Actor actor)
        {
            OnSpecialAttackInput?.Invoke(actor);
        }

        /// <summary>
        /// OnStartGame and OnCreateNewGame (NotifyCreateNewGame) both pass a Player but are
        /// separate lists raised by separate calls.
        /// </summary>
        public void NotifyStartGame(Player player)
        {
            OnStartGame?.Invoke(player);
        }

        public void NotifyStartMove(List<Vector2> pts, Action<Vector2> moving, Action<Vector2> end)
        {
            // The hub never calls moving or end. If no handler is subscribed, neither callback
            // runs, so a caller waiting on end never hears that the move finished.
            OnStartMove?.Invoke(pts, moving, end);
        }

        public void NotifyStopMove(Action end)
        {
            // As with NotifyStartMove, end is only handed to subscribers; without one it is never
            // invoked.
            OnStopMove?.Invoke(end);
        }

        public void NotifyTechPointUpdated()
        {
            OnTechPointUpdated?.Invoke();
        }

        public void NotifyUpdateDir(Player player)
        {
            OnUpdateDir?.Invoke(player);
        }

        public void NotifyWaitForNextLevel()
        {
            OnWaitForNextLevel?.Invoke();
        }

        /// <summary>
        /// An area object ended and went back to its pool; a scene that kept it as a no-skill
        /// area effect drops it too.
        /// </summary>
        public void OnNotifyRemoveAreaObj(AreaEffect areaEffect)
        {
            // This method carries an On prefix, unlike the other raisers. Every OnRemoveAreaObj
            // handler runs before any OnRemoveNoSkillAreaEffect handler, and both get the same
            // AreaEffect.
            OnRemoveAreaObj?.Invoke(areaEffect);
            OnRemoveNoSkillAreaEffect?.Invoke(areaEffect);
        }

        #endregion
    }
}
