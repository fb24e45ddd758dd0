/*
 * Potion whose add effect is only the base move-speed modifier.
 */
namespace Dradavio
{
    public class MeditationPotion : Potion
    {
        public MeditationPotion(int id) : base(id)
        {
        }

        public override void EffectOnAdd()
        {
            base.EffectOnAdd();
            
        }
    }
}
