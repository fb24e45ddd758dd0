/*
 * Keeps, per GameObject, the asset paths loaded on its behalf. GetAssetRefData finds or adds the
 * component, and each recorded path is passed to AssetManager.Release either singly through
 * ReleaseAssetRef or all together when the object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetRefData : MonoBehaviour
{
    private List<string> AssetRefList = new List<string>();

    public static AssetRefData GetAssetRefData(GameObject gameObject)
    {
        var assetRefData = gameObject.GetComponent<AssetRefData>();
        if (assetRefData != null)
            return assetRefData;
        return gameObject.AddComponent<AssetRefData>();
    }

    public void AddAssetRef(string assetPath)
    {
        AssetRefList.Add(assetPath);
    }

    public void ReleaseAssetRef(string assetPath)
    {
        // List.Remove drops only the first match, so a path recorded twice keeps one entry for the
        // second release.
        AssetRefList.Remove(assetPath);
        AssetManager.Release(assetPath);
    }

    void OnDestroy()
    {
        foreach (var assetPath in AssetRefList)
        {
            AssetManager.Release(assetPath);
        }
    }
}
