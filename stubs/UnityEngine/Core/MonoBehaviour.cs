// Stand-in for UnityEngine (Unity engine): MonoBehaviour. Holds only what src/ calls.
// Its messages (Awake, OnEnable, Start, Update, ...) are found by reflection and called by
// the stand-in's frame loop, StandIn.Engine.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Starts a coroutine: it runs at once up to its first yield, then is resumed by the
        /// frame loop. Fails (logs an error, returns null) when the object is inactive.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StandIn.Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            StandIn.Engine.StopCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            StandIn.Engine.StopCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            StandIn.Engine.StopAllCoroutines(this);
        }

        internal override void StandInAwake()
        {
            StandIn.Engine.SendMessage(this, StandIn.Engine.Message.Awake);
        }

        internal override void StandInEnable()
        {
            StandIn.Engine.SendMessage(this, StandIn.Engine.Message.OnEnable);
        }

        internal override void StandInDisable()
        {
            StandIn.Engine.SendMessage(this, StandIn.Engine.Message.OnDisable);
        }

        internal override void StandInDestroy()
        {
            StandIn.Engine.SendMessage(this, StandIn.Engine.Message.OnDestroy);
        }
    }
}
