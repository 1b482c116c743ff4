// The start plays the Unity player's part: it builds the first scene, registers the builders of the
// MainUI and BattleLand scenes (root objects named as the code finds them) and logs in through the
// plugin stand-in. The tests build the client through the same methods.
using System.IO;
using System.Reflection;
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
        Persistent<UI_Manager>(world).CurSceneMode = UI_ShowMode.SwitchedScene.A_MainCity;
        Persistent<DnyamicInfoManager>(world);
        Persistent<LevelUpQuestTips>(world);
        new GameObject("NameListLoder").AddComponent<NameListLoder>();
        new GameObject("UI").AddComponent<UI>();
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<LanguageChoice>();
    }

    static T Persistent<T>(GameObject world) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.SetParent(world.transform);
        return go.AddComponent<T>();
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
        show.RecordScript = Child(show.BT_BattleList, "List_Record").AddComponent<Record_SetParament>();
        BuyRow(Child(show.G_Shop, "List_Shop").AddComponent<Eq_SetParament>());
        Child(show.Panel_PoetrysScroll, "List_Poetrys").AddComponent<Poetrys_SetParament>();
        show.TouchScript = show.SoldierHierarchy.GetComponent<UI_TouchSoldierAnim>();

        HeroConfig config = show.B_HeroSetting.AddComponent<HeroConfig>();
        BuyRow(config.List_Soldiers_Main.GetComponent<Soldier_SetParament>());
        BuyRow(config.List_Equips_Main.GetComponent<Equip_SetParament>());
        show.E_Guide.AddComponent<ZJ_ShareScript>();
        show.Black_Ability.AddComponent<HeroAbility>();
        show.D_Home.AddComponent<Finding>();
        show.C_Court.AddComponent<C_CourtMain>();
        show.J_Match.AddComponent<MatchScript>();
        show.F_Friends.AddComponent<ChallengeFriend>();
        show.F_Friends.AddComponent<SendTalks_Friend>();
        show.Panel_SelectCountry.AddComponent<Z_SelectCountry>();
        show.N_PlayerData.AddComponent<PlayerInfo>();
        show.O_Setting.AddComponent<O_Setting>();
        show.Panel_Pve.AddComponent<UI_PVE>();
        show.M_MapExpedition.AddComponent<M_ExpeditionScript>();
        BuyRow(config.List_Heros.Find("List_Waiting").GetComponent<StayHero_SetParament>());
        BuyRow(config.List_Soldiers.Find("List_Waiting").GetComponent<StaySoldier_SetParament>());
        BuyRow(config.List_Equips.Find("List_Waiting").GetComponent<StayEquip_SetParament>());
        Child(canvas, "Panel_Activity").AddComponent<activityPublish>();
        Child(canvas, "Panel_HeroPublish").AddComponent<heroPublish>();
        Wire("MainUI");
    }

    // The references between the game's own components that a scene holds: each empty field of a
    // component type of the game points at the scene's one component of that type, or at a new
    // object named after the field holding one.
    static void Wire(string scene)
    {
        System.Collections.Generic.HashSet<Component> done = new System.Collections.Generic.HashSet<Component>();
        bool more = true;
        while (more)
        {
            more = false;
            foreach (GameObject root in SceneManager.GetSceneByName(scene).GetRootGameObjects())
                foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>())
                {
                    if (!done.Add(c) || c.GetType().Assembly != typeof(World).Assembly)
                        continue;
                    more = true;
                    foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                        if (typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract
                            && f.FieldType.Assembly == typeof(World).Assembly && (Object)f.GetValue(c) == null)
                            f.SetValue(c, Find(scene, f.FieldType) ?? Child(c.gameObject, f.Name).AddComponent(f.FieldType));
                }
        }
    }

    static Component Find(string scene, System.Type type)
    {
        foreach (GameObject root in SceneManager.GetSceneByName(scene).GetRootGameObjects())
            foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>())
                if (c.GetType() == type)
                    return c;
        return null;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    // A row template holding a buy button, as the scene's row prefabs do: the rows are copies of it.
    static void BuyRow(CopyItem.Root_SetParament list)
    {
        Child(list.Ref_ItemCell, "BuyButton_Both").AddComponent<BuyButton_OpenWin>();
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
