/*
 * Shows the main quest story dialog, a title pop-up for the current main quest, and a collapsible
 * label with the quest's title, progress and description. On Start, fn_OpenNewMainQuestPanel
 * consumes the player's hasNewMainQuest flag and chooses between the dialog and the title pop-up
 * from the quest table's talk text. IDs of 1000 and above take an end path, and PlayerPrefs
 * remember the last quest whose dialog and title were shown. The label is refreshed on Start, on
 * enable, on each localization change and on the R key.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using System;

public class MainQuest : MonoBehaviour {
    public static MainQuest self;

    public RectTransform Black_MainQuest;
    public RectTransform Black_MiYue;
    public RectTransform Rect_Lab;

    Text Text_LabTitle;
    Text Text_LabContent;


    bool isMotion = false;
    /// <summary>
    /// MinH is the collapsed label height; the label counts as collapsed only when its height
    /// equals it exactly.
    /// </summary>
    int MinH = 116;
    int MaxH = 230;

    /// <summary>
    /// The label texts are cached here because OnEnable, which Unity calls after Awake and before
    /// Start, already refreshes the label through them.
    /// </summary>
    void Awake()
    {
        self = this;

        Text_LabTitle = Rect_Lab.Find("Text_Title").GetComponent<Text>();
        Text_LabContent = Rect_Lab.Find("Text_Content").GetComponent<Text>();
    }
    void Start ()
    {
        fn_SetLabText();
        fn_OpenNewMainQuestPanel();
    }

    private int fn_GetMainQuestTitleShow()
    {
        // GetInt returns 0 when the key has never been set.
        return PlayerPrefs.GetInt("MainQuestTitleShow");
    }
    private int fn_GetMainQuestTalkShow()
    {
        return PlayerPrefs.GetInt("MainQuestTalkShow");
    }
    private void fn_SetLocalMainQuestTitleShow(int mainQuestID)
    {
        PlayerPrefs.SetInt("MainQuestTitleShow", mainQuestID);
    }
    private void fn_SetLocalMainQuestTalkShow(int mainQuestID)
    {
        PlayerPrefs.SetInt("MainQuestTalkShow", mainQuestID);
    }


    //每次打开房间  先判断  该玩家 是否有 新的主线任务可做
    public void fn_OpenNewMainQuestPanel()
    {
        KBEngine.Avatar player = UI.inst.player();
        Debug.Log("avatar.hasNewMainQuest:" + (player != null && player.hasNewMainQuest));
        if (player == null || !player.hasNewMainQuest) return;
        // Cleared first, so the panel opens once per raised flag.
        player.hasNewMainQuest = false;

        int mainQuestID = player.get_mainQuestID();
        if (mainQuestID < 1000)
        {
            string talkStr = JSonLoader.self.GetTableRow(JSonLoader.self.MainQuestJson, mainQuestID)["talk"].ToString();
            // The dialog opens only when the quest row has talk text and the ID is below the
            // table's row count; otherwise the title pop-up is tried.
            if (!talkStr.Equals("") && mainQuestID < JSonLoader.self.MainQuestJson.Count)
            {
                this.fn_ShowPanel_MiYue(talkStr);
            }
            else
            {
                this.Click_ShowMainQuest();
            }
            return;
        }


        // For 1000 and above, the talk text of the row keyed by the table's row count is shown, if
        // there is any.
        string talkStr2 = JSonLoader.self.GetTableRow(JSonLoader.self.MainQuestJson, JSonLoader.self.MainQuestJson.Count)["talk"].ToString();
        if (!talkStr2.Equals(""))
        {
            this.fn_ShowPanel_MiYue(talkStr2);
        }
    }

    public void fn_ShowPanel_MiYue(string talkKey)
    {
        int mainQuestID = UI.inst.player().get_mainQuestID();
        fn_SetLocalMainQuestTalkShow(mainQuestID);

        RectTransform Black_Ask = Black_MiYue.Find("TextFrame_Ask").GetComponent<RectTransform>();
        Text Text_Content = Black_Ask.Find("Text_Content").GetComponent<Text>();

        Text_Content.text = Localization.Get(talkKey);
        // The bubble grows with its text, to preferredHeight plus 80; 120 of text gives a frame
        // 200 high.
        Black_Ask.sizeDelta = new Vector2(Black_Ask.sizeDelta.x, Text_Content.preferredHeight + 80);
        Black_MiYue.gameObject.SetActive(true);
        // Invoke finds the method by name after half a second, so renaming fn_PlaySoundXiao
        // silences it without a compile error.
        Invoke("fn_PlaySoundXiao", 0.5f);
    }
    private void fn_PlaySoundXiao()
    {
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Xiao, true);
    }

    public void Click_ShowMainQuest()
    {
        int mainQuestID = UI.inst.player().get_mainQuestID();
        // Skips IDs of 1000 and above and the ID already stored, so each quest's title pops up
        // once, even across sessions.
        if (mainQuestID >= 1000 || mainQuestID == fn_GetMainQuestTitleShow()) return;
        fn_SetLocalMainQuestTitleShow(mainQuestID);

        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Awards, true);

        JsonData data = JSonLoader.self.GetTableRow(JSonLoader.self.MainQuestJson, mainQuestID);

        Text Text_Title = Black_MainQuest.Find("Lab/Text_Title").GetComponent<Text>();
        Text Text_Content = Black_MainQuest.Find("TextFrame/Text_Content").GetComponent<Text>();

        Text_Title.text = Localization.Get(data["questTitle"].ToString());
        // Quests up to ID 10 get an extra localized paragraph after the introduction.
        Text_Content.text = "　　" + Localization.Get(data["questIntroduce"].ToString())
            + (mainQuestID <= 10 ? "\n\n" + Localization.Get("IDS_MAINQUEST_GetMiYue") : "");

        Black_MainQuest.gameObject.SetActive(true);
        StartCoroutine(IE_TitleAnim());

        fn_SetLabText();
    }

    public void fn_SetLabText()
    {
        KBEngine.Avatar player = UI.inst.player();
        int mainQuestID = player.get_mainQuestID();
        // An ID of 0 shows quest 1's text, and 1000 hides the label entirely.
        if (mainQuestID == 0)
        {
            mainQuestID = 1;
        }
        if (mainQuestID == 1000)
        {
            Rect_Lab.gameObject.SetActive(false);
            return;
        }
        else
        {
            Rect_Lab.gameObject.SetActive(true);
        }

        JsonData data = JSonLoader.self.GetTableRow(JSonLoader.self.MainQuestJson, mainQuestID);
        Debug.Log("mainQuestID:" + mainQuestID + "  jd:" + data);
        if (data == null) return;

        int limit = int.Parse(data["limit"].ToString());
        // Progress comes from mainQuestRate; a rate of 3 and a limit of 5 end the title in (3/5).
        string questValueStr = "(" + player.getDefinedProperty("mainQuestRate") + "/" + limit + ")";


        Text_LabTitle.text = Localization.Get(data["questTitle"].ToString()) + questValueStr;
        Text_LabContent.text = Localization.Get(data["questIntroduce"].ToString());

        // Keeps the current collapsed or expanded state, recomputing the expanded height for the
        // new text.
        fn_UpdateLabSize(Rect_Lab.sizeDelta.y == MinH ? false : true);
    }
    System.Collections.IEnumerator IE_TitleAnim()
    {
        RectTransform Lab = Black_MainQuest.Find("Lab").GetComponent<RectTransform>();
        CanvasGroup cg = Lab.GetComponent<CanvasGroup>();

        // Resets, waits a frame, then raises alpha by one unit per second while the height shrinks
        // from 150 to 120, taking about a second. The cg check stops the loop if the object is
        // destroyed.
        Lab.sizeDelta = new Vector2(Lab.sizeDelta.x, 150);
        cg.alpha = 0;

        yield return null;

        while (cg && cg.alpha < 1)
        {
            cg.alpha = Mathf.MoveTowards(cg.alpha, 1, Time.deltaTime);
            Lab.sizeDelta = new Vector2(Lab.sizeDelta.x, Mathf.Lerp(150f, 120f, cg.alpha));
            yield return null;
        }
    }

    public void Click_OnOffLab()
    {
        if (Rect_Lab.sizeDelta.y == MinH)   //隐藏->展开
        {
            fn_UpdateLabSize(true);
            Text_LabContent.gameObject.SetActive(true);
        }
        else
        {
            fn_UpdateLabSize(false);
            Text_LabContent.gameObject.SetActive(false);
        }
    }


    private void fn_UpdateLabSize(bool OnOff)
    {
        if (OnOff)
        {
            // The expanded height is the content height plus MinH plus 10; content 60 high gives
            // 186.
            Rect_Lab.sizeDelta = new Vector2(Rect_Lab.sizeDelta.x, Text_LabContent.preferredHeight + MinH + 10);
        }
        else
        {
            Rect_Lab.sizeDelta = new Vector2(Rect_Lab.sizeDelta.x, MinH);
        }
    }
    System.Collections.IEnumerator IE_OnOffLab()
    {
        if (isMotion) yield break;
        isMotion = true;

        yield break;    
    }

    public void OnLocalize()
    {
        fn_SetLabText();
    }
    protected void OnEnable()
    {
        // Paired with the removal in OnDisable, this keeps one handler per enable. The immediate
        // call refreshes text that may have changed while the object was disabled.
        LocalizationManager.OnLocalize += OnLocalize;
        OnLocalize();
    }

    protected void OnDisable()
    {
        if (LocalizationManager.OnLocalize != null)
            LocalizationManager.OnLocalize -= OnLocalize;
    }

    
    void Update ()
    {
        // R refreshes the label on demand.
        if (Input.GetKeyDown(KeyCode.R))
        {
            Debug.Log("KeyCode.R");
            fn_SetLabText();
        }
    }
}
