/*
 * Sets RecyclePickOrgan on the owner and each summon and clears it on detach or summon removal;
 * the configured value is not used.
 */
namespace Dradavio
{
    /// <summary>
    /// 全场回收，无法获得协议
    /// </summary>
    public class LootRecycle : BattleEffect
    {
        public LootRecycle(Actor actor) : base(actor)
        {

        }

        protected override void SetAttribute(Actor target)
        {
            base.SetAttribute(target);
            target.RecyclePickOrgan = true;
        }

        protected override void UnSetAttribute(Actor target)
        {
            base.UnSetAttribute(target);
            target.RecyclePickOrgan = false;
        }
    }
}
