/*
 * Opens the hero dismissal list and a confirmation window for one hero, then sends the dismissal
 * request. fn_OpenDismissWindow stores the chosen hero in HeroID, and Click_DismissHero later
 * sends that id through the avatar. The list itself comes from Dismiss_SetParament, which Start
 * initialises.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using LitJson;
public class DismissHero : MonoBehaviour {

    public static DismissHero self;

    public GameObject DismissList;
    public GameObject DismissAskWindow;

    public Dismiss_SetParament dis_SetPara;

    public Text Text_Content;
    public Text Text_MoneyNum;
    public Text Text_NoBodyTips;
    public RectTransform Sprite_BG;

    int HeroID;

    void Start() {
        self = this;
        dis_SetPara.fn_SetInitParament();
    }

    public void Click_OpenDismissListWindow() {
        DismissList.SetActive(true);
        MainSound.self.fn_ClickSound();

        fn_CheckTipsShow();
    }

    public void fn_CheckTipsShow() {
        // The no-one tip shows only while the dismissal list has no entries.
        Text_NoBodyTips.gameObject.SetActive(Dismiss_SetParament.self.DictList.Count == 0);
    }

    public void fn_OpenDismissWindow(int heroId) {
        HeroID = heroId;
        Dictionary<string, int> value = UI.inst.player().fn_GetListInfo_Hero(heroId);
        int dismissRata = JSonLoader.self.GetLocalConfigure("RecruitRata");

        string name = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, heroId, "heroName").ToString());
        int miss_price = value["recruitPrice"];
        // A price type of 0 selects the copper word, and any other value selects the gold word.
        string miss_priceType = (value["recruitPriceType"] == 0 ? "铜币" : "金版");
        int heroLevel = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, heroId, "strength").ToString());

        Sprite_BG.Find("Sprite_Icon").GetComponent<Image>().sprite = GeneralResources.self.HeroIcon[heroId - 1];
        // Frames go in steps of three strength levels: strength 1 to 3 uses Icon_Frame[0], and 4
        // to 6 uses Icon_Frame[1].
        Sprite_BG.Find("Sprite_Frame").GetComponent<Image>().sprite = GeneralResources.self.Icon_Frame[(heroLevel - 1) / 3];
        // Leading full-width spaces indent the first line. The percentage comes from the
        // RecruitRata config entry.
        Text_Content.text = "\u3000\u3000确定要辞退<" + name + ">吗？\n将退还" + dismissRata + "%的花费:";
        Text_MoneyNum.text = miss_price + miss_priceType + "。";
        DismissAskWindow.SetActive(true);
        MainSound.self.fn_ClickSound();
    }

    public void Click_DismissHero() {
        MainSound.self.fn_ClickSound();
        UI.inst.player().reqDismissHero(HeroID);
    }

}
