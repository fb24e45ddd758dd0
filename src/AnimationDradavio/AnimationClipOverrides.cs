/*
 * A list of original-to-replacement clip pairs that can be read and written by the original clip's
 * name; GetAllOverrideClips collects the replacements that are set.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
namespace AnimationDradavio
{
    /// <summary>
    /// 自定义动画切片覆盖
    /// </summary>
    public class AnimationClipOverrides : List<KeyValuePair<AnimationClip, AnimationClip>>
    {
        public AnimationClipOverrides(int capacity) : base(capacity) { }
        /// <summary>
        /// 寻找动画并更改
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public AnimationClip this[string name]
        {
            // An unknown name yields the default pair, so the getter returns null instead of
            // throwing.
            get { return this.Find(x => x.Key.name.Equals(name)).Value; }
            set
            {
                int index = this.FindIndex(x => x.Key.name.Equals(name));
                // Setting a name that matches no original clip is ignored, and only the first
                // match is changed.
                if (index != -1)
                    this[index] = new KeyValuePair<AnimationClip, AnimationClip>(this[index].Key, value);
            }
        }
        public List<AnimationClip> GetAllOverrideClips()
        {
            List<AnimationClip> clips = new List<AnimationClip>();
            foreach (var pair in this.FindAll(x => x.Value != null))
            {
                clips.Add(pair.Value);
            }
            return clips;
        }
    }
}
