/*
 * Potion exposing ProjectileTag, the tag list that PotionUtils uses for projectile modifiers.
 */
namespace Dradavio
{
    /// <summary>
    /// 偷袭者
    /// </summary>
    public class SneakAttack : Potion
    {


        public static int[] ProjectileTag = new int[] {2};
        public SneakAttack(int id) : base(id)
        {
        }
    }
}
