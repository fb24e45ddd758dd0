/*
 * Potion subclass that only forwards its id to the Potion constructor.
 */
namespace Dradavio
{
    /// <summary>
    /// 再思考
    /// </summary>
    public class ThinkTwice : Potion
    {
        public ThinkTwice(int id) : base(id)
        {
        }
    }
}
