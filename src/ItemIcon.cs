/*
 * Icon for either a skill or a potion: it picks the matching background, shows the potion sprite,
 * and plays or stops an idle animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class ItemIcon : UIContent
    {
        public ItemType ItemType = ItemType.NULL;
        [SerializeField] private Image SkillBgImg;
        [SerializeField] private Image RedPotionBgImg;
        [SerializeField] private Image BluePotionBgImg;
        [SerializeField] private Image IconImg;
        [SerializeField] private new Animation Ani;

        public MapActorSkill Skill { get; private set; }
        public Potion Potion { get; private set; }

        public void SetSkill(MapActorSkill skill)
        {
            // Potion keeps its earlier value here, and no sprite is loaded; only the skill
            // background is shown.
            Skill = skill;
            IconImg.gameObject.SetActive(false);
            SkillBgImg.gameObject.SetActive(true);
            RedPotionBgImg.gameObject.SetActive(false);
            BluePotionBgImg.gameObject.SetActive(false);
        }

        public void SetPotion(Potion potion)
        {
            Potion = potion;
            // LoadPotionIcon returns the sprite directly, so it is in place before the image is
            // turned on.
            IconImg.sprite = AssetManager.LoadPotionIcon(Potion.Csv.icon, gameObject);

            IconImg.gameObject.SetActive(true);
            SkillBgImg.gameObject.SetActive(false);
            // A type other than Red or Blue hides both potion backgrounds.
            RedPotionBgImg.gameObject.SetActive(Potion.Csv.type == PotionType.Red);
            BluePotionBgImg.gameObject.SetActive(Potion.Csv.type == PotionType.Blue);
        }

        public void PlayIdle(bool b)
        {
            if (b)
            {
                Ani.Play();
            }
            else
            {
                // Stopping an Animation leaves the object where the clip last moved it, so its
                // local position is reset to zero first.
                Ani.gameObject.transform.localPosition = Vector3.zero;
                Ani.Stop();
            }
        }
    }
}
