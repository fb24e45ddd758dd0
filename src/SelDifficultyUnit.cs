/*
 * Shows one difficulty or map choice in a selection list. SetMap stores the CsvDifficulty row,
 * takes DID from its tid and loads its icon. The caller sets the locked state, the endless and fun
 * markers and the selection separately. Clicks on either the unlocked or the locked icon are
 * reported through Action_OnClickUnitBtn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class SelDifficultyUnit : UIContent
    {
        [SerializeField]
        protected Animator Ani;
        [SerializeField]
        protected GameObject UnlockedObj;
        [SerializeField]
        protected GameObject LockedObj;
        [SerializeField]
        protected Image IconImg;
        [SerializeField]
        private Button IconBtn;
        [SerializeField]
        private Button LockedIconBtn;
        [SerializeField]
        private GameObject EndlessSignObj;
        [SerializeField]
        private GameObject FunSignObj;
        private bool curSelected;
        public System.Action<SelDifficultyUnit> Action_OnClickUnitBtn;

        protected override void Awake()
        {
            base.Awake();
            IconBtn.AddClickOp(OnClickUnitBtn);
            // The locked icon is wired to the same handler, so a locked entry still reports
            // clicks.
            LockedIconBtn.AddClickOp(OnClickUnitBtn);
        }

        public int DID { get; private set; }

        public CsvDifficulty CsvDifficulty { get; private set; }

        public void SetMap(CsvDifficulty csv)
        {
            this.CsvDifficulty = csv;
            DID = csv.tid;
            IconImg.sprite = AssetManager.LoadMapIcon(csv.icon, gameObject);
        }

        public void SetUnlocked(bool b)
        {
            UnlockedObj.SetActive(b);
            LockedObj.SetActive(!b);
        }

        public void SetEndless(bool b)
        {
            EndlessSignObj.SetActive(b);
        }

        public void SetFun(bool b)
        {
            FunSignObj.SetActive(b);
        }

        /// <summary>
        /// Like the character card, "unselected" fires only when the unit was selected before. No
        /// trigger is reset, so an opposite trigger that has not been used yet stays pending.
        /// </summary>
        public void SetSelected(bool b)
        {
            if (b)
            {
                Ani.SetTrigger("selected");
            }
            else if (curSelected && !b)
            {
                Ani.SetTrigger("unselected");
            }

            curSelected = b;
        }

        private void OnClickUnitBtn()
        {
            Action_OnClickUnitBtn?.Invoke(this);
        }
    }
}
