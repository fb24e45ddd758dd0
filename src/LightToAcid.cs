/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class LightToAcid : Potion
    {
        public LightToAcid(int id) : base(id)
        {

        }


    }
}
