/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class ClumsyAttack : Potion
    {
        public ClumsyAttack(int id) : base(id)
        {

        }


    }
}
