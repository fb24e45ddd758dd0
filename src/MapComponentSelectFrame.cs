/*
 * Sizes and places a frame over an inventory skill node icon so that it covers the whole map
 * computed for that node, and hides the frame on request.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static Dradavio.UISkillWorkshopUtils;

namespace Dradavio
{
    public class MapComponentSelectFrame : MonoBehaviour
    {
        public RectTransform Rect { get; private set; }

        private void Awake()
        {
            Rect = transform as RectTransform;
        }

        public void ShowData(SkillNodeIcon icon)
        {
            // Icons in any mode other than Inventory are ignored, and the frame keeps its current
            // visibility and size.
            if (icon.CurMode != SkillNodeIcon.Mode.Inventory) return;
            SkillNode node = icon.SkillNode;
            this.gameObject.SetActive(true);

            var list = node.CalculateSkillMap();
            float maxX = float.MinValue;
            float maxY = float.MinValue;
            float minY = float.MaxValue;
            foreach (var subList in list)
            {
                foreach (var (_, x, y) in subList)
                {
                    maxX = Math.Max(maxX, x);
                    maxY = Math.Max(maxY, y);
                    minY = Math.Min(minY, y);
                }
            }

            // The width spans columns 0 to maxX and the height spans rows minY to maxY, each
            // scaled by its map gap. For example, maxX 2, minY -1 and maxY 1 give a frame 3 gaps
            // wide and 3 gaps high.
            Rect.sizeDelta = new Vector2(MapNodeGapX * (maxX + 1), MapNodeGapY * (maxY - minY + 1));
            Rect.anchoredPosition = icon.Rect.anchoredPosition;
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
