/*
 * Shows one potion as an icon with a red or blue light and a stack count, dims the light unless
 * highlighted, and reports clicks with itself as the argument.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class InventoryPotionIcon : UIContent
    {
        [SerializeField] private Animator Ani;
        [SerializeField] private Image RedLightObj;
        [SerializeField] private Image BlueLightObj;
        [SerializeField] private Image IconImg;
        [SerializeField] private Text RedLayerText;
        [SerializeField] private Text BlueLayerText;
        [SerializeField] private Button IconBtn;
        /// <summary>
        /// Kept from the last SetPotion so SetHighlight recolours the light of the same colour.
        /// </summary>
        private bool isRed;
        private bool highlight;
        public Action<InventoryPotionIcon> Action_OnClickIconBtn;

        public Potion Potion { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            IconBtn.AddClickOp(OnClickIconBtn, true);
        }

        public void SetPotion(Potion potion)
        {
            // Order matters: the id overload sets Potion to null, so Potion is assigned only after
            // it returns.
            SetPotion(potion.Csv.tid, potion.Count);
            Potion = potion;
        }

        public void SetPotion(int id, int count)
        {
            // Potion stays null when this overload is called directly with an id and count.
            Potion = null;
            CsvPotion csv = CsvManager.Instance.GetCsvPotion(id);
            isRed = csv.type == PotionType.Red;

            AssetManager.LoadPotionIconAsync(csv.icon, gameObject, (s) =>
            {
                IconImg.sprite = s;
            });

            // The light is full white when highlighted and 40% alpha otherwise; the icon sprite
            // arrives later through the async callback.
            RedLightObj.gameObject.SetActive(isRed);
            BlueLightObj.gameObject.SetActive(!isRed);
            (isRed ? RedLightObj : BlueLightObj).color = highlight ? Color.white : new Color(1, 1, 1, 0.4f);

            // Only the count text of the potion's colour is used, and it stays hidden for a count
            // of 1 or less; a count of 3 shows "3".
            RedLayerText.gameObject.SetActive(isRed);
            BlueLayerText.gameObject.SetActive(!isRed);

            (isRed ? RedLayerText : BlueLayerText).gameObject.SetActive(count > 1);
            (isRed ? RedLayerText : BlueLayerText).text = count.ToString();
        }

        public void SetHighlight(bool b)
        {
            highlight = b;
            Ani.SetBool("highlight", b);
            (isRed ? RedLightObj : BlueLightObj).color = highlight ? Color.white : new Color(1, 1, 1, 0.4f);
        }

        private void OnClickIconBtn()
        {
            Action_OnClickIconBtn?.Invoke(this);
        }
    }
}
