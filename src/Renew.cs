/*
 * Potion that, on every update, finds the owner's own summons within effectRange and resets each
 * one's summon duration task. Summons with no task id are skipped.
 */
namespace Dradavio
{
    /// <summary>
    /// 翻新
    /// </summary>
    public class Renew : Potion
    {
        /// <summary>
        /// Radius passed to GetActorsInRange around the owner.
        /// </summary>
        int effectRange = 1;
        public Renew(int id) : base(id)
        {
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            var actors = Owner.Map.GetActorsInRange(Owner, effectRange, a => a.IsSummon && a.Summoner == Owner);

            foreach (var actor in actors)
            {
                if(!string.IsNullOrEmpty(actor.SummonDurationTaskID))
                    SingletonObj<SkillSystem>.I.GetComponet<SkillComponentTime>().ResetTask(actor.SummonDurationTaskID, false);
            }
        }
    }
}
