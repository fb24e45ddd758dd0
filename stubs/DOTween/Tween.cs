// Stand-in for DOTween (DG.Tweening): Tween, Tweener, TweenCallback, Ease. Holds only what src/ calls.
// Tweens advance with the stand-in's frame loop (StandIn.Engine.FrameTick) by Time.deltaTime, or by
// Time.unscaledDeltaTime after SetUpdate(true); they wait out their delay, end exactly on their end
// value, then call onComplete. Kill stops them.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear = 1,
        OutCirc = 19,
    }

    public abstract class ABSSequentiable
    {
    }

    public abstract class Tween : ABSSequentiable
    {
        /// <summary>Called once when the tween reaches its end (after its last loop).</summary>
        public TweenCallback onComplete;

        internal float m_Duration;
        internal float m_Delay;
        internal int m_Loops = 1;
        internal bool m_Independent;
        internal Ease? m_Ease;
        internal UnityEngine.Object m_Target;

        internal float m_Elapsed;
        internal float m_DelayElapsed;
        internal int m_CompletedLoops;
        internal bool m_Started;
        internal bool m_Killed;
        internal bool m_Complete;

        internal abstract void Begin();

        internal abstract void Apply(float easedPosition);

        internal bool TargetGone
        {
            get
            {
                // A tween on a destroyed object stops silently, as in DOTween's safe mode.
                return !ReferenceEquals(m_Target, null) && m_Target == null;
            }
        }

        internal float Evaluate(float t)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            // The default ease is fixed in this stub, while DOTween takes it from
            // DOTween.defaultEaseType, which starts as OutQuad but can be changed.
            if (m_Ease == null)
            {
                // DOTween's default ease is OutQuad.
                return -t * (t - 2f);
            }
            switch (m_Ease.Value)
            {
                case Ease.OutCirc:
                    float u = t - 1f;
                    return (float)Math.Sqrt(1f - u * u);
                default:
                    return t;
            }
        }

        /// <summary>Advances by dt; answers true when the tween is finished (complete or killed).</summary>
        internal bool Advance(float dt)
        {
            if (m_Killed || m_Complete)
            {
                return true;
            }
            if (TargetGone)
            {
                m_Killed = true;
                return true;
            }
            if (m_DelayElapsed < m_Delay)
            {
                m_DelayElapsed += dt;
                if (m_DelayElapsed < m_Delay)
                {
                    return false;
                }
                dt = m_DelayElapsed - m_Delay;
            }
            if (!m_Started)
            {
                m_Started = true;
                Begin();
            }
            m_Elapsed += dt;
            while (true)
            {
                // Each new loop restarts from the start value captured once in Begin, as with
                // DOTween's default LoopType.Restart; Yoyo and Incremental loops cannot be set
                // here.
                if (m_Duration <= 0f || m_Elapsed >= m_Duration)
                {
                    Apply(1f);
                    m_CompletedLoops++;
                    if (m_Loops >= 0 && m_CompletedLoops >= m_Loops)
                    {
                        Finish();
                        return true;
                    }
                    if (m_Duration <= 0f)
                    {
                        return false;
                    }
                    m_Elapsed -= m_Duration;
                    continue;
                }
                Apply(Evaluate(m_Elapsed / m_Duration));
                return false;
            }
        }

        internal void Finish()
        {
            if (m_Complete || m_Killed)
            {
                return;
            }
            m_Complete = true;
            TweenRunner.Remove(this);
            TweenCallback callback = onComplete;
            if (callback != null)
            {
                callback();
            }
        }

        internal void KillInternal(bool complete)
        {
            if (m_Killed || m_Complete)
            {
                return;
            }
            if (complete)
            {
                if (!m_Started)
                {
                    m_Started = true;
                    Begin();
                }
                if (!TargetGone)
                {
                    Apply(1f);
                }
                Finish();
            }
            m_Killed = true;
            TweenRunner.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<float> m_Getter;
        private readonly Action<float> m_Setter;
        private readonly float m_EndValue;
        private float m_StartValue;

        internal Tweener(UnityEngine.Object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            m_Target = target;
            m_Getter = getter;
            m_Setter = setter;
            m_EndValue = endValue;
            m_Duration = duration;
            TweenRunner.Add(this);
        }

        internal override void Begin()
        {
            m_StartValue = m_Getter();
        }

        internal override void Apply(float easedPosition)
        {
            float value = easedPosition >= 1f ? m_EndValue : m_StartValue + (m_EndValue - m_StartValue) * easedPosition;
            m_Setter(value);
        }
    }
}
