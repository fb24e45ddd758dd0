/*
 * Holds one melee-effect row and turns four of its "x*y" text columns into float pairs on demand.
 * Each public getter parses its column through SpiltXYStringFloat on first use. It then caches the
 * result in a private field that starts at (-1, -1).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class CsvMeleeEffect : CsvBase
    {
        public string MeleeSkillID;
        public string hit_sprite_file;
        public string exit_rectangle;
        public int particle_calDamage_time;
        public string hit_particle_name;
        public int particle_start_radius;
        public int particle_radius_addspeed;
        public int particle_emission_start_count;
        public int particle_count_addspeed;
        public string particle_startsize;
        public string startsize_addspeed;
        public string startlifetime;
        public string startlifetime_addspeed;
        /// <summary>
        /// Cache for GetParticle_startsize, where (-1, -1) marks it as unparsed. The getter treats
        /// any Key that is not above 0 as unparsed, so a pair whose first value works out to 0 or
        /// less is parsed again on every read.
        /// </summary>
        KeyValuePair<float, float> _particle_startsize = new KeyValuePair<float, float>(-1, -1);

        public KeyValuePair<float, float> GetParticle_startsize {
            get {
                if (_particle_startsize.Key > 0) return _particle_startsize;
                _particle_startsize = SpiltXYStringFloat(particle_startsize);
                return _particle_startsize;
            }
        }

        /// <summary>
        /// Same lazy cache pattern as _particle_startsize, applied to startsize_addspeed.
        /// </summary>
        KeyValuePair<float, float> _startsize_addspeed = new KeyValuePair<float, float>(-1, -1);

        public KeyValuePair<float, float> GetStartPartsize_addspeed
        {
            get
            {
                if (_startsize_addspeed.Key > 0) return _startsize_addspeed;
                _startsize_addspeed= SpiltXYStringFloat(startsize_addspeed);
                return _startsize_addspeed;
            }
        }

        KeyValuePair<float, float> _startlifetime = new KeyValuePair<float, float>(-1, -1);
        public KeyValuePair<float, float> Getstartlifetime
        {
            get
            {
                if (_startlifetime.Key > 0) return _startlifetime;
                _startlifetime = SpiltXYStringFloat(startlifetime);
                return _startlifetime;
            }
        }


        KeyValuePair<float, float> _startlifetime_addspeed = new KeyValuePair<float, float>(-1, -1);

        public KeyValuePair<float, float> Getstartlifetime_addspeed
        {
            get
            {
                if (_startlifetime_addspeed.Key > 0) return _startlifetime_addspeed;
                _startlifetime_addspeed = SpiltXYStringFloat(startlifetime_addspeed);
                return _startlifetime_addspeed;
            }
        }

        KeyValuePair<float,float> SpiltXYStringFloat(string _s)
        {

            var v = _s.Split('*');
            // With fewer than two parts, the string and skill id are only logged; the v[1] read
            // below then throws.
            if (v.Length  < 2)
            {
                Debug.Log("error  string "+ _s +" , skillid = "+ MeleeSkillID);
            }
            // Each half is parsed as an integer and divided by 100, so "150*20" gives (1.5, 0.2).
            // Text with a decimal point fails int.Parse.
            float x = (int.Parse(v[0]) / 100f);
            float y = (int.Parse(v[1]) / 100f);
            return new KeyValuePair<float, float>( x , y );
        }
    }
}
