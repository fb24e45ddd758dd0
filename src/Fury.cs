/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Fury : Potion
    {
        public Fury(int id) : base(id)
        {

        }


    }
}
