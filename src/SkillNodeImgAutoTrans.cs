/*
 * Sets the Image on this object to the serialized Trigger or Effector sprite to match a node's
 * big-node type; any other type clears the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class SkillNodeImgAutoTrans: MonoBehaviour
    {
        [SerializeField] private Sprite Trigger;
        [SerializeField] private Sprite Effector;
        private Image Img;

        private void Awake()
        {
            MakeSureImg();
        }

        /// <summary>
        /// The Image is looked up lazily, so SetType still works if it is called before Awake has
        /// run, for example while the object is inactive.
        /// </summary>
        private void MakeSureImg()
        {
            if (Img == null)
            {
                Img = GetComponent<Image>();
            }
        }

        public void SetType(SkillBigNodeType type)
        {
            MakeSureImg();
            Img.sprite = type == SkillBigNodeType.Effector ? Effector : (type == SkillBigNodeType.Trigger ? Trigger : null);
        }
    }
}
