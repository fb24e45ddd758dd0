/*
 * Creates new AreaUnitEffect pool entries by loading the unit asset named by the group.
 */
using UnityEngine;

namespace Dradavio
{
    public class AreaUnitEffectGroupPool : GroupObjectPool<AreaUnitEffect>
    {
        protected override AreaUnitEffect CreateNewOne(string groupName)
        {
            return AssetManager.LoadAreaEffectUnit(groupName, true, MapScene.NotDestoryTran).GetComponent<AreaUnitEffect>();
        }
    }
}
