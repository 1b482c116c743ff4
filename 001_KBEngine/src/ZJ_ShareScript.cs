/*
 * Switches between three scroll pages with tab flags, sliding the new page in sideways while the
 * old one slides out. fn_Init must run first: it keeps page 1 as the shown page, sets up and hides
 * pages 2 and 3, and stores the arrow rest heights used by Update. fn_MoveZhuJian runs two
 * coroutines together, one raising and fading the tab flags and one sliding the pages.
 * isFlagMoving blocks new moves until the slide ends. Page indices are 1-based and map to slot
 * Index - 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;

public class ZJ_ShareScript : MonoBehaviour {
    public static ZJ_ShareScript self;
    public GeneralResources ResourceScript;
    public MainSound SoundScript;
    const float SliderDistance = 720;
    const int ItemHeight = 100;

    public RectTransform[] LableArray = new RectTransform[3];
    public RectTransform[] ScroollArray = new RectTransform[3];
    RectTransform NewScrooll;
    RectTransform Scrooll3;

    /// <summary>
    /// 1-based index of the shown page; it starts at 1 to match the page left visible by fn_Init.
    /// </summary>
    int CurZhuJianIndex = 1;
    public AnimationCurve SliderCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    public UI_ShowMode UIScript;

    [Header("--Flag--")]
    public Color DeepColor;
    public RectTransform ScrollArrowUP;
    public RectTransform ScrollArrowDN;
    RectTransform Flag_Back;

    void Awake()
    {
    }

    public void fn_Init()
    {
        self = this;

        NewScrooll = ScroollArray[0];
        Scrooll3 = ScroollArray[2];

        fn_SetScrollArrowShow(NewScrooll.GetChild(0).GetComponent<RectTransform>());
        for (int i = 1; i < ScroollArray.Length; i++)
        {
            // Only pages 2 and 3 get fn_SetInitParament here; page 1 is just refreshed.
            ScroollArray[i].GetComponent<CopyItem.Root_SetParament>().fn_SetInitParament();
            ScroollArray[i].GetComponent<CopyItem.Root_SetParament>().fn_RefurbishShow();
            ScroollArray[i].gameObject.SetActive(false);
        }
        ScroollArray[0].GetComponent<CopyItem.Root_SetParament>().fn_RefurbishShow();
        Flag_Back = LableArray[0];
        yPosUp = ScrollArrowUP.anchoredPosition.y;
        yPosDn = ScrollArrowDN.anchoredPosition.y;
    }
    public void fn_SetScrooll3Pos(int posId)
    {
        JsonData ItemData = JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.Book3_BaseList, "numId",posId.ToString());
        // Finds the row whose numId equals posId and scrolls page 3's content to that row's id
        // times the cell height; for example, id 4 with 100-high cells gives 400.
        Scrooll3.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, int.Parse(ItemData["id"].ToString()) * Book3_Base.self.Ref_ItemCell.GetComponent<RectTransform>().sizeDelta.y);
    }

    public void fn_MoveZhuJian(int Index)
    {
        // isFlagMoving is set at the slide coroutine's first step, which runs inside
        // StartCoroutine, so a second call in the same frame is already turned away.
        if (isFlagMoving || Index == CurZhuJianIndex) return;
        fn_ShowText(Index);
        SoundScript.fn_PlayEffectSound(SoundScript.Sound_Click);
        StartCoroutine(IE_FlagMove(Index));
        StartCoroutine(IE_MoveZhuJian(Index));
    }

    void fn_ShowText(int Index)
    {
        if (UI.inst.player() == null) return;
        switch(Index)
        {
            case 1:
                Book1_Heros.self.fn_RefurbishShow();
                break;
            case 2:
                Book2_Equips.self.fn_RefurbishShow();
                break;
            case 3:
                Book3_Base.self.fn_RefurbishShow();
                break;
        }
    }
    public void fn_ShowText_Flag(int Index, string text)
    {
        LableArray[Index - 1].GetChild(1).GetComponent<Text>().text = text;
    }

    bool isFlagMoving = false;
    IEnumerator IE_FlagMove(int Index)
    {
        RectTransform Flag_Curr = LableArray[Index - 1];
        Text FlagName_Curr = Flag_Curr.GetChild(0).GetComponent<Text>();
        Text FlagNum_Curr = Flag_Curr.GetChild(1).GetComponent<Text>();
        Text FlagName_Back = Flag_Back.GetChild(0).GetComponent<Text>();
        Text FlagNum_Back = Flag_Back.GetChild(1).GetComponent<Text>();
        float delay = 0;
        while (delay < 1)
        {
            // Each flag change lasts 0.2 seconds; at 60 fps delay grows by about 0.083 per frame,
            // which is about 12 frames.
            delay += Time.deltaTime / 0.2f;
            Flag_Curr.anchoredPosition = new Vector2(Flag_Curr.anchoredPosition.x, Mathf.Lerp(20, 0, delay));
            FlagName_Curr.rectTransform.anchoredPosition = new Vector2(FlagName_Curr.rectTransform.anchoredPosition.x, Mathf.Lerp(-38, -31, delay));
            Flag_Curr.GetComponent<Image>().color = Color.Lerp(DeepColor, Color.white, delay);
            FlagName_Curr.color = Color.Lerp(DeepColor, Color.white, delay);
            FlagNum_Curr.color = Color.Lerp(DeepColor, Color.white, delay);

            if (Flag_Back != null)
            {
                Flag_Back.anchoredPosition = new Vector2(Flag_Back.anchoredPosition.x, Mathf.Lerp(0, 20, delay));
                FlagName_Back.rectTransform.anchoredPosition = new Vector2(FlagName_Back.rectTransform.anchoredPosition.x, Mathf.Lerp(-31, -38, delay));
                Flag_Back.GetComponent<Image>().color = Color.Lerp(Color.white, DeepColor, delay);
                FlagName_Back.color = Color.Lerp(Color.white, DeepColor, delay);
                FlagNum_Back.color = Color.Lerp(Color.white, DeepColor, delay);
            }
            yield return null;
        }
        // The flag just raised becomes the one lowered on the next move.
        Flag_Back = Flag_Curr;
    }

    IEnumerator IE_MoveZhuJian(int Index)
    {
        isFlagMoving = true;
        // A lower index brings the new page in from the left, starting at -720; a higher index
        // brings it in from the right, at +720.
        int dir = Index < CurZhuJianIndex ? -1 : 1;
        RectTransform BackScrooll = ScroollArray[CurZhuJianIndex - 1];
        NewScrooll = ScroollArray[Index - 1];
        float MovePos = SliderDistance * dir;
        NewScrooll.anchoredPosition = new Vector2(MovePos, 0);
        NewScrooll.gameObject.SetActive(true);
        fn_SetScrollArrowShow(NewScrooll.GetChild(0).GetComponent<RectTransform>());
        float TimeProceed = 0;
        while (TimeProceed < 1)
        {
            // MoveTowards with deltaTime makes the slide last one second, shaped by SliderCurve.
            // The old page keeps a fixed 720 offset from the new one, so both move as one strip.
            TimeProceed = Mathf.MoveTowards(TimeProceed, 1, Time.deltaTime);
            NewScrooll.anchoredPosition = new Vector2((1 - SliderCurve.Evaluate(TimeProceed)) * MovePos, 0);
            BackScrooll.anchoredPosition = NewScrooll.anchoredPosition + new Vector2(-MovePos, 0);
            yield return null;
        }
        BackScrooll.gameObject.SetActive(false);
        // The shown index changes only after the slide has finished.
        CurZhuJianIndex = Index;
        isFlagMoving = false;
    }
    public void pb_OpenHeroInfo(int HeroId)
    {
        Debug.Log("OpenHeroInfo 竹简:" + HeroId);

        HeroConfig.self.pb_OpenHeroInfo(HeroId);
    }


    public void fn_SetScrollArrowShow(RectTransform scrooll, int curID = 0, int Count = 0)
    {
        float curPosY = scrooll.anchoredPosition.y;
        // The up arrow hides within 101 of the top. The down arrow hides once the scroll offset
        // plus the viewport height comes within 101 of the content end; for content 1000 high in a
        // 600 viewport, an offset of 300 gives 900 > 899, so it hides.
        ScrollArrowUP.gameObject.SetActive(curPosY < 101 ? false : true);
        ScrollArrowDN.gameObject.SetActive(curPosY + scrooll.parent.GetComponent<RectTransform>().sizeDelta.y > scrooll.sizeDelta.y - 101 ? false : true);
    }
    float yPosUp, yPosDn;

    void Update()
    {
        // PingPong bobs each arrow up to 15 units from its rest height at 25 units per second, the
        // up arrow upward and the down arrow downward.
        ScrollArrowUP.anchoredPosition = new Vector2(0, yPosUp + Mathf.PingPong(Time.time * 25, 15));
        ScrollArrowDN.anchoredPosition = new Vector2(0, yPosDn - Mathf.PingPong(Time.time * 25, 15));
        // Keys 1 and 2 also switch pages.
        if(Input.GetKeyDown(KeyCode.Alpha1))
        {
            fn_MoveZhuJian(1);
        }
        else if(Input.GetKeyDown(KeyCode.Alpha2))
        {
            fn_MoveZhuJian(2);
        }
    }


}
