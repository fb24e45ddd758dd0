/*
 * Wraps a Light2D, keeping a baseline intensity for restoring and fading. Awake caches the light
 * and its starting intensity, then calls the virtual Init hook for subclasses.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Dradavio
{
    public class LightBase: MonoBehaviour
    {
        private Light2D Light;
        private float fadeCount;
        private float fadeTime;
        public float intensity;

        private void Awake()
        {
            Light = GetComponent<Light2D>();
            intensity = Light.intensity;
            Init();
        }

        public virtual void Init()
        {
        }

        public void SetGlobalLight(Color c, float i)
        {
            Light.color = c;
            Light.intensity = i;
            // Updates the baseline too, so RecoverIntensity and Fade use the new value.
            intensity = i;
        }

        public void RecoverIntensity()
        {
            Light.intensity = intensity;
        }

        public void Fade(float time, float endIntensity)
        {
            fadeCount = 0;
            fadeTime = time;
            // Each call starts another coroutine, and all of them share fadeCount and fadeTime.
            StartCoroutine(FadeEffect());
        }

        private IEnumerator FadeEffect()
        {
            // A zero or negative time skips the loop and sets intensity to 0 at once.
            while (fadeCount < fadeTime)
            {
                yield return 0;
                fadeCount += Time.deltaTime;
                // Linear fall from the baseline, e.g. time 2 with 0.5 s elapsed gives 75%.
                Light.intensity = (fadeTime - fadeCount) / fadeTime * intensity;
            }

            Light.intensity = 0;
        }
    }
}
