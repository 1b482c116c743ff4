/*
 * On each M key press, loads a bundle from streaming assets and instantiates its HeroParent asset.
 * It then unloads the bundle while keeping the instance, and rebinds every renderer's material to
 * the shader of the same name found at run time.
 */
using UnityEngine;
using LitJson;

public class LoadHeroModel : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.M))
        {
            AssetBundle MM = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/heromodel.unity3d");
            if (MM == null)
            {
                return;
            }
            Object obj = MM.LoadAsset("HeroParent");
            if (obj == null)
            {
                return;
            }
            GameObject go = Instantiate(obj) as GameObject;
            MM.Unload(false);
            
            Renderer[] MS = go.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < MS.Length; i++)
            {
                MS[i].material.shader = Shader.Find(MS[i].material.shader.name);
            }
        }
    }
}
