/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class LightningBlast : Potion
    {
        public LightningBlast(int id) : base(id)
        {

        }
    }
}
