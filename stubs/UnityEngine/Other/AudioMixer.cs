// Stand-in for Unity's audio mixer (UnityEngine.Audio: AudioMixer, AudioMixerGroup). Holds only what src/ calls.
// A blank mixer holds just its "Master" group; FindMatchingGroups answers from the group paths it holds.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixer : Object
    {
        // Full group paths ("Master", "Master/SE/hit") with their groups.
        private readonly List<KeyValuePair<string, AudioMixerGroup>> m_Groups = new List<KeyValuePair<string, AudioMixerGroup>>();

        public AudioMixer()
        {
            AddGroup("Master");
        }

        internal AudioMixerGroup AddGroup(string path)
        {
            var group = new AudioMixerGroup();
            int slash = path.LastIndexOf('/');
            group.name = slash >= 0 ? path.Substring(slash + 1) : path;
            m_Groups.Add(new KeyValuePair<string, AudioMixerGroup>(path, group));
            return group;
        }

        /// <summary>The groups whose path is subPath, or lies under it.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var found = new List<AudioMixerGroup>();
            string wanted = (subPath ?? string.Empty).Trim('/');
            foreach (var kv in m_Groups)
            {
                if (wanted.Length == 0
                    || string.Equals(kv.Key, wanted, StringComparison.OrdinalIgnoreCase)
                    || kv.Key.StartsWith(wanted + "/", StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(kv.Value);
                }
            }
            return found.ToArray();
        }
    }
}
