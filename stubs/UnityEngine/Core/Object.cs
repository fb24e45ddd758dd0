// Stand-in for UnityEngine (Unity engine): Object, the base of every engine object.
// Holds only what src/ calls, plus the internal state the stand-in's frame loop needs.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Base of engine objects. An object compares equal to null once it has been destroyed
    /// (after the end of the frame for Destroy, at once for DestroyImmediate), as in Unity.
    /// </summary>
    public class Object
    {
        private static int s_NextInstanceId;

        private int m_InstanceID;
        private string m_Name;

        /// <summary>Destroyed for good: compares equal to null from now on.</summary>
        internal bool m_Destroyed;

        /// <summary>Destroy was called; the object goes at the end of the frame.</summary>
        internal bool m_DestroyPending;

        public Object()
        {
            m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextInstanceId);
        }

        public string name
        {
            get
            {
                Component c = this as Component;
                if (c != null && (object)c.m_GameObject != null)
                {
                    return c.m_GameObject.name;
                }
                return m_Name;
            }
            set
            {
                Component c = this as Component;
                if (c != null && (object)c.m_GameObject != null)
                {
                    c.m_GameObject.name = value;
                    return;
                }
                m_Name = value;
            }
        }

        /// <summary>Stand-in: gives a copied object its own identity (used by Instantiate).</summary>
        internal void AssignNewInstanceId()
        {
            m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextInstanceId);
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return CompareBaseObjects(this, o);
        }

        public override string ToString()
        {
            return (name ?? "") + " (" + GetType().FullName + ")";
        }

        /// <summary>True when the reference is null or the object was destroyed.</summary>
        internal static bool IsNullOrDestroyed(Object o)
        {
            return (object)o == null || o.m_Destroyed;
        }

        private static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = IsNullOrDestroyed(lhs);
            bool rhsNull = IsNullOrDestroyed(rhs);
            if (lhsNull && rhsNull)
            {
                return true;
            }
            if (lhsNull || rhsNull)
            {
                return false;
            }
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        /// <summary>Destroys the object at the end of the frame (a GameObject with all its children).</summary>
        public static void Destroy(Object obj)
        {
            StandIn.Engine.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            StandIn.Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            StandIn.Engine.MarkDontDestroyOnLoad(target);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)StandIn.ObjectCloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)StandIn.ObjectCloner.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)StandIn.ObjectCloner.Clone(original, parent, worldPositionStays, null, null);
        }
    }
}
