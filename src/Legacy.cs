/*
 * Potion exposing a public crit constant of 0.02 for other code.
 */
namespace Dradavio
{
    public class Legacy : Potion
    {
        public const float CritAddValue = 0.02f;


        public Legacy(int id) : base(id)
        {

        }
    }
}
