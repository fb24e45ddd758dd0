using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    /// An effect that acts on the actors a trigger hands it.
    /// </summary>
    public interface IActorEffect : IEffectBase
    {
        void Effect(Actor sender, IList<Actor> targtes);
    }
}
