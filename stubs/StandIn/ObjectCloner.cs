// Stand-in for Unity's Object.Instantiate (Unity engine): copies a GameObject's whole tree with
// its components. Not a Unity type; internal to the stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>
    /// Copies objects the way Unity's serializer does: each component of the copy is a new
    /// instance (its constructor and field initialisers run), then its serialized fields are copied
    /// from the original — public fields and [SerializeField] ones of serializable types (not
    /// [NonSerialized], not readonly). Lists and arrays are copied element by element; [Serializable]
    /// plain classes and structs are copied by value; references to UnityEngine.Objects inside the
    /// original tree are re-pointed to their copies, others are kept. Stand-in types (this
    /// assembly) copy every instance field except [NonSerialized] and delegate ones.
    /// </summary>
    internal static class ObjectCloner
    {
        private const int MaxDepth = 10;

        private static readonly Assembly s_StandInAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> s_FieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> s_SerializableCache = new Dictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject;
            if ((object)srcGo == null && original is Component comp)
            {
                srcGo = comp.m_GameObject;
            }
            if ((object)srcGo == null)
            {
                Object loose = CloneLoose(original);
                loose.name = original.name + "(Clone)";
                return loose;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(srcGo, map, pairs);
            root.name = srcGo.name + "(Clone)";

            Transform srcT = srcGo.m_Transform;
            Transform dstT = root.m_Transform;
            bool useWorld = (object)parent == null || worldPositionStays;
            if (useWorld && !(dstT is RectTransform))
            {
                dstT.m_LocalPosition = srcT.position;
                dstT.m_LocalRotation = srcT.rotation;
                dstT.m_LocalScale = srcT.lossyScale;
            }
            if (position.HasValue)
            {
                dstT.SetLocalPosition(position.Value);
            }
            if (rotation.HasValue)
            {
                dstT.m_LocalRotation = rotation.Value;
            }

            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                CopyFields(p.Key, p.Value, map);
            }

            if ((object)parent != null && !parent.m_Destroyed)
            {
                // Not yet in the scene: SetParent moves it in (waking it) when the parent is live.
                dstT.SetParent(parent, worldPositionStays);
                if (root.m_IsAsset && !parent.m_GameObject.m_IsAsset)
                {
                    Engine.MakeLive(root, false);
                }
            }
            else
            {
                Engine.MakeLive(root, true);
            }

            Object result;
            return map.TryGetValue(original, out result) ? result : root;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name, true);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            map[src] = dst;

            Transform st = src.m_Transform;
            Transform dt = dst.m_Transform;
            if (st is RectTransform srt)
            {
                RectTransform drt = Engine.ReplaceWithRectTransform(dst);
                drt.CopyRectFrom(srt);
                dt = drt;
            }
            else
            {
                dt.m_LocalPosition = st.m_LocalPosition;
            }
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            map[st] = dt;

            for (int i = 1; i < src.m_Components.Count; i++)
            {
                Component sc = src.m_Components[i];
                if (sc.m_Destroyed)
                {
                    continue;
                }
                Component dc = (Component)NewInstance(sc.GetType());
                if (sc is Behaviour sb)
                {
                    ((Behaviour)dc).m_Enabled = sb.m_Enabled;
                }
                dc.m_GameObject = dst;
                dst.m_Components.Add(dc);
                map[sc] = dc;
                pairs.Add(new KeyValuePair<Component, Component>(sc, dc));
            }

            foreach (Transform child in st.m_Children)
            {
                if (child.m_GameObject.m_Destroyed)
                {
                    continue;
                }
                GameObject cc = CloneTree(child.m_GameObject, map, pairs);
                cc.m_Transform.m_Parent = dt;
                dt.m_Children.Add(cc.m_Transform);
            }
            return dst;
        }

        /// <summary>A copy of an object that is not on a GameObject (ScriptableObject, Sprite ...).</summary>
        private static Object CloneLoose(Object original)
        {
            Object copy = (Object)NewInstance(original.GetType());
            copy.AssignNewInstanceId();
            CopyFields(original, copy, null);
            return copy;
        }

        private static object NewInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in GetCopiedFields(src.GetType()))
            {
                object value = f.GetValue(src);
                f.SetValue(dst, CloneValue(value, map, 0, IsStandIn(f.DeclaringType)));
            }
        }

        private static bool IsStandIn(Type t)
        {
            return t.Assembly == s_StandInAssembly;
        }

        /// <summary>The fields the copy takes, from the type up to (not including) the engine's base classes.</summary>
        private static FieldInfo[] GetCopiedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_FieldCache.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                bool standIn = IsStandIn(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsCopied(f, standIn))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            s_FieldCache[type] = fields;
            return fields;
        }

        private static bool IsCopied(FieldInfo f, bool standIn)
        {
#pragma warning disable SYSLIB0050
            bool notSerialized = (f.Attributes & FieldAttributes.NotSerialized) != 0;
#pragma warning restore SYSLIB0050
            if (f.IsInitOnly || f.IsLiteral || notSerialized)
            {
                return false;
            }
            Type ft = f.FieldType;
            if (typeof(Delegate).IsAssignableFrom(ft))
            {
                return false;
            }
            if (standIn)
            {
                Type elem = ElementType(ft);
                return elem == null || !typeof(Delegate).IsAssignableFrom(elem);
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
            {
                return false;
            }
            return IsSerializableFieldType(ft);
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetElementType();
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        /// <summary>Unity's rule for a serialized field's type (lists/arrays of one level).</summary>
        private static bool IsSerializableFieldType(Type t)
        {
            Type elem = ElementType(t);
            if (elem != null)
            {
                if (t.IsArray && t.GetArrayRank() != 1)
                {
                    return false;
                }
                return ElementType(elem) == null && IsSerializableValueType(elem);
            }
            return IsSerializableValueType(t);
        }

        private static bool IsSerializableValueType(Type t)
        {
            bool ok;
            if (s_SerializableCache.TryGetValue(t, out ok))
            {
                return ok;
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                ok = true;
            }
            else if (typeof(Object).IsAssignableFrom(t))
            {
                ok = true;
            }
            else if (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal))
            {
                ok = true;
            }
            else if (t.IsAbstract || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t))
            {
                ok = false;
            }
            else if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal))
            {
                ok = false;
            }
            else
            {
                ok = t.IsDefined(typeof(SerializableAttribute), false);
            }
            s_SerializableCache[t] = ok;
            return ok;
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth, bool standIn)
        {
            // A null field value stays null in the copy here. Unity's serializer has no null for a
            // list, an array or a [Serializable] plain class field outside [SerializeReference],
            // so in Unity the copy gets an empty or default instance instead.
            if (value == null)
            {
                return null;
            }
            Object uo = value as Object;
            if ((object)uo != null)
            {
                Object mapped;
                if (map != null && map.TryGetValue(uo, out mapped))
                {
                    return mapped;
                }
                return uo;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate)
            {
                return value;
            }
            if (depth >= MaxDepth)
            {
                return standIn ? value : null;
            }
            Array array = value as Array;
            if (array != null)
            {
                if (array.Rank != 1)
                {
                    return standIn ? value : null;
                }
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1, standIn), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)value;
                IList copy = (IList)Activator.CreateInstance(t, src.Count);
                foreach (object item in src)
                {
                    copy.Add(CloneValue(item, map, depth + 1, standIn));
                }
                return copy;
            }
            if (standIn && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary src = (IDictionary)value;
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in src)
                {
                    copy[CloneValue(e.Key, map, depth + 1, true)] = CloneValue(e.Value, map, depth + 1, true);
                }
                return copy;
            }
            if (t.IsValueType)
            {
                if (!HasReferenceFields(t))
                {
                    return value;
                }
                object boxed = RuntimeHelpers.GetUninitializedObject(t);
                if (IsStandIn(t))
                {
                    CopyStandInFields(value, boxed, map, depth + 1);
                }
                else if (IsSerializableValueType(t))
                {
                    CopyPlainFields(value, boxed, map, depth + 1);
                }
                else
                {
                    return value;
                }
                return boxed;
            }
            if (IsStandIn(t))
            {
                // A stand-in's helper object (a UnityEvent, an option list ...) is copied as Unity's
                // serializer would: a new one with the same values.
                object copy = NewInstance(t);
                CopyStandInFields(value, copy, map, depth + 1);
                return copy;
            }
            if (IsSerializableValueType(t))
            {
                // The copy is built from the value's runtime type, so a derived instance held in a
                // base-typed field stays derived here. Unity's serializer, outside
                // [SerializeReference], rebuilds it as the field's declared type and drops the
                // derived fields.
                object copy = NewInstance(t);
                CopyPlainFields(value, copy, map, depth + 1);
                return copy;
            }
            // Anything else (a system collection other than a list, a non-serializable class ...) is shared.
            return value;
        }

        private static readonly Dictionary<Type, bool> s_HasRefsCache = new Dictionary<Type, bool>();

        /// <summary>True when a struct holds (possibly nested) reference fields that may need re-pointing.</summary>
        private static bool HasReferenceFields(Type t)
        {
            bool has;
            if (s_HasRefsCache.TryGetValue(t, out has))
            {
                return has;
            }
            s_HasRefsCache[t] = false;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum || ft.IsPointer)
                {
                    continue;
                }
                if (!ft.IsValueType || HasReferenceFields(ft))
                {
                    has = true;
                    break;
                }
            }
            s_HasRefsCache[t] = has;
            return has;
        }

        /// <summary>Copies every copied field of a stand-in class or struct (see IsCopied).</summary>
        private static void CopyStandInFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsCopied(f, true))
                    {
                        if (t.IsValueType)
                        {
                            f.SetValue(dst, f.GetValue(src));
                        }
                        continue;
                    }
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, depth, true));
                }
            }
        }

        /// <summary>Copies the serialized fields of a [Serializable] plain class or struct.</summary>
        private static void CopyPlainFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsCopied(f, false))
                    {
                        // Unity would leave it at its default; a struct has no initialisers, so keep the value.
                        if (t.IsValueType)
                        {
                            f.SetValue(dst, f.GetValue(src));
                        }
                        continue;
                    }
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, depth, false));
                }
            }
        }
    }
}
