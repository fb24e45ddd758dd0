// Stand-in for Unity Addressables (UnityEngine.ResourceManagement.AsyncOperations): operation handles.
// Holds only what src/ calls. An operation finishes on the next StandIn.Engine frame, or at once when
// WaitForCompletion() is called; Completed handlers then run (a handler added after it finished runs
// immediately).
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>
    /// This stub defines only the three statuses; the enum members and their values are the same as
    /// in Addressables.
    /// </summary>
    public enum AsyncOperationStatus
    {
        None = 0,
        Succeeded = 1,
        Failed = 2,
    }

    public struct AsyncOperationHandle
    {
        internal readonly AddressableOperation m_Op;

        internal AsyncOperationHandle(AddressableOperation op)
        {
            m_Op = op;
        }

        /// <summary>
        /// With no operation, Result gives null and Status gives None here, whereas Addressables
        /// throws when these are read from an invalid handle.
        /// </summary>
        public object Result
        {
            get { return m_Op == null ? null : m_Op.Result; }
        }

        public AsyncOperationStatus Status
        {
            get { return m_Op == null ? AsyncOperationStatus.None : m_Op.Status; }
        }

        public bool IsDone
        {
            get { return m_Op == null || m_Op.IsDone; }
        }

        /// <summary>
        /// Only a default handle is invalid in this stub. Addressables also invalidates a handle
        /// once it has been released, which never happens here because every Release overload has
        /// an empty body.
        /// </summary>
        public bool IsValid()
        {
            return m_Op != null;
        }

        public object WaitForCompletion()
        {
            if (m_Op == null)
            {
                return null;
            }
            m_Op.Complete();
            return m_Op.Result;
        }

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                if (m_Op != null && value != null)
                {
                    AddressableOperation op = m_Op;
                    op.AddCompleted(value, () => value(new AsyncOperationHandle(op)));
                }
            }
            remove
            {
                if (m_Op != null)
                {
                    m_Op.RemoveCompleted(value);
                }
            }
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal readonly AddressableOperation m_Op;

        internal AsyncOperationHandle(AddressableOperation op)
        {
            m_Op = op;
        }

        public TObject Result
        {
            get { return m_Op != null && m_Op.Result is TObject t ? t : default(TObject); }
        }

        public AsyncOperationStatus Status
        {
            get { return m_Op == null ? AsyncOperationStatus.None : m_Op.Status; }
        }

        public bool IsDone
        {
            get { return m_Op == null || m_Op.IsDone; }
        }

        public bool IsValid()
        {
            return m_Op != null;
        }

        public TObject WaitForCompletion()
        {
            if (m_Op == null)
            {
                return default(TObject);
            }
            m_Op.Complete();
            return Result;
        }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (m_Op != null && value != null)
                {
                    AddressableOperation op = m_Op;
                    op.AddCompleted(value, () => value(new AsyncOperationHandle<TObject>(op)));
                }
            }
            remove
            {
                if (m_Op != null)
                {
                    m_Op.RemoveCompleted(value);
                }
            }
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> obj)
        {
            return new AsyncOperationHandle(obj.m_Op);
        }
    }

    /// <summary>One load: runs its work once (next frame or on WaitForCompletion), then calls its handlers.</summary>
    internal sealed class AddressableOperation
    {
        private static readonly List<AddressableOperation> s_Pending = new List<AddressableOperation>();
        private static bool s_Hooked;

        private Func<object> m_Work;
        private readonly string m_Description;
        private readonly List<KeyValuePair<Delegate, Action>> m_Completed = new List<KeyValuePair<Delegate, Action>>();
        private bool m_Running;

        internal object Result;
        internal AsyncOperationStatus Status;
        internal bool IsDone;

        /// <summary>work answers the result, or null for failure (or throws).</summary>
        internal AddressableOperation(Func<object> work, string description)
        {
            m_Work = work;
            m_Description = description;
            if (!s_Hooked)
            {
                s_Hooked = true;
                StandIn.Engine.FrameTick += CompletePending;
            }
            s_Pending.Add(this);
        }

        private static void CompletePending()
        {
            if (s_Pending.Count == 0)
            {
                return;
            }
            // Operations started by these handlers finish on the next frame.
            AddressableOperation[] ops = s_Pending.ToArray();
            foreach (AddressableOperation op in ops)
            {
                op.Complete();
            }
        }

        internal void Complete()
        {
            if (IsDone || m_Running)
            {
                return;
            }
            m_Running = true;
            s_Pending.Remove(this);
            try
            {
                Result = m_Work();
                // A null result counts as failure here, and a thrown exception is only logged;
                // Addressables keeps the exception on the handle as OperationException, which this
                // stub does not offer.
                Status = Result != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            }
            catch (Exception e)
            {
                Result = null;
                Status = AsyncOperationStatus.Failed;
                Debug.LogError(m_Description + " failed: " + e);
            }
            m_Work = null;
            IsDone = true;
            KeyValuePair<Delegate, Action>[] handlers = m_Completed.ToArray();
            m_Completed.Clear();
            foreach (KeyValuePair<Delegate, Action> handler in handlers)
            {
                Invoke(handler.Value);
            }
        }

        internal void AddCompleted(Delegate key, Action invoke)
        {
            if (IsDone)
            {
                Invoke(invoke);
            }
            else
            {
                m_Completed.Add(new KeyValuePair<Delegate, Action>(key, invoke));
            }
        }

        internal void RemoveCompleted(Delegate key)
        {
            int i = m_Completed.FindIndex(p => p.Key == key);
            if (i >= 0)
            {
                m_Completed.RemoveAt(i);
            }
        }

        private static void Invoke(Action invoke)
        {
            // As in Addressables, an exception in one handler is logged and the others still run.
            try
            {
                invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }
}
