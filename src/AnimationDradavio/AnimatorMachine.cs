using UnityEngine;

namespace AnimationDradavio
{
    /// <summary>
    /// Animation machine that plays its states on the first Animator at or under its object,
    /// using the state's AniName as the animator state name.
    /// </summary>
    public class AnimatorMachine : AnimationBaseMachine
    {
        private Animator animator;
        private SpriteRenderer spriteRenderer;

        public override float Speed
        {
            get
            {
                return animator != null ? animator.speed : 0f;
            }
            set
            {
                if (animator != null)
                {
                    animator.speed = value;
                }
            }
        }

        public override void Init()
        {
            animator = GetComponentInChildren<Animator>();
            spriteRenderer = animator != null ? animator.GetComponent<SpriteRenderer>() : null;
            Transform = transform;
        }

        public override void PlayAnimation(string aniName, int layer = 0)
        {
            if (animator == null || string.IsNullOrEmpty(aniName))
            {
                return;
            }
            animator.Play(aniName, layer, 0f);
        }

        public override void PlayCrossfade(string aniName, float crossFade, int layer = 0)
        {
            if (animator == null || string.IsNullOrEmpty(aniName))
            {
                return;
            }
            animator.CrossFade(aniName, crossFade, layer);
        }

        /// <summary>
        /// Length in seconds of the controller's clip with that name, 0 when there is none, so a
        /// state without a clip ends on the next update.
        /// </summary>
        public override float GetAnimationLenth(string aniName)
        {
            if (animator == null || animator.runtimeAnimatorController == null)
            {
                return 0f;
            }
            foreach (var clip in animator.runtimeAnimatorController.animationClips)
            {
                if (clip != null && clip.name == aniName)
                {
                    return clip.length;
                }
            }
            return 0f;
        }

        /// <summary>
        /// Sprites face left; a move to the right mirrors them. A vector without x keeps the
        /// current facing.
        /// </summary>
        public override void DoFlip(Vector3 vector)
        {
            if (spriteRenderer == null || vector.x == 0)
            {
                return;
            }
            spriteRenderer.flipX = vector.x > 0;
        }

        public override void Stop()
        {
            Speed = 0f;
        }

        public override void ExitAnimation(string aniName)
        {
            if (CurState != null && CurState.AniName == aniName)
            {
                StopStateAnimation(CurState);
                CurState = null;
            }
        }

        /// <summary>
        /// The animator simply moves on to the next state, so a replaced state leaves nothing to
        /// undo.
        /// </summary>
        public override void StopStateAnimation(EntityState state)
        {
        }

        public override void PlayStateAnimation(EntityState state)
        {
            base.PlayStateAnimation(state);
            if (remove || state == null)
            {
                return;
            }
            if (state.Direction == AnimationDirection.Left)
            {
                DoFlip(Vector3.left);
            }
            else if (state.Direction == AnimationDirection.Right)
            {
                DoFlip(Vector3.right);
            }
            PlayAnimation(state.AniName);
        }
    }
}
