/*
 * Builds and runs a scrolling node map for the illusory mode. The map comes from one of three
 * sources: a new random route on a three-column grid, the avatar's saved entry list, or a fixed
 * tutorial list. The class also drives the dialogs, item buttons and HP/power bars used while
 * playing it. fn_LoadTutMap and fn_CreateOrLoadMap choose the source, and fn_InitCreateMap resets
 * the shared counters, grid and child icons before any build. fn_CreateNew walks the grid with
 * fn_RandomDir_Master, places icons through fn_CreateIcon_Master, fn_CopyIcon and fn_SetIcon,
 * joins them with fn_CopyRoad, collects entries with fn_AddSaveData and sends them with
 * fn_SaveData. fn_LoadData replays such a list in order. Clicks store CurIconID and CurIconParam,
 * and every request method sends that id to the avatar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Avatar = KBEngine.Avatar;

public class RandomMap : MonoBehaviour
{
    /// <summary>
    /// Static handle set by fn_Init, not in Awake. fn_SetItem checks it before touching any UI, so
    /// item counts still reach the avatar when no instance has been initialised.
    /// </summary>
    public static RandomMap self;

    public RectTransform ScrollParent;//地图区域
    public RectTransform ScrollBranch;//地图背景
    public RectTransform IconRef;   //小图标
    public RectTransform RoadRef;   //路线图
    public RectTransform IconParent;    //小图标区域
    public RectTransform RoadParent;    //路线区域

    public RectTransform Panel_RandomMap;

    /// <summary>
    /// Read by fn_SetLastMapSizePos to make the background taller than the content, and by
    /// Drag_ScrollMap to move the background that many times faster.
    /// </summary>
    public float BranchDeep = 1.5f;     //支线深度（和向上偏移数量相关）

    public Sprite[] Icons = new Sprite[12]; //图标表

    /// <summary>
    /// Main-path icons still to place: fn_InitCreateMap sets it to Battles + Inn + 1 (the extra one
    /// is the final award box), and fn_CreateNew keeps placing icons until it reaches 0.
    /// </summary>
    public int MasterTatal = 0;    //地图总数
    /// <summary>
    /// Side icons still to place, Boxs + Mystery + HotSpring; it is decremented each time a side
    /// type is put on the route.
    /// </summary>
    int FeederTatal = 0;    //活动图标总数
    /// <summary>
    /// Occupancy grid indexed [column 0..2, row]; a cell holds 1 once an icon stands there, and the
    /// direction pickers refuse occupied cells. fn_InitCreateMap gives it Battles * 3 rows.
    /// </summary>
    int[,] GirdArray;
    /// <summary>
    /// Count of consecutive sideways steps; any upward step resets it to 0, and while it is 1 or 2
    /// fn_RandomDir_Master never offers a downward step.
    /// </summary>
    int CurRowID = 0;   //判断起始连线位置
    /// <summary>
    /// Count of consecutive upward steps; a sideways step resets it to 0. Sideways moves need it
    /// above 1, and a further upward move is refused once it reaches 3.
    /// </summary>
    int CurCluID = 0;   //判断起始连线位置
    /// <summary>
    /// Counts main icons placed in a row without a side icon, clamped to 0..4, and is reset to 0
    /// whenever fn_CreateIcon_Master turns an icon into a side type.
    /// </summary>
    int ConnectBattlesNum = 0;  //计算战斗连续数量
    /// <summary>
    /// Main icons placed since the last side icon. The chance of turning the next icon into a side
    /// type grows with this gap.
    /// </summary>
    int CurFeederGapID = 0;     //创建延支线开始
    /// <summary>
    /// Minimum gap before a side icon may appear. Example: 12 main icons and 4 side entries give
    /// min(12/4 - 1, 2) = 2; with 8 side entries it is min(0, 2) = 0.
    /// </summary>
    int FeederMinGap;   //延支线之间最小间隔
    /// <summary>
    /// Save lag used by fn_CreateNew: after icon n is created, the entry for icon n - 3 is saved,
    /// and the last icons are flushed after the loop, so every icon is saved once in creation
    /// order.
    /// </summary>
    int FeederFollowDist3 = 3;
    const int OneLastAward = 1; //每次进地图得到的魂魄数（最后一个图标奖励）

    Vector2 OrgOffset = new Vector2(-60, 130); //由于图标旋转偏移原因
    /// <summary>
    /// fn_CopyIcon sets it to the y of the newest icon that lies further out than its predecessor.
    /// fn_SetLastMapSizePos sizes the scroll content to |backPosY| + 400.
    /// </summary>
    public int backPosY = 0;     //回溯末块，用于Drag设置中心点
    /// <summary>
    /// Set when the tutorial map is built and cleared when the illusory map is built. Repeat calls
    /// of fn_LoadTutMap skip the rebuild while it is set.
    /// </summary>
    public bool isTutLoaded=false;
    /// <summary>
    /// Guards fn_CreateOrLoadMap the same way. It is cleared on failed loads and by
    /// Click_EndToGetAward, so the next entry rebuilds from the avatar's data.
    /// </summary>
    public bool isIllLoaded=false;
    private MapData mapData = new MapData();
    /// <summary>
    /// Pool of side entries, each [type, index within that type, 1], where type 1 is box, 2 mystery
    /// and 3 hot spring. fn_SetRandomFeeder removes an entry once it is placed.
    /// </summary>
    private List<List<int>> FeederData = new List<List<int>>();
    public GameObject BottomPanel;
    public GameObject Black_EnterExitIllusory;

    public bool Tut_Ill = true;    //是否处于或者教程过渡

    /// <summary>
    /// Effect object that fn_SetIcon parents onto the award box icon; Click_EndToGetAward moves it
    /// back under ScrollParent.
    /// </summary>
    public Transform PS;

    int illBattleCopper = 0; //幻境掠杀扣除铜钱

    /// <summary>
    /// Counts for one generated map, copied from MapParamArray[1..5]; Inn is decremented as inns
    /// are placed, so it holds the inns still available.
    /// </summary>
    class MapData
    {
        public int Battles;
        public int Boxs;
        public int Mystery;
        public int Inn;
        public int HotSpring;
    }

    public Transform HpGroup;
    public Transform PwGroup;
    public Text Text_Hp;
    public Text Text_MaxHp;
    public Text Text_Power;
    public Text Text_MaxPower;
    public Image Fragment;
    /// <summary>
    /// Fill added per HP fragment, 1 / illusoryHPFragment from BaseSetting; a setting of 5 gives
    /// 0.2, so 3 fragments fill 0.6 of the image.
    /// </summary>
    public float PerHPFragment;
    /// <summary>
    /// Inn wait threshold; the default of 60 is replaced in Start by the SleepTime setting.
    /// </summary>
    int SleepTime = 60;
    /// <summary>
    /// Per-instance copy of the background image's material, created on first use, so hue changes
    /// do not alter the shared material asset.
    /// </summary>
    Material MapMat;
    /// <summary>
    /// Advanced by 2 modulo 12 for each battle icon (2, 4, …, 10, 0), so neighbouring sword
    /// animations start at different offsets.
    /// </summary>
    int SwordAnimOffset = 0;

    /// <summary>
    /// Registers this instance as self; fn_SetItem only updates item icons after this has run.
    /// </summary>
    public void fn_Init(){
        self = this;
    }

    /// <summary>
    /// Loads the skim copper cost, inn sleep time, HP fragment size and power maximum from
    /// BaseSetting row 1. int.Parse throws if any value is not an integer.
    /// </summary>
    void Start(){
        JSonLoader loader = JSonLoader.self;
        illBattleCopper = int.Parse(loader.GetTableInfo(loader.BaseSetting, 1, "illBattleCopper").ToString());
        SleepTime = int.Parse(loader.GetTableInfo(loader.BaseSetting, 1, "SleepTime").ToString());
        PerHPFragment = 1f / int.Parse(loader.GetTableInfo(loader.BaseSetting, 1, "illusoryHPFragment").ToString());

        Panel_Battle.Find("Frame/Bottom/Button_AttackSkim/Text_skimNum").GetComponent<Text>().text = illBattleCopper.ToString();
        fn_SetMaxPowerShow(int.Parse(loader.GetTableInfo(loader.BaseSetting, 1, "IllusoryPowerMax").ToString()));
        fn_SetHPFragmentShow();
    }

    /// <summary>
    /// Maps the avatar state to a code: 1 for no saved map, 2 for a saved unfinished map, 3 for a
    /// saved finished map, 4 for no HP. HP is checked first, so 4 wins whatever map is stored.
    /// </summary>
    public int GetIllusoryState(){
        Avatar avatar = UI.inst.player();
        int state = 0;
        int illHp = avatar.fn_GetIllusoryHP();
        Debug.Log("GetIllusoryState:  MapCount:" + avatar.MapList.Count + "  isIllLoaded:" + isIllLoaded + "  illusoryHP:" + illHp);
        if (illHp > 0)
        {//有血量开启路线
            if (avatar.MapList.Count == 0){//无存档地图从最初开始
                state = 1;
            }
            else if (!avatar.fn_isMapDone()){//有存档地图未完成
                state = 2;
            }
            else{//有存档地图已经完成
                state = 3;
            }
        }
        else{//无血量关闭路线
            state = 4;
        }

        Debug.Log("illusoryState:" + state);
        return state;
    }

    /// <summary>
    /// Looks up the IllusoryJson row whose MapType equals MapParamArray[0] and returns its Title
    /// and Content cells in that order.
    /// </summary>
    public string[] GetIllusoryTitle(){
        int mapType = UI.inst.player().MapParamArray[0];
        JsonData row = JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.IllusoryJson, "MapType", mapType.ToString());
        string Title = row["Title"].ToString();
        string Content = row["Content"].ToString();
        Debug.Log("GetIllusoryTitle:  MapType:" + mapType + "  Title:" + Title);
        return new string[] { Title, Content };
    }

    /// <summary>
    /// Uses MapParamArray[6] as the IllusoryJson row id. The same index picks the map colour in
    /// fn_InitCreateMap, and the returned text is used as a localisation key for the power label.
    /// </summary>
    public string GetIllusoryGod(){
        int godType = UI.inst.player().MapParamArray[6];
        string GodText = JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, godType, "God").ToString();
        Debug.Log("GetIllusoryGod:  GodType:" + godType + "  GodText:" + GodText);
        return GodText;
    }

    /// <summary>
    /// Tut_Ill is set before the guard, so the mode flag switches to tutorial even when the
    /// tutorial map is already built. InitTut must fill tutData before fn_LoadData replays it, and
    /// HP, power and item widgets are hidden afterwards.
    /// </summary>
    public void fn_LoadTutMap(){
        Debug.Log("fn_LoadTutMap  isTutLoaded:" + isTutLoaded);
        fn_ShowStoryPic(0);
        Debug.Log("----------这里需开启底条界面判断----------");
        Tut_Ill = true;
        if (isTutLoaded)
            return;
        isTutLoaded = true;
        isIllLoaded = false;
        InitTut();
        fn_LoadData(tutData);
        fn_SetModePartShow(false, false);
    }

    /// <summary>
    /// Tut_Ill is cleared before the guard for the same reason. An empty MapList generates a new
    /// map; a stored map is rebuilt only while HP is above 0. Otherwise the loaded flag is reset
    /// and the player is sent back to PVE.
    /// </summary>
    public void fn_CreateOrLoadMap(){
        Avatar avatar = UI.inst.player();
        Debug.Log(">>>>>>>>>>>>>>>>>>>>fn_CreateOrLoadMap  isIllLoaded:" + isIllLoaded + "  Tut_Ill:" + Tut_Ill+"  MapList:"+avatar.MapList.Count);
        Tut_Ill = false;
        if (isIllLoaded)
            return;
        isTutLoaded = false;
        isIllLoaded = true;
        if (avatar.MapList.Count == 0){
            fn_CreateNew();
        }else{
            if (UI.inst.player().fn_GetIllusoryHP() > 0)
                fn_SetData_AndLoad(avatar.MapList);
            else{
                isIllLoaded = false;
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_ILLUSORY_NotHP"), 3);
                UI_ShowMode.self.fn_GoBack_PVE(true);
            }
        }
        // Map type 0 is the only type that shows the power group and the skim-attack button.
        bool isMap1 = avatar.MapParamArray[0] == 0;
        fn_SetModePartShow(true, isMap1);
    }

    //1地图重新初始化
    void fn_InitCreateMap(){
        Avatar avatar = UI.inst.player();
        Debug.Log("初始化");
        CurRowID = 0;
        CurCluID = 0;
        CurFeederGapID = 0;
        backPosY = 0;
        ConnectBattlesNum = 0;
        SequenceNum = 0;
        int[] argv = new int[0];
        int mapIndex = 0;
        if (avatar != null){
            argv = avatar.MapParamArray;
            mapIndex = argv[6];
        }
        mapData = new MapData();
        if (argv[1] > 0){
            mapData = new MapData() { Battles = argv[1], Boxs = argv[2], Mystery = argv[3], Inn = argv[4], HotSpring = argv[5]};
            // Example: Battles 10, Inn 1, Boxs 2, Mystery 1, HotSpring 1 give FeederTatal 4 and
            // MasterTatal 12.
            FeederTatal = mapData.Boxs + mapData.Mystery + mapData.HotSpring;
            MasterTatal = mapData.Battles + mapData.Inn + 1;
            FeederMinGap = FeederTatal > 0 ? Mathf.Min((MasterTatal / FeederTatal) - 1, 2) : 0;
            FeederData.Clear();
            GirdArray = new int[3, mapData.Battles * 3];
            // One pool entry per side icon, numbered from 1 within its type; the number later
            // becomes the icon's num.
            for (int i = 1; i <= mapData.Boxs; i++){
                FeederData.Add(new List<int>() { 1, i, 1 });
            }
            for (int i = 1; i <= mapData.Mystery; i++){
                FeederData.Add(new List<int>() { 2, i, 1 });
            }
            for (int i = 1; i <= mapData.HotSpring; i++){
                FeederData.Add(new List<int>() { 3, i, 1 });
            }
            Debug.Log("FeederMinGap:" + FeederMinGap+"  FeederTatal:"+FeederTatal+"  MasterTatal:"+MasterTatal+"  BattlesCount:"+ mapData.Battles);
        }
        if (avatar != null){
            Debug.Log("fn_Init  illusoryHP:" + avatar.getDefinedProperty("illusoryHP"));
        }

        // Children are removed back to front with DestroyImmediate so childCount drops at once.
        // fn_CopyIcon assigns ids from childCount - 1 and fn_RandomDir_Master tests childCount <=
        // 1, so delayed destruction would skew both.
        for (int i = IconParent.childCount - 1; i >= 0; i--){
            DestroyImmediate(IconParent.GetChild(i).gameObject);
        }
        for (int i = RoadParent.childCount - 1; i >= 0; i--){
            DestroyImmediate(RoadParent.GetChild(i).gameObject);
        }
        ScrollParent.anchoredPosition = Vector2.zero;

        if (avatar != null){
            fn_SetMaxHpShow((int)avatar.getDefinedProperty("illusoryMaxHP"));
            fn_SetHpShow((int)avatar.getDefinedProperty("illusoryHP"));
            fn_SetPowerShow((int)avatar.getDefinedProperty("illusoryPower"));
            fn_SetHPFragmentShow();
            fn_GetItems(avatar.ItemsList);
        }

        // The tutorial always uses colour preset 0; the illusory map uses the god type from
        // MapParamArray[6].
        fn_SetMapColor(Tut_Ill ? 0 : mapIndex);
        PwGroup.Find("Text_PowerStr").GetComponent<Text>().text = Localization.Get(GetIllusoryGod());
    }

    /// <summary>
    /// Tints the map background through its material's _Hue, _Saturation and _Value properties.
    /// Types 0 to 7 have presets; any other value falls back to hue 0, saturation 1 and value 1.
    /// </summary>
    void fn_SetMapColor(int GodType){
        if (MapMat == null)
        {
            Image image = ScrollParent.GetChild(0).GetComponent<Image>();
            MapMat = Instantiate(image.material);
            image.material = MapMat;
        }
        int Hue = 0;
        float Sat = 1.0f;
        float Val = 1.0f;
        switch (GodType) {
            case 0: Hue = 156; Sat = 0.9f; Val = 0.7f; break;
            case 1: Hue = 112; Sat = 0.9f; break;
            case 2: Hue = 150; Sat = 0.9f; break;
            case 3: Hue = 190; Sat = 0.7f; break;
            case 4: Hue = 32; Sat = 0.9f; break;
            case 5: Hue = 306; break;
            case 6: Hue = 335; break;
            case 7: Hue = 350; Sat = 1.2f; break;

        }
        Debug.Log(MapMat.name + "  GodType:" + GodType + "  Hue:" + Hue + "  Sat:" + Sat + "  Val:" + Val);
        MapMat.SetInt("_Hue", Hue);
        MapMat.SetFloat("_Saturation", Sat);
        MapMat.SetFloat("_Value", Val);
    }

    /// <summary>
    /// Does nothing when the avatar's Battles parameter is 0. Otherwise it starts in a random
    /// column (Range(0, 3) gives 0 to 2) on row 0 and steps one cell at a time until MasterTatal
    /// reaches 0. Each step places an icon and a road and queues save entries three icons behind.
    /// </summary>
    public void fn_CreateNew(){//测试创建新地图
        Debug.Log("创建新地图");
        Avatar avatar = UI.inst.player();
        if (avatar != null && avatar.MapParamArray[1] == 0)
            return;
        fn_InitCreateMap();
        saveData.Clear();

        int curX = Random.Range(0, 3);
        int curY = 0;
        CroodXY backCrood = new CroodXY() { x = curX, y = curY };
        CroodXY backOffset = new CroodXY() { x = 0, y = 0 };

        RectTransform newRect = fn_CreateIcon_Master(curX, curY, null, backCrood, 0, ref backOffset);//创建新图标

        RectTransform firstRect = newRect;
        RectTransform backRect = newRect;
        int count = 0;

        List<IconData> feederList = new List<IconData>();
        int LastFeederPos = 0;
        // The start icon is saved at once, so it is always the first entry and fn_LoadData can
        // take it as the first main icon.
        fn_AddSaveData(false, newRect.GetComponent<IconParam>());
        while (MasterTatal > 0)
        {
            // Direction codes: 0 left, 1 up (row + 1), 2 right, 3 down.
            int dir = fn_RandomDir_Master(curX, curY);
            switch (dir)
            {
                case 0: curX--; break;
                case 1: curY++; break;
                case 2: curX++; break;
                case 3: curY--; break;
                default: break;
            }
            count++;
            newRect = fn_CreateIcon_Master(curX, curY, backRect, backCrood, count, ref backOffset);//创建新图标
            fn_CopyRoad(curX, curY, newRect, backRect, backCrood);//创建路线

            backCrood = new CroodXY() { x = curX, y = curY };
            backRect = newRect;
            
            feederList.Add(new IconData() { PosX = curX, PosY = curY, OffsetPos = backOffset, IconRect = newRect });//添加数据存档
            // feederList index k holds icon k + 1, so at count 7 the entry at index 3 (icon 4) is
            // saved; LastFeederPos remembers where the flush after the loop must start.
            int FeederPos = count - FeederFollowDist3;
            if (FeederPos > 0){
                Debug.Log(">>FeederPos:" + FeederPos);
                IconData id = feederList[FeederPos - 1];
                fn_AddSaveData(false, id.IconRect.GetComponent<IconParam>());
                LastFeederPos = FeederPos;
            }
        }

        // Saves the icons the lag left behind. With 12 steps, icons up to 9 were saved in the loop
        // and this saves 10, 11 and 12. With 3 or fewer steps, everything is saved here.
        for (int i = LastFeederPos; i < feederList.Count; i++){
            fn_AddSaveData(false, feederList[i].IconRect.GetComponent<IconParam>());
        }
        // Order matters: the save list is complete before it is sent, sizes are set before
        // centring reads sizeDelta, and roads open from the start icon before sword activity is
        // judged by open and closed roads.
        fn_SaveData();
        fn_SetLastMapSizePos();
        firstRect.GetComponent<IconParam>().fn_OpenRoad(null);
        fn_SetBattleIconActive();
        fn_SetScrollCenterPos();
        Drag_ScrollMap();
    }

    /// <summary>
    /// Sizes the scroll content to the furthest icon plus 400 and the background to BranchDeep
    /// times that. With backPosY 2530 the content is 2930 high and the background 4395 with the
    /// default 1.5.
    /// </summary>
    void fn_SetLastMapSizePos()
    {
        Debug.Log("backPosY:" + backPosY + "  FeederTatal:" + FeederTatal);
        int newSize = Mathf.Abs(backPosY)+400;
        ScrollParent.sizeDelta = new Vector2(ScrollParent.sizeDelta.x, newSize);
        ScrollBranch.sizeDelta = new Vector2(ScrollParent.sizeDelta.x, newSize * BranchDeep);
        RoadParent.anchoredPosition = Vector2.zero;
        IconParent.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Picks a random allowed step. The second icon always goes up. After that, sideways needs at
    /// least two straight upward steps and a free neighbour, and up is refused after three in a
    /// row. Down is only kept at CurRowID 0 with a free cell below, which never holds after an
    /// upward step. The route therefore climbs two or three rows, then moves sideways once.
    /// </summary>
    int fn_RandomDir_Master(int curX, int curY) {
        Debug.Log("RandomDir:" + curX + "  " + curY);
        if (IconParent.childCount <= 1)
        {
            return 1;
        }

        List<int> dirArray = new List<int> { 0,1,2,3 };

        if (curX == 0 || GirdArray[curX - 1, curY] != 0 || CurCluID <= 1)
            dirArray.Remove(0);
        if (curX == 2 || GirdArray[curX + 1, curY] != 0 || CurCluID <= 1)
            dirArray.Remove(2);
        // && binds tighter than ||, so this reads: row 0, or CurRowID 2, or the cell below
        // occupied, or CurRowID 1.
        if (curY == 0 || CurRowID == 2 || (curY > 0 && GirdArray[curX, curY - 1] != 0 || CurRowID == 1))
            dirArray.Remove(3);

        if (CurCluID == 3 || GirdArray[curX, curY + 1] != 0)
            dirArray.Remove(1);

        string strDir = "";
        foreach (int id in dirArray)
        {
            strDir += id + " ";
        }
        int randomDir = dirArray[Random.Range(0, dirArray.Count)];
        Debug.Log("dirArray:" + strDir + "  randomDir:" + randomDir + "  CurID:" + CurRowID);
        return randomDir;
    }

    /// <summary>
    /// Marks the cell, jitters the position, creates the icon and decides its type. The start icon
    /// is special. Later icons become a side type, an inn, a battle, the end battle or, when the
    /// count hits 0, the award box. It finally updates the straight-run counters from the step
    /// direction.
    /// </summary>
    RectTransform fn_CreateIcon_Master(int posX, int posY, RectTransform backRect, CroodXY backCrood, int count, ref CroodXY backOffset)
    {
        Debug.Log("------ Create: " + posX + "  " + posY + "  count:"+count);
        GirdArray[posX, posY] = 1;

        // Only the axis of travel gets a new jitter; the other keeps the previous icon's value, so
        // vertical steps share x and horizontal steps share y, keeping roads axis-aligned.
        if (posY != backCrood.y)
        {
            backOffset.y = fn_GetRandomOffset();
        }else{
            backOffset.x = fn_GetRandomOffset();
        }

        // Example: column 1, row 2, jitter (-2, 1): (400, 600) + (-20, 10) + (-60, 130) = (320,
        // 740).
        Vector2 pos = new Vector2(posX + 1, posY + 1) * 200 +
                        new Vector2(backOffset.x, backOffset.y) * 10 + OrgOffset;
        RectTransform newRect = fn_CopyIcon(pos, backRect ? (int)backRect.anchoredPosition.y : 0, backRect);

        if (backRect == null)//起点处理特殊情况
        {
            newRect.GetChild(0).gameObject.SetActive(false);
            fn_SetIcon(newRect, IconParam.IconType.Start, 0, true);
            Debug.Log("空块位置1：" + posX + "  " + posY);
        }else{
            CurFeederGapID++;
            MasterTatal--;

            int rand = Random.Range(0, 100);
            Debug.Log("RandomEmpty:" + rand + "  childCount:" + IconParent.childCount
                + "  MasterTatal:"+MasterTatal+"  FeederTatal:"+FeederTatal);
            // The chance rises with the gap: at gap 1, rand 0..30 of 0..99 passes (31%), at gap 3
            // it is 91%, and at 4 or more it always passes. The MasterTatal > 1 test keeps the
            // last two slots for the end battle and award box.
            if (FeederData.Count > 0 && CurFeederGapID > FeederMinGap && (rand <= CurFeederGapID * 30) && MasterTatal>1)
            {

                fn_SetRandomFeeder(newRect);
                CurFeederGapID = 0;
                // Undoes the decrement above: a side icon does not use up a main-path slot.
                MasterTatal++;
                FeederTatal--;

                ConnectBattlesNum = 0;
            }
            else
            {
                // Inns appear only in the later part of the route. With 10 battles and 5
                // remaining, the threshold is 50 - 30 = 20, an 80% chance; at 2 remaining it is
                // negative, so a remaining inn is always placed.
                if (mapData.Inn > 0 && MasterTatal > 1 && MasterTatal < mapData.Battles * 0.7f &&
                    Random.Range(0, 100) >= ((MasterTatal + 0.0f) / mapData.Battles) * 100 - 30)
                {
                    fn_SetIcon(newRect, IconParam.IconType.Inn);
                    mapData.Inn--;
                }
                else if(MasterTatal>1)
                {
                    fn_SetIcon(newRect, IconParam.IconType.Battle, count);
                }
                else if (MasterTatal == 1)
                {
                    fn_SetIcon(newRect, IconParam.IconType.EndBattle, count);
                }
                else if (MasterTatal == 0)
                {//计算奖励图标和奖励数量
                    fn_SetIcon(newRect, IconParam.IconType.AwardBox, count);
                }
  
                ConnectBattlesNum = Mathf.Clamp(++ConnectBattlesNum, 0, 4);
            }
        }
        // An upward step extends the vertical run; a sideways step extends the sideways run; any
        // other step leaves both counters as they were.
        if (posY > backCrood.y){
            CurRowID = 0;
            CurCluID++;
        }else if (backCrood.x != posX){
            CurRowID++;
            CurCluID = 0;
        }
        Debug.Log("------ EndCreate CurRowID:" + CurRowID+"  CurCluID:"+CurCluID);
        return newRect;
    }

    /// <summary>
    /// Places a branch icon: it marks the grid and jitters like the main path but at 20 units per
    /// step. It mirrors the row to negative y and links the icon to backRect through fn_CopyIcon.
    /// </summary>
    RectTransform fn_CreateIcon_Feeder(int posX, int posY, CroodXY backCrood, ref CroodXY backOffset, RectTransform backRect){
        Debug.Log("CreateFeeder: " + posX + "  " + posY);
        GirdArray[posX, posY] = 1;

        if (posY != backCrood.y){
            backOffset.y = fn_GetRandomOffset();
        }else{
            backOffset.x = fn_GetRandomOffset();
        }

        Vector2 pos = new Vector2(posX + 1, -(posY + 1)) * 200 + new Vector2(backOffset.x, backOffset.y) * 20 + OrgOffset;
        return fn_CopyIcon(pos, (int)backRect.anchoredPosition.y, backRect);
    }

    /// <summary>
    /// Applies an icon type: picks the sprite index, sets battle extras (swords, number badge,
    /// tutorial tip), computes the shown number and applies the open state. Empty and Start icons
    /// get their button disabled so they cannot be clicked.
    /// </summary>
    void fn_SetIcon(RectTransform IconRect, IconParam.IconType iconType, int num = 0, bool open = false)
    {
        Avatar avatar = UI.inst.player();
 
        RectTransform Swords = IconRect.Find("Swords").GetComponent<RectTransform>();
        IconParam iconPara = IconRect.GetComponent<IconParam>();
        bool isCanBattle = false;
        int id = 0;
        switch (iconType){
            case IconParam.IconType.Empty:
                id = 0; IconRect.GetComponent<Button>().enabled = false;
                break;
            case IconParam.IconType.Start:
                id = 6; IconRect.GetComponent<Button>().enabled = false;
                break;
            case IconParam.IconType.Battle:
                id = 1;
                isCanBattle = true;
                iconPara.fn_SetIcon2Sprite(Icons[1], Icons[8]);
                Swords.localScale = new Vector3(0.9f, 0.9f, 1f);
                // Swords show on unopened battles and always on tutorial level 105, which also
                // gets the tip marker below.
                if (!open || iconPara.id == 105)//测试教程2关卡5
                    Swords.gameObject.SetActive(true);
                IconRect.Find("Icon_TutTips").GetComponent<RectTransform>().gameObject.SetActive(iconPara.id == 105);//测试教程2关卡5特殊处理
                break;
            case IconParam.IconType.EndBattle:
                id = 7;
                iconPara.fn_SetIcon2Sprite(Icons[7], Icons[8]);
                Swords.localScale = new Vector3(0.7f, 0.7f, 1f);
                Swords.anchoredPosition = new Vector2(-12, 0);
                if(!open)
                    Swords.gameObject.SetActive(true);
                break;
            case IconParam.IconType.Inn:
                id = 5;
                break;
            case IconParam.IconType.Mystery:
                id = 3;
                break;
            case IconParam.IconType.HotSpring:
                id = 4;
                iconPara.fn_SetIcon2Sprite(Icons[4], Icons[11]);
                break;
            case IconParam.IconType.Box:
                id = 2;
                iconPara.fn_SetIcon2Sprite(Icons[2], Icons[9]);
                break;
            case IconParam.IconType.AwardBox:
                id = 12;
                iconPara.fn_SetIcon2Sprite(Icons[12], Icons[9]);
                if (PS){
                    PS.parent = IconRect;
                    PS.localPosition = Vector3.zero;
                    PS.gameObject.SetActive(true);
                }
                break;
        }

        // Only Battle enables the number badge holder; EndBattle and Box still store a num but
        // keep it hidden.
        IconRect.Find("NumBottom").gameObject.SetActive(isCanBattle);

        // While generating outside the tutorial, the number is the count of main icons placed so
        // far. With 10 battles and 1 inn, 12 - MasterTatal 9 gives 3. fn_AddSaveData later
        // renumbers saved battles.
        if (!Tut_Ill && avatar.MapList.Count == 0)
        {
            num = mapData.Battles + mapData.Inn + 1 - MasterTatal;
        }

        if(iconType == IconParam.IconType.Battle || iconType == IconParam.IconType.EndBattle){
            fn_SetIconNumText(IconRect, num, iconType == IconParam.IconType.Battle);
            SwordAnimOffset = (SwordAnimOffset + 2) % 12;
            IconRect.Find("Swords").GetComponent<SwordRot>().fn_SetOffset(SwordAnimOffset);
        }
        else if (iconType == IconParam.IconType.Box){
            fn_SetIconNumText(IconRect, num, false);
        }

        Sprite sp = Icons[id];
        // Names the object after the sprite and the stored num, which fn_SetIconNumText only
        // updates for battle, end battle and box types.
        IconRect.name = sp.name + "_" + IconRect.GetComponent<IconParam>().num;
        iconPara.iconType = iconType;
        IconRect.GetComponent<Image>().sprite = sp;
        // The icon takes its sprite texture's pixel size.
        IconRect.sizeDelta = new Vector2(sp.texture.width, sp.texture.height);
        iconPara.fn_SetIconOpen_Show(open);
    }

    /// <summary>
    /// Stores num on the icon and shows the badge only when num is non-zero and show is true; the
    /// text is set either way.
    /// </summary>
    void fn_SetIconNumText(RectTransform IconRect, int num, bool show = false){
        IconRect.GetComponent<IconParam>().num = num;
        Transform numTrans = IconRect.GetChild(0);
        numTrans.gameObject.SetActive(num != 0 & show);
        numTrans.GetChild(0).GetComponent<Text>().text = num.ToString();
    }

    /// <summary>
    /// Creates a road image centred between the two icons, as long as their distance. It is rotated
    /// 90 degrees when the x coordinates differ, starts at 20% alpha and is registered with both
    /// icons. Because of the shared-axis jitter, a vertical step keeps x equal, so only sideways
    /// roads rotate.
    /// </summary>
    RectTransform fn_CopyRoad(int posX,int posY,RectTransform curRect,RectTransform backRect,CroodXY backPos,bool isFeeder=false)
    {
        RectTransform newRoad = Instantiate(RoadRef);
        newRoad.SetParent(RoadParent);
        newRoad.localEulerAngles = Vector3.zero;
        newRoad.localScale = Vector3.one;
        Vector3 newPos = (curRect.GetComponent<IconParam>().posXY + backRect.anchoredPosition) / 2.0f;
        newRoad.anchoredPosition3D =newPos;
        newRoad.name = RoadRef.name + (RoadParent.childCount - 1);
        
        // Example: icons at (320, 740) and (320, 530) give a 210-long vertical road centred at
        // (320, 635).
        int height = (int)Vector2.Distance(curRect.GetComponent<IconParam>().posXY, backRect.anchoredPosition);
        newRoad.sizeDelta = new Vector2(newRoad.sizeDelta.x, height);


        if (backPos.x != posX) { 
            newRoad.localEulerAngles = new Vector3(0, 0, 90); 
        }
        newRoad.GetComponent<Image>().color = new Color(1, 1, 1, 0.2f);

        curRect.GetComponent<IconParam>().fn_AddRoad(newRoad);
        backRect.GetComponent<IconParam>().fn_AddRoad(newRoad);
        return newRoad;
    }

    /// <summary>
    /// Instantiates an icon under IconParent and links it both ways with backRect when there is
    /// one. Generated icons take their sibling index as id; loaded icons pass the saved id so
    /// requests keep addressing the same entry.
    /// </summary>
    RectTransform fn_CopyIcon(Vector2 pos, int backY, RectTransform backRect, int childOrder_ID = -1){
        RectTransform newRect = Instantiate(IconRef);
        newRect.SetParent(IconParent);
        newRect.localEulerAngles = Vector3.zero;
        newRect.localScale = Vector3.one;
        newRect.anchoredPosition3D = pos;
        if(childOrder_ID == -1)
            childOrder_ID = IconParent.childCount - 1;
        newRect.GetComponent<IconParam>().id = childOrder_ID;
        newRect.GetComponent<IconParam>().posXY = pos;
        // Tracks the furthest icon so far, compared by absolute y, since branch icons use negative
        // y.
        if (Mathf.Abs(pos.y) > Mathf.Abs(backRect ? backRect.anchoredPosition.y : 0))
        {
            backPosY = (int)pos.y;
        }
        if(backRect){
            backRect.GetComponent<IconParam>().fn_AddIcon(newRect);
            newRect.GetComponent<IconParam>().fn_AddIcon(backRect);
        }
        return newRect;
    }

    /// <summary>
    /// Tries to grow a side branch of up to two icons from backRectOld. No branch grows from the
    /// first two icons or once side entries are used up. While main icons remain, it needs the
    /// minimum gap, and inside gap + 2 it skips with about 31% chance.
    /// </summary>
    void fn_TryCreateFeeder(int posX, int posY, RectTransform backRectOld,CroodXY backOffsetOld)
    {
        if (backRectOld.GetComponent<IconParam>().id < 2) return;
        Debug.Log("TryCreateFeeder  CurFeederGapID:" + CurFeederGapID +
            "  MasterTatal:" + MasterTatal + "  FeederTatal:" + FeederTatal+"  posX:"+posX+"  posY:"+posY);

        if (FeederTatal == 0) return;
        if (MasterTatal > 0){
            if (CurFeederGapID < FeederMinGap)
                return;
            if (CurFeederGapID <= FeederMinGap + 2)
            {
                if (Random.Range(0, 100) <= 30)
                    return;
            }
        }else{
            Debug.Log("--------------------MasterTatal为0了--------------------");
        }

        CroodXY backCrood = new CroodXY() { x = posX, y = posY };
        CroodXY backOffset = backOffsetOld;
        RectTransform backRect = backRectOld;

        // Step 0 places the first branch icon; step 1 the second. A blocked first step abandons
        // the branch. A blocked second step turns the first icon from battle into a side type,
        // giving its main count back and replacing its saved entry.
        for (int i = 0; i < 2; i++){


            int Feeder = fn_RandomDir_Feeder(posX, posY, i);
            if (Feeder > -1)
                CurFeederGapID = 0;
            switch (Feeder)
            {
                case 0:     posX--; break;
                case 1:     posY++; break;
                case 2:     posX++; break;
                case 3:     posY--; break;
                case -1:
                    if (i == 1){
                        MasterTatal++;
                        fn_SetRandomFeeder(backRect);
                        // The last saved entry is the first branch icon's battle entry, so it is
                        // dropped and re-added with the new type.
                        saveData.RemoveAt(saveData.Count - 1);
                        fn_AddSaveData(true, backRect.GetComponent<IconParam>());
                    }
                    return;
            }
            Debug.Log("支线第" + (i + 1) + "次  MasterTatal:" + MasterTatal+"  FeederTatal:"+FeederTatal);

            RectTransform newRect = fn_CreateIcon_Feeder(posX, posY, backCrood, ref backOffset, backRect);
            fn_CopyRoad(posX, posY, newRect, backRect, backCrood, true);

            backCrood = new CroodXY() { x = posX, y = posY };
            backRect = newRect;

            if (i == 0){
                backRectOld.GetComponent<IconParam>().FeederrRect = newRect;
                FeederTatal--;
                // The first branch icon is a battle only while more than two main icons remain.
                // Otherwise it becomes a side type and the branch ends there.
                if (MasterTatal > 2){
                    MasterTatal--;
                    fn_SetIcon(newRect, IconParam.IconType.Battle);
                    newRect.GetComponent<IconParam>().isFeeder = true;
                }
                else{
                    fn_SetRandomFeeder(newRect);
                    fn_AddSaveData(true, newRect.GetComponent<IconParam>());
                    return;
                }
            }else{
                fn_SetRandomFeeder(newRect);
            }
            fn_AddSaveData(true, newRect.GetComponent<IconParam>());
        }
    }

    /// <summary>
    /// Picks a random pool entry, applies its type with its index as num and removes it. An empty
    /// pool changes nothing. An unknown type code leaves the icon as is but still removes the
    /// entry.
    /// </summary>
    void fn_SetRandomFeeder(RectTransform CurRect){
        if (FeederData.Count == 0)
            return;
        int rand = Random.Range(0, FeederData.Count);
        List<int> data = FeederData[rand];
        IconParam.IconType iconType = IconParam.IconType.Start;
        switch (data[0])
        {
            case 1: iconType = IconParam.IconType.Box; break;
            case 2: iconType = IconParam.IconType.Mystery; break;
            // A hot spring is only taken when at most 2 side entries remain or only hot springs are
            // left. Otherwise the pick is rolled again, so hot springs land near the end.
            case 3: if (FeederData.Count > 2 && FeederData.Exists(d => d[0] != 3))
                {
                    // Rerolls on the same icon; each retry is an independent pick, so it ends once
                    // a non-hot-spring entry is drawn.
                    fn_SetRandomFeeder(CurRect); return;
                }
                iconType = IconParam.IconType.HotSpring; break;
        }
        if (iconType != IconParam.IconType.Start)
            fn_SetIcon(CurRect, iconType, data[1]);
        FeederData.Remove(data);
    }

    /// <summary>
    /// Like fn_RandomDir_Master but without run limits, and it returns -1 when every side is
    /// blocked. When one_Two is 1, the step may not go down into row 0.
    /// </summary>
    int fn_RandomDir_Feeder(int curX, int curY, int one_Two){
        Debug.Log("RandomDir2:" + curX + "  " + curY);
        List<int> dirArray = new List<int> { 0, 1, 2, 3 };

        if (curX == 0 || GirdArray[curX - 1, curY] != 0)
            dirArray.Remove(0);
        if (curX == 2 || GirdArray[curX + 1, curY] != 0)
            dirArray.Remove(2);
        if (curY == 0 || (curY > 0 && (GirdArray[curX, curY - 1] != 0 || (one_Two == 1 && (curY-1) == 0))))
            dirArray.Remove(3);

        if (GirdArray[curX, curY + 1] != 0)
            dirArray.Remove(1);

        string strDir = "";
        foreach (int id in dirArray)
        {
            strDir += id + " ";
        }
        Debug.Log("dirArray2:" + strDir);

        if (dirArray.Count == 0)
        {
            return -1;
        }

        int randomDir = dirArray[Random.Range(0, dirArray.Count)];
        Debug.Log("dirArray2:" + strDir + "  randomDir:" + randomDir + "  CurRowID:" + CurRowID);
        return randomDir;
    }

    /// <summary>
    /// Integer Range excludes the upper bound, so the jitter is -2 to 2 grid units.
    /// </summary>
    int fn_GetRandomOffset(){
        return Random.Range(-2,3);
    }

    /// <summary>
    /// Parallax: the background follows the content scroll scaled by BranchDeep, so content at y
    /// 100 puts the background at 150.
    /// </summary>
    public void Drag_ScrollMap(){
        ScrollBranch.anchoredPosition =
            new Vector2(ScrollParent.anchoredPosition.x, ScrollParent.anchoredPosition.y * BranchDeep);
    }

    /// <summary>
    /// Running number for saved main battle icons, reset in fn_InitCreateMap and advanced by
    /// fn_AddSaveData.
    /// </summary>
    int SequenceNum = 0;
    /// <summary>
    /// Grid cells while generating; pixel positions when fn_LoadData replays saved entries.
    /// </summary>
    public struct CroodXY{
        public int x;
        public int y;
    }
    /// <summary>
    /// Per-step record kept by fn_CreateNew so icon saving can lag behind creation; only IconRect
    /// is read back.
    /// </summary>
    struct IconData
    {
        public int PosX;
        public int PosY;
        public CroodXY OffsetPos;
        public RectTransform IconRect;
    }

    #region 点击图标以及存储功能

    /// <summary>
    /// Local item counts, one field per ItemType value, updated by fn_SetItem and mirrored to the
    /// avatar.
    /// </summary>
    public struct ItemsData
    {
        public int search;
        public int drugs;
        public int revive;
        public int chickenBlood;
        public int gunpowder;
    }

    /// <summary>
    /// Values run from 1 to 5 in declaration order. The same number is the item id sent to the
    /// avatar and the case in every item switch here, and itemID - 1 indexes ItemIcons.
    /// </summary>
    public enum ItemType
    {
        侦察令 = 1, 灵药, 回魂丹, 鸡血, 火药
    };

    /// <summary>
    /// One map entry as stored by the avatar; fn_SetData_AndLoad fills it from dictionaries with
    /// the keys written by fn_AddSaveData.
    /// </summary>
    struct IconSaveData
    {
        public RectTransform rect;
        public bool isFeeder;
        public int id;
        public int posX;
        public int posY;
        public IconParam.IconType iconType;
        public int num;
        public int view;
        public bool isOpen;
    }
    //3我的点击图标
    public ItemsData itemsData = new ItemsData() { search = 0, drugs = 0, revive = 0, chickenBlood = 0, gunpowder = 0 };
    /// <summary>
    /// Empties the local map list before the end request, so the next fn_CreateOrLoadMap generates
    /// a new map.
    /// </summary>
    public void Click_reqExitIllusory(){
        Avatar avatar = UI.inst.player();
        if (avatar != null){
            Black_EnterExitIllusory.SetActive(false);
            avatar.MapList = new List<object>();
            avatar.reqEndCurrIllusory();//如果还没有进，清空地图列表
        }
    }

    /// <summary>
    /// Bobs the player marker while the map and marker are visible: PingPong over 0.5 s times 30
    /// moves its child between y -30 and -45.
    /// </summary>
    void Update()
    {
        if (Panel_RandomMap.gameObject.activeSelf && PlayerRect.gameObject.activeSelf){
            PlayerRect.GetChild(0).GetComponent<RectTransform>().anchoredPosition =
                new Vector2(0, -30 - Mathf.PingPong(Time.time,0.5f) * 30);
        }
    }

    /// <summary>
    /// Sets an item count absolutely when Abs_Rel is true, otherwise adds addNum. Examples: search
    /// 2 with -1 gives 1; with (4, true) it gives 4. It then refreshes the item icon, any open
    /// battle-panel button, and writes the count to the avatar.
    /// </summary>
    public void fn_SetItem(int itemID, int addNum, bool Abs_Rel = false){
        Avatar avatar = UI.inst.player();
        int curNum = 0;
        switch (itemID){
            case (int)ItemType.侦察令: itemsData.search = Abs_Rel ? addNum : itemsData.search + addNum;
                curNum = itemsData.search;
                // Any change of the scout item count also marks the current icon as viewed on the
                // avatar.
                avatar.fn_SetView(CurIconID, 1);
                break;
            case (int)ItemType.灵药: itemsData.drugs = Abs_Rel ? addNum : itemsData.drugs + addNum;
                curNum = itemsData.drugs;
                break;
            case (int)ItemType.回魂丹: itemsData.revive = Abs_Rel ? addNum : itemsData.revive + addNum;
                curNum = itemsData.revive;
                break;
            case (int)ItemType.鸡血: itemsData.chickenBlood = Abs_Rel ? addNum : itemsData.chickenBlood + addNum;
                curNum = itemsData.chickenBlood;
                // A chicken blood change refreshes the used marker on its icon.
                fn_SetBloodState();
                break;
            case (int)ItemType.火药: itemsData.gunpowder = Abs_Rel ? addNum : itemsData.gunpowder + addNum;
                curNum = itemsData.gunpowder;
                break;
        }
        Debug.Log("物品变更 Abs_Rel:" + Abs_Rel + "  item:" + (ItemType)itemID+"  "+(Abs_Rel ? addNum : curNum + addNum));
        if (self && self.transform)
        {
            ItemIcons[itemID - 1].Find("Text").GetComponent<Text>().text = curNum.ToString();
            // Only the scout (1) and gunpowder (5) counts affect battle-panel buttons, so only
            // those are refreshed while it is open.
            if (Panel_Battle.gameObject.activeSelf){
                if(itemID == 1)
                    Sub_SetButton_Search(true);
                else if(itemID == 5)
                    Sub_SetButton_Gunpowder();
            }
        }
        avatar.fn_SetItemNum(itemID, curNum);
    }

    /// <summary>
    /// Each entry must be a dictionary with boxed int "id" and "num", applied as absolute counts;
    /// the casts throw otherwise.
    /// </summary>
    public void fn_GetItems(List<object> ItemsList){
        foreach (Dictionary<string, object> item in ItemsList)
        {
            fn_SetItem((int)item["id"], (int)item["num"], true);
        }
        fn_SetBloodState();
    }

    public void fn_ResetItemsData(){//结束后重置物品数据
        itemsData = new ItemsData() { search = 0, drugs = 0, revive = 0, chickenBlood = 0, gunpowder = 0 };
    }

    /// <summary>
    /// ItemIcons[3] is item 4, chicken blood. Its used image shows when illusoryChickenbloodUsed is
    /// 1.
    /// </summary>
    public void fn_SetBloodState(){
        ItemIcons[3].Find("Image_Used").GetComponent<Image>().enabled = (int)UI.inst.player().getDefinedProperty("illusoryChickenbloodUsed") == 1;
    }

    /// <summary>
    /// Applies the visible effect of a used item. The scout item reveals the battle details, two
    /// items only show a notice, and gunpowder closes the battle panel and opens the current icon.
    /// </summary>
    public void fn_UsedItem(int itemID){
        switch (itemID)
        {
            case (int)ItemType.侦察令:
                fn_SetBattleFrameText(true);
                break;
            case (int)ItemType.灵药:
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_UsedLingYao"), 3);
                break;
            case (int)ItemType.鸡血:
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_UsedJiXue"), 3);
                break;
            case (int)ItemType.火药:
                Panel_Battle.gameObject.SetActive(false);
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_UsedHuoYao"), 3);
                CurIconParam.respOpenIcon(true);//发动火药，直接通过
                break;
            case (int)ItemType.回魂丹: break;
        }
    }

    /// <summary>
    /// Must run before any request method, since they all send CurIconID and the battle panel reads
    /// CurIconParam.
    /// </summary>
    public void fn_SetClickIconID(int iconID, IconParam iconParam){
        CurIconID = iconID;
        CurIconParam = iconParam;
    }

    /// <summary>
    /// Icons the player marker has already moved to; fn_SetCurBattlePos moves the marker only the
    /// first time it gets a given icon.
    /// </summary>
    List<RectTransform> IconRectList = new List<RectTransform>();
    public void fn_SetCurBattlePos(RectTransform iconRect){
        if (!IconRectList.Contains(iconRect))
        {
            IconRectList.Add(iconRect);
            PlayerRect.anchoredPosition = iconRect.anchoredPosition;
        }
           
    }

    IconParam CurIconParam;
    public int CurIconID = 0;

    /// <summary>
    /// Applies an open result only when it matches the icon last clicked; results for other ids are
    /// ignored.
    /// </summary>
    public void fn_SetIconOpen(int id,bool open)
    {
        if(CurIconParam && CurIconParam.id==id)
            CurIconParam.respOpenIcon(open);
    }
    public RectTransform Panel_Mystery;
    public RectTransform Panel_Battle; 
    public RectTransform Panel_BattleAward;
    public RectTransform Panel_Box;
    public RectTransform Panel_Inn;
    public RectTransform Panel_HotSpring;
    public RectTransform Panel_Frame_Award;
    public RectTransform Panel_ItemFrame;
    public RectTransform Black_TutBattleFrame;
    public RectTransform PlayerRect;
    public RectTransform Panel_Frame_Tips;
    public RectTransform Panel_Frame_Help;

    public string[] ItemNameKey = {"IDS_ILLUSORY_ItemName1",
                                 "IDS_ILLUSORY_ItemName2",
                                 "IDS_ILLUSORY_ItemName3",
                                 "IDS_ILLUSORY_ItemName4",
                                "IDS_ILLUSORY_ItemName5"};
    /// <summary>
    /// Item icons ordered by item id, so ItemIcons[itemID - 1] is the icon for that id.
    /// </summary>
    public Transform[] ItemIcons = new Transform[5];
	/// <summary>
	/// Shows or hides the tutorial battle dialog. On open, it plays the list sound and fills title
	/// and text from TutorialLevelJson row CurIconID, localised.
	/// </summary>
	public void fn_OpenTutBattleFrame(bool open)
	{
		Black_TutBattleFrame.gameObject.SetActive(open);
		if (!open)return;
		MainSound.self.fn_PlayEffectSound (MainSound.self.Sound_ListOpen, true);
		Text txtTitle = Black_TutBattleFrame.Find ("Frame/BottomFrame/LabBottom/Text").GetComponent<Text> ();
		Text txtContent = Black_TutBattleFrame.Find ("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text> ();
		txtTitle.text = Localization.Get(JSonLoader.self.GetTableInfo (JSonLoader.self.TutorialLevelJson, this.CurIconID, "levelName").ToString ());
		txtContent.text = Localization.Get(JSonLoader.self.GetTableInfo (JSonLoader.self.TutorialLevelJson, this.CurIconID, "introduce").ToString ());
	}
    /// <summary>
    /// Opens the battle dialog for the current icon only when a main hero is set, stamina is
    /// non-zero and HP is non-zero, checked in that order. Only the stamina failure shows a tip.
    /// Battle details are shown only if the avatar reports the level as scouted.
    /// </summary>
    public void fn_OpenBattleFrame()//3战斗框
    {
        Avatar avatar = UI.inst.player();

        if (avatar.CurHeroID_Base == 0)
        {
            Debug.Log("必须配置主将");
            return;
        }
        if (avatar.Stamina == 0)
        {
            fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NoStamina"));
            return;
        }
        if (avatar.fn_GetIllusoryHP() == 0)
        {
            Debug.Log("没有足够血量了");
            return;
        }
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_ListOpen, true);
        Panel_Battle.gameObject.SetActive(true);

        bool isView = avatar.fn_isLevelView(CurIconID);
        Debug.Log("是否被侦察：" + isView);
        fn_SetBattleFrameText(isView);
        Sub_SetButton_Gunpowder();
    }

    /// <summary>
    /// Shows the gunpowder count and enables the button only when some is left and the current icon
    /// is not the end battle. CurIconParam must be set.
    /// </summary>
    void Sub_SetButton_Gunpowder()
    {
        Button button_66666 = Panel_Battle.Find("Frame/Bottom/Button_Gunpowder").GetComponent<Button>();
        button_66666.transform.Find("ItemsNum").GetComponent<Text>().text = "(" + itemsData.gunpowder + ")";
        Debug.Log(button_66666 + "  CurIconParam：" + CurIconParam + "  itemsData：" + itemsData);
        button_66666.interactable = itemsData.gunpowder > 0 && CurIconParam.iconType != IconParam.IconType.EndBattle;
    }

    /// <summary>
    /// The scout button is disabled once details are shown or when none are left.
    /// </summary>
    void Sub_SetButton_Search(bool show)
    {
        Button button_Search = Panel_Battle.Find("Frame/Bottom/Button_Search").GetComponent<Button>();
        button_Search.transform.Find("ItemsNum").GetComponent<Text>().text = "(" + itemsData.search + ")";
        button_Search.interactable = itemsData.search > 0 && !show;
    }

    /// <summary>
    /// With show false, all four fields read Unknown. Otherwise fn_GetBattleConfig supplies, in
    /// order, hero level, HP, soldiers and equipment.
    /// </summary>
    void fn_SetBattleFrameText(bool show)
    {
        Avatar avatar = UI.inst.player();
        Text battle_level = Panel_Battle.Find("Frame/Text_Hero").GetComponent<Text>();
        Text battle_hp = Panel_Battle.Find("Frame/Text_Hp").GetComponent<Text>();
        Text battle_soldier = Panel_Battle.Find("Frame/Text_Soldier").GetComponent<Text>();
        Text battle_equip = Panel_Battle.Find("Frame/Text_Equip").GetComponent<Text>();

        Sub_SetButton_Search(show);

        if (!show)
        {//关卡未被侦察
            battle_level.text = battle_hp.text = battle_soldier.text = battle_equip.text = Localization.Get("IDS_GENERAL_Unknown");
        }else{
            Debug.Log("CurIconID:" + CurIconID);
            string[] battleLevels = avatar.fn_GetBattleConfig(CurIconID);
            battle_level.text = battleLevels[0];
            battle_hp.text = battleLevels[1];
            battle_soldier.text = battleLevels[2];
            battle_equip.text = battleLevels[3];
        }
    }

    /// <summary>
    /// The level affect sequence runs only when opening on map type 0.
    /// </summary>
    public void fn_OpenBattleAffectFrame(bool open)
    {
        Avatar avatar = UI.inst.player();
        Panel_BattleAward.gameObject.SetActive(open);
        if (open && avatar.MapParamArray[0] == 0)
        {
            LevelAffect.self.fn_StartRun();
        }
    }

    public void fn_OpenBoxFrame(bool open)//3宝箱框
    {
        Panel_Box.gameObject.SetActive(open);
    }
    /// <summary>
    /// Each open starts a new timer coroutine; closing only hides the panel, and the coroutine ends
    /// at its next loop check.
    /// </summary>
    public void fn_OpenInnFrame(bool open)//3客栈框
    {
        Panel_Inn.gameObject.SetActive(open);
        if (open)
        {
            StartCoroutine(IE_ShowInnTime2());
        }
    }

    /// <summary>
    /// Polls every 0.2 s until the sleep timer reaches SleepTime or the panel closes, moving the
    /// slider, then switches the text, fills the slider and enables OK.
    /// </summary>
    IEnumerator IE_ShowInnTime()
    {
        Text Text_SleepTime = Panel_Inn.transform.Find("Frame/Text_SleepTime").GetComponent<Text>();
        Slider sld_Time = Panel_Inn.transform.Find("Frame/Slider_Time").GetComponent<Slider>();
        Button Button_Ok = Panel_Inn.transform.Find("Frame/Bottom/Button_Ok").GetComponent<Button>();
        Button_Ok.interactable = false;
        Text_SleepTime.text = Localization.Get("IDS_ILLUSORY_NotTime");

        Debug.Log("  fn_GetModTime:" + Sleep.self.fn_GetModTime() + "  " +
            Panel_Inn.gameObject.activeSelf + "  SleepTime:" + SleepTime);
        while (Panel_Inn && Panel_Inn.gameObject.activeSelf && Sleep.self.fn_GetModTime() < SleepTime){
            sld_Time.value = Sleep.self.fn_GetModTime();
            yield return new WaitForSeconds(0.2f);
        }

        Text_SleepTime.text = Localization.Get("IDS_ILLUSORY_BeTime");
        sld_Time.value = sld_Time.maxValue;
        Button_Ok.interactable = true;
    }

    /// <summary>
    /// Runs at least once. OK is enabled once the timer reaches SleepTime, and the loop continues
    /// while the panel is open until SleepTime * SleepMaxNum. Example: with SleepTime 60 and
    /// SleepMaxNum 3, OK enables at 60 and polling stops at 180.
    /// </summary>
    IEnumerator IE_ShowInnTime2()
    {
        Text Text_SleepTime = Panel_Inn.transform.Find("Frame/Text_SleepTime").GetComponent<Text>();
        Text Text_SleepNum = Panel_Inn.transform.Find("Frame/Text_SleepNum").GetComponent<Text>();
        Slider sld_Time = Panel_Inn.transform.Find("Frame/Slider_Time").GetComponent<Slider>();
        Button Button_Ok = Panel_Inn.transform.Find("Frame/Bottom/Button_Ok").GetComponent<Button>();

        float scd = Sleep.self.fn_GetModTime();
        Debug.Log("fn_GetModTime:" + scd + "  Panel_Inn:" + Panel_Inn.gameObject.activeSelf + "  SleepTime:" + SleepTime);
        do{
            scd = Sleep.self.fn_GetModTime();
            bool isOver = scd >= SleepTime;
            Button_Ok.interactable = isOver;
            Text_SleepTime.text = Localization.Get(isOver ? "IDS_ILLUSORY_BeTime" : "IDS_ILLUSORY_NotTime");
            Text_SleepNum.text = Sleep.self.GetSleepNum(scd).ToString();
            sld_Time.value = scd;
            yield return new WaitForSeconds(0.2f);
        } while (Panel_Inn && Panel_Inn.gameObject.activeSelf && scd < SleepTime * Sleep.self.SleepMaxNum);
        sld_Time.value = sld_Time.maxValue;
    }

    /// <summary>
    /// Time since the avatar's lastWatchAddTimestamp, divided by 60; a difference of 1800 gives 30.
    /// </summary>
    float fn_GetModTime()
    {
        return (LocalTime.GetLongTime() - (uint)UI.inst.player().getDefinedProperty("lastWatchAddTimestamp")) / 60f;
    }
    public void fn_OpenHotSpringFrame(bool open)//3温泉框
    {
        Panel_HotSpring.gameObject.SetActive(open);
    }
    public void fn_OpenMysteryFrame(bool open)//3神秘商店框
    {
        Panel_Mystery.gameObject.SetActive(open);
    }
    /// <summary>
    /// Closes the other dialogs first, so the tip replaces whatever was open; the sound plays only
    /// when a clip is passed.
    /// </summary>
    public void fn_OpenFrame_Tips(string str, AudioClip audio = null){//3提示框
        if (audio)
        {
            MainSound.self.fn_PlayEffectSound(audio, true);
        }
        Click_CloseAllPanel();
        Panel_Frame_Tips.Find("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text>().text = str;
        Panel_Frame_Tips.gameObject.SetActive(true);
    }
    /// <summary>
    /// The localised body has every "xxx" replaced by rep. The text is then resized to its
    /// preferred height so the scroll area fits it.
    /// </summary>
    public void fn_OpenFrame_Help(string title,string str,string rep=""){//3提示框
        Click_CloseAllPanel();
        Panel_Frame_Help.Find("Frame/LabBottom/Text").GetComponent<Text>().text = Localization.Get(title);
        Text strText = Panel_Frame_Help.Find("Frame/ContentBoard/Scroll_Parent/Text_Content").GetComponent<Text>();
        strText.text = Localization.Get(str).Replace("xxx",rep);
        strText.rectTransform.sizeDelta = new Vector2(strText.rectTransform.sizeDelta.x, strText.preferredHeight);
        Panel_Frame_Help.gameObject.SetActive(true);
    }
    /// <summary>
    /// Re-enables the close button that Click_EndToGetAward disables when the dialog is dismissed.
    /// </summary>
    public void fn_OpenFrame_Award(string str,Sprite spr,int size){//3奖励框
        Debug.Log("打开奖励窗口，需要装饰图标");
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Awards, true);
        Panel_Frame_Award.Find("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text>().text = str;
        RectTransform rectIcon = Panel_Frame_Award.Find("Frame/IconItem").GetComponent<RectTransform>();
        rectIcon.sizeDelta = new Vector2(size, size);
        rectIcon.GetComponent<Image>().sprite = spr;
        Panel_Frame_Award.Find("Frame/Button_Close").GetComponent<Button>().interactable = true;
        Panel_Frame_Award.gameObject.SetActive(true);
    }

    /// <summary>
    /// Closes tip, help, box, mystery, hot spring and inn dialogs; battle, item and award dialogs
    /// are left as they are.
    /// </summary>
    public void Click_CloseAllPanel(){
        Debug.Log("Click_CloseAllPanel");
        Panel_Frame_Tips.gameObject.SetActive(false);
        Panel_Frame_Help.gameObject.SetActive(false);
        fn_OpenBoxFrame(false);
        fn_OpenMysteryFrame(false);
        fn_OpenHotSpringFrame(false);
        fn_OpenInnFrame(false);
    }



    /// <summary>
    /// Fills the item dialog for the given id. Only the two usable items show a use button, and the
    /// close button moves 100 to the right to make room. Chicken blood is usable only with stock
    /// and when not used yet this run.
    /// </summary>
    public void Click_Items(int itemID){
        Avatar avatar = UI.inst.player();
        Text btnTextTitle = Panel_ItemFrame.Find("Frame/BottomFrame/LabBottom/Text").GetComponent<Text>();
        Text btnTextContent = Panel_ItemFrame.Find("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text>();
        Transform trans = Panel_ItemFrame.Find("Frame/Bottom");
        RectTransform closeReact = trans.Find("Button_Close").GetComponent<RectTransform>();
        Button useButtonDrugs = trans.Find("Button_UseDrugs").GetComponent<Button>();
        Button useButtonBlood = trans.Find("Button_UseBlood").GetComponent<Button>();
        useButtonDrugs.gameObject.SetActive(false);
        useButtonBlood.gameObject.SetActive(false);
        switch (itemID){
            case (int)ItemType.侦察令:
                btnTextTitle.text = Localization.Get("IDS_ILLUSORY_ItemName1");
                btnTextContent.text = Localization.Get("IDS_ILLUSORY_ItemExplain1");
                closeReact.anchoredPosition = Vector2.zero;
                break;
            case (int)ItemType.灵药:
                btnTextTitle.text = Localization.Get("IDS_ILLUSORY_ItemName2");
                btnTextContent.text = Localization.Get("IDS_ILLUSORY_ItemExplain2");
                useButtonDrugs.gameObject.SetActive(true);
                useButtonDrugs.interactable = avatar.fn_GetItemNum((int)ItemType.灵药) > 0;
                closeReact.anchoredPosition = new Vector2(100, 0);
                break;
            case (int)ItemType.回魂丹:
                btnTextTitle.text = Localization.Get("IDS_ILLUSORY_ItemName3");
                btnTextContent.text = Localization.Get("IDS_ILLUSORY_ItemExplain3");
                closeReact.anchoredPosition = Vector2.zero;
                break;
            case (int)ItemType.鸡血:
                btnTextTitle.text = Localization.Get("IDS_ILLUSORY_ItemName4");
                btnTextContent.text = Localization.Get("IDS_ILLUSORY_ItemExplain4");
                useButtonBlood.gameObject.SetActive(true);
                useButtonBlood.interactable = avatar.fn_GetItemNum((int)ItemType.鸡血) > 0 && 
                    (int)avatar.getDefinedProperty("illusoryChickenbloodUsed") == 0;
                closeReact.anchoredPosition = new Vector2(100, 0);
                break;
            case (int)ItemType.火药:
                btnTextTitle.text = Localization.Get("IDS_ILLUSORY_ItemName5");
                btnTextContent.text = Localization.Get("IDS_ILLUSORY_ItemExplain5");
                closeReact.anchoredPosition = Vector2.zero;
                break;
        }
        Panel_ItemFrame.gameObject.SetActive(true);
    }
    /// <summary>
    /// Hides the dialog and sends the use request with the current icon id only when the avatar
    /// holds at least one.
    /// </summary>
    public void Click_UseItem(int itemID){
        Avatar avatar = UI.inst.player();
        switch (itemID){
            case (int)ItemType.侦察令: Debug.Log("使用侦察 CurIconID:" + CurIconID
                + "  ItemNum:" + avatar.fn_GetItemNum(itemID));break;
            case (int)ItemType.灵药: Debug.Log("使用灵药");break;
            case (int)ItemType.鸡血: Debug.Log("使用鸡血");break;
            case (int)ItemType.火药: Debug.Log("使用火药 CurIconID:" + CurIconID); break;
        }
        Panel_ItemFrame.gameObject.SetActive(false);
        if (avatar.fn_GetItemNum(itemID) > 0)
        {
            avatar.reqIllusoryUseItem(itemID,CurIconID);
        }
    }

    /// <summary>
    /// Sends the box request with a random value from 1 to 5; Range excludes 6.
    /// </summary>
    public void Click_reqIllusoryOpenBox(){
        int rand = Random.Range(1,6);
        UI.inst.player().reqIllusoryOpenBox(CurIconID,rand);
    }

    public void Click_Entry5TutBattle()
    {
        MainSound.self.fn_ClickSound();
        TutorialLevel.self.fn_EntryLevel(CurIconID);
    }

    /// <summary>
    /// Checks hero, stamina (only on map type 0) and HP. The skim path also needs copper of at
    /// least illBattleCopper and opens the affect dialog instead of entering. The normal path
    /// requests entry with 100 as the second value.
    /// </summary>
    public void Click_TestEntryBattle(bool useSkim){
        Avatar avatar = UI.inst.player();
        if (avatar.CurHeroID_Base == 0)
        {
            Debug.Log("必须配置主将");
            return;
        }
        if (avatar.Stamina == 0 && avatar.MapParamArray[0] == 0)
        {
            fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NoStamina"));
            return;
        }
        if (avatar.fn_GetIllusoryHP() == 0)
        {
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_ILLUSORY_NotHP"), 3);
            return;
        }
        if (useSkim)
        {
            if (avatar.Copper < illBattleCopper)
            {
                fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NoCopper"));
                return;
            }
            fn_OpenBattleAffectFrame(true);
        }
        else
        {
            avatar.reqEnterIllusoryBattle(CurIconID, 100);
        }
    }

    /// <summary>
    /// Clearing isIllLoaded makes the next entry rebuild the map. PS goes back under ScrollParent
    /// because it was parented to the award icon, which fn_InitCreateMap destroys. Only the
    /// illusory and tutorial scenes switch to the main city.
    /// </summary>
    public void Click_EndToGetAward(){//奖励完毕之后进城
        isIllLoaded = false;
        if (PS)
        {
            PS.parent = ScrollParent;
        }
        Panel_Frame_Award.Find("Frame/Button_Close").GetComponent<Button>().interactable = false;
        Panel_Frame_Award.gameObject.SetActive(false);
        UI_PVE.self.fn_CheckAddSoldierItem();
        if (UI_ShowMode.self.CurScene == UI_ShowMode.SwitchedScene.M_Illusory || 
            UI_ShowMode.self.CurScene == UI_ShowMode.SwitchedScene.T_Tutorial)
        {
            UI_ShowMode.self.fn_EnterScene(UI_ShowMode.SwitchedScene.A_MainCity,true);
        }
    }

    /// <summary>
    /// This and the request methods below send CurIconID, so fn_SetClickIconID must run first.
    /// </summary>
    public void fn_reqIllusoryOpenMystery(int rotatePosID){
        UI.inst.player().reqIllusoryOpenMystery(CurIconID, rotatePosID);
    }

    public void fn_reqEntryBattle(int afId){
        UI.inst.player().reqEnterIllusoryBattle(CurIconID, afId);
    }

    public void Click_reqUseHotSpring(){
        UI.inst.player().reqUseHotSpring(CurIconID);
    }
    public void Click_reqUseInn(){
        UI.inst.player().reqUseInn(CurIconID);
    }

    public void Click_reqIllusoryRecovery(){
        UI.inst.player().reqIllusoryRecovery();
    }

    public void Click_reqIllusoryRefresh(){
        UI.inst.player().reqIllusoryRefresh();
    }

    /// <summary>
    /// Only switches scene; the map itself is built by fn_CreateOrLoadMap.
    /// </summary>
    public void Click_CreateOrLoadMap(){
        UI_ShowMode.self.fn_QuickEnterScene(UI_ShowMode.SwitchedScene.M_Illusory);
    }

    /// <summary>
    /// Raises the slider maximum when the value exceeds it, so a max of 100 with 120 HP becomes
    /// 120. fn_InitCreateMap sets the maximum first.
    /// </summary>
    public void fn_SetHpShow(int value){
        Text_Hp.text = value.ToString();

        Slider sdHp = HpGroup.Find("Slider").GetComponent<Slider>();
        if (sdHp.maxValue < value)
            sdHp.maxValue = value;
        sdHp.value = value;
    }

    public void fn_SetMaxHpShow(int value){
        Text_MaxHp.text = value.ToString();
        HpGroup.Find("Slider").GetComponent<Slider>().maxValue = value;
    }

    public void fn_SetPowerShow(int value){
        Text_Power.text = value.ToString();
        PwGroup.Find("Slider").GetComponent<Slider>().value = value;
    }

    public void fn_SetMaxPowerShow(int value){
        Text_MaxPower.text = value.ToString();
        PwGroup.Find("Slider").GetComponent<Slider>().maxValue = value;
    }

    /// <summary>
    /// Fill is PerHPFragment times the avatar's fragment count, e.g. 0.25 × 3 = 0.75; nothing
    /// happens without an avatar.
    /// </summary>
    public void fn_SetHPFragmentShow(){
        Avatar avatar = UI.inst.player();
        if (avatar == null)
            return;
        Fragment.fillAmount = PerHPFragment * (int)avatar.getDefinedProperty("illusoryHPFragment");
    }

    #endregion

    #region 数据存储读取
    /// <summary>
    /// Fixed tutorial route in pixel positions. Four main icons rise straight up from the start.
    /// Level 105 sits to the right of 200 on the same row, is never preset open and has num 0, so
    /// its badge stays hidden. The award effect is hidden for the tutorial.
    /// </summary>
    List<IconSaveData> tutData = new List<IconSaveData>();
    public void InitTut(){
        tutData.Clear();
        Avatar avatar = UI.inst.player();    //教程 (原id值再加100)
        tutData.Add(new IconSaveData() { isFeeder = false, id = 0, posX = 300, posY = 180, iconType = IconParam.IconType.Start, num = 0, isOpen = true });
        tutData.Add(new IconSaveData() { isFeeder = false, id = 101, posX = 300, posY = 400, iconType = IconParam.IconType.Battle, num = 1, isOpen = avatar.DoneLevelsList.Contains(101) });
        tutData.Add(new IconSaveData() { isFeeder = false, id = 102, posX = 300, posY = 640, iconType = IconParam.IconType.Battle, num = 2, isOpen = avatar.DoneLevelsList.Contains(102) });
        tutData.Add(new IconSaveData() { isFeeder = false, id = 200, posX = 300, posY = 880, iconType = IconParam.IconType.Battle, num = 3, isOpen = avatar.DoneLevelsList.Contains(200) });
        tutData.Add(new IconSaveData() { isFeeder = false, id = 105, posX = 500, posY = 880, iconType = IconParam.IconType.Battle, num = 0, isOpen = false });
        PS.gameObject.SetActive(false);
    }

    /// <summary>
    /// Converts the avatar's saved dictionaries back into entries, using the keys written by
    /// fn_AddSaveData. Every value must be a boxed int; "view" is not read.
    /// </summary>
    public void fn_SetData_AndLoad(List<object> MapList){
        Debug.Log("读取原地图 LoadData:" + MapList.Count);
        loadData.Clear();
        foreach (Dictionary<string, object> item in MapList){
            IconSaveData data = new IconSaveData();
            data.isFeeder   = (int)item["isFeeder"] == 1;
            data.id         = (int)item["id"];
            data.posX       = (int)item["posX"];
            data.posY       = (int)item["posY"];
            data.iconType   = (IconParam.IconType)item["iconType"];
            data.num        = (int)item["num"];
            data.isOpen     = (int)item["isOpen"] == 1;
            loadData.Add(data);
        }
        fn_LoadData(loadData);
    }
    /// <summary>
    /// Reused buffer for saved entries; fn_LoadData's parameter of the same name shadows it.
    /// </summary>
    List<IconSaveData> loadData = new List<IconSaveData>();
    /// <summary>
    /// Rebuilds a map from entries in saved order. A main entry links to the previous main entry
    /// and becomes the start of any following branch. A feeder entry links to the most recent main
    /// entry or to the previous feeder in the same run. The first entry must be a main entry,
    /// because it becomes the start the roads open from.
    /// </summary>
    void fn_LoadData(List<IconSaveData> loadData)//0现有地图
    {
        Debug.Log("读取原有地图");
        fn_InitCreateMap();

        CroodXY backCrood = new CroodXY();
        CroodXY backOffset = new CroodXY();
        RectTransform firstRect = null;
        RectTransform backRect = null;

        CroodXY backCroodFeeder = new CroodXY();
        CroodXY backOffsetFeeder = new CroodXY();
        RectTransform backRectFeeder = null;
        for (int i = 0; i < loadData.Count;i++){
            IconSaveData data = loadData[i];
            if (!data.isFeeder)
            {
                RectTransform newRect = fn_CopyIcon(new Vector2(data.posX, data.posY), backCrood.y, backRect,data.id);//创建新图标
                sub_SetIcon(newRect, data);//设置类型
                if (i == 0){
                    firstRect = newRect;
                }
                else{
                    fn_CopyRoad(data.posX, data.posY, newRect, backRect, backCrood);//创建路线
                }
                backCrood = new CroodXY() { x = data.posX, y = data.posY };
                backRect = newRect;

                backCroodFeeder = backCrood;    //支线数据初始化
                backRectFeeder = newRect;
            }
            else
            {
                RectTransform newRect = fn_CopyIcon(new Vector2(data.posX, data.posY), backCroodFeeder.y, backRectFeeder, data.id);//创建新图标
                sub_SetIcon(newRect, data);//设置类型
                fn_CopyRoad(data.posX, data.posY, newRect, backRectFeeder, backCroodFeeder, true);//创建路线

                backCroodFeeder = new CroodXY() { x = data.posX, y = data.posY };
                backRectFeeder = newRect;
            }
        }
        fn_SetLastMapSizePos();
        firstRect.GetComponent<IconParam>().fn_OpenRoad(null);
        fn_SetBattleIconActive();
        fn_SetScrollCenterPos();
        Drag_ScrollMap();
        // The revive notice is checked only on the illusory map.
        if (!Tut_Ill)
        {
            fn_CheckUseRevive();
        }
    }

    /// <summary>
    /// Scrolls so the player marker sits about 640 above the bottom, clamped so the window never
    /// scrolls past the content. With content 2930 and the marker at 1500, 2930 - 1500 - 640 = 790,
    /// inside 0..1650.
    /// </summary>
    void fn_SetScrollCenterPos(){
        Debug.Log(ScrollParent.name + "  PlayerRectPosY:" + PlayerRect.anchoredPosition.y + "  Size:" + ScrollParent.sizeDelta.y +
            "  newPos:" + (Mathf.Abs(PlayerRect.anchoredPosition.y) - 640));
        ScrollParent.anchoredPosition = new Vector2(0, Mathf.Clamp(ScrollParent.sizeDelta.y - 
            PlayerRect.anchoredPosition.y - 640, 0, ScrollParent.sizeDelta.y - 1280));

        Avatar avatar = UI.inst.player();
        if (avatar == null)
            return;
        // The marker is hidden in the tutorial once the base level is done.
        PlayerRect.gameObject.SetActive(!(Tut_Ill && avatar.fn_CheckBaseLevelIsDone()));
    }

    /// <summary>
    /// A battle's swords animate only when it sits on the frontier, with at least one open and one
    /// closed road; level 105 always animates.
    /// </summary>
    public void fn_SetBattleIconActive(){
        foreach (RectTransform rect in IconParent){
            IconParam iconParam = rect.GetComponent<IconParam>();
            if (iconParam.iconType == IconParam.IconType.Battle){
                int hasRoad = 0;
                int NoneRoad = 0;
                foreach (RectTransform road in iconParam.Roads){
                    if (road.GetComponent<RoadParam>().isOpen)
                        hasRoad++;
                    else
                        NoneRoad++;
                }
                bool IsActive = rect.GetComponent<IconParam>().id == 105 || (hasRoad > 0 && NoneRoad > 0);
                rect.Find("Swords").GetComponent<SwordRot>().isActive = IsActive;
            }
        }
    }
    /// <summary>
    /// Shows the revive notice once, then clears the avatar's flag so it does not show again.
    /// </summary>
    void fn_CheckUseRevive(){//2回魂丹
        Avatar avatar = UI.inst.player();
        if (avatar.usedRevive)
        {
            fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_Revive"));
            avatar.usedRevive = false;
        }
    }

    /// <summary>
    /// In the tutorial the open state comes from the avatar's finished levels rather than the saved
    /// flag.
    /// </summary>
    void sub_SetIcon(RectTransform newRect, IconSaveData data){
        bool open = Tut_Ill ? UI.inst.player().fn_isDoneLevel(data.id) : data.isOpen;
        fn_SetIcon(newRect, data.iconType, data.num, open);
        newRect.GetComponent<IconParam>().isFeeder = data.isFeeder;
    }


    /// <summary>
    /// Records an icon's pixel position, id, type and open state for saving. Main battle icons are
    /// renumbered in save order; other icons get num 0 and a hidden badge. Example: start, battle,
    /// inn, battle saves nums 0, 1, 0, 2. view is always stored as 0.
    /// </summary>
    void fn_AddSaveData(bool IsFeeder, IconParam iconPara){
        Vector2 pos = iconPara.GetComponent<RectTransform>().anchoredPosition;
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("isFeeder", IsFeeder ? 1 : 0);
        data.Add("id", iconPara.id);
        data.Add("posX", (int)pos.x);
        data.Add("posY", (int)pos.y);
        data.Add("iconType", (int)iconPara.iconType);

        bool isBattle = iconPara.iconType == IconParam.IconType.Battle;
        if (!IsFeeder && isBattle){
            SequenceNum++;
            Debug.Log("id:" + iconPara.id + "  NewNum:" + SequenceNum + "  iconType:" + iconPara.iconType);
            fn_SetIconNumText(iconPara.GetComponent<RectTransform>(), SequenceNum, isBattle);
        }else{
            iconPara.num = 0;
            fn_SetIconNumText(iconPara.GetComponent<RectTransform>(), 0, false);
        }

        data.Add("num", iconPara.num);
        data.Add("view", 0);
        data.Add("isOpen", iconPara.isOpen ? 1 : 0);
        saveData.Add(data);
    }
    /// <summary>
    /// Entries for the whole map, cleared by fn_CreateNew and sent as one list by fn_SaveData.
    /// </summary>
    List<object> saveData = new List<object>();
    void fn_SaveData(){

        Avatar avatar = UI.inst.player();
        if (avatar != null)
        {
            avatar.reqSetIllusoryDataList(saveData);
        }
        Debug.Log("存储地图数据");
    }

    #endregion

    /// <summary>
    /// showHp controls the HP bar and item icons; isIllusory controls the power bar and skim
    /// button. The fragment display and tutorial tip are always hidden here.
    /// </summary>
    public void fn_SetModePartShow(bool showHp,bool isIllusory){
        HpGroup.gameObject.SetActive(showHp);
        PwGroup.gameObject.SetActive(isIllusory);
        Button skimButton = Panel_Battle.Find("Frame/Bottom/Button_AttackSkim").GetComponent<Button>();
        skimButton.interactable = isIllusory;
        skimButton.gameObject.SetActive(isIllusory);
        foreach (RectTransform rect in ItemIcons){
            rect.gameObject.SetActive(showHp);
        }
        Fragment.transform.parent.gameObject.SetActive(false);
        Text_TutTip.SetActive(false);
    }


    #region 关卡剧情
    [Header ("Story Pic")]
    public GameObject StoryPicsPanel;
    public GameObject EnterButton;
    public GameObject Text_TutTip;

    /// <summary>
    /// Id 0 is the start story, shown only on the avatar's first entry; any other id shows the end
    /// story with the picture's extra child. The enter button stays hidden until the text fade
    /// finishes.
    /// </summary>
    public void fn_ShowStoryPic(int id){
        Avatar avatar = UI.inst.player();
        bool isStart = id == 0;
        if (isStart && !avatar.fn_isFirstEntryStory())
            return;
        StoryPicsPanel.SetActive(true);
        Text title = StoryPicsPanel.transform.Find("Panel_Title/Text_Title").GetComponent<Text>();
        RectTransform pic = StoryPicsPanel.transform.Find("PicFrame/Pic").GetComponent<RectTransform>();
        string Title = Localization.Get(isStart ? "IDS_TUTSTORY_StartTitle" : "IDS_TUTSTORY_EndTitle");
        string Content = Localization.Get(isStart ? "IDS_TUTSTORY_StartContent" : "IDS_TUTSTORY_EndContent");
        Text info = StoryPicsPanel.transform.Find("Text_Info").GetComponent<Text>();
        title.text = Title;
        id = Mathf.Abs(id);
        if (isStart){
            pic.GetChild(0).gameObject.SetActive(false);
        }else{
            pic.GetChild(0).gameObject.SetActive(true);
        }
        EnterButton.SetActive(false);
        StartCoroutine(Anim_ZoomPic(pic));
        StartCoroutine(Anim_DnyTextShow2(info, Content));

    }

    /// <summary>
    /// Fades the whole text in over about 0.5 s (alpha grows by deltaTime × 2), then shows the
    /// enter button.
    /// </summary>
    IEnumerator Anim_DnyTextShow2(Text text, string AllString){
        text.text = AllString;
        text.gameObject.SetActive(true);
        Color clr = text.color;
        text.color = new Color(clr.r, clr.g, clr.b, 0);
        float delay = 0;
        while (delay < 1)
        {
            delay += Time.deltaTime * 2;
            text.color = new Color(clr.r, clr.g, clr.b, delay);
            yield return null;
        }
        EnterButton.SetActive(true);
    }

    /// <summary>
    /// Types the text one character every 0.01 s, playing a sound for all but the last two
    /// characters. It stops early if the story panel closes; the enter button is shown either way.
    /// </summary>
    IEnumerator Anim_DnyTextShow(Text text, string AllString)
    {
        text.text = "";
        text.gameObject.SetActive(true);
        string CurString = "";
        while (StoryPicsPanel.activeSelf && text && CurString.Length != AllString.Length)
        {
            CurString += AllString[CurString.Length];
            text.text = CurString;
            if (CurString.Length < AllString.Length - 2)
            {
                TutorialLevel.self.fn_PlayFX(1);
            }
            yield return new WaitForSeconds(0.01f);
        }
        EnterButton.SetActive(true);
    }

    /// <summary>
    /// Scales the picture between 0.95 and 1, taking 8 s each way, until the story panel is hidden
    /// or destroyed.
    /// </summary>
    IEnumerator Anim_ZoomPic(RectTransform rectPic)
    {
        float curTime = Time.time;
        while (StoryPicsPanel && StoryPicsPanel.activeSelf)
        {
            rectPic.localScale = Vector3.one * Mathf.Lerp(0.95f,1f, Mathf.PingPong((Time.time - curTime) / 8.0f, 1.0f));
            yield return null;
        }
    }

    #endregion
}
