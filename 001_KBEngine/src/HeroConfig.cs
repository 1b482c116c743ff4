/*
 * Drives a three-tab unit panel (heroes, soldiers, equipment): it switches tabs, scrolls the hero
 * list, and expands one hero row into a detail area with the soldier or equipment list slid up
 * under it. fn_Init must run first. It sets the static self, records the resting sizes and
 * positions that every later animation offsets from, and initialises each list component.
 * Click_OpenExtend hands off to IE_OpenExtend, which chains coroutines: scroll the row to the top,
 * swap in AlternateItem, grow the row, reparent the sub-list and slide it in. IE_CloseExtend
 * reverses these steps, either animated or snapped. The fields isMove, isExtendOpening and
 * ExtendListIsOpen are shared across these coroutines and tab clicks so that actions don't
 * overlap; slot highlighting and the favorites bar also read the selected row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Most members below dereference CurRectItem, which is only assigned by Click_OpenExtend, so they
/// assume a row has been selected first.
/// </summary>
public class HeroConfig : MonoBehaviour
{

    //----------------------------------------
    //------- Editable Base Valiable ---------
    //---------- as ClickTimeRange -----------
    //----------------------------------------
    // =================================================================
    // -<p> 重新定義一个聲明的數值
    // =================================================================
    [HideInInspector]
    public float ClickTimeRange = 0.3f;

    // =================================================================
    // -<p> 指定類別變數
    // =================================================================
    public static HeroConfig self;

    /// <summary>
    /// Supplies ClickTolerance_Time for InClickTimeRange and the scene switching for the info
    /// panels, and is asked to start the new-player guide once an extension finishes opening.
    /// </summary>
    public UI_ShowMode UISwitchScript;

    //----------------------------------------
    //---------- Editable RectTransform-------
    //----------------------------------------
    #region RectTransform
    
    [Header("RectTransformRef")]
    public RectTransform Scrooll_Hero;		        // Hero ScroollRect 物件
    public RectTransform Scrooll_Soldier;	        // 出戰的兵的 ScroollRect
    public RectTransform Scrooll_SoldierWait;       // 待命中的兵的 ScroollRect
    public RectTransform Scrooll_Equip;		        // 出戰的裝備的 ScroollRect
    public RectTransform Scrooll_EquipWait;         // 待命中的裝備的 ScroollRect
    public RectTransform Label_Heros;		        // 模式介面按鈕"Hero"
    public RectTransform Label_Soldiers;	        // 模式介面按鈕"Soldiers"
    public RectTransform Label_Equips;		        // 模式介面按鈕"Equips"
    public RectTransform Label_Soldiers_Close;      // 兵的Close CurHero LIst Button
    public RectTransform Label_Equips_Close;        // 裝的Close CurHero LIst Button
    public RectTransform List_Heros;		        // Hero 單位列表
    public RectTransform List_Soldiers;             // 兵 單位列表
    public RectTransform List_Equips;               // 裝備 單位列表
    public RectTransform List_Extend;		        // 展开的列表背景Extend 的自身數值
    public RectTransform TopFrame_Expand;	        // 頂層背景
    public RectTransform List_Heros_Main;           // MainHero 背板
    public RectTransform List_Soldiers_Main;        // MainSoldier 背板
    public RectTransform List_Equips_Main;          // MainEquip 背板
    /// <summary>
    /// While an extension is open, this placeholder sits in Scrooll_Hero at the selected row's
    /// sibling index and position, so the row itself can be lifted out and animated.
    /// </summary>
    public RectTransform AlternateItem;		        // Scrooll_Hero滾動表的替身
    /// <summary>
    /// Shown for the whole open/close sequence; fn_MoveExtendList fades its black alpha up to 0.6
    /// as the sub-list slides in.
    /// </summary>
    public Image TouchObstacle;                     // 阻断触控
    /// <summary>
    /// IE_MoveCurRect reparents the selected row here so it draws above the scroll content while it
    /// slides.
    /// </summary>
    public RectTransform Lists;                     // 所有主要UI物件的母體物件

    //---> 設定開關列表滾動表按鈕的external sprite
    //---- for "Heros""Soldiers""Equips" --->
    #endregion



    #region ExternalSprite
    [Header("ExternalSprite")]
    public Sprite LabSpriteHigh;
    /// <summary>
    /// fn_ClickCurrentLabel gives the selected tab LabSpriteHigh and the other two LabSpriteDark.
    /// </summary>
    public Sprite LabSpriteDark;

    /// <summary>
    /// Favorite slot icons: used slots get IconFavorite and unused ones IconFavoriteGray.
    /// </summary>
    public Sprite IconFavorite;
    public Sprite IconFavoriteGray;

    /// <summary>
    /// Filled from the player's GetFavoriteMax in fn_SetFavoriteMax; at 0 the favorites bar is
    /// hidden entirely.
    /// </summary>
    public int FavoriteMax = 0;
    /// <summary>
    /// Found under List_Equips at "SplitLine/Favorites" in fn_Init; each child is one slot image.
    /// </summary>
    private Transform FavoritesParent;
    #endregion


    #region ElementRefPosY
    /*==================== N O T E =====================
     *   
     *   Hero UI 變更一定數值範圍的local position
     *   
     *   主要用於展开其他列表"Soldiers" "Equips"時
     *   
     *  -> con_OutHeight 計算 Label 向下滑動的數值
     *  
     * ---------            List_Heros
     * | ---1--- |          ︿
     * | | 600 | |     LabelOut  Height
     * | | ... | |   ---2--- ﹀   / -
     * | | 100 | |   | 101 |  ︿  -
     * | ------- |   ----3---  LabelRef
     * |---------|             ﹀
     * |   100   |      ---↓--↓ Label_DownMove
     * |  列表間格  |    5 |101||101|
     * |Soldiers |   -------------
     * |Equip    |    ︿  ︿ ︿
     * ---------------
     *******************************************/
    private int con_LabelLocalPosY;             // Label位層
    /// <summary>
    /// Recorded from List_Heros height in fn_Init; it is the base for the sub-list's start and
    /// close positions and its scroll height.
    /// </summary>
    private int con_OutHeight;                  // 兵種/裝備列表外觀高度 
    /// <summary>
    /// Recorded from the soldier main list only, yet fn_ResetMainList restores both the soldier and
    /// equipment lists to this height on close.
    /// </summary>
    private int con_SE_MainListHeight;	        // 兵种与装备列表展开之前的高度
    /// <summary>
    /// Viewport height of the hero main list. Soldier extension shrinks it by the grow amount,
    /// close restores it, and it bounds the scroll range.
    /// </summary>
    private float con_MainHeroListSizeY;        // MainHeroList的高度是否能觀察到其他列表 (如300貼著裝備列表)
    #endregion


    #region ListItem
    /// <summary>
    /// Read from Hero_SetParament.Ref_ItemCell; it is the unit of every row offset, e.g. with
    /// height 100, row index 3 sits 300 down.
    /// </summary>
    private int ItemHeight;                 // 列表物件單位高度
    /// <summary>
    /// Pixels the selected row grows in soldier mode; fn_ExtendItem also divides by it to turn
    /// progress into 0–1.
    /// </summary>
    private const int con_ExtendY = 130;	// 將物件單位所延伸出的高度
    /// <summary>
    /// Height of TopFrame_Expand, subtracted so the moved sub-list sits below the title frame.
    /// </summary>
    private int con_TitelHeight;	        // 隱藏的Title物體的高度

    /// <summary>
    /// Maps the 0–1 extension progress to the easing used for the soldier slots' offset and scale.
    /// </summary>
    public AnimationCurve SlowCurve;        // 用來減緩動畫的曲線設定
    #endregion


    #region ContainItemValues
    /// <summary>
    /// 1 = heroes, 2 = soldiers, 3 = equipment; it starts at 0 so the first fn_ClickCurrentLabel(1)
    /// passes the change check.
    /// </summary>
    private int CurrentLabel = 0;			// 紀錄當前應開啟的表
    /// <summary>
    /// Set in IE_OpenExtend from the player's hero list; used to restore the row's y and the scroll
    /// target on close.
    /// </summary>
    private int CurHeroListId = 0;          // 记录当前Item在 List_Hero 中的Vertical index
    public RectTransform CurRectItem;      // 當前被選的物體
    /// <summary>
    /// ItemID of the selected row, used as the key for every player hero-info lookup here.
    /// </summary>
    public int CurHeroID;
    /// <summary>
    /// This and CurEquip_Button are looked up under CurRectItem in IE_OpenExtend; the close and
    /// drag helpers need both.
    /// </summary>
    private Button CurSlot_Button;		    // 當前物件對應的兵槽的父物體物體 button
    private Button CurEquip_Button;		    // 當前物件對應的裝備的物體 button
    /// <summary>
    /// Set true at the start of IE_OpenExtend and false at the end of IE_CloseExtend, or directly
    /// in fn_Open's forced close.
    /// </summary>
    public bool ExtendListIsOpen = false;   // 兵種、裝備 列表是否開啟
    /// <summary>
    /// true = soldier extension, false = equipment. It selects the sub-list and label, whether the
    /// row grows, and the equip-in-use drag filter in fn_SetUIDragOn.
    /// </summary>
    private bool SoldierOrEquip;            // 是否為開啟 Soldier 表
    /// <summary>
    /// Set while an open or close sequence runs; fn_ClickCurrentLabel refuses tab changes while it
    /// is true.
    /// </summary>
    private bool isExtendOpening = false;   // 正在開啟列表動畫

    /// <summary>
    /// The MainSound on the main camera, fetched in fn_Init.
    /// </summary>
    private MainSound SoundScript;
    #endregion

    /// <summary>
    /// Click_OpenExtend reads its currentSelectedGameObject to find which row's button was pressed.
    /// </summary>
    private EventSystem EvtSys;
    /// <summary>
    /// Held true by fn_MoveToTop for the whole scroll; tab clicks, new extensions and further
    /// fn_MoveToTop calls return early while it is set.
    /// </summary>
    public bool isMove = false;             // 正在移动显示 Hero List 的位置

    
    //---------------------------
    //-- Start Mothod in Use -----
    //---------------------------
    void Start() { }


    /// <summary>
    /// 初始化英雄UI
    /// </summary>
    public void fn_Init()
    {
        // Other scripts can reach this instance through self only after fn_Init has run.
        self = this;

        // ------------ Hero UI 位置相關設定 -> ---
        // 取得Hero列表的单位高度
        Hero_SetParament tempSet = List_Heros_Main.GetComponent<Hero_SetParament>();
        // ItemHeight must be known before anything scrolls or extends, since every offset is a
        // multiple of it.
        ItemHeight = (int)tempSet.Ref_ItemCell.GetComponent<RectTransform>().sizeDelta.y;

        // 記錄基礎数值
        con_SE_MainListHeight = (int)List_Soldiers_Main.sizeDelta.y;
        con_MainHeroListSizeY = List_Heros_Main.sizeDelta.y;
        // ------------ -> End ----------------------

        // 獲取本身物體的MainSound script
        SoundScript = Camera.main.GetComponent<MainSound>();

        // EvtSys為全域的事件系統物體，用以判別當前觸碰位置
        EvtSys = EventSystem.current;

        // 一開始先將其他模式界面隱藏，開啟Hero的模式模式
        List_Soldiers.gameObject.SetActive(false);
        List_Equips.gameObject.SetActive(false);
        // CurrentLabel is still 0 and nothing is open, so this selects and highlights the hero
        // tab.
        fn_ClickCurrentLabel(1);

        //收藏栏
        FavoritesParent = List_Equips.Find("SplitLine/Favorites");
        // Depends on FavoritesParent from the line above, which fn_SetFavoriteMax dereferences.
        fn_SetFavoriteMax();

        // 完成每個单位的初始化
        gameObject.SetActive(false);
        // Six components (main and waiting lists for heroes, soldiers and equipment) build their
        // content while the panel is inactive; fn_Open shows it later.
        List_Heros_Main.GetComponent<Hero_SetParament>().fn_SetInitParament();
        List_Heros.Find("List_Waiting").GetComponent<StayHero_SetParament>().fn_SetInitParament();
        List_Soldiers_Main.GetComponent<Soldier_SetParament>().fn_SetInitParament();
        List_Soldiers.Find("List_Waiting").GetComponent<StaySoldier_SetParament>().fn_SetInitParament();
        List_Equips_Main.GetComponent<Equip_SetParament>().fn_SetInitParament();
        List_Equips.Find("List_Waiting").GetComponent<StayEquip_SetParament>().fn_SetInitParament();

        // 記錄基礎位置
        con_LabelLocalPosY = (int)Label_Soldiers.anchoredPosition.y;
        // Resting label y, hero area height and title height are read after the lists are built;
        // the extension animations offset from these.
        con_OutHeight = (int)List_Heros.sizeDelta.y;
        con_TitelHeight = (int)TopFrame_Expand.sizeDelta.y;

    }

    //设置已有收藏栏数量
    public void fn_SetFavoriteMax()
    {
        // Shows the favorites bar only when the player has slots. The max count first resets every
        // visible slot to gray, then the used count fills the first slots.
        KBEngine.Avatar player = UI.inst.player();
        FavoriteMax = player.GetFavoriteMax();
        FavoritesParent.gameObject.SetActive(FavoriteMax > 0);
        fn_SetFavoriteMaxNum();
        if (FavoriteMax > 0)
        {
            fn_SetFavoriteUsedNum(UI.inst.player().GetFavoriteNum());
        }
    }

    /// <summary>
    /// Get the selecrt UI label from User.
    /// </summary>
    /// <param name="LabelValue"></param>
    public void fn_ClickCurrentLabel(int LabelValue)
    {
        // Tab clicks are ignored while the hero list is being scrolled.
        if(isMove) return;

        // Re-clicking the current tab, or clicking any tab while an extension animates, returns
        // without change.
        if (CurrentLabel != LabelValue && !isExtendOpening)		// 是當前選的表才執行
        {
            // The close runs as its own coroutine and is not awaited, so the tab switch below
            // happens at once; arguments are isOutUpExtend true, mustMoveDownFull true, animated.
            if (gameObject.activeSelf && ExtendListIsOpen)	// 如果有打開詳細視窗
            {
                // 先裝視窗關掉		false是 Out 方向
                StartCoroutine(IE_CloseExtend(true, true, true));
            }

            // 換新所選到的表
            CurrentLabel = LabelValue;
        }
        else
        {
            return;
        } 
        
        //----- 焦点控制 ------- ->
        switch (LabelValue)
        {   
            // Each case moves its list to sibling index 2 and shows only that list. Its label gets
            // the bright sprite and a full-alpha caption, and the other two captions drop to 0.2.
            case 1:     //--- Sort Parent Objects Show Hero -----
                List_Heros.SetSiblingIndex(2);
                List_Heros.gameObject.SetActive(true);
                List_Soldiers.gameObject.SetActive(false);
                List_Equips.gameObject.SetActive(false);

                Label_Heros.GetComponent<Image>().sprite = LabSpriteHigh;
                Label_Soldiers.GetComponent<Image>().sprite = LabSpriteDark;
                Label_Equips.GetComponent<Image>().sprite = LabSpriteDark;

                Label_Heros.GetChild(0).GetComponent<CanvasGroup>().alpha = 1;
                Label_Soldiers.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;
                Label_Equips.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;

                // The hero tab enables drag on hero icons and lets Hero_SetParament restore its
                // scroll position.
                fn_SetUIDragOn(Scrooll_Hero, true);
                List_Heros_Main.GetComponent<Hero_SetParament>().fn_ScroollPos();
                break;

            case 2:     //---- Sort Parent Objects Show Soldiers ----
                List_Soldiers.SetSiblingIndex(2);
                List_Heros.gameObject.SetActive(false);
                List_Soldiers.gameObject.SetActive(true);
                List_Equips.gameObject.SetActive(false);

                Label_Heros.GetComponent<Image>().sprite = LabSpriteDark;
                Label_Soldiers.GetComponent<Image>().sprite = LabSpriteHigh;
                Label_Equips.GetComponent<Image>().sprite = LabSpriteDark;

                Label_Heros.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;
                Label_Soldiers.GetChild(0).GetComponent<CanvasGroup>().alpha = 1f;
                Label_Equips.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;

                // The soldier and equipment tabs disable drag in both the active and waiting
                // lists; drag returns only when an extension opens.
                fn_SetUIDragOn(Scrooll_Soldier, false);
                fn_SetUIDragOn(Scrooll_SoldierWait, false);
                break;

            case 3:     //----- Sort Parent Objects Show Equip -----
                List_Equips.SetSiblingIndex(2);
                List_Heros.gameObject.SetActive(false);
                List_Soldiers.gameObject.SetActive(false);
                List_Equips.gameObject.SetActive(true);

                Label_Heros.GetComponent<Image>().sprite = LabSpriteDark;
                Label_Soldiers.GetComponent<Image>().sprite = LabSpriteDark;
                Label_Equips.GetComponent<Image>().sprite = LabSpriteHigh;

                Label_Heros.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;
                Label_Soldiers.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;
                Label_Equips.GetChild(0).GetComponent<CanvasGroup>().alpha = 1f;

                fn_SetUIDragOn(Scrooll_Equip, false);
                fn_SetUIDragOn(Scrooll_EquipWait, false);
                // Every equipment row has its lock hidden and its buttons re-enabled each time
                // this tab shows.
                fn_HideEquipLock_ButtonOn();

                // Same favorites refresh as fn_SetFavoriteMax, so the bar reflects the current
                // used count whenever the tab opens.
                FavoritesParent.gameObject.SetActive(FavoriteMax > 0);
                if (FavoriteMax > 0)
                {
                    fn_SetFavoriteUsedNum(UI.inst.player().GetFavoriteNum());
                }
                break;
        }

    }



    /// <summary>
    /// Open this UI.
    /// </summary>
    /// <param name="goCurHero">演出位置至CurHero特出圖示處</param>
    public void fn_Open(bool goCurHero)
    {

        // isMove is cleared here because a coroutine stopped by deactivating the panel would leave
        // it true.
        gameObject.SetActive(true);
        isMove = false;
        KBEngine.Avatar player = UI.inst.player();

        //如果流暢下有打開詳細視窗loop
        if (ExtendListIsOpen & goCurHero)
        {
            //強制關上
            StartCoroutine(IE_CloseExtend(false, true, false));
            // With goCurHero, an open extension is closed without animation, and the flag is
            // cleared right away rather than waiting for the coroutine's end.
            ExtendListIsOpen = false;
        }

        //運動使CurHero圖示露出在List中
        if (goCurHero && List_Heros.gameObject.activeSelf)
        {
            // n is the current hero's index in the player's hero list; fn_GotoHeroPos jumps there
            // without animation.
            int n = player.fn_GetListPosID_Hero(player.CurHeroID_Base);
            fn_GotoHeroPos(n, false);
        }
        // Restores Clamped scrolling in case an interrupted scroll left it Unrestricted.
        fn_SetScrollMoveble(true);
    }

    public void fn_GotoHeroPos(int heroPos, bool move = true)
    {

        KBEngine.Avatar player = UI.inst.player();
        // Largest scroll offset is the total list height minus the viewport, e.g. 10 heroes × 100
        // − 600 = 400; with fewer than 4 heroes it is 0, so the list stays at the top.
        int DestValue_Below = player.List_Hero.Count >= 4 ? (player.List_Hero.Count * ItemHeight - (int)con_MainHeroListSizeY) : 0;
        // With the numbers above, heroPos 7 gives 700, clamped down to 400.
        int DestValue = Mathf.Clamp(heroPos * ItemHeight, 0, DestValue_Below);
        //此函数使運動到最高層
        StartCoroutine(fn_MoveToTop(DestValue, move));
    }

    /// <summary>
    /// 運動至兵種列表最上層
    /// </summary>
    /// <returns>The to top.</returns>
    public IEnumerator fn_MoveToTop(int DestPos, bool move = true)
    {
        // A call made during a running scroll exits at once, so its target is dropped rather than
        // queued.
        if (isMove)
            yield break;

        KBEngine.Avatar player = UI.inst.player(); 
        isMove = true;

        var CurPos = Scrooll_Hero.anchoredPosition.y;

        if (move)
        {
            // Unrestricted while animating, so the ScrollRect's clamping does not fight the
            // positions written each frame; Clamped is restored after.
            fn_SetScrollMoveble(false);

            // The speed factor is distance / 150 clamped to 1–2, e.g. 75 px gives 1 and 450 px
            // gives 2, so the step is 650–1300 px per second.
            float Speed = Mathf.Clamp(Mathf.Abs(DestPos - CurPos) / 150f, 1, 2);

            // Exact float equality ends the loop because MoveTowards returns the target itself
            // once it is within one step.
            while (CurPos != DestPos)
            {
                CurPos = Mathf.MoveTowards(CurPos, DestPos, Time.deltaTime * 650f * Speed);
                Scrooll_Hero.anchoredPosition = new Vector2(0, CurPos);
                yield return null;
            }
            fn_SetScrollMoveble(true);
        }
        else
        {
            // The instant mode waits one frame, then places the list only once the player's new
            // guide is done.
            yield return null;
            if (player.isDoneNewGuide())
                Scrooll_Hero.anchoredPosition = new Vector2(0, DestPos);
        }
        // Reached only when the coroutine runs to the end; a coroutine stopped early leaves isMove
        // true until fn_Open clears it.
        isMove = false;
    }

    private void fn_SetScrollMoveble(bool OnOff)
    {
        List_Heros_Main.GetComponent<ScrollRect>().movementType = OnOff ? ScrollRect.MovementType.Clamped : ScrollRect.MovementType.Unrestricted;
    }

    /// <summary>
    /// 逐漸展開點選下的物件，自身縮小，背景(SoldierSlot)放大
    /// </summary>
    public IEnumerator fn_ExtendItem(int InitValue, int DestValue, float LabelOffset)
    {
        // Value runs from InitValue to DestValue at 600 px per second; opening uses 0→130 and
        // closing 130→0.
        var Slot_Parent = CurRectItem.Find("Soldiers_Bottom").GetComponent<RectTransform>();
        RectTransform CurLabel = SoldierOrEquip ? Label_Soldiers : Label_Equips;

        float Value = InitValue;
        while (Value != DestValue)
        {
            float Speed = Time.deltaTime * 600;
            Value = Mathf.MoveTowards(Value, DestValue, Speed);
            // e.g. Value 65 gives Scale 0.5.
            float Scale = Value / con_ExtendY; // 將縮放數值規範在 0-1

            // Only soldier mode grows the row and pushes the hero list; equipment mode just moves
            // its label.
            if (SoldierOrEquip)
            {
                // --- 背景與兔兵務逐漸放大 ---
                CurRectItem.sizeDelta =
                    new Vector2(CurRectItem.sizeDelta.x, Value + ItemHeight);
                // The slot group eases from x 30 to 0 and from scale 0.5 to 1 as Scale goes 0→1.
                Slot_Parent.anchoredPosition =
                    new Vector2(Mathf.Lerp(30, 0, SlowCurve.Evaluate(Scale)), Slot_Parent.anchoredPosition.y);
                Slot_Parent.localScale =
                    Mathf.Lerp(0.5f, 1f, SlowCurve.Evaluate(Scale)) * Vector3.one;

                // ---- 將主要列表往下推擠 -----
                List_Heros_Main.anchoredPosition = new Vector2(0, -Value);
                // The hero main list moves down by Value and shrinks by the same Value, relative
                // to its recorded viewport height.
                List_Heros_Main.sizeDelta = new Vector2(List_Heros_Main.sizeDelta.x, con_MainHeroListSizeY - Value);
            }
            // The active label drops Value below its recorded rest y, following the row as it
            // grows.
            CurLabel.anchoredPosition = new Vector2(CurLabel.anchoredPosition.x, con_LabelLocalPosY - Value);
            yield return null;
        }
    }

    /// <summary>
    /// 移動展開到底部的列表物體，或是隱藏之。
    /// </summary>
    public IEnumerator fn_MoveExtendList(float DestPos, bool OpenList)
    {
        // Distance is taken once at the start, so the overlay fade is measured against the whole
        // slide.
        var CurPos = List_Extend.anchoredPosition.y;
        var Distance = Mathf.Abs(DestPos - CurPos);

        while (CurPos != DestPos)
        {
            float Speed = Time.deltaTime * 2000;
            CurPos = Mathf.MoveTowards(CurPos, DestPos, Speed);
            List_Extend.anchoredPosition = new Vector2(0, CurPos);

            // e.g. opening from 470 to 0: at 313, tempValue ≈ 1/3 and alpha reaches 0.6, since
            // Lerp clamps t. When closing toward CloseHeight, alpha stays at 0.6 until the last
            // third.
            float tempValue = 1 - CurPos / Distance;
            TouchObstacle.color = new Color(0, 0, 0, Mathf.Lerp(0, 0.6f, tempValue * 3));
            yield return null;
        }
    }

    /// <summary>
    /// 根據列表開啓、關閉，重置主列表的位置、物件父層級、尺寸
    /// </summary>
    private void fn_ResetMainList(bool OpenOrClose)
    {
        // 確認哪個列表需要被複製影響
        RectTransform MainList = SoldierOrEquip ? List_Soldiers_Main : List_Equips_Main;

        // The soldier row is grown by con_ExtendY and the equipment row is not, so only soldiers
        // add that offset.
        int ItemOffset = SoldierOrEquip ? con_ExtendY : 0;
        // e.g. con_OutHeight 800, ItemHeight 100, soldier offset 130, title 60 gives a scroll
        // height of 510.
        int MainScrollHeight = con_OutHeight - ItemHeight - ItemOffset - con_TitelHeight;

        if (OpenOrClose)	// 開啟列表
        {
            // Opening reparents the sub-list under List_Extend as first sibling, so later siblings
            // draw above it.
            MainList.SetParent(List_Extend);
            MainList.SetAsFirstSibling();

            // With the numbers above, the sub-list sits at y −290, just under the expanded row and
            // title.
            MainList.anchoredPosition = new Vector2(0, -(ItemHeight + ItemOffset + con_TitelHeight));  // 移動列表
            MainList.sizeDelta = new Vector2(MainList.sizeDelta.x, MainScrollHeight);  // 重置大小
            // 重置主列表的下層(scrollRect)的位置
            MainList.Find("Scrooll_Parent").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

            // The scroll content was reset to 0 on the line above, so each list component
            // recomputes its scroll state.
            if (SoldierOrEquip)
                List_Soldiers_Main.GetComponent<Soldier_SetParament>().fn_ScroollPos();
            else
            {
                List_Equips_Main.GetComponent<Equip_SetParament>().fn_ScroollPos();
                List_Equips_Main.GetComponent<Equip_SetParament>().fn_RefurbishItems();  // the rows in the extension's state
            }

            //--- 設定背板 -------------------
            List_Extend.gameObject.SetActive(true);
            // Start position, e.g. 800 − 100 − 130 = 570; fn_MoveExtendList then slides it to 0.
            // IE_CloseExtend's CloseHeight uses the same formula to slide it back.
            List_Extend.anchoredPosition = new Vector2(0, con_OutHeight - ItemHeight - ItemOffset);
            List_Extend.sizeDelta = new Vector2(List_Extend.sizeDelta.x, con_OutHeight);
            //--------------------------------

            // 把上方 Title Frame 設定在extend list 的上方
            TopFrame_Expand.anchoredPosition = new Vector2(0, MainList.anchoredPosition.y);

            // 開啟關閉列表按鈕
            if (SoldierOrEquip)
            {
                // Only the close button for the list being opened is shown.
                Label_Soldiers_Close.gameObject.SetActive(true);
                Label_Equips_Close.gameObject.SetActive(false);
            }
            else
            {
                Label_Soldiers_Close.gameObject.SetActive(false);
                Label_Equips_Close.gameObject.SetActive(true);
            }

        }
        else		// 關閉列表
        {
            // Closing returns the sub-list to its own tab container at the origin and hides
            // List_Extend.
            if (SoldierOrEquip)	// 關閉 soldier list
            {
                MainList.SetParent(List_Soldiers);
                Label_Soldiers_Close.gameObject.SetActive(false);
            }
            else				// 關閉 equip list
            {
                MainList.SetParent(List_Equips);
                Label_Equips_Close.gameObject.SetActive(false);
            }
            MainList.SetAsFirstSibling();
            MainList.anchoredPosition = new Vector2(0, 0);
            // Both lists get con_SE_MainListHeight, which was recorded from the soldier main list.
            MainList.sizeDelta = new Vector2(MainList.sizeDelta.x, con_SE_MainListHeight);
            // 關閉列表只需隱藏List_Extend
            List_Extend.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 隔絕CurRect 與  AlternateItem，並失功能
    /// </summary>
    private void fn_CurItem_BreakOrLink(bool BreakOrLink)
    {
        // 將替代的text顯示轉換
        CurRectItem.GetComponent<Image>().enabled = BreakOrLink;

        // Break puts AlternateItem in Scrooll_Hero at the row's sibling index and world position,
        // then moves the real row under this object's first child; Link reverses the swap.
        if (BreakOrLink)
        {
            AlternateItem.SetParent(Scrooll_Hero);
            AlternateItem.SetSiblingIndex(CurRectItem.GetSiblingIndex());
            AlternateItem.position = CurRectItem.position;
            CurRectItem.SetParent(transform.GetChild(0));
        }
        else
        {
            CurRectItem.SetParent(Scrooll_Hero);
            CurRectItem.SetSiblingIndex(AlternateItem.GetSiblingIndex());
            // The row's y is recomputed from its list index rather than kept, e.g. index 4 with
            // height 100 gives −400.
            AlternateItem.SetParent(transform.GetChild(0));

            // 復原位置
            CurRectItem.anchoredPosition = new Vector2(0, -ItemHeight * CurHeroListId);
        }
    }

    /// <summary>
    /// 將曾經解鎖過的裝備鎖的圖關閉
    /// </summary>
    private void fn_HideEquipLock_ButtonOn()
    {
        // Every child of Scrooll_Equip must have "Equip/Sprite_Lock", "UseButton" and
        // "BuyButton_Both" children; UseButton gets BuyButtons[1].
        for (int index = 0; index < Scrooll_Equip.childCount; index++)
        {
            Transform CurItem = Scrooll_Equip.GetChild(index);
            CurItem.Find("Equip/Sprite_Lock").gameObject.SetActive(false);
            CurItem.Find("UseButton").GetComponent<Image>().sprite = GeneralResources.self.BuyButtons[1];
            CurItem.Find("UseButton").GetComponent<Button>().enabled = true;
            CurItem.Find("BuyButton_Both").GetComponent<Button>().enabled = true;
        }
    }

    /// <summary>
    /// 更新 Equip可以拖動及更換物件的功能
    /// </summary>
    public void fn_UpdateUIDragOn_Equip()
    {
        // Because fn_SetUIDragOn filters on SoldierOrEquip, equipment rows already in use stay
        // non-draggable only while the last extension was equipment.
        fn_SetUIDragOn(Scrooll_Equip, true);
    }

    /// <summary>
    /// 改變兵小圖示或裝備小圖示的拖動功能
    /// </summary>
    /// <param name="ParentRect"></param>
    /// <param name="Enable"></param>
    private void fn_SetUIDragOn(RectTransform ParentRect, bool Enable)
    {
        // Rows with no Icon_Drag below them are skipped. The in-use filter depends on
        // SoldierOrEquip, not on which ParentRect is passed, so it applies to any list while the
        // last extension was equipment.
        for (int i = 0; i < ParentRect.childCount; i++)
        {
            var Item = ParentRect.GetChild(i);
            //---> 考慮到 listItem 可能尚無內容
            if (Item && Item.GetComponentInChildren<Icon_Drag>())
            {
                bool theValue = Enable;

                // 若非是兵種模式
                if (!SoldierOrEquip)
                {
                    // 若欲更新的是Equip，且已為使用狀態，則拖動失效
                    if (Enable && Item.GetComponent<Item_Parament>().isUseItem) { theValue = false; }
                }
                Item.GetComponentInChildren<Icon_Drag>().enabled = theValue;
            }
        }
    }

    /// <summary>
    /// 設定CurRect中兵种小圖及其父物體裝備的小圖的拖動效果
    /// </summary>
    private void fn_SetCurIconEnable(bool OnOff)
    {
        // Toggles the row's first Icon_Drag and its Button plus the slot and equipment buttons;
        // IE_OpenExtend turns them off and IE_CloseExtend back on.
        Icon_Drag icondrag = CurRectItem.GetComponentInChildren<Icon_Drag>();
        icondrag.enabled = OnOff;
        icondrag.GetComponent<Button>().enabled = OnOff;
        CurSlot_Button.enabled = OnOff;
        CurEquip_Button.enabled = OnOff;
    }

    /// <summary>
    /// 按鈕事件控制
    /// </summary>
    private void fn_SetButtonInvertEnable()
    {
        // Soldier mode makes the slot icons draggable and the equipment button clickable but not
        // draggable; equipment mode does the inverse. Sub_GetSoldierSlotCount returns 5, so
        // Soldiers_Bottom needs five children that each have Icon_Drag.
        if (SoldierOrEquip)
        {
            for (int i = 0; i < Sub_GetSoldierSlotCount(CurSlot_Button.transform); i++)
            {
                CurSlot_Button.transform.GetChild(i).GetComponent<Icon_Drag>().enabled = true;
            }
            CurEquip_Button.enabled = true;
            CurEquip_Button.GetComponent<Icon_Drag>().enabled = false;
        }
        else
        {
            CurSlot_Button.enabled = true;
            CurEquip_Button.GetComponent<Icon_Drag>().enabled = true;
            for (int i = 0; i < Sub_GetSoldierSlotCount(CurSlot_Button.transform); i++)
            {
                CurSlot_Button.transform.GetChild(i).GetComponent<Icon_Drag>().enabled = false;
            }
        }
    }

    /// <summary>
    /// 鎖住裝備及可拖動兵
    /// </summary>
    private void fn_CloseAllIconDrag()
    {
        // Equip
        CurEquip_Button.GetComponent<Icon_Drag>().enabled = false;
        //Soldier
        for (int i = 0; i < Sub_GetSoldierSlotCount(CurSlot_Button.transform); i++)
        {
            // The equipment icon and all five slot icons lose drag before the close animation
            // starts.
            CurSlot_Button.transform.GetChild(i).GetComponent<Icon_Drag>().enabled = false;
        }
    }

    /// <summary>
    /// Click:展開物件的詳細資訊列表
    /// </summary>
    /// <param name="Soldier_Equip">If set to <c>true</c> : 開啟兵種列表 , <c>false</c> : 開啟裝備列表</param>
    public void Click_OpenExtend(bool Soldier_Equip)
    {
        //阻止在moving中
        if(isMove)
            return;

        // 抓到當前物件
        Transform CurItemTransform = EvtSys.currentSelectedGameObject.transform.parent;
        // 如果按的是Equip按鈕就再往上抓一次
        if (!Soldier_Equip) CurItemTransform = CurItemTransform.parent;

        // 得到對應的父物件的介面元件(RectTransform)
        CurRectItem = CurItemTransform.GetComponent<RectTransform>();

        // The pressed button's parent is the row for soldiers; the equipment button sits one level
        // deeper, hence the extra parent step. currentSelectedGameObject must be non-null.
        CurHeroID = CurRectItem.GetComponent<Item_Parament>().ItemID; 
        StartCoroutine(IE_OpenExtend(Soldier_Equip));
    }

    /// <summary>
    /// Steps run strictly in order: close any open extension and wait, set the flags, take and
    /// disable the row's buttons, show the overlay, scroll, lock the ScrollRect, detach the row,
    /// grow it, then slide in the sub-list.
    /// </summary>
    public IEnumerator IE_OpenExtend(bool Soldier_Equip)
    {
        KBEngine.Avatar player = UI.inst.player();

        //--- 如果在上一個物件的列表已經打開 ------------
        if (ExtendListIsOpen)
        {
            // 強制打開當前列表  (6+7項已在IE_CloseExtend fn 會被執行，先不做)
            yield return StartCoroutine(IE_CloseExtend(false, false, true));
        }

        // 判別是否為開啟兵列表的事件
        SoldierOrEquip = Soldier_Equip;

        // Open List
        ExtendListIsOpen = true;
        // Tab clicks stay blocked from here until isExtendOpening is cleared near the end.
        isExtendOpening = true;

        // 設定推選中物件
        Hero_SetParament.self.fn_SetCurRectItem(CurRectItem);
        // 產生兵小圖與裝備小圖的元件
        CurSlot_Button = CurRectItem.Find("Soldiers_Bottom").GetComponent<Button>();
        CurEquip_Button = CurRectItem.Find("Equip/Equip_Icon").GetComponent<Button>();
        
        // Needs the two buttons found on the lines just above.
        fn_SetCurIconEnable(false);

        // The row's list index drives both the scroll target below and the row's restored y on
        // close.
        CurHeroListId = player.fn_GetListPosID_Hero(CurRectItem.GetComponent<Item_Parament>().ItemID);
        

        TouchObstacle.gameObject.SetActive(true);
        // The overlay starts fully clear; fn_MoveExtendList fades it in.
        TouchObstacle.color = Color.clear;

        // 0. 將當前荑里推選中物件圖sellectRect移動至中央
        yield return StartCoroutine(fn_MoveToTop(CurHeroListId * ItemHeight));
        // 1. 將卷動表關閉
        List_Heros_Main.GetComponent<ScrollRect>().enabled = false;
        // 2. 隔絕CurRect 與  AlternateItem，並失功能
        fn_CurItem_BreakOrLink(true);

        // 打開表單音效
        SoundScript.fn_PlayEffectSound(SoundScript.Sound_ListOpen, true);

        // 3. 逐漸展開點選下的物件，自身縮小，背景(SoldierSlot)放大
        yield return StartCoroutine(fn_ExtendItem(0, con_ExtendY, -100));

        // 4. 逐漸拉開將要出現的列表物體(下層背景)
        fn_ResetMainList(true);
        // Slides List_Extend from the start y that fn_ResetMainList set, up to 0.
        yield return StartCoroutine(fn_MoveExtendList(0, true));
        // 5. 關閉 CurHeroList
        List_Heros.gameObject.SetActive(false);

        // 更新按鈕功能設定
        fn_SetButtonInvertEnable();

        // 更新icon可拖动功能
        fn_SetUIDragOn(SoldierOrEquip ? Scrooll_Soldier : Scrooll_Equip, true);

        isExtendOpening = false;
        // Starts the new-player guide step only after the sequence has fully finished.
        UISwitchScript.fn_StartNewGuide();
    }
    /// <summary>
    /// 關閉父層列表(List_Extend)
    /// 還原Hero列表、隔絕功能、還原圖顯示
    /// 印出CurRectItem按鈕物件
    /// 6.回復至父層
    /// 7.下移CurRectItem按鈕物件
    /// </summary>
    public IEnumerator IE_CloseExtend(bool isOutUpExtend, bool mustMoveDownFull = true, bool isMove = true)
    {
        // isOutUpExtend lifts the row one ItemHeight after the animated close. mustMoveDownFull
        // scrolls back to the row. The parameter isMove shadows the field, so within this method
        // it means animate or snap.
        isExtendOpening = true;

        CurSlot_Button.enabled = false;
        CurEquip_Button.enabled = false;
        fn_CloseAllIconDrag();

        // 開啟Title介面並隔絕Title
        List_Heros.gameObject.SetActive(true);

        // Equals the start y that fn_ResetMainList gives List_Extend on open, e.g. 570.
        var CloseHeight = con_OutHeight - ItemHeight - (SoldierOrEquip ? con_ExtendY : 0);

        if (isMove)
        {
            // 播放收回audio
            SoundScript.fn_PlayEffectSound(SoundScript.Sound_ListClose, true);

            // Animated close reverses the open order: slide out, restore the sub-list, then shrink
            // the row 130→0.
            yield return StartCoroutine(fn_MoveExtendList(CloseHeight, false));
            // 重設列表位置
            fn_ResetMainList(false);
            // 物件還原原本形態
            yield return StartCoroutine(fn_ExtendItem(con_ExtendY, 0, 100));
            // 將CurRectItem移動至列表畫面中
            if (isOutUpExtend)
                yield return StartCoroutine(IE_MoveCurRect());
        }
        else
        {
            // extend list直接位移到底
            List_Extend.anchoredPosition = new Vector2(0, CloseHeight);

            // 重設列表位置
            fn_ResetMainList(false);


            // ------ 設定CurRectItem回到初始化的位置與大小 -----
            Transform Slot_Parent = CurRectItem.Find("Soldiers_Bottom").GetComponent<RectTransform>();
            // The snap path writes the values fn_ExtendItem reaches at Value 0: row at ItemHeight,
            // slots at x 30 and scale 0.5, hero list at 0 with full height, label at rest.
            if (SoldierOrEquip)
            {
                CurRectItem.sizeDelta = new Vector2(CurRectItem.sizeDelta.x, ItemHeight);
                Slot_Parent.GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(30, Slot_Parent.GetComponent<RectTransform>().anchoredPosition.y);
                Slot_Parent.localScale = 0.5f * Vector3.one;
            }
            // ---- 還原主要列表,推擠的位置-----
            List_Heros_Main.anchoredPosition = new Vector2(0, 0);
            List_Heros_Main.sizeDelta = new Vector2(List_Heros_Main.sizeDelta.x, con_MainHeroListSizeY);
            // Label
            RectTransform CurLabel = SoldierOrEquip ? Label_Soldiers : Label_Equips;
            CurLabel.anchoredPosition = new Vector2(CurLabel.anchoredPosition.x, con_LabelLocalPosY);
        }

        // 將兵小圖and裝備小圖取消Button功能設定
        fn_CurItem_BreakOrLink(false);

        // Re-enables the ScrollRect that IE_OpenExtend disabled.
        List_Heros_Main.GetComponent<ScrollRect>().enabled = true;

        // Scroll limit is content height minus viewport, or 0, e.g. 1000 − 600 = 400.
        float MaxPos = Scrooll_Hero.sizeDelta.y > con_MainHeroListSizeY ? Scrooll_Hero.sizeDelta.y - con_MainHeroListSizeY : 0;

        if (mustMoveDownFull)
        {
            //將Hero list回歸原位
            int DestValue = Mathf.Min(CurHeroListId * ItemHeight, (int)MaxPos);
            // Scrolls back toward the row, capped at the limit, e.g. index 6 gives 600, which is
            // capped to 400.
            yield return StartCoroutine(fn_MoveToTop(DestValue));


            // ----檢查內容Contain是否需要移動更動到下層-----
            if (Scrooll_Hero.anchoredPosition.y > MaxPos)
            {
                // If the content sits past the limit, its height is raised to position plus
                // viewport, e.g. 450 + 600 = 1050, so that position is in range.
                Scrooll_Hero.sizeDelta = new Vector2(Scrooll_Hero.sizeDelta.x, Scrooll_Hero.anchoredPosition.y + List_Heros_Main.sizeDelta.y);
            }
        }


        // 所有按鈕的功能還原正常
        fn_SetCurIconEnable(true);

        TouchObstacle.gameObject.SetActive(false);

        // Flags are cleared last, so tab clicks stay blocked for the whole close.
        ExtendListIsOpen = false;
        isExtendOpening = false;
        // Equipment rows are refreshed after the sub-list is back under its tab.
        if (!SoldierOrEquip)
            List_Equips_Main.GetComponent<Equip_SetParament>().fn_RefurbishItems();  // the rows in the tab's state again
    }

    /// <summary>
    /// 將CurRectItem物體移動至滾動表畫面中
    /// </summary>
    private IEnumerator IE_MoveCurRect()
    {
        // 將CurRectItem更換到最上層可被觀察到
        CurRectItem.SetParent(Lists);

        // Lifts the row one ItemHeight at 500 px per second, then waits one more frame.
        var CurPos = CurRectItem.anchoredPosition.y;
        var DestPos = CurPos + ItemHeight;

        while (CurPos != DestPos)
        {
            float Speed = Time.deltaTime * 500;
            CurPos = Mathf.MoveTowards(CurPos, DestPos, Speed);
            CurRectItem.anchoredPosition = new Vector2(0, CurPos);
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// 供 按鈕外的EventTrigger 呼叫
    /// </summary>
    public void IE_fn_CloseExtend() { StartCoroutine(IE_CloseExtend(false)); }


    public void fn_LimitScroollMax()
    {
    }



    /// <summary>
    /// 獲取CurHero等級
    /// </summary>
    /// <returns></returns>
    private int fn_GetHeroLevel()
    {
        // Reads the "Level" entry of the selected hero's list info; CurHeroID must already be set.
        return UI.inst.player().fn_GetListInfo_Hero(CurHeroID)["Level"];
    }



    /// <summary>
    /// 點選兵時會出現顯示可放置的位置的亮燈事件觸發
    /// </summary>
    /// <param name="OnOff">If set to <c>true</c> ON， else OFF.</param>
    /// <param name="PickTypeID">傳入正要拿起兵的typeId</param>
    public void fn_ShowSoldierSlotLight(bool OnOff, int PickTypeID = 0)
    {
        // Off hides the Slot_Light of all five slots. On shows 4 or 5 lights and picks each sprite
        // from the picked soldier's type.
        Transform Soldiers_Bottom = CurRectItem.Find("Soldiers_Bottom");
        if (OnOff)
        {
            KBEngine.Avatar player = UI.inst.player();
            // The soldier's class is parsed as an int from the "class" column of HeroSoldierList.
            int soldierClass = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, PickTypeID, "class").ToString());
            // True when the hero's library already holds this soldier type; every slot is then
            // dark.
            bool SlotHasSame = player.fn_GetSoldier_InLib(CurHeroID, PickTypeID) > 0;
            // OpenModule is true when the hero's EquipID equals 30; it changes which slots class 3
            // may use.
            bool OpenModule = (int)player.fn_GetListInfo_Hero(CurHeroID)["EquipID"] == 30;

            Dictionary<string, int> HeroInfo = player.GetHeroInfoDict(CurHeroID);
            // Ability type 2 is compared with the soldier's class; if ability type 3 is 0 the hero
            // has 4 slots, otherwise 5.
            int CurHeroIQ = HeroInfo[player.GetAbilityName_ByType(2)];
            int SoldierSlotNum = HeroInfo[player.GetAbilityName_ByType(3)] == 0 ? 4 : 5;

            for (int i = 0; i < SoldierSlotNum; i++)
            {
                Image SlotLightObject = Soldiers_Bottom.GetChild(i).Find("Slot_Light").GetComponent<Image>();
                SlotLightObject.gameObject.SetActive(true);


                // PickTypeID 0 shows the lights but leaves their sprites as they were.
                if (OnOff && PickTypeID > 0)
                {
                    //------------------ 在此做亮燈 / 暗燈判斷 ---->

                    //-0.是否位於黑箱底槽位
                    if (SlotHasSame)
                    {
                        SlotLightObject.sprite = GeneralResources.self.SlotLight_Disable; continue;
                    }

                    //-1.燈光開啟判斷
                    if (soldierClass <= CurHeroIQ) { 
                        // General rule: lit when class ≤ CurHeroIQ. The class-specific checks
                        // below override it for classes 1–3.
                        SlotLightObject.sprite = GeneralResources.self.SlotLight_Enable;
                    } else {
                         SlotLightObject.sprite = GeneralResources.self.SlotLight_Disable;
                    }

                    //------------------ 在此做亮燈 / 暗燈判斷 <---
                    // -1 預備兵
                    if (soldierClass == 1)
                    {
                        // Class 1 lights every slot regardless of CurHeroIQ.
                        SlotLightObject.sprite = GeneralResources.self.SlotLight_Enable; continue;
                    }
                    // -2 飛行兵
                    else if (soldierClass == 2)
                    {
                        // Class 2 lights only slots 2 and up, and only if the class is within
                        // CurHeroIQ; slots 0 and 1 are always dark.
                        if (i >= 2 && soldierClass <= CurHeroIQ)
                        {
                            SlotLightObject.sprite = GeneralResources.self.SlotLight_Enable;
                        }
                        else
                        {
                            SlotLightObject.sprite = GeneralResources.self.SlotLight_Disable;
                        }
                    }
                    // -3 機動兵
                    else if (soldierClass == 3)
                    {
                        // Class 3 without OpenModule keeps slots 0–2 dark, keeps slot 3 dark
                        // unless fn_HasMidSoldier, and can light slot 4. With OpenModule, slots
                        // 0–1 are dark and 2 up can light. CurHeroIQ below 3 keeps every slot
                        // dark.
                        if ((!OpenModule && (i < 3 || (i == 3 && !player.fn_HasMidSoldier(CurHeroID))))
                            || (OpenModule && i < 2) || soldierClass > CurHeroIQ)
                        {
                            SlotLightObject.sprite = GeneralResources.self.SlotLight_Disable;
                        }
                        else
                        {
                            SlotLightObject.sprite = GeneralResources.self.SlotLight_Enable;
                        }
                    }
                }
            }
            // Returns so the hide loop below runs only when OnOff is false.
            return;
        }

        for (int i = 0; i < Sub_GetSoldierSlotCount(Soldiers_Bottom); i++)
        {
            Soldiers_Bottom.GetChild(i).Find("Slot_Light").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 點選裝備時會出現顯示可放置的位置的亮燈事件觸發
    /// </summary>
    /// <param name="OnOff">If set to <c>true</c> on off.</param>
    /// <param name="PickEquipID">傳入正要拿起兵的裝備id.</param>
    public void fn_ShowEquipLight(bool OnOff, int PickEquipID = 0)
    {
        // The light's visibility follows OnOff; its sprite is chosen only when an equipment id
        // above 0 is being picked.
        Image SlotLightObject = CurRectItem.Find("Equip/Slot_Light").GetComponent<Image>();
        SlotLightObject.gameObject.SetActive(OnOff);
        if (OnOff && PickEquipID > 0)
        {
            KBEngine.Avatar player = UI.inst.player();
            // Required strength is the table strength / 3 rounded up, e.g. 10 gives 3.33, then 4;
            // it is compared with ability type 1.
            int EquipStrength = Mathf.CeilToInt(int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, PickEquipID, "strength").ToString())/3.0f);
            int curStrength = player.GetHeroInfoDict(CurHeroID)[player.GetAbilityName_ByType(1)];

            // Equal strength passes, so the slot is lit.
            if (EquipStrength > curStrength)
            {
                SlotLightObject.sprite = GeneralResources.self.SlotLight_Disable;
            }
            else
            {
                SlotLightObject.sprite = GeneralResources.self.SlotLight_Enable;
            }
        }
    }

    /// <summary>
    /// 獲取物件下層士兵子槽的個數
    /// </summary>
    /// <returns>子槽個數</returns>
    /// <param name="Soldiers_Bottom">Soldiers bottom.</param>
    int Sub_GetSoldierSlotCount(Transform Soldiers_Bottom) { return 5; }

    /// <summary>
    /// 判斷是是否為正常的點擊行為(非拖曳)
    /// </summary>
    /// <returns><c>true</c>, in click time range, <c>false</c> otherwise.</returns>
    bool InClickTimeRange()
    {
        // e.g. ClickTolerance_Time 10.0 at time 10.2 gives 0.2 < 0.3, which counts as a click;
        // from 0.3 on it counts as a drag.
        return Time.time - UISwitchScript.ClickTolerance_Time < ClickTimeRange;
    }

    /// <summary>
    /// 點擊拖曳列表元件時觸發的事件
    /// </summary>
    /// <param name="HeroId">Hero identifier.</param>
    public void pb_OpenHeroInfo(int HeroId)
    {
        KBEngine.Avatar player = UI.inst.player();
        // Info panels stay closed until the new-player guide is done.
        if (!player.isDoneNewGuide())
            return;

        //若點擊沒有移動的話
        if (InClickTimeRange())
        {
            //點擊聲
            MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Dong, true);

            // 判斷List現存物件類型是hero or equip
            UISwitchScript.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.K_HeroInfo, false);
            //讀取該人物對應的屬性
            UISwitchScript.K_HeroData.GetComponent<HeroInfo>().fn_SetHeroInfo(HeroId);
        }
    }

    /// <summary>
    /// 點擊拖曳列表元件時觸發的事件
    /// </summary>
    /// <param name="SoldierId">Soldier identifier.</param>
    public void pb_OpenSoldierInfo(int SoldierId)
    {
        KBEngine.Avatar player = UI.inst.player();
        if (!player.isDoneNewGuide())
            return;

        //若點擊沒有移動的話
        if (InClickTimeRange())
        {
            //點擊聲
            MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Dong, true);

            // 判斷List現存物件類型是hero or equip
            UISwitchScript.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.L_SoldierInfo, false);
            //讀取該兵種對應的屬性
            UISwitchScript.fn_SoldierViewRender(SoldierId);
            // The soldier view is rendered before the info panel is filled for the same id.
            UISwitchScript.L_SoldierData.GetComponent<SoldierInfo>().fn_SetSoldierInfo(SoldierId);
        }
    }

    // 解级速度过快，需要数字变大缩小晃动的提示 --->
    public void shell_ZoomNum(Transform trans)
    {
        // The object must be active, since StartCoroutine cannot start on an inactive object.
        if (this.gameObject.activeSelf)
        {
            StartCoroutine(IE_ZoomNum(trans));
        }
    }

    private IEnumerator IE_ZoomNum(Transform trans)
    {
        float ShowTime = 0.3f;
        float Delay = ShowTime;
        while (Delay > 0f)
        {
            Delay -= Time.deltaTime;
            if (Delay < 0f)
            {
                Delay = 0f;
            }
            // Delay / ShowTime runs 1→0, so value = 1 − |1 − 2t| goes 0→1→0 and the scale goes
            // 1→2→1 over 0.3 s.
            float value = (1 - Mathf.Abs(1-Delay/ShowTime*2))*1f;
            trans.transform.localScale = Vector3.one * (1+value);

            yield return null;
        }
        // Ensures the scale ends at exactly 1 whatever the frame timing.
        trans.transform.localScale = Vector3.one;
    }

    //设定收藏栏可用格子数量
    public void fn_SetFavoriteMaxNum()
    {
        for (int i = 0; i < FavoritesParent.childCount; i++)
        {
            // Children from index FavoriteMax on are hidden, and every slot is reset to gray.
            FavoritesParent.GetChild(i).gameObject.SetActive(i < FavoriteMax);
            FavoritesParent.GetChild(i).GetComponent<Image>().sprite = IconFavoriteGray;
        }
    }

    //设定收藏栏已使用效果
    public void fn_SetFavoriteUsedNum(int num)
    {
        for (int i = 0; i < FavoritesParent.childCount; i++)
        {
            // Fills the first num slots, e.g. num 2 of 5 fills slots 0 and 1; hidden slots are
            // also updated but not seen.
            FavoritesParent.GetChild(i).GetComponent<Image>().sprite = i < num ? IconFavorite : IconFavoriteGray;
        }
    }

}
