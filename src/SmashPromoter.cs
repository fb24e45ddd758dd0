/*
 * Declares a Potion subclass whose only member is the id constructor.
 */
namespace Dradavio
{
    /// <summary>
    /// 冲击
    /// </summary>
    public class SmashPromoter : Potion
    {
        
        public SmashPromoter(int id) : base(id)
        {
        }
    }
}
