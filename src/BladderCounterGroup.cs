/*
 * Builds one counter icon per charge trigger node hung directly under each of the player's brains.
 * Icons from earlier calls are reused, missing ones are created through AssetManager under this
 * transform, and extras are hidden.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class BladderCounterGroup : MonoBehaviour
    {
        List<BladderCounterIcon> Icons = new List<BladderCounterIcon>();

        public void Show()
        {
            var player = Player.GetPlayer();
            var nodes = new List<ICharge>();
            foreach (var brain in player.Brains)
            {
                brain.ForeachNodeFromParent((s) =>
                {
                    // Only nodes whose parent is the brain itself count, so deeper
                    // ChargeTriggerNodes are skipped.
                    if (s is ChargeTriggerNode && s.ParentNode == brain)
                    {
                        var n = s as ICharge;
                        if (n != null)
                            nodes.Add(n);
                    }
                });
            }

            if (Icons.Count >= nodes.Count)
            {
                var diff = Icons.Count - nodes.Count;
                for (int i = 0; i < diff; i++)
                {
                    // Hides from the end: with five icons and three nodes, icons 4 and 3 are
                    // hidden but stay in the list for later reuse.
                    Icons[Icons.Count - i - 1].gameObject.SetActive(false);
                }
            }
            else
            {
                var diff = nodes.Count - Icons.Count;
                for (int i = 0; i < diff; i++)
                {
                    var icon = AssetManager.GetBladderCounterIconPrefabs(true, transform);
                    Icons.Add(icon.GetComponent<BladderCounterIcon>());
                }
            }

            for (int i = 0; i < nodes.Count; i++)
            {
                // SetSkill reactivates the icon, so icons hidden by an earlier call come back when
                // needed.
                Icons[i].SetSkill(nodes[i]);
            }
        }
    }
}
