/*
 * Caches assets loaded through Unity Addressables in AssetInfo entries keyed by path, with
 * reference counts. Repeated loads of one path reuse one entry, and the asset is released only
 * after every load has been matched by a release. Paths under the sprite-atlas folder name a
 * sprite inside an atlas: the atlas is loaded once as its own entry, and each sprite entry lists
 * it as a dependency and adds to its count. LoadSync blocks until the load finishes, while
 * LoadAsync attaches to a handle that concurrent requests for the same path share. Both record
 * non-GameObject assets on the caller's AssetRefData, and ReleaseAsset undoes one load, handling
 * dependencies before the entry itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.U2D;

public abstract class AssetManagerBase : MonoBehaviour
{
    /// <summary>
    /// Finished entries, keyed by path; a sprite path and its atlas path each get their own key.
    /// </summary>
    private Dictionary<string, AssetInfo> _loadedAssets = new Dictionary<string, AssetInfo>();
    /// <summary>
    /// Handles still loading, keyed by path; each completion handler removes its key.
    /// </summary>
    private Dictionary<string, AsyncOperationHandle> _loadingAssets = new Dictionary<string, AsyncOperationHandle>();
    /// <summary>
    /// Caches the outcome of CheckKeyExisted per path, including false, so a path found missing
    /// once is rejected from then on without another lookup.
    /// </summary>
    private Hashtable _existChecked = new Hashtable();

    
    /// <summary>
    /// Takes the text between the brackets, so "Assets/SpriteAtlases/ui.spriteatlas[icon]" yields
    /// "icon".
    /// </summary>
    private static readonly Regex SpriteNameRegex = new Regex("(?<=\\[).*(?=\\])");

    #region Sync
    /// <summary>
    /// Returns null when the key is missing or the load fails. A null refObj falls back to this
    /// manager's own GameObject, so the reference then lives on that object's AssetRefData.
    /// </summary>
    protected T LoadSync<T>(string assetPath, GameObject refObj) where T : UnityEngine.Object
    {
        var assetInfo = LoadSync_Internal<T>(assetPath);
        if (assetInfo == null)
            return null;
        
        var result = assetInfo.mainAsset as T;
        
        if (refObj == null)
            refObj = gameObject;
        
        //暂时不记录Prefab的引用关系，以免Release失效后出现一些无签名资源，导致报错
        if (typeof(T) != typeof(GameObject))
            AssetRefData.GetAssetRefData(refObj).AddAssetRef(assetPath);
        
        return result;
    }
    
    /// <summary>
    /// Each successful call adds one to the entry's RefCount and one to each dependency's count,
    /// whether the entry was cached, built from an atlas or newly loaded; ReleaseAsset relies on
    /// that balance.
    /// </summary>
    private AssetInfo LoadSync_Internal<T>(string assetPath) where T : UnityEngine.Object
    {
        if (!CheckKeyExisted<T>(assetPath))
            return null;

        AssetInfo assetInfo;
        
        if (_loadedAssets.ContainsKey(assetPath))
        {
            assetInfo = _loadedAssets[assetPath];
            // A cached sprite raises its atlas count too, so the atlas count equals the number of
            // live sprite loads. For example, sprite a loaded twice and sprite b once give an
            // atlas count of 3.
            foreach (var dependAssetInfo in assetInfo.depends)
                dependAssetInfo.RefCount++;
        }
        else if (IsInAtlas(assetPath))
        {
            AssetInfo atlasInfo = null;
            string atlasPath = GetAtlasPath(assetPath);
            string spriteName = GetSpriteName(assetPath);
            Sprite resultSprite;
            
            // The atlas entry is shared by all its sprites; each sprite load adds one to the
            // atlas count, which ReleaseAsset takes back.
            if (_loadedAssets.ContainsKey(atlasPath))
            {
                atlasInfo = _loadedAssets[atlasPath];
            }
            else
            {
                var atlasHandle = Addressables.LoadAssetAsync<SpriteAtlas>(atlasPath);
                
                // Blocks the calling thread until the atlas is ready; a failed load returns null
                // and creates no entry.
                atlasHandle.WaitForCompletion();
                if (atlasHandle.Status != AsyncOperationStatus.Succeeded)
                {
                    Debug.Log("asset not existed:" + assetPath);
                    return null;
                }

                var atlas = atlasHandle.Result;

                // The atlas entry is not counted for itself here; only the sprite loads below
                // raise its count.
                atlasInfo = ObjectPool<AssetInfo>.I.Get().SetAssetPath(atlasPath);
                atlasInfo.mainAsset = atlas;
                _loadedAssets[atlasPath] = atlasInfo;
            }

            resultSprite = atlasInfo.GetChildSprite(spriteName);
            assetInfo = ObjectPool<AssetInfo>.I.Get().SetAssetPath(assetPath);
            assetInfo.mainAsset = resultSprite;
            assetInfo.depends.Add(atlasInfo);
            atlasInfo.beDepends.Add(assetInfo);
            _loadedAssets[assetPath] = assetInfo;
            atlasInfo.RefCount++;
        }
        else
        {
            var handle = Addressables.LoadAssetAsync<T>(assetPath);
                
            handle.WaitForCompletion();
            if (handle.Status != AsyncOperationStatus.Succeeded)
            {
                Debug.Log("asset not existed:" + assetPath);
                return null;
            }
            
            assetInfo = ObjectPool<AssetInfo>.I.Get().SetAssetPath(assetPath);
            assetInfo.mainAsset = handle.Result;
            _loadedAssets[assetPath] = assetInfo;
        }

        assetInfo.RefCount++;
        return assetInfo;
    }
    #endregion
    
    #region Async
    /// <summary>
    /// On success cb runs before the reference is recorded; on failure cb gets null and nothing is
    /// recorded. Unlike LoadSync, sprites from atlases are not recorded here.
    /// </summary>
    protected void LoadAsync<T>(string assetPath, GameObject refObj, Action<T> cb, bool checkExisted = true) where T : UnityEngine.Object
    {
        LoadAsync_Internal<T>(assetPath, (assetInfo) =>
        {
            if (assetInfo == null)
            {
                cb?.Invoke(null);
                return;
            }
            cb?.Invoke(assetInfo.mainAsset as T);
            if (refObj == null)
                refObj = gameObject;
            //暂时不记录Prefab的引用关系，以免Release失效后出现一些无签名资源，导致报错
            if (typeof(T) != typeof(GameObject) && !IsInAtlas(assetPath))
                AssetRefData.GetAssetRefData(refObj).AddAssetRef(assetPath);
        }, checkExisted);
    }

    /// <summary>
    /// When checkExisted is false, the blocking CheckKeyExisted lookup is skipped, and a missing
    /// key shows up as a failed handle status instead.
    /// </summary>
    private void LoadAsync_Internal<T>(string assetPath, Action<AssetInfo> cb, bool checkExisted = true)
        where T : UnityEngine.Object
    {
        if (checkExisted && !CheckKeyExisted<T>(assetPath))
        {
            Debug.Log($"Asset key {assetPath} not exists, ignored");
            cb?.Invoke(null);
            return;
        }
            
        // A cached entry is answered synchronously, so cb runs before this method returns.
        if (_loadedAssets.ContainsKey(assetPath))
        {
            var assetInfo = _loadedAssets[assetPath];
            assetInfo.RefCount++;
            foreach (var dependAssetInfo in assetInfo.depends)
                dependAssetInfo.RefCount++;
            cb?.Invoke(assetInfo);
            return;
        }
        
        if (IsInAtlas(assetPath))
        {
            string atlasPath = GetAtlasPath(assetPath);
            string spriteName = GetSpriteName(assetPath);
            AssetInfo atlasInfo = null;
            // When the atlas is already loaded, the sprite entry is built and counted at once and
            // cb runs synchronously, with the same counts as the sync path.
            if (_loadedAssets.ContainsKey(atlasPath))
            {
                atlasInfo = _loadedAssets[atlasPath];
                var resultSprite = atlasInfo.GetChildSprite(spriteName);
                var assetInfo = ObjectPool<AssetInfo>.I.Get().SetAssetPath(assetPath);
                assetInfo.mainAsset = resultSprite;
                assetInfo.depends.Add(atlasInfo);
                atlasInfo.beDepends.Add(assetInfo);
                _loadedAssets[assetPath] = assetInfo;

                atlasInfo.RefCount++;
                assetInfo.RefCount++;
                cb?.Invoke(assetInfo);
                return;
            }
            
            // The atlas handle is shared by all pending requests for sprites of that atlas, and
            // each request adds its own Completed handler. The TryGetValue checks below let the
            // first handler create the entries and later ones reuse them. Requests for sprites a
            // and b from an unloaded atlas share one load and leave the atlas count at 2.
            var handle = GetAsyncLoadHandle<SpriteAtlas>(atlasPath);
            handle.Completed += _ha =>
            {
                // Dropping the handle means a later request that finds no cached entry starts a
                // new load rather than reusing this one, including after a failure.
                _loadingAssets.Remove(atlasPath);
                if (handle.Status != AsyncOperationStatus.Succeeded)
                {
                    Debug.Log("asset not existed:" + assetPath);
                    cb?.Invoke(null);
                    return;
                }
                
                var atlas = handle.Result as SpriteAtlas;
                if (!_loadedAssets.TryGetValue(atlasPath, out atlasInfo))
                {
                    atlasInfo = ObjectPool<AssetInfo>.I.Get().SetAssetPath(atlasPath);
                    atlasInfo.mainAsset = atlas;
                    _loadedAssets[atlasPath] = atlasInfo;
                }
                
                if (!_loadedAssets.TryGetValue(assetPath, out var assetInfo))
                {
                    var resultSprite = atlasInfo.GetChildSprite(spriteName);
                    assetInfo = ObjectPool<AssetInfo>.I.Get().SetAssetPath(assetPath); 
                    assetInfo.mainAsset = resultSprite;
                    assetInfo.depends.Add(atlasInfo);
                    atlasInfo.beDepends.Add(assetInfo);
                    _loadedAssets[assetPath] = assetInfo;
                }

                atlasInfo.RefCount++;
                assetInfo.RefCount++;
                // An exception from the caller's callback is logged with the path and swallowed;
                // the counts raised above stay raised.
                try
                {
                    cb?.Invoke(assetInfo);
                    
                }
                catch
                {
                    Debug.LogError($"error after success load asset async:{assetPath}");
                }
            };
            return;
        }

        {
            // Concurrent requests for the same path share one AssetInfo, created by the first
            // completion.
            var handle = GetAsyncLoadHandle<T>(assetPath);
            // Each handler adds one to the shared entry, so two concurrent requests leave RefCount
            // at 2.
            handle.Completed += _h =>
            {
                _loadingAssets.Remove(assetPath);
                if (handle.Status != AsyncOperationStatus.Succeeded)
                {
                    Debug.Log("asset not existed:" + assetPath);
                    cb?.Invoke(null);
                    return;
                }
                
                if (!_loadedAssets.TryGetValue(assetPath, out var assetInfo))
                {
                    assetInfo = ObjectPool<AssetInfo>.I.Get().SetAssetPath(assetPath);
                    assetInfo.mainAsset = _h.Result as T;
                    _loadedAssets[assetPath] = assetInfo;
                }
                
                assetInfo.RefCount++;
                cb?.Invoke(assetInfo);
            };
        }
    }

    #endregion

    /// <summary>
    /// Undoes one load; a path with no cached entry is ignored. A dependency that reaches zero is
    /// detached from this entry and released. For example, with atlas count 3 (sprite a twice,
    /// sprite b once), the atlas is released on the third sprite release.
    /// </summary>
    protected void ReleaseAsset(string assetPath)
    {
        if (!_loadedAssets.ContainsKey(assetPath))
            return;

        // A sprite entry decrements the atlas; the sprite entry itself is dropped from the cache
        // without an Addressables release once its own count reaches zero.
        if (IsInAtlas(assetPath))
        {
            var assetInfo = _loadedAssets[assetPath];
            assetInfo.RefCount--;
            
            // ToArray copies the list because entries are removed from depends inside the loop,
            // and changing a List while iterating it throws.
            foreach (var dependAssetInfo in assetInfo.depends.ToArray())
            {
                dependAssetInfo.RefCount--;
                if (dependAssetInfo.RefCount <= 0)
                {
                    assetInfo.depends.Remove(dependAssetInfo);
                    ReleaseAsset_Internal(dependAssetInfo);
                }
            }

            if (assetInfo.RefCount <= 0)
            {
                foreach (var dependAssetInfo in assetInfo.depends)
                    dependAssetInfo.beDepends.Remove(assetInfo);
                assetInfo.depends.Clear();
                assetInfo.mainAsset = null;
                _loadedAssets.Remove(assetPath);
                ObjectPool<AssetInfo>.I.Release(assetInfo);
            }
        }
        else
        {
            var assetInfo = _loadedAssets[assetPath];
            assetInfo.RefCount--;

            foreach (var dependAssetInfo in assetInfo.depends.ToArray())
            {
                dependAssetInfo.RefCount--;
                if (dependAssetInfo.RefCount <= 0)
                {
                    assetInfo.depends.Remove(dependAssetInfo);
                    ReleaseAsset_Internal(dependAssetInfo);
                }
            }
            
            // The entry's asset is handed back to Addressables only at zero; until then the cached
            // entry stays available for reuse.
            if (assetInfo.RefCount <= 0)
                ReleaseAsset_Internal(assetInfo);
        }
    }

    //若要销毁预制件请使用Addressable.ReleaseInstance
    private void ReleaseAsset_Internal(AssetInfo assetInfo)
    {
        if (!assetInfo.Actived)
        {
            return;
        }
        
        // Called once per entry, when its count reaches zero; the entry then goes back to the
        // AssetInfo pool.
        Addressables.Release(assetInfo.mainAsset);
        assetInfo.mainAsset = null;
        _loadedAssets.Remove(assetInfo.assetPath);
        ObjectPool<AssetInfo>.I.Release(assetInfo);
    }

    protected void UnloadManually_Internal()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    /// <summary>
    /// Blocks on a location lookup for the key and type; a key with no locations counts as missing.
    /// </summary>
    private bool CheckKeyExisted<T>(string assetPath)
    {
        if (_existChecked.ContainsKey(assetPath))
            return (bool) _existChecked[assetPath];
        
        var locationHandle = Addressables.LoadResourceLocationsAsync(assetPath, typeof(T));
        locationHandle.WaitForCompletion();
        bool existed = locationHandle.Result.Count > 0;
        _existChecked.Add(assetPath, existed);

        return existed;
    }
    
    /// <summary>
    /// The atlas file itself ends in .spriteatlas and is loaded as a plain asset; any other path
    /// under the folder is treated as atlas[sprite].
    /// </summary>
    private bool IsInAtlas(string assetPath)
    {
        return assetPath.StartsWith("Assets/SpriteAtlases/", StringComparison.Ordinal)
               && !assetPath.EndsWith(".spriteatlas", StringComparison.Ordinal);
    }
    
    /// <summary>
    /// Cuts at the last '[', so "Assets/SpriteAtlases/ui.spriteatlas[icon]" gives
    /// "Assets/SpriteAtlases/ui.spriteatlas". Without a '[', the path is logged and Substring gets
    /// -1, which throws ArgumentOutOfRangeException.
    /// </summary>
    private string GetAtlasPath(string assetPath)
    {
        var endPos = assetPath.LastIndexOf("[");
        if (endPos < 0)
        {
            Debug.Log(assetPath);
        }
        return assetPath.Substring(0, endPos);
    }

    private string GetSpriteName(string assetPath)
    {
        return SpriteNameRegex.Match(assetPath).Value;
    }

    /// <summary>
    /// Returns the in-flight handle for the path when one exists, so concurrent loads share it;
    /// otherwise it starts a load and records it until a completion handler removes it.
    /// </summary>
    private AsyncOperationHandle GetAsyncLoadHandle<T>(string assetPath)
    {
        AsyncOperationHandle handle;
        if (_loadingAssets.ContainsKey(assetPath))
        {
            handle = _loadingAssets[assetPath];
        }
        else
        {
            handle = Addressables.LoadAssetAsync<T>(assetPath);
            _loadingAssets[assetPath] = handle;
        }

        return handle;
    }
    
    protected static bool _onDestroy = false;

    protected virtual void OnDestroy()
    {
        _onDestroy = true;
    }
}
