/*
 * Marks a target with NoRootAttenuation while the attribute is applied and unmarks it on removal;
 * the flag is a bool, so removal always sets it to false.
 */
namespace Dradavio
{
    public class RootDouble : CharacterSkill
    {
        public RootDouble(Actor actor) : base(actor)
        {
            
        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            
            target.NoRootAttenuation = true;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            
            target.NoRootAttenuation = false;
        }
    }
}
