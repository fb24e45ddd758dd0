using UnityEngine;

namespace Dradavio
{
    //把一个接口 可以抽象成为一个 能力
    public interface INodeCapacity
    {
        /// <summary>
        /// Returns a count, such as how many slots or children a node can take.
        /// </summary>
        public int GetCapacity();
    }
}
