/*
 * Loads the game's configuration tables from CSV files into keyed dictionaries and exposes each
 * through two accessors: one returns the whole live dictionary, and the other passes a key to
 * CsvHelper.GetCfg. OnAdded publishes the component through the static Instance. Init then fills
 * every file-backed table, loads GameConfig and finally runs AutoGenCsv. AutoGenCsv derives
 * several tables that Init never reads from a file: per-plan contents, bronze, silver and gold
 * potion weights, and skill entries. It also writes computed fields back onto loaded rows, so it
 * must run after every table it reads has been loaded.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Swift;

namespace Dradavio
{
    /// <summary>
    /// Derives from Swift.Component, and both overrides call their base version first. Every table
    /// field starts as an empty dictionary and is filled only when Init runs.
    /// </summary>
    public class CsvManager : Swift.Component
    {
        /// <summary>
        /// Assigned in OnAdded, so it is null until an instance has been added, and a later
        /// instance replaces an earlier one. Its tables stay empty until Init has run on that
        /// instance.
        /// </summary>
        public static CsvManager Instance;
        /// <summary>
        /// Publishes the component through Instance as soon as it is added, before Init loads
        /// anything, so code that reaches Instance between the two calls sees empty tables.
        /// </summary>
        public override void OnAdded()
        {
            base.OnAdded();
            Instance = this;

        }
        /// <summary>
        /// Actor rows keyed by integer id. As with every table below, the plain getter returns the
        /// live dictionary itself, so a caller that adds or removes entries changes what every
        /// later lookup sees. The single-row getter hands the key and this dictionary to
        /// CsvHelper.GetCfg.
        /// </summary>
        Dictionary<int, CsvActor> CsvActorDic = new Dictionary<int, CsvActor>();
        public Dictionary<int, CsvActor> GetCsvActors() { return CsvActorDic; }
        public CsvActor GetCsvActor(int k) { return CsvHelper.GetCfg(k, CsvActorDic); }

        Dictionary<int, CsvLevel> CsvLevelDic = new Dictionary<int, CsvLevel>();
        public Dictionary<int, CsvLevel> GetCsvLevels() { return CsvLevelDic; }
        public CsvLevel GetCsvLevel(int k) { return CsvHelper.GetCfg(k, CsvLevelDic); }

        Dictionary<int, CsvEndlessLevel> CsvEndlessLevelDic = new Dictionary<int, CsvEndlessLevel>();
        public Dictionary<int, CsvEndlessLevel> GetCsvEndlessLevels() { return CsvEndlessLevelDic; }
        public CsvEndlessLevel GetCsvEndlessLevel(int k) { return CsvHelper.GetCfg(k, CsvEndlessLevelDic); }

        /// <summary>
        /// Read from ActorSkill.csv. AutoGenCsv later writes Tags and BigSkillTags onto every row
        /// and may add an entry and a tag to some rows, so rows read after Init differ from the
        /// file.
        /// </summary>
        Dictionary<int, CsvSkill> CsvActorSkillDic = new Dictionary<int, CsvSkill>();//角色技能
        public Dictionary<int, CsvSkill> GetCsvActorSkills() { return CsvActorSkillDic; }//角色技能
        public CsvSkill GetActorSkill(int k) { return CsvHelper.GetCfg(k, CsvActorSkillDic); }

        Dictionary<int, CsvProjectile> CsvProjectileDic = new Dictionary<int, CsvProjectile>();//角色技能投射物
        public Dictionary<int, CsvProjectile> GetCsvProjectiles() { return CsvProjectileDic; }
        public CsvProjectile GetCsvProjectile(int k) { return CsvHelper.GetCfg(k, CsvProjectileDic); }

        Dictionary<int, CsvBeam> CsvBeamDic = new Dictionary<int, CsvBeam>();
        public Dictionary<int, CsvBeam> GetCsvBeams() { return CsvBeamDic; }
        public CsvBeam GetCsvBeam(int k) { return CsvHelper.GetCfg(k, CsvBeamDic); }

        Dictionary<int, CsvEmitter> CsvEmitterDic = new Dictionary<int, CsvEmitter>();
        public Dictionary<int, CsvEmitter> GetCsvEmitters() { return CsvEmitterDic; }
        public CsvEmitter GetCsvEmitter(int k) { return CsvHelper.GetCfg(k, CsvEmitterDic); }

        Dictionary<int, CsvAreaEffect> CsvAreaEffectDic = new Dictionary<int, CsvAreaEffect>();
        public Dictionary<int, CsvAreaEffect> GetCsvAreaEffects() { return CsvAreaEffectDic; }
        public CsvAreaEffect GetCsvAreaEffect(int k) { return CsvHelper.GetCfg(k, CsvAreaEffectDic); }

        /// <summary>
        /// One of the string-keyed tables; Init reads these with CsvHelper.ReadStringCsv instead of
        /// ReadIntCsv.
        /// </summary>
        Dictionary<string, CsvActorAnimationState> CsvActorAnimationStateDic = new Dictionary<string, CsvActorAnimationState>();
        public Dictionary<string, CsvActorAnimationState> GetActorAnimationStates() { return CsvActorAnimationStateDic; }
        public CsvActorAnimationState GetCsvActorAnimationState(string k) { return CsvHelper.GetCfg(k, CsvActorAnimationStateDic); }

        Dictionary<int, CsvMapRoomConfigData> CsvMapRoomConfigDataDic = new Dictionary<int, CsvMapRoomConfigData>();
        public Dictionary<int, CsvMapRoomConfigData> GetMapRoomConfigDatas() { return CsvMapRoomConfigDataDic; }
        public CsvMapRoomConfigData GetMapRoomConfigData(int k) { return CsvHelper.GetCfg(k, CsvMapRoomConfigDataDic); }

        /// <summary>
        /// Keys of this table are also passed to AssetManager.LoadActorEffectAniClipSync in
        /// AutoGenCsv, which fills bornLenth, idleLenth and deathLenth on each row that has a clip.
        /// </summary>
        Dictionary<string, CsvActorEffect> CsvActorEffectDic = new Dictionary<string, CsvActorEffect>();
        public Dictionary<string, CsvActorEffect> GetCsvActorEffects() { return CsvActorEffectDic; }
        public CsvActorEffect GetActorEffect(string k) { return CsvHelper.GetCfg(k, CsvActorEffectDic); }

        Dictionary<string, CsvMeleeEffect> CsvMeleeEffectDic = new Dictionary<string, CsvMeleeEffect>();
        public Dictionary<string, CsvMeleeEffect> GetCsvMeleeEffectDics() { return CsvMeleeEffectDic; }
        public CsvMeleeEffect GetMeleeEffect(string k) { return CsvHelper.GetCfg(k, CsvMeleeEffectDic); }

        Dictionary<int, CsvExp> CsvLvExpDic = new Dictionary<int, CsvExp>();
        public Dictionary<int, CsvExp> GetCsvLvExps() { return CsvLvExpDic; }
        public CsvExp GetLvExp(int k) { return CsvHelper.GetCfg(k, CsvLvExpDic); }

        /// <summary>
        /// AutoGenCsv uses this table only as a presence check: an actor skill whose first-level id
        /// is a key here gets the extra entry and tag.
        /// </summary>
        Dictionary<int, CsvPlayerSkill> CsvPlayerSkillDic = new Dictionary<int, CsvPlayerSkill>();//玩家技能
        public Dictionary<int, CsvPlayerSkill> GetCsvPlayerSkills() { return CsvPlayerSkillDic; }
        public CsvPlayerSkill GetCsvPlayerSkill(int k) { return CsvHelper.GetCfg(k, CsvPlayerSkillDic); }

        Dictionary<int, CsvLootInfo> CsvLootInfoDic = new Dictionary<int, CsvLootInfo>();//战利品
        public Dictionary<int, CsvLootInfo> GetCsvLootInfos() { return CsvLootInfoDic; }
        public CsvLootInfo GetCsvLootInfo(int k) { return CsvHelper.GetCfg(k, CsvLootInfoDic); }

        Dictionary<int, CsvEntry> CsvEntryDic = new Dictionary<int, CsvEntry>();//词条
        public Dictionary<int, CsvEntry> GetCsvEntries() { return CsvEntryDic; }
        public CsvEntry GetCsvEntry(int k) { return CsvHelper.GetCfg(k, CsvEntryDic); }

        Dictionary<int, CsvTag> CsvTagDic = new Dictionary<int, CsvTag>();//标签
        public Dictionary<int, CsvTag> GetCsvTags() { return CsvTagDic; }
        public CsvTag GetCsvTag(int k) { return CsvHelper.GetCfg(k, CsvTagDic); }

        Dictionary<int, CsvPotion> CsvPotionDic = new Dictionary<int, CsvPotion>();//药水
        public Dictionary<int, CsvPotion> GetCsvPotions() { return CsvPotionDic; }
        public CsvPotion GetCsvPotion(int k) { return CsvHelper.GetCfg(k, CsvPotionDic); }

        Dictionary<int, CsvPotionModifier> CsvPotionModifierDic = new Dictionary<int, CsvPotionModifier>();//药水modifier
        public Dictionary<int, CsvPotionModifier> GetCsvPotionModifiers() { return CsvPotionModifierDic; }
        public CsvPotionModifier GetCsvPotionModifier(int k) { return CsvHelper.GetCfg(k, CsvPotionModifierDic); }

        Dictionary<int, CsvWeightGameType> CsvWeightGameTypeDic = new Dictionary<int, CsvWeightGameType>();//游戏类型权重
        public Dictionary<int, CsvWeightGameType> GetCsvWeightGameTypes() { return CsvWeightGameTypeDic; }
        public CsvWeightGameType GetCsvWeightGameType(int k) { return CsvHelper.GetCfg(k, CsvWeightGameTypeDic); }

        Dictionary<int, CsvWeightRyuu> CsvWeightRyuuDic = new Dictionary<int, CsvWeightRyuu>();//敌方类型权重
        public Dictionary<int, CsvWeightRyuu> GetCsvWeightRyuus() { return CsvWeightRyuuDic; }
        public CsvWeightRyuu GetCsvWeightRyuu(int k) { return CsvHelper.GetCfg(k, CsvWeightRyuuDic); }

        /// <summary>
        /// Each row's Weights yields (lv, plan, part, w) tuples; AutoGenCsv reads plan and part
        /// from them to build CsvRyuuContentDic.
        /// </summary>
        Dictionary<int, CsvWeightItem> CsvWeightSkillDic = new Dictionary<int, CsvWeightItem>();//技能权重
        public Dictionary<int, CsvWeightItem> GetCsvWeightSkills() { return CsvWeightSkillDic; }
        public CsvWeightItem GetCsvWeightSkill(int k) { return CsvHelper.GetCfg(k, CsvWeightSkillDic); }

        /// <summary>
        /// AutoGenCsv scales these rows in place by the WeightChest.csv multipliers. After Init,
        /// any potion that has a chest row no longer holds the weights from its file.
        /// </summary>
        Dictionary<int, CsvWeightItem> CsvWeightPotionDic = new Dictionary<int, CsvWeightItem>();//药水权重
        public Dictionary<int, CsvWeightItem> GetCsvWeightPotions() { return CsvWeightPotionDic; }
        public CsvWeightItem GetCsvWeightPotion(int k) { return CsvHelper.GetCfg(k, CsvWeightPotionDic); }

        /// <summary>
        /// Keyed by potion id. AutoGenCsv looks up each chest row's id in CsvWeightPotionDic and
        /// applies its bronze, silver and gold multipliers; a zero multiplier leaves that tier out
        /// entirely.
        /// </summary>
        Dictionary<int, CsvWeightChest> CsvWeightChestDic = new Dictionary<int, CsvWeightChest>(); //宝箱权重
        public Dictionary<int, CsvWeightChest> GetCsvWeightChests() { return CsvWeightChestDic; }
        public CsvWeightChest GetCsvWeightChest(int k) { return CsvHelper.GetCfg(k, CsvWeightChestDic); }

        /// <summary>
        /// Not read from a file. AutoGenCsv stores here the clone of a potion weight row, taken
        /// before the bronze multiplier is applied.
        /// </summary>
        Dictionary<int, CsvWeightItem> CsvWeightBronzePotionDic = new Dictionary<int, CsvWeightItem>();//铜药水权重
        public Dictionary<int, CsvWeightItem> GetCsvWeightBronzePotions() { return CsvWeightBronzePotionDic; }
        public CsvWeightItem GetCsvWeightBronzePotion(int k) { return CsvHelper.GetCfg(k, CsvWeightBronzePotionDic); }

        /// <summary>
        /// Filled by AutoGenCsv with a clone taken after the bronze multiplier, when nonzero, has
        /// already scaled the shared row.
        /// </summary>
        Dictionary<int, CsvWeightItem> CsvWeightSilverPotionDic = new Dictionary<int, CsvWeightItem>();//银药水权重
        public Dictionary<int, CsvWeightItem> GetCsvWeightSilverPotions() { return CsvWeightSilverPotionDic; }
        public CsvWeightItem GetCsvWeightSilverPotion(int k) { return CsvHelper.GetCfg(k, CsvWeightSilverPotionDic); }

        /// <summary>
        /// Filled last in the same chest pass, with a clone taken after any nonzero bronze and
        /// silver multipliers have scaled the shared row.
        /// </summary>
        Dictionary<int, CsvWeightItem> CsvWeightGoldPotionDic = new Dictionary<int, CsvWeightItem>();//金药水权重
        public Dictionary<int, CsvWeightItem> GetCsvWeightGoldPotions() { return CsvWeightGoldPotionDic; }
        public CsvWeightItem GetCsvWeightGoldPotion(int k) { return CsvHelper.GetCfg(k, CsvWeightGoldPotionDic); }

        /// <summary>
        /// Built entirely by AutoGenCsv. It holds one row per plan id found in the skill and potion
        /// weight tables, and each row lists the ids under that plan, split into core and general
        /// lists.
        /// </summary>
        Dictionary<int, CsvRyuuContent> CsvRyuuContentDic = new Dictionary<int, CsvRyuuContent>();
        public Dictionary<int, CsvRyuuContent> GetCsvRyuuContents() { return CsvRyuuContentDic; }
        public CsvRyuuContent GetCsvRyuuContent(int k) { return CsvHelper.GetCfg(k, CsvRyuuContentDic); }

        Dictionary<int, CsvTimeRelatedReward> CsvTimeRelatedRewardDic = new Dictionary<int, CsvTimeRelatedReward>();
        public Dictionary<int, CsvTimeRelatedReward> GetCsvTimeRelatedRewards() { return CsvTimeRelatedRewardDic; }
        public CsvTimeRelatedReward GetCsvTimeRelatedReward(int k) { return CsvHelper.GetCfg(k, CsvTimeRelatedRewardDic); }

        Dictionary<int, CsvTalent> CsvTalentDic = new Dictionary<int, CsvTalent>();
        public Dictionary<int, CsvTalent> GetCsvTalents() { return CsvTalentDic; }
        public CsvTalent GetCsvTalent(int k) { return CsvHelper.GetCfg(k, CsvTalentDic); }

        Dictionary<int, CsvExperiment> CsvExperimentDic = new Dictionary<int, CsvExperiment>();//实验室
        public Dictionary<int, CsvExperiment> GetCsvExperiments() { return CsvExperimentDic; }
        public CsvExperiment GetCsvExperiment(int k) { return CsvHelper.GetCfg(k, CsvExperimentDic); }

        /// <summary>
        /// Filled by AutoGenCsv rather than from a file. It is keyed by bigskillname and collects
        /// only actor skill rows whose level is at most 1.
        /// </summary>
        Dictionary<int, CsvSkillsEntry> CsvSkillEntrysDic = new Dictionary<int, CsvSkillsEntry>();//技能Entry
        public Dictionary<int, CsvSkillsEntry> GetCsvSkillEntrysDic() { return CsvSkillEntrysDic; }
        public CsvSkillsEntry GetSkillEntrys(int k) { return CsvHelper.GetCfg(k, CsvSkillEntrysDic); }

        Dictionary<int, CsvTerm> CsvTermDic = new Dictionary<int, CsvTerm>();//术语
        public Dictionary<int, CsvTerm> GetCsvTerms() { return CsvTermDic; }
        public CsvTerm GetCsvTerm(int k) { return CsvHelper.GetCfg(k, CsvTermDic); }

        Dictionary<int, CsvCharacter> CsvCharacterDic = new Dictionary<int, CsvCharacter>();//角色
        public Dictionary<int, CsvCharacter> GetCsvCharacters() { return CsvCharacterDic; }
        public CsvCharacter GetCsvCharacter(int k) { return CsvHelper.GetCfg(k, CsvCharacterDic); }


        /// <summary>
        /// AutoGenCsv scans this whole table once per skill-node weight row, matching each node's
        /// basic_id against the weight row's key.
        /// </summary>
        Dictionary<int, CsvSkillNode> CsvSkillNodesDic = new Dictionary<int, CsvSkillNode>();//技能节点
        public Dictionary<int, CsvSkillNode> GetCsvSkillnodes() { return CsvSkillNodesDic; }

        public CsvSkillNode GetCsvSkillNode(int id)
        {
            return CsvHelper.GetCfg(id, CsvSkillNodesDic);
        }
        
        Dictionary<int, CsvActorBuff> CsvActorBuffDic = new Dictionary<int, CsvActorBuff>();
        /// <summary>
        /// Exposed as a property rather than a method, unlike most table getters here, so callers
        /// read it without parentheses.
        /// </summary>
        public Dictionary<int, CsvActorBuff> GetCsvActorBuffs => CsvActorBuffDic;
        public CsvActorBuff GetCsvActorBuff(int id)
        {
            return CsvHelper.GetCfg(id, CsvActorBuffDic);
        }
        /// <summary>
        /// AutoGenCsv fills each row's QualityDic from CsvSkillNodesDic and expects it to end with
        /// exactly three qualities.
        /// </summary>
        Dictionary<int, CsvWeightSkillNode> CsvWeightSkillNodeDic = new Dictionary<int, CsvWeightSkillNode>();//技能节点权重
        public Dictionary<int, CsvWeightSkillNode> GetCsvWeightSkillNodes() { return CsvWeightSkillNodeDic; }
        public CsvWeightSkillNode GetCsvWeightSkillNode(int id)
        {
            return CsvHelper.GetCfg(id, CsvWeightSkillNodeDic);
        }

        Dictionary<int, CsvWeightSkillOrgan> CsvWeightSkillOrganDic = new Dictionary<int, CsvWeightSkillOrgan>();//技能器官和随机权重
        public Dictionary<int, CsvWeightSkillOrgan> GetCsvWeightSkillOrganDics() { return CsvWeightSkillOrganDic; }
        public CsvWeightSkillOrgan GetCsvWeightSkillOrgan(int id)
        {
            return CsvHelper.GetCfg(id, CsvWeightSkillOrganDic);
        }

        /// <summary>
        /// Read from SkillNodeProperty.csv; the same file also feeds
        /// CsvLocalizeSkillNodePropertyDic through the string-keyed localize reader.
        /// </summary>
        Dictionary<string, CsvSkillNodeProperty> CsvSkillNodePropertyDic = new Dictionary<string, CsvSkillNodeProperty>();//技能节点属性
        public Dictionary<string, CsvSkillNodeProperty> GetCsvSkillNodePropertyDics => CsvSkillNodePropertyDic;
        public CsvSkillNodeProperty GetCsvSkillNodeProperty(string id)
        {
            return CsvHelper.GetCfg(id, CsvSkillNodePropertyDic);
        }

        Dictionary<int, CsvBattlePurchase> CsvBattlePurchaseDic = new Dictionary<int, CsvBattlePurchase>();
        public Dictionary<int, CsvBattlePurchase> GetCsvBattlePurchases()
        {
            return CsvBattlePurchaseDic;
        }
        public CsvBattlePurchase GetCsvBattlePurchase(int k)
        {
            return CsvHelper.GetCfg(k, CsvBattlePurchaseDic);
        }

        Dictionary<int, CsvWeightLevelRelated> CsvWeightLevelRelatedDic = new Dictionary<int, CsvWeightLevelRelated>();
        public Dictionary<int, CsvWeightLevelRelated> GetCsvWeightLevelRelateds() { return CsvWeightLevelRelatedDic; }
        public CsvWeightLevelRelated GetCsvWeightLevelRelated(int k)
        {
            // Unlike every other lookup here, the key first goes through Swift.MU.SetMax with 16,
            // so the row searched for can differ from the k the caller passed.
            k = Swift.MU.SetMax(k, 16);
            return CsvHelper.GetCfg(k, CsvWeightLevelRelatedDic);
        }

        Dictionary<int, CsvInitSkillNodePlan> CsvInitSkillNodePlanDic = new Dictionary<int, CsvInitSkillNodePlan>();
        public Dictionary<int, CsvInitSkillNodePlan> GetInitSkillNodePlays => CsvInitSkillNodePlanDic;
        
        public CsvInitSkillNodePlan GetInitSkillNodePlan(int id)
        {
            return CsvHelper.GetCfg(id, CsvInitSkillNodePlanDic);
        }

        Dictionary<int, CsvSkillNodeEffect> CsvSkillNodeEffectDic = new();
        public Dictionary<int, CsvSkillNodeEffect> GetCsvSkillNodeEffectDic => CsvSkillNodeEffectDic;
        public CsvSkillNodeEffect GetCsvSkillNodeEffect(int id)
        {
            return CsvHelper.GetCfg(id, CsvSkillNodeEffectDic);
        }
        
        Dictionary<int, CsvSkillOrganInfo> CsvSkillOrganInfoDic = new();
        public Dictionary<int, CsvSkillOrganInfo> GetCsvSkillOrganInfoDic => CsvSkillOrganInfoDic;
        public CsvSkillOrganInfo GetCsvSkillOrganInfo(int id)
        {
            return CsvHelper.GetCfg(id, CsvSkillOrganInfoDic);
        }
        
        Dictionary<int, CsvBackInterface> CsvBackInterfaceDic = new();
        public Dictionary<int, CsvBackInterface> GetCsvBackInterfaces() => CsvBackInterfaceDic;
        public CsvBackInterface GetCsvBackInterface(int id)
        {
            return CsvHelper.GetCfg(id, CsvBackInterfaceDic);
        }
        
        Dictionary<int, CsvTutorial> CsvTutorialDic = new();
        public Dictionary<int, CsvTutorial> GetCsvTutorials() => CsvTutorialDic;
        public CsvTutorial GetCsvTutorial(int id)
        {
            return CsvHelper.GetCfg(id, CsvTutorialDic);
        }
        
        Dictionary<int, CsvTutorialContent> CsvTutorialContentDic = new();
        public Dictionary<int, CsvTutorialContent> GetCsvTutorialContents() => CsvTutorialContentDic;
        public CsvTutorialContent GetCsvTutorialContent(int id)
        {
            return CsvHelper.GetCfg(id, CsvTutorialContentDic);
        }
        
        Dictionary<int, CsvAchievement> CsvAchievementDic = new();
        public Dictionary<int, CsvAchievement> GetCsvAchievements() => CsvAchievementDic;
        public CsvAchievement GetCsvAchievement(int id)
        {
            return CsvHelper.GetCfg(id, CsvAchievementDic);
        }
        
        Dictionary<int, CsvAchievementReward> CsvAchievementRewardDic = new();
        public Dictionary<int, CsvAchievementReward> GetCsvAchievementRewards() => CsvAchievementRewardDic;
        public CsvAchievementReward GetCsvAchievementReward(int id)
        {
            return CsvHelper.GetCfg(id, CsvAchievementRewardDic);
        }

        Dictionary<int, CsvCharacterSkill> CsvCharacterSkillDic = new();
        public Dictionary<int, CsvCharacterSkill> GetCsvCharacterSkillDic => CsvCharacterSkillDic;

        public CsvCharacterSkill GetCsvCharacterSkill(int id)
        {
            return CsvHelper.GetCfg(id, CsvCharacterSkillDic);
        }
        
        Dictionary<int, CsvSkillNodeBasic> CsvSKillNodeBasicDic = new();
        public Dictionary<int, CsvSkillNodeBasic> GetSKillNodeBasics => CsvSKillNodeBasicDic;

        public CsvSkillNodeBasic GetSKillNodeBasic(int id)
        {
            return CsvHelper.GetCfg(id, CsvSKillNodeBasicDic);
        }
        
        Dictionary<int, CsvDifficulty> CsvDifficultyDic = new Dictionary<int, CsvDifficulty>();
        public Dictionary<int, CsvDifficulty> GetCsvDifficultys() { return CsvDifficultyDic; }
        public CsvDifficulty GetCsvDifficulty(int id)
        {
            return CsvHelper.GetCfg(id, CsvDifficultyDic);
        }
        
        /// <summary>
        /// String-keyed, loaded from SkillOrganEffectInventory.csv as the last table before
        /// GameConfig.
        /// </summary>
        Dictionary<string, CsvSkillOrganEffectInventory> CsvOrganEffectInventoryDic = new();
        public Dictionary<string, CsvSkillOrganEffectInventory> GetCsvOrganEffectInventoryDic() => CsvOrganEffectInventoryDic;
        public CsvSkillOrganEffectInventory GetCsvOrganEffectInventory(string id)
        {
            return CsvHelper.GetCfg(id, CsvOrganEffectInventoryDic);
        }
        
        Dictionary<int, CsvAudio> CsvAudioDic = new Dictionary<int, CsvAudio>();
        public Dictionary<int,CsvAudio> GetCsvAudios() => CsvAudioDic;
        public CsvAudio GetCsvAudio(int id)
        {
            return CsvHelper.GetCfg(id, CsvAudioDic);
        }
        
        Dictionary<string, CsvBulletEffect> CsvBulletEffectDic = new Dictionary<string, CsvBulletEffect>();
        public Dictionary<string, CsvBulletEffect> GetCsvBulletEffects() => CsvBulletEffectDic;
        public CsvBulletEffect GetCsvBulletEffect(string id)
        {
            return CsvHelper.GetCfg(id, CsvBulletEffectDic);
        }

        /// <summary>
        /// Localized text tables. Each reads a data file's name through
        /// CsvHelper.ReadCsvLocalizeContent and stores CsvLocalizeContent rows by int key, apart
        /// from the data table of the same name.
        /// </summary>
        Dictionary<int, CsvLocalizeContent> CsvLocalizeActorDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeActors => CsvLocalizeActorDic;
        public CsvLocalizeContent GetCsvLocalizeActor(int k) { return CsvHelper.GetCfg(k, CsvLocalizeActorDic); }

        Dictionary<int, CsvLocalizeContent> CsvLocalizeEntryDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeEntrys => CsvLocalizeEntryDic;
        public CsvLocalizeContent GetCsvLocalizeEntry(int k) { return CsvHelper.GetCfg(k, CsvLocalizeEntryDic); }

        Dictionary<int, CsvLocalizeContent> CsvLocalizeExperimentDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeExperiments => CsvLocalizeExperimentDic;
        public CsvLocalizeContent GetCsvLocalizeExperiment(int k) { return CsvHelper.GetCfg(k, CsvLocalizeExperimentDic); }

        Dictionary<int, CsvLocalizeContent> CsvLocalizeLootInfoDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeLootInfos => CsvLocalizeLootInfoDic;
        public CsvLocalizeContent GetCsvLocalizeLootInfo(int k) { return CsvHelper.GetCfg(k, CsvLocalizeLootInfoDic); }

        Dictionary<int, CsvLocalizeContent> CsvLocalizePotionDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizePotions => CsvLocalizePotionDic;
        public CsvLocalizeContent GetCsvLocalizePotion(int k) { return CsvHelper.GetCfg(k, CsvLocalizePotionDic); }

        Dictionary<int, CsvLocalizeContent> CsvLocalizeTagDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeTags => CsvLocalizeTagDic;
        public CsvLocalizeContent GetCsvLocalizeTag(int k) { return CsvHelper.GetCfg(k, CsvLocalizeTagDic); }

        Dictionary<int, CsvLocalizeContent> CsvLocalizeTalentDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeTalents => CsvLocalizeTalentDic;
        public CsvLocalizeContent GetCsvLocalizeTalent(int k) { return CsvHelper.GetCfg(k, CsvLocalizeTalentDic); }

        Dictionary<int, CsvLocalizeContent> CsvLocalizeTermDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeTerms => CsvLocalizeTermDic;
        public CsvLocalizeContent GetCsvLocalizeTerm(int k) { return CsvHelper.GetCfg(k, CsvLocalizeTermDic); }

        Dictionary<int, CsvLocalizeContent> CsvLocalizeCharacterDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeCharacters => CsvLocalizeCharacterDic;
        public CsvLocalizeContent GetCsvLocalizeCharacter(int k) { return CsvHelper.GetCfg(k, CsvLocalizeCharacterDic); }

        Dictionary<int, CsvLocalizeContent> CsvLocalizeDifficultyDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeDifficultys => CsvLocalizeDifficultyDic;
        public CsvLocalizeContent GetCsvLocalizeDifficulty(int k) { return CsvHelper.GetCfg(k, CsvLocalizeDifficultyDic); }

        Dictionary<int, CsvLocalizeContent> CsvLocalizeBattlePurchaseDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeBattlePurchases => CsvLocalizeBattlePurchaseDic;
        public CsvLocalizeContent GetCsvLocalizeBattlePurchase(int k) { return CsvHelper.GetCfg(k, CsvLocalizeBattlePurchaseDic); }

        /// <summary>
        /// Misc text is keyed by string and read with the generic string reader from an explicit
        /// Localize/ path, unlike the neighbouring text tables.
        /// </summary>
        Dictionary<string, CsvLocalizeMisc> CsvLocalizeMiscDic = new Dictionary<string, CsvLocalizeMisc>();
        public Dictionary<string, CsvLocalizeMisc> GetCsvLocalizeMiscs => CsvLocalizeMiscDic;
        public CsvLocalizeMisc GetLocalizeMisc(string k) { return CsvHelper.GetCfg(k, CsvLocalizeMiscDic); }

        Dictionary<int, CsvLocalizeContent> CsvLocalizeSkillNodeTypeDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetLocalizeCsvSkillNodeTypeDics => CsvLocalizeSkillNodeTypeDic;
        public CsvLocalizeContent GetLocalizeCsvSkillNodeType(int k) { return CsvHelper.GetCfg(k, CsvLocalizeSkillNodeTypeDic); }

        Dictionary<int, CsvLocalizeContent> CsvLocalizeSkillNodeInfoDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvSkillNodeInfoDics => CsvLocalizeSkillNodeInfoDic;
        public CsvLocalizeContent GetCsvSkillNodeInfo(int k) { return CsvHelper.GetCfg(k, CsvLocalizeSkillNodeInfoDic); }

        /// <summary>
        /// String-keyed text for skill-node properties, matching the string keys of
        /// CsvSkillNodePropertyDic.
        /// </summary>
        Dictionary<string, CsvLocalizeContentStringKey> CsvLocalizeSkillNodePropertyDic = new Dictionary<string, CsvLocalizeContentStringKey>();
        public Dictionary<string, CsvLocalizeContentStringKey> GetCsvLocallizeSkillNodePropertyDic => CsvLocalizeSkillNodePropertyDic;
        public CsvLocalizeContentStringKey GetCsvLocallizeSkillNodeProperty(string k) { return CsvHelper.GetCfg(k, CsvLocalizeSkillNodePropertyDic); }
        
        Dictionary<int, CsvLocalizeContent> CsvLocalizeTutorialDic = new();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeTutorials => CsvLocalizeTutorialDic;

        public CsvLocalizeContent GetCsvLocalizeTutorial(int k)
        {
            return CsvHelper.GetCfg(k, CsvLocalizeTutorialDic);
        }
        
        Dictionary<int, CsvLocalizeContent> CsvLocalizeTutorialContentDic = new();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeTutorialContents => CsvLocalizeTutorialContentDic;

        public CsvLocalizeContent GetCsvLocalizeTutorialContent(int k)
        {
            return CsvHelper.GetCfg(k, CsvLocalizeTutorialContentDic);
        }
        
        Dictionary<int, CsvLocalizeContent> CsvLocalizeAchievementDic = new();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeAchievements => CsvLocalizeAchievementDic;

        public CsvLocalizeContent GetCsvLocalizeAchievement(int k)
        {
            return CsvHelper.GetCfg(k, CsvLocalizeAchievementDic);
        }
        
        Dictionary<int, CsvLocalizeContent> CsvLocalizeAchievementRewardDic = new();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeAchievementRewards => CsvLocalizeAchievementRewardDic;

        public CsvLocalizeContent GetCsvLocalizeAchievementReward(int k)
        {
            return CsvHelper.GetCfg(k, CsvLocalizeAchievementRewardDic);
        }
        
        /// <summary>
        /// Named for character talents, but Init loads it from CharacterSkill.csv, the same file
        /// that fills CsvCharacterSkillDic.
        /// </summary>
        Dictionary<int, CsvLocalizeContent> CsvLocalizeCharacterTalentDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeCharacterTalents => CsvLocalizeCharacterTalentDic;
        public CsvLocalizeContent GetCsvLocalizeCharacterTalent(int k)
        {
            return CsvHelper.GetCfg(k, CsvLocalizeCharacterTalentDic);
        }

        Dictionary<int, CsvLocalizeContent> CsvLocalizeBattleDebuffDic = new Dictionary<int, CsvLocalizeContent>();
        public Dictionary<int, CsvLocalizeContent> GetCsvLocalizeBattleDebuffDic => CsvLocalizeBattleDebuffDic;
        public CsvLocalizeContent GetCsvLocalizeBattleDebuff(int k) { return CsvHelper.GetCfg(k, CsvLocalizeBattleDebuffDic); }
        /// <summary>
        /// Calls base.Init, fills every file-backed table, replaces GameConfig.Instance and then
        /// runs AutoGenCsv. AutoGenCsv must stay last, because each of its passes reads tables
        /// loaded above. Each Load call receives the target dictionary and the rows returned by a
        /// reader.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Integer-keyed tables go through ReadIntCsv<T> with the file name and ',' as the
            // separator.
            CsvManagerExt.Load(CsvActorDic, CsvHelper.ReadIntCsv<CsvActor>("Actor.csv", ','));
            CsvManagerExt.Load(CsvLevelDic, CsvHelper.ReadIntCsv<CsvLevel>("Level.csv", ','));
            CsvManagerExt.Load(CsvEndlessLevelDic, CsvHelper.ReadIntCsv<CsvEndlessLevel>("EndlessLevel.csv", ','));
            CsvManagerExt.Load(CsvActorSkillDic, CsvHelper.ReadIntCsv<CsvSkill>("ActorSkill.csv", ','));
            CsvManagerExt.Load(CsvProjectileDic, CsvHelper.ReadIntCsv<CsvProjectile>("Projectile.csv", ','));
            CsvManagerExt.Load(CsvBeamDic, CsvHelper.ReadIntCsv<CsvBeam>("Beam.csv", ','));
            CsvManagerExt.Load(CsvEmitterDic, CsvHelper.ReadIntCsv<CsvEmitter>("Emitter.csv", ','));
            CsvManagerExt.Load(CsvAreaEffectDic, CsvHelper.ReadIntCsv<CsvAreaEffect>("AreaEffect.csv", ','));
            // String-keyed tables go through ReadStringCsv<T>, which takes an extra argument,
            // passed as null here, before the separator.
            CsvManagerExt.Load(CsvActorAnimationStateDic, CsvHelper.ReadStringCsv<CsvActorAnimationState>("AnimationState.csv", null, ','));
            CsvManagerExt.Load(CsvMapRoomConfigDataDic, CsvHelper.ReadIntCsv<CsvMapRoomConfigData>("MapRoom.csv", ','));
            CsvManagerExt.Load(CsvActorEffectDic, CsvHelper.ReadStringCsv<CsvActorEffect>("ActorEffect.csv", null, ','));
            CsvManagerExt.Load(CsvMeleeEffectDic, CsvHelper.ReadStringCsv<CsvMeleeEffect>("MeleeEffect.csv", null, ','));
            CsvManagerExt.Load(CsvLvExpDic, CsvHelper.ReadIntCsv<CsvExp>("PlayerExp.csv", ','));
            CsvManagerExt.Load(CsvPlayerSkillDic, CsvHelper.ReadIntCsv<CsvPlayerSkill>("PlayerSkill.csv", ','));
            CsvManagerExt.Load(CsvLootInfoDic, CsvHelper.ReadIntCsv<CsvLootInfo>("LootInfo.csv", ','));
            CsvManagerExt.Load(CsvEntryDic, CsvHelper.ReadIntCsv<CsvEntry>("Entry.csv", ','));
            CsvManagerExt.Load(CsvTagDic, CsvHelper.ReadIntCsv<CsvTag>("Tag.csv", ','));
            CsvManagerExt.Load(CsvPotionDic, CsvHelper.ReadIntCsv<CsvPotion>("Potion.csv", ','));
            CsvManagerExt.Load(CsvPotionModifierDic, CsvHelper.ReadIntCsv<CsvPotionModifier>("PotionModifier.csv", ','));
            CsvManagerExt.Load(CsvWeightGameTypeDic, CsvHelper.ReadIntCsv<CsvWeightGameType>("WeightGameType.csv", ','));
            CsvManagerExt.Load(CsvWeightRyuuDic, CsvHelper.ReadIntCsv<CsvWeightRyuu>("WeightRyuu.csv", ','));
            // WeightSkill.csv and WeightPotion.csv both load into CsvWeightItem rows. AutoGenCsv
            // later walks them to build the plan contents, and for potions the three tiers.
            CsvManagerExt.Load(CsvWeightSkillDic, CsvHelper.ReadIntCsv<CsvWeightItem>("WeightSkill.csv", ','));
            CsvManagerExt.Load(CsvWeightPotionDic, CsvHelper.ReadIntCsv<CsvWeightItem>("WeightPotion.csv", ','));
            // Chest multipliers are only stored here; they are applied to the potion weights
            // later, in AutoGenCsv.
            CsvManagerExt.Load(CsvWeightChestDic, CsvHelper.ReadIntCsv<CsvWeightChest>("WeightChest.csv", ','));
            CsvManagerExt.Load(CsvTimeRelatedRewardDic, CsvHelper.ReadIntCsv<CsvTimeRelatedReward>("TimeRelatedReward.csv", ','));
            CsvManagerExt.Load(CsvTalentDic, CsvHelper.ReadIntCsv<CsvTalent>("Talent.csv", ','));
            CsvManagerExt.Load(CsvExperimentDic, CsvHelper.ReadIntCsv<CsvExperiment>("Experiment.csv", ','));
            CsvManagerExt.Load(CsvTermDic, CsvHelper.ReadIntCsv<CsvTerm>("Term.csv", ','));
            CsvManagerExt.Load(CsvCharacterDic, CsvHelper.ReadIntCsv<CsvCharacter>("Character.csv", ','));
            CsvManagerExt.Load(CsvBattlePurchaseDic, CsvHelper.ReadIntCsv<CsvBattlePurchase>("BattlePurchase.csv", ','));
            CsvManagerExt.Load(CsvWeightLevelRelatedDic, CsvHelper.ReadIntCsv<CsvWeightLevelRelated>("WeightLevelRelated.csv", ','));
            CsvManagerExt.Load(CsvBackInterfaceDic, CsvHelper.ReadIntCsv<CsvBackInterface>("BackInterface.csv", ','));
            CsvManagerExt.Load(CsvTutorialDic, CsvHelper.ReadIntCsv<CsvTutorial>("Tutorial.csv", ','));
            CsvManagerExt.Load(CsvTutorialContentDic, CsvHelper.ReadIntCsv<CsvTutorialContent>("TutorialContent.csv", ','));
            CsvManagerExt.Load(CsvAchievementDic, CsvHelper.ReadIntCsv<CsvAchievement>("Achievement.csv", ','));
            CsvManagerExt.Load(CsvAchievementRewardDic, CsvHelper.ReadIntCsv<CsvAchievementReward>("AchievementReward.csv", ','));
            CsvManagerExt.Load(CsvDifficultyDic, CsvHelper.ReadIntCsv<CsvDifficulty>("Difficulty.csv", ','));
            CsvManagerExt.Load(CsvAudioDic, CsvHelper.ReadIntCsv<CsvAudio>("Audio.csv", ','));
            CsvManagerExt.Load(CsvBulletEffectDic, CsvHelper.ReadStringCsv<CsvBulletEffect>("BulletEffect.csv", null, ','));
            
            // Localized text reuses the data files' names and is read through
            // ReadCsvLocalizeContent, which takes only the name. The data loads above do not read
            // these tables.
            CsvManagerExt.Load(CsvLocalizeActorDic, CsvHelper.ReadCsvLocalizeContent("Actor.csv"));
            CsvManagerExt.Load(CsvLocalizeEntryDic, CsvHelper.ReadCsvLocalizeContent("Entry.csv"));
            CsvManagerExt.Load(CsvLocalizeExperimentDic, CsvHelper.ReadCsvLocalizeContent("Experiment.csv"));
            CsvManagerExt.Load(CsvLocalizeLootInfoDic, CsvHelper.ReadCsvLocalizeContent("LootInfo.csv"));
            CsvManagerExt.Load(CsvLocalizePotionDic, CsvHelper.ReadCsvLocalizeContent("Potion.csv"));
            CsvManagerExt.Load(CsvLocalizeTagDic, CsvHelper.ReadCsvLocalizeContent("Tag.csv"));
            CsvManagerExt.Load(CsvLocalizeTalentDic, CsvHelper.ReadCsvLocalizeContent("Talent.csv"));
            CsvManagerExt.Load(CsvLocalizeTermDic, CsvHelper.ReadCsvLocalizeContent("Term.csv"));
            CsvManagerExt.Load(CsvLocalizeCharacterDic, CsvHelper.ReadCsvLocalizeContent("Character.csv"));
            CsvManagerExt.Load(CsvLocalizeDifficultyDic, CsvHelper.ReadCsvLocalizeContent("Difficulty.csv"));
            CsvManagerExt.Load(CsvLocalizeBattlePurchaseDic, CsvHelper.ReadCsvLocalizeContent("BattlePurchase.csv"));
            CsvManagerExt.Load(CsvLocalizeSkillNodeTypeDic, CsvHelper.ReadCsvLocalizeContent("SKillNodeTypeInfo.csv"));
            CsvManagerExt.Load(CsvLocalizeSkillNodeInfoDic, CsvHelper.ReadCsvLocalizeContent("SkillNodeInfo.csv"));
            CsvManagerExt.Load(CsvLocalizeTutorialDic, CsvHelper.ReadCsvLocalizeContent("Tutorial.csv"));
            CsvManagerExt.Load(CsvLocalizeTutorialContentDic, CsvHelper.ReadCsvLocalizeContent("TutorialContent.csv"));
            CsvManagerExt.Load(CsvLocalizeAchievementDic, CsvHelper.ReadCsvLocalizeContent("Achievement.csv"));
            CsvManagerExt.Load(CsvLocalizeAchievementRewardDic, CsvHelper.ReadCsvLocalizeContent("AchievementReward.csv"));
            // The only text table read with ReadStringCsv<T> and a path that names the Localize
            // folder itself.
            CsvManagerExt.Load(CsvLocalizeMiscDic, CsvHelper.ReadStringCsv<CsvLocalizeMisc>("Localize/Misc.csv", null, ','));
            // Reads the same SkillNodeProperty.csv that the data table loads a few lines below,
            // through a separate string-keyed localize reader.
            CsvManagerExt.Load(CsvLocalizeSkillNodePropertyDic, CsvHelper.ReadStringCsvLocalizeContent("SkillNodeProperty.csv"));
            CsvManagerExt.Load(CsvLocalizeCharacterTalentDic, CsvHelper.ReadCsvLocalizeContent("CharacterSkill.csv"));

            // Skill-node tables load after the text block. They must be in place before
            // AutoGenCsv, whose last pass matches skill nodes to their weight rows.
            CsvManagerExt.Load(CsvInitSkillNodePlanDic, CsvHelper.ReadIntCsv<CsvInitSkillNodePlan>("InitSkillNodePlan.csv", ','));
            CsvManagerExt.Load(CsvSkillOrganInfoDic, CsvHelper.ReadIntCsv<CsvSkillOrganInfo>("SkillOrganInfo.csv", ','));
            CsvManagerExt.Load(CsvSkillNodesDic, CsvHelper.ReadIntCsv<CsvSkillNode>("SkillNode.csv", ','));
            CsvManagerExt.Load(CsvActorBuffDic, CsvHelper.ReadIntCsv<CsvActorBuff>("ActorBuff.csv", ','));
            CsvManagerExt.Load(CsvWeightSkillNodeDic, CsvHelper.ReadIntCsv<CsvWeightSkillNode>("WeightSkillNode.csv", ','));
            CsvManagerExt.Load(CsvWeightSkillOrganDic, CsvHelper.ReadIntCsv<CsvWeightSkillOrgan>("WeightOrgan.csv", ','));
            CsvManagerExt.Load(CsvSkillNodePropertyDic, CsvHelper.ReadStringCsv<CsvSkillNodeProperty>("SkillNodeProperty.csv", null, ','));
            CsvManagerExt.Load(CsvSkillNodeEffectDic, CsvHelper.ReadIntCsv<CsvSkillNodeEffect>("SkillNodeEffect.csv", ','));
            CsvManagerExt.Load(CsvCharacterSkillDic, CsvHelper.ReadIntCsv<CsvCharacterSkill>("CharacterSkill.csv", ','));
            CsvManagerExt.Load(CsvSKillNodeBasicDic, CsvHelper.ReadIntCsv<CsvSkillNodeBasic>("SkillNodeBasic.csv", ','));
            
            CsvManagerExt.Load(CsvOrganEffectInventoryDic, CsvHelper.ReadStringCsv<CsvSkillOrganEffectInventory>("SkillOrganEffectInventory.csv", null, ','));

            // Assigned again on every Init, after all tables are loaded and before AutoGenCsv
            // runs.
            GameConfig.Instance = AssetManager.LoadGameConfig();

            AutoGenCsv();
        }

        /// <summary>
        /// Derives the generated tables and computed fields in a fixed order of passes. Each pass
        /// changes loaded rows or generated tables in place, so it relies on running once after
        /// Init has filled the tables. A second run would append the same ids to the plan lists
        /// again and multiply the potion weights again.
        /// </summary>
        void AutoGenCsv()
        {
            // Groups skills by plan. For example, if skill 101 has tuples (plan 3, Core) and (plan
            // 5, another part), then 101 is added to core_skills of plan 3's row and to
            // general_skills of plan 5's row. Any part other than Core counts as general.
            foreach (var it in CsvWeightSkillDic.Values)
            {
                foreach ((var lv, var plan, var part, var w) in it.Weights)
                {
                    // A plan seen for the first time gets a new content row with only its id set;
                    // later tuples for the same plan reuse that row.
                    if (!CsvRyuuContentDic.TryGetValue(plan, out var cfg))
                    {
                        cfg = new() { id = plan };
                        CsvRyuuContentDic[plan] = cfg;
                    }
                    ((part == RyuuPart.Core) ? cfg.core_skills : cfg.general_skills).Add(it.id);
                }
            }
            // The same grouping for potions, into the potion lists of the same per-plan rows, so
            // one plan row can hold both skills and potions.
            foreach (var it in CsvWeightPotionDic.Values)
            {
                foreach ((var lv, var plan, var part, var w) in it.Weights)
                {
                    if (!CsvRyuuContentDic.TryGetValue(plan, out var cfg))
                    {
                        cfg = new() { id = plan };
                        CsvRyuuContentDic[plan] = cfg;
                    }
                    ((part == RyuuPart.Core) ? cfg.core_potions : cfg.general_potions).Add(it.id);
                }
            }
            // Each chest row scales the potion weight with the same id through up to three tiers
            // in a fixed order. Take weight0 = 10 with bronze 2, silver 3 and gold 5: Clone is
            // called for bronze while weight0 is 10, and weight0 then becomes 20. Silver's clone
            // is taken at 20, and weight0 becomes 60. Gold's clone is taken at 60, and the row in
            // CsvWeightPotionDic ends at 300.
            foreach ((var i, var it) in CsvWeightChestDic)
            {
                // A chest row with no matching potion weight logs an error and is skipped, so no
                // tier table gets that id.
                if (!CsvWeightPotionDic.TryGetValue(it.id, out var weight))
                {
                    Debug.LogError($"can not find potion weight : {it.id}");
                    continue;
                }
                // Zero means no bronze tier. The clone is stored first, and only then are all four
                // weights multiplied on the row shared with CsvWeightPotionDic.
                if (it.bronze != 0)
                {
                    CsvWeightBronzePotionDic[weight.id] = weight.Clone();
                    weight.weight0 *= it.bronze;
                    weight.weight1 *= it.bronze;
                    weight.weight2 *= it.bronze;
                    weight.weight3 *= it.bronze;
                }
                // Runs on the row already scaled by bronze when bronze was nonzero, so the silver
                // clone carries that scaling.
                if (it.silver != 0)
                {
                    CsvWeightSilverPotionDic[weight.id] = weight.Clone();
                    weight.weight0 *= it.silver;
                    weight.weight1 *= it.silver;
                    weight.weight2 *= it.silver;
                    weight.weight3 *= it.silver;
                }
                // Last tier: its clone carries every multiplier applied before it, and the
                // multiplication that follows changes only the row left in CsvWeightPotionDic.
                if (it.gold != 0)
                {
                    CsvWeightGoldPotionDic[weight.id] = weight.Clone();
                    weight.weight0 *= it.gold;
                    weight.weight1 *= it.gold;
                    weight.weight2 *= it.gold;
                    weight.weight3 *= it.gold;
                }
            }
            // Computes Tags for every row before the next pass, because that pass reads cfg.Tags
            // to decide whether to add the extra entry.
            foreach (var it in CsvActorSkillDic)
            {
                var cfg = it.Value;
                cfg.Tags = CsvExtension.Tags(cfg, false);
            }
            // For each actor skill, may add the extra entry and tag, then registers first-level
            // rows into CsvSkillEntrysDic.
            foreach (var it in CsvActorSkillDic)
            {
                var cfg = it.Value;
                // Derives the id of the level-1 row from this row's id and level. For example, id
                // 10023 at level 3 gives 10021, and a level-1 row gives its own id.
                var pid = cfg.id - cfg.level + 1;
                var exeTagId = 12;
                // Tag 12 is both the test and the tag that gets added, so a row whose Tags already
                // contain it is left unchanged and never receives entry 900000 twice.
                if (CsvPlayerSkillDic.ContainsKey(pid) && !cfg.Tags.Contains(exeTagId))
                {
                    cfg.AddEntry(900000);
                    cfg.Tags.Add(exeTagId);
                }
                
                // Only rows with level at most 1 are grouped; a bigskillname seen for the first
                // time gets a new CsvSkillsEntry with Tid set to that key.
                if (cfg.level <= 1)
                {
                    if (CsvSkillEntrysDic.TryGetValue(cfg.bigskillname, out var entry))
                    {
                        entry.AddSkill(cfg);
                    }
                    else
                    {
                        entry = new CsvSkillsEntry();
                        entry.Tid = cfg.bigskillname;
                        entry.AddSkill(cfg);
                        CsvSkillEntrysDic.Add(cfg.bigskillname, entry);
                    }
                }

            }

            // Kept as a separate pass after the entry pass, so every row has already received any
            // added entry and tag when CsvExtension.Tags(cfg, true) is called.
            foreach (var it in CsvActorSkillDic)
            {
                var cfg = it.Value;
                cfg.BigSkillTags = CsvExtension.Tags(cfg, true);
            }

            // Reads clip lengths for each actor effect from its animation asset. A row that is
            // skipped keeps whatever length values it already had.
            foreach (var it in CsvActorEffectDic)
            {
                if (it.Value.name == "execute")//斩杀特殊
                    continue;
                // The clip asset is loaded synchronously for each row, so Init's duration grows
                // with the number of effects. A null result skips the row.
                var ani = AssetManager.LoadActorEffectAniClipSync(it.Key);
                if (ani == null)
                    continue;
                // born and death need an exact name match, while idle takes the first clip whose
                // name contains it. A missing clip sets its length to 0.
                var born = ani.animationClips.FirstOrDefault((ct) => ct.name == "born");
                it.Value.bornLenth = born == null ? 0 : born.length;
                var idle = ani.animationClips.FirstOrDefault((ct) => ct.name.Contains("idle"));
                it.Value.idleLenth = idle == null ? 0 : idle.length;
                var death = ani.animationClips.FirstOrDefault((ct) => ct.name == "death");
                it.Value.deathLenth = death == null ? 0 : death.length;
            }


            // For each weight row, finds the non-initial skill nodes whose basic_id equals the
            // weight key and maps each node's quality to that node's id. For example, nodes 501,
            // 502 and 503 with qualities 1, 2 and 3 and basic_id 50 give weight row 50 three
            // entries.
            foreach (var it in CsvWeightSkillNodeDic)
            {
                foreach (var iter in CsvSkillNodesDic)
                {
                    // Init nodes are left out. If two nodes share a quality, the one met later in
                    // dictionary order overwrites the earlier one, and the quality count drops.
                    if (iter.Value.basic_id == it.Key && !iter.Value.init_node)
                    {
                        it.Value.QualityDic[iter.Value.quality] = iter.Key;
                    }
                }

                // Any count other than three is only logged, and loading carries on with the
                // incomplete QualityDic.
                if (it.Value.QualityDic.Count != 3)
                {
                    // Builds the log text from each quality and node id pair, so the message shows
                    // which pairs were found for this weight key.
                    var set_name = it.Value.QualityDic.Select(kv => kv.Key + kv.Value);
                    string has = "";
                    foreach (var s in set_name)
                    {
                        has += s.ToString();
                    }
                    Debug.LogError(
                        $"{it.Key} rarity node error, " +
                        $"{it.Value.QualityDic.Count}, " +
                        has);
                }
            }
        }
    }
}
