/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class CDDec : Potion
    {
        public CDDec(int id) : base(id)
        {

        }


    }
}
