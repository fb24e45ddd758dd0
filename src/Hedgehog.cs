/*
 * Potion that vetoes skill level-ups: while attached it answers the hub's CheckSkillCanLevelUp
 * query through a ref flag, refusing any skill whose Hedgehog potion value is above zero, and it
 * stops answering on detach.
 */
namespace Dradavio
{
    public class Hedgehog : Potion
    {
        public Hedgehog(int id) : base(id)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
            SingletonObj<EventHub>.I.CheckSkillCanLevelUp += CheckSkillCanLevelUp;
        }

        private void CheckSkillCanLevelUp(CsvSkill csvSkill, ref bool canLevelUp)
        {
            if (csvSkill.GetPotionValueWithKey(PotionModifierEnum.Hedgehog) > 0)
            {
                // Only ever clears the flag and never sets it back to true, so a veto from any
                // other listener still stands; a value of exactly 0 leaves the flag untouched.
                canLevelUp = false;
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.CheckSkillCanLevelUp -= CheckSkillCanLevelUp;
        }
    }
}
