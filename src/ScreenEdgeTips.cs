using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Arrow at the screen edge pointing from one actor to another (the player to a drop) while
    /// the target is off screen. Pooled by UIDropItemIndicate: End frees it (Hide) and Init takes
    /// it again.
    /// </summary>
    public class ScreenEdgeTips : MonoBehaviour
    {
        /// <summary>
        /// Distance kept from the screen edge, as a fraction of the screen.
        /// </summary>
        [SerializeField] private float EdgeMargin = 0.05f;
        /// <summary>
        /// Shown only while the target is off screen; optional.
        /// </summary>
        [SerializeField] private GameObject Content;

        public ActorObj fromItem { get; private set; }
        public ActorObj toItem { get; private set; }
        private RectTransform area;

        /// <summary>
        /// True while the tip is free for reuse.
        /// </summary>
        public bool Hide { get; private set; } = true;

        public void Init(ActorObj from, ActorObj to, RectTransform area)
        {
            fromItem = from;
            toItem = to;
            this.area = area;
            Hide = false;
            gameObject.SetActive(true);
            UpdatePosition();
        }

        public void End()
        {
            fromItem = null;
            toItem = null;
            Hide = true;
            gameObject.SetActive(false);
        }

        private void LateUpdate()
        {
            if (Hide)
            {
                return;
            }
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            // A target that is gone or put back in its pool ends the tip.
            if (toItem == null || !toItem.gameObject.activeInHierarchy)
            {
                End();
                return;
            }
            var cam = Camera.main;
            if (cam == null || area == null)
            {
                return;
            }
            Vector3 vp = cam.WorldToViewportPoint(toItem.transform.position);
            bool onScreen = vp.x >= 0 && vp.x <= 1 && vp.y >= 0 && vp.y <= 1;
            if (Content != null)
            {
                Content.SetActive(!onScreen);
            }
            if (onScreen)
            {
                return;
            }

            var rt = transform as RectTransform;
            float x = Mathf.Clamp(vp.x, EdgeMargin, 1 - EdgeMargin);
            float y = Mathf.Clamp(vp.y, EdgeMargin, 1 - EdgeMargin);
            if (rt != null)
            {
                Vector2 size = area.rect.size;
                rt.anchoredPosition = new Vector2((x - 0.5f) * size.x, (y - 0.5f) * size.y);
            }

            // The arrow points along the line from the source actor (or the screen centre) to the
            // target.
            Vector3 from = fromItem != null ? cam.WorldToViewportPoint(fromItem.transform.position) : new Vector3(0.5f, 0.5f, 0);
            Vector2 dir = new Vector2(vp.x - from.x, vp.y - from.y);
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            transform.localRotation = Quaternion.Euler(0, 0, angle);
        }
    }
}
