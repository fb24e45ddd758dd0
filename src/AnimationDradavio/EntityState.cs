using System;
using Dradavio;

namespace AnimationDradavio
{
    /// <summary>
    /// One played state of an animation machine: the state id (AnimationStateName), the animator
    /// state it plays, the facing it was played with and how long it lasts. A negative length loops
    /// until another state replaces it; otherwise the state ends once, when its played time reaches
    /// the length, and reports that through the end callback.
    /// </summary>
    public class EntityState : IDirection
    {
        private readonly AnimationBaseMachine machine;
        private readonly Action<EntityState> onEnd;

        public EntityState(AnimationBaseMachine machine, string name, string aniName, string direction, float length, Action<EntityState> onEnd)
        {
            this.machine = machine;
            this.onEnd = onEnd;
            Name = name;
            AniName = aniName;
            Direction = direction;
            Length = length;
        }

        public string Name { get; private set; }
        public string AniName { get; private set; }
        /// <summary>
        /// An AnimationDirection value, or null when the state was played without a facing.
        /// </summary>
        public string Direction { get; private set; }
        public float Length { get; private set; }
        public float Elapsed { get; private set; }
        public bool Paused { get; private set; }
        public bool Ended { get; private set; }

        /// <summary>
        /// Time only runs while the state is neither paused nor ended.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (Paused || Ended)
            {
                return;
            }
            Elapsed += deltaTime;
            if (Length >= 0 && Elapsed >= Length)
            {
                Ended = true;
                onEnd?.Invoke(this);
            }
        }

        /// <summary>
        /// Stops the state's clock and the animator; a second Pause does nothing.
        /// </summary>
        public void Pause()
        {
            if (Paused)
            {
                return;
            }
            Paused = true;
            if (machine != null)
            {
                machine.Speed = 0;
            }
        }

        /// <summary>
        /// Resumes a paused state; the reason is for the caller's bookkeeping only.
        /// </summary>
        public void Restart(string reason)
        {
            if (!Paused)
            {
                return;
            }
            Paused = false;
            if (machine != null)
            {
                machine.Speed = 1;
            }
        }
    }
}
