/*
 * Trigger contract whose single method takes just the sending Actor.
 */
namespace Dradavio
{
    //不依赖于主体的触发器
    public interface INoActorTrigger : ITriggerBase
    {
        public void Trigger(Actor sender);
    }

}
