// The start plays the Unity player's part: it builds the first scene, registers the builders of the
// MainUI and BattleLand scenes (root objects named as the code finds them) and logs in through the
// plugin stand-in. The tests build the client through the same methods.
using System.IO;
using KBEngine;
using GameObject = UnityEngine.GameObject;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>Points the stand-ins at the data, builds the first scene and runs its first frame.</summary>
    public static void Start()
    {
        Engine.Reset();
        GameServer.Reset();
        string data = Path.Combine(System.AppContext.BaseDirectory, "Resources");
        if (Directory.Exists(data))
            Resources.Root = data;
        SceneManager.RegisterBuilder("Title", BuildTitle);
        SceneManager.RegisterBuilder("MainUI", BuildMainUI);
        SceneManager.RegisterBuilder("BattleLand", BuildBattleLand);
        SceneManager.LoadScene("Title", LoadSceneMode.Single);
        Engine.Frame();
    }

    /// <summary>Starts the client and logs in with that account; the main UI is open afterwards.</summary>
    public static void Login(string account)
    {
        Start();
        GameServer.Login(account);
        Engine.Run(1f);
    }

    // The first scene: the persistent objects of the client.
    static void BuildTitle()
    {
        GameObject world = new GameObject("World");
        world.AddComponent<World>();
        Persistent<JSonLoader>(world);
        Persistent<DFACheck>(world);
        Persistent<TutorialLevel>(world);
        Persistent<UI_Manager>(world);
        Persistent<DnyamicInfoManager>(world);
        Persistent<LevelUpQuestTips>(world);
        new GameObject("NameListLoder").AddComponent<NameListLoder>();
        new GameObject("UI").AddComponent<UI>();
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<LanguageChoice>();
    }

    static void Persistent<T>(GameObject world) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.SetParent(world.transform);
        go.AddComponent<T>();
    }

    // MainUI: the main camera holds the screen switcher, the map and the sounds; the canvas and the
    // shared resources sit beside it.
    static void BuildMainUI()
    {
        GameObject resources = new GameObject("UIManager");
        resources.AddComponent<GeneralResources>();
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<CanvasScaler>();

        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        MainSound sound = cam.AddComponent<MainSound>();
        UI_ShowMode show = cam.AddComponent<UI_ShowMode>();
        cam.AddComponent<RandomMap>();
        show.SoundScript = sound;
        show.CityScript = show.A_MainCity.GetComponent<Drag_City>();
        show.ZJ_Script = show.E_Guide.GetComponent<ZJ_ShareScript>();
        show.TransCopperScript = show.G_Shop.GetComponent<TransCopper>();
        show.RecordScript = show.F_Friends.GetComponent<Record_SetParament>();
        show.TouchScript = show.SoldierHierarchy.GetComponent<UI_TouchSoldierAnim>();
    }

    // BattleLand: the battle manager, the two players, the map and music, the canvas and the line.
    static void BuildBattleLand()
    {
        GameObject manager = new GameObject("MainManager");
        manager.AddComponent<MainManager>();
        manager.AddComponent<BattleStatistics>();
        new GameObject("Player1").AddComponent<PlayerScript>();
        new GameObject("Player2").AddComponent<PlayerScript>();
        new GameObject("BG_BGM").AddComponent<BG_BGM>();
        new GameObject("Canvas").AddComponent<CanvasScaler>();
        new GameObject("BattleLine");
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<ShakeCamera>();
    }
}
