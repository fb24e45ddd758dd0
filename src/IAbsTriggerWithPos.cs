/*
 * Two trigger contracts extending ITriggerBase: one takes a Vector3 copied at call time, the other
 * a live Transform reference.
 */
using UnityEngine;

namespace Dradavio
{
    //所有需要触发 保存了位置信息的触发器接口
    public interface IIntervalPosTrigger : ITriggerBase
    {
        public void TriggerWithPos(Actor sender, Vector3 pos);
    }
    public interface IIntervalTransTrigger : ITriggerBase
    {
        public void TriggerWithTrans(Actor sender, Transform trans);
    }
}
