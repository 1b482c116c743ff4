using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The persistent root of the client's UI: it reaches the player's entity and the two fighters
/// of a battle, keeps the server clock offset and time zone of the login, loads the data tables
/// once the player has logged in, opens the main UI and goes back to the title, and holds the
/// flags of a relogin. Lives in the first scene and survives every scene change.
/// </summary>
public class UI : MonoBehaviour
{
    public static UI inst;

    // 0: the main UI is open, 1: title (before the first login and after going back to it).
    public int ui_state = 1;

    public bool isFirstLogin = false;           // from login until the main UI has started
    public bool isChangeDay_Login = false;      // this login is the first one of a new day

    // Relogin into a running battle.
    public bool startRelogin = false;           // waiting for the server's battle info
    public bool isReloginSetting = false;       // the battle is being restored
    public bool isBeforeVS_Disconnected = false;// the connection dropped while matching
    public bool isBattleStart = false;

    public int LimitNum_Cn = 6;                 // longest player name in Chinese characters
    private const int LimitNum_Other = 8;

    public AnimationCurve AnimCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    public GameObject Panel_Title;              // title screen, hidden while the main UI is open
    public GameObject Panel_GameExit;           // quit confirmation

    private int DeltaTimestamp = 0;             // server clock minus device clock, in seconds
    private int ServerTimeZone = 0;             // hours east of UTC the server's times are given in
    private bool isDataLoaded = false;

    // Canvas reference size of the UI (see FitScreen).
    private const float RefWidth = 720f;
    private const float RefHeight = 1280f;

    void Awake()
    {
        inst = this;
        DontDestroyOnLoad(this.transform.gameObject);
    }

    #region 玩家
    public KBEngine.Avatar player()
    {
        KBEngine.KBEngineApp app = KBEngine.KBEngineApp.app;
        if (app == null)
            return null;
        return app.player() as KBEngine.Avatar;
    }

    /// <summary>
    /// The first side of a battle, shown as Player1: the player when fighting; when watching,
    /// the fighter with the lowest entity id. Out of battle it is the player.
    /// </summary>
    public KBEngine.Avatar playerA()
    {
        KBEngine.Avatar self = player();
        if (self != null && fn_IsFighter(self))
            return self;

        KBEngine.Avatar first = null;
        KBEngine.KBEngineApp app = KBEngine.KBEngineApp.app;
        if (app != null)
        {
            foreach (KBEngine.Entity entity in app.entities.Values)
            {
                KBEngine.Avatar avatar = entity as KBEngine.Avatar;
                if (avatar == null || avatar == self || !fn_IsFighter(avatar))
                    continue;
                if (first == null || avatar.id < first.id)
                    first = avatar;
            }
        }
        return first != null ? first : self;
    }

    /// <summary>
    /// The other side of the battle (Player2); null until that avatar has entered the world.
    /// </summary>
    public KBEngine.Avatar playerB()
    {
        KBEngine.Avatar A = playerA();
        KBEngine.Avatar B = null;
        KBEngine.KBEngineApp app = KBEngine.KBEngineApp.app;
        if (app == null)
            return null;
        foreach (KBEngine.Entity entity in app.entities.Values)
        {
            KBEngine.Avatar avatar = entity as KBEngine.Avatar;
            if (avatar == null || avatar == A || !fn_IsFighter(avatar))
                continue;
            if (B == null || avatar.id < B.id)
                B = avatar;
        }
        return B;
    }

    /// <summary>
    /// Whether the avatar with this entity id fights in the current battle (a watcher does not).
    /// </summary>
    public bool isFighter(int id)
    {
        KBEngine.KBEngineApp app = KBEngine.KBEngineApp.app;
        if (app == null)
            return false;
        foreach (KBEngine.Entity entity in app.entities.Values)
        {
            KBEngine.Avatar avatar = entity as KBEngine.Avatar;
            if (avatar != null && avatar.id == id)
                return fn_IsFighter(avatar);
        }
        return false;
    }

    // A fighter has the server's inBattle flag, or has had its battle data (battleDataInit).
    bool fn_IsFighter(KBEngine.Avatar avatar)
    {
        if (avatar.inBattle)
            return true;
        object value = avatar.getDefinedProperty("inBattle");
        return value != null && Convert.ToInt32(value) != 0;
    }
    #endregion

    #region 登录
    /// <summary>
    /// The server's first push after entering the world: keeps its clock offset and time zone,
    /// loads the data the later pushes read, and sets up the player's avatar.
    /// </summary>
    public void fn_LoginInit(int deltaTimestamp, int timeZone)
    {
        DeltaTimestamp = deltaTimestamp;
        ServerTimeZone = timeZone;
        Debug.Log("fn_LoginInit  deltaTimestamp:" + deltaTimestamp + "  TimeZone:" + timeZone + "  now:" + fn_GetCorrectNow());

        fn_LoadDatas();

        isFirstLogin = true;
        isChangeDay_Login = fn_CheckChangeDay();
        // A player still fighting reconnects into the battle: it waits for the server's battle
        // info (respBattleInfo) and is restored from it instead of starting anew.
        KBEngine.Avatar avatar = player();
        startRelogin = avatar != null && fn_IsFighter(avatar);
        isReloginSetting = startRelogin;
        isBeforeVS_Disconnected = false;
        isBattleStart = false;

        if (avatar != null)
            avatar.fn_Init();
    }

    // The tables, the word filter and the name lists are read once per run.
    void fn_LoadDatas()
    {
        if (isDataLoaded)
            return;
        if (JSonLoader.self)
            JSonLoader.self.fn_Init();
        if (DFACheck.self)
            DFACheck.self.fn_Init();
        if (NameListLoder.self)
            NameListLoder.self.Init();
        isDataLoaded = true;
    }

    // Compares today's date with the date of the last login kept in PlayerPrefs.
    bool fn_CheckChangeDay()
    {
        string today = fn_GetCorrectNow().ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
        string lastDay = PlayerPrefs.GetString("LastLoginDay");
        PlayerPrefs.SetString("LastLoginDay", today);
        return lastDay != today;
    }

    /// <summary>
    /// Opens the main UI scene next to the persistent objects; nothing happens when it is open.
    /// </summary>
    public void CreateMainUI(bool isLogin)
    {
        Debug.Log("CreateMainUI  isLogin:" + isLogin);
        ui_state = 0;
        if (isLogin && Panel_Title)
            Panel_Title.SetActive(false);

        if (SceneManager.GetSceneByName("MainUI").IsValid())
            return;
        SceneManager.LoadScene("MainUI", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Leaves the battle scene (a tutorial that was given up) and returns to the main UI.
    /// </summary>
    public void fn_ResetToMainUI()
    {
        isBattleStart = false;
        KBEngine.Avatar avatar = player();
        if (avatar != null)
        {
            avatar.inBattle = false;
            avatar.isLoadedBattle = false;
        }
        if (World.self)
            World.self.fn_ExitBattle();

        if (SceneManager.GetSceneByName("BattleLand").IsValid() && UI_Manager.self)
        {
            ui_state = 0;
            UI_Manager.self.fn_EnterUIScene();
        }
        else
            CreateMainUI(false);
    }

    /// <summary>
    /// Back to the title: the main UI and any battle are closed and the relogin state is reset.
    /// </summary>
    public void fn_ReloginTitle()
    {
        Debug.Log("fn_ReloginTitle");
        ui_state = 1;
        isFirstLogin = false;
        startRelogin = false;
        isReloginSetting = false;
        isBeforeVS_Disconnected = false;
        isBattleStart = false;

        if (World.self)
            World.self.fn_ExitBattle();
        if (SceneManager.GetSceneByName("BattleLand").IsValid())
            SceneManager.UnloadSceneAsync("BattleLand");
        if (SceneManager.GetSceneByName("MainUI").IsValid())
            SceneManager.UnloadSceneAsync("MainUI");

        // the next login opens the main city, not the screen that was left
        if (UI_Manager.self)
            UI_Manager.self.CurSceneMode = UI_ShowMode.SwitchedScene.A_MainCity;
        if (Panel_Title)
            Panel_Title.SetActive(true);
        if (TutorialLevel.self)
            TutorialLevel.self.fn_PlayBGM(TutorialLevel.self.TitleBGM);
    }

    public void fn_GameExitShow(bool isShow)
    {
        if (Panel_GameExit)
            Panel_GameExit.SetActive(isShow);
    }

    /// <summary>
    /// The quit confirmation's confirm button: tells the server and closes the game.
    /// </summary>
    public void Click_GameExit()
    {
        KBEngine.Avatar avatar = player();
        if (avatar != null)
            avatar.reqExitGame();
        Application.Quit();
    }
    #endregion

    #region 时间
    /// <summary>
    /// The device's local time corrected by the server clock offset of the login.
    /// </summary>
    public DateTime fn_GetCorrectNow()
    {
        return DateTime.Now.AddSeconds(DeltaTimestamp);
    }

    /// <summary>
    /// A table time "yyyy/MM/dd HH:mm:ss" given in the server's time zone, as the same text in
    /// the device's time zone (the zone fn_GetCorrectNow answers in). Text that is not a time
    /// comes back unchanged.
    /// </summary>
    public string fn_GetTimeZoneOffset(string serverTime)
    {
        DateTime time;
        if (!DateTime.TryParse(serverTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            return serverTime;
        DateTime utc = DateTime.SpecifyKind(time.AddHours(-ServerTimeZone), DateTimeKind.Utc);
        return utc.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// An hour of the day in the server's time zone, as the hour in the device's time zone.
    /// </summary>
    public int fn_GetTimeZoneOffset_Hour(int hour)
    {
        int localZone = (int)Math.Round(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours);
        return ((hour - ServerTimeZone + localZone) % 24 + 24) % 24;
    }
    #endregion

    #region 设置
    public float fn_GetGlobalVolume()
    {
        string str = PlayerPrefs.GetString("GlobalVolume");
        float volume;
        if (string.IsNullOrEmpty(str) || !float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out volume))
            return 1f;
        return Mathf.Clamp01(volume);
    }

    public void fn_SetGlobalVolume(float volume)
    {
        PlayerPrefs.SetString("GlobalVolume", Mathf.Clamp01(volume).ToString(CultureInfo.InvariantCulture));
        if (TutorialLevel.self)
            TutorialLevel.self.fn_SetVolume();
    }

    /// <summary>
    /// Longest name for the current language; callers double it when it is above the Chinese
    /// limit, as other scripts take about two letters for one character.
    /// </summary>
    public int fn_GetLanguageLimitNum()
    {
        return Localization.language == "cn" ? LimitNum_Cn : LimitNum_Other;
    }

    /// <summary>
    /// A screen position in units of the 720x1280 canvas the UI is laid out in. With
    /// isFromCorner it counts from the bottom-left corner of that area (callers subtract
    /// (360, 640) for an anchored position); without it, from the centre of the screen.
    /// </summary>
    public Vector2 fn_GetRealPos(Vector2 screenPos, bool isFromCorner = false)
    {
        float width = Screen.width;
        float height = Screen.height;
        if (width <= 0 || height <= 0)
        {
            width = RefWidth;
            height = RefHeight;
        }
        // The same fit as FitScreen: wider than 9:16 fits the height, narrower fits the width.
        float scale = (width / height > 9f / 16f) ? height / RefHeight : width / RefWidth;
        Vector2 canvasPos = new Vector2(screenPos.x / scale, screenPos.y / scale);
        float canvasWidth = width / scale;
        float canvasHeight = height / scale;

        if (isFromCorner)
            return new Vector2(canvasPos.x - (canvasWidth - RefWidth) / 2f, canvasPos.y - (canvasHeight - RefHeight) / 2f);
        return new Vector2(canvasPos.x - canvasWidth / 2f, canvasPos.y - canvasHeight / 2f);
    }
    #endregion

    #region 文字
    /// <summary>
    /// Puts a key and up to four extra texts on the LocalizationText of the object (adding one if
    /// it has none) and shows them.
    /// </summary>
    public static void fn_SetExtText(Transform trans, string key, string ext0 = "", string ext1 = "", string ext2 = "", string ext3 = "")
    {
        LocalizationText text = fn_GetLocalizationText(trans);
        if (text != null)
            text.fn_SetExtText(key, ext0, ext1, ext2, ext3);
    }

    public static void fn_SetTextKey(Transform trans, string key)
    {
        fn_SetExtText(trans, key);
    }

    static LocalizationText fn_GetLocalizationText(Transform trans)
    {
        if (trans == null)
            return null;
        LocalizationText text = trans.GetComponent<LocalizationText>();
        if (text == null)
            text = trans.gameObject.AddComponent<LocalizationText>();
        return text;
    }
    #endregion

    #region 调试
    public void AddTestText(string str)
    {
        Debug.Log(str);
    }

    public void AddTestText_Error(Exception e)
    {
        Debug.Log("<color=#C50909FF>" + e + "</color>");
    }
    #endregion
}
