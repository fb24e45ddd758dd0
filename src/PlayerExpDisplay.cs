/*
 * Shows the player's level, an experience bar and an "exp/threshold" text. It redraws everything
 * through ShowData whenever the EventHub reports gained experience or any actor's level-up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class PlayerExpDisplay : MonoBehaviour
    {
        [SerializeField] private Image ExpImg;
        [SerializeField] private Text LevelText;
        [SerializeField] private Text ExpText;
        [SerializeField] private GameObject LevelMaxObj;

        private PlayerManager PM;

        private void Awake()
        {
            SingletonObj<EventHub>.I.OnPlayerGetExp += OnPlayerGetExp;
            SingletonObj<EventHub>.I.OnActorLevelUp += OnActorLevelUp;
            PM = GameCore.I.Get<PlayerManager>();
        }
        public void ShowData()
        {
            Player player = Player.GetPlayer();
            LevelText.text = player.Level.ToString();
            // At max level the bar is full and the numeric text is hidden.
            bool isMax = PM.CheckLevelMax();
            LevelMaxObj.SetActive(isMax);
            ExpText.gameObject.SetActive(!isMax);
            if (isMax)
            {
                ExpImg.fillAmount = 1;
            }
            else
            {
                // Reads the thresholds of the previous and current levels, so the table needs a
                // row for player.Level - 1, including level 0 at level 1.
                int lastLvExp = CsvManager.Instance.GetLvExp(player.Level - 1).exp;
                int maxLvExp = CsvManager.Instance.GetLvExp(player.Level).exp;
                ExpText.text = $"{player.Exp}/{maxLvExp}";
                // The fill measures progress within the level: thresholds of 100 and 250 with 175
                // exp give 75 / 150 = 0.5. The text shows the total exp instead.
                ExpImg.fillAmount = (float)(player.Exp - lastLvExp) / (float)(maxLvExp - lastLvExp);
            }
        }
        private void OnPlayerGetExp(int num)
        {
            this.ShowData();
        }
        private void OnActorLevelUp(Actor actor, int lv)
        {
            this.ShowData();
        }
        private void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnPlayerGetExp -= OnPlayerGetExp;
            SingletonObj<EventHub>.I.OnActorLevelUp -= OnActorLevelUp;
        }
    }
}
