using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The limited-time activity of the main UI: the icon and panel of the activity quest the player
/// is on. The quests in their time window, with their progress, are the avatar's
/// List_ActivityQuests (filled by onUpdateActivityQuest); the first of them is the one shown.
/// </summary>
public class activityPublish : MonoBehaviour
{
    public static activityPublish self;
    public GameObject ActivityIcon;
    public RectTransform Panel_Activity;
    public Slider Slider_Schedule;
    public Text Text_Schedule;
    public Text Text_Time;

    // Row id in the activityQuest table of the activity shown; 0 when there is none.
    public int CurJsonID = 0;

    private void Awake()
    {
        self = this;
    }

    /// <summary>
    /// Picks the current activity and shows its icon. On the first login (until the main UI has
    /// started) the activity is also queued as a tip, so the tips sequence opens its panel.
    /// </summary>
    public void fn_CheckActivity()
    {
        CurJsonID = 0;
        KBEngine.Avatar player = UI.inst.player();
        if (player != null)
        {
            Dictionary<string, int> info = player.fn_GetListInfo_One();
            if (info != null)
                CurJsonID = info["questID"];
        }
        Debug.Log("fn_CheckActivity  CurJsonID:" + CurJsonID);

        ActivityIcon.SetActive(CurJsonID > 0);
        if (CurJsonID > 0 && UI.inst.isFirstLogin)
            player.fn_AddTips("ACTIVITYQUESTS", CurJsonID);
    }

    /// <summary>
    /// Shows the panel of the activity with this table id: its dates and its progress.
    /// </summary>
    public void fn_OpenActivity(int jsonID)
    {
        JsonData row = JSonLoader.self.GetTableRow(JSonLoader.self.activityQuest, jsonID);
        if (row == null)
        {
            Debug.Log("fn_OpenActivity  no activity " + jsonID);
            return;
        }
        CurJsonID = jsonID;
        ActivityIcon.SetActive(true);
        Panel_Activity.gameObject.SetActive(true);

        // The table gives the window in the server's time zone; only the dates are shown.
        string start = UI.inst.fn_GetTimeZoneOffset(row["activityStart"].ToString());
        string end = UI.inst.fn_GetTimeZoneOffset(row["activityEnd"].ToString());
        Text_Time.text = start.Split(' ')[0] + "~" + end.Split(' ')[0];

        fn_UpdateSlider(jsonID);
    }

    /// <summary>
    /// Shows the progress of an activity (0: the current one) as done/limit. A quest no longer in
    /// the avatar's list has been completed and shows full.
    /// </summary>
    public void fn_UpdateSlider(int jsonID)
    {
        if (jsonID <= 0)
            jsonID = CurJsonID;
        if (jsonID <= 0)
            return;

        JsonData row = JSonLoader.self.GetTableRow(JSonLoader.self.activityQuest, jsonID);
        if (row == null)
            return;
        int limit = int.Parse(row["limit"].ToString());

        KBEngine.Avatar player = UI.inst.player();
        Dictionary<string, int> info = player != null ? player.fn_GetListInfo_Activity(jsonID) : null;
        int schedule = info != null ? Mathf.Min(info["questSchedule"], limit) : limit;

        Slider_Schedule.maxValue = Mathf.Max(limit, 1);
        Slider_Schedule.value = schedule;
        Text_Schedule.text = schedule + "/" + limit;
    }
}
