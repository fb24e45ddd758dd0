/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Permafrost : Potion
    {
        public Permafrost(int id) : base(id)
        {

        }


    }
}
