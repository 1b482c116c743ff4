using UnityEngine;

public class LanguageChoice : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}

    //语言切换。将下方Dropdown和本方法进行绑定(附带参数)
    public void Click_SwitchLanguages(string LanguageName) {
        Localization.SwitchLanguage(LanguageName);
    }
}
