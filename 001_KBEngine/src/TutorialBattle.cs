using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Director of the tutorial battles (spaceType 4, and the guided levels above 100 of spaceType 5).
/// The Tutorial table (JSonLoader.TutorialJson) holds one row a step: level (tutorial level),
/// step (order in the level), content (localization key) and, when given: type (0 a talk before
/// the battle, 1 a tip in the battle, the default), area1/pos1 the cell to pick and area2/pos2
/// the cell to drop on (-1 or missing for none; areas as PlayerScript's skill areas: 0 battle
/// line, 1 own board, 2 opponent board, 3 own barrack, 4 opponent barrack; pos is the cell id
/// x + y * 6), hero (1 when the step moves the hero) and Next (what ends the step: "click", the
/// default, "move", "attack", "skill" or "round").
/// While a level has tips left isDoneTut is false and the board accepts only the step's move.
/// </summary>
public class TutorialBattle : MonoBehaviour
{
    public static TutorialBattle self;

    public RectTransform TipFrame;      //带遮罩的提示框
    public Text Text_Tip;
    public Image TipFrame_Black;        //提示框的黑色遮罩
    public Text Text_SimTips;           //不遮挡操作的简单提示
    public RectTransform TalkFrame;     //开场对话
    public Text Text_Talk;
    public Text Text_Title;             //关卡标题
    public RectTransform ResultFrame;   //教学结果
    public Text Text_Result;

    [HideInInspector]
    public bool isDoneTut = true;
    [HideInInspector]
    public bool isHandShow = false;
    [HideInInspector]
    public bool isPickHero = false;
    [HideInInspector]
    public int area1 = -1, pos1 = 0, area2 = -1, pos2 = 0;
    public Dictionary<string, string> CurTutRow = fn_EmptyRow();

    List<Dictionary<string, string>> TipRows = new List<Dictionary<string, string>>();
    int TipIndex = -1;
    Queue<string> Talks = new Queue<string>();
    bool isTalking = false;
    int NoviceState = -1;       //onNoviceRoundEnd: 0 初始化 1 操作错误 2 操作正确 3 过关
    bool isShowResult = false;
    Dictionary<Text, string> DnyTexts = new Dictionary<Text, string>();

    const float TalkShowTime = 3f;

    void Awake()
    {
        self = this;
        fn_HideAll();
    }

    static Dictionary<string, string> fn_EmptyRow()
    {
        return new Dictionary<string, string>() { { "Next", "" }, { "content", "" } };
    }

    void fn_HideAll()
    {
        TipFrame.gameObject.SetActive(false);
        TipFrame_Black.gameObject.SetActive(false);
        Text_SimTips.gameObject.SetActive(false);
        TalkFrame.gameObject.SetActive(false);
        Text_Title.gameObject.SetActive(false);
        ResultFrame.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rows of the Tutorial table for level of the given type, ordered by step.
    /// </summary>
    List<Dictionary<string, string>> fn_GetRows(int level, int type)
    {
        List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
        JsonData table = JSonLoader.self.TutorialJson;
        if (table == null || !table.IsObject) return rows;
        for (int i = 0; i < table.Count; i++)
        {
            JsonData row = table[i];
            if (!row.IsObject || !row.ContainsKey("level") || row["level"].ToString() != level.ToString()) continue;
            Dictionary<string, string> dict = fn_EmptyRow();
            dict["Next"] = "click";
            foreach (string key in row.Keys)
                dict[key] = row[key].ToString();
            if (fn_RowInt(dict, "type", 1) != type) continue;
            rows.Add(dict);
        }
        rows.Sort((a, b) => fn_RowInt(a, "step", 0).CompareTo(fn_RowInt(b, "step", 0)));
        return rows;
    }

    static int fn_RowInt(Dictionary<string, string> row, string key, int defValue)
    {
        int value;
        if (row.ContainsKey(key) && int.TryParse(row[key], out value)) return value;
        return defValue;
    }

    int fn_RowInt(string key, int defValue)
    {
        return fn_RowInt(CurTutRow, key, defValue);
    }

    #region 开场对话与标题
    public void fn_SetNoviceTalks(int level)
    {
        Talks.Clear();
        foreach (Dictionary<string, string> row in fn_GetRows(level, 0))
            Talks.Enqueue(row["content"]);
        if (Talks.Count > 0)
        {
            isTalking = true;
            StartCoroutine(IE_ShowTalks());
        }
    }

    /// <summary>
    /// True while the talks before a level still show; World waits on it before reqBeReady.
    /// </summary>
    public bool fn_HasTalks()
    {
        return isTalking || Talks.Count > 0;
    }

    IEnumerator IE_ShowTalks()
    {
        isTalking = true;
        while (Talks.Count > 0)
        {
            string key = Talks.Dequeue();
            TalkFrame.gameObject.SetActive(true);
            shell_Anim_DnyTextShow(Text_Talk, Localization.Get(key));
            yield return new WaitForSeconds(TalkShowTime);
        }
        TalkFrame.gameObject.SetActive(false);
        isTalking = false;
    }

    /// <summary>
    /// Fades the level name (TutorialLevel table, levelName) in and out.
    /// </summary>
    public IEnumerator Anim_TitleTextShow(int level)
    {
        string levelName = JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, level, "levelName").ToString();
        Text_Title.text = Localization.Get(levelName);
        Text_Title.gameObject.SetActive(true);
        Color c = Text_Title.color;
        float delay = 0;
        while (delay < 1)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 2);
            Text_Title.color = new Color(c.r, c.g, c.b, delay);
            yield return null;
        }
        yield return new WaitForSeconds(1.5f);
        while (delay > 0)
        {
            delay = Mathf.Clamp01(delay - Time.deltaTime * 2);
            Text_Title.color = new Color(c.r, c.g, c.b, delay);
            yield return null;
        }
        Text_Title.gameObject.SetActive(false);
        Text_Title.color = new Color(c.r, c.g, c.b, 1);
    }

    /// <summary>
    /// Writes str into text one character at a time.
    /// </summary>
    public void shell_Anim_DnyTextShow(Text text, string str)
    {
        DnyTexts[text] = str;
        StartCoroutine(Anim_DnyTextShow(text, str));
    }

    IEnumerator Anim_DnyTextShow(Text text, string str)
    {
        text.gameObject.SetActive(true);
        for (int i = 1; i <= str.Length; i++)
        {
            // A newer text for the same label ends this one.
            if (!text || DnyTexts[text] != str) yield break;
            text.text = str.Substring(0, i);
            yield return new WaitForSeconds(0.03f);
        }
    }
    #endregion

    #region 教学步骤
    /// <summary>
    /// Reads the tips of level; the first shows at the first round start (Click_NextTip).
    /// </summary>
    public void fn_InitNovicePara(int level)
    {
        TipRows = fn_GetRows(level, 1);
        TipIndex = -1;
        NoviceState = -1;
        isShowResult = false;
        isDoneTut = TipRows.Count == 0;
        CurTutRow = fn_EmptyRow();
        area1 = area2 = -1;
        pos1 = pos2 = 0;
        isPickHero = false;
        fn_StopHandTips();
        fn_HideTip();
        ResultFrame.gameObject.SetActive(false);
        Debug.Log("fn_InitNovicePara level:" + level + "  tips:" + TipRows.Count);
    }

    /// <summary>
    /// For a guided level loaded outside the tutorial space: reads its tips and shows the first.
    /// </summary>
    public void fn_SetLevelFirstTip(int level)
    {
        fn_InitNovicePara(level);
        Click_NextTip();
    }

    /// <summary>
    /// Goes to the next step: its tip shows and, when it names cells, the hand shows the move.
    /// After the last step the tutorial is done and the board is free.
    /// </summary>
    public void Click_NextTip()
    {
        if (isDoneTut) return;
        fn_StopHandTips();
        fn_StopFrameZoomSize();
        TipIndex++;
        if (TipIndex >= TipRows.Count)
        {
            fn_FinishTips();
            return;
        }
        CurTutRow = TipRows[TipIndex];
        area1 = fn_RowInt("area1", -1);
        pos1 = Mathf.Max(fn_RowInt("pos1", 0), 0);
        area2 = fn_RowInt("area2", -1);
        pos2 = Mathf.Max(fn_RowInt("pos2", 0), 0);
        isPickHero = fn_RowInt("hero", 0) == 1;
        Debug.Log("Click_NextTip:" + TipIndex + "  Next:" + CurTutRow["Next"] + "  area1:" + area1 + "  pos1:" + pos1 + "  area2:" + area2 + "  pos2:" + pos2);

        string tip = Localization.Get(CurTutRow["content"]);
        if (CurTutRow["Next"] == "click")
        {
            // A tip to read: shown big over a dark frame, a tap on it goes on.
            fn_ShowSimTips(false);
            TipFrame.gameObject.SetActive(true);
            TipFrame_Black.gameObject.SetActive(true);
            shell_Anim_DnyTextShow(Text_Tip, tip);
            StartCoroutine("IE_FrameZoomSize");
        }
        else
        {
            fn_HideTip();
            fn_ShowSimTips(true);
            if (area1 >= 0 || isPickHero || CurTutRow["Next"] == "round")
                fn_StartHandTips();
        }
    }

    void fn_FinishTips()
    {
        isDoneTut = true;
        CurTutRow = fn_EmptyRow();
        area1 = area2 = -1;
        isPickHero = false;
        fn_StopHandTips();
        fn_HideTip();
        fn_ShowSimTips(false);
    }

    void fn_HideTip()
    {
        StopCoroutine("IE_FrameZoomSize");
        TipFrame.gameObject.SetActive(false);
        TipFrame_Black.gameObject.SetActive(false);
    }

    IEnumerator IE_FrameZoomSize()
    {
        float t = 0;
        while (true)
        {
            t += Time.deltaTime;
            TipFrame.localScale = Vector3.one * (1 + Mathf.PingPong(t * 0.1f, 0.05f));
            yield return null;
        }
    }

    public void fn_StopFrameZoomSize()
    {
        StopCoroutine("IE_FrameZoomSize");
        TipFrame.localScale = Vector3.one;
    }

    public void fn_ShowSimTips(bool OnOff)
    {
        Text_SimTips.gameObject.SetActive(OnOff);
        if (OnOff) shell_Anim_DnyTextShow(Text_SimTips, Localization.Get(CurTutRow["content"]));
    }

    /// <summary>
    /// Skill hint of the novice levels: 0 when the skill is picked, 1 while it is dragged.
    /// </summary>
    public void fn_ShowNoviceText(int mode)
    {
        shell_Anim_DnyTextShow(Text_SimTips, Localization.Get("IDS_TUTBATTLE_NoviceSkill" + mode));
    }

    /// <summary>
    /// After each action: a step that waits for the round end, or a side with no action points
    /// left, gets the hand on the burner.
    /// </summary>
    public void Shell_CheckRoundEndHandTip()
    {
        if (isDoneTut || isHandShow) return;
        PlayerScript player = MainManager.self.Player1;
        if (CurTutRow["Next"] == "round" || (player && player.ActionPoints == 0))
            fn_StartHandTips();
    }
    #endregion

    #region 提示手
    public void fn_StartHandTips()
    {
        if (isDoneTut) return;
        isHandShow = true;
        StopCoroutine("IE_HandTips");
        StartCoroutine("IE_HandTips");
    }

    public void fn_StopHandTips()
    {
        isHandShow = false;
        StopCoroutine("IE_HandTips");
        if (MainManager.self) MainManager.self.fn_HideHand();
    }

    IEnumerator IE_HandTips()
    {
        while (isHandShow)
        {
            Vector3 startPos, endPos;
            if (!fn_GetHandPos(out startPos, out endPos)) break;
            yield return StartCoroutine(MainManager.self.IE_HandMotion(startPos, endPos));
            yield return new WaitForSeconds(0.5f);
        }
    }

    bool fn_GetHandPos(out Vector3 startPos, out Vector3 endPos)
    {
        startPos = endPos = Vector3.zero;
        MainManager main = MainManager.self;
        if (!main || !main.Player1) return false;
        if (CurTutRow["Next"] == "round" || (area1 < 0 && !isPickHero))
        {
            // The round is ended at the burner: the hand taps on it.
            startPos = endPos = main.Burner.transform.position;
            return true;
        }
        Transform from = isPickHero ? main.Player1.HeroTrans : fn_GetBlock(area1, pos1);
        Transform to = area2 >= 0 ? fn_GetBlock(area2, pos2) : from;
        if (!from || !to) return false;
        startPos = from.position;
        endPos = to.position;
        return true;
    }

    Transform fn_GetBlock(int area, int pos)
    {
        MainManager main = MainManager.self;
        BlockScript block = null;
        switch (area)
        {
            case 0: return main.BattleLine.GetChild(pos % PlayerScript.LISTNUM_X);
            case 1: block = main.Player1.slfBlocks[pos]; break;
            case 2: block = main.Player2.slfBlocks[pos]; break;
            case 3: return main.Player1.Barrack.GetChild(pos);
            case 4: return main.Player2.Barrack.GetChild(pos);
        }
        return block ? block.transform : null;
    }
    #endregion

    #region 结果
    /// <summary>
    /// Server verdict of a tutorial round (0 init, 1 wrong move, 2 right move, 3 level passed).
    /// A guided level shows its result as soon as it is passed.
    /// </summary>
    public void fn_SetNoviceResult(int state)
    {
        NoviceState = state;
        if (state == 3 && TutorialLevel.self.fn_GetCurLevel() > 100)
            StartCoroutine(Wait_ShowResult_Tutorial(true));
    }

    /// <summary>
    /// A novice lesson is used up (no action points left): its result, then the next lesson, or
    /// the same one again after a wrong move.
    /// </summary>
    public void fn_ShowNoviceResult()
    {
        if (isShowResult) return;
        StartCoroutine(IE_ShowNoviceResult());
    }

    IEnumerator IE_ShowNoviceResult()
    {
        isShowResult = true;
        // The server's verdict may come a little after the last move.
        float wait = 0;
        while (NoviceState < 2 && NoviceState != 1 && wait < 3f)
        {
            wait += Time.deltaTime;
            yield return null;
        }
        bool pass = NoviceState != 1;
        yield return StartCoroutine(IE_ShowResult(pass, NoviceState == 3 ? "IDS_TUTBATTLE_Win" : (pass ? "IDS_TUTBATTLE_Continue" : "IDS_TUTBATTLE_Lose")));
    }

    public IEnumerator Wait_ShowResult_Tutorial(bool win)
    {
        if (isShowResult) yield break;
        isShowResult = true;
        yield return StartCoroutine(IE_ShowResult(win, win ? "IDS_TUTBATTLE_Win" : "IDS_TUTBATTLE_Lose"));
    }

    IEnumerator IE_ShowResult(bool win, string textKey)
    {
        fn_StopHandTips();
        fn_HideTip();
        fn_ShowSimTips(false);
        yield return new WaitForSeconds(1f);

        ResultFrame.gameObject.SetActive(true);
        Text_Result.text = Localization.Get(textKey);
        MainManager.self.fn_PlayGlobalSound(MainManager.self.Sound_EndRound);
        yield return new WaitForSeconds(2f);
        ResultFrame.gameObject.SetActive(false);

        // Cleared for the next try: a retry resets the board without reading the level again.
        isShowResult = false;
        NoviceState = -1;
        KBEngine.Avatar player = UI.inst.player();
        int curLevel = TutorialLevel.self.fn_GetCurLevel();
        if (player == null) yield break;
        if ((int)player.getDefinedProperty("spaceType") != 4)
        {
            // Guided levels of other battles end here, as the leave button would.
            Shell_LeaveNovice();
            player.reqLeaveNovice();
            yield break;
        }
        int level = win ? fn_GetNextLevel(curLevel) : curLevel;
        if (level > 0)
        {
            TutorialLevel.self.fn_SetCurLevel(level);
            player.reqEnterNovice(level);
        }
        else
        {
            Shell_LeaveNovice();
            player.reqLeaveNovice();
        }
    }

    int fn_GetNextLevel(int level)
    {
        int next;
        string str = JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, level, "nextLevel").ToString();
        return int.TryParse(str, out next) ? next : 0;
    }

    /// <summary>
    /// Clears the tutorial before the player leaves it for the main UI.
    /// </summary>
    public void Shell_LeaveNovice()
    {
        StopAllCoroutines();
        Talks.Clear();
        isTalking = false;
        isShowResult = false;
        fn_FinishTips();
        fn_HideAll();
        if (MainManager.self)
        {
            MainManager.self.fn_StopLoopSound();
            MainManager.self.fn_HideHand();
        }
        World.self.fn_ExitBattle();
        KBEngine.Avatar player = UI.inst.player();
        if (player != null)
        {
            player.inBattle = false;
            player.isLoadedBattle = false;
        }
    }
    #endregion
}
