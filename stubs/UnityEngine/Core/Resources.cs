// Stand-in for UnityEngine (Unity engine): Resources and AsyncOperation. Holds only what src/
// calls. Nothing is unloaded; the operation is done at once.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone
        {
            get { return true; }
        }

    }
}
