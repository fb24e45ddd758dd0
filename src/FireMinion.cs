/*
 * Potion whose attach, detach and add hooks do only what the base Potion does.
 */
namespace Dradavio
{
    public class FireMinion : Potion
    {
        public FireMinion(int id) : base(id)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
        }

        public override void OnDetach()
        {
            base.OnDetach();
        }
    }
}
