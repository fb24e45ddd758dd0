/*
 * Represents one brain node on the UI map. It stores the BrainNode it is given, positions itself
 * by anchored position, passes button clicks to whatever Action_OnClickBrainBtn holds, and shows
 * selection through a Highlightable built on HighlightObj. As an IConnectedByLine it offers only a
 * start anchor, so lines can start at it but its EndPos is null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static Dradavio.UISkillWorkshopUtils;

namespace Dradavio
{
    public class BrainNodeUnit : MonoBehaviour, IConnectedByLine
    {
        [SerializeField] Transform StartPosTrans;
        [SerializeField] GameObject HighlightObj;
        [SerializeField] Button BrainBtn;

        Highlightable Highlightable;
        NodeSelState State;
        public Action<BrainNodeUnit> Action_OnClickBrainBtn;

        public Transform StartPos => StartPosTrans;
        public Transform EndPos => null;

        private void Awake()
        {
            BrainBtn.AddClickOp(OnClickBrainBtn, false);

            MakeSureHighlightable();
        }

        public BrainNode BrainNode { get; private set; }
        public void ShowData(BrainNode brain)
        {
            BrainNode = brain;
        }

        public void SetPosition(float x, float y)
        {
            (transform as RectTransform).anchoredPosition = new Vector2(x, y);
        }

        /// <summary>
        /// Creates the Highlightable only once. Both Awake and SetSelState call this, so
        /// SetSelState still works if it runs before Awake, for example while the object is
        /// inactive.
        /// </summary>
        void MakeSureHighlightable()
        {
            if (Highlightable == null)
            {
                Highlightable = this.SetHighlightSignObj(HighlightObj);
            }
        }

        public void SetSelState(NodeSelState state)
        {
            State = state;
            MakeSureHighlightable();
            // Only Selected turns the highlight on; every other NodeSelState clears it.
            Highlightable.UpdateHighlight(State == NodeSelState.Selected);
        }

        void OnClickBrainBtn()
        {
            Action_OnClickBrainBtn?.Invoke(this);
        }
    }

}
