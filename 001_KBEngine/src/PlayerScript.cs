/*
 * Runs one side of a two-sided grid battle in Unity, holding the hero's portrait, model and
 * animator, hit points, skill and equipment UI, and this side's block grid, and is paired with the
 * other side's PlayerScript through oppScript. Setup comes in stages: Awake caches transforms and
 * UI sizes, fn_InitPlayer binds the KBEngine Avatar and places the hero, fn_CreateAllBlocks builds
 * the grids, and fn_InitPlayer2 takes the opponent's Blocks and hands this script to the skill
 * objects. Round-by-round button visibility reads Avatar properties sent by the server together
 * with spaceType, and many entry points report caught exceptions through
 * UI.inst.AddTestText_Error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class PlayerScript : MonoBehaviour {
    /// <summary>
    /// Set by fn_LoadHeroModel from the instantiated hero model and null until then;
    /// fn_SetAnimState and fn_SetHeroAnimInit do nothing while it is null.
    /// </summary>
    Animator Anim;
    //For the animations.
    [HideInInspector]
    public AnimState CurAnimState = AnimState.Idel;     

    /// <summary>
    /// Assigned in fn_InitPlayer; nearly every method below reads it, so they expect fn_InitPlayer
    /// to have run first.
    /// </summary>
    public KBEngine.Avatar AVATAR;  //baseApp.lua中所要呼叫存储的服务器端对象
    public bool ActivePlayer = false;

    [Header("Players")]
    public MainManager MainScript;
    Transform Player;
    Transform oppPlayer;    //對方Player的Transform
    /// <summary>
    /// Must be assigned before Awake, which reads oppScript.transform; fn_InitPlayer2 also takes
    /// oppBlocks from it.
    /// </summary>
    public PlayerScript oppScript;  //對方Player的Script

    public Transform GroupLink;  //工具提示的标杆
    public Text2DMove TextNumScript;

    public RectTransform ComboRect;
    public RectTransform RectZhangSheng;
    public Transform PickFrame;
    Transform PickFrame_Row; //玩家升级时选择将要上阵的英雄小兵的框
    Transform PickFrame_Column; //玩家升级时选择将要上阵的英雄小兵的框

    public Boolean MouseDown = false;
    public OperaMode operaMode = OperaMode.NONE;  //操作的两种模式

    [Header("Blocks")]
    public BlockScript[,] Blocks;   //己方十二个格子
    /// <summary>
    /// Not built here: fn_InitPlayer2 assigns oppScript.Blocks, so both scripts refer to the same
    /// array object.
    /// </summary>
    public BlockScript[,] oppBlocks; //the blocks of opponent
    Transform PickBlock_1; //拖拽时，当前选中的格子
    Transform PickBlock_2; //玩家升级时选择将要上阵的英雄小兵的格子
    public Transform Barrack; //玩家军营
    public Transform BattleLine;    //衔接小兵的line
    public Transform[] SoldierLibrary;  //兵种库对象，集中存放，作为瞬间加载小兵对象的资源

    [Header("Hero")]
    public GeneralResources.CountryName Country = GeneralResources.CountryName.无;
    public Text Text_HeroName;
    public Image Img_HeroPic;
    public Image Img_EquipPic; //the icon of hero's Equip
    [HideInInspector]
    public Sprite EmptySlotSprite;  //默认的空条件图标
    public Image Text_HeroMoveGem;  //移动宝石数
    public Transform HeroTrans;  //武将位置对象
    public Transform RefHeroModel;
    public RuntimeAnimatorController AnimatorController;
    /// <summary>
    /// Zero means not yet captured; fn_SetHero_Init stores HeroTrans's z on its first call and
    /// reuses it afterwards.
    /// </summary>
    private float HeroInitZ = 0;
    public Material Mtl_HeroPiFeng;
    private Color HeroInitColor;
    public int HitPoint = 100;
    public int HitPoints_Max = 100;
    public Text Text_HitPoint;
    public Text Text_HitPointMax;
    public Text Text_ActionPoint;  //行动力
    public int ActionPoints;  //行动力

    public RectTransform InjuredLight;     //受伤的浅棕色底
    public RectTransform Icon_TanHao;      //主将生命警告标记

    public RectTransform InfoShow_Player;   //玩家信息面板
    public RectTransform InfoShow_Soldier;   //兵種信息面板

    public int MoveNum = 0; //武将的移动数  宝石移动硬币移动等
    public RectTransform DragArrow;
    /// <summary>
    /// Captured in Awake from DragArrow's starting width.
    /// </summary>
    float DragArrowOrgW;

    [HideInInspector]
    public int IncenseNum;  //当前法术值
    [HideInInspector]
    public EventSystem EvtSys;
    /// <summary>
    /// Read in Awake through fn_LoadHeroStyle; only values above 0 load a portrait bundle.
    /// </summary>
    public int curHeroStyleID = 0;  //使用的皮肤ID，为0默认
    bool isNextAddAP = false;  //是否本地预表现下回合加行动点（忠魂的技能）
    public GameObject AttackArrow;  //交互攻击的箭头

    //-------------------------------------滑动条
    float SliderAmount;
    bool TouchOK = true;
    bool Attackable = false;
    bool isHidding = false;
    float curHeroDamageColorValue = 1;
    float ClickTolerance_Time = 0;  //宽容时间，单击多久以上才算拖拽
    int DoubleClickCount = 2;
    FX_Hole skl_FrontHole;  //前锋的时空之门
    public int ForceValue = 0;  //当前主将武力/援护武力量。以目标格子的Poisition.x为参考
    int Force_Max = 10;  //主将武力量限制
    public Slider Sld_Force;
    public Text CurForceText;
    public Text MaxForceText;
    bool isHasForceAbility;
    public RectTransform RectGuZhang;   //主将孤掌小于等于1时播放
    bool isLoop_GZ = false;             //主将孤掌小于等于1的正弦播放回路
    float orgY;                         //主将孤掌组件的原始y坐标

    [Header("Equips")]
    public GameObject Icon_Shield;  //出现曹贼时显示的城墙盾牌的图标
    Text ShieldHPText;
    [HideInInspector] //城墙底脚
    public int ShieldHP = 0;
    Vector3 WallBasePos;        //城墙的原始位置
    public GameObject PS_LightWall;
    public ParticleSystem PS_StartFX;

    /// <summary>
    /// 多余的兵力点数
    /// </summary>
    public int ExtraPower = 0;

    bool HasWarning = false; //主將是否出現危急狀態
    bool isDanger = false;

    //-----------------装备需求和效果
    public PlayerEquip playerEquip;
    public PlayerEquip playerEquip2;  //声东击西在己方时用

    /// <summary>
    /// Filled by fn_SetEquip_Init only when the equipment ID is positive; fn_SetHeroInfoShow reads
    /// it only when playerEquip is nonzero.
    /// </summary>
    LitJson.JsonData HeroEquipData;
    bool isAttackBaoZhu = false;
    bool isHPShowLoop = false;
    bool HeartJump = false;
    bool isAPShowLoop = false;
    /// <summary>
    /// Applies an equipment ID: sets the enum, the icon and the table row, sets BaoZhuHp_Max from
    /// the row's maxValue, resets ExtraPower and triggers the initial equipment effect. Nothing but
    /// playerEquip changes for IDs of 0 or below.
    /// </summary>
    public void fn_SetEquip_Init(int eID,bool isInit)
    {
        try
        {
            // The cast happens before the ID check, so playerEquip takes the value even for 0 or
            // negative IDs.
            playerEquip = (PlayerEquip)eID;
            if (eID > 0) 
            {
                // Icons are zero-based against one-based IDs: eID 3 shows EquipIcon[2].
                Img_EquipPic.sprite = MainScript.EquipIcon[eID - 1];
                HeroEquipData = JSonLoader.self.GetTableRow(JSonLoader.self.HeroEquipList, eID);
                AVATAR.BaoZhuHp_Max = (int)HeroEquipData["maxValue"];
                // With isInit true the current value is filled to the new maximum; with false only
                // the maximum changes and the current value is kept.
                if(isInit)
                    AVATAR.BaoZhuHp = AVATAR.BaoZhuHp_Max;
                UnityEngine.Debug.Log(AVATAR.avatarName + "  equipID:" + playerEquip + "  isInit:" + isInit + "  maxValue:" + AVATAR.BaoZhuHp_Max);

                //计算余兵点数
                ExtraPower = 0;

                //调用装备初始化效果
                fn_AddEquipEffect_Init(true, playerEquip);
            }
        }catch(System.Exception e)
        {
            // Any exception from the lookups is reported here, and steps after the failing one do
            // not run.
            UI.inst.AddTestText_Error(e);
        }
    }

    [Header("SupplySoldiers")]
    public RectTransform Text_SupplySoldiers;//兵力补给的提示文本
    public GameObject Button_CallForHel_Parent;
    public Text SkillDragText;  //拖拽技能激活的文字提示
    //兵力补给 不含城门
    public GameObject Button_BarrackSpare;//军营可拖拽小兵按钮
    List<object> WD_BattleSupplySoldiers;  //Battle时保留现场
    int ExdSupplyNum = 0;   //兵力补给数量
    bool isStartEndSupply = false;  //游戏开始时补给计数


    //战斗过程的变量
    public bool isLoopBehavior = false;  //底层的循环变量
    bool isAttackDone = false;  //是否已经出击
    public int skl_AttackOID = -1;  //回合结束放技能的变量
    int ErrorCount = 0;

    //驱动
    [HideInInspector]
    public int BufferCount = 0;

    //技能封印解封的变量
    const int SkillIconID_ShuFu = 22;
    const int SkillIconID_XinCheng = 23;
    const int SkillIconID_ZhenShe = 21;
    bool skl_HeroIsUseXC = false;  //是否使用过信城
    int skl_XC_RoundNum = 0;  //信城计回合数
    int skl_SkillSealRound = 0;  //技能封印回合计数
    public RectTransform Rect_SealLock;  //技能封印image
    int skl_BindHeroRound = 0;  //技能捆绑回合计数

    public Transform Panel_RenTu; //人图的对象，弃用
    [HideInInspector]
    public bool UsingRenTu = false;
    /// <summary>
    /// 保留上回合的Power USE
    /// </summary>
    public int LastPower = 0;   
    int RenTu_Pow = 0;  //人图的Power提升量
    const int RenTu_CellPow = 20;  //人图的单位能力值

    [Header("Skills")]
    public Button_Skill SkillButtonScript;
    public GameObject BT_ConerR;
    Text Text_FreezeRound;
    public GameObject BT_Power;
    RectTransform Rect_PowerBar;
    RectTransform Rect_AddPowerText;
    Text Text_SkillConsume;
    Text Text_PowerCur;
    Text Text_PowerMax;
    bool isLoopAddPower = false;
    Vector2 SkillTalk_OrgPos;

    public HeroTalk TalkScript;
    public int SkillConsume = 999;  //法术消耗
    public int SkillConsume_Org = 1;
    public int UseSkillNum = 0;  //法术次数
    int SkillNum = 0;
    [HideInInspector]
    public int SkillFreezeRound = 0;
    int SkillFreezeRound_Max = 1; //背水一战禁用技能回合数
    bool Click_Drag = true;
    bool isSkillPowerMode = false;
    public int SkillPower = 0;
    public int SkillPower_Max = 0;
    bool isSkillMode = false;
    bool isCallHelpPosMode = false;
    public int FarMoveNum = 0;  //法术中对后行拉动的次数
    public HeroClass.Skill_Base SkillScript;
    public JsonData HeroSkillData;
    public Animation SkillTextAnim;
    public Transform Ref_Trail;

    //当前玩家锁定的进攻目标HeroID
    public int AttackHeroOderID = -1;
    [HideInInspector]
    public int KillNum = 0;
    public Camera mainCamera;
    public Camera battleCamera;

    public Transform MoveObject;
    public Transform CheckObject;
    public IEnumerator IE_TeamAttacking;
    bool isFrontKillHero = false; //玩家当前回合是否击杀前锋

    //--------------------------其他函数

    //------------------以武将为参考，是否玩家本人
    public bool GetSet_ActivePlayer
    {
        // Plain wrapper over the ActivePlayer field.
        get { return ActivePlayer; }
        set { ActivePlayer = value; }
    }

    //------------改變主將的動畫參數
    private void fn_SetHeroAnimInit()
    {
        // The animator exists only after fn_LoadHeroModel has built the model.
        if (Anim == null) return;

        // Both triggers are cleared so that a trigger set earlier and not yet consumed does not
        // fire an attack after re-initialisation.
        Anim.ResetTrigger("AttackTrigger");
        Anim.ResetTrigger("InvertAttackTrigger");
        // A hero already in the ZhuJiang_Lose state stays there rather than being set back to
        // idle.
        if (!Anim.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.ZhuJiang_Lose"))
        {
            fn_SetAnimState(AnimState.Idel);
        }
    }
    public enum AnimState
    {
        Idel = 0,
        Attack = 1,
        Lose = 2,
        KoTo = 3,
        InvertAttack = 4   //趙雲轉1段西凉枪攻击时的转头姿态
    }
    /// <summary>
    /// Idel and Lose drive the "State" integer (0 and 1); Attack and InvertAttack fire one-shot
    /// triggers; KoTo has no case, so it changes only CurAnimState.
    /// </summary>
    public void fn_SetAnimState(AnimState animState)
    {

        if (Anim)
        {
            AnimatorStateInfo CurStateInfo = Anim.GetCurrentAnimatorStateInfo(0);

            switch (animState)
            {
                case AnimState.Idel:
                    Anim.SetInteger("State", (int)0);
                    break;
                case AnimState.Attack:
                    // Attack triggers fire only from ZhuJiang_Idel, so a request made
                    // mid-animation is dropped instead of queued.
                    if (CurStateInfo.IsName("Base Layer.ZhuJiang_Idel"))
                    {
                        Anim.SetTrigger("AttackTrigger");
                    }
                    break;
                case AnimState.InvertAttack:
                    if (CurStateInfo.IsName("Base Layer.ZhuJiang_Idel"))
                    {
                        Anim.SetTrigger("InvertAttackTrigger");
                    }
                    break;
                case AnimState.Lose:
                    Anim.SetInteger("State", (int)1);
                    break;
            }

            CurAnimState = animState;
        }
    }

    /// <summary>
    /// Stores the move count and refreshes the hero's movable indicator from fn_TestHeroMoveble,
    /// which may depend on this value.
    /// </summary>
    public void fn_SetMoveNum(int value)
    {
        UnityEngine.Debug.Log("fn_SetMoveNum:" + value);
        MoveNum = value;
        fn_HeroMovableShow(fn_TestHeroMoveble());
    }

    //-----------------------初始化 一
    private void Awake()
    {
        // Caches this and the opponent's transforms, the pick frame, the drag arrow width, the
        // EventSystem and the skill UI, and hides the portrait and HP text until a hero is set.
        try {

            Player = transform;
            oppPlayer = oppScript.transform;

            //初始化选人框
            fn_InitPickFrame();

            DragArrowOrgW = DragArrow.sizeDelta.x;

            EvtSys = EventSystem.current;

            //设置技能组件
            Awake_SetSkillUI();

            Img_HeroPic.enabled = false;
            Text_HitPoint.enabled = false;
            // Captured before any equipment is applied, so it keeps the image's starting sprite
            // for use as the empty-slot icon.
            EmptySlotSprite = Img_EquipPic.sprite;

            // A new empty GameObject named after the player, e.g. "Player1_MoveObject", so the two
            // sides' helpers are told apart.
            MoveObject = new GameObject().transform;
            MoveObject.name = Player.name + "_MoveObject";
        } catch (System.Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }

        // Sits outside the try block, so the style bundle is still loaded if an earlier Awake step
        // threw.
        fn_LoadHeroStyle();

    }

    [HideInInspector]
    public int spaceType = 0;

    //------------------------所有变量已经初始化完毕 二
    public void fn_InitPlayer(KBEngine.Avatar selfAvatar, bool InitSkill)
    {
        // Must run before the other per-avatar methods: it binds AVATAR, reads spaceType, places
        // the hero and sets up the skill or hides the force UI.
        try
        {
            AVATAR = selfAvatar;

            //空间类型 1在线对战 2	离线对战 3-引导 4幻影 5 扩张
            spaceType = (int)AVATAR.getDefinedProperty("spaceType");

            UnityEngine.Debug.Log(">>> fn_InitPlayer    spaceType:" + spaceType + "  InitSkill:" + InitSkill
                + "  CurHeroID_Base:" + AVATAR.CurHeroID_Base+ "  HeroID_Battle:" 
                + AVATAR.HeroID_Battle + "  AVATAR:" + AVATAR.avatarName);

            // Position argument 2 puts the hero at x = (2 - 2) * sign = 0, the centre of the row.
            fn_SetHero_Init(AVATAR.HeroID_Battle,2);

            // Without skill setup the force slider UI is turned off instead.
            if (InitSkill) {
                fn_HeroSkill_Init(AVATAR.HeroID_Battle);
            }
            else {
                fn_ActiveForceUI(false);
            }
        }
        catch (System.Exception){
        }

    }

    public void fn_CreateAllBlocks()
    {
        // Battle blocks are created first because the loop below copies from Blocks; barrack
        // blocks come after.
        try
        {
            //--------------战斗格子
            fn_CreateBattleBlocks();

            //------------创建slfBlocks缓存，用于快速循环
            for(int i = 0; i < 42; i++)
            {
                // Flattens the grid row by row: i = 13 reads Blocks[1, 2], i = 41 reads Blocks[5,
                // 6].
                slfBlocks[i] = Blocks[i % 6, i / 6];
            }

            fn_CreateBarrackBlocks();
        }catch(System.Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
    }

    //-------------------------- 設置武將初始狀態
    public void fn_SetHero_Init(int hID, int pos1 = 2)
    {
        try
        {
            // IDs 1 to 99 pick HeroIcon[hID - 1] and set playerHero; any other ID shows
            // HeroIcon[70] and leaves playerHero unchanged.
            if (hID > 0 && hID < 100) {
                Img_HeroPic.sprite = MainScript.HeroIcon[hID - 1];
                UnityEngine.Debug.Log(AVATAR.avatarName + " 主将编号：" + hID + "  pos1:"+pos1+ "  HeroPic"+ Img_HeroPic.sprite);
                playerHero = (PlayerHero)hID;
            }
            else {
                Img_HeroPic.sprite = MainScript.HeroIcon[70];
            }

            if (!Img_HeroPic.enabled)
            {
                Img_HeroPic.enabled = true;
            }

            //战斗模型
            fn_LoadHeroModel();
            // The cape material and HeroInitColor both take the color at the Country enum's index
            // in CountryColor.
            Mtl_HeroPiFeng.SetColor("_MainColor", MainScript.CountryColor[(int)Country]);
            HeroInitColor = MainScript.CountryColor[(int)Country];

            fn_SetHeroAnimInit();

            if (HeroInitZ == 0) HeroInitZ = HeroTrans.position.z;
            // Player1 places the hero toward +x and the other side toward -x: pos1 3 gives x = 1
            // for Player1 and x = -1 for the other side.
            int sign = fn_isPlayer1() ? 1 : -1;

            HeroTrans.position = new Vector3((pos1 - 2) * sign, 0, HeroInitZ);
            HeroPos1 = pos1;
            // The hero covers two adjacent columns, HeroPos1 and HeroPos2, which
            // Check_HeroFrontHasEmpty scans.
            HeroPos2 = pos1 + 1;

            skl_CheckHeroWarning();
            fn_TanHao_Follow();
        }catch(System.Exception e) 
        {
            UI.inst.AddTestText_Error(e);
        }
    }

    private void fn_LoadHeroModel()
    {
        // A model is created only when HeroModelRoot has no children, so repeated calls do not
        // stack duplicate models.
        Transform HeroGrp = HeroTrans.Find("HeroModelRoot");
        Transform HeroParent = null;
        // With UNIT at 0 the model is cloned from RefHeroModel; other values load it from a
        // numbered asset bundle in streaming assets.
        int UNIT = 0;

        if (HeroGrp.childCount == 0)
        {

            if (UNIT == 0)
            {
                HeroParent = Instantiate(RefHeroModel, HeroGrp);
            }
            else
            {
                string toLoad = Application.streamingAssetsPath + "/heromodel" + UNIT + ".unity3d";
                AssetBundle assetB = AssetBundle.LoadFromFile(toLoad);
                if (assetB != null)
                {
                    UnityEngine.Object obj = assetB.LoadAsset("HeroParent" + UNIT);
                    if (obj != null)
                    {

                        GameObject gobj = Instantiate(obj, HeroGrp) as GameObject;

                        HeroParent = gobj.transform;

                        // Unload(false) frees the bundle but keeps the objects already
                        // instantiated from it.
                        assetB.Unload(false);
                        Renderer[] rendarr = gobj.GetComponentsInChildren<Renderer>();
                        foreach (Renderer rend in rendarr)
                        {
                            // Each renderer's shader is looked up again by its own name and
                            // reassigned on the material.
                            rend.material.shader = Shader.Find(rend.material.shader.name);
                        }
                    }
                }
            }

             HeroParent.localPosition = Vector3.zero;
             HeroParent.localRotation = Quaternion.identity;

            HeroParent.gameObject.AddComponent<WeaponFX>();
        }

        //设置皮肤
        if (HeroParent != null)
        {
            // HeroParent is non-null only on the call that created the model, so the cape material
            // and animator controller are wired once; later calls keep the Anim found then.
            Renderer MyRender_1 = HeroParent.Find("Che_Parent").GetChild(1).Find("Far_Character/Model_PiFeng").GetComponent<Renderer>();
            MyRender_1.material = Mtl_HeroPiFeng;
            Anim = HeroParent.GetComponent<Animator>();
            Anim.runtimeAnimatorController = AnimatorController;
        }
    }

    //-------------------------------------使用点数装饰技能
    void fn_LoadHeroStyle()
    {
        // Loads a skin bundle and replaces each entry of MainScript.HeroIcon with the bundle
        // sprite of the same name. The array belongs to MainScript, so every reader of HeroIcon
        // sees the swapped sprites.
        if (curHeroStyleID > 0)
        {
            AssetBundle b = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/heroportrait" + curHeroStyleID + ".unity3d");
            if (b != null)
            {
                Sprite[] objs = b.LoadAllAssets<Sprite>();
                for (int i = 0; i < MainScript.HeroIcon.Length; i++)
                {
                    foreach (Sprite j in objs)
                    {
                        if (MainScript.HeroIcon[i].name.Equals(j.name))
                        {
                            MainScript.HeroIcon[i] = j;
                            break;
                        }
                    }
                }
                // The bundle's first sprite becomes the portrait straight away.
                if (objs[0])
                {
                    Img_HeroPic.sprite = objs[0];
                    Img_HeroPic.GetComponent<Image>().enabled = true;
                }
                b.Unload(false);
            }
        }
    }


    public void fn_HeroSkill_Init(int hID)
    {
        // The button is reset before the skill component is added and its parameters read from the
        // hero's skill data.
        SkillButtonScript.fn_ResetButton();

        fn_AddSkillComponent(hID);
        fn_SetSkillParament(hID);
    }


    //-------------------------在此设置教学时的英雄主将与技能
    public void fn_SetHero_Tutoria()
    {
        // Only the non-Player1 side is changed: its name comes from the tutorial level table for
        // the current level, and its skill button gets the generic skill label.
        bool iPls = fn_isPlayer1();

        if (!iPls)
        {
            int HeroOID = 70;
            string oppHeroName = JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson,
                TutorialLevel.self.fn_GetCurLevel(), "oppHeroName").ToString();
            Text_HeroName.text = Localization.Get(oppHeroName);
            Img_HeroPic.sprite = MainScript.HeroIcon[HeroOID];

            SkillButtonScript.transform.GetChild(0).GetComponent<Text>().text = Localization.Get("IDS_HERO_Skill");
        }

        UnityEngine.Debug.Log("********************************fn_SetHero_Tutoria - spaceType:" + spaceType + "  isPlayer:"
            + iPls.ToString() + "  Level:" + TutorialLevel.self.fn_GetCurLevel() + "");
    }

    //--------------------回合开始与结束时显示或隐藏回合相关的按钮
    public void fn_RoundObjectShow(bool OnOff)
    {
        // Turning off clears the action point text and hides the reserve button; turning on for
        // the opponent starts its action text coroutine; on Player1 the call-for-help button is
        // re-initialised and toggled either way.
        if (!OnOff)
        {
            Text_ActionPoint.text = "0";
            fn_ActiveBarrackSpareBtn(false);
        }

        if (OnOff && !fn_isPlayer1())
        {
            StartCoroutine(MainScript.IE_ShowOppActionText());
        }

        if (fn_isPlayer1())
        {
            fn_SetCallHelpButton_Init();
            fn_ActiveCallHelpBtn(OnOff);
        }
    }

    public void fn_ViewObjectShow(bool OnOff)
    {
        // Toggles the burner object, the call-for-help button and the reserve button together.
        MainScript.Burner.SetActive(OnOff);
        fn_ActiveCallHelpBtn(OnOff);
        fn_ActiveBarrackSpareBtn(OnOff);
    }

    public void fn_ViewTextNumHide()
    {
        // Hides every child of MainScript.TextNum_Parent.
        foreach (Transform textNum in MainScript.TextNum_Parent)
        {
            textNum.gameObject.SetActive(false);
        }
    }

    //--------------------援军按钮的显示
    public void fn_ActiveCallHelpBtn(bool OnOff)
    {
        // Returns without changing the button when it is missing or the hero lacks the ability, so
        // its current active state is kept.
        bool isActiveCall = fn_GetActiveCall();
        if (Button_CallForHel_Parent == null || !isActiveCall) return;

        if (OnOff)
        {
            fn_CallHelpBtn_Follow();
        }

        // A callForHelpUsed value of 0 counts as still available.
        bool isUseble = (int)AVATAR.getDefinedProperty("callForHelpUsed") == 0;
        // Shown only with HeroHp above 1, a free block in the hero's columns, and, for the
        // offensive side, only while the parsed Text_DecRound value is above 1.
        Button_CallForHel_Parent.SetActive(OnOff && AVATAR.HeroHp > 1 && isActiveCall && isUseble
            && Check_HeroFrontHasEmpty()
            && (!AVATAR.Offensive || int.Parse(MainScript.Text_DecRound.text) > 1));
    }

    bool fn_GetActiveCall()
    {
        // True outside spaceType 4 when the avatar has heroes and the current hero's type-4
        // ability value is above 0.
        return spaceType != 4 && AVATAR.List_Hero.Count > 0
            && AVATAR.GetHeroInfoDict(AVATAR.CurHeroID_Base)[AVATAR.GetAbilityName_ByType(4)] > 0;
    }

    //--------------------主将所在的列是否有空格子
    bool Check_HeroFrontHasEmpty()
    {
        // Scans every row of the hero's two columns and stops at the first block with no soldier.
        for (int x = HeroPos1; x <= HeroPos2; x++)
        {
            for (int y = 0; y < LISTNUM_Y; y++)
            {
                if (Blocks[x, y].soldierScript == null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    //--------------------军营预备兵按钮的显示
    void fn_ActiveBarrackSpareBtn(bool OnOff)
    {
        // Nothing changes when the button is missing or in spaceType 4.
        if (Button_BarrackSpare == null || spaceType == 4) return;

        bool isActiveBack = AVATAR.List_Hero.Count > 0
            && AVATAR.GetHeroInfoDict(AVATAR.CurHeroID_Base)[AVATAR.GetAbilityName_ByType(3)] > 0;
        // Counts as usable when reserveSpareUsed equals 1, unlike callForHelpUsed, which must be
        // 0.
        bool isUseble = (int)AVATAR.getDefinedProperty("reserveSpareUsed") == 1;
        bool hasBackSoldier = (int)AVATAR.getDefinedProperty("reserveSpare") > 0;

        UnityEngine.Debug.Log(Player.name + "  fn_ActiveBarrackSpareBtn:" + OnOff + "  isActiveBack:" + isActiveBack
            + "  " + AVATAR.getDefinedProperty("reserveSpareUsed") + "  isUseble:" + isUseble
            + "  " + AVATAR.getDefinedProperty("reserveSpareUsed") + "  hasBackSoldier:" + hasBackSoldier);

        // Shown only when the barrack is empty and a reserve soldier is left, besides the usage
        // and ability checks.
        Button_BarrackSpare.SetActive(OnOff && isUseble && isActiveBack && hasBackSoldier && fn_GetBarrackSoldiersCount() == 0);
    }

    public bool fn_isPlayer1()
    {
        // Side is decided by the GameObject name, so hero placement, panel choice and button rules
        // depend on the object being named exactly "Player1".
        return Player.name.Equals("Player1");
    }

    //--------------------观战时的主将信息
    public void fn_SetHeroInfoShow_WatchBattle()
    {
        UnityEngine.Debug.Log("HeroID:" + ((int)playerHero + 1) + "  avtHeroID:" + AVATAR.getDefinedProperty("heroID"));
        // The one-based heroID property is turned into a zero-based index.
        MainScript.GetComponent<BattleStatistics>().fn_SetHeroInfo(0, 10, (int)AVATAR.getDefinedProperty("heroID") - 1);
    }

    //--------------------主将信息面板
    public void fn_SetHeroInfoShow()
    {
        try
        {
            // Localised short soldier names are joined with single spaces: three IDs give "A B C".
            string soldiersText = "";
            for (int i = 0; i < AVATAR.SoldierLibraryID.Count; i++)
            {
                string simName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, AVATAR.SoldierLibraryID[i], "simName").ToString();
                string space = i > 0 ? " " : "";
                soldiersText = soldiersText + space + Localization.Get(simName);
            }

            // The title panel is picked by side: "TitelInfoShow_me" for Player1,
            // "TitelInfoShow_opp" otherwise.
            Transform TitleInfo = MainScript.TitleScript.transform.Find(fn_isPlayer1() ? "TitelInfoShow_me" : "TitelInfoShow_opp");
            UnityEngine.Debug.Log("fn_SetHeroInfoShow:" + AVATAR.avatarName);

            string heroName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, (int)playerHero, "heroName").ToString();
            UI.fn_SetTextKey(TitleInfo.Find("Img_HeroName/Text_HeroName"), heroName);
            TitleInfo.Find("Text_PlayerName").GetComponent<Text>().text = AVATAR.avatarName;

            // With no equipment the name key falls back to "IDS_GENERAL_None".
            string equipName = (int)playerEquip > 0
                ? JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, (int)playerEquip, "equipName").ToString()
                : "IDS_GENERAL_None";
            UI.fn_SetTextKey(TitleInfo.Find("HeroGroup/Img_Equip/Text_EquipName"), equipName);
            TitleInfo.Find("Img_Soldier/Text_Soldiers").GetComponent<Text>().text = soldiersText;
            TitleInfo.Find("Img_Wins/Text_WinsNum").GetComponent<Text>().text = AVATAR.getDefinedProperty("winCountC").ToString();

            int heroID = AVATAR.HeroID_Battle;
            // A battle hero ID of 100 is read as 70 before indexing, so it shows HeroIcon[69].
            if (heroID == 100) heroID = 70;
            UnityEngine.Debug.Log("出错位置检查  heroID：" + heroID);
            TitleInfo.Find("HeroGroup/HeroPic").GetComponent<Image>().sprite = MainScript.HeroIcon[heroID - 1];
            TitleInfo.Find("HeroGroup/EquipBG/Icon_Equip").GetComponent<Image>().sprite =
                (int)playerEquip != 0 ? MainScript.EquipIcon[(int)playerEquip - 1] : MainScript.EmptySlot;

            int heroLevel = (int)AVATAR.getDefinedProperty("heroLevel");

            // On Player1 a fresh copy of the info panel is created at y = -688 under the same
            // parent and the field is pointed at it; each call adds another copy.
            if (fn_isPlayer1())
            {
                RectTransform NewInfoShow = Instantiate(InfoShow_Player.gameObject).GetComponent<RectTransform>();
                NewInfoShow.SetParent(InfoShow_Player.parent);
                NewInfoShow.localScale = Vector3.one;
                NewInfoShow.anchoredPosition = new Vector2(InfoShow_Player.anchoredPosition.x, -688f);
                InfoShow_Player = NewInfoShow;
            }

            // For the local player the level comes from the avatar's hero list, and the stats go
            // to BattleStatistics, IllusoryBattle or ExpeditionBattle depending on spaceType and
            // CurAttackTown.
            if (AVATAR.isPlayer())
            {
                Dictionary<string, int> heroInfo = AVATAR.fn_GetListInfo_Hero(AVATAR.CurHeroID_Base);
                heroLevel = heroInfo["Level"];
                UnityEngine.Debug.Log(">>>>>> fn_SetHeroInfoShow:  Stamina:" + heroInfo["Stamina"] + "  HeroHp:" + heroInfo["HeroHp"] + "  HeroID:" + heroID);

                if (spaceType != 4 && spaceType != 5)
                {
                    MainScript.GetComponent<BattleStatistics>().fn_SetHeroInfo(heroInfo["Stamina"], heroInfo["HeroHp"], heroID - 1);
                }
                else if (AVATAR.CurAttackTown == 0)
                {
                    MainScript.GetComponent<IllusoryBattle>().fn_SetHeroInfo(heroInfo["Stamina"]);
                }
                else
                {
                    MainScript.GetComponent<ExpeditionBattle>().fn_SetHeroInfo(heroInfo["Stamina"]);
                }
            }
            else
            {
                // The other side's panel gets the shown hero name, the level from the heroLevel
                // property, and the hero enum.
                MainScript.GetComponent<BattleStatistics>().fn_SetOppInfo(Text_HeroName.GetComponent<Text>().text, heroLevel, (int)playerHero, AVATAR.avatarName);
            }

            InfoShow_Player.Find("Text_PlayerName").GetComponent<Text>().text = AVATAR.avatarName;
            InfoShow_Player.Find("Text_HeroName").GetComponent<Text>().text = Text_HeroName.text;
            UI.fn_SetTextKey(InfoShow_Player.Find("Text_SkillName"), HeroSkillData["skillName"].ToString());
            string skillSpecial = Localization.Get(HeroSkillData["skillSpecial"].ToString());
            // Only the text before the first line break of the localised skill description is
            // shown.
            InfoShow_Player.Find("Text_SkillIntroduce").GetComponent<Text>().text = skillSpecial.Split('\n')[0];
            UI.fn_SetTextKey(InfoShow_Player.Find("Text_EquipName"), equipName);
            if ((int)playerEquip != 0)
            {
                UI.fn_SetTextKey(InfoShow_Player.Find("Text_EquipIntroduce"), HeroEquipData["equipIntroduce"].ToString());
            }
            InfoShow_Player.Find("Text_Soldiers").GetComponent<Text>().text = soldiersText;
            InfoShow_Player.Find("Text_HeroLV").GetComponent<Text>().text = heroLevel.ToString();
        }
        catch (System.Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
    }



    //------------------------与playerScript 一起
    public void fn_InitPlayer2()
    {
        try
        {
            // Needs oppScript's blocks to exist already, so the opponent's fn_CreateAllBlocks has
            // to run before this.
            oppBlocks = oppScript.Blocks;

            //初始化技能参数
            SkillScript.fn_SetInitParament(this);
            // The skill object is set up before the button, which receives both this script and
            // that skill object.
            SkillButtonScript.fn_SetInitParament(this, SkillScript, Click_Drag);
            UnityEngine.Debug.Log(AVATAR.avatarName + "  SkillConsume：" + SkillConsume);

            // Buttons and skill mode start hidden and disabled; round start enables them later.
            fn_RoundObjectShow(false);
            fn_ActiveBarrackSpareBtn(false);
            fn_SetSkillMode(false);

            SkillButtonScript.fn_ButtonDisabled();

            //教时禁用主将信息
            if (TutorialLevel.self.fn_GetCurLevel() > 100) {
                // The portrait's ShowHeroInfo component is turned off when the current level
                // number is above 100.
                Img_HeroPic.GetComponent<ShowHeroInfo>().enabled = false;
            }

            AVATAR.fn_CreateSetBlockText();

        }catch(System.Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
    }

    //--------------------结束战斗回合开场时按键组件的UI操作
    public void fn_StopAllCoroutines()
    {
        // Soldier coroutines are stopped first because StopAllCoroutines below stops only those
        // started on this component.
        foreach (KeyValuePair<int, SoldierScript> valueSet in SoldiersSets)
        {
            valueSet.Value.fn_StopAllCoroutines();
        }
        StopAllCoroutines();
        MainScript.fn_SwordShow(false, true);
        MainScript.fn_HideHand();
        // Clearing the flag ends the behaviour loop that depends on it.
        isLoopBehavior = false;
    }


    //--------------------------新战队的有关函数
    /// <summary>
    /// 兵种信息面板，打开开关
    /// </summary>
    void fn_OpenSoldierInfo(SoldierScript.SoldierType soldierType)
    {
        try
        {
            MainScript.fn_PlaySound(MainScript.Sound_Click);
            // Enum values are zero-based and table rows one-based: soldier type 0 reads row 1.
            int sID = (int)soldierType + 1;
            JsonData row = JSonLoader.self.GetTableRow(JSonLoader.self.HeroSoldierList, sID);
            RectTransform Rect_Spec = InfoShow_Soldier.Find("ScrollParent/Text_Special").GetComponent<RectTransform>();
            Text Rect_Ress = InfoShow_Soldier.Find("Text_Restrain").GetComponent<Text>();
            UI.fn_SetExtText(InfoShow_Soldier.Find("Text_Title"), row["name"].ToString(), "IDS_SOLDIERINFO_TeXing");
            UI.fn_SetTextKey(Rect_Spec, row["specialIntroduce"].ToString());
            Rect_Ress.text = Localization.Get(row["Restrain"].ToString());
            // The panel is shown only after its texts are filled, so a failed lookup leaves it
            // hidden.
            InfoShow_Soldier.gameObject.SetActive(true);
        }catch(System.Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
    }
}
