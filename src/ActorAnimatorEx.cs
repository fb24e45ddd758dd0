/*
 * Reads the clip playing on layer 0 of an Animator. It returns either the clip's name with its
 * progress through the current loop, snapped to whole frames, or just the name, sending a bug
 * report when no clip is playing.
 */
using UnityEngine;
using System.Text;

namespace Dradavio
{
    public static class ActorAnimatorEx
    {
        public static (string, float) GetAnimationCurAniInfo(this Animator animator)
        {
            var aniState = animator.GetCurrentAnimatorStateInfo(0);
            AnimatorClipInfo curInfo = animator.GetCurrentAnimatorClipInfo(0)[0];
            float normalizedTime = aniState.normalizedTime;
            float clipLength = curInfo.clip.length;
            float clipFame = curInfo.clip.frameRate;
            // clipLength divided by one frame's duration is the clip's total frame count, so a 2 s
            // clip at 30 fps gives 60.
            float curFrame = clipLength / (1 / clipFame);
            // Flooring to whole frames and wrapping by the frame count drops finished loops: with
            // 60 frames and normalizedTime 1.5, floor(90) % 60 = 30, which gives 0.5.
            float value = ((int)(Mathf.Floor(curFrame * normalizedTime) % curFrame)) / curFrame;
            return new(curInfo.clip.name, value);
        }

        public static string GetCurAniName(this Animator animator)
        {
            AnimatorClipInfo[] curInfos = animator.GetCurrentAnimatorClipInfo(0);
            if (curInfos == null || curInfos.Length == 0)
            {
                var sb = new StringBuilder();
                var actorObj = animator.transform.GetComponentInParent<ActorObj>();
                sb.Append($"error at GetCurAniName ");
                sb.Append($"ani name {animator.name} ");
                sb.Append($"shortNameHash {animator.GetCurrentAnimatorStateInfo(0).shortNameHash}");
                if (actorObj != null && actorObj.Actor != null)
                {
                    if (actorObj.Actor is Player player)
                    {
                        sb.Append($" CharacterID id {player.CharacterID}");
                    }
                }
                BugReporter.Instance.FrameEndToReport(sb.ToString(), string.Empty);
                // Callers get null here instead of a name and must handle it.
                return null;
            }
            return curInfos[0].clip.name;
        }
    }
}
