/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class AtkSpdInc : Potion
    {
        public AtkSpdInc(int id) : base(id)
        {

        }


    }
}
