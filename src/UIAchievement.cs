/*
 * Shows achievements. AchievementIcon draws one achievement's icon, a locked look and a selection
 * frame, and reports clicks on either of its two buttons to a single listener. AchievementInfoUnit
 * fills an icon with the name, description and reward text of one achievement record, and locks
 * the icon while that achievement is not finished.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

namespace Dradavio
{
    public class AchievementIcon : UIContent
    {
        [SerializeField]
        private Image IconImg;
        [SerializeField]
        private Image LockedIconImg;
        [SerializeField]
        private GameObject LockedObj;
        [SerializeField]
        private GameObject SelectedFrame;
        [SerializeField]
        private Button IconBtn;
        [SerializeField]
        private Button LockedIconBtn;

        public CsvAchievement Csv { get; private set; }
        private Highlightable Highlightable;

        /// <summary>
        /// The highlight helper is created here and again on demand in UpdateHighlight, so
        /// highlighting works even if UpdateHighlight runs before Awake.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            MakeSureHighlight();
            IconBtn.AddClickOp(OnClickIconBtn);
            LockedIconBtn.AddClickOp(OnClickIconBtn);
        }
        
        public System.Action<AchievementIcon> Action_OnClickIconBtn;

        /// <summary>
        /// The sprite arrives later through the async callback, so IconImg keeps its current sprite
        /// until the load completes.
        /// </summary>
        public void SetAchievement(CsvAchievement csv)
        {
            Csv = csv;
            AssetManager.LoadAchievementIconAsync(csv.icon, gameObject, (s) =>
            {
                IconImg.sprite = s;
            });
        }

        private void MakeSureHighlight()
        {
            if (Highlightable == null)
            {
                Highlightable = this.SetHighlightSignObj(SelectedFrame);
            }
        }

        public void UpdateHighlight(bool v)
        {
            MakeSureHighlight();
            this.Highlightable.UpdateHighlight(v);
        }

        /// <summary>
        /// Locked and unlocked visuals exclude each other: true shows LockedObj and hides the icon
        /// image, and false does the reverse.
        /// </summary>
        public void SetLocked(bool b)
        {
            LockedObj.SetActive(b);
            IconImg.gameObject.SetActive(!b);
        }

        private void OnClickIconBtn()
        {
            Action_OnClickIconBtn?.Invoke(this);
        }
    }
    
    public class AchievementInfoUnit : UIContent
    {
        [SerializeField]
        private AchievementIcon Icon;

        [SerializeField]
        private Text AchievementNameText;
        [SerializeField]
        private Text AchievementDescText;
        [SerializeField]
        private Text RewardNameText;
        [SerializeField]
        private MoreHint MoreHint;
        
        StringBuilder SB = new StringBuilder();
        
        public void ShowData(CsvAchievement csv)
        {
            Icon.SetAchievement(csv);
            Icon.SetLocked(!Achievement.AchievementManager.Instance.GetAchievement(csv.id).Finished);
            AchievementNameText.text = csv.name;
            AchievementDescText.text = csv.desc;

            // The builder is reused between calls, so it is cleared first. Each reward name goes
            // on its own line, which leaves a trailing line break.
            SB.Clear();
            foreach (var rewardID in csv.rewards)
            {
                var csvReward = CsvManager.Instance.GetCsvAchievementReward(rewardID);
                SB.AppendLine(csvReward.rewardname);
            }
            RewardNameText.text = SB.ToString();
        }
    }
}
