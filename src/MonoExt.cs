/*
 * Extension methods on Transform and MonoBehaviour that destroy or visit the direct children of a
 * transform; grandchildren are never touched.
 */
using System;
using UnityEngine;

namespace Dradavio
{
    public static class MonoExt
    {
        /// <summary>
        /// Walks from the last child down, so removing a child never shifts the index of one not
        /// yet visited. A child is kept when skipFilter returns true. Destroy defers removal until
        /// the end of the frame, so childCount stays unchanged until then.
        /// </summary>
        public static void DestroyAllChildren(this Transform tr, bool immediately = false, Func<Transform, bool> skipFilter = null)
        {
            for (int i = tr.childCount - 1; i >= 0; i--)
            {
                var child = tr.GetChild(i);
                if (skipFilter == null || !skipFilter(child))
                {
                    if (immediately)
                    {
                        UnityEngine.Object.DestroyImmediate(child.gameObject);
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(child.gameObject);
                    }
                }
            }
        }

        public static void ForeachChild(this MonoBehaviour mb, Action<GameObject> act)
        {
            mb.transform.ForeachChild(act);
        }

        /// <summary>
        /// The child count is read once before the loop, so act must not add, remove or reparent
        /// children.
        /// </summary>
        public static void ForeachChild(this Transform tr, Action<GameObject> act)
        {
            var cnt = tr.childCount;
            for (int i = 0; i < cnt; i++)
            {
                var child = tr.GetChild(i);
                act(child.gameObject);
            }
        }
    }
}
