/*
 * A beam linking two transforms. SetSkillNode copies the beam ID, maximum link length, sender and
 * duration from a BeamEffectNode and looks up the beam's table row. While attached, the beam
 * listens for removal events from four object kinds. When either endpoint's transform is removed,
 * it asks SkillManager to remove the beam. SetEffect switches the beam's active flag and sends one
 * notification for each actual change.
 */
using Dradavio;
using UnityEngine;

namespace Dradavio
{
    public class BeamSkill : Skill
    {
        public enum UpdateType
        {
            Never,
            Frame,
        }

        public Transform Start_Trans;
        public Transform End_Trans;
        protected bool Effect;
        /// <summary>
        /// Row looked up from BeamID in SetSkillNode; it stays null until that call.
        /// </summary>
        protected CsvBeam CsvBeam;
        public int BeamID;
        public float MaxLength;
        public SkillNode ReleaserNode;
        public float duration;

        /// <summary>
        /// The node, both endpoints and the sender all come from the caller; CsvBeam is fetched
        /// from CsvManager using the node's BeamID.
        /// </summary>
        public void SetSkillNode(BeamEffectNode beamEffect, Transform start, Transform end, Actor sender,
            float _duration)
        {
            ReleaserNode = beamEffect;
            Start_Trans = start;
            End_Trans = end;
            BeamID = beamEffect.BeamID;
            MaxLength = beamEffect.MaxlinkRange;
            Releaser = sender;
            duration = _duration;
            CsvBeam = CsvManager.Instance.GetCsvBeam(BeamID);
        }

        public override void OnAttach()
        {
            base.OnAttach();
            // Each of these subscriptions is removed again in OnDetach.
            SingletonObj<EventHub>.I.OnActorObjDestory += OnActorObjDestory;
            SingletonObj<EventHub>.I.OnBulletReleased += OnBulletReleased;
            SingletonObj<EventHub>.I.OnRemoveAreaObj += OnRemoveAreaObj;
            SingletonObj<EventHub>.I.OnRemoveActorBuffObj += OnRemoveActorBuffObj;
        }

        private void OnRemoveActorBuffObj(ActorEffectCtrl obj)
        {
            // Either end of the beam going away is enough to remove the whole beam.
            if (CheckIsLinkedPoint(obj.transform))
            {
                SingletonObj<SkillManager>.I.RemoveBeamSkill(this);
            }
        }

        private void OnRemoveAreaObj(AreaEffect obj)
        {
            if (CheckIsLinkedPoint(obj.transform))
            {
                SingletonObj<SkillManager>.I.RemoveBeamSkill(this);
            }
        }

        private void OnBulletReleased(BulletObj obj)
        {
            if (CheckIsLinkedPoint(obj.transform))
            {
                SingletonObj<SkillManager>.I.RemoveBeamSkill(this);
            }
        }

        private void OnActorObjDestory(ActorObj obj)
        {
            if (CheckIsLinkedPoint(obj.transform))
            {
                SingletonObj<SkillManager>.I.RemoveBeamSkill(this);
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            SingletonObj<EventHub>.I.OnActorObjDestory -= OnActorObjDestory;
            SingletonObj<EventHub>.I.OnBulletReleased -= OnBulletReleased;
            SingletonObj<EventHub>.I.OnRemoveAreaObj -= OnRemoveAreaObj;
            SingletonObj<EventHub>.I.OnRemoveActorBuffObj -= OnRemoveActorBuffObj;
        }

        /// <summary>
        /// Returns false and sends nothing when the requested state is already set. Otherwise it
        /// flips Effect and notifies: false to true sends NotifyBeamEffect, true to false sends
        /// NotifyBeamResume. For example, calling SetEffect(true) twice from off gives one event
        /// and returns true, then false.
        /// </summary>
        public bool SetEffect(bool effect)
        {
            if (effect == Effect)
            {
                return false;
            }

            if (Effect)
            {
                Effect = false;
                SingletonObj<EventHub>.I.NotifyBeamResume(this);
            }
            else if (!Effect)
            {
                Effect = true;
                SingletonObj<EventHub>.I.NotifyBeamEffect(this);
            }

            return true;
        }

        /// <summary>
        /// Matches by reference against both endpoints.
        /// </summary>
        public bool CheckIsLinkedPoint(Transform t)
        {
            return Start_Trans == t || End_Trans == t;
        }
    }
}
