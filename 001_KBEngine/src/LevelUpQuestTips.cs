/*
 * Plays pop-up progress panels after quest, soldier-unlock and experience changes, plus a separate
 * hero level-up panel. Shell_StartLoopQuestTipsShow starts one coroutine that drains the player's
 * QuestTipsList in order, one panel at a time, then shows the unlock gain and finally the
 * experience gain, each only while UI_ShowMode.self exists. Each progress panel runs the same
 * sequence: fill its texts, fade and slide in, play a sound, move a slider from the old value to
 * the new one, wait, then fade and slide out and deactivate. The isLoop flag stops a second queue
 * loop from starting while the first is draining.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using LitJson;


public class LevelUpQuestTips : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so other scripts can use it only after this component's Start has run.
    /// </summary>
    public static LevelUpQuestTips self;

    public RectTransform Panel_QuestUpdate;
    public RectTransform Panel_LevelUp;
    public RectTransform Panel_UnlockSoldierUpdate;
    public RectTransform Panel_PlayerExpUpdate;
    public AudioClip Sound_LevelUp;
    public AudioClip Sound_Quest;


    /// <summary>
    /// True while the loop is draining QuestTipsList. It is cleared as soon as the list is empty,
    /// before the unlock and experience panels run.
    /// </summary>
    bool isLoop = false;
    JSonLoader jsonScript;
    void Start()
    {
        self = this;
        isLoop = false;
        // Cached here; the quest and level-up panels read their table lookups through this
        // reference.
        jsonScript = JSonLoader.self;

        // Started at once so any tips already in the queue are shown as soon as the component
        // starts.
        Shell_StartLoopQuestTipsShow();
    }

    /// <summary>
    /// 循环任务进度提示   每次任务进度更新时被调用
    /// </summary>
    public void Shell_StartLoopQuestTipsShow()
    {
        // Ignored while a loop is running; that loop also picks up entries added meanwhile,
        // because it re-checks the count on each pass.
        if (!isLoop)
        {
            StartCoroutine(fn_StartLoopQuestTipsShow());
        }
    }
    System.Collections.IEnumerator fn_StartLoopQuestTipsShow()
    {
        KBEngine.Avatar player = UI.inst.player();
        // With no player yet there is nothing to show; a later call starts the loop.
        if (player == null) yield break;
        isLoop = true;
        // Entries are taken from the front, so tips appear in the order they were queued. The loop
        // also stops when UI_ShowMode.self is gone, leaving the remaining entries queued.
        while (player.QuestTipsList.Count > 0 && UI_ShowMode.self)
        {
            int[] Tips = player.QuestTipsList[0];
            player.QuestTipsList.Remove(Tips);

            // Yielding on the nested coroutine makes each panel finish its whole show-and-hide
            // before the next entry is taken.
            yield return StartCoroutine(IE_ShowQuestTips(Tips));
        }
        
        isLoop = false;

        // Read only after the quest queue is empty, so the unlock panel always follows the quest
        // panels.
        int addUnlockValue = player.getReset_illusoryUnlockValue();
        if (addUnlockValue > 0 && UI_ShowMode.self)  //解锁进度提示 比 经验提示先显示
        {
            yield return StartCoroutine(IE_ShowSoldierUnlockTips(addUnlockValue));
        }

        int addPlayerExp = player.getReset_playerExp();
        Debug.Log("fn_StartLoopQuestTipsShow2  addUnlockValue:" + addUnlockValue + "  addPlayerExp:" + addPlayerExp);
        if (addPlayerExp > 0 && UI_ShowMode.self)
        {
            // Started and stopped by name, because Unity can stop a coroutine by string only if it
            // was started by that string. This cuts off any earlier experience animation still
            // running before the new one begins.
            StopCoroutine("IE_ShowPlayerExpTips");
            yield return StartCoroutine("IE_ShowPlayerExpTips", addPlayerExp);
        }
    }
    /// <summary>
    /// 显示 主线引导提示
    /// </summary>
    System.Collections.IEnumerator IE_ShowQuestTips(int[] Tips)
    {
        int QuestID = Tips[0];
        int OldValue = Tips[1];
        int NewValue = Tips[2];

        Transform Text_Introduce = Panel_QuestUpdate.Find("Text_Introduce");
        Text Text_CurNum = Panel_QuestUpdate.Find("Text_CurNum").GetComponent<Text>();
        Text Text_MaxNum = Panel_QuestUpdate.Find("Text_Max").GetComponent<Text>();
        Slider Slider1 = Panel_QuestUpdate.Find("Slider").GetComponent<Slider>();
        Text Text_AwardNum = Panel_QuestUpdate.Find("Text_AwardNum").GetComponent<Text>();

        // limit is the quest's target count and becomes the slider maximum; int.Parse throws if
        // the table cell is not an integer.
        int maxCount = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, QuestID, "limit").ToString());
        string str = jsonScript.GetTableInfo(jsonScript.Quest, QuestID, "questIntroduce").ToString();

        Slider1.minValue = 0;
        Slider1.maxValue = maxCount;
        Slider1.value = OldValue;

        // Capped at the slider maximum, because the slider clamps at maxValue and the fill loop
        // below waits for exact equality. An uncapped 12 against a limit of 10 would never be
        // reached.
        NewValue = NewValue > maxCount ? maxCount : NewValue;

        
        // The introduce text is passed as a table key through UI.fn_SetTextKey, while the award
        // text is the raw copper value from the table.
        UI.fn_SetTextKey(Text_Introduce, str);
        Text_MaxNum.text = maxCount.ToString();
        Text_CurNum.text = OldValue.ToString();
        Text_AwardNum.text = jsonScript.GetTableInfo(jsonScript.Quest, QuestID, "copper").ToString();



        CanvasGroup cg = Panel_QuestUpdate.GetComponent<CanvasGroup>();
        RectTransform rt = Panel_QuestUpdate;
        // Every progress panel uses this layout. Fade-in at speed 4 takes about a quarter second
        // and slides y from -466 to -380; fade-out at speed 6 takes about a sixth of a second and
        // moves on to -280.
        int offsetY = -400;

        cg.alpha = 0;
        rt.gameObject.SetActive(true);
        float delay = 0;
        while (delay < 1f)
        {
            // Clamp01 lands delay exactly on 1, so the last frame draws the panel fully opaque at
            // its end position and the loop ends.
            delay = Mathf.Clamp01(delay + Time.deltaTime * 4);
            cg.alpha = delay;
            rt.anchoredPosition = new Vector2(0, Mathf.Lerp(-66, 20, delay) + offsetY);

            yield return null;
        }

        AudioSource.PlayClipAtPoint(Sound_Quest, Camera.main.transform.position, UI.inst.fn_GetGlobalVolume());
        yield return new WaitForSeconds(0.2f);

        while (Slider1.value != NewValue)
        {
            // The step is maxCount per second, so filling from empty to full takes about one
            // second whatever the limit. MoveTowards never overshoots, so the exact-equality test
            // ends the loop.
            Slider1.value = Mathf.MoveTowards(Slider1.value, NewValue, maxCount * Time.deltaTime);
            Text_CurNum.text = ((int)Slider1.value).ToString();
            yield return null;
        }

        yield return new WaitForSeconds(0.6f);

        delay = 0;
        while (delay < 1f)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 6);
            cg.alpha = 1 - delay;
            rt.anchoredPosition = new Vector2(0, Mathf.Lerp(20, 120, delay) + offsetY);

            yield return null;
        }

        // Deactivated so the next panel in the queue starts from a hidden state.
        rt.gameObject.SetActive(false);
    }

    /// <summary>
    /// 解锁雇佣兵进度提示
    /// </summary>
    System.Collections.IEnumerator IE_ShowSoldierUnlockTips(int addUnlockValue)
    {
        #region 读取表中数据
        KBEngine.Avatar player = UI.inst.player();
        // The first map parameter is used as the soldier type. It keys the IllusoryJson row, the
        // HeroSoldierList row and, minus one, the SoldierIcon index, so type 1 uses icon 0.
        int MapType = player.MapParamArray[0];
        int NewValue = (int)player.getDefinedProperty("illusoryUnlockValue");
        // The stored property already includes the gain, so the start point is found by
        // subtracting it: 40 stored with 15 added starts the bar at 25.
        int OldValue = NewValue - addUnlockValue;

        JsonData _row = JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.IllusoryJson, "MapType", MapType.ToString());
        int maxCount = int.Parse(_row["UnlockValue"].ToString());
        string soldierName = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSoldierList, MapType, "name").ToString());
        // Localized strings use xxx as the placeholder for the soldier name.
        string str = Localization.Get("IDS_TUTSOLDIER_UnlockShow").Replace("xxx", soldierName);
        #endregion

        Text Text_Title = Panel_UnlockSoldierUpdate.Find("Text_Title").GetComponent<Text>();
        Text Text_CurNum = Panel_UnlockSoldierUpdate.Find("Text_CurNum").GetComponent<Text>();
        Text Text_MaxNum = Panel_UnlockSoldierUpdate.Find("Text_Max").GetComponent<Text>();
        Slider Slider1 = Panel_UnlockSoldierUpdate.Find("Slider").GetComponent<Slider>();


        Panel_UnlockSoldierUpdate.Find("TypeIcon/Icon").GetComponent<Image>().sprite = GeneralResources.self.SoldierIcon[MapType - 1];

        Slider1.maxValue = maxCount;
        Slider1.value = OldValue;
        Text_Title.text = str;
        Text_MaxNum.text = maxCount.ToString();
        Text_CurNum.text = OldValue.ToString();


        CanvasGroup cg = Panel_UnlockSoldierUpdate.GetComponent<CanvasGroup>();
        RectTransform rt = Panel_UnlockSoldierUpdate;
        int offsetY = -400;

        cg.alpha = 0;
        rt.gameObject.SetActive(true);
        float delay = 0;
        while (delay < 1f)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 4);
            cg.alpha = delay;
            rt.anchoredPosition = new Vector2(0, Mathf.Lerp(-66, 20, delay) + offsetY);

            yield return null;
        }

        AudioSource.PlayClipAtPoint(Sound_Quest, Camera.main.transform.position, UI.inst.fn_GetGlobalVolume());
        yield return new WaitForSeconds(0.2f);

        // The slider stops at its maximum, so a value past it ends the fill there.
        while (Slider1.value != Mathf.Min(NewValue, maxCount))
        {
            // The step is four times maxCount per second, so a full bar fills in about a quarter
            // second.
            Slider1.value = Mathf.MoveTowards(Slider1.value, NewValue, maxCount * Time.deltaTime * 4);
            Text_CurNum.text = ((int)Slider1.value).ToString();
            yield return null;
        }

        Debug.Log("解锁都最大值  MapType:"+ MapType+ "  soldierName:"+ soldierName);
        if (addUnlockValue > 0)
        {
            // The completion tip opens only after the fill, and only when the stored value equals
            // the table's UnlockValue exactly.
            if (NewValue == maxCount)
            {
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_TUTSOLDIER_UnlockTips").Replace("xxx", soldierName), MainSound.self.Sound_Awards);
            }
        }
        
        yield return new WaitForSeconds(1f);
        
        delay = 0;
        while (delay < 1f)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 6);
            cg.alpha = 1 - delay;
            rt.anchoredPosition = new Vector2(0, Mathf.Lerp(20, 120, delay) + offsetY);

            yield return null;
        }

        rt.gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示 玩家经验过程动画
    /// </summary>
    System.Collections.IEnumerator IE_ShowPlayerExpTips(int addExpValue)
    {
        #region 读取表中数据
        KBEngine.Avatar player = UI.inst.player();
        int NewValue = (int)player.getDefinedProperty("playerExp");
        int OldValue = NewValue - addExpValue;

        // Each level spans 100 experience, starting at level 1. Example: 180 old plus 50 gives
        // 230, so the levels are 2 and 3 and isLevelUp is true. The bar runs from 80 to 100, then
        // restarts at 0 and runs to 30. A gain across several levels still shows one fill to 100,
        // then the remainder.
        int OldLevel = OldValue / 100 + 1;
        int NewLevel = NewValue / 100 + 1;
        bool isLevelUp = NewLevel - OldLevel > 0;

        int FixedOldValue = OldValue % 100;
        int FixedNewValue = isLevelUp ? 100 : NewValue % 100;//如果升级就到100 否则显示余数

        #endregion

        Text Text_Introduce = Panel_PlayerExpUpdate.Find("Text_Introduce").GetComponent<Text>();
        Text Text_CurNum = Panel_PlayerExpUpdate.Find("Text_CurNum").GetComponent<Text>();
        Slider Slider1 = Panel_PlayerExpUpdate.Find("Slider").GetComponent<Slider>();


        Slider1.value = FixedOldValue;
        Text_Introduce.text = Localization.Get("IDS_PLAYERINFO_LevelUp").Replace("xxx", OldLevel.ToString());
        Text_CurNum.text = FixedOldValue.ToString();



        CanvasGroup cg = Panel_PlayerExpUpdate.GetComponent<CanvasGroup>();
        RectTransform rt = Panel_PlayerExpUpdate;
        int offsetY = -400;

        cg.alpha = 0;
        rt.gameObject.SetActive(true);
        float delay = 0;
        while (delay < 1f)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 4);
            cg.alpha = delay;
            rt.anchoredPosition = new Vector2(0, Mathf.Lerp(-66, 20, delay) + offsetY);

            yield return null;
        }

        AudioSource.PlayClipAtPoint(Sound_Quest, Camera.main.transform.position, UI.inst.fn_GetGlobalVolume());
        yield return new WaitForSeconds(0.2f);

        while (Slider1.value != FixedNewValue)
        {
            // The speed is twice the gain per second, so a single-level gain takes about half a
            // second across both fills; in the example, 20 points at 100 per second take 0.2
            // seconds.
            Slider1.value = Mathf.MoveTowards(Slider1.value, FixedNewValue, addExpValue * Time.deltaTime * 2);
            Text_CurNum.text = ((int)Slider1.value).ToString();
            yield return null;
        }
        UI_ShowMode.self.fn_SetPlayerInfoUI();

        // Shows NewLevel even without a level-up, in which case it equals OldLevel.
        Text_Introduce.text = Localization.Get("IDS_PLAYERINFO_LevelUp").Replace("xxx", NewLevel.ToString());
        if (isLevelUp)
        {
            AudioSource.PlayClipAtPoint(Sound_LevelUp, Camera.main.transform.position, UI.inst.fn_GetGlobalVolume());

            // Both levels pass through player.fn_getBackFindMaxLevel before their playerExpJson
            // rows are read by level. A tip opens only for a count that grew between the two rows,
            // and it shows the new count.
            int backOldMax = player.fn_getBackFindMaxLevel(OldLevel);
            int backNewMax = player.fn_getBackFindMaxLevel(NewLevel);
            Debug.Log("OldLevel:" + OldLevel + "  NewLevel:" + NewLevel + "  backOldMax:" + backOldMax + "  backNewMax:" + backNewMax);

            int favoriteNum = (int)JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.playerExpJson, "level", backOldMax.ToString())["favoriteNum"];
            int favoriteNum_new = (int)JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.playerExpJson, "level", backNewMax.ToString())["favoriteNum"];

            int sleepNum_Old = (int)JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.playerExpJson, "level", backOldMax.ToString())["sleepNum"];
            int sleepNum_new = (int)JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.playerExpJson, "level", backNewMax.ToString())["sleepNum"];

            if (favoriteNum_new > favoriteNum)
            {
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_PLAYER_AddFavoriteNum").Replace("xxx", favoriteNum_new.ToString()), MainSound.self.Sound_Awards);
            }

            if (sleepNum_new > sleepNum_Old)
            {
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_PLAYER_AddSleepNum").Replace("xxx", sleepNum_new.ToString()), MainSound.self.Sound_Awards);
            }


            //玩家升级成功后 滑动到 剩余部分
            Slider1.value = 0;
            Text_CurNum.text = Slider1.value.ToString();
            // The second fill runs to the remainder within the new level.
            FixedNewValue = NewValue % 100;
            while (Slider1.value != FixedNewValue)
            {
                Slider1.value = Mathf.MoveTowards(Slider1.value, FixedNewValue, addExpValue * Time.deltaTime * 2);
                Text_CurNum.text = ((int)Slider1.value).ToString();
                yield return null;
            }
        }

        yield return new WaitForSeconds(1);

        delay = 0;
        while (delay < 1f)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 6);
            cg.alpha = 1 - delay;
            rt.anchoredPosition = new Vector2(0, Mathf.Lerp(20, 120, delay) + offsetY);

            yield return null;
        }

        rt.gameObject.SetActive(false);
    }
    /// <summary>
    /// 显示 升级提示
    /// </summary>
    /// <param name="Hide"></param>
    public void Shell_ShowLevelUp(bool Hide = true)
    {
        KBEngine.Avatar player = UI.inst.player();
        Debug.Log("Shell_ShowLevelUp:" + player.LevelUpInfo[0]);
        // A first element of zero or less means no level-up is pending.
        if (player.LevelUpInfo[0] > 0)
        {
            StartCoroutine(IE_ShowLevelUp(player.LevelUpInfo, Hide));
            // A fresh zeroed array replaces the field, marking the info as consumed. The coroutine
            // keeps its reference to the old array, so its values are unaffected.
            player.LevelUpInfo = new int[4];
        }
    }
    /// <summary>
    /// Tips holds skill ID, old level, new level and ability value. The level text first shows the
    /// old level and switches to the new one once the panel has faded in and the sound plays.
    /// </summary>
    System.Collections.IEnumerator IE_ShowLevelUp(int[] Tips, bool Hide)
    {
        int SkillID = Tips[0];
        int OldValue = Tips[1];
        int NewValue = Tips[2];
        int Ability = Tips[3];
        Debug.Log("OldValue:" + OldValue + "  NewValue:" + NewValue + "  Ability:" + Ability);

        string _heroName = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, SkillID, "heroName").ToString());


        Text Text_Level = Panel_LevelUp.Find("Text_Level").GetComponent<Text>();
        Text Text_Introduce = Panel_LevelUp.Find("Text_Introduce").GetComponent<Text>();
        JsonData _row = jsonScript.GetTableRow_ByValue(jsonScript.HeroLevelList, "Level", NewValue.ToString());
        // Uses the IntroduceKey from the new level's HeroLevelList row, or IDS_LEVELUP_AddAbility
        // when no row exists; xxx becomes the ability value.
        string _str = Localization.Get(_row != null ? _row["IntroduceKey"].ToString() : "IDS_LEVELUP_AddAbility").Replace("xxx", Ability.ToString());
        // When the old and new levels match, the keep-level prefix is used. xxx is the hero name,
        // and yyy is the level filled in below.
        string _prefix = Localization.Get(NewValue == OldValue ? "IDS_LEVELUP_PrefixKeep" : "IDS_LEVELUP_Prefix").Replace("xxx", Localization.Get(_heroName));
        Text_Level.text = _prefix.Replace("yyy", OldValue.ToString());
        Text_Introduce.text = _str;

        CanvasGroup cg = Panel_LevelUp.GetComponent<CanvasGroup>();
        RectTransform rt = Panel_LevelUp;
        int offsetY = -80;

        cg.alpha = 0;
        rt.gameObject.SetActive(true);
        float delay = 0;
        while (delay < 1f)
        {
            // At half the progress panels' fade-in speed, this panel takes about half a second to
            // appear.
            delay = Mathf.Clamp01(delay + Time.deltaTime * 2);
            cg.alpha = delay;
            rt.anchoredPosition = new Vector2(0, Mathf.Lerp(-70, -20, delay) + offsetY);

            yield return null;
        }

        AudioSource.PlayClipAtPoint(Sound_LevelUp, Camera.main.transform.position, UI.inst.fn_GetGlobalVolume());
        yield return new WaitForSeconds(0.1f);

        Text_Level.text = _prefix.Replace("yyy", NewValue.ToString());



        // With Hide false, the panel stays visible and active; nothing in this class hides it
        // later.
        if (!Hide) yield break;

        yield return new WaitForSeconds(1.5f);

        delay = 0;
        while (delay < 1f)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 6);
            cg.alpha = 1 - delay;
            rt.anchoredPosition = new Vector2(0, Mathf.Lerp(-20, 120, delay) + offsetY);

            yield return null;
        }
        
        rt.gameObject.SetActive(false);
    }
}
