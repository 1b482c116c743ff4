/*
 * Runs one board unit in a turn-based battle: its hit points, type and skill flags, animator
 * states, moves between BlockScript cells, and the replay of attack results that are already
 * computed. fn_SetPlayer links the owning PlayerScript and the opposing one, and the code then
 * uses them to find opposing units by ID in SoldiersSets, to read both boards, and to update
 * power, force and kill counters. An attack is prepared with fn_SetFightData and fn_SetAttackInit.
 * fn_CheckAttack is then run for each row offset; it reads FightData entries keyed by signed row
 * and passes damage values to IE_AttackAnim, which applies them and calls fn_CheckDestroy. Buff
 * icons sit in the SoldierBuffers slot array, which fn_AddBuffer and fn_RemoveBuffer keep packed
 * from the front. Round-based counters tick in fn_SoldierEvent_RoundStart and
 * fn_SoldierEvent_RoundEnd.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Expects a fixed child layout: child 1 is the model that carries the Animator and WeaponFX, child
/// 3 is the QI shield object, and children named "NumberBottom" and "ShockWaveFX" hold the number
/// plate and the ring effect. Many methods index these children directly, so changing the prefab
/// hierarchy breaks them.
/// </summary>
public class SoldierScript : MonoBehaviour {
    /// <summary>
    /// Key of this unit in its owner's SoldiersSets. Opponents look it up there, and fn_DestroySelf
    /// removes it from there.
    /// </summary>
    public int sID = -1;
    [HideInInspector] public Animator Anim;

    /// <summary>
    /// Picks the tint in IE_Shockwave and whether the ring grows or shrinks; only Weaken shrinks.
    /// </summary>
    public enum ShockColor {
        Intensify, Weaken, Change, Healing
    }
    public enum SoldierClass {
        BASE = 1,
        MIDDLECLASS = 2,
        ADVANCED = 3,
    }
    /// <summary>
    /// Adding one to the numeric value gives the row read from HeroSoldierList in
    /// fn_SetSoldierText, so NONE (-1) reads row 0. NORMAL is the type silencing skills switch to,
    /// CAPTIVATE is set by skl_MeiHuo, and a FLAG unit loses one HP at each round end.
    /// </summary>
    public enum SoldierType {
        NONE = -1,
        DAO = 0,
        QIANG = 1,
        JIAN = 2,
        JI = 3,
        GONG = 4,
        DUN = 5,
        QI = 6,
        JU = 7,
        MA = 8,
        PAO = 9,
        BAO = 10,
        LANG = 11,

        NONGFU = 12,
        TAN = 13,
        NIU = 14,
        DEAD = 15,

        NORMAL = 16,
        FLAG = 17,
        CAPTIVATE = 18
    }
    public enum AnimState {
        Idel,
        Run,
        Attack,
        Jump,
        Shoot,
        RunAttack
    }
    [HideInInspector] public AnimState CurAnimState = AnimState.Idel;
    /// <summary>
    /// Idel, Run, RunAttack and Shoot set the integer parameter "State" to 0, 1, 2 and 3, which
    /// persists until changed. Attack and Jump fire one-shot triggers instead. With no Animator
    /// nothing happens, and CurAnimState is left unchanged.
    /// </summary>
    public void fn_SetAnimState(AnimState animState) {
        if (Anim != null) {
            switch (animState) {
                case AnimState.Idel:
                    Anim.SetInteger("State", 0);
                    break;
                case AnimState.Run:
                    Anim.SetInteger("State", 1);
                    break;
                case AnimState.Attack:
                    Anim.SetTrigger("AttackTrigger");
                    break;
                case AnimState.RunAttack:
                    Anim.SetInteger("State", 2);
                    break;
                case AnimState.Jump:
                    Anim.SetTrigger("Jump");
                    break;
                case AnimState.Shoot:
                    Anim.SetInteger("State", 3);
                    break;
            }
            CurAnimState = animState;
        }
    }
    /// <summary>
    /// Chooses which players gain power in fn_DestroySelf: Self credits the owner, Opp the
    /// opponent, Both credits each, and None skips all power updates.
    /// </summary>
    public enum PowerAddTo {
        None,
        Self,
        Opp,
        Both
    }

    public PlayerScript playerScript;
    public PlayerScript OppPlayerScript;

    public SoldierClass soldierClass;
    public SoldierType soldierType;
    /// <summary>
    /// Copied from soldierType in Awake. Skills that turn the unit NORMAL or CAPTIVATE restore the
    /// type from here, and offsets and rush checks read it so they do not depend on the temporary
    /// type.
    /// </summary>
    [HideInInspector]
    public SoldierType OrgSoldierType = SoldierType.NONE;
    public bool isTRAITOR;
    public bool GetSet_TRAITOR {
        set {
            isTRAITOR = value;
        }
        get {
            return isTRAITOR;
        }
    }

    /// <summary>
    /// fn_UpdateHP clamps HitPoint to 0..9, but fn_SetHP writes any value as given.
    /// </summary>
    public int HitPointMax;
    public int HitPoint = 2;
    /// <summary>
    /// Static, so every soldier shares this move speed in world units per second for fn_MoveTo.
    /// </summary>
    static float MoveSpeed = 12f;
    public int ActionConsume;
    public float RunSpeed;

    public bool isMoving = false;
    /// <summary>
    /// When non-zero, the unit can pass most skill tests (skl_*_TestEnabel), and fn_CheckDestroy
    /// grays it instead of destroying it while it is not attacking.
    /// </summary>
    public int Team_Index = 0;
    public int Team_ReadyTime;

    Transform HpBottom;
    public MainManager MainScript;
    public WeaponFX WeapFXScript;
    Transform ShockWaveFX;
    [HideInInspector]
    public Text2DMove TextNumScript;

    /// <summary>
    /// Wait between starting the attack animation and applying impact. It is also the push duration
    /// passed to fn_AttackPush.
    /// </summary>
    float HalfDelay = 0.22f;
    /// <summary>
    /// Rest rotation of the model child, saved in Awake; IE_RotateDaoLang turns relative to it.
    /// </summary>
    Vector3 InitEuler = Vector3.zero;

    [HeaderAttribute("AttackParament")]
    public bool isAttacking = false;
    public bool isAttackStep = false;
    /// <summary>
    /// -1, 0 or 1. IE_RotateDaoLang turns the model by value * -40 degrees of yaw, so 1 gives -40
    /// and -1 gives +40.
    /// </summary>
    public int DaoLang_LeftCenterRight = 0;
    int Ma_DestPointY = 0;
    [HideInInspector]
    public int Ma_JumpGap = 2;
    bool Ma_isJump = false;
    [HideInInspector]
    public bool Gong_PassiveShooted = false;
    public bool Jian_isInjured = false;
    /// <summary>
    /// Cleared the first time fn_QiShieldEffect(false) runs and never set again here, so the
    /// shield-break text can only appear once per unit.
    /// </summary>
    bool Qi_FirstAttack = true;
    public Transform Pao_Explode;
    public Transform Pao_ExplodeCross;
    /// <summary>
    /// Set in Start only for PAO units, and cleared again at round start while the unit has a
    /// Team_Index.
    /// </summary>
    public bool Pao_Init_Attacked;
    /// <summary>
    /// Height profile for the thrown stone in fn_PaoAttack, scaled there by a quarter of the flight
    /// distance.
    /// </summary>
    public AnimationCurve Parabola;
    /// <summary>
    /// Signed row where the attack starts: the rounded world z times InvertValue(). It is the base
    /// key into FightData.
    /// </summary>
    public int InitAttackPosY = 0;
    public Transform[] SoldierBuffers = new Transform[3];

    /// <summary>
    /// Set when fn_CheckAttack handles an extend 5 entry. The Y value shifts later FightData
    /// lookups through GetInitAttackPosY, and the X value shifts the column used for MA shake
    /// targets.
    /// </summary>
    public int HoleOffsetMoveX = 0; public int HoleOffsetMoveY = 0;
    /// <summary>
    /// Keyed by signed row. Each entry is a dictionary with "extend", "oppSoldierID", "oppHpDec",
    /// "myHpDec" and "baozhuDec". oppSoldierID 0 means the opposing hero.
    /// </summary>
    public Dictionary<int, List<Dictionary<string, int>>> FightData = null;

    /// <summary>
    /// isPushing marks that the unit is offset by IE_AttackPush, and orgLocalPos is the rest
    /// position that IE_BackAttackPush returns it to.
    /// </summary>
    bool isPushing = false; Vector3 orgLocalPos;
    /// <summary>
    /// True while the unit is drawn gray. fn_DamageSoldierShow does nothing then, so the damage
    /// flash cannot overwrite the gray alpha.
    /// </summary>
    bool isGrayOrRestore = false;

    /// <summary>
    /// Set once fn_CheckDestroy decides to destroy the unit, so later checks return early and power
    /// is not awarded twice.
    /// </summary>
    public bool isDestroy = false;

    public void fn_StopAllCoroutines() {
        StopAllCoroutines();
    }
    /// <summary>
    /// Called between passive events: clears the bow flag, and if the unit is still pushed back,
    /// starts the coroutine that slides it home.
    /// </summary>
    public void fn_ResetParament_Passive() {
        Gong_PassiveShooted = false;
        if (isPushing) {
            StartCoroutine(IE_BackAttackPush());
        }
    }
    public void fn_SetPlayer(PlayerScript player1, PlayerScript player2) {
        playerScript = player1;
        OppPlayerScript = player2;
    }

    /// <summary>
    /// Looks up MainManager by scene object name, so the object must exist with that exact name.
    /// The model is taken from child 1, which is why the prefab needs at least two children.
    /// </summary>
    private void Awake() {
        GameObject MainManager = GameObject.Find("MainManager");
        if (MainManager) {
            MainScript = MainManager.GetComponent<MainManager>();
        }

        HpBottom = transform.Find("NumberBottom");
        // Called with isShow false, this only reads the cost into ActionConsume and hides the
        // plate.
        fn_SetSoldierText(false,"");
        if (transform.childCount > 1) {
            Anim = transform.GetChild(1).GetComponent<Animator>();
            if (Anim)
                WeapFXScript = Anim.GetComponent<WeaponFX>();
        }
        OrgSoldierType = soldierType;
        ShockWaveFX = transform.Find("ShockWaveFX");
        // The object is kept active with only its renderer off, because IE_Shockwave toggles just
        // the renderer.
        if (ShockWaveFX) {
            ShockWaveFX.gameObject.SetActive(true);
            ShockWaveFX.GetComponent<MeshRenderer>().enabled = false;
        }
        InitEuler = transform.GetChild(1).localEulerAngles;
    }

    /// <summary>
    /// playerScript must be assigned before Start runs, or TextNumScript stays unset and the
    /// floating numbers in fn_UpdateHP cannot be shown.
    /// </summary>
    void Start() {
        if (playerScript) {
            TextNumScript = playerScript.TextNumScript;
        }
        Pao_Init_Attacked = soldierType == SoldierType.PAO;
        
    }
    /// <summary>
    /// Shows either HP or action cost on the number plate. AP_HP is "HP" for hit points, and any
    /// other non-empty string shows ActionConsume. The cost is re-read on every call, even when the
    /// plate is hidden or missing.
    /// </summary>
    public void fn_SetSoldierText(bool isShow, string AP_HP) {
        try {
            LitJson.JsonData jd1 = JSonLoader.self.GetTableRow(JSonLoader.self.HeroSoldierList, (int)soldierType + 1);//+1是因为迷雾是-1，XML里需要从迷雾添加
            if (jd1 != null) {
                ActionConsume = int.Parse(jd1["cost"].ToString());
            }

            if (HpBottom == null) {
                return;
            }
            HpBottom.gameObject.SetActive(isShow);
            if (isShow && !AP_HP.Equals("")) {
                HpBottom.gameObject.SetActive(true);
                bool isHP = AP_HP.Equals("HP");
                Vector3 e, a;
                e = HpBottom.localPosition;
                a = HpBottom.localEulerAngles;

                e.x = 0.36f;
                // Places the plate behind the unit along z. For example, an offset of 0.1 from
                // fn_GetSoldierOffsetZ gives -(0.225 + 0.1) - 0.1 = -0.425.
                e.z = -(0.225f + playerScript.fn_GetSoldierOffsetZ(OrgSoldierType)) - 0.1f;
                e.y = 0.00f;

                if (soldierType == SoldierType.FLAG) {
                    e.x *= -1;
                }

                // Units under a "Player2" or "Barrack2" grandparent face the other way, so the
                // plate is mirrored in x and z and turned 180 degrees.
                if (transform.parent.parent.name.Equals("Player2") || transform.parent.parent.name.Equals("Barrack2")) {
                    e.x *= -1; e.z *= -1;
                    a.y = 180;
                }
                else {
                    a.y = 0;
                }
                // The cost plate sits on the side opposite the HP plate. For a player-1 unit, x is
                // 0.36 for HP and -0.36 for cost; a FLAG unit or a player-2 unit flips these
                // again.
                if (!isHP) {
                    e.x *= -1;
                }
                HpBottom.localPosition = e;
                HpBottom.localEulerAngles = a;
                // Texture index 2 for FLAG, 0 for HP and 1 for cost, read from
                // MainScript.HpBottoms.
                HpBottom.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", playerScript.MainScript.HpBottoms[(soldierType == SoldierType.FLAG) ? 2 : (isHP ? 0 : 1)]);
                HpBottom.GetChild(0).GetComponent<TextMesh>().text = (isHP ? HitPoint : ActionConsume).ToString();
            }

        } catch (System.Exception ex) {
            UI.inst.AddTestText_Error(ex);
        }

    }

    /// <summary>
    /// Updates the wait-time labels on the LineRendererPF(Clone) child. Zero turns the line green,
    /// hides the number, shows the arrow and plays a flash when it drops from a positive value. A
    /// non-zero value turns the line orange, shows the number and zooms a copy of it.
    /// </summary>
    public void fn_SetWT(int value, bool PlayFX = true) {
        try {
            // The previous value is kept so the flash fires only on a change from positive to
            // zero, not on repeated zeros.
            int lastWT = Team_ReadyTime;
            Team_ReadyTime = value;

            Color wt0 = new Color(0.4f, 1f, 0, 1f);
            Color wt1 = new Color(1f, 0.8f, 0, 1f);
            Transform wtObj;
            wtObj = transform.Find("LineRendererPF(Clone)");
            if (wtObj) {

                for (int i = 0; i < wtObj.childCount; i++) {
                    // A null child ends the whole method, so later children are left unchanged.
                    Transform objWT = wtObj.GetChild(i); if (objWT == null) {
                        return;
                    }
                    // Runs once per label child, so the opposing player's hero warning is
                    // rechecked for every child.
                    playerScript.oppScript.skl_CheckHeroWarning();

                    objWT.GetComponent<TextMesh>().text = value.ToString();
                    if (value == 0) {
                        // The line colour is set only once, while handling the first child.
                        if (i == 0) {
                            wtObj.GetComponent<Renderer>().material.SetColor("_MainColor", wt0);
                        }
                        objWT.GetComponent<MeshRenderer>().enabled =  false;
                        objWT.Find("GroupWT").GetComponent<SpriteRenderer>().sprite = MainScript.TeamIcons[0];
                        Transform Arrow = objWT.Find("GroupArrow");
                        Arrow.gameObject.SetActive(true);

                        // For player 2 the arrow is turned 180 degrees about z.
                        if (!playerScript.fn_isPlayer1()) {
                            Arrow.localEulerAngles = new Vector3(0, 0, 180);
                        }
                        if (lastWT > 0 & PlayFX) {
                            // Turns the label's world position into the UI position that the flash
                            // and zoom effects take. The zoomed text is played only for the first
                            // child.
                            Vector2 positionZoomAt = UI.inst.fn_GetRealPos(Camera.main.WorldToScreenPoint(objWT.transform.position), true) - new Vector2(360, 640);
                            MainScript.fn_FlashWT(positionZoomAt);
                            if (i == 0) {
                                MainScript.fn_ZoomAttackbleText(positionZoomAt);
                            }
                        }
                    }
                    else {
                        if (i == 0) {
                            wtObj.GetComponent<Renderer>().material.SetColor("_MainColor", wt1);
                        }

                        objWT.GetComponent<MeshRenderer>().enabled = true;
                        objWT.Find("GroupWT").GetComponent<SpriteRenderer>().sprite = MainScript.TeamIcons[1];
                        objWT.Find("GroupArrow").gameObject.SetActive(false);

                        // Each child gets its own zoom copy, so several labels give several
                        // expanding numbers.
                        if (PlayFX) {
                            StartCoroutine(IE_WTZoomText(objWT));
                        }
                    }
                }
            }
        } catch (System.Exception ex) {
            UI.inst.AddTestText_Error(ex);
        }

    }
    public void fn_SetLineRendererLength() {
        Transform wtObj = transform.Find("LineRendererPF(Clone)");
        if (wtObj) {
            wtObj.GetComponent<LineRenderScript>().fn_UpdateLinkLastPos();
        }
    }
    /// <summary>
    /// Clones the label, hides the clone's first child, and over 0.5 seconds (Delay grows by twice
    /// deltaTime) scales it from 1 to 5 while fading it out. At Delay 0.5, scale is 1 + 0.5^0.8 * 4
    /// ≈ 3.3 and alpha is about 0.57. The clone is then destroyed.
    /// </summary>
    IEnumerator IE_WTZoomText(Transform wt) {
        Transform NumText = Instantiate(wt);
        NumText.position = wt.position;
        NumText.GetChild(0).gameObject.SetActive(false);
        Color color = NumText.GetComponent<TextMesh>().color;
        float Delay = 0;
        while (Delay < 1) {
            Delay += Time.deltaTime * 2;
            if (Delay > 1) Delay = 1;
            NumText.localScale = Vector3.one * (1 + Mathf.Pow(Delay, .8f) * 4);
            color.a = Mathf.Pow(1 - Delay, .8f);
            NumText.GetComponent<TextMesh>().color = color;
            yield return null;
        }
        Destroy(NumText.gameObject);
    }

    /// <summary>
    /// Coroutine that moves the unit onto DestBlock. The z target is offset per type, and isMoving
    /// stays true until the move ends or the unit is destroyed.
    /// </summary>
    public IEnumerator fn_MoveTo(BlockScript DestBlock) {
        isMoving = true;

        fn_SetAnimState(AnimState.Run);
        Vector3 DestPos = DestBlock.transform.position + new Vector3(0, 0, playerScript.fn_GetSoldierOffsetZ(OrgSoldierType));

        // The old block's reference is cleared only if this soldier is its sole child.
        if (transform.parent.childCount == 1) {
            transform.parent.GetComponent<BlockScript>().soldierScript = null;
        }

        // Waits one frame before taking the new block. The `this` checks after it stop the work if
        // the unit was destroyed in that frame.
        yield return null;

        if (this) {
            // The unit is re-parented right away, so the block reports its new occupant while the
            // move is still animating.
            DestBlock.soldierScript = this;
            transform.parent = DestBlock.transform;
            while (this && Vector3.Distance(transform.position, DestPos) > 0.0001f) {
                transform.position = Vector3.MoveTowards(transform.position, DestPos, MoveSpeed * Time.deltaTime);
                yield return null;
            }
            fn_SetAnimState(AnimState.Idel);
        }

        isMoving = false;
    }
    /// <summary>
    /// Flashes the ring under the unit for 0.3 seconds, at a random angle and with a random size
    /// limit of 1.6 to 2. The renderer is turned off at the end, and if the unit is destroyed the
    /// loop stops.
    /// </summary>
    public IEnumerator IE_Shockwave(ShockColor ShockMode) {
        float delay = 0;
        ShockWaveFX.localEulerAngles = new Vector3(0, Random.Range(0, 360), 0);
        ShockWaveFX.GetComponent<MeshRenderer>().enabled = true;

        float MaxRange = Random.Range(1.6f, 2f);
        float ShowTime = 0.3f;
        Material mat = ShockWaveFX.GetComponent<MeshRenderer>().material;
        bool Extend_Shrink = true;

        if (ShockMode == ShockColor.Intensify) {
            Extend_Shrink = true; mat.SetColor("_TintColor", new Color(0.5f, .5f, .6f, 0.3f));
        }
        else if (ShockMode == ShockColor.Change) {
            Extend_Shrink = true; mat.SetColor("_TintColor", new Color(0.7f, .3f, .8f, 0.8f));
        }
        else if (ShockMode == ShockColor.Weaken) {
            Extend_Shrink = false; mat.SetColor("_TintColor", new Color(0.9f, .4f, 0.02f, 0.3f));
        }
        else if (ShockMode == ShockColor.Healing) {
            Extend_Shrink = true; mat.SetColor("_TintColor", new Color(0.02f, .9f, 0.02f, 0.3f));
        }


        while (this && delay < ShowTime) {
            delay += Time.deltaTime;
            delay = Mathf.Clamp(delay, 0, ShowTime);
            // The fraction stops at 0.8, so the ring never reaches its far end. With MaxRange 2, a
            // growing ring ends at 0.5 + 1.5 * 0.8 = 1.7, and a shrinking one goes from 2 to 0.8.
            float proportion = (delay / ShowTime) * 0.8f;
            float Scale = Mathf.Lerp(0.5f, MaxRange, (Extend_Shrink ? proportion : 1 - proportion));
            ShockWaveFX.localScale = Vector3.one * Scale;
            yield return null;
        }
        if (ShockWaveFX)
            ShockWaveFX.GetComponent<MeshRenderer>().enabled = false;
    }

    /// <summary>
    /// Each predicate is true when the unit is not of the excluded kind: FLAG, CAPTIVATE, traitor
    /// or NORMAL. The combined ones join these checks with AND.
    /// </summary>
    public bool fn_NotFlag_Captivate() {
        return soldierType != SoldierType.FLAG && soldierType != SoldierType.CAPTIVATE;
    }
    public bool fn_NotFlag() {
        return soldierType != SoldierType.FLAG;
    }
    public bool fn_NotTraitor() {
        return !GetSet_TRAITOR;
    }
    public bool fn_Not_FCT() {
        return fn_NotFlag_Captivate() && fn_NotTraitor();
    }
    public bool fn_Not_Normal() {
        return soldierType != SoldierType.NORMAL;
    }
    public bool fn_NotAll_FCTN() {
        return fn_NotFlag_Captivate() && fn_NotTraitor() && fn_Not_Normal();
    }
    void Update() {
        if (Input.GetKeyDown(KeyCode.Q)) {
            fn_NotTraitor();
        }
    }
    public void fn_Dao_SetLCR(int LCR) {
        DaoLang_LeftCenterRight = LCR;
    }
    public void fn_Ma_SetDestY(int DestY) {
        Ma_DestPointY = DestY;
    }

    /// <summary>
    /// Stores the reference as given. Changes made elsewhere to the same dictionary are seen here,
    /// and fn_ClearFightData drops it.
    /// </summary>
    public void fn_SetFightData(Dictionary<int, List<Dictionary<string, int>>> fightData) {
        FightData = fightData;
    }
    public void fn_ClearFightData() {
        FightData = null;
    }
    /// <summary>
    /// Marks the unit as attacking and records its starting row. For a player-2 unit at world z
    /// 3.4, InitAttackPosY is round(3.4) * -1 = -3. DAO and LANG keep the turn direction, MA keeps
    /// the target row, and QI raises its shield.
    /// </summary>
    public void fn_SetAttackInit(int DaoLang_LCR, BlockScript destBlock) {
        try {
            isAttacking = true;
            int Y = destBlock.Coord_Y;
            InitAttackPosY = GetMovingCoordY() * InvertValue();

            if (soldierType == SoldierType.DAO || soldierType == SoldierType.LANG) {
                fn_Dao_SetLCR(DaoLang_LCR);
            } else if (soldierType == SoldierType.MA) {
                fn_Ma_SetDestY(Y);
            } else if (soldierType == SoldierType.QI) {
                fn_QiShieldEffect(true);
            }
        } catch (System.Exception ex) {
            UI.inst.AddTestText_Error(ex);
        }
    }

    /// <summary>
    /// Sets the jump animation speed to the jump gap divided by the z distance to the target cell
    /// on the opposing board. A gap of 2 and a distance of 4 give a multiplier of 0.5.
    /// </summary>
    public void fn_SetMaJumpSpeed() {
        float dist = Mathf.Abs(playerScript.oppBlocks[5 - transform.parent.GetComponent<BlockScript>().Coord_X, Ma_DestPointY].transform.position.z - transform.position.z);
        float multi = Ma_JumpGap / dist;
        Anim.SetFloat("JumpSpeedMulti", multi);
    }

    /// <summary>
    /// 1 for player 1 and -1 for player 2. Multiplying by it turns world rows into the signed row
    /// keys used by FightData.
    /// </summary>
    int InvertValue() {
        return (playerScript.fn_isPlayer1() ? 1 : -1);
    }
    /// <summary>
    /// For MA units, during the advance. The jump starts once Ma_DestPointY - (row - 1) &lt;= gap:
    /// with target 4 and gap 2, it starts at row 3. One row past the target, the target moves
    /// forward by the gap if that stays at most 7 (4 becomes 6; 6 stays, because 8 is over 7), and
    /// the hit cell is shaken. The throw sound plays at that row either way.
    /// </summary>
    public void fn_CheckMaJumpStart() {
        int nCurDestY = GetMovingCoordY() * InvertValue();

        if (soldierType == SoldierType.MA) {
            if (!Ma_isJump && Ma_DestPointY - (nCurDestY - 1) <= Ma_JumpGap) {
                fn_SetMaJumpSpeed();
                StartCoroutine(fn_MaJumpAnim());

            } else if (nCurDestY == Ma_DestPointY + 1) {
                if (Ma_DestPointY + Ma_JumpGap <= 7) {
                    BlockScript paraent = transform.parent.GetComponent<BlockScript>();

                    // The shaken cell uses the mirrored column 5 - (X + HoleOffsetMoveX); for X 1
                    // and offset 0 that is column 4.
                    StartCoroutine(WeapFXScript.IE_Shake_Ma(playerScript.oppBlocks[5 - (paraent.Coord_X + HoleOffsetMoveX), Ma_DestPointY].transform));
                    Debug.Log("马攻击位置Y：" + Ma_DestPointY);
                    fn_Ma_SetDestY(Ma_DestPointY + Ma_JumpGap);
                }
                playerScript.MainScript.fn_PlaySound(playerScript.MainScript.Sound_Throw);
            }
        }
    }

    /// <summary>
    /// Combines the start row, the step offset and any tunnel offset. For example, 2 + 1 + 0 gives
    /// 3.
    /// </summary>
    public int GetInitAttackPosY(int AddPosY) {
        return InitAttackPosY + AddPosY + HoleOffsetMoveY;
    }
    /// <summary>
    /// Replays one row of precomputed results for this unit. It reads entries in FightData under
    /// the row key, applies side effects for extend 1, 3, 4 and 5, then sends the remaining main
    /// entries to IE_AttackAnim in groups that depend on the unit type.
    /// </summary>
    public IEnumerator fn_CheckAttack(int AddPosY, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList) {
        int posY = GetInitAttackPosY(AddPosY);
        Debug.Log(">>> fn_CheckAttack:  " + soldierType + "  sID:" + sID + "  posY:" + posY + "  AddY:" + AddPosY + "  intY:" + InitAttackPosY + "  ConKey:" + (FightData != null && FightData.ContainsKey(posY)) + "  FightDataCount:" + (FightData != null ? FightData.Count : 0));

        // At row 8 or beyond, the unit is removed with no power award.
        if (posY >= 8) {
            fn_DestroySelf(PowerAddTo.None, 0);
            yield break;
        }

        if (FightData != null && FightData.ContainsKey(posY)) {
            // Counts side entries. The main entries are then read from index LoopStart, so the
            // list must put side entries before main entries.
            int LoopStart = 0;	
            foreach (Dictionary<string, int> data in FightData[posY]) {
                int extend = data["extend"];

                // Extend 1 below row 7: the opposing unit shoots this one through its own
                // fn_GongShoot, with range 1 and this sID as the target.
                if (extend == 1 && posY < 7) {
                    LoopStart++;
                    {
                        SoldierScript oppSoldier = OppPlayerScript.SoldiersSets[data["oppSoldierID"]];
                        if (oppSoldier) {
                            Debug.Log("被弓sID" + oppSoldier.sID + "射击  伤害：" + data["myHpDec"]);
                            StartCoroutine(oppSoldier.fn_GongShoot(1, sID, data["myHpDec"], data["baozhuDec"]));
                        }
                    }
                } else if (extend == 3 || extend == 4) {
                    LoopStart++;
                    int myHpDec = data["myHpDec"];
                    fn_UpdateHP(-myHpDec, " " + Localization.Get("IDS_BATTLE_TextSnare"));
                    fn_CheckDestroy(false, PowerAddTo.Both, 1);
                    if (soldierType == SoldierType.QI) {
                        fn_QiShieldEffect(false);
                    }

                    int posX = transform.parent.GetComponent<BlockScript>().Coord_X;
                    // BattleLine children follow player-1 columns, so a player-2 column is
                    // mirrored first; X 1 becomes 4.
                    if (!playerScript.fn_isPlayer1()) {
                        posX = 5 - posX;
                    }
                    Transform bl = MainScript.BattleLine.GetChild(posX);
                    if (bl.childCount > 0 && bl.GetChild(0).GetComponent<FX_Snare>()) {
                        bl.GetChild(0).GetComponent<FX_Snare>().fn_DamageSnare();
                        playerScript.skl_YiJieShareHpShow(this, bf_YiJie_RelationTeamNum);
                    }
                } else if (extend == 5) {
                    LoopStart++;
                    int myHpDec = data["myHpDec"];
                    int posID = data["oppSoldierID"];

                    HoleOffsetMoveY = OppPlayerScript.slfBlocks[posID].Coord_Y + 1;
                    int destPosY = HoleOffsetMoveY * InvertValue();
                    // Column shift to the new cell. For a target block at X 1 and an own block at
                    // X 2, it is (5 - 1) - 2 = 2.
                    HoleOffsetMoveX = (5 - (OppPlayerScript.slfBlocks[posID].Coord_X)) - transform.parent.GetComponent<BlockScript>().Coord_X;

                    string damageState = "";
                    if (soldierType == SoldierType.QI && Qi_FirstAttack) {
                        fn_QiShieldEffect(false);
                        damageState = " <color=#C3D2FFFF>" + Localization.Get("IDS_BATTLE_TextBroken") + "</color>";
                    }
                    fn_UpdateHP(-myHpDec, damageState);
                    Debug.Log("钻洞： posID：" + posID + "  destPosY:" + destPosY + "  InitAttackPosY:" + InitAttackPosY + "  AddPosY:" + AddPosY + "  HoleOffsetMoveX:" + HoleOffsetMoveX);

                    float orgZ = transform.position.z;
                    // Places the unit on the target block, moved back along that block's forward
                    // axis by its previous world z minus 0.2.
                    transform.position = OppPlayerScript.slfBlocks[posID].transform.position - OppPlayerScript.slfBlocks[posID].transform.forward * (-0.2f + orgZ);

                    if (playerScript.playerHero == PlayerScript.PlayerHero.范蠡) {
                        playerScript.sub_CheckAddTRAITOR_Soldier(this, AddPosY, DaoLang_LeftCenterRight, FightList);
                    }

                    // The new check recomputes posY with the updated HoleOffsetMoveY. This
                    // coroutine ends at once, so anything yielding on it resumes before the new
                    // check finishes.
                    StartCoroutine(fn_CheckAttack(AddPosY, FightList)); //递归
                    yield break;
                }
            }

            // Main entries are those after the side entries. With none, the method ends without an
            // attack.
            int MainDataCount = FightData[posY].Count - LoopStart;
            if (MainDataCount > 0) {
                // Stops IE_WaitDestroy from destroying this object while the attack coroutines
                // below are running.
                isAttackStep = true;
                Dictionary<string, int> data1 = FightData[posY][LoopStart];
                Dictionary<string, int> data2 = null;
                if (MainDataCount > 1)
                    data2 = FightData[posY][LoopStart + 1];

                int extend = data1["extend"];
                // extend 0 on the first main entry marks a front attack for JI and JU.
                bool JiJuHero_FrontAttack = extend == 0;

                // Cases with one separate attack first: any type other than QIANG, JI and JU;
                // QIANG with a single entry; and a front attack by JI or JU. A QIANG unit with two
                // entries skips this and strikes both targets at once below.
                if ((soldierType != SoldierType.QIANG && soldierType != SoldierType.JI && soldierType != SoldierType.JU) ||
                     (soldierType == SoldierType.QIANG && MainDataCount == 1) ||
                     (soldierType == SoldierType.JI && JiJuHero_FrontAttack) ||
                     (soldierType == SoldierType.JU && JiJuHero_FrontAttack)) {

                    Debug.Log("---- 单个攻击 sID：" + sID + " > oppID: " + data1["oppSoldierID"]);
                    yield return StartCoroutine(IE_AttackAnim(data1["oppSoldierID"], data1["oppHpDec"], data1["myHpDec"], data1["baozhuDec"], true, JiJuHero_FrontAttack));
                }

                if (soldierType == SoldierType.QIANG) {
                    if (MainDataCount == 2) {
                        Debug.Log("---- 枪攻击1：" + data1["oppSoldierID"] + "  " + data1["oppHpDec"] + "  " + data1["myHpDec"] + "  宝珠：" + data1["baozhuDec"]);
                        Debug.Log("---- 枪攻击2："+ data2["oppSoldierID"] + "  " + data2["oppHpDec"] + "  " + data2["myHpDec"]);
                        yield return StartCoroutine(IE_AttackAnim(data1["oppSoldierID"], data1["oppHpDec"], data1["myHpDec"], data1["baozhuDec"], true, false,
                                                                    data2["oppSoldierID"], data2["oppHpDec"], data2["myHpDec"], data2["baozhuDec"]));
                    }
                } else if (soldierType == SoldierType.DAO) {
                    // DAO with two entries makes a second, separate attack after the first
                    // finishes.
                    if (MainDataCount == 2) {
                        yield return StartCoroutine(IE_AttackAnim(data2["oppSoldierID"], data2["oppHpDec"], data2["myHpDec"], data2["baozhuDec"], true)); 
                    }
                } else if (soldierType == SoldierType.JI) {
                    // The front attack already used data1, so the following entries are the side
                    // targets.
                    if (JiJuHero_FrontAttack) {
                        if (MainDataCount == 2) {
                            yield return StartCoroutine(IE_AttackAnim(data2["oppSoldierID"], data2["oppHpDec"], data2["myHpDec"], data2["baozhuDec"], true, true));
                        } else if (MainDataCount == 3) {
                            Dictionary<string, int> data3 = FightData[posY][LoopStart + 2];
                            yield return StartCoroutine(IE_AttackAnim(data2["oppSoldierID"], data2["oppHpDec"], data2["myHpDec"], data2["baozhuDec"], true, true,
                                                                        data3["oppSoldierID"], data3["oppHpDec"], data3["myHpDec"], data3["baozhuDec"], true));
                        }
                    } else {
                        if (MainDataCount == 1) {
                            yield return StartCoroutine(IE_AttackAnim(data1["oppSoldierID"], data1["oppHpDec"], data1["myHpDec"], data1["baozhuDec"], true));
                        } else if (MainDataCount == 2) {
                            yield return StartCoroutine(IE_AttackAnim(data1["oppSoldierID"], data1["oppHpDec"], data1["myHpDec"], data1["baozhuDec"], true,false,
                                                                        data2["oppSoldierID"], data2["oppHpDec"], data2["myHpDec"], data2["baozhuDec"], true));
                        }
                    }
                } else if (soldierType == SoldierType.JU) {
                    if (JiJuHero_FrontAttack) {
                        Debug.Log("---- 正面攻击：" + soldierType + "sID:" + sID + "  MainDataCount:" + MainDataCount);
                        if (MainDataCount == 2) {
                            int id0 = data2["oppSoldierID"]; Debug.Log(this);
                            // JU lets a side target play its counter animation only when that
                            // target is a JI unit.
                            yield return StartCoroutine(IE_AttackAnim(id0, data2["oppHpDec"], data2["myHpDec"], data2["baozhuDec"], JuSideIsJi(id0), true));
                        } else if (MainDataCount == 3) {
                            Dictionary<string, int> data3 = FightData[posY][LoopStart + 2];
                            int id0 = data2["oppSoldierID"];
                            int id1 = data3["oppSoldierID"];
                            yield return StartCoroutine(IE_AttackAnim(id0, data2["oppHpDec"], data2["myHpDec"], data2["baozhuDec"], JuSideIsJi(id0), true,
                                                                        id1, data3["oppHpDec"], data3["myHpDec"], data3["baozhuDec"], JuSideIsJi(id1)));
                        }
                    } else {
                        Debug.Log("---- sID:" + sID + "  侧面攻击" + soldierType + "  MainDataCount:" + MainDataCount);
                        if (MainDataCount == 1) {
                            int id0 = data1["oppSoldierID"];
                            yield return StartCoroutine(IE_AttackAnim(id0, data1["oppHpDec"], data1["myHpDec"], data1["baozhuDec"], JuSideIsJi(id0)));
                        } else if (MainDataCount == 2) {
                            int id0 = data1["oppSoldierID"];
                            int id1 = data2["oppSoldierID"];
                            yield return StartCoroutine(IE_AttackAnim(id0, data1["oppHpDec"], data1["myHpDec"], data1["baozhuDec"], JuSideIsJi(id0),
															            false, id1, data2["oppHpDec"], data2["myHpDec"], data2["baozhuDec"], JuSideIsJi(id1)));
                        }
                    }
                }

                // Cleared only after the awaited attacks end; a unit destroyed in the meantime
                // finishes its removal after that.
                isAttackStep = false;
            }
        }
    }
    /// <summary>
    /// True only when the ID is still present, the object still exists and its type is JI.
    /// </summary>
    bool JuSideIsJi(int oppID) {
        return OppPlayerScript.SoldiersSets.ContainsKey(oppID) && OppPlayerScript.SoldiersSets[oppID] && OppPlayerScript.SoldiersSets[oppID].soldierType == SoldierType.JI;
    }
    /// <summary>
    /// Plays one attack against one or two targets and applies the damage values given. ID 0 means
    /// the opposing hero. The beatBack flags make a target play its own attack animation, and
    /// JiSide_HeroFront marks a front hit. Afterwards each target and this unit get a destroy
    /// check.
    /// </summary>
    IEnumerator IE_AttackAnim(int oppSoldierID1, int oppDamage1, int selfDamage1, int BaoZhuValue1, bool beatBack1,bool JiSide_HeroFront = false,
        int oppSoldierID2 = 0, int oppDamage2 = 0, int selfDamage2 = 0, int BaoZhuValue2 = 0, bool beatBack2 = false) {

        // A missing ID gives null, so later branches skip that target.
        SoldierScript oppSoldier1 = OppPlayerScript.SoldiersSets.ContainsKey(oppSoldierID1) ? OppPlayerScript.SoldiersSets[oppSoldierID1] : null;
        SoldierScript oppSoldier2 = OppPlayerScript.SoldiersSets.ContainsKey(oppSoldierID2) ? OppPlayerScript.SoldiersSets[oppSoldierID2] : null;

        // Vector3.zero marks a missing target. Later spark placement uses it to choose between a
        // point in front of the unit and a midpoint.
        Vector3 oppPos = (oppSoldier1) ? oppSoldier1.transform.position : Vector3.zero;
        Vector3 oppPos2 = (oppSoldier2) ? oppSoldier2.transform.position : Vector3.zero;

        string damageText1 = ""; string damageText2 = ""; string damageSelf = "";
        bool KillHero = false;
        // Rushing types (JU, QI, MA or original NIU) skip the windup wait and the self push.
        bool notRush = fn_NotRushTeam();

        if (notRush && oppDamage1 > 0) {
            if (soldierType == SoldierType.QIANG) {
                WeapFXScript.Qiang_HPGrt2 = (HitPoint >= 2);
            }
        }

        // A front hit on the hero makes the hero play its attack animation, raises
        // AttackHeroOderID (which later picks the sound), and aims sparks at the hero.
        if (oppSoldierID1 == 0) { //攻击敌方主将
            if (JiSide_HeroFront) {
                OppPlayerScript.fn_SetAnimState(PlayerScript.AnimState.Attack);
                playerScript.AttackHeroOderID++;
                oppPos = OppPlayerScript.HeroTrans.position;
            }

            Debug.Log("---- 攻击主将 Damage:" + oppDamage1 + "  AttackHeroOderID:" + playerScript.AttackHeroOderID + "  JiSide_HeroFront:" + JiSide_HeroFront);
            if (!notRush) {
                MainScript.fn_AttackSpark((transform.position + transform.forward * 0.3f), playerScript.AttackHeroOderID);
            }
        }
        else {
            if (oppSoldier1 && beatBack1) {
                oppSoldier1.fn_SetAnimState(AnimState.Attack);
            }
        }

        if (oppSoldier2 && beatBack2) {
            oppSoldier2.fn_SetAnimState(AnimState.Attack);
        }

        if (notRush) {
            // The windup plays when any target strikes back, on a front hit, or when the hero is
            // hit.
            if (beatBack1 || beatBack2 || (oppSoldierID1 > 0 && JiSide_HeroFront) || oppSoldierID1 == 0) {
                Debug.Log("JiSide_HeroFront:" + JiSide_HeroFront + " x:" + (5 - transform.parent.GetComponent<BlockScript>().Coord_X) + "  soldierType:" + soldierType + "  DaoLang_LCR:" + DaoLang_LeftCenterRight);
                fn_SetAnimState(AnimState.Attack);
                if (soldierType == SoldierType.DAO || soldierType == SoldierType.LANG) {
                    Debug.Log("1 -->> :" + soldierType + "  oppSoldierID1:" + oppSoldierID1);
                    // DAO and LANG turn toward a target outside their mirrored column, or toward
                    // the hero when its range does not cover that column. LANG first picks the
                    // side: if its x is greater than the target's, it gets 1 and turns by -40
                    // degrees.
                    int selfX = playerScript.GetSoldierParentBlockX(this);
                    if (((oppSoldierID1 != 0) && oppSoldier1 && selfX != 5 - oppSoldier1.transform.parent.GetComponent<BlockScript>().Coord_X) ||
                        ((oppSoldierID1 == 0) && JiSide_HeroFront && !OppPlayerScript.fn_isInHeroRange(5 - selfX))) {
                        if (oppSoldier1) {
                            Debug.Log("2 -->> selfX:" + selfX + "  oppX:" + (5 - oppSoldier1.transform.parent.GetComponent<BlockScript>().Coord_X));
                            if (soldierType == SoldierType.LANG) {
                                fn_Dao_SetLCR(transform.position.x > oppSoldier1.transform.position.x ? 1 : (transform.position.x < oppSoldier1.transform.position.x ? -1 : 0));
                            }
                        }
                        // Calling by name lets the previous turn be stopped, so two turns never
                        // fight over the model.
                        StopCoroutine("IE_RotateDaoLang");
                        StartCoroutine("IE_RotateDaoLang", DaoLang_LeftCenterRight);
                    }
                }
                yield return new WaitForSeconds(HalfDelay);
            }
        }

        // The unit pushes itself back only on a non-rush hit on the hero; any target that exists
        // is pushed.
        if (notRush) {
            if (oppSoldierID1 == 0) {
                fn_AttackPush(HalfDelay);
            }
        }
        if (oppSoldier1) {
            oppSoldier1.fn_AttackPush(HalfDelay);
        }
        if (oppSoldier2) {
            oppSoldier2.fn_AttackPush(HalfDelay);
        }

        if (oppSoldierID1 == 0) {
            KillHero = OppPlayerScript.fn_KillHeroSelf_SlowTime(oppDamage1);
            if (KillHero && JiSide_HeroFront) {
                playerScript.GetSet_FrontKillHero = KillHero;
            }
        }

        // The spark goes between the two units, 0.1 forward from their midpoint: own z 2 and
        // target z 4 give about z 3. With no target position it goes 0.6 in front of the unit
        // alone.
        if (soldierType != SoldierType.MA && soldierType != SoldierType.BAO) {
            int PointCount = oppPos == Vector3.zero ? 1 : 2;
            float offset = oppPos == Vector3.zero ? .6f : 0.1f;
            MainScript.fn_AttackSpark((((transform.position + oppPos) / PointCount) + transform.forward * offset), playerScript.AttackHeroOderID);
        }		

        // Only the first matching label is used for the target: JIAN injured bonus, LANG poison,
        // TAN dodge against a team member, then JI or DAO type bonuses.
        if (oppDamage1 > 0) {
            if (oppSoldierID1 == 0) {
                OppPlayerScript.fn_SoldierAttackHero(oppDamage1, JiSide_HeroFront);
            } else if (oppSoldier1) {
                Debug.Log("soldierType:" + soldierType + "  oppSoldier1" + oppSoldier1);
                if (soldierType == SoldierType.JIAN && Jian_isInjured && fn_CheckInjuredType(oppSoldier1.soldierType)) {
                    damageText1 = " <color=#FF7332FF>" + Localization.Get("IDS_BATTLE_TextJian") + "</color>";
				} else if (isUseblePoison_forLang(oppSoldier1)) {
                    damageText1 = " <color=#A587FFFF>" + Localization.Get("IDS_BATTLE_TextPoison") + "</color>";
                } else if (soldierType == SoldierType.TAN && oppSoldier1.Team_Index > 0) {
                    damageText1 = " <color=#A587FFFF>" + Localization.Get("IDS_BATTLE_TextDodge") + "</color>";
				} else {
                    if (soldierType == SoldierType.JI &&
                        (oppSoldier1.soldierType == SoldierType.JU || oppSoldier1.soldierType == SoldierType.MA || oppSoldier1.soldierType == SoldierType.QI) &&
                        !JiSide_HeroFront) {
                        damageText1 = " <color=#7DA5FFFF>" + Localization.Get("IDS_BATTLE_TextJi") + "</color>";
                    } else if (soldierType == SoldierType.DAO) {
							if (oppSoldier1.soldierType == SoldierType.MA || oppSoldier1.soldierType == SoldierType.QI) {
								damageText1 = " <color=#6FC9C9FF>" + Localization.Get("IDS_BATTLE_TextDao") + "</color>";
							}
					}
                }
                Debug.Log(soldierType + " sID:" + sID + "  JiSide_HeroFront:" + JiSide_HeroFront + "  oppSoldier1:" + oppSoldier1.soldierType + "  opSID:" + oppSoldier1.sID + "  HP:" + HitPoint);
                // The DUN label applies only when no other label was chosen, both units have more
                // than 2 HP, the attacker is not a wood unit, and the attacker is not MA or NIU.
                if (oppSoldier1.soldierType == SoldierType.DUN && damageText1 == "" && oppSoldier1.HitPoint > 2 && HitPoint > 2 && !playerScript.fn_IsWoodSoldier(this) && soldierType != SoldierType.MA && soldierType != SoldierType.NIU)
				{
					damageText1 = " <color=#C3D2FFFF>" + Localization.Get("IDS_BATTLE_TextDun") + "</color>";
                }

                // Picks the label for damage this unit takes back, checking the target's abilities
                // against this unit's type in the same first-match order.
                if (selfDamage1 > 0) {
                    if (oppSoldier1.soldierType == SoldierType.JIAN && oppSoldier1.Jian_isInjured && fn_CheckInjuredType(soldierType) && DaoLang_LeftCenterRight == 0) {
                        damageSelf = " <color=#FF7332FF>" + Localization.Get("IDS_BATTLE_TextJian") + "</color>";
                    } else if (oppSoldier1.isUseblePoison_forLang(this)) {
                        damageSelf = " <color=#A587FFFF>" + Localization.Get("IDS_BATTLE_TextPoison") + "</color>";
                    } else if (oppSoldier1.soldierType == SoldierType.JI && (soldierType == SoldierType.MA || (soldierType == SoldierType.JU && !JiSide_HeroFront))) {
                        damageSelf = " <color=#7DA5FFFF>" + Localization.Get("IDS_BATTLE_TextJi") + "</color>";
                    } else if ((oppSoldier1.soldierType == SoldierType.QIANG || oppSoldier1.soldierType == SoldierType.JI) && (soldierType == SoldierType.QI && Qi_FirstAttack)) {
                        fn_QiShieldEffect(false);
                        damageSelf = " <color=#FFDF5BFF>" + Localization.Get("IDS_BATTLE_TextBroken") + "</color>";
                    } else if (oppSoldier1.soldierType == SoldierType.DAO) {
							if (soldierType == SoldierType.MA || (soldierType == SoldierType.QI && !Qi_FirstAttack)) {
								damageSelf = " <color=#6FC9C9FF>" + Localization.Get("IDS_BATTLE_TextDao") + "</color>";
							}
					}

                    if (soldierType == SoldierType.DUN && damageText1 == "" && HitPoint > 2 && oppSoldier1.HitPoint > 2 && !playerScript.fn_IsWoodSoldier(oppSoldier1) && oppSoldier1.OrgSoldierType != SoldierType.MA && oppSoldier1.OrgSoldierType != SoldierType.NIU) {
						damageSelf = " <color=#C3D2FFFF>" + Localization.Get("IDS_BATTLE_TextDun") + "</color>";
                    }
                } else if (selfDamage1 == 0 && soldierType == SoldierType.QI) {
                    fn_QiShieldEffect(false);
                    fn_UpdateHP(0, " <color=#FFDF5BFF>" + Localization.Get("IDS_BATTLE_TextQi") + "</color>");
                }

                oppSoldier1.fn_UpdateHP(-oppDamage1, damageText1);
                oppSoldier1.fn_DamageSoldierShow();
            }
        }

        // Damage absorbed by the opponent's shield is applied even when the main target is
        // missing.
        if (BaoZhuValue1 > 0) {
            Debug.LogWarning("---- 宝珠抵挡:" + BaoZhuValue1);
            OppPlayerScript.fn_UpdateShieldHP(-BaoZhuValue1);
        }

        if (oppDamage2 > 0 && oppSoldier2) {
            if (soldierType == SoldierType.QIANG) {
                damageText2 = " <color=#9FA6BDFF>" + Localization.Get("IDS_BATTLE_TextQiang") + "</color>";
                MainScript.fn_AttackSpark(oppSoldier2.transform.position + oppSoldier2.transform.forward * 0.3f, 1);
            } else if (soldierType == SoldierType.JU) {
                int PointCount = oppPos2 == Vector3.zero ? 1 : 2;
                float offset = oppPos2 == Vector3.zero ? .6f : 0.1f;
                MainScript.fn_AttackSpark((((transform.position + oppPos2) / PointCount) + transform.forward * offset), 0);
            } else if (soldierType == SoldierType.JI) {
                if ((oppSoldier2.soldierType == SoldierType.JU || oppSoldier2.soldierType == SoldierType.MA || oppSoldier2.soldierType == SoldierType.QI)) {
                    damageText2 = " <color=#7DA5FFFF>" + Localization.Get("IDS_BATTLE_TextJi") + "</color>";
                }
            }
            oppSoldier2.fn_UpdateHP(-oppDamage2, damageText2);
            oppSoldier2.fn_DamageSoldierShow();
        }

        // The YiJie link also enters this block, so with that link this unit runs fn_UpdateHP
        // (with 0 when nothing hit it) and the damage flash.
        if (selfDamage1 > 0 || selfDamage2 > 0 || bf_YiJie_RelationTeamNum > 0) {
            if (selfDamage2 > 0 && oppSoldier2.soldierType == SoldierType.JI && (soldierType == SoldierType.MA || soldierType == SoldierType.JU)) {
                damageSelf = " <color=#7DA5FFFF>" + Localization.Get("IDS_BATTLE_TextJi") + "</color>";
            }

            Debug.Log("sID:" + sID + "  selfDamage1:" + selfDamage1 + "  selfDamage2:" + selfDamage2 + "  hp:" + HitPoint);
            int DecValue = selfDamage1 + selfDamage2;
            // When hitting the hero, the cost is raised to the full remaining HP if that is
            // larger. With HP 5 and damage 2, the unit loses 5 and falls to 0.
            if (oppSoldierID1 == 0 && HitPoint > DecValue) DecValue = HitPoint;
            fn_UpdateHP(-DecValue, damageSelf);

            if (bf_YiJie_RelationTeamNum > 0 && HitPoint > 0) {
                playerScript.skl_YiJieShareHpShow(this, bf_YiJie_RelationTeamNum);
            }
            fn_DamageSoldierShow();
        }

        // Sound strength follows AttackHeroOderID: 2 picks Sound_Blade2, 3 or more picks
        // Sound_Blade3, and any other value picks the basic one.
        if (soldierType != SoldierType.BAO) {
            AudioClip nowClass = playerScript.MainScript.Sound_Blade;
            if (playerScript.AttackHeroOderID == 2) {
                nowClass = playerScript.MainScript.Sound_Blade2;
            } else if (playerScript.AttackHeroOderID >= 3) {
                nowClass = playerScript.MainScript.Sound_Blade3;
            }
            MainScript.fn_PlaySound(nowClass);
        }

        // Waits for the rest of the attack time (GetAttackDelay minus the windup), then turns DAO
        // and LANG back to centre when they had turned.
        if ((notRush && oppDamage1 > 0) || KillHero) {
            yield return new WaitForSeconds(playerScript.GetAttackDelay - HalfDelay);

            if (soldierType == SoldierType.DAO || soldierType == SoldierType.LANG) {
                bool isRotate = (oppSoldierID1 != 0 && oppSoldier1 && (transform.parent.GetComponent<BlockScript>().Coord_X != 5 - oppSoldier1.transform.parent.GetComponent<BlockScript>().Coord_X) ||
                       (oppSoldierID1 == 0 && JiSide_HeroFront && !OppPlayerScript.fn_isInHeroRange(5 - transform.parent.GetComponent<BlockScript>().Coord_X)));			

                if (isRotate) {
                    StopCoroutine("IE_RotateDaoLang"); StartCoroutine("IE_RotateDaoLang", 0);
                }
            }
        }

        // For the target, isBaoExplode is true unless a JU attacker hits outside its mirrored
        // column. A hero kill ends the opponent's slow time instead.
        if (oppSoldierID1 > 0 && oppSoldier1) {
            oppSoldier1.fn_CheckDestroy(fn_CheckJuInBaoFront(oppSoldier1), PowerAddTo.Both);
        } else if (KillHero) {
            OppPlayerScript.fn_OnSlowTime(false);
        }
        
        if (oppSoldier2) {            
			oppSoldier2.fn_CheckDestroy(fn_CheckJuInBaoFront(oppSoldier2), PowerAddTo.Both);
        }

        if (notRush) {
            yield return new WaitForSeconds(0.1f);
        }
        // A BAO unit checks itself with explosion enabled, so it explodes if its own HP is gone.
        fn_CheckDestroy((soldierType == SoldierType.BAO), PowerAddTo.Both);
    }

    /// <summary>
    /// False for JU, PAO, MA, QI and JI. These types are excluded from the JIAN injured bonus in
    /// both directions.
    /// </summary>
    bool fn_CheckInjuredType(SoldierType oppSoldierType) {
        return !(oppSoldierType == SoldierType.JU || oppSoldierType == SoldierType.PAO || oppSoldierType == SoldierType.MA || oppSoldierType == SoldierType.QI || oppSoldierType == SoldierType.JI);
    }
    /// <summary>
    /// True only for a LANG attacker against a damaged target that is neither PAO nor JU.
    /// </summary>
    bool isUseblePoison_forLang(SoldierScript oppSoldier) {
        return soldierType == SoldierType.LANG &&
            (oppSoldier.soldierType != SoldierType.PAO && oppSoldier.soldierType != SoldierType.JU && oppSoldier.HitPoint < oppSoldier.HitPointMax);
    }
    /// <summary>
    /// Calling by name means a new push cancels one still running, so the offset restarts from the
    /// rest position.
    /// </summary>
    public void fn_AttackPush(float totalDelay) {
        StopCoroutine("IE_AttackPush");
        StartCoroutine("IE_AttackPush", totalDelay);
    }

    /// <summary>
    /// Slides the unit back by up to 0.3 along local z and keeps the link line updated. delay grows
    /// at 1.5 times real time, so a total of 0.22 takes about 0.15 seconds. The unit then stays
    /// pushed until IE_BackAttackPush runs.
    /// </summary>
    IEnumerator IE_AttackPush(float totalDelay) {
        // An idle unit that is already pushed keeps its first rest position, so repeated hits do
        // not move the rest point. An attacking unit records its current position, because it may
        // have moved.
        if (!isAttacking) {
            if (!isPushing) {
                orgLocalPos = transform.localPosition;
            }
        } else {
            orgLocalPos = transform.localPosition;
        }

        isPushing = true;
        float delay = 0;

        while (delay < totalDelay) {
            delay += Time.deltaTime * 1.5f;
            float pushz = (-delay / totalDelay) * 0.3f;
            transform.localPosition = orgLocalPos + new Vector3(0, 0, pushz);
            fn_SetLineRendererLength();
            yield return null;
        }
    }

    /// <summary>
    /// Returns z to the rest position at 2 units per second. x and y are set to the rest values on
    /// each frame, and the flag clears once the gap is under 0.001.
    /// </summary>
    IEnumerator IE_BackAttackPush() {
        while (Mathf.Abs(transform.localPosition.z - orgLocalPos.z) > 0.001f) {
            transform.localPosition = new Vector3(orgLocalPos.x, orgLocalPos.y, Mathf.MoveTowards(transform.localPosition.z, orgLocalPos.z, Time.deltaTime * 2));
            fn_SetLineRendererLength();
            yield return null;
        }
        transform.localPosition = orgLocalPos; isPushing = false;
    }
    public void fn_DamageSoldierShow() {
        if (isGrayOrRestore) {
            return;
        }
        StopCoroutine("IE_DamageSoldierShow");
        StartCoroutine("IE_DamageSoldierShow");
    }
    /// <summary>
    /// Flashes the model's material toward red in about 1/30 of a second, holds for 0.03 seconds,
    /// then fades back in about 1/15 of a second. The colour is read after one frame, and its alpha
    /// is forced to 1.
    /// </summary>
    IEnumerator IE_DamageSoldierShow() {
        float curDamageColorValue = 0;
        Material mat = transform.GetChild(1).GetChild(1).GetComponent<Renderer>().material;

        yield return null;
        Color curColor = mat.GetColor("_MainColor");
        curColor.a = 1;
        Color lastColor = new Color(1, .3f, .2f, 1);
        while (curDamageColorValue < 1) {
            curDamageColorValue += Time.deltaTime * 30;
            mat.SetColor("_MainColor", Color.Lerp(curColor, lastColor, curDamageColorValue));
            yield return null;
        }
        yield return new WaitForSeconds(0.03f);
        while (curDamageColorValue > 0) {
            curDamageColorValue -= Time.deltaTime * 15;
            mat.SetColor("_MainColor", Color.Lerp(curColor, lastColor, curDamageColorValue));
            yield return null;
        }
    }

    /// <summary>
    /// Turns the model to the rest yaw plus value * -40 at 300 degrees per second; from centre to
    /// value 1 takes about 0.13 seconds.
    /// </summary>
    IEnumerator IE_RotateDaoLang(int value) {
        Transform Dao = transform.GetChild(1);
        Quaternion destQuat = Quaternion.Euler(InitEuler + new Vector3(0, value * -40, 0));
        while (Dao.localRotation != destQuat) {
            Dao.localRotation = Quaternion.RotateTowards(Dao.localRotation, destQuat, Time.deltaTime * 300f);
            yield return null;
        }
    }

    /// <summary>
    /// True for any attacker except JU. For JU, it is true only when the target sits in the
    /// attacker's mirrored column.
    /// </summary>
    bool fn_CheckJuInBaoFront(SoldierScript oppSoldier) {
        return (soldierType != SoldierType.JU ||
            ((soldierType == SoldierType.JU) && (transform.parent.GetComponent<BlockScript>().Coord_X == 5 - oppSoldier.transform.parent.GetComponent<BlockScript>().Coord_X)));
    }

    public void fn_RunAnimState() {
        if (soldierType == SoldierType.QI || soldierType == SoldierType.JU) {
            fn_SetAnimState(AnimState.RunAttack);
        } else {
            fn_SetAnimState(AnimState.Run);
        }
    }

    /// <summary>
    /// Runs until the unit is destroyed. Each frame it scales the model and lifts it by a triangle
    /// value taken from the normalised time in stateInfo; at the peak, 0.1 gives scale 1.1 and a
    /// lift of 0.06. While the battle camera is shown the value is 0.
    /// </summary>
    IEnumerator fn_MaJumpAnim() {
        Ma_isJump = true;
        fn_SetAnimState(AnimState.Jump);
        AnimatorStateInfo stateInfo = Anim.GetCurrentAnimatorStateInfo(0);
        Transform MaModel = transform.GetChild(1);
        while (this != null) {
            // tri( t %1*2-1 )  *  0.1 + 1

            float value = (1 - Mathf.Abs(((stateInfo.normalizedTime % 1) * 2) - 1)) * 0.1f;
            if (MainScript.isShowBattleCamera) {
                value = 0;
            }
            MaModel.localScale = Vector3.one * (1 + value);
            MaModel.localPosition = new Vector3(0, 0.01f + (value * 0.5f), 0);
            yield return null;
        }
    }

    /// <summary>
    /// Only QI units respond. Raising the shield shows child 3; dropping it hides child 3 and also
    /// ends the first-attack state.
    /// </summary>
    public void fn_QiShieldEffect(bool OnOff) {
        if (soldierType == SoldierType.QI) {
            if (OnOff) {
                transform.GetChild(3).gameObject.SetActive(true);
            } else {
                Qi_FirstAttack = false;
                transform.GetChild(3).gameObject.SetActive(false);
            }
        }
    }
    public void Relogin_JianDamageEffect() {
        StartCoroutine(fn_JianDamageEffect());
    }
    /// <summary>
    /// After one frame, marks the unit injured and tints the model pink. The tint keeps the current
    /// alpha unless NotTrans is set, so a hidden unit stays see-through. It then re-applies gray if
    /// the unit is hidden.
    /// </summary>
    public IEnumerator fn_JianDamageEffect(bool NotTrans = false) {
        yield return null;
        Jian_isInjured = true;
        if (this && fn_Not_Normal()) {
            float alpha = NotTrans ? 1 : transform.GetChild(1).GetChild(1).GetComponent<Renderer>().material.GetColor("_MainColor").a;
            transform.GetChild(1).GetChild(1).GetComponent<Renderer>().material.SetColor("_MainColor", new Color(1, 0.55f, 0.55f, alpha));
            fn_SetSoldierGrayColor(!skl_NotHidden());
        }
    }
    /// <summary>
    /// Changes the type to NORMAL and shows the silence icon; the original type stays in
    /// OrgSoldierType.
    /// </summary>
    public void fn_SoldierTypeNormal() {
        soldierType = SoldierType.NORMAL;
        fn_AddBuffer(SkillIconID_ChenMo, 0);
    }
    /// <summary>
    /// Gray keeps each renderer's current RGB and sets alpha to 0.3. Restore sets alpha to 1 and
    /// resets RGB to white, except when the unit is injured, where the tint is kept. Renderers
    /// without _MainColor are treated as white.
    /// </summary>
    public void fn_SetSoldierGrayColor(bool GrayOrRestore) {
        isGrayOrRestore = GrayOrRestore;
        List<Color> ColorList = new List<Color>();
        Renderer[] SoldierRenderer = transform.GetChild(1).GetComponentsInChildren<Renderer>();
        for (int i = 0; i < SoldierRenderer.Length; i++) {
            Color mainColor = SoldierRenderer[i].material.HasProperty("_MainColor") ? SoldierRenderer[i].material.GetColor("_MainColor") : Color.white;
            ColorList.Add(mainColor);
        }
        for (int i = 0; i < SoldierRenderer.Length; i++) {
            Color mainColor = ((GrayOrRestore || Jian_isInjured) ? ColorList[i] : Color.white);
            SoldierRenderer[i].material.SetColor("_MainColor", new Color(mainColor.r, mainColor.g, mainColor.b, GrayOrRestore ? 0.3f : 1f));
        }
    }

    /// <summary>
    /// Spawns a spark burst scaled by size; size 0 counts as 1. With size 3, the lifetime is 0.3,
    /// the speed 8 and the length scale 8. The spark is removed after 0.3 seconds.
    /// </summary>
    void fn_AttackSpark1(Vector3 Pos, int size) {
        GameObject spark = (GameObject)Instantiate(MainScript.PS_Spark.gameObject, Pos + (Vector3.up * 0.5f), Quaternion.identity);
        spark.transform.localEulerAngles = new Vector3(Random.Range(0, 360), 0, Random.Range(0, 360));
        if (size == 0) size = 1;
        ParticleSystem.MainModule main = spark.GetComponent<ParticleSystem>().main;
        main.startLifetime = 0.15f + (size * 0.05f);
        main.startSpeed = 5 + size;
        main.startSizeMultiplier = main.startSizeMultiplier + (0.05f * (size - 1));
        spark.GetComponent<ParticleSystemRenderer>().lengthScale = 6 + ((size - 1) * 1);
        Destroy(spark, 0.3f);
    }
    void fn_ExplodeEffect(Vector3 Pos) {
        GameObject bumb = (GameObject)Instantiate(Pao_Explode.gameObject, Pos + (Vector3.up * 0.5f), Quaternion.identity);
        MainScript.fn_PlaySound(playerScript.MainScript.Sound_Bumb);
        Destroy(bumb, 0.5f);
    }
    void fn_ExplodeEffectCross(Vector3 Pos) {
        GameObject bumb = (GameObject)Instantiate(Pao_ExplodeCross.gameObject, Pos, Quaternion.identity);
        Destroy(bumb, 0.5f);
    }


    /// <summary>
    /// Adds UpdValue and clamps HP to 0..9; for example, 7 + 4 shows 9. It updates the plate text,
    /// the injured or restored colouring, and, for non-flag units, a floating number that is green
    /// for gains and red otherwise.
    /// </summary>
    public void fn_UpdateHP(int UpdValue, string damageState = "") {
        // This guards calls on a component that Unity has already destroyed, such as from
        // coroutines on other units.
        if (this == null) {
            return;
        }
        Debug.Log("fn_UpdateHP isPlayer:" + playerScript.fn_isPlayer1() + "  sID:" + sID + "  HitPoint:" + HitPoint + "  UpdValue:" + UpdValue);
        HitPoint += UpdValue;
        if (HitPoint < 0) HitPoint = 0;
        if (HitPoint > 9) HitPoint = 9;
        HpBottom.GetChild(0).GetComponent<TextMesh>().text = HitPoint.ToString();

        // A damaged JIAN unit with HP left gets the opaque injured tint. A different unit that is
        // not injured and not in a hidden round goes back to full colour.
        if (soldierType == SoldierType.JIAN && HitPoint > 0 && HitPoint < HitPointMax) {
            StartCoroutine(fn_JianDamageEffect(true));
        } else if (HitPoint > 0 && !Jian_isInjured && bf_HiddenRound == 0) {//成为PASS剑兵后 恢复默认
            fn_SetSoldierGrayColor(false);
        }

        if (fn_NotFlag()) {
            bool player1 = playerScript.fn_isPlayer1();
            float addBottomX = (player1 ? -0.2f : 0.2f);
            // The number is anchored above the unit; for player 1 it is shifted 0.2 left and 0.5
            // back, and for player 2 it is 0.2 right.
            Vector2 TextCoord = Camera.main.WorldToScreenPoint(transform.position + Vector3.up + Vector3.right * addBottomX + (player1 ? Vector3.forward * -0.5f : Vector3.zero));
            Text2DMove.NumberColor numberColor = (UpdValue > 0 ? Text2DMove.NumberColor.Green_AddHp : Text2DMove.NumberColor.Red_Normal);
            TextNumScript.fn_NumTextShow(TextCoord, new Vector2(), numberColor, UpdValue, (player1 ? 2 : 3), 1.0f, damageState);
        }
    }
    /// <summary>
    /// Sets HP directly, with no clamp, no colour change and no floating number.
    /// </summary>
    public void fn_SetHP(int hp) {
        Debug.Log("fn_SetHP:" + hp + "  sID:" + sID);
        HitPoint = hp;
        HpBottom.GetChild(0).GetComponent<TextMesh>().text = HitPoint.ToString();
    }
    /// <summary>
    /// Removes the unit when its HP is 0 or less and it has not already been removed. A BAO unit
    /// explodes first when isBaoExplode is set. A unit in a team that is not attacking is grayed
    /// instead and stays on the board.
    /// </summary>
    public void fn_CheckDestroy(bool isBaoExplode = false, PowerAddTo powerAddto = PowerAddTo.Both, int addForce = 1) {
        try {

            Debug.Log("检查士兵销毁A  sID：" + playerScript.name + " " + soldierType + " " + sID + "  HP:" + HitPoint + "  isDestroy:" + isDestroy + "  isBaoExplode:" + isBaoExplode.ToString());

            if (isDestroy) {
                return;
            }
            if (this && HitPoint <= 0) {
                if ((soldierType == SoldierType.BAO) && isBaoExplode) {
                    Debug.Log("爆兵消亡：" + sID); fn_ExplodeEffect(transform.position + transform.forward * 0.3f);
                }

                if (isAttacking || (!isAttacking && Team_Index == 0)) {
                    isDestroy = true;
                    fn_DestroySelf(powerAddto, addForce);
                } else {
                    fn_SetSoldierGrayColor(true);
                }
            }
        } catch (System.Exception ex) {
            UI.inst.AddTestText_Error(ex);
        }
    }

    /// <summary>
    /// Awards power (the owner gets 2 plus ExtraPower, the opponent gets 1, as powerAddto says),
    /// then frees the block and the SoldiersSets entry. It plays smoke, raises the opponent's force
    /// by addForce and its kill count, and destroys the object once no attack step is running.
    /// </summary>
    public void fn_DestroySelf(PowerAddTo powerAddto, int addForce) {
        if (this) {
            Debug.Log("销毁士兵：" + soldierType + "  sID:" + sID + "  Name:" + playerScript.name);
            if (powerAddto != PowerAddTo.None) {
                Vector2 AddPowerSoldierPos = playerScript.fn_GetObjectViewCoord(transform);
                Vector2 SelfAddPowerPos = playerScript.fn_GetRectViewCoord(playerScript.BT_Power);
                Vector2 OppAddPowerPos = playerScript.fn_GetRectViewCoord(OppPlayerScript.BT_Power);
                if (powerAddto == PowerAddTo.Both || powerAddto == PowerAddTo.Self) {
                    playerScript.fn_UpdatePower(Localization.Get("IDS_BATTLE_PowerDead"), (2 + playerScript.ExtraPower), true, AddPowerSoldierPos, SelfAddPowerPos);
                }
                if (powerAddto == PowerAddTo.Both || powerAddto == PowerAddTo.Opp) {
                    OppPlayerScript.fn_UpdatePower(Localization.Get("IDS_BATTLE_PowerKill"), 1, true, AddPowerSoldierPos, OppAddPowerPos);
                }
            }
            transform.parent.GetComponent<BlockScript>().soldierScript = null;
            playerScript.SoldiersSets.Remove(sID);
            MainScript.fn_CartoonSmokeFX(transform);
            StartCoroutine(IE_WaitDestroy());

            OppPlayerScript.fn_UpdateForce(addForce);
            OppPlayerScript.fn_AddKillNum();
        }
    }
    /// <summary>
    /// Spawns smoke pointing up from just above the unit and removes it after delay seconds.
    /// </summary>
    void fn_CartoonSmokeFX(float delay) {
        GameObject smoke = (GameObject)Instantiate(MainScript.PS_CarSmoke.gameObject, transform.position + (Vector3.up * 0.2f), Quaternion.Euler(-90, Random.Range(0, 360), 0));
        Destroy(smoke, delay);
    }
    /// <summary>
    /// The object stays until isAttackStep clears, so fn_CheckAttack can finish its awaited attacks
    /// without its object being destroyed.
    /// </summary>
    IEnumerator IE_WaitDestroy() {
        while (isAttackStep) {
            yield return null;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// False when the current type is JU, QI or MA, or when the original type is JU, QI, MA or NIU.
    /// Those units hit while moving, without a windup.
    /// </summary>
    public bool fn_NotRushTeam() {
        return (soldierType != SoldierType.JU &&
                      OrgSoldierType != SoldierType.JU &&
                      soldierType != SoldierType.QI &&
                      OrgSoldierType != SoldierType.QI &&
                      soldierType != SoldierType.MA &&
                      OrgSoldierType != SoldierType.MA &&
                      soldierType != SoldierType.QI &&
                      OrgSoldierType != SoldierType.NIU);
    }
    /// <summary>
    /// Mathf.RoundToInt rounds halves to the nearest even number, so z 2.5 gives 2 and 3.5 gives 4.
    /// </summary>
    int GetMovingCoordY() {
        return Mathf.RoundToInt(transform.position.z);
    }

    /// <summary>
    /// Uses only the first entry at the start row. With no data for that row, nothing is shot.
    /// </summary>
    public void fn_StartGongShoot(float ShootRange) {
        if (FightData != null && FightData.ContainsKey(InitAttackPosY)) {
            Dictionary<string, int> data1 = FightData[InitAttackPosY][0];
            StartCoroutine(fn_GongShoot(ShootRange, data1["oppSoldierID"], data1["oppHpDec"], data1["baozhuDec"]));
        }
    }
    /// <summary>
    /// Plays a shot at one target; ID 0 means the hero. If a non-zero target is gone, the shot is
    /// dropped and attacking is cleared. Otherwise it waits 0.3 seconds for the hero or 0.1 for a
    /// unit, hides the held arrow during the flight, applies the damage, and resets animation and
    /// state.
    /// </summary>
    IEnumerator fn_GongShoot(float ShootRange, int trgID, int trgDamage, int baoZhuDamage) {
        SoldierScript trgSoldier = (trgID != 0 && OppPlayerScript.SoldiersSets.ContainsKey(trgID)) ? OppPlayerScript.SoldiersSets[trgID] : null;

        WeapFXScript.Gong_ShootRange = ShootRange;
        fn_SetAnimState(AnimState.Shoot);

        if (trgID == 0) {
            yield return new WaitForSeconds(0.3f);
        } else if (!trgSoldier) {
            isAttacking = false;
            yield break;
        } else {
            yield return new WaitForSeconds(0.1f);
        }
        MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Bow);
        GameObject OrgArrow = null;
        if (Anim && Anim.transform) {
            OrgArrow = (Anim.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(2).GetChild(0).GetChild(2).GetChild(0).GetChild(0).GetChild(0).GetChild(1)).gameObject;
            OrgArrow.SetActive(false);
        }
        yield return new WaitForSeconds(0.05f);
        if (trgSoldier) {
            trgSoldier.fn_UpdateHP(-trgDamage, "");
            // The YiJie share display runs on the opponent's side, because the target belongs to
            // that player.
            playerScript.oppScript.skl_YiJieShareHpShow(trgSoldier, trgSoldier.bf_YiJie_RelationTeamNum);
            trgSoldier.fn_DamageSoldierShow();
            trgSoldier.fn_QiShieldEffect(false);
            trgSoldier.fn_CheckDestroy(false, PowerAddTo.Both);
        } else if (trgID == 0) {
            bool isKillHero = OppPlayerScript.fn_KillHeroSelf_SlowTime(trgDamage);
            OppPlayerScript.fn_SoldierAttackHero(trgDamage, true);
			if (baoZhuDamage > 0) {
				Debug.Log("---- 宝珠抵挡射击:" + baoZhuDamage);
				OppPlayerScript.fn_UpdateShieldHP(-baoZhuDamage);
			}
            // After a hero kill, slow time stays on for 0.2 seconds before it is ended.
            if (isKillHero) { yield return new WaitForSeconds(0.2f); OppPlayerScript.fn_OnSlowTime(false); }
        }
        if (OrgArrow) OrgArrow.SetActive(true);
        fn_SetAnimState(AnimState.Idel);
        isAttacking = false;
    }
    public GameObject get_PaoOrgStone() {
        return (Anim.transform.GetChild(0).GetChild(0)).gameObject;
    }
    /// <summary>
    /// Throws a stone at DestBlock along an arc, explodes it, then applies every entry in FightData
    /// at the start row. Each hero entry adds a 0.5-second wait. The held stone is shown again and
    /// attacking is cleared at the end.
    /// </summary>
    public IEnumerator fn_PaoAttack(BlockScript DestBlock) {
        bool KillHero = false;
        fn_SetAnimState(AnimState.Shoot);
        MainScript.fn_PlaySound(playerScript.MainScript.Sound_Throw);
        yield return new WaitForSeconds(0.133f);

        GameObject OrgStone = get_PaoOrgStone();
        Transform CopyStone = WeapFXScript.GetLightFX();
        OrgStone.SetActive(false);
        CopyStone.gameObject.SetActive(true);

        Vector3 InitPos = OrgStone.transform.position;
        Vector3 DestPos = DestBlock.transform.position;
        float StartTime = Time.time;
        // The extra 0.5 makes the flight slightly longer than the straight distance. For 3.5 units
        // the divisor is 4, so at speed 5 the flight lasts 0.8 seconds and the arc height scale is
        // 1.
        float InitDistance = Vector3.Distance(InitPos, DestPos) + 0.5f;
        float Speed = 5f;
        float Progress = 0;
        while (Progress < 1) {

            // Progress can pass 1 on the last frame; Vector3.Lerp clamps it, so the stone ends on
            // the target.
            Progress = ((Time.time - StartTime) * Speed) / InitDistance;
            float curveValue = Parabola.Evaluate(Progress) * (InitDistance / 4);
            Vector3 curPos = Vector3.Lerp(InitPos, DestPos, Progress);
            CopyStone.position = new Vector3(curPos.x, curPos.y + curveValue, curPos.z);
            CopyStone.transform.localScale = Vector3.one * (1 + (curveValue / 4));
            yield return null;
        }

        fn_SetAnimState(AnimState.Idel);
        CopyStone.gameObject.SetActive(false);
        fn_ExplodeEffect(DestPos);
        fn_ExplodeEffectCross(DestPos);

        if (FightData != null && FightData.ContainsKey(InitAttackPosY)) {
            List<Dictionary<string, int>> Mains = FightData[InitAttackPosY];
            foreach (Dictionary<string, int> data in Mains) {
                int soldierID = data["oppSoldierID"];
                int hpDec = data["oppHpDec"];
                int baoZhuDamage= data["baozhuDec"];
                if (soldierID == 0) {
                    KillHero = OppPlayerScript.fn_KillHeroSelf_SlowTime(hpDec);
                    OppPlayerScript.fn_SoldierAttackHero(hpDec, false);
					if (baoZhuDamage > 0) {
						Debug.Log("---- 宝珠抵挡炮击:"+baoZhuDamage);
						OppPlayerScript.fn_UpdateShieldHP(-baoZhuDamage);
					}
					yield return new WaitForSeconds(0.5f); if (KillHero) OppPlayerScript.fn_OnSlowTime(false);
                } else if (OppPlayerScript.SoldiersSets.ContainsKey(soldierID)) {
                    SoldierScript oppSoldier = OppPlayerScript.SoldiersSets[soldierID];
                    if (oppSoldier) {
                        oppSoldier.fn_UpdateHP(-data["oppHpDec"], "");
                        oppSoldier.fn_DamageSoldierShow();
                        oppSoldier.fn_CheckDestroy(false, PowerAddTo.Both);
                    }
                }
            }
        }

        yield return new WaitForSeconds(0.1f);
        OrgStone.SetActive(true);
        isAttacking = false;
    }

    /// <summary>
    /// Number of filled slots. fn_AddBuffer and fn_RemoveBuffer keep filled slots packed from index
    /// 0.
    /// </summary>
    public int BufferCount = 0;
    /// <summary>
    /// Adds an icon to the next free slot, with an optional number. It is skipped when the only
    /// filled slot already shows the same icon, when all slots are filled, or when MainScript is
    /// missing. Each slot sits one icon-depth further along z than the one before.
    /// </summary>
    public void fn_AddBuffer(int BuffIndex, int InitNum) {
        try {
			if (BufferCount == 1 && SoldierBuffers[0].GetComponent<MeshRenderer>().material.mainTexture == MainScript.BufferIcon[BuffIndex].texture ||
                BufferCount >= SoldierBuffers.Length || MainScript == null)
				            return;
			
			Transform addObj = Instantiate(MainScript.Ref_SoldierBufferIcon);
			addObj.gameObject.SetActive(true);

			if (InitNum > 0) {
				TextMesh bufShowNum = addObj.GetChild(0).GetComponent<TextMesh>();
				bufShowNum.gameObject.SetActive(true);
				bufShowNum.text = InitNum.ToString();
			}

			addObj.parent = transform;
			addObj.position = transform.position + new Vector3(-0.35f, 0, .33f - (addObj.localScale.z * BufferCount) - playerScript.fn_GetSoldierOffsetZ(OrgSoldierType));
			addObj.GetComponent<MeshRenderer>().material.mainTexture = MainScript.BufferIcon[BuffIndex].texture;
			
			SoldierBuffers[BufferCount] = addObj;
			BufferCount++;
		} catch (System.Exception ex) {
            UI.inst.AddTestText_Error(ex);
        }
    }
    /// <summary>
    /// Re-places every icon from its slot index and faces it -180 degrees for player 1 or 0 degrees
    /// for player 2.
    /// </summary>
    public void fn_ResetBufferPos() {
        for (int i = 0; i < SoldierBuffers.Length; i++) {
            Transform buff = SoldierBuffers[i];
            if (buff) {
                buff.position = transform.position + new Vector3(-0.35f, 0, .33f - (buff.localScale.z * i) - playerScript.fn_GetSoldierOffsetZ(OrgSoldierType));
                buff.localEulerAngles = new Vector3(0, playerScript.fn_isPlayer1() ? -180.0f : 0, 0);
            }
        }
    }
    /// <summary>
    /// Removes the first icon whose texture matches, then moves each later icon down one slot and
    /// forward one icon-depth. With three icons, removing slot 0 moves slots 1 and 2 into 0 and 1.
    /// </summary>
    public void fn_RemoveBuffer(int BuffIndex) {
        try {
            int backNum = -1;
            for (int i = 0; i < SoldierBuffers.Length; i++) {
                if (SoldierBuffers[i] != null &&
                    SoldierBuffers[i].GetComponent<MeshRenderer>().material.mainTexture == MainScript.BufferIcon[BuffIndex].texture) {
                    Destroy(SoldierBuffers[i].gameObject);
                    SoldierBuffers[i] = null;
                    BufferCount--;
                    backNum = i;
                    break;
                }
            }
            if (backNum > -1) {
                for (int i = backNum; i < SoldierBuffers.Length; i++) {
                    if (i + 1 < SoldierBuffers.Length && SoldierBuffers[i + 1]) {
                        Transform trans = SoldierBuffers[i + 1];
                        trans.position += new Vector3(0, 0, trans.localScale.z);
                        SoldierBuffers[i] = trans;
                    } else {
                        SoldierBuffers[i] = null;
                        break;
                    }
                }
            }
        } catch (System.Exception ex) {
            UI.inst.AddTestText_Error(ex);
        }
    }
    /// <summary>
    /// Destroys every icon and lowers the count once for each one removed.
    /// </summary>
    public void fn_ClearAllBuffers() {
        for (int i = 0; i < SoldierBuffers.Length; i++) {
            if (SoldierBuffers[i]) {
                Destroy(SoldierBuffers[i].gameObject);
                SoldierBuffers[i] = null;
                BufferCount--;
            }
        }
    }
    /// <summary>
    /// Updates the number on the first icon that matches; the others are left unchanged.
    /// </summary>
    public void fn_SetBufferNum(int BuffIndex, int Num) {
        try {
            for (int i = 0; i < SoldierBuffers.Length; i++) {
                if (SoldierBuffers[i] && SoldierBuffers[i].GetComponent<MeshRenderer>().material.mainTexture == MainScript.BufferIcon[BuffIndex].texture) {
                    SoldierBuffers[i].GetChild(0).GetComponent<TextMesh>().text = Num.ToString();
                    break;
                }
            }
        } catch (System.Exception ex) {
            UI.inst.AddTestText_Error(ex);
        }
    }

    public void skl_SuperBow() {
        fn_AddBuffer(SkillIconID_QiangGong, 0);
    }

    bool bf_PowerUp = false;
    /// <summary>
    /// Only team members that are not already boosted and have HP under 9, the HP cap, qualify.
    /// </summary>
    public bool skl_PowerUp_TestEnabel() {
        Debug.Log("sid:" + sID + "  Team_Index:" + Team_Index + "  bf_PowerUp:" + bf_PowerUp + "  HitPoint:" + HitPoint);
        return Team_Index > 0 && !bf_PowerUp && HitPoint < 9;
    }
    public void skl_PowerUp(bool OnOff) {
        bf_PowerUp = OnOff;
    }

    bool bf_PowerDn = false;
    public bool skl_PowerDn_TestEnabel() {
        return Team_Index > 0 && !bf_PowerDn;
    }
    public void skl_PowerDn(bool OnOff) {
        bf_PowerDn = OnOff;
    }

    bool bf_Silent = false;
    public bool skl_Silent_TestEnabel() {
        return Team_Index > 0 && !bf_Silent && soldierType != SoldierType.PAO;
    }
    /// <summary>
    /// Marks the unit silenced and turns it NORMAL, which also adds the silence icon.
    /// </summary>
    public void skl_Silent() {
        bf_Silent = true;
        fn_SoldierTypeNormal();
    }
    public bool skl_QBMa_TestEnabel() {
        return Team_Index > 0 && Ma_JumpGap == 2 && soldierType == SoldierType.MA;
    }
    public void skl_QianLiMa(int IconID) {
        Ma_JumpGap = 3;
        fn_AddBuffer(IconID, 0);
    }
    /// <summary>
    /// Shows the HP change as a floating number, then sets HP exactly. From 3 to 5 it shows +2. It
    /// also lowers the maximum by one, makes the unit NORMAL and adds the icon.
    /// </summary>
    public void skl_BaiLiMa(int IconID, int hp) {
        fn_UpdateHP(hp - HitPoint, "");
        fn_SetHP(hp);
        HitPointMax--;
        fn_SoldierTypeNormal();
        fn_AddBuffer(IconID, 0);
    }

    /// <summary>
    /// A value of 1 means hidden (gray and see-through). Larger values count down at round end: 2
    /// becomes 1 and hides the unit, and 1 becomes 0 and cancels.
    /// </summary>
    int bf_HiddenRound = 0;
    public bool skl_NotHidden() {
        return !(bf_HiddenRound == 1);
    }
    /// <summary>
    /// Adds the hidden icon and grays the unit only when roundNum is 1; other values restore full
    /// colour until the countdown reaches 1.
    /// </summary>
    public void skl_Hidden(int roundNum) {
        bf_HiddenRound = roundNum; fn_AddBuffer(SkillIconID_ZhiYin, 0);
        if (roundNum == 1) {
            fn_SetSoldierGrayColor(true);
        } else {
            fn_SetSoldierGrayColor(false);
        }
    }
    /// <summary>
    /// Restores the injured tint for an injured JIAN unit; otherwise it restores full colour. The
    /// icon is removed only when any are shown.
    /// </summary>
    public void skl_CancelHidden() {
        bf_HiddenRound = 0;
        if (soldierType == SoldierType.JIAN && Jian_isInjured) {
            StartCoroutine(fn_JianDamageEffect());
        } else {
            fn_SetSoldierGrayColor(false);
        }
        if (BufferCount > 0) {
            fn_RemoveBuffer(SkillIconID_ZhiYin);
        }
    }

    int bf_WXCD_Num = 0;
    public bool skl_WXCDNum_TestEnabel() {
        return bf_WXCD_Num == 0;
    }
    public int skl_GetSet_WXCD {
        set {
            bf_WXCD_Num = value;
        }
        get {
            return bf_WXCD_Num;
        }
    }

    bool bf_WoodUp = false;
    public bool skl_WoodUp_TestEnabel() {
        return Team_Index > 0 && !bf_WoodUp;
    }
    public void skl_WoodUp(int IconID) {
        bf_WoodUp = true;
        fn_AddBuffer(IconID, 0);
    }
    /// <summary>
    /// One extra damage point only after skl_WoodUp, and only against JU or PAO targets.
    /// </summary>
    public int fn_GetForWoodTeam_AddDamage(SoldierScript OppSoldier) {
        if (!bf_WoodUp || (OppSoldier.soldierType != SoldierType.JU && OppSoldier.soldierType != SoldierType.PAO))
            return 0;
        return 1;
    }

    bool bf_UsedYMJR = false;
    int bf_YMJR_RoundNum = 0;
    public bool skl_YMJR_TestEnabel() {
        // Once per unit until its countdown ends in fn_SoldierEvent_RoundEnd; ADVANCED units are
        // excluded.
        return Team_Index > 0 && !bf_UsedYMJR && soldierClass != SoldierClass.ADVANCED;
    }
    public void skl_UseYMJR(int num) {
        bf_UsedYMJR = true; bf_YMJR_RoundNum = num;
        fn_AddBuffer(SkillIconID_YMJR, bf_YMJR_RoundNum);
    }

    int bf_XC_RoundNum = 2;
    bool bf_Using_XC = false;
    bool bf_Used_XC = false;
    /// <summary>
    /// Needs team membership and no active or finished use.
    /// </summary>
    public bool skl_XinCheng_TestEnabel() {
        return Team_Index > 0 && !bf_Using_XC && !bf_Used_XC;
    }
    public void skl_XinCheng(int IconID, int XCNum) {
        bf_Using_XC = true;
        bf_XC_RoundNum = XCNum;
        fn_AddBuffer(IconID, bf_XC_RoundNum);
    }
    public bool skl_GetUsing_XC() {
        return bf_Using_XC;
    }
    public void skl_CancelSoldier_XC() {
        bf_Using_XC = false;
        skl_Reset_XC();
    }
    /// <summary>
    /// Clears the active flag and removes the icon; skl_CancelSoldier_XC goes through here.
    /// </summary>
    public void skl_Reset_XC() {
        bf_Using_XC = false;
        fn_RemoveBuffer(SkillIconID_XinCheng);
    }

    /// <summary>
    /// Non-zero means this unit is linked by YiJie. Damage then triggers the owner's shared-HP
    /// display, even for zero self damage in IE_AttackAnim.
    /// </summary>
    int bf_YiJie_RelationTeamNum = 0;
    public int skl_GetSetYiJieTeam {
        get {
            return bf_YiJie_RelationTeamNum;
        }
        set {
            bf_YiJie_RelationTeamNum = value;
        }
    }
    bool bf_YiJie_Share = false;
    public bool skl_GetSetYiJieShare {
        get {
            return bf_YiJie_Share;
        }
        set {
            bf_YiJie_Share = value;
        }
    }

    bool bf_RenDe_NoKill = false;
    public bool bf_Using_RenDe {	
        get {
            return bf_RenDe_NoKill;
        } set {
            bf_RenDe_NoKill = value;
        }
    }
    /// <summary>
    /// Returns false only when RenDe is active and HP is 1 or lower.
    /// </summary>
    public bool skl_NotSucceed_RenDe() {
        return (!bf_RenDe_NoKill || (bf_RenDe_NoKill && HitPoint > 1));
    }

    int bf_YYDL_Yi = 0;
    /// <summary>
    /// The first use adds the icon with the round count; later uses only update the number. The
    /// counter always takes the new count.
    /// </summary>
    public void skl_YYDL_Yi(int roundNum) {
        if (bf_YYDL_Yi == 0) {
            fn_AddBuffer(SkillIconID_Yi, roundNum);
        } else {
            fn_SetBufferNum(SkillIconID_Yi, roundNum);
        }
        bf_YYDL_Yi = roundNum;
    }
    /// <summary>
    /// Counts down once per round end and removes the icon when it reaches zero; at zero it does
    /// nothing.
    /// </summary>
    public void fn_YYDLDown_Yi() {
        if (bf_YYDL_Yi > 0) {
            bf_YYDL_Yi--;
            fn_SetBufferNum(SkillIconID_Yi, bf_YYDL_Yi);
            if (bf_YYDL_Yi == 0) {
                fn_RemoveBuffer(SkillIconID_Yi);
            }
        }
    }

    public int bf_YYDL_Lao = 0;
    public void skl_YYDL_Lao(int roundNum) {
        if (bf_YYDL_Lao == 0) {
            fn_AddBuffer(SkillIconID_Lao, roundNum);
        } else {
            fn_SetBufferNum(SkillIconID_Lao, roundNum);
        }
        bf_YYDL_Lao = roundNum;
    }
    public void fn_YYDLDown_Lao() {
        if (bf_YYDL_Lao > 0) {
            bf_YYDL_Lao--;
            fn_SetBufferNum(SkillIconID_Lao, bf_YYDL_Lao);
            if (bf_YYDL_Lao == 0) {
                fn_RemoveBuffer(SkillIconID_Lao);
            }
        }
    }

    int XMLY_RoundNum = 0;
    bool bf_Used_XMLY = false;
    /// <summary>
    /// Needs team membership, no pending countdown and no earlier trigger.
    /// </summary>
    public bool skl_XMLY_TestEnabel() {
        return Team_Index > 0 && XMLY_RoundNum == 0 && !bf_Used_XMLY;
    }
    public void fn_Set_XuMingLingYao(int roundNum) {
        XMLY_RoundNum = roundNum;
        fn_AddBuffer(SkillIconID_ZhiLiao, roundNum);
    }
    /// <summary>
    /// Sets HP to hp, restores colouring (the opaque tint for JIAN), plays the green ring, and
    /// swaps the countdown icon for a plain one marking the skill as used.
    /// </summary>
    public void skl_Trigger_XMLY(int hp) {
        if (soldierType == SoldierType.JIAN) {
            StartCoroutine(fn_JianDamageEffect(true));
        } else {
            fn_SetSoldierGrayColor(false);
        }
        fn_SetHP(hp);
        StartCoroutine(IE_Shockwave(ShockColor.Healing));
        fn_RemoveBuffer(SkillIconID_ZhiLiao);
        skl_SetTrigger_XMLY();
    }
    public void skl_SetTrigger_XMLY() {
        bf_Used_XMLY = true;
        XMLY_RoundNum = 0;
        fn_AddBuffer(SkillIconID_ZhiLiao, 0);
    }

    /// <summary>
    /// Indexes into MainScript.BufferIcon. Icons are matched by texture, so two IDs with the same
    /// texture would be treated as one.
    /// </summary>
    const int SkillIconID_YMJR = 1;
    const int SkillIconID_QiangGong = 2;
    const int SkillIconID_ChenMo = 4;

    const int SkillIconID_Yi = 5;
    const int SkillIconID_Lao = 6;
    const int SkillIconID_JiLi = 7;
    const int SkillIconID_XiaoRuo = 8;
    const int SkillIconID_JiHua = 9;

    const int SkillIconID_JianAi = 13;
    const int SkillIconID_ZhiYin = 17;
    const int SkillIconID_ZhiLiao = 18;
    const int SkillIconID_MeiHuo = 19;
    const int SkillIconID_XinCheng = 25;

    int bf_MeiHuoRound = -1;
    /// <summary>
    /// Switches the type to CAPTIVATE until fn_MeiHuoCancel restores the original. The countdown
    /// does not cancel it by itself.
    /// </summary>
    public void skl_MeiHuo(int IconID, int RoundNum) {
        bf_MeiHuoRound = RoundNum;
        soldierType = SoldierType.CAPTIVATE;
        fn_AddBuffer(IconID, RoundNum);
    }
    public void fn_MeiHuoDown() {
        if (bf_MeiHuoRound > 0) {
            bf_MeiHuoRound--; fn_SetBufferNum(SkillIconID_MeiHuo, bf_MeiHuoRound);
        }
    }
    public void fn_MeiHuoCancel(int IconID) {
        soldierType = OrgSoldierType;
        fn_RemoveBuffer(IconID);
    }

    int bf_JianRound = -1;
    /// <summary>
    /// skl_JianAi_TestEnabel stays true while the countdown is above zero; the icon is removed when
    /// it reaches zero.
    /// </summary>
    public void skl_JianAi(int IconID, int RoundNum) {
        bf_JianRound = RoundNum;
        fn_AddBuffer(IconID, RoundNum);
    }
    public void fn_JianAiDown() {
        if (bf_JianRound > 0) {
            Debug.Log("sID:" + sID + "  SkillIconID_JianAi:" + SkillIconID_JianAi + "  bf_JianRound:" + bf_JianRound);
            bf_JianRound--; fn_SetBufferNum(SkillIconID_JianAi, bf_JianRound);
            if (bf_JianRound == 0) {
                fn_RemoveBuffer(SkillIconID_JianAi); 
            }
        }
    }
    public bool skl_JianAi_TestEnabel() {
        return bf_JianRound > 0;
    }

    int bf_QuCai = 0;
    /// <summary>
    /// Uses icon 4, the same as SkillIconID_ChenMo, and turns the unit NORMAL. The original type
    /// and the icon come back when the countdown reaches zero at round end.
    /// </summary>
    public void fn_QuCai(int RoundNum) {
        bf_QuCai = RoundNum;
        fn_AddBuffer(4, RoundNum);
        soldierType = SoldierType.NORMAL;
    }
    public void fn_QuCaiDown() {
        if (bf_QuCai > 0) {
            bf_QuCai--; fn_SetBufferNum(4, bf_QuCai);
            if (bf_QuCai == 0) {
                fn_RemoveBuffer(4); soldierType = OrgSoldierType;
            }
        }
    }

    [HideInInspector]
    public bool bf_Used_RecoverHP;
    /// <summary>
    /// True for a team member below its maximum HP.
    /// </summary>
    public bool skl_CheckRecoverHP_Low() { //检测恢复血量
        return Team_Index > 0 && HitPoint < HitPointMax;
    }

    [HideInInspector]
    public bool bf_JiHua = false;
    public bool skl_JiHua_TestEnabel() {
        return Team_Index > 0 && !bf_JiHua;
    }
    public void skl_JiHua(int BufferNum) {
        bf_JiHua = true;
        fn_AddBuffer(BufferNum, 0);
    }

    /// <summary>
    /// Round start re-arms PAO team members, counts down XinCheng while it is active, and counts
    /// down the pending heal, removing its icon at zero.
    /// </summary>
    public void fn_SoldierEvent_RoundStart() {
        if (soldierType == SoldierType.PAO && Team_Index > 0) {
            Pao_Init_Attacked = false;
        }
        if (bf_Using_XC && !bf_Used_XC) {
            bf_XC_RoundNum--; fn_SetBufferNum(SkillIconID_XinCheng, bf_XC_RoundNum);
        }
        if (XMLY_RoundNum > 0) {
            XMLY_RoundNum--; fn_SetBufferNum(SkillIconID_ZhiLiao, XMLY_RoundNum);
            if (XMLY_RoundNum == 0) {
                fn_RemoveBuffer(SkillIconID_ZhiLiao);
            }
        }
    }

    /// <summary>
    /// At round end: YMJR counts down and can be used again at zero. A FLAG unit loses one HP and
    /// is destroyed at zero. Then the MeiHuo, hidden, Yi, Lao, JianAi and QuCai counters tick in
    /// that order.
    /// </summary>
    public void fn_SoldierEvent_RoundEnd() {
        if (bf_UsedYMJR) {
            bf_YMJR_RoundNum--; fn_SetBufferNum(SkillIconID_YMJR, bf_YMJR_RoundNum);
            if (bf_YMJR_RoundNum == 0) {
                bf_UsedYMJR = false;
                fn_RemoveBuffer(SkillIconID_YMJR);
            }
        }
        if (soldierType == SoldierType.FLAG) {
            fn_UpdateHP(-1, "");
            if (HitPoint == 0) {
                DestroyImmediate(gameObject);
            }
        }
        fn_MeiHuoDown();
        if (bf_HiddenRound > 0) {
            bf_HiddenRound--;
            // Going from 2 to 1 starts the hidden state with a sound, a ring and gray colour;
            // going from 1 to 0 cancels it.
            if (bf_HiddenRound == 1) {
                MainScript.fn_PlaySound(playerScript.MainScript.Sound_SkillChange);
                StartCoroutine(IE_Shockwave(ShockColor.Intensify));
                fn_SetSoldierGrayColor(true);
            } else if (bf_HiddenRound == 0) {
                skl_CancelHidden();
            }
        }

        fn_YYDLDown_Yi();
        fn_YYDLDown_Lao();
        fn_JianAiDown();
        fn_QuCaiDown();
    }

}
