/*
 * Holds level data and localized text rows. CsvLevel lazily splits its '&'-separated formations
 * string into LevelTimeLine entries and gathers the enemy IDs from those formations.
 * TransFromEndless fills the same object from a CsvEndlessLevel and builds EndlessLevelTimeLines
 * for the normal, elite, boss and epic boss monster types. The two content classes store text
 * under keys of the form name_suffix and find the suffix for a GameLanguage when read.
 * CsvLocalizeMisc keeps one column per language and returns the column for the current language,
 * and the Localize string extension finds a misc row by name.
 */
using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio
{
    public class CsvLevel : CsvBase
    {
        /// <summary>
        /// Used as both tid and next_level of levels built by TransFromEndless, so they can be told
        /// apart from levels read from the table.
        /// </summary>
        public const int FakeID = -128;

        public struct LevelTimeLine
        {
            public string Formation;
            public int Start;
            public int End;
            public int Interval;

            public LevelTimeLine(string f, int s, int e, int i)
            {
                Formation = f;
                Start = s;
                End = e;
                Interval = i;
            }
        }

        public struct EndlessLevelTimeLine
        {
            public MonsterType MonsterType;
            public int[] Fixed;
            public int RandomCount;
            public int Start;
            public int End;
            public int Interval;
        }

        

        public int tid;
        public string name;
        public int next_level;
        public int hp_scale;
        public int duration;
        public string desc;
        public string formations;

        public bool boss_finish;

        public bool endlessLevel;
        public CsvEndlessLevel relatedEndlessLevel;

        public List<EndlessLevelTimeLine> EndlessLevelTimeLines = new();

        /// <summary>
        /// Overwrites this instance's fields and returns the same object. Each call appends five or
        /// more entries to EndlessLevelTimeLines without clearing the list first.
        /// </summary>
        public CsvLevel TransFromEndless(CsvEndlessLevel endless, Player player)
        {
            tid = FakeID;
            endlessLevel = true;
            next_level = FakeID;
            relatedEndlessLevel = endless;
            name = "fake level";
            desc = "trans from endless";
            duration = endless.duration;
            // The player term passes CurLevelCount - 15 through Swift.MU.SetMin with 0, multiplies
            // the result by EndlessHpScale, and adds it to the endless row's hp_scale.
            var playerAdd = Swift.MU.SetMin(player.CurLevelCount - 15, 0) * GameConfig.Instance.EndlessHpScale;
            hp_scale = endless.hp_scale + playerAdd;
            boss_finish = endless.boss_finish;
            EndlessLevelTimeLine elite;
            EndlessLevelTimeLine normal;
            // The normal and elite timelines each run from 0 to the full duration at their own
            // interval, with a fixed ID list plus a random count.
            normal = new EndlessLevelTimeLine()
            {
                MonsterType = MonsterType.Normal,
                Fixed = endless.normal_fixed,
                RandomCount = endless.normal_random,
                Start = 0,
                End = endless.duration,
                Interval = endless.normal_interval,
            };
            EndlessLevelTimeLines.Add(normal);
            elite = new EndlessLevelTimeLine()
            {
                MonsterType = MonsterType.Elite,
                Fixed = endless.elite_fixed,
                RandomCount = endless.elite_random,
                Start = 0,
                End = endless.duration,
                Interval = endless.elite_interval,
            };
            EndlessLevelTimeLines.Add(elite);
            // Each boss entry becomes its own timeline that starts at the boss's Time, has an
            // empty Fixed list, and puts its Count in RandomCount. Its Interval equals the whole
            // duration.
            foreach (var boss in endless.Bosses)
            {
                var elb = new EndlessLevelTimeLine()
                {
                    MonsterType = MonsterType.Boss,
                    Fixed = new int[]{},
                    RandomCount = boss.Count,
                    Start = boss.Time,
                    End = endless.duration,
                    Interval = endless.duration,
                };
                EndlessLevelTimeLines.Add(elb);
            }
            // Built the same way as the boss timelines, but tagged MonsterType.EpicBoss.
            foreach (var boss in endless.EpicBosses)
            {
                var elb = new EndlessLevelTimeLine()
                {
                    MonsterType = MonsterType.EpicBoss,
                    Fixed = new int[]{},
                    RandomCount = boss.Count,
                    Start = boss.Time,
                    End = endless.duration,
                    Interval = endless.duration,
                };
                EndlessLevelTimeLines.Add(elb);
            }
            return this;
        }

        /// <summary>
        /// Cache for LevelTimeLines. It is built on the first read and never rebuilt, so later
        /// changes to formations do not show.
        /// </summary>
        private List<LevelTimeLine> _tls;
        public List<LevelTimeLine> LevelTimeLines
        {
            get
            {
                if (_tls == null)
                {
			        _tls = new ();
			        if (string.IsNullOrEmpty(formations))
			        {
				        return _tls;
			        }
			        // Fields come in groups of four: formation, start, end, interval. For example,
			        // "A&0&30&5&B&10&60&2" yields (A,0,30,5) and (B,10,60,2). With 6 fields, 6/4 =
			        // 1, so only the first group is read and the leftover fields are ignored. Any
			        // number that does not parse becomes 0.
			        var tms = formations.Split('&');
                    for (var i = 0; i < tms.Length / 4; i++)
                    {
                        var f = tms[i * 4];
                        int.TryParse(tms[i * 4 + 1], out var t0);
                        int.TryParse(tms[i * 4 + 2], out var t1);
                        int.TryParse(tms[i * 4 + 3], out var t2);
                        var tl = new LevelTimeLine(f, t0, t1, t2);
                        _tls.Add(tl);
                    }
                }
                return _tls;
            }
        }

        /// <summary>
        /// Public backing cache for Enemys. It is filled on the first read while it is null.
        /// </summary>
        public List<int> es;
        public List<int> Enemys
        {
            get
            {
                if (es == null)
                {
                    es = new();
                    // Loads each timeline's formation synchronously through AssetManager and
                    // passes every entry's ID to AddWithoutDuplicated.
                    foreach (var tl in LevelTimeLines)
                    {
                        var fs = AssetManager.LoadEnemyFormationSync(tl.Formation).EnemyFormations;
                        foreach (var f in fs)
                        {
                            es.AddWithoutDuplicated(f.ID);
                        }
                    }
                }
                return es;
            }
        }
    }

    /// <summary>
    /// Localized texts for one row, stored under keys built by TransName.
    /// </summary>
    public class CsvLocalizeContent
    {
        public string content_name;
        public int id;
        
        /// <summary>
        /// Maps each language to the key suffix. A GameLanguage missing from this map makes the
        /// indexer in TransName throw KeyNotFoundException.
        /// </summary>
        static Dictionary<GameLanguage, string> languageDic = new Dictionary<GameLanguage, string>()
        {
            { GameLanguage.Chinese_Simplified, "zhs" },
            { GameLanguage.Chinese_Traditional, "zht" },
            { GameLanguage.English, "en" },
            { GameLanguage.Germany, "ge" },
            { GameLanguage.Japanese, "jp" },
            { GameLanguage.Russian, "ru" },
            { GameLanguage.Spanish, "es" },
            { GameLanguage.Portuguese, "pt" },
        };

        private Dictionary<string, string> DataDic = new ();

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the key is already present.
        /// </summary>
        public void AddContent(string k, string v)
        {
            DataDic.Add(k, v);
        }
        
        private string TransName(string name, GameLanguage lang)
        {
            // For example, "desc" with GameLanguage.English becomes "desc_en".
            var key = name + "_" + languageDic[lang];
            return key;
        }
        public string GetContent(string name)
        {
            // Reads the language from GameData each time it is called, so a language change
            // applies right away.
            return GetContent(name, GameData.GetData().GameLanguage);
        }
        public string GetContent(string name, GameLanguage lang)
        {
            var key = TransName(name, lang);
            if (DataDic.TryGetValue(key, out var contentStr))
            {
                return contentStr;
            }
            
            // A missing key logs an error that names the row and returns an empty string instead
            // of throwing.
            Debug.LogError($"cannot find content {name} in {content_name} id:{id}");
            return string.Empty;
        }
    }
    
    /// <summary>
    /// Works the same way as CsvLocalizeContent, except that id is a string.
    /// </summary>
    public class CsvLocalizeContentStringKey
    {
        public string content_name;
        public string id;
        
        static Dictionary<GameLanguage, string> languageDic = new Dictionary<GameLanguage, string>()
        {
            { GameLanguage.Chinese_Simplified, "zhs" },
            { GameLanguage.Chinese_Traditional, "zht" },
            { GameLanguage.English, "en" },
            { GameLanguage.Germany, "ge" },
            { GameLanguage.Japanese, "jp" },
            { GameLanguage.Russian, "ru" },
            { GameLanguage.Spanish, "es" },
            { GameLanguage.Portuguese, "pt" },
        };

        private Dictionary<string, string> DataDic = new ();

        public void AddContent(string k, string v)
        {
            DataDic.Add(k, v);
        }
        
        /// <summary>
        /// Builds the same name_suffix key as CsvLocalizeContent.TransName, and throws the same way
        /// for an unmapped language.
        /// </summary>
        private string TransName(string name, GameLanguage lang)
        {
            var key = name + "_" + languageDic[lang];
            return key;
        }
        public string GetContent(string name)
        {
            return GetContent(name, GameData.GetData().GameLanguage);
        }
        public string GetContent(string name, GameLanguage lang)
        {
            var key = TransName(name, lang);
            if (DataDic.TryGetValue(key, out var contentStr))
            {
                return contentStr;
            }
            
            // A missing key logs an error and returns an empty string.
            Debug.LogError("cannot find content " + name + " in " + content_name + " id:"+ id);
            return string.Empty;
        }
    }

    public class CsvLocalizeMisc : CsvBase
    {
        public string name;
        public string content_zhs;
        public string content_zht;
        public string content_en;
        public string content_ge;
        public string content_jp;
        public string content_ru;
        public string content_es;
        public string content_pt;

        /// <summary>
        /// Returns the column for the current GameData language. Any language not listed returns an
        /// empty string.
        /// </summary>
        public string content
        {
            get
            {
                switch (GameData.GetData().GameLanguage)
                {
                    case GameLanguage.Chinese_Simplified :
                        return content_zhs;
                    case GameLanguage.Chinese_Traditional :
                        return content_zht;
                    case GameLanguage.English :
                        return content_en;
                    case GameLanguage.Germany :
                        return content_ge;
                    case GameLanguage.Japanese :
                        return content_jp;
                    case GameLanguage.Russian :
                        return content_ru;
                    case GameLanguage.Spanish :
                        return content_es;
                    case GameLanguage.Portuguese :
                        return content_pt;
                    default:
                        return string.Empty;
                }
            }
        }
    }

    public static class CsvLocalizeMiscExt
    {
        public static string Localize(this string name)
        {
            // Uses the string itself as the row name.
            var misc = CsvManager.Instance.GetLocalizeMisc(name);
            if (misc == null)
            {
                // When no row is found, it logs and returns a visible marker instead of null, for
                // example "Start" becomes "Start missing localize".
                Debug.Log($"missing localize {name}");
                return $"{name} missing localize";
            }
            return misc.content;
        }
    }
}
