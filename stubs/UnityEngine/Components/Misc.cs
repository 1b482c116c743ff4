// Stand-in for the Unity engine (CanvasGroup, AssetBundle, Handheld).
using System.IO;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }

    // Bundles cannot be read here: a missing file gives null, as in Unity, and a bundle that
    // exists opens with no assets in it.
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            AssetBundle bundle = new AssetBundle();
            bundle.name = Path.GetFileName(path);
            return bundle;
        }

        public Object LoadAsset(string name)
        {
            return null;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return new T[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    // The device has no vibrator here.
    public class Handheld
    {
        public static void Vibrate()
        {
        }
    }
}
