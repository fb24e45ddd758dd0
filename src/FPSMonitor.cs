/*
 * Counts frames and unscaled seconds every frame and, once half a second has passed, turns them
 * into an average frame rate, shown rounded on the text when one is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Shows the frame rate averaged over the last half second of real time.
    /// </summary>
    public class FPSMonitor : MonoBehaviour
    {
        [SerializeField] private Text FPSText;
        private const float Interval = 0.5f;

        private int frames;
        private float elapsed;

        public float FPS { get; private set; }

        private void Update()
        {
            frames++;
            elapsed += Time.unscaledDeltaTime;
            if (elapsed < Interval)
            {
                return;
            }
            // Example: 31 frames over 0.52 s give about 59.6, shown as 60.
            FPS = frames / elapsed;
            frames = 0;
            elapsed = 0;
            if (FPSText != null)
            {
                FPSText.text = "FPS " + Mathf.RoundToInt(FPS);
            }
        }
    }
}
