/*
 * Shows a character's detail panel: model, health and shell icons, move speed, description, talent
 * skill descriptions, and a difficulty description. ShowUI(cid) fills everything from the CSV
 * tables. The icons are pooled in hpShells and grown on demand, so repeated calls reuse the
 * earlier objects.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UIDailyChallengeDetail : UIMain
    {
        [SerializeField] private SelCharacterUnit SelCharacterUnit;
        [SerializeField] private Transform CharacterHPTrans;
        [SerializeField] private Text CharacterNameText;
        [SerializeField] private Text CharacterMoveSpeedText;
        [SerializeField] private Text CharacterDescText;
        [SerializeField] private Text CharacterFeatureText;
        [SerializeField] private Text DifficultyFeatureText;
        [SerializeField] private GeneralBottomBtns GeneralBottomBtns;

        /// <summary>
        /// This pool only grows; icons beyond the current character's total are hidden rather than
        /// destroyed.
        /// </summary>
        private List<CharacterHpShell> hpShells = new List<CharacterHpShell>();
        
        private StringBuilder sb = new StringBuilder();

        protected override void Awake()
        {
            base.Awake();
            GeneralBottomBtns.Show((BottomBtnType.Return, OnClickReturn));
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickReturn);
        }

        public void ShowUI(int cid)
        {
            var ccsv = CsvManager.Instance.GetCsvCharacter(cid);
            SelCharacterUnit.SetCharacter(ccsv, true);
            SelCharacterUnit.PlayIdle();

            var acsv = CsvManager.Instance.GetCsvActor(ccsv.actorid);
            // For example, an actor with 3 hp and 2 shell needs 5 icons: the first three show
            // health, the last two show shell, and any extra pooled icons are deactivated.
            while (hpShells.Count < acsv.hp + acsv.shell)
            {
                hpShells.Add(AssetManager.LoadUIPrefabs<CharacterHpShell>(nameof(CharacterHpShell), true, CharacterHPTrans));
            }

            for (int i = 0; i < hpShells.Count; i++)
            {
                var hpShell = hpShells[i];
                var valid = i < acsv.hp + acsv.shell;
                hpShell.gameObject.SetActive(valid);
                if (valid)
                {
                    if (i < acsv.hp)
                    {
                        hpShell.ShowHp();
                    }
                    else
                    {
                        hpShell.ShowShell();
                    }
                }
            }

            ShowCharecterTextContent(ccsv, acsv);
        }

        private void ShowCharecterTextContent(CsvCharacter ccsv, CsvActor acsv)
        {
            CharacterNameText.text = ccsv.name;
            CharacterMoveSpeedText.text = acsv.move_speed.ToString();
            CharacterDescText.text = ccsv.desc;

            sb.Clear();
            // Writes one line per talent skill, in the order they appear in TalentSkills.
            foreach (var id in ccsv.TalentSkills)
            {
                var sCsv = CsvManager.Instance.GetCsvCharacterSkill(id);
                sb.AppendLine($"{sCsv.desc}");
            }
            CharacterFeatureText.text = sb.ToString();
            
            sb.Clear();
            // Always shows the difficulty row with id 6, whatever character is passed in.
            DifficultyFeatureText.text = CsvManager.Instance.GetCsvDifficulty(6).desc;
        }

        private void OnClickReturn()
        {
            CloseUI();
        }
    }
}
