/*
 * Three entry points each resolve a type name, reuse or fill the constructor cache, and invoke a
 * constructor by reflection. CreateSkill and CreateActorBuff take the name from a table row and
 * set Releaser on the result. Buffs are also initialised from their row through InitCsv.
 * CreateMapFuncSkill takes the name directly from the caller and does nothing beyond construction.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Dradavio
{
    /// <summary>
    /// Builds skills and buffs by reflection from the table's base_id, taken as a type name in the
    /// Dradavio namespace; constructor lists are cached per type name, shared by skills and buffs.
    /// </summary>
    public class SkillFactory : SingletonObj<SkillFactory>
    {
        private Dictionary<string, ConstructorInfo[]> constructors = new Dictionary<string, ConstructorInfo[]>();

        /// <summary>
        /// Mind the argument order: this overload takes (actor, by) but passes by as the releaser
        /// and actor as the only constructor argument.
        /// </summary>
        public Skill CreateSkill(int id, Actor actor, Actor by)
        {
            return CreateSkill<Skill>(id, by, actor);
        }

        /// <summary>
        /// Every constructor is invoked with exactly one argument, actor. Buff types must therefore
        /// take a single parameter that accepts an Actor; any other arity makes Invoke throw.
        /// </summary>
        public ActorBuff CreateActorBuff(int id, Actor actor, Actor by, int layer = 1)
        {
            CsvActorBuff actorBuff = CsvManager.Instance.GetCsvActorBuff(id);
            string typename = "Dradavio." + actorBuff.base_id;
            ConstructorInfo[] getCtors;
            if (!constructors.ContainsKey(typename))
            {
                // Type.GetType with a namespace-qualified name and no assembly name searches only
                // the calling assembly and the core library.
                Type skilltype = Type.GetType(typename);
                if (skilltype == null)
                {
                    throw new Exception("can not find type " + typename);
                }

                getCtors = skilltype.GetConstructors();
                constructors[typename] = getCtors;
            }
            else
            {
                getCtors = constructors[typename];
            }

            ActorBuff result = null;

            for (int i = 0; i < getCtors.Length; i++)
            {
                ParameterInfo[] getParams = getCtors[i].GetParameters();
                var obj = getCtors[i].Invoke(new object[]
                {
                    actor
                });

                if (obj != null)
                {
                    result = obj as ActorBuff;
                    break;
                }
            }

            // InitCsv runs after construction, so table data reaches the buff only after its
            // constructor has finished.
            result.InitCsv(actorBuff);
            result.Releaser = by;
            return result;
        }


        T CreateSkill<T>(int id, Actor by, params object[] ps) where T : Skill
        {
            CsvSkill csv = CsvManager.Instance.GetActorSkill(id);
            string typename = "Dradavio." + csv.base_id;
            ConstructorInfo[] getCtors;
            if (!constructors.ContainsKey(typename))
            {
                Type skilltype = Type.GetType(typename);
                if (skilltype == null)
                {
                    throw new Exception("can not find type " + typename);
                }

                getCtors = skilltype.GetConstructors();
                constructors[typename] = getCtors;
            }
            else
            {
                getCtors = constructors[typename];
            }

            T t = default(T);

            for (int i = 0; i < getCtors.Length; i++)
            {
                ParameterInfo[] getParams = getCtors[i].GetParameters();
                // Reflection accepts null arguments for a parameterless constructor, so ps is
                // cleared before Invoke.
                if (getParams.Length == 0)
                {
                    ps = null;
                }

                var obj = getCtors[i].Invoke(ps);

                // ConstructorInfo.Invoke returns the new instance, so the first constructor tried
                // is the one used. The as-cast yields null when the built type is not a T.
                if (obj != null)
                {
                    t = obj as T;
                    break;
                }
            }

            t.Releaser = by;
            return t;
        }

        public Skill CreateMapFuncSkill(string name, Actor actor)
        {
            // Null or empty names return null without touching the cache. Every constructor is
            // invoked with the single actor argument, as for buffs.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            string typename = "Dradavio." + name;
            ConstructorInfo[] getCtors;
            if (!constructors.ContainsKey(typename))
            {
                getCtors = Type.GetType(typename).GetConstructors();
                constructors[typename] = getCtors;
            }
            else
            {
                getCtors = constructors[typename];
            }

            Skill skill = null;

            for (int i = 0; i < getCtors.Length; i++)
            {
                var obj = getCtors[i].Invoke(new object[]
                {
                    actor
                });

                if (obj != null)
                {
                    skill = obj as Skill;
                    break;
                } 
            }

            return skill;
        }
    }
}
