/*
 * Shows one chargeable skill as its icon, its current energy count and a mask filled by the
 * missing share of energy. It follows charge and activation events from EventHub for its own node
 * only. While the "active" animation plays, the mask is held until the animator's state-exit
 * callback recomputes it from the node.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class BladderCounterIcon : UIContent
    {
        [SerializeField]
        private Image ImgSkillIcon;

        [SerializeField]
        private Image ImgSkillMask;

        [SerializeField]
        private Text TxtCurCount;

        [SerializeField]
        private Animator Animator;

        bool OnActiveState;

        ICharge Node;

        protected override void Awake()
        {
            base.Awake();
            SingletonObj<EventHub>.I.OnSkillChargeChange += OnSkillChargeChange;
            SingletonObj<EventHub>.I.OnSkillNodeActivate += OnSkillNodeActivate;

            // The active flag is cleared first so that later charge updates move the mask again.
            AnimatorStateBehaviour.Regist(Animator, AnimatorStateBehaviour.StateType.OnStateExit, (a, i) =>
            {
                OnActiveState = false;
                if (Node != null)
                    ImgSkillMask.fillAmount = 1 - (float)Node.CurEnergy / (float)Node.MaxEnergy;
            });
        }

        private void OnSkillNodeActivate(SkillNode node)
        {
            if (node != Node)
                return;

            // Events for hidden icons are ignored, and SetSkill refreshes the values when the icon
            // is shown again.
            if (!gameObject.activeInHierarchy)
                return;

            OnActiveState = true;
            Animator.SetTrigger("active");
        }

        private void OnSkillChargeChange(ICharge node, bool add)
        {
            if (node != Node)
                return;

            if (!gameObject.activeInHierarchy)
                return;

            SetValue(node.CurEnergy, node.MaxEnergy);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnSkillChargeChange -= OnSkillChargeChange;
            SingletonObj<EventHub>.I.OnSkillNodeActivate -= OnSkillNodeActivate;
        }

        public void SetSkill(ICharge node)
        {
            gameObject.SetActive(true);
            Node = node;
            // The node must also be a SkillNode, because the result of the cast is dereferenced
            // for its icon.
            ImgSkillIcon.sprite = AssetManager.LoadSkillIcon((node as SkillNode).CsvSkillNode.icon, gameObject);
            SetValue(node.CurEnergy, node.MaxEnergy);
        }

        void SetValue(int cur, int max)
        {
            // The mask covers the missing share: cur 2 of max 5 gives a fill of 1 - 0.4 = 0.6.
            if (!OnActiveState)
                ImgSkillMask.fillAmount = 1 - (float)cur / (float)max;

            TxtCurCount.text = cur.ToString();
        }
    }
}
