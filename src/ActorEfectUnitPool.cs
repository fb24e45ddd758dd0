/*
 * Pool factory for effect units: loads the named actor effect asset and returns its
 * ActorEffectUnit component, or null when nothing loads.
 */
using UnityEngine;

using Swift;

namespace Dradavio
{
    public class ActorEfectUnitPool : GroupObjectPool<ActorEffectUnit>
    {
        protected override ActorEffectUnit CreateNewOne(string name)
        {
            var node = AssetManager.LoadActorEffect(name, true, MapSceneManager.CurMapScene.NoLogicEffect);
            if (node == null) return null;
            return node.GetComponent<ActorEffectUnit>();
        }
    }
}
