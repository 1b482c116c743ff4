// Stand-in for the asset framework's resource manager, which loads assets out of asset bundles.
// Here a bundle's asset is the file of that name in the game's data folder (the Unity Resources
// folder: its top level or its Datas folder), read through UnityEngine.Resources.
using System.IO;
using UnityEngine;

public class ResourceManager
{
    /// <summary>
    /// The asset named assetName (e.g. "d_hero.py.datas.json", "FilterLib.txt"), or null when the
    /// data folder has none.
    /// </summary>
    public T LoadAsset<T>(string abName, string assetName) where T : Object
    {
        string name = Path.GetFileNameWithoutExtension(assetName);
        T asset = Resources.Load<T>(name);
        if (asset == null)
            asset = Resources.Load<T>("Datas/" + name);
        if (asset == null)
            Debug.Log("ResourceManager: no asset " + assetName + " in " + abName);
        return asset;
    }
}
