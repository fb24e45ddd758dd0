/*
 * Gathers the string keys for UI content in one static class, grouped into in-game screens, lobby
 * screens and node property items. Each member is a const string, so it is inlined wherever it is
 * used and may appear in switch labels and attribute arguments. Strings are compared by value, so
 * the text, not the member name, is what counts; most values repeat their member name.
 */
namespace Dradavio
{
    //所有显示在UI的内容的定义
    public static class UIContentDefine
    {
        #region GAME
        /// <summary>
        /// Every value in this region equals its member's name.
        /// </summary>
        public const string UICombatStage = "UICombatStage";
        public const string PlayerHPUnit = "PlayerHPUnit";
        public const string UIReplaceSkill = "UIReplaceSkill";
        public const string UISetting = "UISetting";
        public const string UISelectReward = "UISelectReward";
        public const string BuffIcon = "BuffIcon";
        public const string UIPause = "UIPause";
        public const string UIGeneralConfirmWindow = "UIGeneralConfirmWindow";
        public const string UIInventory = "UIInventory";
        public const string PotionModifierUnit = "PotionModifierUnit";
        public const string InventoryPotionIcon = "InventoryPotionIcon";
        public const string UISummary = "UISummary";
        public const string SkillSummaryDataUnit = "SkillSummaryDataUnit";
        public const string UIStartGame = "UIStartGame";
        public const string UIGameResult = "UIGameResult";
        #endregion

        #region LOBBY
        /// <summary>
        /// Values here also match their member names, except UITrainSetting.
        /// </summary>
        public const string UICultivation = "UICultivation";
        public const string CultivationUnit = "CultivationUnit";
        public const string UIGeneralTip = "UIGeneralTip";
        public const string UITerms = "UITerms";
        public const string TermUnit = "TermUnit";
        public const string UILab = "UILab";
        public const string UIExperiment = "UIExperiment";
        public const string ExperimentUnit = "ExperimentUnit";
        public const string UIGallery = "UIGallery";
        public const string InventorySkillIcon = "InventorySkillIcon";
        public const string SelCharacterUnit = "SelCharacterUnit";
        public const string CharacterHpShell = "CharacterHpShell";
        public const string SelDifficultyUnit = "SelDifficultyUnit";
        public const string UISkillWorkshop = "UISkillWorkshop";
        /// <summary>
        /// These three share names with types; inside this class the simple names bind to the
        /// constants, so those types need qualifying here.
        /// </summary>
        public const string SkillNodeSlotUnit = "SkillNodeSlotUnit";
        public const string SkillNodeLineUnit = "SkillNodeLineUnit";
        public const string NodeComponentUnit = "NodeComponentUnit";
        public const string SkillNodeIcon = "SkillNodeIcon";
        public const string PortPointUnit = "PortPointUnit";
        public const string UIShop = "UIShop";
        public const string PurchaseContentUnit = "PurchaseContentUnit";
        public const string UILevelReward = "UILevelReward";
        public const string OrganIcon = "OrganIcon";
        public const string UIAllNodeInventory = "UIAllNodeInventory";
        public const string UILobby = "UILobby";
        public const string UISelectSkillNodeReward = "UISelectSkillNodeReward";
        public const string UINodeComponentDetail = "UINodeComponentDetail";
        public const string BackOrganMarkSet = "BackOrganMarkSet";
        public const string UITutorial = "UITutorial";
        public const string TutorialOptionUnit = "TutorialOptionUnit";
        public const string UIMyOrgan = "UIMyOrgan";
        public const string AchievementIcon = "AchievementIcon";
        public const string UISelectCharacter = "UISelectCharacter";
        public const string UISelectDifficulty = "UISelectDifficulty";
        public const string UIStartAni = "UIStartAni";
        public const string UIAchievementReward = "UIAchievementReward";
        public const string NodeWarningUnit = "NodeWarningUnit";
        public const string CharacterFeatureUnit = "CharacterFeatureUnit";
        public const string UIContactUs = "UIContactUs";
        /// <summary>
        /// The value is UITrainingSetting, not the member name, so searching for the member name's
        /// text misses it.
        /// </summary>
        public const string UITrainSetting = "UITrainingSetting";
        public const string UIReserveOrgan = "UIReserveOrgan";
        public const string UISkillViewOnly = "UISkillViewOnly";
        public const string UIFunMode = "UIFunMode";
        public const string FunModeOrganMark = "FunModeOrganMark";
        public const string UIDailyChallenge = "UIDailyChallenge";
        public const string UIDailyChallengeDetail = "UIDailyChallengeDetail";
        #endregion

        #region NODEPROPERTY
        //技能简介中的 白色条
        public const string SkillLineDemo = "SkillLineDemo";
        /// <summary>
        /// Member SkillNodeProPerty carries the value StateUnit.
        /// </summary>
        public const string SkillNodeProPerty = "StateUnit";
        /// <summary>
        /// The value adds Particle to the member name: LevelTransParticleAni.
        /// </summary>
        public const string LevelTransAni = "LevelTransParticleAni";
        #endregion
    }
}
