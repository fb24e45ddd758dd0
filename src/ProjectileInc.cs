/*
 * Potion type relying wholly on Potion; the constructor just forwards the id.
 */
namespace Dradavio
{
    /// <summary>
    /// 多重
    /// </summary>
    public class ProjectileInc : Potion
    {
        public ProjectileInc(int id) : base(id)
        {
        }
    }
}
