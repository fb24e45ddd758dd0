// Stand-in for Unity Addressables (UnityEngine.AddressableAssets.Addressables). Holds only what src/ calls.
// An address is a path under the Assets root ("Assets/Configs/Actor.csv"); see AddressableLoader for what
// each kind of address loads as, and StandIn.AssetsRoot for where the Assets root is.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            string address = AddressableLoader.Normalize(key);
            var op = new AddressableOperation(() => AddressableLoader.LoadAsset(address, typeof(TObject)),
                "LoadAssetAsync<" + typeof(TObject).Name + ">(" + address + ")");
            return new AsyncOperationHandle<TObject>(op);
        }

        /// <summary>
        /// One location when the address can be loaded as type (or as anything when type is null), none
        /// otherwise; the label "Preload" gives the addresses listed in Assets/preload.txt.
        /// </summary>
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
        {
            string address = AddressableLoader.Normalize(key);
            var op = new AddressableOperation(() => AddressableLoader.Locations(address, type),
                "LoadResourceLocationsAsync(" + address + ")");
            return new AsyncOperationHandle<IList<IResourceLocation>>(op);
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            string address = AddressableLoader.Normalize(key);
            var op = new AddressableOperation(() =>
            {
                GameObject prefab = AddressableLoader.LoadAsset(address, typeof(GameObject)) as GameObject;
                if (prefab == null)
                {
                    return null;
                }
                return parent != null ? Object.Instantiate(prefab, parent, instantiateInWorldSpace) : Object.Instantiate(prefab);
            }, "InstantiateAsync(" + address + ")");
            return new AsyncOperationHandle<GameObject>(op);
        }

        /// <summary>Loaded assets stay cached for the run, so releasing changes nothing here.</summary>
        public static void Release<TObject>(TObject obj)
        {
        }

        public static void Release(AsyncOperationHandle handle)
        {
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
        }

        /// <summary>Destroys an instance made by InstantiateAsync.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null)
            {
                return false;
            }
            Object.Destroy(instance);
            return true;
        }
    }
}
