/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class ChainReaction : Potion
    {
        public ChainReaction(int id) : base(id)
        {

        }


    }
}
