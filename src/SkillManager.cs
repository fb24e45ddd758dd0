/*
 * Central add and remove path for skill-like objects. Activation runs the skill's OnAttach and
 * then registers it with every SkillSystem component; removal runs OnDetach and then unregisters
 * it. The specialised methods first update the owner's lists or the aura table, then take that
 * path and raise the matching EventHub notification. Marks and ray skills only touch the owner and
 * EventHub and never reach SkillSystem.
 */
using System;

using System.Collections.Generic;
using Object = UnityEngine.Object;
using Transform = UnityEngine.Transform;

namespace Dradavio
{
    public class SkillManager : SingletonObj<SkillManager>
    {
        /// <summary>
        /// Auras are grouped by the transform they follow. A transform's entry is deleted once its
        /// list empties, so any key present holds at least one aura.
        /// </summary>
        private Dictionary<Transform, List<AreaSkillAura>> AuraDic = new Dictionary<Transform, List<AreaSkillAura>>();

        public void Init()
        {
        }

   
        /// <summary>
        /// OnAttach runs before registration, so components only see skills that have already
        /// attached.
        /// </summary>
        public void ActiveSkill(Skill s)
        {
            if (s == null)
            {
                UnityEngine.Debug.LogError($"can not add null skill");
            }

            s.OnAttach();
            SingletonObj<SkillSystem>.I.AddSkill(s);
        }

        public void RemoveSkill(Skill s)
        {
            if (s == null)
            {
                UnityEngine.Debug.LogError($"can not remove null skill");
            }

            s.OnDetach();
            SingletonObj<SkillSystem>.I.RemoveSkill(s);
        }

        /// <summary>
        /// With newAdd false, the skill is only activated and is not added again to the owner's
        /// map-func list.
        /// </summary>
        public void AddMapFunc(MapActorFuncs skill, bool newAdd = true)
        {
            if (newAdd)
            {
                skill.Owner.AddActorMapFuncs(skill);
            }

            ActiveSkill(skill);
        }

        public void RemoveMapFunc(MapActorFuncs skill)
        {
            skill.Owner.RemoveMapFuncs(skill);
            RemoveSkill(skill);
        }

        public void ActiveTalentSkill(CharacterSkill skill)
        {
            ActiveSkill(skill);
        }

        /// <summary>
        /// The skill leaves CharacterTalentSkills only when its owner is a Player; it is
        /// deactivated in either case.
        /// </summary>
        public void RemoveTalentSkill(CharacterSkill skill)
        {
            if (skill.Owner is Player p)
            {
                p.CharacterTalentSkills.Remove(skill);
            }

            RemoveSkill(skill);
        }

        public void ActiveDailyCharacterSkill(CharacterSkill skill)
        {
            ActiveSkill(skill);
        }

        public void RemoveDailyCharacterSkill(CharacterSkill skill)
        {
            if (skill.Owner is Player p)
            {
                p.DailySkills.Remove(skill);
            }

            RemoveSkill(skill);
        }

        /// <summary>
        /// FollowTrans is cleared before activation, so a plain area skill is not tied to a
        /// transform and is not stored in AuraDic.
        /// </summary>
        public void AddAreaSkill(AreaSkill skill)
        {
            skill.FollowTrans = null;
            ActiveSkill(skill);
            SingletonObj<EventHub>.I.NotifAddAreaSkill(skill);
        }

        /// <summary>
        /// A null transform drops the aura without activating it. An aura is a duplicate when an
        /// existing one on the same transform, not yet PreUnEffect, shares its ReleaseNode, BuffID
        /// and AreaEffectID. In that case the existing aura gets a timer-reset event, and the new
        /// one is neither stored nor activated.
        /// </summary>
        public void AddAuraSkill(AreaSkillAura aura, Transform transform)
        {
            if (transform == null)
            {
                return;
            }

            if (AuraDic.TryGetValue(transform, out var list))
            {
                foreach (AreaSkillAura ta in list)
                {
                    if (!ta.PreUnEffect && aura.ReleaseNode == ta.ReleaseNode && ta.BuffID == aura.BuffID &&
                        ta.AreaEffectID == aura.AreaEffectID)
                    {
                        SingletonObj<EventHub>.I.NotifyOnTimeResetAreaSkill(ta);
                        return;
                    }
                }

                AuraDic[transform].Add(aura);
            }
            else
            {
                AuraDic[transform] = new List<AreaSkillAura>() {aura};
            }

            ActiveSkill(aura);
            SingletonObj<EventHub>.I.NotifAddAreaSkill(aura);
        }

        /// <summary>
        /// The aura's list is found by its FollowTrans, so that must match the transform it was
        /// added under for the entry to be cleaned up.
        /// </summary>
        public void RemoveAreaSkill(AreaSkill skill)
        {
            if (skill is AreaSkillAura aa)
            {
                if (AuraDic.ContainsKey(skill.FollowTrans))
                {
                    AuraDic[skill.FollowTrans].Remove(aa);
                    if (AuraDic[skill.FollowTrans].Count == 0)
                    {
                        AuraDic.Remove(skill.FollowTrans);
                    }
                }
            }

            RemoveSkill(skill);
            SingletonObj<EventHub>.I.NotifyOnRemoveAreaSkill(skill);
        }

        public void AddBeam(BeamSkill beamSkill)
        {
            ActiveSkill(beamSkill);
            SingletonObj<EventHub>.I.NotifyAddBeam(beamSkill, beamSkill.Start_Trans, beamSkill.End_Trans,
                BeamSkill.UpdateType.Frame);
        }

        public void RemoveBeamSkill(BeamSkill beamSkill)
        {
            RemoveSkill(beamSkill);
            SingletonObj<EventHub>.I.NotifyRemoveBeam(beamSkill);
        }


        /// <summary>
        /// Allows at most one mark per ReleaseNode per owner; a second mark with the same node is
        /// dropped without an event.
        /// </summary>
        public void AddActorMark(ActorMark mark)
        {
            foreach (var t in mark.Owner.Marks)
            {
                if (t.ReleaseNode == mark.ReleaseNode)
                    return;
            }

            mark.Owner.AddActorMark(mark);
            SingletonObj<EventHub>.I.NotifyOnAddActorMark(mark);
        }

        public void RemoveMark(ActorMark mark)
        {
            mark.Owner.RemoveActorMark(mark);
            SingletonObj<EventHub>.I.NotifyOnRemoveActorMark(mark);
        }

        public void AddActorRaySkill(ActorRaySkill raySkill)
        {
            SingletonObj<EventHub>.I.NotifyOnAddActorRaySkill(raySkill);
        }

        public void RemoveActorRaySkill(ActorRaySkill raySkill)
        {
            SingletonObj<EventHub>.I.NotifyOnRemoveActorRaySkill(raySkill);
        }
    }
}
