using UnityEngine;
using UnityEngine.InputSystem.Layouts;
using Swift;
namespace Dradavio
{
    public class GameCore : Core
    {
        public static GameCore I;

        public void Init()
        {
            Add("ObjPoolManager", new ObjPoolManager());
            Add("PlayerManager", new PlayerManager());
            Add("CsvManager", new CsvManager());
            Add("LevelManager", new LevelManager());
            Add("BattleManager", new BattleManager());
            Add("PotionManager", new PotionManager());
            Add("RandomManager", new RandomManager());
            Add("GameDataManager", new GameDataManager());
            Add("AchievementManager", new Achievement.AchievementManager());
            Add("GameSaveManager", new GameSaveManager());
            Add("DailyChallengeManager", new DailyChallengeManager());
            // The state machine manager is both registered and handed to AI.AIExt.SMMgr, so AI
            // extension code uses this same instance.
            var aiSMgr = new AIStateMachineManager();
            Add("StateMachineMgr", aiSMgr);
            AI.AIExt.SMMgr = aiSMgr;
            Add("SkillNodesTimeManager", new SkillNodesTimeManager());
            Add("GameObjLifeWithPos",new GameObjLifeWithPos());
            // Initialize runs after every Add, so it sees the full set of managers.
            Initialize();
        }

        /// <summary>
        /// te is in whole milliseconds, as computed in GameDriver.LateUpdate.
        /// </summary>
        public void OnTimeElapsed(int te)
        {
            RunOneFrame(te);
        }
    }
}
