/*
 * Defines row classes for the game's CSV tables, each deriving from CsvBase and holding one row as
 * public column fields. Name and desc texts are not stored. Each read looks them up through
 * CsvManager.Instance's localize tables, keyed by the row's id, tid, basicid or type. Columns
 * packed into strings or flat int arrays are parsed on first access and cached. CsvBase also keeps
 * a CsvAny bag of values set by key and read back as ints, where int.MinValue means the value is
 * absent.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Swift;
using static Dradavio.Achievement.AchievementManager;

namespace Dradavio
{
    public class CsvAchievement : CsvBase
    {
        public int id;
        public string script;
        public string icon;
        public int[] rewards;
        /// <summary>
        /// Resolved from the localized achievement table on every read, so the manager must already
        /// be registered.
        /// </summary>
        public string name => CsvManager.Instance.GetCsvLocalizeAchievement(id).GetContent("name");
        /// <summary>
        /// Each [value] is replaced with the achievement's current StatValue, e.g. "Kill [value]"
        /// with a stat of 30 reads "Kill 30".
        /// </summary>
        public string desc => CsvManager.Instance.GetCsvLocalizeAchievement(id).GetContent("desc").Replace("[value]", Dradavio.Achievement.AchievementManager.Instance.GetAchievement(id).StatValue().ToString());
    }

    public class CsvAchievementReward : CsvBase
    {
        public int id;
        public Dradavio.Achievement.AchievementReward type;
        public int value;
        /// <summary>
        /// Looked up by this reward's id in the localized reward table each time it is read.
        /// </summary>
        public string rewardname => CsvManager.Instance.GetCsvLocalizeAchievementReward(id).GetContent("rewardname");
    }

    public class CsvActor : CsvBase
    {
        public int tid;
        /// <summary>
        /// CM is CsvManager.Instance, so these reads need the manager registered first.
        /// </summary>
        public string name => CM.GetCsvLocalizeActor(tid).GetContent("name");
        public string desc => CM.GetCsvLocalizeActor(tid).GetContent("desc");
        public string debugName;
        public bool manual;
        public ActorType type;
        public bool is_player;
        public string funcs;
        /// <summary>
        /// Splits funcs on '*' once and caches the list, e.g. "a*b" gives [a, b]. While funcs is
        /// null or empty, it returns null.
        /// </summary>
        public List<string> GetListFuns
        {
            get
            {
                if (!string.IsNullOrEmpty(funcs) && _funcs == null)
                    _funcs = funcs.Split('*').ToList();
                return _funcs;
            }
        }
        List<string> _funcs;
        public bool hud;
        public string prefab;
        public bool animationControl;
        public int team;
        /// <summary>
        /// Maps the team column values 1 to 5 to Player, Enemy, Neutrality, Chaos and TrainDummy.
        /// Zero or any other value falls back to Neutrality.
        /// </summary>
        public Team Team
        {
            get
            {
                switch (team)
                {
                    case 1: return Dradavio.Team.Player;
                    case 2: return Dradavio.Team.Enemy;
                    case 3: return Dradavio.Team.Neutrality;
                    case 4: return Dradavio.Team.Chaos;
                    case 5: return Dradavio.Team.TrainDummy;
                    default:
                        return Dradavio.Team.Neutrality;
                }
            }
        }
        public bool navigation;
        public int boxcollider;
        public BoxColliderType GetBoxColliderType => (BoxColliderType)boxcollider;
        public int move_speed;
        public AI.AIType ai_type;
        public int attack_range;
        public int sight_range;
        public int escape_range;
        public int attackspeed_offset;
        public int exp;
        public int hp;
        public int shell;
        public MonsterType monstertype;
        public ActorSize size;
        public string rect;
        List<int> rectList;
        /// <summary>
        /// Splits rect on '&amp;' into ints on the first read. An empty or null rect caches an
        /// empty list, so later reads don't parse again.
        /// </summary>
        public List<int> RectList
        {
            get
            {
                if (rectList == null)
                {
                    if (string.IsNullOrEmpty(rect))
                    {
                        rectList = new List<int>();
                        return rectList;
                    }
                    rectList = rect.SplitToIntList('&');
                }
                return rectList;
            }
        }
        public int drop_cell;
        public bool drop_random_rotate;
    }

    public class CsvActorAnimationState : CsvBase
    {
        public string id;
        public int weight;
        public string className;
    }

    public class CsvActorBuff : CsvBase
    {
        public int id;
        public string desc;
        public string base_id;
        public string buffe_icon;
        public string buff_effect;
        public int effect_target;
        public bool close_buff_ani;
    }

    public class CsvActorEffect : CsvBase
    {
        public string name;
        public int extra_count_perunit;
        public int idle_new_animation;
        public int position;
        public float bornLenth;
        public float idleLenth;
        public float deathLenth;
        public string sortingLayerName;
    }
    /// <summary>
    /// Holds values set by key from the loader. GetIntValue unboxes with an exact int cast, so a
    /// boxed long or string logs an error and returns false with int.MinValue.
    /// </summary>
    public class CsvAny
    {
        public bool GetIntValue(string key, out int value)
        {
            value = int.MinValue;
            if (DataDic.TryGetValue(key, out var o))
            {
                try
                {
                    value = (int)o;
                    return true;
                }
                catch (Exception)
                {
                    Debug.LogError($"error csvtype key={key} value={o}");
                }
            }
            return false;
        }
        /// <summary>
        /// Reports only whether the key is present, not whether its value is an int. A null or
        /// empty key gives false.
        /// </summary>
        public bool CheckInt(string key)
        {
            if (string.IsNullOrEmpty(key))
                return false;
            return DataDic.ContainsKey(key);
        }
        public Dictionary<string, object> DataDic = new Dictionary<string, object>();
        public Dictionary<string, RangeInt> RangeDataDic = new Dictionary<string, RangeInt>();
    }
    public class CsvAreaEffect : CsvBase
    {
        public int tid;
        public string name;
        public string func;
        public string res;
        public string change_layer;
    }

    public class CsvAudio : CsvBase
    {
        public int id;
        public AudioType type;
        public string res;
    }

    public class CsvBackInterface : CsvBase
    {
        public int id;
        public string name;
        public int[] back;
    }

    /// <summary>
    /// Shared base for every row class. CM points to the registered CsvManager, any stores keyed
    /// extras, and Init and DataCheck are overridable hooks.
    /// </summary>
    public class CsvBase
    {
        protected CsvManager CM => CsvManager.Instance;
        protected CsvAny rangeany;
        public CsvAny any = new CsvAny();
        /// <summary>
        /// Dictionary.Add throws if the key already exists, so each key can be set once per row.
        /// </summary>
        public void SetValue(string key, object value)
        {
            any.DataDic.Add(key, value);
        }
        /// <summary>
        /// Stores a RangeInt built from the key and raw text in RangeDataDic. TryGetInt and GetInt
        /// read only DataDic, not this dictionary.
        /// </summary>
        public void SetRandomInt(string key, string value)
        {
            any.RangeDataDic.Add(key, new RangeInt(key, value));
        }
        /// <summary>
        /// A missing key fails without logging, leaving int.MinValue. A value of the wrong type is
        /// still logged by CsvAny.
        /// </summary>
        public bool TryGetInt(string key, out int value)
        {
            value = int.MinValue;
            if (any.GetIntValue(key, out var v))
            {
                value = v;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Unlike TryGetInt, a missing or unreadable key logs an error and returns int.MinValue,
        /// which callers must treat as absent.
        /// </summary>
        public int GetInt(string key)
        {
            if (any.GetIntValue(key, out var v))
            {
                return v;
            }
            Debug.LogError("can not find value with key " + key);
            return int.MinValue;
        }
        public bool CheckInt(string key)
        {
            return any.CheckInt(key);
        }

        /// <summary>
        /// Returns true here; a subclass may override it.
        /// </summary>
        public virtual bool DataCheck()
        {
            return true;
        }
        /// <summary>
        /// Empty here. CsvCharacter overrides it to build its endless purchase list.
        /// </summary>
        public virtual void Init() { }
    }
    public class CsvBattleDebuffSetting : CsvBase
    {
        public int id;
        public int node_count;
        public int level;
    }

    public class CsvBattlePurchase : CsvBase
    {
        public int tid;
        public string title;
        public int type;
        public int max;
        public int value;
        public int base_cost;
        public int additional_cost;
        /// <summary>
        /// The same type number is cast to PurchaseType and also keys the localized name and desc.
        /// </summary>
        public PurchaseType PurchaseType => (PurchaseType)type;
        /// <summary>
        /// A max of zero or less means no limit, reported as int.MaxValue.
        /// </summary>
        public int MaxCount
        {
            get
            {
                if (max > 0)
                {
                    return max;
                }
                return int.MaxValue;
            }
        }
        /// <summary>
        /// Cost grows linearly, e.g. base 100 with additional 20 gives 100 at count 0 and 160 at
        /// count 3.
        /// </summary>
        public int CostOnCount(int count)
        {
            return base_cost + additional_cost * count;
        }
        public int ValueOnCount(int count)
        {
            return value * count;
        }
        public string name => CsvManager.Instance.GetCsvLocalizeBattlePurchase(type).GetContent("name");
        public string desc => CsvManager.Instance.GetCsvLocalizeBattlePurchase(type).GetContent("desc");
        /// <summary>
        /// Fills sum1 with c times value and value1 with value, e.g. value 5 and c 3 give sum1 15
        /// and value1 5.
        /// </summary>
        public string Desc(int c)
        {
            string text = StringFormat.Format(desc, "sum1", c * value);
            return StringFormat.Format(text, "value1", value);
        }
        /// <summary>
        /// First fills brain with the player's brain count, criticaldamage from ParameterCal, and
        /// the two PlayerManager purchased increases divided by 100. It then fills sum1 and value1
        /// as the other overload does.
        /// </summary>
        public string Desc(Player p, int c)
        {
            string text = StringFormat.Format(desc, "brain", p.Brains.Count);
            text = StringFormat.Format(text, "criticaldamage", ParameterCal.GetTargetCritDamageAddScale(p));
            text = StringFormat.Format(text, "purchasedbasedamage", PlayerManager.I.GetPurchasedDamageIncrease() / 100);
            text = StringFormat.Format(text, "purchasedmocespeed", PlayerManager.I.GetPurchasedMoveSpeedIncrease() / 100);
            text = StringFormat.Format(text, "sum1", c * value);
            return StringFormat.Format(text, "value1", value);
        }
    }

    public class CsvBeam : CsvBase
    {
        public int tid;
        public BeamObj.BeamType type;
        public int width;
        public int interval;
        public string res;
    }

    public class CsvBulletEffect : CsvBase
    {
        public string id;
        public int size;
    }

    public class CsvCharacter : CsvBase
    {
        public int id;
        public int actorid;
        public int rerollcost;
        public string name => CM.GetCsvLocalizeCharacter(id).GetContent("name");
        public string desc => CM.GetCsvLocalizeCharacter(id).GetContent("desc");
        public string res;
        public bool unlock;
        public int unlock_by;
        public string prefer_node_type;
        public string reject_node_type;
        int[] prefers;
        int[] rejects;
        /// <summary>
        /// The '&amp;' list is parsed on first read and cached, e.g. "1&amp;3" becomes [1, 3].
        /// </summary>
        public int[] PreferNodeTypes
        {
            get
            {
                if (prefers == null)
                {
                    prefers = prefer_node_type.SplitToIntArray('&');
                }
                return prefers;
            }
        }
        public int[] RejectNodeTypes
        {
            get
            {
                if (rejects == null)
                {
                    rejects = reject_node_type.SplitToIntArray('&');
                }
                return rejects;
            }
        }
        public int[] purchase;
        public int[] endless_extra;
        public int init_node_plan_id;
        public string talent_skills;
        int[] talentSkills;
        /// <summary>
        /// Applies the same cached '&amp;' split to talent_skills.
        /// </summary>
        public int[] TalentSkills
        {
            get
            {
                if (talentSkills == null)
                {
                    talentSkills = talent_skills.SplitToIntArray('&');
                }
                return talentSkills;
            }
        }

        public int node_limit;

        int[] endless_purchase;
        /// <summary>
        /// Players in endless mode get the combined array built in Init; all other players get
        /// purchase alone.
        /// </summary>
        public int[] AllPurchases(Player p)
        {
            if (p.EndlessMode)
                return endless_purchase;
            return purchase;
        }
        /// <summary>
        /// Appends endless_extra after purchase, e.g. [1,2] and [9] give [1,2,9]. Both arrays must
        /// be filled before Init runs, and Init must run before AllPurchases is used in endless
        /// mode.
        /// </summary>
        public override void Init()
        {
            base.Init();
            int extlen = purchase.Length + endless_extra.Length;
            endless_purchase = new int[extlen];
            for (int i = 0; i < purchase.Length; i++)
            {
                endless_purchase[i] = purchase[i];
            }
            for (int i = 0; i < endless_extra.Length; i++)
            {
                endless_purchase[i + purchase.Length] = endless_extra[i];
            }
        }
    }

    public class CsvCharacterSkill : CsvBase
    {
        public int id;
        /// <summary>
        /// basicid, not id, keys the localized talent text that desc formats.
        /// </summary>
        public int basicid;
        /// <summary>
        /// The [value] or [value:fmt] placeholder in the talent description is filled from this row's value.
        /// </summary>
        public string desc => StringFormat.Format(CsvManager.Instance.GetCsvLocalizeCharacterTalent(basicid).GetContent("desc"), "value", value);
        public EnumCharacterType skill_type;
        public string func_name;
        public int value;
        public int[] filter_character;
        public bool is_daily;
    }

    public class CsvDifficulty : CsvBase
    {
        public int tid;
        public string identify;
        public bool can_select;
        public bool need_unlock;
        public int unlock_by;
        public Difficulty difficulty;
        public string name => CsvManager.Instance.GetCsvLocalizeDifficulty(tid).GetContent("name");
        public string desc => CsvManager.Instance.GetCsvLocalizeDifficulty(tid).GetContent("desc");
        public string res;
        public int[] levels;
        public int[] endless_levels;
        public string icon;
    }

    public class CsvEmitter : CsvBase
    {
        public int tid;
        public string name;
        public EmitterType type;
        public EmitterShape shape;
        public PositionMode mode;
        public float size;
        public float radius;
        public int group;
        public int count;
        public float delay;
        public int projectile_default;
        /// <summary>
        /// Parsed on every read as two '&amp;'-separated integers in hundredths, e.g. "150&amp;-50"
        /// gives (1.5, -0.5, 0). An empty string gives Vector3.zero, and any part count other than
        /// two is logged.
        /// </summary>
        public UnityEngine.Vector3 Projectile_orlpos
        {
            get
            {
                if (string.IsNullOrEmpty(projectile_orlpos))
                {
                    return Vector3.zero;
                }
                string[] c = projectile_orlpos.Split('&');
                if (c.Length != 2)
                {
                    UnityEngine.Debug.LogError($"error csv data {tid}  projectile_orlpos = {projectile_orlpos}");
                }
                float x = int.Parse(c[0]) / 100.0f;
                float y = int.Parse(c[1]) / 100.0f;
                return new Vector3(x, y, 0);
            }
        }
        public int attacklogic;
        public string attack_buffid;
        public int intersection;
        public int maxangle;
        public string projectile_orlpos;
    }

    public class CsvEndlessLevel : CsvBase
    {
        public int id;
        public int next_level;
        public enum EndlessLevelType
        {
            Basic = 0,
            Normal = 1,
            Boss = 2
        }
        public EndlessLevelType endless_type;
        public int endless_normal;
        public int endless_boss;
        public int hp_scale;
        public int duration;
        public int normal_random;
        public int[] normal_fixed;
        public int normal_interval;
        public int elite_random;
        public int[] elite_fixed;
        public int elite_interval;
        public int[] boss;
        public int[] epic_boss;
        public bool boss_finish;

        /// <summary>
        /// One time and count pair, decoded from a flat boss array.
        /// </summary>
        public struct BossInfo
        {
            public int Time;
            public int Count;
        }
        BossInfo[] bs;
        BossInfo[] ebs;
        /// <summary>
        /// boss is read as consecutive Time and Count pairs, e.g. [30,1,60,2] gives two entries.
        /// The halved length drops an odd trailing value, and the result is built once and cached.
        /// </summary>
        public BossInfo[] Bosses
        {
            get
            {
                if (bs == null)
                {
                    bs = new BossInfo[boss.Length / 2];
                    for (int i = 0; i < boss.Length / 2; i++)
                    {
                        bs[i] = new BossInfo() { Time = boss[i * 2], Count = boss[i * 2 + 1] };
                    }
                }
                return bs;
            }
        }
        /// <summary>
        /// Applies the same pairing and caching to epic_boss.
        /// </summary>
        public BossInfo[] EpicBosses
        {
            get
            {
                if (ebs == null)
                {
                    ebs = new BossInfo[epic_boss.Length / 2];
                    for (int i = 0; i < epic_boss.Length / 2; i++)
                    {
                        ebs[i] = new BossInfo() { Time = epic_boss[i * 2], Count = epic_boss[i * 2 + 1] };
                    }
                }
                return ebs;
            }
        }
        /// <summary>
        /// Basic levels go to next_level. Other types take (CurLevelCount - 14) % 5, where 0 picks
        /// endless_boss and anything else picks endless_normal. For example, count 19 gives 0, a
        /// boss, and count 20 gives 1, normal. C# keeps the sign, so counts under 14 can give
        /// negative remainders.
        /// </summary>
        public int NextID(Player player)
        {
            switch (endless_type)
            {
                case EndlessLevelType.Basic:
                    return next_level;
                default:
                    {
                        int leveljsonid = (player.CurLevelCount - 15 + 1) % 5;
                        if (leveljsonid == 0)
                        {
                            return endless_boss;
                        }
                        else
                        {
                            return endless_normal;
                        }
                    }
            }
        }
    }

    public class CsvEntry : CsvBase
    {
        public int tid;
        public string desc => CM.GetCsvLocalizeEntry(tid).GetContent("desc");
        public string tag;
        private int[] tags;
        /// <summary>
        /// Parsed from tag on '&amp;' on first read and cached.
        /// </summary>
        public int[] Tags
        {
            get
            {
                if (tags == null)
                {
                    tags = tag.SplitToIntArray('&');
                }
                return tags;
            }
        }
        public int func_id;
        public SpecicalEntryFuncEnum GetEntryFunc => (SpecicalEntryFuncEnum)func_id;
        public bool lessthan_0;
        public bool hide;
    }

    public class CsvExp : CsvBase
    {
        public int lv;
        public int exp;
    }
    public class CsvExperiment : CsvBase
    {
        public int id;
        public string name => CM.GetCsvLocalizeExperiment(id).GetContent("name");
        public string desc => CM.GetCsvLocalizeExperiment(id).GetContent("desc");
        public string target;
        List<ExperimentTargetType> targetTypes;
        public string tags;
        public int value1;
        public int value2;
        public int value3;
        /// <summary>
        /// The row id itself is cast to Experiment, so ids double as enum values.
        /// </summary>
        public Experiment experiment => (Experiment)id;
        /// <summary>
        /// On first read, splits target on '&amp;' and maps each int to ExperimentTargetType. The
        /// list that Map returns is the one cached.
        /// </summary>
        public List<ExperimentTargetType> GetTargetTypes
        {
            get
            {
                if (targetTypes != null)
                {
                    return targetTypes;
                }
                targetTypes = new List<ExperimentTargetType>();
                var itemList = target.SplitToIntList('&');
                targetTypes = itemList.Map((i) => { return (ExperimentTargetType)i; });
                return targetTypes;
            }
        }
    }
}
