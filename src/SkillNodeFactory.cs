/*
 * Builds skill nodes from csv rows. The row's script_name is resolved to a type in the Dradavio
 * namespace, and that type's parameterless constructor is cached by name. Each new instance gets
 * its csv data together with either an SRandom or an int seed, plus lc. The public overloads only
 * look up the row by id or pick the generic type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Swift;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Creates skill nodes by reflection from their csv script_name, which must name a
    /// parameterless class in the Dradavio namespace.
    /// </summary>
    public class SkillNodeFactory : SingletonObj<SkillNodeFactory>
    {
        /// <summary>
        /// Constructor cache keyed by full type name, so the reflection lookup runs once per
        /// script_name.
        /// </summary>
        Dictionary<string, ConstructorInfo> ConstructorInfos = new Dictionary<string, ConstructorInfo>();

        public SkillTriggerNode CreateSkillTrigger(int id, SRandom srand, int lc)
        {
            return CreateNode<SkillTriggerNode>(id, srand, lc);
        }


        public SkillNode CreateNode(int id, SRandom srand, int lc)
        {
            return CreateNode<SkillNode>(id, srand, lc);
        }

        public SkillNode CreateNode(int id, int seed, int lc)
        {
            CsvSkillNode csv = CsvManager.Instance.GetCsvSkillNode(id);
            return CreateNode<SkillNode>(csv, seed, lc);
        }

        public SkillNode CreateNode(CsvSkillNode csv, int seed, int lc)
        {
            return CreateNode<SkillNode>(csv, seed, lc);
        }


        public T CreateNode<T>(int id, SRandom srand, int lc) where T : SkillNode
        {
            CsvSkillNode csv = CsvManager.Instance.GetCsvSkillNode(id);
            return CreateNode<T>(csv, srand, lc);
        }

        T CreateNode<T>(CsvSkillNode csv, SRandom srand, int lc) where T : SkillNode
        {
            // The type name is the csv script_name prefixed with the Dradavio namespace.
            var key = $"Dradavio.{csv.script_name}";
            if (!ConstructorInfos.TryGetValue(key, out var cons))
            {
                var type = Type.GetType(key);
                if (type == null)
                {
                    UnityEngine.Debug.LogError($"not exist skill node {csv.script_name}");
                }
                cons = type.GetConstructor(new Type[] { });
                ConstructorInfos[key] = cons;
            }

            // The node is constructed empty and becomes usable only after SetCsvData fills it from
            // the row.
            var obj = cons.Invoke(new object[] { }) as T;
            obj.SetCsvData(csv, srand, lc);

            return obj;
        }
        /// <summary>
        /// Same lookup and cache as the SRandom version; it differs only in passing an int seed to
        /// SetCsvData.
        /// </summary>
        T CreateNode<T>(CsvSkillNode csv, int seed, int lc) where T : SkillNode
        {
            var key = $"Dradavio.{csv.script_name}";
            if (!ConstructorInfos.TryGetValue(key, out var cons))
            {
                var type = Type.GetType(key);
                if (type == null)
                {
                    UnityEngine.Debug.LogError($"not exist skill node {csv.script_name}");
                }
                cons = type.GetConstructor(new Type[] { });
                ConstructorInfos[key] = cons;
            }

            var obj = cons.Invoke(new object[] { }) as T;
            obj.SetCsvData(csv, seed, lc);

            return obj;
        }

    }

}
