/*
 * Paints a set of images with the highlighted or normal color taken from a Selectable's
 * ColorBlock, tagged by ID.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class SelectableGroup
    {
        public string ID;
        public Image[] Images;
        public ColorBlock ColorBlock;

        public SelectableGroup(Selectable sel, string id, Image[] sels)
        {
            ID = id;
            Images = sels;
            // ColorBlock is a struct, so later changes to sel.colors are not picked up.
            ColorBlock = sel.colors;
        }

        public void SetHighlightColor()
        {
            foreach (var sel in Images)
            {
                sel.color = ColorBlock.highlightedColor;
            }
        }

        public void SetNormalColor()
        {
            foreach (var sel in Images)
            {
                sel.color = ColorBlock.normalColor;
            }
        }
    }
}
