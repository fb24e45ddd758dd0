/*
 * Shows one combat skill slot and keeps it in step with skill events from EventHub. Handlers are
 * added in Awake and removed in OnDestroy. Each handler first checks that the event's skill is the
 * one set by SetSkill. Cooldown is drawn as CooldownImg's fill amount, tweened linearly down to 0.
 * Game freeze stops that tween, and unfreeze rebuilds it from the fill that remains. Charge skills
 * also show their energy as "current/max".
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Dradavio
{
    public class SkillIconForCombat : UIContent
    {
        private Tween currentTweenAni = null;
        [SerializeField]
        private Image SkillImg;
        [SerializeField]
        private Text LvText;
        [SerializeField]
        private Image CooldownImg;
        [SerializeField]
        private GameObject EffectingObj;
        [SerializeField]
        private Animator EffectingAni;
        [SerializeField]
        private Animator ReadyAni;
        [SerializeField]
        private GameObject LayerObj;
        [SerializeField]
        private Text LayerText;
        /// <summary>
        /// Full cooldown length from the last CooldownStart for this slot, used to turn a remaining
        /// time into a fill ratio.
        /// </summary>
        private float CD;
        /// <summary>
        /// Keeps the last non-null skill so the error log in OnGameFreeze can still name it after
        /// the slot is cleared.
        /// </summary>
        private MapActorSkill debugSkill;

        public MapActorSkill Skill { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            EventHub.I.OnActorSkillCooldownStart += CooldownStart;
            EventHub.I.OnActorSkillCooldownEnd += CooldownEnd;
            EventHub.I.OnActorSkillLevelUP += ShowSkill;
            EventHub.I.OnActorSkillExcuted += OnActorSkillExcuted;
            EventHub.I.OnActorSkillEffectStart += OnActorSkillEffectStart;
            EventHub.I.OnActorSkillEffectEnd += OnActorSkillEffectEnd;
            EventHub.I.OnActorSkillEffect += OnSkillEffect;
            EventHub.I.OnSkillEnergyChange += OnSkillEnergyChange;
            EventHub.I.OnGameFreeze += OnGameFreeze;
            AnimatorStateBehaviour.Regist(ReadyAni, AnimatorStateBehaviour.StateType.OnStateExit, OnReadyAniEnd);
        }

        /// <summary>
        /// Any running cooldown tween is stopped and the fill cleared before the new skill is
        /// shown. A null skill hides the icon, level and cooldown parts.
        /// </summary>
        public void SetSkill(MapActorSkill skill)
        {
            if (currentTweenAni != null)
            {
                currentTweenAni.Kill();
                currentTweenAni = null;
            }
            Skill = skill;
            if(skill != null)
            {
                debugSkill = Skill;
            }
            CooldownImg.fillAmount = 0;
            SkillImg.gameObject.SetActive(skill != null);
            LvText.gameObject.SetActive(skill != null);
            CooldownImg.gameObject.SetActive(skill != null);
            EffectingObj.gameObject.SetActive(false);
            LayerObj.gameObject.SetActive(false);
            if (skill != null)
            {
                ShowSkill(skill);
            }
        }

        private void ShowSkill(Skill skill)
        {
            if (skill != Skill) { return; }
            // The remaining cooldown is drawn against CD, the full length from the last
            // CooldownStart.
            if (skill is ICooldown co && co.CurCD > 0)
            {
                StartCooldownAni(CD, co.CurCD);
            }
            if (skill is IEnable enable)
            {
                EffectingObj.SetActive(enable.CurEnable);
            }
            if (skill is ICharge charge)
            {
                LayerObj.SetActive(true);
                ShowLayer(charge.CurEnergy, charge.MaxEnergy);
            }
        }

        public void CooldownStart(MapActorSkill skill, float cd)
        {
            if (skill != Skill) { return; }
            CD = cd;
            StartCooldownAni(CD);
        }

        /// <summary>
        /// When cooldown ends, the tween stops, the fill clears and the ready animation object is
        /// shown; OnReadyAniEnd hides it again when its state exits.
        /// </summary>
        private void CooldownEnd(ICooldown skill)
        {
            if (skill != Skill) { return; }
            currentTweenAni?.Kill();
            currentTweenAni = null;
            ReadyAni.gameObject.SetActive(true);
            CooldownImg.fillAmount = 0;
        }

        /// <summary>
        /// Fill starts at cur / t and falls to 0 over cur seconds. With no cur the full time is
        /// used, so the fill starts at 1. Example: t 10, cur 4 gives fill 0.4, which empties in 4
        /// s.
        /// </summary>
        private void StartCooldownAni(float t, float? cur = null)
        {
            if (Skill is ICooldown)
            {
                cur = cur ?? t;
                CooldownImg.fillAmount = cur.Value / t;
                currentTweenAni = CooldownImg.DOFillAmount(0, cur.Value).SetEase(Ease.Linear);
            }
        }

        private void OnActorSkillExcuted(MapActorSkill skill)
        {
            if (skill != Skill) { return; }
            // A full fill covers the icon once the skill is used, until a cooldown tween drains
            // it.
            CooldownImg.fillAmount = 1;
        }

        private void OnActorSkillEffectStart(MapActorSkill skill)
        {
            if (skill != Skill) { return; }
            EffectingObj.SetActive(true);
        }

        private void OnActorSkillEffectEnd(MapActorSkill skill)
        {
            if (skill != Skill) { return; }
            EffectingObj.SetActive(false);
        }

        private void OnReadyAniEnd(AnimatorStateInfo stateInfo, int layerIndex)
        {
            ReadyAni.gameObject.SetActive(false);
        }

        private void OnGameFreeze(bool b)
        {
            EffectingAni.speed = b ? 0 : 1;
            ReadyAni.speed = b ? 0 : 1;
            // The tween is killed rather than paused, so the fill stays where it stopped and the
            // unfreeze branch rebuilds it.
            if (b)
            {
                if (currentTweenAni != null)
                {
                    currentTweenAni.Kill();
                    currentTweenAni = null;
                }
            }
            else
            {
                if (Skill == null && CooldownImg.fillAmount != 0)
                {
                    Debug.LogError($"{debugSkill} is removed but cooldown image fill amount didn't set to 0");
                }
                if (CooldownImg.fillAmount > 0)
                {
                    // The remaining time comes from the fill left. Example: CD 10 with fill 0.3
                    // resumes with 3 s to go.
                    StartCooldownAni(CD, CD * CooldownImg.fillAmount);
                }
            }
        }

        private void OnSkillEffect(Skill s, bool b)
        {
            if (s != Skill) { return; }
            if (s is IEnable eb)
            {
                EffectingObj.SetActive(eb.CurEnable);
            }
            // When the event's flag is false, the cooldown tween stops and a cooldown skill is
            // shown fully covered.
            if (!b)
            {
                if (currentTweenAni != null)
                {
                    currentTweenAni.Kill();
                    currentTweenAni = null;
                }
                if (s is ICooldown)
                {
                    CooldownImg.fillAmount = 1;
                }
            }
        }

        private void OnSkillEnergyChange(ICharge skill, bool add, int value)
        {
            if (Skill != skill) { return; }
            ShowLayer(skill.CurEnergy, skill.MaxEnergy);
        }

        private void ShowLayer(int cur, int max)
        {
            // For example, current 2 and max 5 display as "2/5".
            LayerText.text = $"{cur}/{max}";
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventHub.I.OnActorSkillCooldownStart -= CooldownStart;
            EventHub.I.OnActorSkillCooldownEnd -= CooldownEnd;
            EventHub.I.OnActorSkillLevelUP -= ShowSkill;
            EventHub.I.OnActorSkillExcuted -= OnActorSkillExcuted;
            EventHub.I.OnActorSkillEffectStart -= OnActorSkillEffectStart;
            EventHub.I.OnActorSkillEffectEnd -= OnActorSkillEffectEnd;
            EventHub.I.OnActorSkillEffect -= OnSkillEffect;
            EventHub.I.OnSkillEnergyChange -= OnSkillEnergyChange;
            EventHub.I.OnGameFreeze -= OnGameFreeze;
        }
    }
}
