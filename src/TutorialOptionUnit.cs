/*
 * A selectable tutorial entry. SetTutorial stores the tutorial row and writes its name to both the
 * selected and unselected labels. SetSelected shows one of the two objects and hides the other. A
 * button click is passed on, with this unit, to whatever was assigned to Action_OnClickUnitBtn.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static UIExt;

namespace Dradavio
{
    public class TutorialOptionUnit : UIContent
    {
        [SerializeField] Button UnitBtn;

        [SerializeField] GameObject SelectedObj;
        [SerializeField] Text SelectedText;
        [SerializeField] GameObject UnselectedObj;
        [SerializeField] Text UnselectedText;

        public CsvTutorial Csv { get; private set; }
        public int TID { get; private set; }

        public Action<TutorialOptionUnit> Action_OnClickUnitBtn;

        protected override void Awake()
        {
            base.Awake();
            UnitBtn.AddClickOp(OnClickUnitBtn, true);
        }

        /// <summary>
        /// Runs Refresh whenever the base class redisplays translatable text. Refresh does nothing
        /// until SetTutorial has stored a row.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            Refresh();
        }

        public void SetTutorial(CsvTutorial csv)
        {
            Csv = csv;
            TID = csv.id;
            SelectedText.text = UnselectedText.text = csv.name;
        }

        void OnClickUnitBtn() => Action_OnClickUnitBtn?.Invoke(this);

        public void SetSelected(bool v)
        {
            SelectedObj.SetActive(v);
            UnselectedObj.SetActive(!v);
        }

        public void Refresh()
        {
            if (Csv == null) return;

            SelectedText.text = UnselectedText.text = Csv.name;

        }
    }
}
