/*
 * Plain Potion subclass; all of its behaviour comes from the base class.
 */
namespace Dradavio
{
    /// <summary>
    /// 枪林弹雨
    /// </summary>
    public class ProjectileMax : Potion
    {
        public ProjectileMax(int id) : base(id)
        {
        }
    }
}
