using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// A workshop unit that lines are drawn between: a line runs from a child's EndPos to its
    /// parent's StartPos.
    /// </summary>
    public interface IConnectedByLine
    {
        Transform StartPos { get; }

        Transform EndPos { get; }
    }
}
