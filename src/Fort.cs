/*
 * Potion that holds a standing-time counter and a four-second threshold, while its attach, detach
 * and update hooks only defer to the base Potion.
 */
namespace Dradavio
{
    public class Fort : Potion
    {
        public Fort(int id) : base(id)
        {

        }

        /// <summary>
        /// Accumulated standing time, starting at zero.
        /// </summary>
        private float standTime = 0f;//站立时间

        /// <summary>
        /// Standing time required before the effect counts as active.
        /// </summary>
        private float EffectMinTime = 4f;//生效站立时间

        public override void OnAttach()
        {
            base.OnAttach();
        }

        public override void OnDetach()
        {
            base.OnDetach();
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
        }
    }
}
