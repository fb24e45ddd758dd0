/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class PerfectAgony : Potion
    {
        public PerfectAgony(int id) : base(id)
        {

        }


    }
}
