/*
 * Drives one selectable brain icon in a list. A click reports the icon's index through
 * Action_OnClickBrainIcon. Highlight changes swap the selected and unselected visuals. While
 * selected, the icon shows how many child slots its brain node uses against the player's limit for
 * that node. The count refreshes when the icon becomes selected and whenever the shared event hub
 * reports a connect or disconnect, so SetIndex and ShowData should run before those events matter.
 * Hub handlers are added in Awake and removed in OnDestroy.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class BrainPageIcon : UIContent
    {
        [SerializeField] private GameObject SelectedObj;
        [SerializeField] private GameObject UnselectedObj;
        [SerializeField] private Button IconBtn;
        [SerializeField] private Text ConnectedNodeText;
        [SerializeField] private Animation Ani;
        private Highlightable Highlightable;
        private int Index;
        private BrainNode BrainNode;
        public Action<int> Action_OnClickBrainIcon;
        private bool Selected;
        protected override void Awake()
        {
            base.Awake();
            MakeSureHighlight();
            IconBtn.AddClickOp(ClickIconBtn);
            SingletonObj<EventHub>.I.OnConnectToBrain += OnConnectToBrain;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain += OnDisconnectFromBrain;
        }

        public void SetIndex(int i)
        {
            Index = i;
        }
        
        public void ShowData(BrainNode brain)
        {
            BrainNode = brain;
        }

        void ClickIconBtn()
        {
            Action_OnClickBrainIcon?.Invoke(Index);
        }

        /// <summary>
        /// Registers the highlight listener only once and on demand, so UpdateHighlight also works
        /// if it runs before Awake.
        /// </summary>
        void MakeSureHighlight()
        {
            if (Highlightable == null)
            {
                Highlightable = this.AddHighlightListener(b =>
                {
                    SelectedObj.SetActive(b);
                    UnselectedObj.SetActive(!b);
                });
            }
        }

        public void UpdateHighlight(bool b)
        {
            MakeSureHighlight();
            Selected = b;
            Highlightable.UpdateHighlight(b);
            if (b) UpdateBrainNodeCount();
        }

        private void OnDisconnectFromBrain(Actor a, SkillNode node, BrainNode brain)
        {
            UpdateBrainNodeCount();
        }

        private void OnConnectToBrain(Actor a, SkillNode node)
        {
            UpdateBrainNodeCount();
        }

        /// <summary>
        /// Does nothing when no node was given, the icon is not selected, or it is inactive in the
        /// hierarchy. Otherwise the text reads "used/limit", from ChildNodeCapacity(false) over the
        /// player's limit for this node.
        /// </summary>
        void UpdateBrainNodeCount()
        {
            if (BrainNode == null) return;
            if (!Selected) return;
            if (!gameObject.activeInHierarchy) return;
            ConnectedNodeText.text = $"{BrainNode.ChildNodeCapacity(false)}/{Player.GetPlayer().GetBrainNodeLimit(BrainNode)}";
        }

        public void PlayLimitAni()
        {
            Ani.Play();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnConnectToBrain -= OnConnectToBrain;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain -= OnDisconnectFromBrain;
        }
    }
}
