using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

/// <summary>
/// One cached asset of AssetManagerBase: the loaded asset, how many users hold it, and the
/// entries it depends on (a sprite entry depends on its atlas entry) or that depend on it.
/// Entries are pooled; an entry is Actived from Get until it goes back to the pool.
/// </summary>
public class AssetInfo : IPoolItem
{
    public UnityEngine.Object mainAsset;

    public int RefCount;

    public string assetPath { get; private set; }

    /// <summary>
    /// True while the entry is handed out by the pool, false once it has been released.
    /// </summary>
    public bool Actived { get; private set; }

    /// <summary>
    /// Entries this one holds a count on.
    /// </summary>
    public readonly List<AssetInfo> depends = new List<AssetInfo>();

    /// <summary>
    /// Entries that hold a count on this one.
    /// </summary>
    public readonly List<AssetInfo> beDepends = new List<AssetInfo>();

    public AssetInfo SetAssetPath(string path)
    {
        assetPath = path;
        return this;
    }

    /// <summary>
    /// The named sprite of an atlas entry; a sprite entry gives its own sprite. Null when the
    /// atlas has no such sprite or the asset is neither.
    /// </summary>
    public Sprite GetChildSprite(string spriteName)
    {
        if (mainAsset is SpriteAtlas atlas)
            return atlas.GetSprite(spriteName);

        return mainAsset as Sprite;
    }

    public void OnGet()
    {
        Actived = true;
    }

    public void OnRelease()
    {
        Actived = false;
        mainAsset = null;
        RefCount = 0;
        assetPath = null;
        depends.Clear();
        beDepends.Clear();
    }

    public class Pool : ObjectPool<AssetInfo>
    {
        protected override AssetInfo CreateNewOne()
        {
            return new AssetInfo();
        }
    }
}
