/*
 * Effect contract whose single method takes just the sending Actor.
 */
namespace Dradavio
{
    //不依赖于主体的触发器效果
    public interface INoActorEffect : IEffectBase
    {
        public void Effect(Actor sender);

    }
}
