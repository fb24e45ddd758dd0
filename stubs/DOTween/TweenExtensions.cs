// Stand-in for DOTween (DG.Tweening): shortcut, UI-module and settings extensions and the runner that
// steps tweens on the stand-in's frame loop. Holds only what src/ calls.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(target,
                () => target.localPosition.x,
                v =>
                {
                    Vector3 p = target.localPosition;
                    p.x = snapping ? (float)System.Math.Round(v) : v;
                    target.localPosition = p;
                },
                endValue, duration);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            if (endValue > 1f)
            {
                endValue = 1f;
            }
            else if (endValue < 0f)
            {
                endValue = 0f;
            }
            return new Tweener(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // Only null is checked here; DOTween's settings extensions also skip a tween that is
            // no longer active, so this stub still writes the setting onto a killed tween.
            if (t != null)
            {
                t.m_Ease = ease;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null)
            {
                t.m_Delay = delay;
            }
            return t;
        }

        /// <summary>Restarts from the start value each loop; -1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null)
            {
                t.m_Loops = loops == 0 ? 1 : loops;
            }
            return t;
        }

        /// <summary>true: advance by unscaled time, ignoring Time.timeScale.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null)
            {
                t.m_Independent = isIndependentUpdate;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween; with complete it first jumps to the end and calls onComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.KillInternal(complete);
            }
        }
    }

    /// <summary>Steps every live tween once per stand-in frame.</summary>
    internal static class TweenRunner
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static bool s_Hooked;

        internal static void Add(Tween tween)
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                StandIn.Engine.FrameTick += Tick;
            }
            s_Tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            s_Tweens.Remove(tween);
        }

        private static void Tick()
        {
            if (s_Tweens.Count == 0)
            {
                return;
            }
            Tween[] tweens = s_Tweens.ToArray();
            foreach (Tween tween in tweens)
            {
                float dt = tween.m_Independent ? Time.unscaledDeltaTime : Time.deltaTime;
                if (tween.Advance(dt))
                {
                    s_Tweens.Remove(tween);
                }
            }
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Placeholder so the namespace exists; src imports it but uses nothing from it.</summary>
    internal struct FloatOptions
    {
    }
}
