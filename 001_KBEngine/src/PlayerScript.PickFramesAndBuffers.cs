/*
 * Part of the player MonoBehaviour that reads team lines off the 6x6 block grid, checks
 * AI-computed layouts against the board, places the pick highlight frame, and keeps the hero's
 * buff icons and per-skill state. fn_GetTeamSoldiers finds a team's line, which runs along a row
 * for even team indexes and along a column for odd ones; several skill methods build on it. Buff
 * icons sit in HeroBuffers packed from slot 0, with BufferCount as the next free slot, and the
 * seal, bind and promise skills add, renumber and remove them. AI results are stored by oID in
 * AddBlocksInfo and used once by ErrorCheck_BlocksResult, whose mismatch count OnGUI draws.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Player的Script
public partial class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// 传入队伍编号，返回该队伍角色的列表
    /// </summary>
    /// <param name="TeamNum">队伍的编号</param>
    /// <returns>将该队伍角色的列表返回</returns>
    public List<SoldierScript> fn_GetTeamSoldiers(int TeamNum)
    {
        List<SoldierScript> Teams = new List<SoldierScript>();  //准备一个List
        // Team parity picks the axis: an even index means the team lies along a row (shared
        // Coord_Y), an odd one along a column (shared Coord_X).
        bool teamHV = (TeamNum % 2 == 0); //hv判断
        // Only the first block holding a soldier of this team matters; it fixes the line, which is
        // then rescanned in grid order. If no block matches, the empty list is returned.
        for (int i = 0; i < 36; i++)    //遍历
        {
            BlockScript block = slfBlocks[i]; //取块
            SoldierScript sld = block.soldierScript;
            // The Unity bool test on sld is false both for a null reference and for a destroyed
            // component.
            if (sld && sld.Team_Index == TeamNum) //如果有角色，且队伍相同
            {
                if (teamHV) //hv判断是否是水平向的
                {
                    // For example, team 4 found at Coord_Y = 2 collects matching soldiers from
                    // Blocks[0..5, 2], left to right.
                    int Row = block.Coord_Y;    //取得该角色在团队中的此元素的ID
                    for (byte x = 0; x < 6; x++)    //从左往右遍历
                    {
                        SoldierScript sld_teammate = Blocks[(int)x, Row].soldierScript;
                        if (sld_teammate && sld_teammate.Team_Index == TeamNum) Teams.Add(sld_teammate);  //相同则加入List
                    }
                }
                else
                {

                    int Row = block.Coord_X; //取得该角色在团队中的竖直向此元素的ID
                    for (byte y = 0; y < 6; y++)    //从左往右遍历
                    {
                        SoldierScript sld_teammate = Blocks[Row, (int)y].soldierScript;
                        if (sld_teammate && sld_teammate.Team_Index == TeamNum) Teams.Add(sld_teammate);  //相同则加入List
                    }
                }
                // Stops after the first match so the line is collected once, not once per member
                // found.
                break;
            }
        }
        return Teams;   //返回该队伍角色的列表
    }



    /// <summary>
    /// AI用于反馈成功的交换兵结果
    /// </summary>
    /// <param name="oID">由我送交的计算操作oID</param>
    /// <param name="infos">AI反馈的结果信息，将存储起来</param>
    public void AddBlocksInfo(int oID, List<object> infos)
    {
        // A repeated oID only logs; the new result overwrites the old one.
        if (WD_BlocksResultData.ContainsKey(oID))
        {
            Debug.Log("oID重复：" + oID);
        }
        WD_BlocksResultData[oID] = infos;
    }

    /// <summary>
    /// 用于比对客户端当前兵位阵容和运算结果的兵阵是否符合
    /// </summary>
    /// <param name="oID">该次运算的oID</param>
    void ErrorCheck_BlocksResult(int oID)
    {
        // Any exception, such as a failed cast or a repeated blockID making Add throw, is reported
        // through UI.inst.AddTestText_Error, and the oID entry is then left in place.
        try
        {

            //如果该次oID结果在后端存储结果表中存在
            if (WD_BlocksResultData.ContainsKey(oID))
            {
                Dictionary<int, int> getList = new Dictionary<int, int>();  //计算结果sIDList

                // Each stored item is a dictionary with "blockID" and "soldierID" entries, which
                // build a blockID to soldierID map.
                foreach (Dictionary<string, object> item in WD_BlocksResultData[oID])
                {
                    getList.Add((int)item["blockID"], (int)item["soldierID"]);
                }
                for (int y = 0; y < 6; y++)
                {
                    string vs = "第" + y + "排：";
                    for (int x = 0; x < 6; x++)
                    {
                        // Block IDs are row-major, y * 6 + x; for example x = 2, y = 3 is block
                        // 20.
                        SoldierScript s = Blocks[x, y].soldierScript;

                        if (s)  //如果该块存在角色
                        {
                            // Only occupied blocks are checked, so a result that lists a soldier
                            // on a block that is empty on the board is not counted as an error.
                            if (getList.ContainsKey(y * 6 + x) && s.sID == getList[y * 6 + x])
                            {
                                vs += "  " + s.soldierType + s.sID + "  ";     //    如果数值相同，就字符正常处理
                            }
                            else
                            {
                                // ErrorCount only grows here; OnGUI shows it on screen while it is
                                // above zero.
                                ErrorCount++;
                                vs += "  错误: x " + x + "  sID:" + s.sID;    //不同则中断计算
                                Debug.LogWarning("Error 错误结果： 当前块：" + x + " " + y + " 战场兵" + s.sID + "  数据兵：" +
                                    (getList.ContainsKey(y * 6 + x) ? getList[y * 6 + x].ToString() : "None"));
                            }
                        }
                        else    //如果该块不存在角色
                        {
                            vs += "         ";    //空块，就不处理
                        }


                    }
                    Debug.Log(vs);
                }
                // Removing the entry means each stored result is checked once.
                WD_BlocksResultData.Remove(oID);
            }


        }
        catch (Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
    }


    //报错的输出
    void OnGUI()
    {
        // Draws a large red counter at the top left on every GUI pass once any layout mismatch has
        // been counted.
        if (ErrorCount > 0)
        {
            GUIStyle redText = new GUIStyle();
            redText.fontSize = 60;
            redText.normal.textColor = Color.red;
            GUI.color = Color.red;
            GUI.Label(new Rect(10, 30, 300, 200), "ERROR: " + ErrorCount, redText);
        }
    }

    #region 挑选效果框逻辑

    /// <summary>
    /// 初始化挑选框
    /// </summary>
    void fn_InitPickFrame()
    {
        // Caches the two child bars that later methods scale and move, so this must run before any
        // other pick frame method.
        PickFrame_Row = PickFrame.Find("PickFrame_Row");
        PickFrame_Column = PickFrame.Find("PickFrame_Column");
        // Mode 0 hides the frame without reading the block, so null is fine here.
        fn_SetPickFrameShow(0, null);
    }

    /// <summary>
    /// 设置框框的表现（能否移动、水平向6个（攻击对象），垂直向7个（冲锋、攻击、枪毙对象）攻击时显示面积不同）
    /// </summary>
    /// <param name="PickMode">表现方式 0：无   1：可移动或者射击的表现   2：射击的表现</param>
    /// <param name="Block">取块，参数为null时不考虑水平垂直向</param>
    /// 比如直接攻击esc: fn_SetPickFrameShow(2,Pick1Script）  点击team中兵块后UI指向该兵块并让其水平向或竖直向延长   
    /// 比如取消操作esc: PickFrame.gameObject.SetActive(false);      取消team中兵块后UI框收回缩小到原状
    public void fn_SetPickFrameShow(int PickMode, BlockScript Block)
    {
        //hv画面安全框，让ui部分的线条像两侧延展
        if (PickMode == 0)  //0是隐藏框框
        {
            // Mode 0 returns before Block is touched; modes 1 and 2 use Block and need it to be
            // non-null.
            fn_ChangeDragArrowColor(false);
            PickFrame.gameObject.SetActive(false);
            return;
        }

        fn_ChangeDragArrowColor(true);
        PickFrame.gameObject.SetActive(true);   //否则显示框框
        // The frame copies the block's world position and rotation, so the child offsets below are
        // in the block's local axes.
        PickFrame.position = Block.transform.position;  //将框的现实位置放在指定块上和角度
        PickFrame.eulerAngles = (Block.transform.eulerAngles);
        // Mode 1 puts both bars back to a single cell centred on the block.
        if (PickMode == 1)  //指向己方一块,缩放规模为1
        {
            PickFrame_Row.localScale = Vector3.one;
            PickFrame_Column.localScale = Vector3.one;
            PickFrame_Row.localPosition = Vector3.zero;
            PickFrame_Column.localPosition = Vector3.zero;
            return;
        }
        if (PickMode == 2)  //射击的框，缩放规模为6*1和1*7
        {
            PickFrame_Row.localScale = new Vector3(1, 1, 6);   //水平向6
            PickFrame_Column.localScale = new Vector3(1, 1, 7);    //竖直向7  （高度为0.1，几乎不用考虑）
            // The bars stretch to 6 and 7 cells along local z and are shifted so they cover the
            // whole row and column, not centred on the block: Coord_X = 0 gives an offset of +2.5,
            // Coord_X = 5 gives -2.5; Coord_Y = 0 gives -3.
            PickFrame_Row.localPosition = Vector3.right * (2.5f - Block.Coord_X);
            PickFrame_Column.localPosition = Vector3.forward * (Block.Coord_Y - 3f);
            // Any other mode value shows the frame on the block but leaves the bars as last set.
            return;
        }

    }

    /// <summary>
    /// 设置挑选框水平项或垂直向
    /// </summary>
    /// <param name="Pick2Block">2级框体数值的定位</param>
    /// <param name="TeamHV">水平或垂直向属性</param>
    /// <param name="TeamLenght">长度</param>
    /// <param name="PickIndex">index定位，表示该框最后的落点</param>
    public void fn_SetPickFrameShow_HV(BlockScript Pick2Block, bool TeamHV, int TeamLenght, int PickIndex)
    {
        PickFrame.gameObject.SetActive(true);   //直接显示框框
        ////将框的现实位置放在team最中间块上和角度
        PickFrame.position = Pick2Block.transform.position;
        PickFrame.eulerAngles = (Pick2Block.transform.eulerAngles);
        if (TeamHV) //水平向
        {
            // Shifts both bars so the strip of TeamLenght cells is centred on the team: TeamLenght
            // = 3 with PickIndex 0 gives +1, PickIndex 2 gives -1. The vertical case below uses
            // the opposite sign.
            PickFrame_Row.localPosition = PickFrame_Column.localPosition = Vector3.right * ((TeamLenght - 1) / 2f - PickIndex);    //定点
            // Both bars get the same length, one stretched along local z and the other along local
            // x.
            PickFrame_Row.localScale = new Vector3(1, 1, TeamLenght);
            PickFrame_Column.localScale = new Vector3(TeamLenght, 1, 1);
        }
        else
        {
            PickFrame_Column.localPosition = PickFrame_Row.localPosition = Vector3.forward * (PickIndex - (TeamLenght - 1) / 2f);    //定点
            PickFrame_Column.localScale = new Vector3(1, 1, TeamLenght);
            PickFrame_Row.localScale = new Vector3(TeamLenght, 1, 1);
        }

        fn_ChangeDragArrowColor(true);
    }

    /// <summary>
    /// 设置挑选框的显示位置，位置为射击的结果
    /// </summary>
    /// <param name="Pick1Block">发射方</param>
    /// <param name="Pick2Block">攻击目标的所在</param>
    void fn_SetPickFrameShow_PaoH(BlockScript Pick1Block, BlockScript Pick2Block)
    {
        fn_ChangeDragArrowColor(true);
        PickFrame.gameObject.SetActive(true);

        int teamID = Pick1Block.soldierScript.Team_Index;
        // As in fn_GetTeamSoldiers, the attacker's team parity picks the axis, and Coord_Y or
        // Coord_X picks the line.
        bool hv = teamID % 2 == 0;
        // 5 and 0 are starting values handed by reference to fn_GetTeamRange; whatever it leaves
        // in them sets the span used below.
        int LineCount = 5, LineSh = 0;

        //这里只向前计算即可
        if (hv)
        {
            fn_GetTeamRange(true, Pick1Block.Coord_Y, teamID, ref LineCount, ref LineSh);   //计数

        }
        else
        {
            fn_GetTeamRange(false, Pick1Block.Coord_X, teamID, ref LineCount, ref LineSh);   //计数
        }

        // The span is inclusive. For example, LineCount 2 and LineSh 4 give actCount 3 and pace 1,
        // so the frame covers three cells and is shifted back by one.
        int actCount = LineSh - LineCount + 1;
        float pace = (LineSh - LineCount) / 2f;

        PickFrame.eulerAngles = Pick2Block.transform.eulerAngles;

        if (hv) //如果2点sIndex是hv
        {
            // For a row team the frame is placed on oppBlocks at x = 5 - LineCount in the target's
            // row; LineCount 2 gives x = 3. For a column team it sits on the target block itself.
            PickFrame.position = oppBlocks[5 - LineCount, Pick2Block.Coord_Y].transform.position;  //找到兵头
            PickFrame_Row.localPosition = PickFrame_Column.localPosition = Vector3.right * -pace;
            PickFrame_Row.localScale = new Vector3(1, 1, actCount);
            PickFrame_Column.localScale = new Vector3(actCount, 1, 1);
        }
        else
        {
            PickFrame.position = Pick2Block.transform.position;      //找到兵头
            PickFrame_Row.localPosition = PickFrame_Column.localPosition = Vector3.forward * -pace;
            PickFrame_Row.localScale = new Vector3(actCount, 1, 1);
            PickFrame_Column.localScale = new Vector3(1, 1, actCount);
        }
    }
    #endregion

    #region Buffer的加入、移除、重置数次、全移除的逻辑
    public bool fn_TestLimitSoldierLV(SoldierScript soldier)
    {
        // True when the soldier's class, read as an int, is at or below SkillLimitSoldierLV.
        return ((int)soldier.soldierClass <= SkillLimitSoldierLV);
    }
    public void fn_AddBuffer(int BuffIndex, int InitNum)
    {
        try
        {
            // With a BufferCount above 3 the call does nothing, so at most four icons are placed,
            // in slots 0 to 3.
            if (BufferCount > 3)
                return;
            Transform buffer = Instantiate(MainScript.Ref_HeroBufferIcon);
            buffer.gameObject.SetActive(true);
            // A count of zero or less leaves the number child as it is in the template.
            if (InitNum > 0)
            {
                TextMesh textM = buffer.GetChild(0).GetComponent<TextMesh>();
                textM.gameObject.SetActive(true);
                textM.text = InitNum.ToString();
            }

            buffer.parent = HeroTrans;

            // The sign of each slot step depends on the object name. Player1's icons start at x =
            // -0.32 and step right, the other player's start at x = 0.32 and step left, one icon
            // width per slot; slot 2 with width 0.3 puts Player1's icon at x = 0.28.
            bool isP1 = name.Equals("Player1");
            Vector3 txtPos = isP1 ? new Vector3(-0.32f, 1.5f, -0.15f) : new Vector3(0.32f, 1.5f, 1.2f);
            float DXvalue = buffer.localScale.x * BufferCount * (isP1 ? 1 : -1);

            buffer.localPosition = txtPos + new Vector3(DXvalue, 0, 0);

            // The texture is the only mark of which buff an icon shows; fn_RemoveBuffer and
            // fn_SetBufferNum find icons by comparing it.
            buffer.GetComponent<MeshRenderer>().material.mainTexture = MainScript.BufferIcon[BuffIndex].texture;

            HeroBuffers[BufferCount] = buffer;
            BufferCount++;
        }
        catch (Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
    }
    public void fn_RemoveBuffer(int BuffIndex)
    {
        try
        {
            Debug.Log("移除buffID:" + BuffIndex);

            int RemovedIndex = -1;
            // Only the first icon with this buff's texture is removed; if none matches, nothing
            // changes.
            for (int i = 0; i < HeroBuffers.Length; i++)
            {
                if (HeroBuffers[i] != null && HeroBuffers[i].GetComponent<MeshRenderer>().material.mainTexture == MainScript.BufferIcon[BuffIndex].texture)
                {
                    Destroy(HeroBuffers[i].gameObject);  //移除且销毁该物体
                    HeroBuffers[i] = null;
                    BufferCount--;      //buffer计数器-1
                    RemovedIndex = i;

                    break;
                }
            }
            if (RemovedIndex == -1)
            {
                return;
            }
            // Moves every later icon down one slot and one icon width, so the slots stay packed
            // from 0 and BufferCount keeps pointing at the next free slot for fn_AddBuffer. It
            // stops at slot 3 or at the first empty slot.
            for (int j = RemovedIndex; j < HeroBuffers.Length; j++)
            {
                if (j + 1 >= 4 || !HeroBuffers[j + 1]) break;     //如果该角色已经无状态了，则退出
                Transform nextT = HeroBuffers[j + 1];
                nextT.localPosition += new Vector3(-nextT.localScale.x, 0, 0);
                HeroBuffers[j] = nextT;
                HeroBuffers[j + 1] = null;  //往右覆盖一位
            }
        }
        catch (Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
    }
    public void fn_SetBufferNum(int BuffIndex, int Num)
    {
        try
        {
            for (int i = 0; i < HeroBuffers.Length; i++)
            {
                // Only the first icon with a matching texture gets the new number. Any exception
                // is reported to the UI instead of thrown.
                if (HeroBuffers[i].GetComponent<MeshRenderer>().material.mainTexture == MainScript.BufferIcon[BuffIndex].texture)
                {
                    HeroBuffers[i].GetChild(0).GetComponent<TextMesh>().text = Num.ToString();
                    break;
                }
            }
        }
        catch (Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
    }
    public void fn_RemoveAllBuffer()
    {
        // Destroys every placed icon and sets the count to zero so the next fn_AddBuffer starts at
        // slot 0.
        for (int i = 0; i < HeroBuffers.Length; i++)
        {
            if (HeroBuffers[i] != null)
                Destroy(HeroBuffers[i].gameObject);
        }
        BufferCount = 0;
    }

    #endregion

    public void skl_CancelLockSlot()
    {
        // Returns the first three children of Barrack to the NORMAL display state.
        for (int i = 0; i < 3; i++)
        {
            BlockScript bs = Barrack.GetChild(i).GetComponent<BlockScript>();
            bs.fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
        }
    }

    /// <summary>
    /// 大衍，判断目标队伍是否已经被使用过弓兵技能
    /// </summary>
    /// <param name="TeamNum"></param>
    /// <returns></returns>
    public bool skl_FindUsedPowerBow(int TeamNum)
    {
        bool skl_Finded = false;
        //遍历大衍列表，寻找已使用的角色，如果有则不能应用弓兵技能
        for (int i = 0; i < PowerBowArray.Count; i++)
        {
            // Entries are unboxed to int before comparing, so the list must hold boxed ints.
            if ((int)PowerBowArray[i] == TeamNum)
            {
                skl_Finded = true;
                break;
            }
        }
        return skl_Finded;
    }
    /// <summary>
    /// 加入大衍列表(哪个队伍加入)
    /// </summary>
    /// <param name="TeamNum"></param>
    public void skl_AddToPowerBowArray(int TeamNum)
    {
        // Each team is boosted only once. Later calls for the same team return before skl_SuperBow
        // is called again on its soldiers.
        if (PowerBowArray.Contains(TeamNum)) return;
        PowerBowArray.Add(TeamNum);
        List<SoldierScript> lst = fn_GetTeamSoldiers(TeamNum);
        //回调函数修改弓兵技能的属性
        foreach (SoldierScript sld in lst)
        {
            sld.skl_SuperBow();
        }
    }

    #region 佬字结减血技能
    /// <summary>
    /// 佬字结调用，这个方法为单个角色卡技能施展的 skl_DecSoldierHp_Self方法 服务，佬字结减血技能状态锁存
    /// </summary>
    /// <param name="sID">需要锁定的角色ID，其Hp在技能影响下将不能大于HP下限</param>
    /// <param name="decHp">角色携带的HP值</param>
    public void fn_AddSave_Lao(int sID, int decHp)
    {
        // The first value stored for a sID is kept and later calls for it are ignored.
        if (DecHpDict_Lao.ContainsKey(sID))
        {
            return;
        }
        DecHpDict_Lao.Add(sID, decHp);
    }


    /// <summary>
    /// 佬字结状态 和 战斗启动前阵型检查 和 Sold部分调用  Sold中SetHp后掉用本方法，检查减血技能影响下的角色血量
    /// </summary>
    /// <param name="teamID">当前执行此判定的玩家队伍ID</param>
    public void Check_DecHp_Lao(int teamID)
    {
        // The weaken sound plays whenever any entry is stored, even if no soldier here is of
        // teamID.
        if (DecHpDict_Lao.Count == 0) { return; }
        MainScript.fn_PlayGlobalSound(MainScript.Sound_SkillWeaken);
        List<int> removeList = new List<int>();  //移除表
        foreach (KeyValuePair<int, int> item in DecHpDict_Lao)
        {
            if (SoldiersSets.ContainsKey(item.Key))  //该队伍包含该角色
            {
                SoldierScript CurSoldier = SoldiersSets[item.Key];
                if (CurSoldier.Team_Index == teamID)  //如果该角色在我方阵营，则应用减血技能
                {
                    // The change is first passed to fn_UpdateHP as stored minus current, then the
                    // HP is set directly. For example, a stored 4 with a current 7 reports -3 and
                    // leaves the soldier at 4.
                    CurSoldier.fn_UpdateHP(item.Value - CurSoldier.HitPoint, "");      //团结需要的特殊情况
                    CurSoldier.fn_SetHP(item.Value);
                    StartCoroutine(CurSoldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
                    // Keys are collected and removed after the loop, because removing from a
                    // Dictionary while enumerating it throws. Entries for other teams or soldiers
                    // not in SoldiersSets are kept.
                    removeList.Add(item.Key);
                }
            }
        }

        foreach (int key in removeList)
        {
            fn_RemoveDecHp_Lao(key);
        }
    }
    /// <summary>
    /// Sold部分调用 方法 当 一个已经符合（拥有佬字结同时满足   战前阵型检查的角色被杀或者移走）  减血设置的角色移除时，则 调用本方法
    /// 和  Check_DecHp_Lao 方法均有 。 SoldierScript 中 Kill方法使用
    /// </summary>
    /// <param name="sID">移除锁定减血的角色ID</param>
    public void fn_RemoveDecHp_Lao(int sID)
    {
        // Removing a sID that is not stored does nothing.
        if (DecHpDict_Lao.ContainsKey(sID))
        {
            DecHpDict_Lao.Remove(sID);
        }
    }
    /// <summary>
    /// 佬字结状态 起始阶段重置记录该减血的角色血量饿 sID
    /// </summary>
    public void fn_ResetDecHp_Lao()
    {
        // Replaces the dictionary instead of clearing it, dropping every stored HP value.
        DecHpDict_Lao = new Dictionary<int, int>();
    }
    #endregion


    /// <summary>
    /// 检查信城的违背誓言，如果进入交换操作要解除技能
    /// </summary>
    void Check_BreakPromise_XC(BlockScript Pick1Script)
    {
        // Only a soldier whose promise skill is active triggers the reset, and the sound then
        // plays once.
        if (Pick1Script.soldierScript.skl_GetUsing_XC())
        {
            for (int i = 0; i < LISTNUM_X; i++)
            {
                // Walks the soldier's whole line, the row for an even team and the column for an
                // odd one, and resets every soldier on it whatever its team.
                SoldierScript s_slf = Pick1Script.soldierScript.Team_Index % 2 == 0 ? Blocks[i, Pick1Script.Coord_Y].soldierScript : Blocks[Pick1Script.Coord_X, i].soldierScript;

                if (s_slf)
                {
                    s_slf.skl_Reset_XC();
                }
            }
            MainScript.fn_PlayGlobalSound(MainScript.Sound_SkillWeaken);
        }
    }

    #region 信城技能相关

    /// <summary>
    /// 我方角色是否解除了信城的诺言
    /// </summary>
    public bool skl_GetSetHeroXC { get { return skl_HeroIsUseXC; } set { skl_HeroIsUseXC = value; } }
    public int skl_GetSetXCRoundNum { get { return skl_XC_RoundNum; } set { skl_XC_RoundNum = value; } }
    /// <summary>
    /// 武将取消信城效果，表示玩家解除信城令技能
    /// </summary>
    public void skl_Cancel_XC()
    {
        // Clears both the flag and its round counter, and takes the promise icon off the hero.
        skl_HeroIsUseXC = false;
        skl_XC_RoundNum = 0;
        fn_RemoveBuffer(SkillIconID_XinCheng);
    }
    /// <summary>
    /// 武将处于信城状态时额外增加的AP值
    /// </summary>
    int skl_GetAddAP_XC_Hero()
    {
        // The promise state is worth exactly one extra AP while active.
        if (skl_HeroIsUseXC)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
    #endregion
    #region 一介技能相关



    public void fn_SetYiJieShareList(Dictionary<int, int> shareSoldiers)
    {
        // Keeps the caller's dictionary itself, so the later Clear and Remove calls also change
        // the dictionary that was passed in.
        skl_shareSoldiers = shareSoldiers;
        Debug.Log("fn_SetYiJieShareList  shareSoldiers:" + shareSoldiers.Count + "  skl_shareSoldiers:" + skl_shareSoldiers.Count);
    }
    /// <summary>
    /// 斗阵成型的时候，如果一、执法、唐门、虎啸被锁定，则将血量设置回4点（这一步只执行一次就行）
    /// </summary>
    public void fn_SetYiJieLastHp_TeamB()
    {
        //板子即（支持2级将军防御，4点即鼓舞上限）
        foreach (KeyValuePair<int, int> sValue in skl_shareSoldiers)
        {
            // Soldiers missing from SoldiersSets are skipped, and the list is cleared anyway, so
            // this runs once per stored list.
            if (SoldiersSets.ContainsKey(sValue.Key))
            {
                SoldierScript s = SoldiersSets[sValue.Key];
                s.fn_SetHP(skl_shareSoldiers[s.sID]);
            }
        }

        skl_shareSoldiers.Clear();
    }
    /// <summary>
    /// 掉血的计算权固定给A
    /// 最同步的同步步骤是，一介的角色先减，完成以后再 到星代A扣，扣的时候假如不算移除角色的情况，星代A将能显示正确的结果（否则此表角色会已经被移除）
    /// </summary>
    /// <param name="YJ_TeamNum">1代表A方，2代表B方，将AttackSoldier由相应的Team_Index决定</param>
    public void skl_YiJieShareHpShow(SoldierScript AttackSoldier, int YJ_TeamNum)  //计算权固定
    {
        Debug.Log("<color=#C62B1AFF>skl_SoldierShareHP_YJ</color>  sID:" + AttackSoldier.sID + "  YJ_TeamNum:" + YJ_TeamNum + "  skl_shareSoldiers:" + skl_shareSoldiers.Count + "  HitPoint:" + AttackSoldier.HitPoint);
        // A team number of 0 or an empty share list means no sharing.
        if (YJ_TeamNum == 0 || skl_shareSoldiers.Count == 0) return;
        List<SoldierScript> statusTeam = fn_GetTeamSoldiers(YJ_TeamNum);
        foreach (SoldierScript CurSoldier in statusTeam)    //遍历此队
        {
            Debug.Log("ContainsKey:" + skl_shareSoldiers.ContainsKey(CurSoldier.sID) + "  CurSoldier:" + CurSoldier);
            // Only the first soldier in the team's line that is in the share list is handled: it
            // moves toward the attacker, takes its stored HP and leaves the list, so each call
            // handles one soldier.
            if (CurSoldier && skl_shareSoldiers.ContainsKey(CurSoldier.sID))  //如果是此种状态
            {
                StartCoroutine(fn_SubSoldierMove(CurSoldier.transform, AttackSoldier.transform.position, 20f, true));
                CurSoldier.fn_SetHP(skl_shareSoldiers[CurSoldier.sID]);
                skl_shareSoldiers.Remove(CurSoldier.sID);
                return;
            }
        }
    }
    #endregion

    #region 镇摄技能相关
    /// <summary>
    /// 设置镇摄之力时Buffer的显示
    /// </summary>
    /// <param name="SealNum"></param>
    public void fn_SetSkillSealRound(int SealNum)
    {
        skl_SkillSealRound = SealNum;
        // A positive count adds the seal icon with that number; zero or less removes it.
        if (SealNum > 0)
        {
            fn_AddBuffer(SkillIconID_ZhenShe, SealNum);
        }
        else
        {
            fn_RemoveBuffer(SkillIconID_ZhenShe);
        }
    }
    /// <summary>
    /// 镇摄之力使用1次技能就自我减少buffer
    /// </summary>
    public void fn_SealRoundDec()
    {
        // The count never drops below zero; each use lowers the number on the icon.
        if (skl_SkillSealRound > 0)
        {
            skl_SkillSealRound--;
            fn_SetBufferNum(SkillIconID_ZhenShe, skl_SkillSealRound);
        }
    }
    /// <summary>
    /// 展示锁定镇摄状态时的界面显示
    /// </summary>
    public IEnumerator IE_ShowLock()
    {
        Rect_SealLock.gameObject.SetActive(true);
        float delay = 0;
        // delay grows by three times the frame time, so the panel takes about a third of a second
        // to shrink from 200x100 to 144x68 while fading in.
        while (delay < 1)
        {
            delay += Time.deltaTime * 3;
            if (delay > 1) delay = 1;
            Rect_SealLock.sizeDelta = Vector2.Lerp(new Vector2(200, 100), new Vector2(144, 68), delay);
            Color color = Color.white;
            color.a = delay;
            Rect_SealLock.GetComponent<Image>().color = color;
            yield return null;
        }
    }
    /// <summary>
    /// 解除锁定镇摄状态是的UI展示
    /// </summary>
    public IEnumerator IE_CancelLock()
    {
        // Does nothing if the lock panel is hidden; otherwise it waits one frame, plays the show
        // animation backwards and then hides the panel.
        if (Rect_SealLock.gameObject.activeSelf)
        {
            yield return null;
            float delay = 1;
            Debug.Log(delay);
            while (delay > 0)
            {
                delay -= Time.deltaTime * 3;
                if (delay < 0) delay = 0;
                Rect_SealLock.sizeDelta =
                    Vector2.Lerp(new Vector2(200, 100), new Vector2(144, 68), delay);
                Color color = Color.white;
                color.a = delay;
                Rect_SealLock.GetComponent<Image>().color = color;
                yield return null;
            }
            Rect_SealLock.gameObject.SetActive(false);
        }
    }
    #endregion

    #region 束缚技能相关
    public void fn_SetBindHero(int BindNum)
    {
        // Same pattern as the seal round count: positive adds the bind icon with its count,
        // otherwise the icon is removed.
        skl_BindHeroRound = BindNum;
        if (BindNum > 0)
        {
            fn_AddBuffer(SkillIconID_ShuFu, BindNum);
        }
        else
        {
            fn_RemoveBuffer(SkillIconID_ShuFu);
        }
    }
    /// <summary>
    /// 调用的是取反的结果，如果被束缚则返回false
    /// </summary>
    /// <returns>返回不是处于束缚状态的状态</returns>
    public bool fn_HeroNotBind()
    {
        // Only an exact zero counts as not bound.
        return skl_BindHeroRound == 0;
    }

    #endregion

    #region 人屠技能相关

    public void skl_OnRentu(int power)
    {
        //修改标记
        UsingRenTu = true;
        // The edge light coroutine gets 1 here and 0 in skl_CancelRenTu.
        StartCoroutine(IE_EdgeLightShow(1));

        RenTu_Pow = power;

        Panel_RenTu.gameObject.SetActive(true);
        // Shows the panel and draws the bars from the power value just set.
        Sub_SetRenTu();
    }

    void Sub_SetRenTu()
    {
        RectTransform rect1 = Panel_RenTu.Find("Block1").GetComponent<RectTransform>();
        RectTransform rect2 = Panel_RenTu.Find("Block2").GetComponent<RectTransform>();
        Text text1 = Panel_RenTu.Find("Text1").GetComponent<Text>();
        Text text2 = Panel_RenTu.Find("Text2").GetComponent<Text>();
        Image img1 = rect1.Find("Fill").GetComponent<Image>();
        Image img2 = rect2.Find("Fill").GetComponent<Image>();

        float totalWidth = img1.GetComponent<RectTransform>().sizeDelta.x;//198
        // Power fills two bars of RenTu_CellPow each. With a cell size of 20 and a power of 27,
        // bar 1 gets 20 and bar 2 gets 7.
        int portion1 = Mathf.Clamp(RenTu_Pow, 0, RenTu_CellPow);//0~20
        int portion2 = Mathf.Clamp(RenTu_Pow - RenTu_CellPow, 0, RenTu_CellPow);//0~20

        // Each bar's width is its share of one cell times the Fill image's width, so 7 of 20 gives
        // 35% of that width.
        rect1.sizeDelta = new Vector2((float)portion1 / RenTu_CellPow * totalWidth, rect1.sizeDelta.y);//0~198
        rect2.sizeDelta = new Vector2((float)portion2 / RenTu_CellPow * totalWidth, rect2.sizeDelta.y);

        // A full bar turns light blue; a bar that is not full stays white.
        img1.color = (portion1 < RenTu_CellPow) ? Color.white : new Color(0.47f, 0.65f, 1);
        img2.color = (portion2 < RenTu_CellPow) ? Color.white : new Color(0.47f, 0.65f, 1);

        text1.text = portion1.ToString();
        text2.text = portion2.ToString();
    }

    /// <summary>
    /// 计算人屠的计数器
    /// </summary>
    /// <param name="value">增加0-16</param>
    public void skl_RenTuPowerAdd(int value)
    {
        RenTu_Pow += value;
        // Power is capped at two full cells but not clamped at zero, so a negative value can push
        // it below zero.
        int MaxPower = 2 * RenTu_CellPow;
        if (RenTu_Pow > MaxPower)
            RenTu_Pow = MaxPower;
        Sub_SetRenTu();
    }

    /// <summary>
    /// 取消用人屠技能时，清理人屠数据
    /// </summary>
    public void skl_CancelRenTu()
    {
        // LastPower is zeroed too, so no leftover power carries over to the next use.
        RenTu_Pow = 0;
        LastPower = 0;
        //界面处理
        Panel_RenTu.gameObject.SetActive(false);
        //清掉状态
        UsingRenTu = false;
        StartCoroutine(IE_EdgeLightShow(0));

    }
    /// <summary>
    /// 当前调用的人屠技能发起兵种是否 够领悟力（存储时车兵值为0）、是否是ScriptBowman
    /// </summary>
    /// <returns></returns>
    bool fn_TestRenTu()
    {
        // Reads the soldier on PickBlock_1, so a block with a BlockScript and a soldier must be
        // picked first.
        SoldierScript CurSoldierScript = PickBlock_1.GetComponent<BlockScript>().soldierScript;
        //是否可使用人屠
        return UsingRenTu && (RenTu_Pow / RenTu_CellPow) >= CurSoldierScript.Team_ReadyTime && fn_TestLimitSoldierLV(CurSoldierScript);
    }

    #endregion



    void Awake_SetSkillUI()
    {
        //编号108_选中角色发射炮弹后右下角点击信息的文本框的更正
        Text_SkillConsume = SkillButtonScript.transform.GetChild(1).GetChild(0).GetComponent<Text>();

        // These components are found by child index, so reordering the children of BT_Power,
        // SkillButtonScript or BT_ConerR breaks the lookups.
        Rect_PowerBar = BT_Power.transform.GetChild(0).GetComponent<RectTransform>();
        Rect_AddPowerText = BT_Power.transform.GetChild(3).GetComponent<RectTransform>();
        Text_PowerCur = BT_Power.transform.GetChild(1).GetComponent<Text>();
        Text_PowerMax = BT_Power.transform.GetChild(2).GetComponent<Text>();

        Text_FreezeRound = BT_ConerR.transform.GetChild(0).GetComponent<Text>();
    }
    //点击貔貅SkillBT执行的方法
    //value来自冷却时间属性（常量部分，数值统一在 SkillBT 里面管理）
    /// <summary>
    /// 设置冷却时间
    /// </summary>
    /// <param name="value">一般为点击后应用到的animator.js中Skill_FreezeRound属性值（3）</param>
    public void fn_SetSkillCoolDown(int value)
    {
        //显示当前点击了技能按钮
        UnityEngine.Debug.Log(AVATAR.avatarName + " ------------------------fn_SetSkillCoolDown:----------  " + value);
        SkillFreezeRound = value;
        // Uses the text cached in Awake_SetSkillUI, which must run first.
        Text_FreezeRound.text = SkillFreezeRound.ToString();
    }
    //数值统一在 SkillBT 里面管理
    /// <summary>
    /// 设置SkillNum
    /// </summary>
    /// <param name="value">一般为选中/操作角色(战场上，攻击方)的SkillConsume、（添加貘影的数据传输流程）</param>
    public void fn_SetSkillNum(int value)//显示当前技能数值
    {
        UnityEngine.Debug.Log(AVATAR.avatarName + "  SetSkillNum:" + value);
        // Only stores the value; no UI text is updated here.
        SkillNum = value;
    }
}
