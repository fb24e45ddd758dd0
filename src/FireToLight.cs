/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class FireToLight : Potion
    {
        public FireToLight(int id) : base(id)
        {

        }


    }
}
