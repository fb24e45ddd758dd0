/*
 * Holds one skill-node row whose stat columns are range texts, and converts them into RangeInt
 * objects in Init. Init must run after the columns are filled. It sets the NodeType bitmask,
 * builds each range_ field, and collects into props the ranges whose max is above 0. Name and Desc
 * are not stored; they are looked up as localized text through basic_id on every read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class CsvSkillNode : CsvBase
    {
        public int id;
        public bool init_node;
        public SkillNodeRarity quality;
        public int basic_id;
        public string desc;
        /// <summary>
        /// Reads localized text by basic_id, unlike the raw desc column above it.
        /// </summary>
        public string Desc {
            get {
              return  GetLocalizeContent().GetContent("desc");
            }
        }
        public string name
        {
            get
            {
                return GetLocalizeContent().GetContent("name");
            }
        }

        public string script_name;
        public SkillBigNodeType node_big_type;

        /// <summary>
        /// Both name and Desc go through this lookup, which is keyed by basic_id rather than id.
        /// </summary>
        public CsvLocalizeContent GetLocalizeContent() {
            return CM.GetCsvSkillNodeInfo( basic_id);
        }

        /// <summary>
        /// A missing type is logged and an empty name is returned.
        /// </summary>
        public string GetNodeTypeName(int _type)
        {
            // Looks up the type passed in, not this row's node_type.
            var csv = CM.GetLocalizeCsvSkillNodeType(_type);
            if (csv == null)
            {
                Debug.Log("-------"+ _type);
                return string.Empty;
            }
            return csv.GetContent("name");
        }

        public int node_type;

        public int back_interface;
        /// <summary>
        /// Init overwrites this with 1 &lt;&lt; node_type, whatever the column held.
        /// </summary>
        public int NodeType;
        public int entry;
        public string icon;
        public string node_animation;
        public string ani_folder;
        public string atk_speed;
        public RangeInt range_atk_speed;
        public string damage_efficiency;
        public RangeInt range_damage_efficiency;
        public NodeEvent event_id;
        public string range;
        public RangeInt range_range;
        public string crit_probability;
        public RangeInt range_crit_probability;
        public string max_charge_times;
        public RangeInt range_max_charge_times;
        public string adjuster_brain_capacity;
        public RangeInt range_adjuster_brain_capacity;
        public int emitter_id;
        public int buff_id;
        public int areaeffect_id;
        public int aura_id;
        public int summon_id;
        public AutoAttackDirLogic attacklogic;

        public string melee_effect_id;
        public EnumBuffType buff_type;
        public string duration;
        public RangeInt range_duration;
        public string damage;
        public RangeInt range_damage;
        public string bullet_speed;
        public RangeInt range_bullet_speed;
        public string penetrate_count;
        public RangeInt range_penetrate_count;
        public string chain_count;
        public RangeInt range_chain_count;
        public string bullet_count;
        public RangeInt range_bullet_count;
        public string max_projectile_count;
        public RangeInt range_max_projectile_count;
        public string summon_count;
        public RangeInt range_summon_count;
        public string max_summon_count;
        public RangeInt range_max_summon_count;
        public string fan_angle;
        public RangeInt range_fan_angle;
        public string max_layer;
        public RangeInt range_max_layer;
        public string recover_power;
        public RangeInt range_recover_power;
        public int supplies_actor_id;
        public EnumSuppliesType supplies_type;
        public string max_link_range;
        public RangeInt range_max_link_range;
        public int beam_id;
        public EnumBeamLinkType link_type;
        public string ray_effect_range;
        public RangeInt range_ray_effect_range;
        public string ray_effect_count;
        public RangeInt range_ray_effect_count;
        public string decay_rate;
        public RangeInt range_decay_rate;
        public string connect_node;
        public RangeInt range_connect_node;
        public int connect_type_min;
        public int connect_type_max;
        public int[] fixed_connect_type;



        /// <summary>
        /// Filled only by Init and AddRangeInt, in call order, and empty until Init runs.
        /// </summary>
        public List<RangeInt> props = new List<RangeInt>();
        
        
        public override void Init()
        {
            base.Init();
            // Turns node_type into a one-bit mask, so node_type 3 gives 8. C# masks an int shift
            // count to its low five bits, so node_type 32 gives 1.
            this.NodeType = 1 << node_type;
            // connect_node, fan_angle, max_link_range and ray_effect_range are built with the
            // constructor directly. They therefore skip the max > 0 check that adds the other
            // ranges to props.
            range_connect_node = new RangeInt("connect_node", connect_node, '~');
            range_atk_speed = AddRangeInt("atk_speed",atk_speed);
            range_duration = AddRangeInt("duration",duration);

            range_range = AddRangeInt("range",range);
            range_damage_efficiency=AddRangeInt("damage_efficiency",damage_efficiency);
            range_damage=AddRangeInt("damage",damage);
            
            range_bullet_speed=AddRangeInt("bullet_speed",bullet_speed);

            range_summon_count=AddRangeInt("summon_count",summon_count);
            
            range_fan_angle=new RangeInt("fan_angle",fan_angle);

            range_max_layer=AddRangeInt("max_layer",max_layer);
            range_crit_probability=AddRangeInt("crit_probability",crit_probability);
            range_penetrate_count=AddRangeInt("penetrate_count",penetrate_count);
            range_chain_count=AddRangeInt("chain_count",chain_count);
            range_bullet_count=AddRangeInt("bullet_count",bullet_count);
            range_max_charge_times=AddRangeInt("max_charge_times",max_charge_times);
            range_recover_power=AddRangeInt("recover_power",recover_power);
            range_max_link_range=new RangeInt("max_link_range",max_link_range);
            range_max_summon_count=AddRangeInt("max_summon_count",max_summon_count);

            range_ray_effect_range=new RangeInt("ray_effect_range",ray_effect_range);
            range_ray_effect_count=AddRangeInt("ray_effect_count",ray_effect_count);
            range_decay_rate=AddRangeInt("decay_rate",decay_rate);
           
            range_max_projectile_count=AddRangeInt("max_projectile_count",max_projectile_count);
            range_adjuster_brain_capacity=AddRangeInt("adjuster_brain_capacity",adjuster_brain_capacity);
            
            
            
            
            
            // After the per-column ranges, every entry of any.RangeDataDic whose max is above 0 is
            // appended too. props is never cleared, so calling Init again appends the same ranges
            // a second time.
            foreach (var kv in any.RangeDataDic)
            {
                if (kv.Value.max > 0)
                {
                    props.Add(kv.Value);
                }
            }
        }
     

        
        
        /// <summary>
        /// Builds a range from the text, using '~' as the default separator, and adds it to props
        /// only when its max is above 0. It returns the range either way so the caller can store it
        /// in its field.
        /// </summary>
        RangeInt AddRangeInt(string _key,string value, char split = '~')
        {
            var r = new RangeInt(_key, value, split);
            if (r.max >0)
            {
                props.Add(r);
            }
            return r;
        }
    }
}
