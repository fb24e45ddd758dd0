/*
 * Potion subclass that adds nothing to the base Potion's behaviour.
 */
namespace Dradavio
{
    public class Coordinate : Potion
    {
        public Coordinate(int id) : base(id)
        {

        }


    }
}
