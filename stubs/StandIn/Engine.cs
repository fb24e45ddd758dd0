// Stand-in for the Unity player loop (Unity engine): the one frame loop that the host and the
// tests step. Not a Unity type; it holds what the UnityEngine stand-in needs to run src/'s scripts:
// object registry, messages (Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable,
// OnDestroy, OnApplicationQuit, OnApplicationFocus), coroutines, end-of-frame destroys and time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>
    /// The frame loop. One Step is one frame:
    /// time advances (Time.deltaTime = FixedStep * Time.timeScale); Start on components not yet
    /// started; FixedUpdate (as many fixed steps as the scaled time allows, as in Unity);
    /// Update; coroutines resumed; stand-in components' frame work (Animator ...); LateUpdate;
    /// FrameTick; WaitForEndOfFrame coroutines; then the destroys requested during the frame.
    /// Awake and OnEnable run at once when a component is added to an active object or its object
    /// becomes active. Exceptions from messages are logged through Debug.LogException and the loop
    /// goes on.
    /// </summary>
    public static class Engine
    {
        /// <summary>Unscaled seconds one Step advances the clock.</summary>
        public static float FixedStep = 1f / 60f;

        /// <summary>Raised once per Step, after LateUpdate (plugins such as tweens hook it).</summary>
        public static event Action FrameTick;

        /// <summary>True once Application.Quit() was called (Run stops).</summary>
        public static bool QuitRequested
        {
            get { return s_QuitRequested; }
        }

        internal enum Message
        {
            Awake,
            OnEnable,
            Start,
            Update,
            FixedUpdate,
            LateUpdate,
            OnDisable,
            OnDestroy,
            OnApplicationQuit,
            OnApplicationFocus
        }

        private const int MessageCount = 10;
        private const int MaxFixedStepsPerFrame = 10;

        private static bool s_QuitRequested;
        private static int s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
        private static bool s_InEndOfFrame;
        private static double s_FixedAccumulator;

        // Scene root objects (not assets), in order.
        private static readonly List<GameObject> s_Roots = new List<GameObject>();

        // Every component on a scene object (Transforms excepted), in the order they were added.
        private static readonly List<Component> s_Components = new List<Component>();
        private static int s_DeadComponents;

        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();

        private static readonly Dictionary<Type, MethodInfo[]> s_MessageCache = new Dictionary<Type, MethodInfo[]>();
        private static readonly Dictionary<Type, bool> s_FrameHookCache = new Dictionary<Type, bool>();
        private static readonly object[] s_NoArgs = new object[0];

        internal static bool IsMainThread
        {
            get { return Thread.CurrentThread.ManagedThreadId == s_MainThreadId; }
        }

        // ================================================================ public API

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            // The main thread is whichever thread last ran Step or Reset, so IsMainThread follows
            // the caller; in Unity the main thread stays fixed for the whole run.
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;

            // Time.
            float unscaled = FixedStep;
            // Time.deltaTime is always FixedStep times timeScale, however long the frame really
            // took: at the default 1/60 with timeScale 0.5 it is about 0.00833. Unity measures the
            // real elapsed time instead, capped by Time.maximumDeltaTime.
            float scaled = unscaled * Time.s_TimeScale;
            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = unscaled;
            Time.s_DeltaTime = scaled;
            Time.s_UnscaledTime += unscaled;
            Time.s_Time += scaled;

            RunStarts();
            RunFixedUpdates(scaled);
            RunMessage(Message.Update);
            ResumeCoroutines(false);
            RunFrameHooks(scaled);
            RunMessage(Message.LateUpdate);

            Action tick = FrameTick;
            if (tick != null)
            {
                try
                {
                    tick();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            s_InEndOfFrame = true;
            try
            {
                ResumeCoroutines(true);
            }
            finally
            {
                s_InEndOfFrame = false;
            }

            // Destroys requested this frame are carried out only after the WaitForEndOfFrame
            // coroutines, so such a coroutine still finds those objects not yet destroyed; in
            // Unity the destroys happen before rendering, and so before any WaitForEndOfFrame
            // resume.
            ProcessPendingDestroys();
            CompactLists();
        }

        /// <summary>Steps until Application.Quit() is called or maxFrames have run; returns the frames run.</summary>
        public static int Run(int maxFrames)
        {
            int frames = 0;
            while (frames < maxFrames && !s_QuitRequested)
            {
                Step();
                frames++;
            }
            return frames;
        }

        /// <summary>
        /// Quits as Unity does: OnApplicationQuit on every live behaviour of an active object, then
        /// every scene object is destroyed (OnDisable, OnDestroy).
        /// </summary>
        public static void Quit()
        {
            s_QuitRequested = true;
            foreach (Component c in s_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || !c.m_Registered || c.m_Destroyed || !c.m_Awoken || !c.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                SendMessage(mb, Message.OnApplicationQuit);
            }
            DestroyAllSceneObjects();
        }

        /// <summary>Sends OnApplicationFocus(focus) to every live behaviour of an active object.</summary>
        public static void Focus(bool focus)
        {
            foreach (Component c in s_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || !c.m_Registered || c.m_Destroyed || !c.m_Awoken || !c.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                SendMessage(mb, Message.OnApplicationFocus, focus);
            }
        }

        /// <summary>Destroys every scene object and resets time, quit state, PlayerPrefs' cache, Input, enabled InputActions and Screen (for tests).</summary>
        public static void Reset()
        {
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            DestroyAllSceneObjects();
            s_Roots.Clear();
            s_Components.Clear();
            s_DeadComponents = 0;
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_QuitRequested = false;
            s_FixedAccumulator = 0.0;
            Time.ResetClock();
            PlayerPrefs.DropCache();
            Input.ResetState();
            UnityEngine.InputSystem.StandInInputState.Reset();
            Screen.ResetState();
        }

        /// <summary>
        /// A prefab-like asset object: not in the scene, gets no messages, is not found by Find or
        /// listed among the scene's roots. Components added to it (or to children created with this
        /// method and parented under it) stay asleep; Object.Instantiate makes live scene copies.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name, true);
        }

        // ================================================================ registry

        internal static void RegisterGameObject(GameObject go)
        {
            s_Roots.Add(go);
        }

        internal static void OnRootRemoved(GameObject go)
        {
            if (!go.m_IsAsset)
            {
                s_Roots.Remove(go);
            }
        }

        internal static void OnRootAdded(GameObject go)
        {
            if (!go.m_IsAsset && !go.m_Destroyed && !s_Roots.Contains(go))
            {
                s_Roots.Add(go);
            }
        }

        internal static int GetRootIndex(GameObject go)
        {
            int i = s_Roots.IndexOf(go);
            return i < 0 ? 0 : i;
        }

        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!s_Roots.Remove(go))
            {
                return;
            }
            if (index < 0)
            {
                index = 0;
            }
            if (index > s_Roots.Count)
            {
                index = s_Roots.Count;
            }
            s_Roots.Insert(index, go);
        }

        /// <summary>Root objects of the active scene (DontDestroyOnLoad ones excluded, as in Unity).</summary>
        internal static GameObject[] GetSceneRoots()
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in s_Roots)
            {
                if (!go.m_Destroyed && !go.m_DontDestroyOnLoad)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }

        internal static void MarkDontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component c)
            {
                go = c.m_GameObject;
            }
            if (go == null)
            {
                return;
            }
            if ((object)go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_DontDestroyOnLoad = true;
        }

        private static void Register(Component c)
        {
            if (c.m_Registered || c is Transform)
            {
                return;
            }
            c.m_Registered = true;
            s_Components.Add(c);
        }

        private static void Unregister(Component c)
        {
            if (c.m_Registered)
            {
                c.m_Registered = false;
                s_DeadComponents++;
            }
        }

        private static void CompactLists()
        {
            if (s_DeadComponents > 0)
            {
                s_Components.RemoveAll(c => !c.m_Registered);
                s_DeadComponents = 0;
            }
            s_Coroutines.RemoveAll(co => co.m_Done);
        }

        /// <summary>Pre-order list of a GameObject and all its descendants.</summary>
        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> result = new List<GameObject>();
            CollectSubtree(root, result);
            return result;
        }

        private static void CollectSubtree(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            List<Transform> children = go.m_Transform.m_Children;
            for (int i = 0; i < children.Count; i++)
            {
                CollectSubtree(children[i].m_GameObject, result);
            }
        }

        // ================================================================ find

        internal static GameObject FindGameObject(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? "" : path.Substring(slash + 1);
                foreach (GameObject root in s_Roots.ToArray())
                {
                    if (root.m_Destroyed || root.name != rootName)
                    {
                        continue;
                    }
                    Transform t = rest.Length == 0 ? root.m_Transform : root.m_Transform.Find(rest);
                    if ((object)t != null && t.m_GameObject.activeInHierarchy)
                    {
                        return t.m_GameObject;
                    }
                }
                return null;
            }
            foreach (GameObject root in s_Roots.ToArray())
            {
                GameObject found = FindActiveByName(root, name);
                if ((object)found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static GameObject FindActiveByName(GameObject go, string name)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf)
            {
                return null;
            }
            if (go.name == name)
            {
                return go;
            }
            List<Transform> children = go.m_Transform.m_Children;
            for (int i = 0; i < children.Count; i++)
            {
                GameObject found = FindActiveByName(children[i].m_GameObject, name);
                if ((object)found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // ================================================================ components and activation

        internal static Component AddComponent(GameObject go, Type componentType)
        {
            if (componentType == null)
            {
                throw new ArgumentNullException(nameof(componentType));
            }
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type '" + componentType.Name + "'");
                return null;
            }
            if (componentType == typeof(Transform))
            {
                return go.m_Transform;
            }
            if (componentType == typeof(RectTransform))
            {
                return ReplaceWithRectTransform(go);
            }

            foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent rc = (RequireComponent)a;
                AddRequired(go, rc.m_Type0);
                AddRequired(go, rc.m_Type1);
                AddRequired(go, rc.m_Type2);
            }

            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(componentType, true);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                throw;
            }
            Attach(go, c);
            return c;
        }

        private static void AddRequired(GameObject go, Type t)
        {
            if (t == null)
            {
                return;
            }
            if (go.GetComponent(t) == null)
            {
                AddComponent(go, t);
            }
        }

        /// <summary>Puts a new component on the object and wakes it when the object is live and active.</summary>
        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (!go.m_IsAsset)
            {
                Register(c);
                if (go.activeInHierarchy)
                {
                    AwakeAndEnable(c);
                }
            }
        }

        /// <summary>Swaps a plain Transform for a RectTransform, keeping place, values and children.</summary>
        internal static RectTransform ReplaceWithRectTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            RectTransform rt = old as RectTransform;
            if ((object)rt != null)
            {
                return rt;
            }
            rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_Parent = old.m_Parent;
            if ((object)old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rt;
                rt.m_Children.Add(child);
            }
            old.m_Children.Clear();
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.SetLocalPosition(old.GetLocalPosition());
            rt.m_Awoken = old.m_Awoken;
            go.m_Components[0] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        private static void AwakeAndEnable(Component c)
        {
            if (c.m_Destroyed)
            {
                return;
            }
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Safe(c, Message.Awake);
            }
            if (!c.m_Destroyed && !c.m_EnableCalled && c.IsEnabledForLifecycle && c.m_GameObject.activeInHierarchy)
            {
                c.m_EnableCalled = true;
                Safe(c, Message.OnEnable);
            }
        }

        private static void DisableOne(Component c)
        {
            if (c.m_EnableCalled)
            {
                c.m_EnableCalled = false;
                Safe(c, Message.OnDisable);
            }
        }

        /// <summary>Calls a stand-in hook; an exception is logged and swallowed, as Unity does.</summary>
        private static void Safe(Component c, Message m)
        {
            try
            {
                switch (m)
                {
                    case Message.Awake: c.StandInAwake(); break;
                    case Message.OnEnable: c.StandInEnable(); break;
                    case Message.OnDisable: c.StandInDisable(); break;
                    case Message.OnDestroy: c.StandInDestroy(); break;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e, c);
            }
        }

        internal static void OnActiveInHierarchyChanged(GameObject go, bool nowActive)
        {
            if (go.m_IsAsset || go.m_Destroyed)
            {
                return;
            }
            if (nowActive)
            {
                ActivateTree(go);
            }
            else
            {
                DeactivateTree(go);
            }
        }

        private static void ActivateTree(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy)
            {
                return;
            }
            Component[] comps = go.m_Components.ToArray();
            foreach (Component c in comps)
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if ((object)c.m_GameObject == (object)go)
                {
                    AwakeAndEnable(c);
                }
            }
            Transform[] children = go.m_Transform.m_Children.ToArray();
            foreach (Transform child in children)
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    ActivateTree(child.m_GameObject);
                }
            }
        }

        private static void DeactivateTree(GameObject go)
        {
            if (go.m_Destroyed)
            {
                return;
            }
            Component[] comps = go.m_Components.ToArray();
            foreach (Component c in comps)
            {
                DisableOne(c);
                if (c is MonoBehaviour mb)
                {
                    StopAllCoroutines(mb);
                }
            }
            Transform[] children = go.m_Transform.m_Children.ToArray();
            foreach (Transform child in children)
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    DeactivateTree(child.m_GameObject);
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if ((object)go == null || go.m_IsAsset || b.m_Destroyed || !b.m_Awoken || !go.activeInHierarchy)
            {
                return;
            }
            if (b.m_Enabled && !b.m_EnableCalled)
            {
                b.m_EnableCalled = true;
                Safe(b, Message.OnEnable);
            }
            else if (!b.m_Enabled && b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                Safe(b, Message.OnDisable);
            }
        }

        /// <summary>After SetParent: moves the subtree in or out of the scene, and (de)activates it.</summary>
        internal static void OnParentChanged(GameObject go, bool wasActive)
        {
            Transform parent = go.m_Transform.m_Parent;
            bool nowAsset = (object)parent == null ? go.m_IsAsset : parent.m_GameObject.m_IsAsset;
            if (nowAsset != go.m_IsAsset)
            {
                if (nowAsset)
                {
                    if (wasActive)
                    {
                        DeactivateTree(go);
                    }
                    foreach (GameObject g in Subtree(go))
                    {
                        g.m_IsAsset = true;
                        foreach (Component c in g.m_Components)
                        {
                            Unregister(c);
                        }
                    }
                }
                else
                {
                    MakeLive(go, false);
                }
                return;
            }
            if (go.m_IsAsset)
            {
                return;
            }
            bool now = go.activeInHierarchy;
            if (now != wasActive)
            {
                if (now)
                {
                    ActivateTree(go);
                }
                else
                {
                    DeactivateTree(go);
                }
            }
        }

        /// <summary>Turns an asset subtree into scene objects and wakes its active part (Instantiate).</summary>
        internal static void MakeLive(GameObject root, bool addAsRoot)
        {
            foreach (GameObject g in Subtree(root))
            {
                g.m_IsAsset = false;
                foreach (Component c in g.m_Components)
                {
                    Register(c);
                }
            }
            if (addAsRoot && (object)root.m_Transform.m_Parent == null)
            {
                OnRootAdded(root);
            }
            if (root.activeInHierarchy)
            {
                ActivateTree(root);
            }
        }

        // ================================================================ destroy

        internal static void DestroyLater(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed || obj.m_DestroyPending)
            {
                return;
            }
            obj.m_DestroyPending = true;
            s_PendingDestroy.Add(obj);
        }

        private static void ProcessPendingDestroys()
        {
            // Destroys requested by OnDestroy handlers are carried out in the same pass.
            int guard = 0;
            while (s_PendingDestroy.Count > 0 && guard++ < 100)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if ((object)c != null)
            {
                DestroyComponent(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            Transform t = go.m_Transform;
            if ((object)t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            else if (!go.m_IsAsset)
            {
                s_Roots.Remove(go);
            }

            List<GameObject> all = Subtree(go);
            foreach (GameObject g in all)
            {
                g.m_DestroyPending = true;
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    DisableOne(c);
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        StopAllCoroutines(mb);
                    }
                    if (c.m_Awoken && !(c is Transform))
                    {
                        Safe(c, Message.OnDestroy);
                    }
                    c.m_Destroyed = true;
                    Unregister(c);
                }
                g.m_Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
                c.m_DestroyPending = false;
                return;
            }
            DisableOne(c);
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutines(mb);
            }
            if (c.m_Awoken)
            {
                Safe(c, Message.OnDestroy);
            }
            if ((object)c.m_GameObject != null)
            {
                c.m_GameObject.m_Components.Remove(c);
            }
            c.m_Destroyed = true;
            Unregister(c);
        }

        private static void DestroyAllSceneObjects()
        {
            foreach (GameObject root in s_Roots.ToArray())
            {
                DestroyNow(root);
            }
            ProcessPendingDestroys();
            s_PendingDestroy.Clear();
        }

        // ================================================================ messages

        private static MethodInfo[] GetMessages(Type type)
        {
            MethodInfo[] table;
            if (s_MessageCache.TryGetValue(type, out table))
            {
                return table;
            }
            table = new MethodInfo[MessageCount];
            for (int i = 0; i < MessageCount; i++)
            {
                Message m = (Message)i;
                Type[] parameters = m == Message.OnApplicationFocus ? new[] { typeof(bool) } : Type.EmptyTypes;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                {
                    MethodInfo mi = t.GetMethod(m.ToString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                    if (mi != null && !mi.IsAbstract && !mi.ContainsGenericParameters)
                    {
                        table[i] = mi;
                        break;
                    }
                }
            }
            s_MessageCache[type] = table;
            return table;
        }

        /// <summary>Calls the message on the most-derived declaring class; exceptions are logged.</summary>
        internal static void SendMessage(MonoBehaviour mb, Message m)
        {
            MethodInfo mi = GetMessages(mb.GetType())[(int)m];
            if (mi == null)
            {
                return;
            }
            Invoke(mb, mi, s_NoArgs);
        }

        internal static void SendMessage(MonoBehaviour mb, Message m, bool arg)
        {
            MethodInfo mi = GetMessages(mb.GetType())[(int)m];
            if (mi == null)
            {
                return;
            }
            Invoke(mb, mi, new object[] { arg });
        }

        private static void Invoke(MonoBehaviour mb, MethodInfo mi, object[] args)
        {
            object result;
            try
            {
                result = mi.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
                return;
            }
            catch (Exception e)
            {
                Debug.LogException(e, mb);
                return;
            }
            // Start (and other messages) may be coroutines.
            IEnumerator routine = result as IEnumerator;
            // Any message whose method returns an IEnumerator, Update included, is started here as
            // a coroutine; Unity allows this for Start but not for Update, FixedUpdate or
            // LateUpdate.
            if (routine != null && !mb.m_Destroyed && (object)mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy)
            {
                StartCoroutine(mb, routine);
            }
        }

        private static bool IsLiveAndEnabled(Component c)
        {
            return c.m_Registered && !c.m_Destroyed && c.m_Awoken && c.IsEnabledForLifecycle && c.m_GameObject.activeInHierarchy;
        }

        private static void RunStarts()
        {
            // Components added during Start get their Start in the same frame, as in Unity.
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                Component[] snapshot = s_Components.ToArray();
                foreach (Component c in snapshot)
                {
                    if (c.m_Started || !IsLiveAndEnabled(c))
                    {
                        continue;
                    }
                    c.m_Started = true;
                    any = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null)
                    {
                        SendMessage(mb, Message.Start);
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        private static void RunMessage(Message m)
        {
            Component[] snapshot = s_Components.ToArray();
            foreach (Component c in snapshot)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || !c.m_Started || !IsLiveAndEnabled(c))
                {
                    continue;
                }
                SendMessage(mb, m);
            }
        }

        private static void RunFixedUpdates(float scaledDelta)
        {
            s_FixedAccumulator += scaledDelta;
            int steps = 0;
            while (s_FixedAccumulator >= Time.s_FixedDeltaTime - 1e-7 && steps < MaxFixedStepsPerFrame)
            {
                s_FixedAccumulator -= Time.s_FixedDeltaTime;
                Time.s_FixedTime += Time.s_FixedDeltaTime;
                steps++;
                Time.s_InFixedUpdate = true;
                try
                {
                    RunMessage(Message.FixedUpdate);
                }
                finally
                {
                    Time.s_InFixedUpdate = false;
                }
            }
            // After ten catch-up steps the leftover time is dropped. For example, with timeScale
            // 20 and a fixedDeltaTime of 0.02, one frame adds about 0.333 s, which would be about
            // 16 fixed steps; only 10 run and the rest is lost. Unity bounds this catch-up through
            // Time.maximumDeltaTime, not through a step count.
            if (steps == MaxFixedStepsPerFrame)
            {
                s_FixedAccumulator = 0.0;
            }
        }

        private static void RunFrameHooks(float scaledDelta)
        {
            Component[] snapshot = s_Components.ToArray();
            foreach (Component c in snapshot)
            {
                if ((c is MonoBehaviour) || !HasFrameHook(c.GetType()) || !IsLiveAndEnabled(c))
                {
                    continue;
                }
                try
                {
                    c.StandInFrame(scaledDelta);
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c);
                }
            }
            // MonoBehaviour-derived stand-ins (UI ...) may override the hook too.
            foreach (Component c in snapshot)
            {
                if (!(c is MonoBehaviour) || !HasFrameHook(c.GetType()) || !IsLiveAndEnabled(c))
                {
                    continue;
                }
                try
                {
                    c.StandInFrame(scaledDelta);
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c);
                }
            }
        }

        private static bool HasFrameHook(Type type)
        {
            bool has;
            if (!s_FrameHookCache.TryGetValue(type, out has))
            {
                MethodInfo mi = type.GetMethod("StandInFrame", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                has = mi != null && mi.DeclaringType != typeof(Component);
                s_FrameHookCache[type] = has;
            }
            return has;
        }

        internal static void RequestQuit()
        {
            s_QuitRequested = true;
        }

        // ================================================================ coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.m_Destroyed || (object)owner.m_GameObject == null || owner.m_GameObject.m_IsAsset || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Routine = routine;
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && (object)routine.m_Owner == (object)owner)
            {
                routine.m_Done = true;
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if ((object)co.m_Owner == (object)owner && co.m_Routine == routine)
                {
                    co.m_Done = true;
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if ((object)co.m_Owner == (object)owner)
                {
                    co.m_Done = true;
                }
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            Coroutine[] snapshot = s_Coroutines.ToArray();
            foreach (Coroutine co in snapshot)
            {
                if (co.m_Done)
                {
                    continue;
                }
                MonoBehaviour owner = co.m_Owner;
                if (owner.m_Destroyed || (object)owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                    continue;
                }
                if (co.m_WaitsEndOfFrame != endOfFrame)
                {
                    continue;
                }
                if (IsReady(co))
                {
                    Advance(co);
                }
            }
        }

        private static bool IsReady(Coroutine co)
        {
            if (Time.s_FrameCount < co.m_ResumeFrame)
            {
                return false;
            }
            object wait = co.m_Wait;
            if (wait is WaitForSeconds)
            {
                return Time.s_Time >= co.m_ResumeTime - 1e-6;
            }
            Coroutine other = wait as Coroutine;
            if (other != null)
            {
                return other.m_Done;
            }
            AsyncOperation op = wait as AsyncOperation;
            if (op != null)
            {
                return op.isDone;
            }
            return true;
        }

        /// <summary>Runs the coroutine to its next wait (nested enumerators run at once, in place).</summary>
        private static void Advance(Coroutine co)
        {
            co.m_Wait = null;
            co.m_WaitsEndOfFrame = false;
            for (int guard = 0; guard < 100000; guard++)
            {
                if (co.m_Done)
                {
                    return;
                }
                if (co.m_Stack.Count == 0)
                {
                    co.m_Done = true;
                    return;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.m_Done = true;
                    Debug.LogException(e, co.m_Owner);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = y;
                if (y is WaitForEndOfFrame)
                {
                    co.m_WaitsEndOfFrame = true;
                    co.m_ResumeFrame = s_InEndOfFrame ? Time.s_FrameCount + 1 : Time.s_FrameCount;
                }
                else
                {
                    // Any other yield value, WaitForFixedUpdate and plain null alike, resumes in
                    // the next frame's coroutine pass after Update; Unity resumes
                    // WaitForFixedUpdate right after FixedUpdate instead.
                    co.m_ResumeFrame = Time.s_FrameCount + 1;
                    WaitForSeconds wfs = y as WaitForSeconds;
                    if (wfs != null)
                    {
                        co.m_ResumeTime = Time.s_Time + wfs.m_Seconds;
                    }
                }
                return;
            }
            // Unity has no such limit: there a coroutine that never yields freezes the player
            // loop.
            Debug.LogError("Coroutine did not yield after 100000 steps; stopped.");
            co.m_Done = true;
        }
    }
}
