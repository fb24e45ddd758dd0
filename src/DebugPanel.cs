/*
 * A debug overlay whose handlers toggle player cheat flags, grant skill nodes, finish or clear
 * achievements and repeat save operations. It hides its own GameObject in Awake and, while shown,
 * refreshes an FPS readout every half second. Skill handlers read an id and an optional seed from
 * the two input fields. They hand a node from SkillNodeFactory to SkillNodeManager for the current
 * player. Achievement handlers go through AchievementManager, claiming rewards after finishing.
 */
using Dradavio;
using Dradavio.Achievement;
using System.Collections.Generic;
using UnityEngine;
using Swift;
using UnityEngine.UI;

namespace Dradavio
{
    public class DebugPanel : MonoBehaviour
    {
        [SerializeField] private Button ShowHideBtn;
        [SerializeField] private GameObject FuncBtnObj;
        [SerializeField] private Text FPSText;
        [SerializeField] private Text GameInfoText;
        [SerializeField] private InputField IDInput;
        [SerializeField] private InputField SecInput;
        [SerializeField] private Button AddSkillBtn;
        [SerializeField] private Button AddPotionBtn;
        [SerializeField] private Button LogBtn;
        [SerializeField] private Button AddDeathRingBtn;
        [SerializeField] private Button RemoveDeathRingBtn;
        [SerializeField] private Button PlayerIsGod;
        [SerializeField] private Button PlayerDamageInfinityBtn;
        [SerializeField] private Button PlayerDamage1Btn;
        [SerializeField] private Button GetNewSkillNodeBtn;
        [SerializeField] private Button RandomTest;
        [SerializeField] private Button CloseRandomNodePort;
        [SerializeField] private Button AllAchievementBtn;
        [SerializeField] private Button AchievementBtn;
        [SerializeField] private Button ResetAchievementBtn;
        [SerializeField] private Button CreatePlayerBtn;


        public bool LogInConsole = false;
        Dictionary<int, Button> SkillBtns = new Dictionary<int, Button>();

        public static DebugPanel I = null;

        /// <summary>
        /// Accumulates frame time so the FPS text changes only every 0.5 seconds.
        /// </summary>
        float elapsed = 0;
        private void Awake()
        {
            // While the object is inactive, Update doesn't run, so the FPS readout stops until the
            // panel is shown.
            gameObject.SetActive(false);
        }
        private void Update()
        {
            elapsed += Time.deltaTime;
            if (elapsed > 0.5f)
            {
                // Subtracting 0.5 instead of zeroing keeps leftover time. The shown value is this
                // frame's rate only, e.g. a 0.02 second frame shows 50.
                elapsed -= 0.5f;
                FPSText.text = ((int)(1 / Time.deltaTime)).ToString();
            }
        }

        void ClickShowHideBtn()
        {
            FuncBtnObj.SetActive(!FuncBtnObj.activeSelf);
        }

        /// <summary>
        /// Stops silently on a non-numeric id or one missing from the skill node table. A numeric
        /// SecInput is passed to CreateNode as an int seed; otherwise a fresh SRandom is used. Both
        /// paths use the player's current level count.
        /// </summary>
        void AddSkill()
        {
            int id = 0;
            if (!int.TryParse(IDInput.text, out id))
            {
                return;
            }
            if (!CsvManager.Instance.GetCsvSkillnodes().ContainsKey(id))
            {
                return;
            }
            int c = Player.GetPlayer().CurLevelCount;
            int sec = 0;
            if (int.TryParse(SecInput.text, out sec))
            {
                SkillNode node = SkillNodeFactory.I.CreateNode(id, sec, c);
                SkillNodeManager.I.GetNewSkillNode(Player.GetPlayer(), node, true);
            }
            else
            {
                SkillNode node = SkillNodeFactory.I.CreateNode(id, new Swift.SRandom(), c);
                SkillNodeManager.I.GetNewSkillNode(Player.GetPlayer(), node, true);
            }
        }

        void AddPotion()
        {

        }

        void SaveLog()
        {

        }

        void AddDeathRing()
        {

        }

        void RemoveDeathRing()
        {
        }

        /// <summary>
        /// Toggles god mode and tints the button black when on and white when off. It does nothing
        /// when no player exists.
        /// </summary>
        void PlayerIsGodMode()
        {
            Player p = Player.GetPlayer();
            if (p != null)
            {
                p.GodMode = !p.GodMode;
                PlayerIsGod.image.color = p.GodMode ? Color.black : Color.white;
            }
        }

        void CloseNodePortRandom()
        {

        }

        /// <summary>
        /// Uses the same toggle-and-tint pattern for DamageInfinity.
        /// </summary>
        private void PlayerDamageInfinity()
        {
            Player p = Player.GetPlayer();
            if (p != null)
            {
                p.DamageInfinity = !p.DamageInfinity;
                PlayerDamageInfinityBtn.image.color = p.DamageInfinity ? Color.black : Color.white;
            }
        }

        /// <summary>
        /// Uses the same toggle-and-tint pattern for Damage1.
        /// </summary>
        private void PlayerDamage1()
        {
            Player p = Player.GetPlayer();
            if (p != null)
            {
                p.Damage1 = !p.Damage1;
                PlayerDamage1Btn.image.color = p.Damage1 ? Color.black : Color.white;
            }
        }

        /// <summary>
        /// Finishes only unfinished achievements, then claims rewards once after the loop.
        /// </summary>
        void AllAchievement()
        {
            foreach (var asc in CsvManager.Instance.GetCsvAchievements())
            {
                var i = asc.Key;
                var a = AchievementManager.Instance.GetAchievement(i);
                if (!a.Finished)
                    AchievementManager.Instance.FinishAchievement(a);
            }
            AchievementManager.Instance.TryGetReward();
        }
        /// <summary>
        /// Finishes the typed achievement without checking whether it is already finished, then
        /// claims rewards. A null row for the id is skipped.
        /// </summary>
        void ClickAchievementBtn()
        {
            int id = 0;
            if (int.TryParse(IDInput.text, out id))
            {
                var acr = CsvManager.Instance.GetCsvAchievement(id);
                if (acr != null)
                {
                    var a = AchievementManager.Instance.GetAchievement(acr.id);
                    AchievementManager.Instance.FinishAchievement(a);
                    AchievementManager.Instance.TryGetReward();
                }
            }
        }
        /// <summary>
        /// Clears only finished achievements and claims no rewards afterward.
        /// </summary>
        void ClickResetAchievementBtn()
        {
            foreach (KeyValuePair<int, Dradavio.CsvAchievement> p in CsvManager.Instance.GetCsvAchievements())
            {
                int id = p.Key;
                var a = AchievementManager.Instance.GetAchievement(id);
                if (a.Finished)
                    AchievementManager.Instance.ClearAchievement(a);
            }
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// Picks a random non-Brain skill node id with a fresh SRandom. It then builds the node
        /// with the player's own SRandom and level count.
        /// </summary>
        void GetNewSkillNode()
        {
            var csvsk = CsvManager.Instance.GetCsvSkillnodes();
            int id = csvsk.GetRamdomElemWithFilter(kv => kv.Value.node_big_type != SkillBigNodeType.Brain, new Swift.SRandom()).Key;
            var p = Player.GetPlayer();
            int c = p.CurLevelCount;
            SkillNode node = SkillNodeFactory.I.CreateNode<SkillNode>(id, p.SRandom, c);
            SkillNodeManager.I.GetNewSkillNode(p, node, true);
        }

        /// <summary>
        /// Records and then recovers the player save 100 times in a row. It returns early when no
        /// player exists.
        /// </summary>
        void ClickRandomTest()
        {
            var p = Player.GetPlayer();
            if (p == null)
            {
                return;
            }
            for (int i = 0; i < 100; i++)
            {
                GameSaveManager.Instance.RecordPlayer();
                GameSaveManager.Instance.RecoverPlayer();
            }
        }
    }
}
