/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class CoagulationVirus : Potion
    {
        public CoagulationVirus(int id) : base(id)
        {

        }


    }
}
