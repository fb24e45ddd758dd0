/*
 * Renders one leaderboard row. SetIndex fixes the row's position, then SetInfo fills the row with
 * a rank, name and score, or HideInfo blanks it. The background is either an odd/even stripe
 * chosen by index or a self highlight that replaces the stripe on the local player's row. Ranks 1
 * to 3 use their own text and a medal object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class LeaderboardUnit : UIContent
    {
        [SerializeField] private GameObject ContentObj;

        [SerializeField] private GameObject SelfBgObj;
        [SerializeField] private GameObject OddBgObj;
        [SerializeField] private GameObject EvenBgObj;

        [SerializeField] private Text EliteRankText;
        [SerializeField] private Text RankText;
        [SerializeField] private GameObject Rank1Obj;
        [SerializeField] private GameObject Rank2Obj;
        [SerializeField] private GameObject Rank3Obj;
        [SerializeField] private GameObject SelfRankSignObj;
        [SerializeField] private Text NameText;
        [SerializeField] private Text ScoreText;

        /// <summary>
        /// Set by SetIndex and read by SetBgByIndex. It defaults to 0, so a row never given an
        /// index gets the first-row background.
        /// </summary>
        private int m_Index;

        protected override void Awake()
        {
            base.Awake();
        }

        public void SetIndex(int i)
        {
            m_Index = i;
        }

        public void HideInfo()
        {
            // Turns off any self highlight left by an earlier SetInfo before the content is
            // hidden.
            SetBgByIndex();

            ContentObj.SetActive(false);
        }

        public void SetInfo(int rank, string pname, int score, bool self)
        {
            ContentObj.SetActive(true);
            SetRank(rank);
            // SetSelf runs after SetRank and picks the background. Rows that are not the player's
            // fall back to the index stripe.
            SetSelf(self);
            NameText.text = pname;
            ScoreText.text = score.ToString();
        }

        private void SetSelf(bool self)
        {
            SelfBgObj.SetActive(self);
            if (self)
            {
                OddBgObj.SetActive(false);
                EvenBgObj.SetActive(false);
            }
            else
            {
                SetBgByIndex();
            }

            SelfRankSignObj.SetActive(self);
        }

        private void SetBgByIndex()
        {
            // Index 0 gives isOdd true, so the first row uses OddBgObj and index 1 uses EvenBgObj.
            bool isOdd = (m_Index % 2) == 0;//从0开始

            OddBgObj.SetActive(isOdd);
            EvenBgObj.SetActive(!isOdd);

            SelfBgObj.SetActive(false);
        }

        private void SetRank(int i)
        {
            // Example: rank 2 shows EliteRankText "2" and only Rank2Obj. Rank 0, negative ranks
            // and ranks from 4 up show RankText with every medal hidden.
            if (i <= 3 && i >= 1)//不包括0
            {
                EliteRankText.gameObject.SetActive(true);
                EliteRankText.text = i.ToString();

                RankText.gameObject.SetActive(false);

                Rank1Obj.SetActive(i == 1);
                Rank2Obj.SetActive(i == 2);
                Rank3Obj.SetActive(i == 3);
            }
            else
            {
                EliteRankText.gameObject.SetActive(false);

                RankText.gameObject.SetActive(true);
                RankText.text = i.ToString();

                Rank1Obj.SetActive(false);
                Rank2Obj.SetActive(false);
                Rank3Obj.SetActive(false);
            }
        }
    }
}
