// Stand-in for Unity's scene loading (Unity engine): what the host needs to build the boot scene's objects
// as a scene file would hold them. Not a Unity type.
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace StandIn
{
    public static class SceneObjects
    {
        /// <summary>
        /// A scene object as it is deserialized, not yet awake: a GameObject holding the given components, each
        /// serialized Object-typed field of the project's components holding a blank object on a child named
        /// after the field (as a blank prefab does). Object.Instantiate wakes a live copy.
        /// </summary>
        public static GameObject Create(string name, params Type[] components)
        {
            GameObject go = Engine.CreatePrefab(name);
            foreach (Type type in components)
            {
                Component c = go.GetComponent(type) ?? go.AddComponent(type);
                AddressableLoader.FillComponent(c, go, 0);
            }
            return go;
        }
    }
}
