/*
 * Builds two reward tables inside the Black_AwardTable panel from the rows of
 * JSonLoader.self.RankLevel. Rows with mode "0" go under ParentQY and rows with mode "1" go under
 * ParentDF, and any row whose copper is "0" is skipped. Start finds the frames and parents by
 * child name, then builds both tables once in create mode. Click_OpenAwardTable only plays the
 * click sound and shows the panel; it does not rebuild the tables.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class AwardTable : MonoBehaviour
{
    public Transform Black_AwardTable;
    public Transform ref_QunYing;
    public Transform ref_DianFeng;

    private Transform Frame_QunYing;
    private Transform Frame_DianFeng;

    private Transform ParentQY;
    private Transform ParentDF;
    public Sprite[] TitleIcons = new Sprite[3];

    private void Start()
    {
        Frame_QunYing = Black_AwardTable.Find("Frame_QunYing");
        Frame_DianFeng = Black_AwardTable.Find("Frame_DianFeng");
        ParentQY = Frame_QunYing.Find("ParentQY");
        ParentDF = Frame_DianFeng.Find("ParentDF");
        fn_CreateSet_TableQY(true);
        fn_CreateSet_TableDF(true);
    }
    /// <summary>
    /// With CreateOrSet true, each kept row gets a fresh copy of ref_QunYing. With false, the
    /// existing children of ParentQY are refilled in place, so the kept rows must match the ones
    /// created earlier in order and count, or GetChild runs out of range.
    /// </summary>
    void fn_CreateSet_TableQY(bool CreateOrSet = false)
    {
        int count = 0;
        for (int i = 0; i < JSonLoader.self.RankLevel.Count; i++)
        {
            JsonData DicRoot = JSonLoader.self.RankLevel[i];
            if (DicRoot["copper"].ToString() == "0") continue;
            if (DicRoot["mode"].ToString() != "0") continue;

            count++;
            RectTransform item = ((CreateOrSet) ? Instantiate(ref_QunYing) : ParentQY.GetChild(count - 1)).GetComponent<RectTransform>();

            if (CreateOrSet)
            {
                item.SetParent(ParentQY);
                item.localScale = Vector3.one;
                // Rows are stacked downward by their own height, starting one row below the top.
                // For example, the third kept row with a height of 40 sits at y = -120.
                item.anchoredPosition3D = new Vector3(0, -count * item.sizeDelta.y, 0);
            }

            item.Find("Text_Rank").GetComponent<Text>().text = DicRoot["rank"].ToString();
            item.Find("Text_Copper").GetComponent<Text>().text = DicRoot["copper"].ToString();
            item.Find("Text_Reputation").GetComponent<Text>().text = DicRoot["reputation"].ToString();
            item.Find("Text_Item").GetComponent<Text>().text = Localization.Get(DicRoot["AwardText"].ToString());
        }
    }
    void fn_CreateSet_TableDF(bool CreateOrSet = false)
    {
        int count = 0;
        for (int i = 0; i < JSonLoader.self.RankLevel.Count; i++)
        {
            JsonData DicRoot = JSonLoader.self.RankLevel[i];
            if (DicRoot["copper"].ToString() == "0") continue;
            if (DicRoot["mode"].ToString() != "1") continue;

            count++;
            RectTransform item = ((CreateOrSet) ? Instantiate(ref_DianFeng) : ParentDF.GetChild(count - 1)).GetComponent<RectTransform>();

            if (CreateOrSet)
            {
                item.SetParent(ParentDF);
                item.localScale = Vector3.one;
                item.anchoredPosition3D = new Vector3(0, -count * item.sizeDelta.y, 0);
            }


            string ConKey = DicRoot["Condition"].ToString();

            item.Find("Text_Rank").GetComponent<Text>().text = DicRoot["rank"].ToString();

            // The condition text is the localized key, followed by baseScore only when the key is
            // IDS_MATCH_TABLE_ConditionDFST. For every other key an empty JsonData is appended,
            // which adds nothing to the text.
            item.Find("Text_Condition").GetComponent<Text>().text = Localization.Get(ConKey) + (ConKey.Equals("IDS_MATCH_TABLE_ConditionDFST") ? DicRoot["baseScore"] : (JsonData)"");

            item.Find("Text_Copper").GetComponent<Text>().text = DicRoot["copper"].ToString();
            item.Find("Text_Reputation").GetComponent<Text>().text = DicRoot["reputation"].ToString();
            item.Find("Text_Item").GetComponent<Text>().text = Localization.Get(DicRoot["AwardText"].ToString());
        }
    }

    public void Click_OpenAwardTable()
    {
        MainSound.self.fn_ClickSound ();
        Black_AwardTable.gameObject.SetActive(true);
    }
}
