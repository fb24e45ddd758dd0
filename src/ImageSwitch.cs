/*
 * Two-state image toggle: SetSwitch shows the On or Off sprite and keeps the chosen state in
 * CurSwitch for reading back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class ImageSwitch : MonoBehaviour
    {
        [SerializeField]
        private Image Image;

        [SerializeField]
        private Sprite On;

        [SerializeField]
        private Sprite Off;

        public bool CurSwitch { get; private set; }

        public void SetSwitch(bool b)
        {
            Image.sprite = b ? On : Off;
            CurSwitch = b;
        }
    }
}
