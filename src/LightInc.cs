/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class LightInc : Potion
    {
        public LightInc(int id) : base(id)
        {

        }


    }
}
