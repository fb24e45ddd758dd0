/*
 * Creates new AreaEffect pool entries from the asset named by the group. If that load returns null
 * and the name splits on underscores into exactly two parts, the first part plus _default is tried
 * instead, so a_b becomes a_default.
 */
using AnimationDradavio;
using UnityEngine;

namespace Dradavio
{
    public class AreaeffectGroupPool : GroupObjectPool<AreaEffect>
    {
        protected override AreaEffect CreateNewOne(string groupName)
        {
            var obj = AssetManager.LoadAreaEffect(groupName, true, MapScene.NotDestoryTran);
            if (obj == null)
            {
                // 回落到默认
                var strings = groupName.Split('_');
                if (strings.Length == 2)
                {
                    obj = AssetManager.LoadAreaEffect(strings[0] + "_default", true, MapScene.NotDestoryTran);    
                }
            }
           
            return obj.GetComponent<AreaEffect>();
        }
    }
}
