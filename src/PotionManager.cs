/*
 * Component that adds potions to the player and forwards per-frame updates to them. AddPotion
 * either stacks an existing potion with the same table id, when the row is stackable and CanAdd
 * allows, or creates one through PotionFactory, hands it to PlayerManager, applies its effect and
 * attaches it. Every add attempt and every battle end clears the player's skill potion cache so
 * skill values are recomputed.
 */
using Swift;

namespace Dradavio
{
    public class PotionManager : Component,IUpdate
    {
        Player Player 
        {
            get
            {
                return Player.GetPlayer();
            }
        }
        PlayerManager PM;
        BattleManager BM;

        /// <summary>
        /// Assigned in Init; null until Init has run.
        /// </summary>
        public static PotionManager Instance;
        public override void Init()
        {
            base.Init();
            PM = GetCom<PlayerManager>();
            BM = GetCom<BattleManager>();
            Instance = this;
            SingletonObj<EventHub>.I.OnBattleEndWithLevel += OnBattleEndWithLevel;
        }

        private void OnBattleEndWithLevel(bool obj)
        {
            Player.SkillPotionCacheDic.Clear();
        }

        /// <summary>
        /// Returns false and leaves PotionCount unchanged when the potion refuses to be added or
        /// cannot stack; returns true otherwise.
        /// </summary>
        public bool AddPotion(int id)
        {
            var potion = Player.Potions.Find((p) => p.Csv.tid == id);
            // Cleared before the checks, so even a rejected add drops cached skill values.
            Player.SkillPotionCacheDic.Clear();
            if (potion != null)
            {//已经有药剂
                if (!potion.CanAdd || !potion.Csv.stackable)
                {
                    return false;
                }
                potion.AddCount();
                Player.PotionCount += 1;
                // Raised after AddCount, so listeners see the already increased Count.
                SingletonObj<EventHub>.I.NotifyPotionAddCount(potion);
            }
            else
            {//没有药剂
                var newPotion = SingletonObj<PotionFactory>.I.CreatePotion(id);
                if(!newPotion.CanAdd)
                {
                    return false;
                }
                PM.AddPotion(newPotion);
                Player.PotionCount += 1;
                // The effect is applied before OnAttach, so its event handlers are not yet
                // subscribed during its own first add.
                newPotion.EffectOnAdd();
                newPotion.OnAttach();
                
                GameDriver.I.RegUpdate(newPotion,true);
            }
            return true;
        }

        public void OnUpdate(float deltaTime)
        {
            // Iterates the player's list directly, so potions must not be added or removed from
            // inside an OnUpdate call.
            foreach (var potion in Player.Potions)
            {
                potion.OnUpdate(deltaTime);
            }
        }
    }
}
