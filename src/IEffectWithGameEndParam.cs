/*
 * Effect counterparts of the positioned triggers; a class implementing both gets two Effect
 * overloads, told apart by Vector3 or Transform.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Dradavio
{
    //一些携带位置信息的效果
    public interface IEffectWithPos : IEffectBase
    {
        public void Effect(Actor sender, Vector3 pos);
    }

    public interface IEffectWithTrans : IEffectBase
    {
        public void Effect(Actor sender, Transform trans);
    }
}
