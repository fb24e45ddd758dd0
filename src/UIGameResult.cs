/*
 * Shows the end-of-battle result, opens the summary screen, then closes. ShowWin stops the battle
 * music, shows the win or lose content, plays the matching sound and blocks input. The hint, and
 * with it input, is enabled either by ShowHintObj or by a three-second coroutine. The first
 * accepted key press or background click hides the titles, closes this UI and opens the summary.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UIGameResult:UIMain
    {
        [SerializeField] private ParticleSystemRenderer PSR;
        [SerializeField] private Canvas UponParticle;
        [SerializeField] private GameObject WinTitleObj;
        [SerializeField] private GameObject LoseTitleObj;
        [SerializeField] private GameObject WinTopLightObj;
        [SerializeField] private GameObject LoseTopLightObj;
        [SerializeField] private GameObject HintObj;
        [SerializeField] private GameObject WinObj;
        [SerializeField] private GameObject LoseObj;
        [SerializeField] private Button BgBtn;
        [SerializeField] private AutoSoundEffectPlayer WinPlayer;
        [SerializeField] private AutoSoundEffectPlayer LosePlayer;
        
        protected override void Awake()
        {
            base.Awake();
            AddAnykeyButtonOp(OnAnykeyButtonInput);
            BgBtn.AddClickOp(OnAnykeyButtonInput);
        }

        /// <summary>
        /// Each frame the particle renderer sorts one above this canvas and the UponParticle canvas
        /// two above, so the particles draw between the two.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            PSR.sortingOrder = this.m_canvas.sortingOrder + 1;
            UponParticle.sortingOrder = this.m_canvas.sortingOrder + 2;
        }

        /// <summary>
        /// Both win and lose titles and top lights are switched on here; only WinObj and LoseObj
        /// depend on win. If autoShowHintObj is false, input stays blocked until ShowHintObj is
        /// called.
        /// </summary>
        public void ShowWin(bool win, bool autoShowHintObj)
        {
            SoundManager.Instance.StopBattleBgm();
            WinObj.SetActive(win);
            LoseObj.SetActive(!win);
            WinTitleObj.SetActive(true);
            LoseTitleObj.SetActive(true);
            WinTopLightObj.SetActive(true);
            LoseTopLightObj.SetActive(true);
            (win ? WinPlayer : LosePlayer).Play();
            inputValid = false;
            HintObj.SetActive(false);
            if (autoShowHintObj)
            {
                StartCoroutine(WaitAniToInput());
            }
        }

        public void ShowHintObj()
        {
            inputValid = true;
            HintObj.SetActive(true);
        }

        private bool inputValid = false;

        private IEnumerator WaitAniToInput()
        {
            inputValid = false;
            // WaitForSeconds uses scaled time, so a zero time scale delays the hint indefinitely.
            yield return new WaitForSeconds(3);
            ShowHintObj();
        }

        private void OnAnykeyButtonInput()
        {
            if (!inputValid)
            {
                return;
            }

            // Input is cleared before closing so a second press in the same frame cannot open the
            // summary twice.
            inputValid = false;
            WinTitleObj.SetActive(false);
            LoseTitleObj.SetActive(false);
            WinTopLightObj.SetActive(false);
            LoseTopLightObj.SetActive(false);
            HintObj.SetActive(false);
            CloseUI();
            
            UIManager.Instance.ShowUIContent<UISummary>("UISummary", UILayerType.General).ShowUI();
        }

        /// <summary>
        /// Stops both sound players, so the result sound does not keep playing after any close.
        /// </summary>
        public override void CloseUI()
        {
            base.CloseUI();
            WinPlayer.Stop();
            LosePlayer.Stop();
        }
    }
}
