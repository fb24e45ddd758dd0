/*
 * A character skill that adds one to its owner's AdditionalSelect count when attached and takes it
 * away again when detached.
 */
namespace Dradavio
{
    /// <summary>
    /// 附加选择1次
    /// </summary>
    public class AdditionalSelect : CharacterSkill
    {
        public AdditionalSelect(Actor actor) : base(actor)
        {
        }

        public override void OnAttach()
        {
            base.OnAttach();
            Owner.AdditionalSelect++;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            Owner.AdditionalSelect--;
        }
    }
}
