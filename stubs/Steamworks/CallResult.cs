// Stand-in for Steamworks.NET (CallResult<T> / Callback<T> dispatch). Holds only what src/ calls.
// Both are answered from the in-memory SteamBackend when SteamAPI.RunCallbacks() runs.
using System;

namespace Steamworks
{
    public abstract class CallResult
    {
        internal abstract bool TryDispatch();
    }

    public sealed class CallResult<T> : CallResult, IDisposable where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate m_Func;
        private SteamAPICall_t m_hAPICall;
        private bool m_Active;

        private CallResult(APIDispatchDelegate func)
        {
            m_Func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        /// <summary>Waits for the answer to hAPICall; it is delivered on a later SteamAPI.RunCallbacks().</summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                m_Func = func;
            }
            m_hAPICall = hAPICall;
            m_Active = true;
            SteamBackend.AddPendingCallResult(this);
        }

        public void Dispose()
        {
            m_Active = false;
            SteamBackend.RemovePendingCallResult(this);
        }

        internal override bool TryDispatch()
        {
            if (!m_Active)
            {
                return true;
            }
            object payload;
            bool ioFailure;
            // Unlike Steam, which may answer a call only after several RunCallbacks, the backend
            // stores the answer as soon as the call is made, so the first RunCallbacks after Set
            // delivers it.
            if (!SteamBackend.TryTakeCallResult(m_hAPICall, out payload, out ioFailure))
            {
                return false;
            }
            m_Active = false;
            T value = payload is T t ? t : default(T);
            if (m_Func != null)
            {
                m_Func(value, ioFailure || !(payload is T));
            }
            return true;
        }
    }

    public abstract class Callback
    {
        internal abstract void Dispatch(object payload);
    }

    public sealed class Callback<T> : Callback, IDisposable where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate m_Func;

        private Callback(DispatchDelegate func)
        {
            m_Func = func;
        }

        /// <summary>Registers func; it hears every posted T on SteamAPI.RunCallbacks() until disposed.</summary>
        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            SteamBackend.RegisterCallback(callback);
            return callback;
        }

        public void Dispose()
        {
            SteamBackend.UnregisterCallback(this);
        }

        internal override void Dispatch(object payload)
        {
            if (payload is T t && m_Func != null)
            {
                m_Func(t);
            }
        }
    }
}
