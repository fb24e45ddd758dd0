/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class LethalVine : Potion
    {
        public LethalVine(int id) : base(id)
        {

        }


    }
}
