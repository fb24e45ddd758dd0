/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class ButchersApron : Potion
    {
        public ButchersApron(int id) : base(id)
        {

        }


    }
}
