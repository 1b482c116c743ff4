/*
 * Holds part of the player board logic: hero and equipment IDs, the 6 by 6 board size, team link
 * lines, the formation pass and the combo popup. fn_CreateLinkLine hangs a line under a team's
 * first soldier and labels each member with the team's ready time. When PlayFX is set, it also
 * advances the combo and plays a sound chosen by soldier type. fn_TeamOrder scans the board using
 * shared per-block arrays: CrossStatus gives each block's mode and isUsed marks blocks claimed
 * this pass. It moves teams and loose soldiers, waits for the farthest mover, then hands over to
 * fn_CheckNewTeams.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public partial class PlayerScript : MonoBehaviour
{
    #region 腳色圖檔拆小張改成動態讀取區
    /// <summary>
    /// Values are fixed IDs, neither ordered nor consecutive, so convert and compare by number, not
    /// by position.
    /// </summary>
    public enum PlayerHero
    {
        NONE = 0, 赵奢 = 35, 平原君 = 15, 芈月 = 70, 项燕 = 39, 孙膑 = 33, 庞涓 = 34, 伍子胥 = 23, 鬼谷子 = 62,
        孙武 = 31, 吴起 = 32, 司马错 = 37, 齐桓公 = 4, 魏冉 = 29, 信陵君 = 13, 廉颇 = 43, 乐毅 = 40, 蒙恬 = 49,
        秦穆公 = 8, 墨子 = 55, 庄子 = 60, 武灵王 = 10, 勾践 = 12, 蒙骜 = 47, 蒙武 = 48, 孟姜女 = 67, 鲁班 = 53,
        商鞅 = 21, 孔子 = 56, 孟子 = 57, 老子 = 59, 伯乐 = 52, 赵括 = 36, 东施 = 66, 张仪 = 25, 公孙衍 = 27,
        苏秦 = 26, 李斯 = 19, 管仲 = 22, 韩非子 = 61, 赵高 = 18, 楚庄王 = 6, 先轸 = 38, 周幽王 = 3, 白起 = 41,
        秦始皇 = 1, 卫懿公 = 9, 李牧 = 42, 宋襄公 = 7, 屈原 = 64, 春申君 = 16, 骊姬 = 68, 胡亥 = 2, 扁鹊 = 54,
        陈轸 = 28, 夏姬 = 69, 西施 = 65, 王离 = 46, 王贲 = 45, 王翦 = 44, 晋文公 = 5, 荀子 = 58, 蒙毅 = 50,
        田单 = 30, 邹衍 = 63, 吕不韦 = 20, 孟尝君 = 14, 夫差 = 11, 郭开 = 17, 范蠡 = 24, 荆轲 = 51
    }
    #endregion

    #region 星象數值區
    public int SkillLimitSoldierLV = 3;
    #endregion
    #region 關卡模式星象區
    private float InitTouchPosY = -1f;
    public int HeroPos1 = 2;
    public int HeroPos2 = 3;
    [Header("Skill_Other")]
    public Transform[] HeroBuffers = new Transform[4];
    #endregion

    /// <summary>
    /// IDs jump from 31 to 36; casting an unlisted number yields a value with no name.
    /// </summary>
    public enum PlayerEquip{
        无 = 0, 琥珀带钩=1, 玛瑙带钩=2, 血石带钩=3,
        碧雕玉珩=4, 绯红玉珩=5, 紫晶玉珩=6, 赤炎玉珩=7,
        星光宝珠=8, 月光宝珠=9, 灵气宝珠=10, 仙气宝珠=11, 幽光宝珠=12,
        凌霜玉坠=13, 鎏金玉坠=14, 萤火玉坠=15, 雷霆玉坠=16,
        碧玉指环=17, 青玉指环=18, 白玉指环=19, 赤玉指环=20,
        勇士护手=21, 英雄护手=22, 王者护手=23, 帝皇护手=24,
        青铜之履=25, 紫金之履=26,
        青石香炉=27, 黯炎香炉=28,
        先机之书=29, 强兵奇书=30,
        啼鸣号角=31,
        巧木发簪=36, 香玉发簪=37, 金菱发簪=38,
        银光战履=39,
        冰晶玉坠=40, 风霜玉坠=41, 黄玉指环=42
    }
    // 移動狀態
    public enum OperaMode { NONE, DRAGIN, MOVE_SWAP, TEAMOPERATE, MOVE_HERO }
    /// <summary>
    /// The board is 6 by 6 and the 36-entry arrays below are sized to match, so these values and
    /// those sizes must change together.
    /// </summary>
    public static int LISTNUM_X = 6;
    public static int LISTNUM_Y = 6;
    public static int PreIncenseTime = 20;
	#region 建立連線物件
    /// <summary>
    /// The line goes under FirstSoldier, raised 0.41, and spans to LastSoldier. The prefab's first
    /// child is reused as the label for the first member and cloned for each further one. Each
    /// label is set 0.5 above its soldier and shows the team's Team_ReadyTime.
    /// </summary>
    public void fn_CreateLinkLine(Transform FirstSoldier, Transform LastSoldier, bool PlayFX = true)     // 建立連線物件
    {
        Transform tempTrans = Instantiate(GroupLink);
        tempTrans.parent = FirstSoldier;
        tempTrans.localPosition = Vector3.up * 0.41f;
        tempTrans.GetComponent<LineRenderScript>().fn_UpdateLinkPos(FirstSoldier, LastSoldier);
        tempTrans.GetComponent<Renderer>().material.SetColor("_MainColor", new Color(1, 0.8f, 0));

        SoldierScript slfSoldierScript = FirstSoldier.GetComponent<SoldierScript>();
        // 取得連線兵數量
        List<Transform> TeamLinkArray = Sub_LinkSoldiers(FirstSoldier, LastSoldier);
        for (int i = 0; i < TeamLinkArray.Count; i++)
        {
            Transform LinkNum;
            if (i == 0)
                LinkNum = tempTrans.GetChild(0);
            else
            {
                LinkNum = Instantiate(tempTrans.GetChild(0));
                LinkNum.parent = tempTrans;
            }
            LinkNum.position = TeamLinkArray[i].TransformPoint(new Vector3(0, 0.5f, 0));
            // 寫入準備時間
            LinkNum.GetComponent<TextMesh>().text = slfSoldierScript.Team_ReadyTime.ToString();
        }

        // Passing false draws the line without sound and without advancing ComboNum.
        if (PlayFX)
        {
            fn_ComboCheck();
            if (slfSoldierScript.OrgSoldierType == SoldierScript.SoldierType.MA)
                MainScript.fn_PlaySound(MainScript.Sound_MaSi);
            else if (slfSoldierScript.OrgSoldierType == SoldierScript.SoldierType.LANG)
                MainScript.fn_PlaySound(MainScript.Sound_Lang);
            else if (slfSoldierScript.OrgSoldierType == SoldierScript.SoldierType.NIU)
                MainScript.fn_PlaySound(MainScript.Sound_Niu);
            else if (slfSoldierScript.OrgSoldierType == SoldierScript.SoldierType.PAO)
                MainScript.fn_PlaySound(MainScript.Sound_WoodShaky);
            else
                MainScript.fn_PlaySound(MainScript.Sound_Team);
        }

    }
    /// <summary>
    /// Finds a line by the name Unity gives an instance of the LineRendererPF prefab, destroys the
    /// first one found among attacking soldiers and stops there.
    /// </summary>
    public void fn_CancelAttackingTeamLinkLine()                // 取消隊形的線
    {
        for (int i = 0; i < get_AttackCount(); i++)
        {
            Transform searchGroupLink = AttackSoldiers[i].transform.Find("LineRendererPF(Clone)");
            if (searchGroupLink)
            {
                Destroy(searchGroupLink.gameObject);
                break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Walks block IDs from the first soldier's to the last one's, inclusive, adding each soldier
    /// met; e.g. from 8 to 20 with step 6 gives 8, 14, 20. Every block on that path must hold a
    /// soldier. The last ID must not be below the first, or only the first soldier is returned.
    /// </summary>
    private List<Transform> Sub_LinkSoldiers(Transform FirstSoldier, Transform LastSoldier)
    {
        List<Transform> GroupArray = new List<Transform>();
        GroupArray.Add(FirstSoldier);
        BlockScript slfBlockScript = FirstSoldier.parent.GetComponent<BlockScript>();
        // Step follows team parity: even teams advance 1 ID per member, odd teams 6.
        int PlusValue = (FirstSoldier.GetComponent<SoldierScript>().Team_Index % 2 == 0) ? 1 : 6;
        int slfID = GetID(slfBlockScript.Coord_X, slfBlockScript.Coord_Y);
        while (slfID + PlusValue <= GetBlockPosID(LastSoldier.parent.GetComponent<BlockScript>()))
        {
            slfID += PlusValue;
            GroupArray.Add(slfBlocks[slfID].soldierScript.transform);
        }
        return GroupArray;
    }
    #region 檢查隊形
    /// <summary>
    /// Scans y, then x, and handles each team index once. Even teams (left side) are runs along x
    /// in one y that move as a block to another y. Odd teams (right side) are runs along y in one
    /// column that slide toward y 0. After that, loose soldiers settle in their columns.
    /// </summary>
    private IEnumerator fn_TeamOrder(int OperateID)
    {
        // 取得現在盤面團隊結果
        Dictionary<int, string> DetectedTeamArray = new Dictionary<int, string>();
        // Rebuilt each pass; a true entry is a block already taken as a destination or kept spot.
        isUsed = new bool[36];
        // Marks status 3 blocks whose second soldier has already been moved out by a left-side
        // team.
        bool[] changeTrans = new bool[36];
        float NearDelayDis = 0;
        SoldierScript FarSoldier = null;
        
        for (int y = 0; y < LISTNUM_Y; y++)
        {
            // Last left-side team started in this y; -2 matches no team index.
            int tempTeamIndex = -2; //收容上一次的值,解透骰子壓兩個間隔連線同團
            for (int x = 0; x < LISTNUM_X; x++)         
            {
                int slfID = GetID(x, y);
                SoldierScript slfSoldier = slfBlocks[slfID].soldierScript;
                if (slfSoldier)
                {
                    int Team_Index = slfSoldier.Team_Index;
                    // Even team index means left side, odd means right.
                    bool HeroTeamLeftSide = (Team_Index % 2 == 0) ? true : false;
                    // 判斷兵種實際陣營及連線數值修正
                    bool IsLeftSide = false;
                    bool IsRightSide = false;
                    SoldierScript tempSoldier = slfSoldier;
                    int tempTeamInd = Team_Index;
                    // 骰子醜12只有單獨檢查兩邊
                    if (CrossStatus[slfID] <= 2)
                    {
                        // Status 2 or below is an ordinary block: parity alone picks the side.
                        if (HeroTeamLeftSide)
                            IsLeftSide = true;
                        else
                            IsRightSide = true;
                    }
                    else if (CrossStatus[slfID] == 3)
                    {   // 骰子醜12 要掃兩個陣營
                        // Status 3 holds two soldiers: soldierScript is checked as right side and
                        // child 1's soldier as left side.
                        IsLeftSide = true;
                        IsRightSide = true;
                        tempSoldier = slfBlocks[slfID].transform.GetChild(1).GetComponent<SoldierScript>();
                        tempTeamInd = tempSoldier.Team_Index;
                    }
                    else if (CrossStatus[slfID] == 4)
                    {  // 骰子卯6只有掃左邊陣營
                        // Status 4 checks only the left side, so an odd team there is not handled
                        // in this scan.
                        if (HeroTeamLeftSide)
                            IsLeftSide = true;
                    }

                    // 左陣營
                    if (IsLeftSide && tempTeamInd > 0 && !DetectedTeamArray.ContainsKey(tempTeamInd) && tempTeamInd != tempTeamIndex)
                    {
                        DetectedTeamArray.Add(tempTeamInd, "");
                        tempTeamIndex = tempTeamInd;
                        // Extends the run along x from here while soldiers share the team index.
                        // Empty blocks do not end it, so Tind1 is the last matching soldier before
                        // another team. E.g. the same team at x 1 and 3 with x 2 empty gives Tind0
                        // 1 and Tind1 3.
                        int Tind0 = x, Tind1 = 0;
                        for (int i = Tind0; i < LISTNUM_X; i++)
                        {
                            int IDi = GetID(i, y);
                            SoldierScript tmpsoldier = slfBlocks[IDi].soldierScript;
                            if (CrossStatus[IDi] == 3)
                                tmpsoldier = slfBlocks[IDi].transform.GetChild(1).GetComponent<SoldierScript>();
                            if (tmpsoldier)
                            {
                                if (tmpsoldier.Team_Index != tempTeamInd)
                                    break;
                                Tind1 = i;
                            }
                        }
                        bool InPlace = true;
                        // 如果是庖,先看看自己這方的聯繫中有沒有使用過的位置,沒有的話再交換
                        if (tempSoldier.soldierType == SoldierScript.SoldierType.PAO && CrossStatus[slfID] <= 2)
                        {
                            // A PAO run on an ordinary block stays put when none of its blocks are
                            // claimed: it claims them and skips the move search.
                            bool usedBlock = false;
                            for (int i = Tind0; i <= Tind1; i++)
                            {
                                if (isUsed[GetID(i, y)])
                                {
                                    usedBlock = true;
                                    break;
                                }
                            }
                            if (!usedBlock)
                            {
                                for (int i = Tind0; i <= Tind1; i++)
                                    isUsed[GetID(i, y)] = true;
                                InPlace = false;
                            }
                        }
                        // Tries each y from 0 and takes the first where every x in the run is
                        // unclaimed and holds no soldier with fn_NotFlag false. The run may land
                        // back in its own y. If no y fits, nothing moves and nothing is claimed.
                        if (InPlace)
                            for (int Tind = 0; Tind < LISTNUM_Y; Tind++)
                            {
                                bool isPossible = true;

                                for (int i = Tind0; i <= Tind1; i++)            // 檢查是否可以互換
                                {
                                    int IDi = GetID(i, Tind);
                                    SoldierScript LastSoldier = slfBlocks[IDi].soldierScript;
                                    if (isUsed[IDi] || (LastSoldier && !LastSoldier.fn_NotFlag()))    // 規則：檢查新位置有無存活或已有佔位
                                    {
                                        isPossible = false;
                                        break;
                                    }
                                }
                                if (isPossible)
                                {
                                    for (int i = Tind0; i <= Tind1; i++)        // 互換
                                    {
                                        int IDi = GetID(i, Tind);
                                        isUsed[IDi] = true;
                                        if (y != Tind)
                                        {
                                            int SrcID = GetID(i, y);
                                            SoldierScript TargetSoldier = slfBlocks[SrcID].soldierScript;
                                            // On a status 3 block the left-side soldier is child
                                            // 1, not soldierScript; changeTrans records that it
                                            // left, so the right-side pass leaves it alone.
                                            if (CrossStatus[SrcID] == 3)
                                            {
                                                TargetSoldier = slfBlocks[SrcID].transform.GetChild(1).GetComponent<SoldierScript>();
                                                changeTrans[SrcID] = true;
                                            }

                                            if (TargetSoldier)
                                            {
                                                // Keeps the longest move so the end of the pass can
                                                // wait on that soldier.
                                                fn_GetLongestDistance(i, y, i, Tind, ref NearDelayDis, ref FarSoldier);
                                                StartCoroutine(TargetSoldier.fn_MoveTo(slfBlocks[IDi]));
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                    }

                    // 右陣營
                    if (IsRightSide && Team_Index > 0 && !DetectedTeamArray.ContainsKey(Team_Index))
                    {
                        DetectedTeamArray.Add(Team_Index, "");
                        int Tind0 = 0, Tind1 = 0;
                        // The code then reads Tind0..Tind1 as the team's y positions in column x.
                        fn_GetTeamRange(false, x, Team_Index, ref Tind0, ref Tind1);    
                        bool InPlace = true;
                        // 如果是庖,先看看自己這方的聯繫中有沒有使用過的位置,沒有的話再交換
                        if (slfSoldier.soldierType == SoldierScript.SoldierType.PAO && CrossStatus[slfID] <= 2)    
                        {
                            bool usedBlock = false;
                            for (int i = Tind0; i <= Tind1; i++)
                            {
                                if (isUsed[GetID(x, i)])
                                {
                                    usedBlock = true;
                                    break;
                                }
                            }
                            if (!usedBlock)
                            {
                                for (int i = Tind0; i <= Tind1; i++)
                                    isUsed[GetID(x, i)] = true;
                                InPlace = false;
                            }
                        }
                        if (InPlace)
                        {
                            // Run length, e.g. y 2 to 4 gives 3.
                            int TeamNum = Tind1 - Tind0 + 1;
                            int leftBlank = 0, Tind = -1;
                            // 檢查左方連續空位
                            for (int y1 = 0; y1 < LISTNUM_Y; y1++)
                            {
                                // Finds the new start Tind by walking column x from y 0. A claimed
                                // block, or a soldier with fn_NotFlag false within the first
                                // TeamNum positions, pushes the start past it. An unmoved status 3
                                // block shifts the start by one. An empty, status 2 or status 5
                                // block counts as a blank, and the scan ends once TeamNum blanks
                                // are counted. E.g. with TeamNum 2, y 0 claimed and y 1 and 2
                                // empty, Tind is 1, so the team moves to y 1 and 2.
                                int IDi = GetID(x, y1);
                                SoldierScript LastSoldier = slfBlocks[IDi].soldierScript;
                                if(isUsed[IDi] || (LastSoldier && !LastSoldier.fn_NotFlag() && y1 < TeamNum))
                                {
                                    Tind = y1 + 1;
                                    if (CrossStatus[IDi] == 5)
                                        leftBlank++;
                                    else
                                        leftBlank = 0;
                                }else if (CrossStatus[IDi] == 3 && !changeTrans[IDi])
                                {
                                    Tind++;
                                }
                                else if (CrossStatus[IDi] == 5 || CrossStatus[IDi] == 2 || LastSoldier == null)
                                {
                                    leftBlank++;
                                    if (leftBlank == TeamNum)
                                        break;
                                }
                            }
                            // Nothing blocking means the team slides to y 0.
                            if (Tind == -1 ) Tind = 0;
                            // 連線往左邊挪動
                            if (Tind > -1)
                            {
                                for (int i = Tind0; i <= Tind1; i++)
                                {
                                    int slfBlockID = GetID(x, i);
                                    BlockScript targetblock = slfBlocks[slfBlockID];
                                    SoldierScript Soldier = targetblock.soldierScript;
                                    // Members keep their spacing: the one at Tind0 goes to Tind,
                                    // e.g. Tind0 3 and Tind 1 move y 3 and 4 to 1 and 2.
                                    int ChangeNum = i - Tind0 + Tind;
                                    int NewBlockID = GetID(x, ChangeNum);
                                    // Claimed even when the member stays where it is.
                                    isUsed[NewBlockID] = true;
                                    if (ChangeNum != i)
                                    {
                                        // When a status 3 block loses its first soldier and its
                                        // second has not moved, the second becomes the block's
                                        // soldierScript before the first leaves.
                                        if (CrossStatus[slfBlockID] == 3 && !changeTrans[slfBlockID])
                                        {
                                            targetblock.soldierScript = targetblock.transform.GetChild(1).GetComponent<SoldierScript>();
                                        }
                                        fn_GetLongestDistance(x, i, x, ChangeNum, ref NearDelayDis, ref FarSoldier);
                                        StartCoroutine(Soldier.fn_MoveTo(slfBlocks[NewBlockID]));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // 清除所有群組之後的其他兵
        for (int x = 0; x < LISTNUM_X; x++)
        {
            for (int y = 0; y < LISTNUM_Y; y++)
            {
                // A loose soldier (Team_Index 0, fn_NotFlag true) moves to the first unclaimed y
                // in its column that is empty or holds a soldier whose fn_NotFlag is true. If it
                // reaches its own y first, it stays there and claims it. E.g. a soldier at y 3,
                // with y 0 claimed and y 1 empty, moves to y 1.
                int slfID = GetID(x, y);
                SoldierScript ClearSoldier = slfBlocks[slfID].soldierScript;
                if (ClearSoldier && ClearSoldier.Team_Index == 0)
                {
                    if (ClearSoldier.fn_NotFlag())
                    {
                        for (int y1 = 0; y1 < LISTNUM_Y; y1++)
                        {
                            int ltargetBlockID = GetID(x, y1);
                            if (isUsed[ltargetBlockID]) continue;
                            SoldierScript ltargetSoldier = slfBlocks[ltargetBlockID].soldierScript;
                            if (y == y1)
                            {
                                isUsed[slfID] = true;
                                break;
                            }
                            else if (ltargetSoldier == null || (!isUsed[ltargetBlockID] && ltargetSoldier && ltargetSoldier.fn_NotFlag()))
                            {
                                isUsed[ltargetBlockID] = true;
                                fn_GetLongestDistance(x, y, x, y1, ref NearDelayDis, ref FarSoldier);
                                StartCoroutine(ClearSoldier.fn_MoveTo(slfBlocks[ltargetBlockID]));
                                break;
                            }
                        }
                    }
                }
            }
        }
        // Waits only on the soldier kept by fn_GetLongestDistance, for as long as it is moving.
        if (FarSoldier)
            while (FarSoldier.isMoving)
                yield return null;
        // After the first pass, team checking repeats only when something moved.
        if (isFirst || (!isFirst && FarSoldier))    // 重新檢查是否死連兩段型態
            yield return StartCoroutine(fn_CheckNewTeams(OperateID));

    }
    #endregion

    #region 連線文字
    /// <summary>
    /// Starts at -1, so the first link counted brings it to 0 and shows nothing; each later link
    /// shows +ComboNum.
    /// </summary>
    private int ComboNum = -1;
    private void fn_ComboCheck()
    {
        ComboNum++;
        if (ComboNum > 0)
        {
            // Started and stopped by name because StopCoroutine with a string only stops
            // coroutines started by that name; a running popup restarts with the new count.
            StopCoroutine("IE_ShowCombo");
            StartCoroutine("IE_ShowCombo");
        }
    }
    private IEnumerator IE_ShowCombo()
    {
        Transform TextNum = ComboRect.Find("Text");
        TextNum.GetComponent<Text>().text = "+" + ComboNum;
        CanvasGroup cg = ComboRect.GetComponent<CanvasGroup>();
        ComboRect.gameObject.SetActive(true);

        // StartDelay falls from 1 to 0 at 3 per second, so the pop-in takes about a third of a
        // second.
        float StartDelay = 1;
        cg.alpha = 1;
        while (StartDelay > 0)
        {
            StartDelay -= Time.deltaTime * 3;
            if (StartDelay < 0) StartDelay = 0;

            // Extra scale peaks at the midpoint: StartDelay 0.5 gives (1-|1-1|)*0.8 = 0.8, so
            // scale 1.8; at 1 and at 0 the extra is 0, so scale 1.
            float UpperValue = (1 - Mathf.Abs(1 - StartDelay * 2)) * 0.8f;
            TextNum.localScale = Vector3.one * (1 + UpperValue);

            yield return null;
        }
        // Holds two seconds, then alpha fades from 1 to 0 at the same rate before the popup is
        // hidden.
        yield return new WaitForSeconds(2);

        float EndDelay = 1;
        while (EndDelay > 0)
        {
            EndDelay -= Time.deltaTime * 3;
            cg.alpha = EndDelay;

            yield return null;
        }
        ComboRect.gameObject.SetActive(false);
    }
    #endregion

    #region 星象運算式
    public Dictionary<int, SoldierScript> SoldiersSets = new Dictionary<int, SoldierScript>();

    [HideInInspector]
    public int MaxSkillNum = 1;

    private int pickOne_DragTow = 1;        					            // 重置用,星象大師,軍神
    private ArrayList PowArray = new ArrayList();                   // 星象: 秦始皇
    private ArrayList PowerBowArray = new ArrayList();
    private Dictionary<int, int> DecHpDict_Lao = new Dictionary<int, int>();             //星象：管仲
    private Dictionary<int, int> skl_shareSoldiers = new Dictionary<int, int>();

    public PlayerHero playerHero = PlayerHero.秦始皇;

    #endregion
    #region 神算 項目接收
    private float AttackDelay = 0.44f;    // 計算開打時間

    /// <summary>
    /// fn_CancelAttackingTeamLinkLine searches these soldiers for a team line.
    /// </summary>
    public List<SoldierScript> AttackSoldiers = new List<SoldierScript>();

    #region 某些星象加血加攻專屬
    private Dictionary<int, int[]> WD_SyncHeroFc = new Dictionary<int, int[]>();
    private Dictionary<int, int[]> WD_SyncHeroHp = new Dictionary<int, int[]>();
    private Dictionary<int, int> WD_SyncHeroAp = new Dictionary<int, int>();
    private Dictionary<int, int[]> WD_SyncHeroPw = new Dictionary<int, int[]>();
    List<string> List_GuZhang = new List<string>();
    #endregion

    private List<int> HPArray = new List<int>();
    private List<int> APArray = new List<int>();
    public List<object> WD_BehaviorSequence = new List<object>();

    private Dictionary<int, Dictionary<int, Dictionary<string, int>>> WD_OperateResultList = new Dictionary<int, Dictionary<int, Dictionary<string, int>>>();

    private Dictionary<int, List<object>> WD_TeamWaitTime = new Dictionary<int, List<object>>();

    private List<object> WD_AddHpJuSID = new List<object>();

    private Dictionary<int, List<Dictionary<int, int>>> WD_FroutOrder_AverageHP = new Dictionary<int, List<Dictionary<int, int>>>();

    int backOID = -100;

    private Dictionary<int, List<object>> WD_BlocksResultData = new Dictionary<int, List<object>>();

    #endregion
    private int SoldierSlotNum = 3;

    
    struct CoordXY { public int x, y; }
    bool[] ConnectDone = new bool[36];
    int[] LineConnect = new int[6];
    #region 連線分析：陣營與上下場關係判斷
    public bool[] isUsed = new bool[36];
    private bool isFirst = true;
    #endregion
    #region Player的陣型
    public BlockScript[] slfBlocks = new BlockScript[42];

    #endregion
    #region 骰子陣營 方位 初始化
    /// <summary>
    /// Per-block mode read by fn_TeamOrder: 2 or below is ordinary, 3 holds two soldiers on one
    /// block, 4 is left side only, and 5 counts as free when a right-side team slides.
    /// </summary>
    public int[] CrossStatus = new int[36];


    #endregion



    
    
}
