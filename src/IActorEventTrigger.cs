using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    /// A trigger that an effect node fires with an event (hit, kill, ...) and the actors it
    /// concerns.
    /// </summary>
    public interface IActorEventTrigger : ITriggerBase
    {
        void TriggerEvent(Actor sender, NodeEvent eve, IList<Actor> actors);
    }
}
