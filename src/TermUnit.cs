/*
 * Shows a term's name as a selectable button. A click reports this unit through
 * Action_OnClickUnitBtn, and SetSelected toggles the selection marker and swaps the name between
 * the two serialized colours.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class TermUnit : UIContent
    {
        [SerializeField]
        private Text TermNameText;
        [SerializeField]
        private GameObject SelectedObj;

        [SerializeField]
        private Button UnitBtn;

        protected override void Awake()
        {
            base.Awake();
            UnitBtn.AddClickOp(OnClickUnitBtn);
        }

        public Button GetBtn()
        {
            return UnitBtn;
        }
        public CsvTerm Term { get; private set; }
        public void Show(CsvTerm term)
        {
            // Kept so click listeners can read which term the clicked unit shows.
            Term = term;
            TermNameText.text = Term.name;
        }

        public Action<TermUnit> Action_OnClickUnitBtn;

        private void OnClickUnitBtn()
        {
            Action_OnClickUnitBtn?.Invoke(this);
        }

        [SerializeField]
        private Color SelectedColor;
        [SerializeField]
        private Color UnselectedColor;

        public void SetSelected(bool v)
        {
            SelectedObj.SetActive(v);
            TermNameText.color = v ? SelectedColor : UnselectedColor;
        }
    }
}
