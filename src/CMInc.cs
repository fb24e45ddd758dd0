/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class CMInc : Potion
    {
        public CMInc(int id) : base(id)
        {

        }


    }
}
