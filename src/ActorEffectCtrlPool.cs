using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Pool factory that loads the effect controller asset, passing MapScene.NotDestoryTran, and
    /// returns its ActorEffectCtrl.
    /// </summary>
    public class ActorEffectCtrlPool : ObjectPool<ActorEffectCtrl>
    {
        protected override ActorEffectCtrl CreateNewOne()
        {
            return AssetManager.LoadActorEffectCtrl(true, MapScene.NotDestoryTran).GetComponent<ActorEffectCtrl>();
        }
    }
}
