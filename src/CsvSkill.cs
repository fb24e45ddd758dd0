/*
 * Holds one skill row and parses its delimited text columns on demand. Skill_Entrys splits
 * skill_entry on '&' into a cached int array, and AddEntry appends to that cache.
 * Gethit_actor_actorbuffs and Getaddbuff_actortyperange split on '*' and return null when their
 * column is empty. The remaining fields are plain columns; GetAtkDirLogic and GetHitShape cast
 * ints to enums.
 */
using System;
using System.Collections.Generic;
using Swift;

namespace Dradavio
{
    public class CsvSkill : CsvBase
    {
        public int id;
        public string base_id;
        public int level_up;
        public int level;
        public int bigskillname;
        public string name;
        public string desc;
        public string detail;
        public int cooldown;
        public string skill_entry;


        int[] skillentrys;
        public int[] Skill_Entrys {
            get {
                // Parsed once. "12&abc&0" yields [12, 0, 0] and logs two errors, because a
                // non-number leaves its slot at 0 and a parsed 0 is logged but still stored.
                if (skillentrys == null && !string.IsNullOrEmpty(skill_entry)) {
                    string[] spilts = skill_entry.Split('&');
                    skillentrys = new int[spilts.Length];
                    for (int i = 0; i < spilts.Length; i++) {
                        if (int.TryParse(spilts[i], out int idc)) {
                            if (idc == 0)
                            {
                                UnityEngine.Debug.LogError(string.Format("unknow skillentry  skillid ={0}",id));
                            }
                            skillentrys[i] = idc;
                        } else {
                            UnityEngine.Debug.LogError(string.Format("error skillentry  skillid ={0}   error entryid {1}",id, spilts[i]));
                        }
                    }
                } else if (skillentrys == null) {
                    skillentrys = new int[0];
                }
                return skillentrys;
            }
        }

        public void AddEntry(int id)
        {
            // Reads Skill_Entrys first, so the column is parsed before copying. The longer array
            // replaces the cache, so [3, 4] plus 9 becomes [3, 4, 9]. Nothing is written back to
            // skill_entry.
            int[] des = new int[Skill_Entrys.Length + 1];
            for (int i = 0; i < Skill_Entrys.Length; i++) {
               des[i] = Skill_Entrys[i];
            }
            des[des.Length-1] = id;
            this.skillentrys = des;
        }
        
        
        public int atk_speed;
        public int atk_interval;
        public int damage;
        public int damage_type;
        public int damage_add;
        public int damage_mult;
        public int attacklogic;
        public int emitterTid;
        public int maxProjectileCount;

        public string hit_actor_actorbuff;

        string[] hit_actor_actorbuffs;

        public string addbuff_actortyperange;
       
        ActorType[] _actortypeRange;
        
        public int hit_unit_buff_to;

        public string buffeffect;
        public string icon_name;
        public int max_layer;
        public int duration;

        public AutoAttackDirLogic GetAtkDirLogic {
            get {
                return (AutoAttackDirLogic)attacklogic;
            }
        }

        public string[] Gethit_actor_actorbuffs {
            get {
                if (string.IsNullOrEmpty(hit_actor_actorbuff))
                    return null;
                else {
                    // An empty column returns null on every read; otherwise the '*' split is
                    // cached.
                    if (hit_actor_actorbuffs != null)
                        return hit_actor_actorbuffs;
                    hit_actor_actorbuffs = hit_actor_actorbuff.Split('*');
                    return hit_actor_actorbuffs;
                }

            }
        }

        public ActorType[] Getaddbuff_actortyperange
        {
            get
            {
                // An empty column returns null without caching anything. Otherwise each '*' part
                // is int-parsed and cast, so "1*3" gives ActorType values 1 and 3, and a
                // non-numeric part throws.
                if (_actortypeRange== null) {

                    if (string.IsNullOrEmpty(addbuff_actortyperange))
                    {
                        return null;
                    }

                    string[] s = addbuff_actortyperange.Split('*');
                    _actortypeRange = new ActorType[s.Length];
                    for (int i = 0; i < _actortypeRange.Length; i++)
                    {
                        _actortypeRange[i] = (ActorType)(int.Parse(s[i]));
                    }
                }
                return _actortypeRange;
            }
        }



        public string skillmotion;

        public bool isDebuffEffect;

        public List<int> Tags;

        public List<int> BigSkillTags;
        /// 近戰
        public string melee_id;
        public int hit_shape;

        public MeleeHitShape GetHitShape => (MeleeHitShape)hit_shape;
        public int hit_angle_range;
        public int hit_radius;
        public int hit_width;
        public int areaeffect_id;

    }
}
