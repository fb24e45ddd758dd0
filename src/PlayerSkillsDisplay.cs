/*
 * Holds the skill icons found under this object and subscribes to the EventHub's skill add, remove
 * and refresh events from Awake until OnDestroy.
 */
using UnityEngine;

namespace Dradavio
{
    public class PlayerSkillsDisplay : MonoBehaviour
    {
        private SkillIconForCombat[] SkillIcons;
        private Player Player => Player.GetPlayer();
        private void Awake()
        {
            // Without the include-inactive flag, only active child icons are collected.
            this.SkillIcons = GetComponentsInChildren<SkillIconForCombat>();
            // All icons start empty.
            foreach (var x in this.SkillIcons)
            {
                x.SetSkill(null);
            }
            SingletonObj<EventHub>.I.OnAddActorSkill += OnAddActorSkill;
            SingletonObj<EventHub>.I.OnRemoveActorSkill += OnRemoveActorSkill;
            SingletonObj<EventHub>.I.OnRefreshActorSkill += OnRefreshSkill;
        }
        public void ShowData()
        {
            for (int i = 0; i < SkillIcons.Length; ++i)
            {
                SkillIcons[i].SetSkill(null);
            }
        }
        /// <summary>
        /// Empties only the first icon that holds the removed skill.
        /// </summary>
        private void OnRemoveActorSkill(MapActorSkill skill)
        {
            foreach (var x in this.SkillIcons)
            {
                if (x.Skill == skill)
                {
                    x.SetSkill(null);
                    return;
                }
            }
        }
        /// <summary>
        /// Add and refresh events only log an error-level message and change no icon.
        /// </summary>
        private void OnAddActorSkill(MapActorSkill skill)
        {
            Debug.LogError("新技能");
        }
        private void OnRefreshSkill(MapActorSkill skill)
        {
            Debug.LogError("新技能");
        }

        private void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnAddActorSkill -= OnAddActorSkill;
            SingletonObj<EventHub>.I.OnRemoveActorSkill -= OnRemoveActorSkill;
            SingletonObj<EventHub>.I.OnRefreshActorSkill -= OnRefreshSkill;
        }
    }
}
