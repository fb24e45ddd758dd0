/*
 * Adjusts the CanvasScaler match mode and the size of Rect each frame to the screen aspect ratio,
 * using the same ratio limits as the camera's viewport bars.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class CanvasLayout : MonoBehaviour
    {
        [SerializeField] private RectTransform Rect;
        [SerializeField] private RectTransform UIRect;
        private Canvas Canvas;
        private CanvasScaler CanvasScaler;
        private RectTransform CanvasRect;

        private const float standardRatio = 1.7777778f; //参考比例
        private const float maxRatio = 2.3333333f;      //最大比例
        private const float minRatio = 1.3333334f;      //最小比例

        private const float standardWidth = 960;
        private const float maxWidth = 1260; //standardWidth * maxRatio / standardRatio;
        private const float standardHeight = 540;
        private const float maxHeight = 720;

        private void Awake()
        {
            Canvas = GetComponentInParent<Canvas>();
            CanvasScaler = Canvas.GetComponent<CanvasScaler>();
            CanvasRect = Canvas.transform as RectTransform;
        }

        private void Update()
        {
            float ratio = (float) Screen.width / Screen.height;

            if (ratio > maxRatio)
            {
                // Wider than the max ratio the layout stays fixed at 1260x540 and scales by
                // height.
                CanvasScaler.matchWidthOrHeight = 1;
                Rect.sizeDelta = new Vector2(maxWidth, standardHeight);
                return;
            }

            if (ratio < standardRatio)
            {
                // Narrower than 16:9 the layout is fixed at 960x540 and scales by width.
                CanvasScaler.matchWidthOrHeight = 0;
                Rect.sizeDelta = new Vector2(standardWidth, standardHeight);
                return;
            }

            CanvasScaler.matchWidthOrHeight = 1;
            // Between the two ratios Rect takes the canvas's own size.
            Rect.sizeDelta = CanvasRect.sizeDelta;
        }
    }
}
