/*
 * Connects the Avatar entity's battle messages with the local battle scripts. The req methods send
 * player actions to the server through cellCall or baseCall, and the on and resp methods unpack
 * the server's replies and hand them to playerScript. The battle-state handlers drop a message
 * while UI.inst.startRelogin is set or playerScript is null. They then take the payload list from
 * its wrapper dictionary and either queue it with fn_AddBehavior under a string key or pass it to
 * a direct fn_ method. The soldier, team, hero, attack, skill and call-for-help requests also
 * record an operation type with AddOperateID after sending. The ladder and challenge result
 * handlers clear inBattle and isLoadedBattle and update BattleStatistics when it exists; otherwise
 * they keep a localized result line in initDnyInfoShowList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace KBEngine
{
    public partial class Avatar : GameObject
    {
        //服务器逻辑层回合结束
        public void roundEnd()
        {
            // Ends the local turn when the server signals it. The message is ignored during
            // relogin or before a player script is attached, which is the same guard the
            // battle-state handlers below use.
            if (UI.inst.startRelogin || playerScript == null)
            {
                return;
            }   

            Debug.Log("结束回合：" + this.avatarName + "  isSelfRound:" + this.isSelfRound);
            // isSelfRound still holds its old value while fn_PlayerRoundEnd runs, and the logged
            // value is also the old one; the flag is cleared only afterwards.
            playerScript.fn_PlayerRoundEnd();

            this.isSelfRound = false;
        }
        
        /// <summary>
        /// 回合开始时的补兵  和回合结束时移动后补兵信息  用于服务器历史士兵生命
        /// </summary>
        /// <param name="SOLDIERS_INFO_LIST"></param>
        public void battleSupply(Dictionary<string, object> SOLDIERS_INFO_LIST,int Start_End)
        {
            if (UI.inst.startRelogin || playerScript == null)
                return;

            // The server wraps the soldier array in a dictionary under "values". A missing key
            // throws KeyNotFoundException, and a payload of another type throws
            // InvalidCastException.
            List<object> SoldierList = (List<object>)SOLDIERS_INFO_LIST["values"];

            Debug.Log(">>>>>>收到回合补兵 avatarName:" + avatarName + "  Start_End：" + Start_End + "  startRelogin:" + UI.inst.startRelogin + "  Count:" + SoldierList.Count);
            // Start_End is reduced to a bool: only 1 maps to true, and 0, 2 or any other value
            // maps to false.
            playerScript.fn_SetBattleSupplySoldiers(SoldierList,Start_End==1);
        }

        public void reqSoldierMove(Int32 oID, Int32 sID, Int32 area, Int32 posID)
        {
            // Sends the move to the cell entity with a constant 1 appended after the four
            // arguments, then records a MoveSoldier operation. The server's result is handled
            // separately by the receiving handlers.
            Debug.Log("请求移动 reqSoldierMove： oID:" + oID + "  sID:" + sID);
            //若客户端按照服务器逻辑计算的结果和x轴偏移量相同，则可不发送
            cellCall("reqSoldierMove", new object[] { oID, sID, area, posID, 1 });
            // AddOperateID runs right after the call is queued, with no check of any reply, so the
            // operation is counted as soon as it is sent.
            AddOperateID(GameHardData.OperateType.MoveSoldier);
        }

        //交换位置
        public void reqSoldiersWarp(Int32 oID, Int32 sID1, Int32 sID2)
        {
            // Swaps two soldiers. Like the other move requests, it appends a trailing 1 and counts
            // as a MoveSoldier operation.
            cellCall("reqSoldiersWarp", new object[] { oID, sID1, sID2, 1 });
            AddOperateID(GameHardData.OperateType.MoveSoldier);
        }

        public void reqTeamMove(Int32 oID, Int32 teamID, Int32 offsetValue)
        {
            Debug.Log("请求小队移动  oID：" + oID + "  teamID:" + teamID + "  offsetValue:" + offsetValue);
            // offsetValue is passed through exactly as given, with the same trailing 1 as the
            // other move requests.
            cellCall("reqTeamMove", new object[] { oID, teamID, offsetValue, 1 });
            AddOperateID(GameHardData.OperateType.MoveSoldier);
        }
        //移动主将
        public void reqMoveHero(Int32 oID, Int32 offsetPos)
        {
            // Hero moves send only the offset and the trailing 1, and they are counted as
            // MoveSoldier like soldier moves.
            cellCall("reqMoveHero", new object[] { oID, offsetPos, 1 });
            AddOperateID(GameHardData.OperateType.MoveSoldier);
        }

        public void reqStartAttack(Int32 oID, Int32 pickID, Int32 destID)
        {
            Debug.Log("请求攻击 reqStartAttack oID:" + oID + "  pickID:" + pickID + "  destID:" + destID);
            // Unlike the move requests, the attack call carries no trailing 1, yet it is still
            // recorded as a MoveSoldier operation.
            cellCall("reqStartAttack", new object[] { oID, pickID, destID });
            AddOperateID(GameHardData.OperateType.MoveSoldier);
        }

        public void reqSkill(int oID, int para1, int para2, int para3, Vector2 pos1, Vector2 pos2)
        {
            Debug.Log("发送服务器技能数据： oID：" + oID + "  para1:" + para1 + " para2:" + para2 + " para3:" + para3 + " pos1:" + pos1 + " pos2:" + pos2);

            // Both Vector2 positions are sent as they are, next to the three integer parameters.
            // This is the only request here recorded as UseSkill.
            cellCall("reqSkill", new object[] { oID, para1, para2, para3, pos1, pos2 });
            AddOperateID(GameHardData.OperateType.UseSkill);
        }

        public void respSkill(int oID, int skillID, Dictionary<string, object> soldiersData, Dictionary<string, object> hpData, List<object> idList, Dictionary<string, object> ATTACK_SOLDIERS_LIST, Vector2 pos1, Vector2 pos2)
        {
            if (UI.inst.startRelogin || playerScript == null)
                return;

            // AIStatus is read from the entity's defined properties and unboxed as int, so the
            // property must hold a boxed int. A value of 0 opens the direct-execution path below.
            int AIStatus = (int)getDefinedProperty("AIStatus");
            Debug.Log("收到服务器技能数据：" + avatarName + "  oID:" + oID + "  skillID：" + skillID + "  pos1:" + pos1 + "  pos2:" + pos2 + "  AIStatus:" + AIStatus );
            
            List<object> list = (List<object>)soldiersData["values"];
            List<object> listHp = (List<object>)hpData["values"];
            Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> fightList = fn_RebuildFightList(ATTACK_SOLDIERS_LIST);
            // The order of this list is the payload layout shared by Exe_UseSkill and the UseSkill
            // behavior: oID, skillID, soldier values, hp values, idList, the rebuilt fight map,
            // and then the two positions.
            List<object> StatusList = new List<object>() { oID,skillID, list, listHp, idList, fightList ,pos1,pos2};

            //客户端
            if ( AIStatus == 0)
            {
                // The skill runs at once when AIStatus is 0 and either this avatar is the player,
                // or the skill is SuperFire and HeroID_Battle is 42 or 57. For example, a
                // non-player avatar with HeroID_Battle 57 casting SuperFire executes immediately;
                // every other case falls through to the behavior queue.
                if(this.isPlayer() || (skillID == (int)GameHardData.SkillType.SuperFire && (this.HeroID_Battle == 42 || this.HeroID_Battle == 57)) )
                {
                    //开始执行当前自己的使用技能回合
                    playerScript.Exe_UseSkill(StatusList);
                    // Returning here keeps the skill from also being queued as a UseSkill
                    // behavior.
                    return;
                }
            }
            //将逻辑加入的AI的容器中
            playerScript.fn_AddBehavior("UseSkill", StatusList);
        }

        public void onSoldierMove(Int32 oID, Int32 sID, Int32 area, Int32 pID)
        {
            if (UI.inst.startRelogin || playerScript == null)
                return;

            // An sID of -1 marks a failed move. The message is logged as an error and dropped, and
            // nothing is queued.
            if (sID == -1)
            {
                Debug.Log("<color=#FF0000FF>ERROR</color>  --  收到士兵移动信息出错： oID:" + oID);
                return;
            }

            Debug.Log(">>收到士兵移动信息： oID:" + oID + "  sID：" + sID + "  posID：" + pID);
            // Entries are queued in the order oID, sID, area, pID; this order is the payload
            // layout for the SoldierMove behavior.
            List<object> StatusList = new List<object>() { oID, sID ,area, pID };

            playerScript.fn_AddBehavior("SoldierMove", StatusList);
        }

        public void onSoldiersWarp(Int32 oID, Int32 sID1, Int32 sID2)
        {
            if (UI.inst.startRelogin || playerScript == null)
                return;

            // Only sID1 is tested against -1; sID2 is queued as received.
            if (sID1 == -1)
            {
                Debug.Log("<color=#FF0000FF>ERROR</color>  --  收到士兵交换信息出错： oID:" + oID);
                return;
            }

            Debug.Log(">>收到士兵交换信息： oID:" + oID + "  sID1：" + sID1 + "  sID2：" + sID2);
            List<object> StatusList = new List<object>() { oID, sID1, sID2 };

            playerScript.fn_AddBehavior("SoldiersWarp", StatusList);
        }

        public void onTeamMove(Int32 oID, Int32 teamID, Int32 offsetValue)
        {
            if (UI.inst.startRelogin || playerScript == null)
                return;

            // A teamID of -1 marks a failed team move, which is logged and not queued.
            if (teamID == -1)
            {
                Debug.Log("<color=#FF0000FF>ERROR</color>  --  收到小队移动信息出错： oID:" + oID);
                return;
            }

            Debug.Log(">>收到小队移动信息： oID:" + oID + "  teamID:" + teamID + "  offsetValue:" + offsetValue);
            List<object> StatusList = new List<object>() { oID, teamID, offsetValue };

            playerScript.fn_AddBehavior("TeamMove", StatusList);
        }

        public void onMoveHero(Int32 oID, Int32 offsetPos)
        {
            if (UI.inst.startRelogin || playerScript == null)
                return;

            // For hero moves the failure marker is an offset of 0 rather than -1, so a zero-step
            // move is never queued.
            if (offsetPos == 0)
            {
                Debug.Log("<color=#FF0000FF>ERROR</color>  --  收到移动主将信息出错： oID:" + oID);
                return;
            }

            Debug.Log(">>收到移动主将信息： oID:" + oID + "  offsetPos:" + offsetPos);
            List<object> StatusList = new List<object>() { oID, offsetPos };

            playerScript.fn_AddBehavior("MoveHero", StatusList);
        }

        /// <summary>
        /// Regroups the flat attack records into a map from mySoldierID to posY to a list of
        /// per-hit dictionaries holding oppSoldierID, myHpDec, oppHpDec, extend and baozhuDec.
        /// Every record must carry all six source keys as boxed ints, or the lookup or the cast
        /// throws.
        /// </summary>
        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> fn_RebuildFightList( Dictionary<string, object> ATTACK_SOLDIERS_LIST)
        {
            Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> allFight = new Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>>();
            List<object> fightList = (List<object>)ATTACK_SOLDIERS_LIST["values"];
            foreach (Dictionary<string, object> att in fightList)
            {
                int mySoldierID = (int)att["mySoldierID"];
                Dictionary<string, int> thisFight = new Dictionary<string, int>();
                thisFight.Add("oppSoldierID", (int)att["oppSoldierID"]);
                thisFight.Add("myHpDec", (int)att["myHpDec"]);
                thisFight.Add("oppHpDec", (int)att["oppHpDec"]);
                int extend = (int)att["extend"];
                string strExtend = extend.ToString();
                int baozhuDec = 0;
                // A two-digit positive extend packs two values: the tens digit becomes baozhuDec
                // and the units digit the new extend, so 35 gives baozhuDec 3 and extend 5.
                // Single-digit, zero, negative or three-digit values pass through unchanged with
                // baozhuDec 0.
                if (strExtend.Length == 2 && extend > 0)
                {
                    extend = int.Parse(strExtend.Substring(1, 1));
                    baozhuDec = int.Parse(strExtend.Substring(0, 1));
                }
                thisFight.Add("extend", extend);
                thisFight.Add("baozhuDec", baozhuDec);

                int attPosY = (int)att["posY"];

                // Hits by the same soldier at the same posY share one list, in arrival order. A
                // soldier or row seen for the first time gets its bucket created first.
                if (allFight.ContainsKey(mySoldierID))
                {
                    if (allFight[mySoldierID].ContainsKey(attPosY))
                        allFight[mySoldierID][attPosY].Add(thisFight);
                    else
                        allFight[mySoldierID].Add(attPosY, new List<Dictionary<string, int>>() { thisFight });
                }
                else
                {
                    allFight.Add(mySoldierID, new Dictionary<int, List<Dictionary<string, int>>>());

                    allFight[mySoldierID].Add(attPosY, new List<Dictionary<string, int>>() { thisFight });
                }
            }

            return allFight;
        }

        public void onStartAttack(Int32 oID, Int32 teamID, Int32 pickID, Int32 posID, Dictionary<string, object> ATTACK_SOLDIERS_LIST)
        {
            // This log runs before the relogin guard, so every attack message is logged, even one
            // that is then dropped.
            Debug.Log(">>收到攻击消息  oID：" + oID);
            if (UI.inst.startRelogin || playerScript == null)
                return;

            //number pickID , number destID , number mySoldierID,number oppSoldierID,number myHpDec,number oppHpDec,number posX
            Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> fightList = fn_RebuildFightList( ATTACK_SOLDIERS_LIST);

            // Payload order for the StartAttack behavior: oID, teamID, pickID, posID, then the
            // rebuilt fight map.
            List<object> StatusList = new List<object>() { oID, teamID, pickID, posID, fightList };
            playerScript.fn_AddBehavior("StartAttack", StatusList);

            // The rest of the method only logs. Each attacker is looked up first among this
            // player's soldiers and then among the opponent's, tagged with a prefix in that case,
            // and is skipped if found in neither. Each hit line names the opposing soldier's type
            // when the opponent holds that ID.
            foreach (var att in fightList)
            {
                Dictionary<int, SoldierScript> SoldierSets = playerScript.SoldiersSets;
                string strOpp = "";
                if (!SoldierSets.ContainsKey(att.Key) && playerScript.oppScript.SoldiersSets.ContainsKey(att.Key))
                {
                    SoldierSets = playerScript.oppScript.SoldiersSets;
                    strOpp = "内应 ";
                }
                if (SoldierSets.ContainsKey(att.Key))
                {
                    string strLog = strOpp + "--> " + SoldierSets[att.Key].soldierType + " " + att.Key;
                    foreach (var fight in att.Value)
                    {
                        Debug.Log(strLog + "  AttPosY: " + fight.Key);
                        foreach (Dictionary<string, int> dic in fight.Value)
                        {
                            string strLog2 = "---- ";
                            foreach (var di in dic)
                            {
                                if (di.Key.Equals("oppSoldierID"))
                                {
                                    if (playerScript.oppScript.SoldiersSets.ContainsKey(di.Value))
                                        strLog2 += playerScript.oppScript.SoldiersSets[di.Value].soldierType + "  ";
                                    else
                                        strLog2 += "  ";
                                }
                                else
                                {
                                    strLog2 += "  ";
                                }
                                strLog2 += di.Key + "  " + di.Value + "  ";
                            }
                            Debug.Log(strLog2);
                        }
                    }
                }
            }
        }

        //dwLargePlusAP  服务器提示信息  
        public void onUpdateAction_Show(Int32 value)
        {
            // Forwards the action-point value for display. This handler has no relogin or null
            // guard, so playerScript must already be set.
            playerScript.fn_AddAP_DnyShow(value);
        }

        /// <summary>
        /// 每回合 改变小队武将的等待数:1    每回合开始时   或  小队移动后  战斗结算后 
        /// </summary>
        /// <param name="TEAM_WAITTIMES_INFO"></param>
        public void changeTeamWaitTimes(Int32 oID, Dictionary<string, object> TEAM_WAITTIMES_INFO , List<object> AddHpJu)
        {
            if (UI.inst.startRelogin || playerScript == null)
                return;

            // The rows under "values" are forwarded as they are; reading each row is left to
            // fn_AddTeamTimeResult.
            List<object> ResultList = (List<object>)TEAM_WAITTIMES_INFO["values"];

            Debug.Log(avatarName  + "  changeTeamWaitTimes 改变等待数： oID:" + oID + "  listCount:" + ResultList.Count + "  AddHpJu:" + AddHpJu.Count);

            // oID, the wait-time rows and the AddHpJu list are handed over together in a single
            // call.
            playerScript.fn_AddTeamTimeResult(oID, ResultList, AddHpJu);
        }

        /// <summary>
        /// 对齐完毕后，客户端需要更新服务器的各项同步信息，本次同步具有及时性要求
        /// </summary>
        public void onAlignmentInfo(Int32 oID, Dictionary<string, object> SOLDIERS_HP_INFO_LIST, Dictionary<string, object> SOLDIERS_TEAM_INFO_LIST, Dictionary<string, object> NEW_TEAM_SOLDIERS_LIST)
        {
            if (UI.inst.startRelogin || playerScript == null)
                return;

            List<object> SoldierHPList = (List<object>)SOLDIERS_HP_INFO_LIST["values"];
            // The team info dictionary carries two separate arrays, "members" and "waitingTimes",
            // instead of a single "values" list.
            List<object> TeamMemberList = (List<object>)SOLDIERS_TEAM_INFO_LIST["members"];
            List<object> TeamWaitTime = (List<object>)SOLDIERS_TEAM_INFO_LIST["waitingTimes"];
            List<object> CrossSoldier = (List<object>)NEW_TEAM_SOLDIERS_LIST["values"];

            //客户端士兵的所有信息 key:id value:Hp ,team ,waitTime
            Dictionary<int, Dictionary<string, int>> AllSoldierInfo = new Dictionary<int, Dictionary<string, int>>();

           // Builds one entry per HP record, keyed by soldier id. A repeated id throws
           // ArgumentException from Dictionary.Add.
           foreach ( Dictionary<string,object> HP in SoldierHPList)
            {
                Dictionary<string, int> thisSoldier = new Dictionary<string, int>();
                int SoldierID = (int)HP["id"];

                thisSoldier.Add("hp", (int)HP["hp"]);
                thisSoldier.Add("maxHP", (int)HP["maxHP"]);

                // Joins the lists by linear search. The soldier's member row gives teamID, that
                // team's waiting-time row gives waitTime, and a cross row whose refID matches adds
                // crossID from newID. Example: soldier 7 in team 2, with waitingTimes 1 and a
                // cross row refID 7 newID 12, becomes hp, maxHP, teamID 2, waitTime 1, crossID 12.
                foreach (Dictionary<string, object> member in TeamMemberList)
                {
                    if(SoldierID== (int)member["id"])
                    {
                        int teamID = (int)member["teamID"];
                        // A soldier missing from the member list keeps only hp and maxHP. One
                        // whose team has no waiting-time row also gets no waitTime and no crossID.
                        thisSoldier.Add("teamID", teamID);
                        foreach (Dictionary<string, object> waitTime in TeamWaitTime)
                        {
                            // waitingTimes is unboxed before the team comparison, so every row
                            // scanned must hold an int there, even a row that does not match.
                            int waitingTimes = (int)waitTime["waitingTimes"];
                            if (teamID == (int)waitTime["teamID"])
                            {
                                thisSoldier.Add("waitTime", waitingTimes);

                                // With no cross rows the search is skipped; this break still ends
                                // the waiting-time loop for this soldier.
                                if (CrossSoldier.Count <= 0)
                                    break;

                                foreach(Dictionary<string, object> crossInfo in CrossSoldier)
                                {
                                    if (SoldierID == (int)crossInfo["refID"])
                                    {
                                        thisSoldier.Add("crossID", (int)crossInfo["newID"]);
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                        break;
                    }
                }

                AllSoldierInfo.Add(SoldierID, thisSoldier);
                
            }
            Debug.Log("onAlignmentInfo - oID:" + oID + "  PlayerName:" + avatarName + "  所有小组数" + TeamWaitTime.Count + "  hp成员数：" + SoldierHPList.Count + "  交叉成员数：" + CrossSoldier.Count + "  AllSoldierInfo.Count: " + AllSoldierInfo.Count + "  isDebugAlignment:" + isDebugAlignment);

            // Delivers the joined map. isDebugAlignment is cleared only after a non-empty result,
            // so an empty alignment leaves it set.
            playerScript.fn_AddOperateResult(oID, AllSoldierInfo);
            if (isDebugAlignment && AllSoldierInfo.Count > 0)
                isDebugAlignment = false;
        }

        /// <summary>
        /// 获取敌方士兵移动的位置和小队平均Hp
        /// </summary>
        /// <param name="Team_AverageHP"></param>
        public void oppFroutMoveResult(Int32 oID, Dictionary<string, object> Soldiers_PosID, Dictionary<string, object> Team_AverageHP)
        {
            if (UI.inst.startRelogin || playerScript == null)
                return;

            List<object> AllSoldierPosInfo = (List<object>)Soldiers_PosID["values"];
            List<object> Tream_AVHP = (List<object>)Team_AverageHP["values"];

            Dictionary<int, int> oppSoldiers = new Dictionary<int, int>();
            // Each opponent soldier id maps to its blockID, and below each team id maps to its
            // average hp. A repeated id in either list throws ArgumentException.
            foreach (Dictionary<string, object> PosInfo in AllSoldierPosInfo)
            {
                oppSoldiers.Add((int)PosInfo["soldierID"], (int)PosInfo["blockID"]);
            }

            Dictionary<int, int> AverageHP = new Dictionary<int, int>();

            foreach (Dictionary<string, object> Avhp in Tream_AVHP)
            {
                AverageHP.Add((int)Avhp["id"],(int)Avhp["hp"]);
            }

            Debug.Log("oppFroutMoveResult： oID:" + oID + "  Name:" + avatarName + "  AllSoldierPosInfo:" + oppSoldiers.Count + "  Team_AverageHP:" + AverageHP.Count);
            // Both maps go to the player script together with oID in a single call.
            playerScript.fn_AddOrderData_AverageHP(oID, oppSoldiers, AverageHP);
        }

        //宝珠点击
        public void onResetBaoZhu(int equipID,int DefValue)
        {
            Debug.Log(avatarName + "<color=#D66923FF> 复位宝珠值："  + "</color>  equipID:" + equipID + "  宝珠值："+DefValue);

            // Adds DefValue to BaoZhuList only when it differs from the current BaoZhuHp and is
            // not already listed, then makes it current. Example: with BaoZhuHp 3, DefValue 5 is
            // appended; a second call with 5 appends nothing because 5 is now current.
            if (DefValue != BaoZhuHp && !BaoZhuList.Contains(DefValue) )
            {
                BaoZhuList.Add(DefValue);
            }

            BaoZhuHp = DefValue;
        }

        public void reqBattleTalk(int talkID)
        {
            Debug.Log("reqBattleTalk:  me:" + World.self.me + "  avatarID:" + id);

            // The request is sent only while World.self.me is set; otherwise only the log line
            // remains.
            if(World.self.me != null)
            {
                cellCall("reqBattleTalk", new object[] { talkID });
            }
        }

        public void onBattleTalk(int talkID)
        {
            // Returns only when a player script exists whose AVATAR is null. With no player script
            // at all, the talk is still shown.
            if (playerScript && playerScript.AVATAR == null)
                return;

            Debug.Log("onBattleTalk:  " + avatarName + "  inBattle:" + inBattle + "  avatarID:" + id );
            
            // The talk is always shown through Player1's TalkScript: as this side's line when this
            // avatar is player A, and as the opponent's line otherwise.
            if (isPlayerA())
                MainManager.self.Player1.TalkScript.exe_ShowTalk_Me(talkID);
            else
                MainManager.self.Player1.TalkScript.fn_ShowTalk_Opp(talkID);
        }

        //战斗结束后关闭NPC   0：自己关闭  1：同时关闭   2关闭超时1s 关闭
        public void reqExitBattle(int num = 1)
        {
            Debug.Log("请求退出  inWorld:"+inWorld + "  num:"+num);
            // Nothing is sent while inWorld is false. num 2 sends the exit request twice, while 0,
            // 1 or any other value sends it once.
            if (inWorld)
            {
                cellCall("reqExitBattle");
                if (num == 2)
                    cellCall("reqExitBattle");
            }
        }

        void fn_SetCurHeroStaminaHp(int stamina, int Hp)
        {
            // Overwrites the Stamina and HeroHp entries of the dictionary that fn_GetListInfo_Hero
            // returns for CurHeroID_Base.
            Dictionary<string, int> heroInfo = fn_GetListInfo_Hero(CurHeroID_Base);
            heroInfo["Stamina"] = stamina;
            heroInfo["HeroHp"] = Hp;
        }

        /// <summary>
        /// 获取英雄的移动范围
        /// </summary>
        /// <param name="HeroID"></param>
        /// <returns></returns>
        public int fn_GetFarMoveNum(int HeroID)
        {
            // Reads the hero's ability dictionary and takes the entry named by
            // GetAbilityName_ByType for MOVE_DISTANCE. A missing entry throws
            // KeyNotFoundException.
            Dictionary<string, int> heroInfo = GetHeroInfoDict(HeroID);
            int FarNum = heroInfo[GetAbilityName_ByType((int)GameHardData.AbilityType.MOVE_DISTANCE)];       //移动距离
            return FarNum;
        }

        public void reqUseBarrackSpare()
        {
            Debug.Log("reqUseBarrackSpare");

            // Sends the request with no arguments; the result comes back through
            // respUseBarrackSpare.
            cellCall("reqUseBarrackSpare");
        }

        //类型不是玩家不需要使用
        public void respUseBarrackSpare(int errorCode,int SpareType)
        {
            // Only errorCode 0 counts as success. The small text is skipped when no player script
            // is attached, and errors are only logged.
            if (errorCode == 0)
            {
                Debug.Log("成功调用后备兵：" + SpareType);

                //改变UI显示
                if (playerScript)
                {
                    //文字效果改变
                    playerScript.shell_ShowSmallText("Spare", SpareType);
                }
            }
            else
            {
                Debug.Log("respUseBarrackSpare: Error " + errorCode);
            }
                
        }

        public void reqCallForHelp(int oID, int posX)
        {
            // Clears the current active selection before the request is sent.
            playerScript.fn_CancelActive();

            Debug.Log("reqCallForHelp oID:" + oID + "  posX:" + posX);

            cellCall("reqCallForHelp", new object[] { oID, posX });
            AddOperateID(GameHardData.OperateType.MoveSoldier);
        }

        public bool fn_isRobot()
        {
            // The property must be boxed as a byte for this unboxing to succeed, and only the
            // value 1 means robot.
            byte isRobot = (byte)getDefinedProperty("isRobot");
            return isRobot == 1;
        }

        /// <summary>
        /// 请求新的援助士兵队伍
        /// </summary>
        public void respCallForHelp(Int32 oID, Dictionary<string, object> SOLDIERS_INFO_LIST)
        {
            if (UI.inst.startRelogin || playerScript == null)
                    return;

            List<object> list = (List<object>)SOLDIERS_INFO_LIST["values"];
            // An empty soldier list is the failure case: it is logged, fn_CheckActiveAll is
            // called, and nothing is queued.
            if (list.Count == 0)
            {
                Debug.Log("<color=#FF0000FF>ERROR</color>  --  呼救出错： oID:" + oID);
                playerScript.fn_CheckActiveAll();
                return;
            }

            Debug.Log(">>收到求救信息： oID:" + oID);
            List<object> StatusList = new List<object>() { oID, list };
            playerScript.fn_AddBehavior("CallForHelp", StatusList);
        }

        //胜负结算
        public void onLadderBattleResult(int lose_win,int addExp, int newLv,int reason, int stamina, int Hp)
        {
            Debug.Log("============收到战后经验结算：  lose_win:" + lose_win + "  reason:" + reason + "  addExp:" + addExp + "  newLv:" + newLv + "  stamina:"+stamina + "  Hp：" + Hp);
            
            // Both battle flags are cleared first, whether or not the statistics screen exists.
            inBattle = false;
            isLoadedBattle = false;

            if (BattleStatistics.self)
            {
                // Deltas are taken against the stored hero values: stored stamina 50 and a
                // reported 45 pass -5, and the same goes for Hp.
                Dictionary<string, int> heroInfo = fn_GetListInfo_Hero(CurHeroID_Base);
                int oldStamina = heroInfo["Stamina"];
                int oldHp = heroInfo["HeroHp"];
                BattleStatistics.self.fn_SetParament_StaminaHP(stamina - oldStamina, Hp - oldHp);

                //设置经验值
                fn_SetExp(addExp, newLv);
                
                // A Normal end only sets WinPlayer, to the opponent when lose_win is 0 and to this
                // player otherwise, and calls no game end here. HeroDie goes through the shared
                // result panel. ExitBattle ends the game after 1.5 with the side chosen by
                // lose_win.
                if (reason == (int)GameHardData.ResultType.Normal)    //正常结束战斗
                {
                    playerScript.MainScript.WinPlayer = (lose_win == 0) ? playerScript.oppScript : playerScript;
                }
                else if (reason == (int)GameHardData.ResultType.HeroDie)      //一方主将死亡
                {
                    fn_ShowBattleResultPanel(lose_win);
                }
                else if (reason == (int)GameHardData.ResultType.ExitBattle)     //一方退出战斗 
                {
                    //1 代表赢
                    if (lose_win == 1)
                    {
                        Debug.Log(this.avatarName + "  胜利  对手下线了!");

                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OppLeave"), (int)GameHardData.InfoType.WARM);

                        //对手聊天时下线
                        playerScript.TalkScript.fn_ShowTalk_Opp(-1);

                        playerScript.MainScript.fn_GameEnd(playerScript , 1.5f);
                    }
                    else
                    {
                        playerScript.MainScript.fn_GameEnd(playerScript.oppScript, 1.5f);
                    }
                }
            }
            else if (reason == (int)GameHardData.ResultType.ExitBattle)
            {
                // Without a statistics screen, only an exit result is kept, as localized win or
                // lose text in initDnyInfoShowList; other reasons leave nothing behind.
                string contentStr = (lose_win == 1) ? "IDS_DNYINFO_LastBattleWin" : "IDS_DNYINFO_LastBattleLose";
                Debug.Log(this.avatarName + "  " + contentStr);
                initDnyInfoShowList.Add( Localization.Get(contentStr));
            }
        }

        void fn_SetExp(int addExp, int newLv)
        {
            Dictionary<string, int> heroInfo = fn_GetListInfo_Hero(CurHeroID_Base);

            int oldExp = heroInfo["Exp"];
            int oldLV = heroInfo["Level"];
            // Experience wraps at 100: an old value of 80 plus 30 gives 10.
            int nowExp = (oldExp + addExp) % 100;

            // At the same level, the old and new experience are passed. On a level change, 100 is
            // passed as the first fill target together with the wrapped remainder and the new
            // level, and LevelUpInfo stores the base hero, the old level, the new level and a
            // trailing 1.
            if(newLv - oldLV == 0)
            {
                Debug.Log("增加经验值：  oldExp:" + oldExp + "  newExp:" + nowExp + "  oldLV:" + oldLV + "  newLv:" + newLv + "  addExp:" + addExp + "  CurHeroID:" + CurHeroID_Base);
                BattleStatistics.self.fn_SetExpParament(oldExp, nowExp, oldLV);
            }
            else
            {
                Debug.Log("增加经验值升级：  oldExp:" + oldExp + "  newExp:" + nowExp + "  oldLV:" + oldLV + "  newLv:" + newLv + "  addExp:" + addExp + "  CurHeroID:" + CurHeroID_Base);

                LevelUpInfo = new int[4] { CurHeroID_Base, oldLV, newLv, 1 };
                BattleStatistics.self.fn_SetExpParament(oldExp, 100, oldLV, nowExp, newLv);
            }
        }

        //胜负结算--好友挑战
        public void onFreeChallengeBattleResult(int lose_win, int reason)
        {
            Debug.Log("============收到好友挑战结算：  lose_win:" + lose_win + "  reason:" + reason );

            // Friend challenges skip experience, so addExp and newLv keep their default 0.
            Sub_ChallengeBattleResult(lose_win, reason, true);
        }

        public int fn_GetResetCopperAward1V1()
        {
            // Read-and-clear: a second call returns 0 until onChallengeBattleResult stores a new
            // award.
            int data = CopperAward1V1;
            CopperAward1V1 = 0;
            return data;
        }
        //胜负结算--1v1挑战
        public void onChallengeBattleResult(int lose_win, int addExp, int newLv, int reason,int copper)
        {
            Debug.Log("============收到1V1挑战结算：  lose_win:" + lose_win + "  reason:" + reason + "  addExp:" + addExp + "  newLv:" + newLv + "  copper:" + copper);
            
            // The copper is stored before the shared handler runs, so a later
            // fn_GetResetCopperAward1V1 call can return it.
            CopperAward1V1 = copper;
            Sub_ChallengeBattleResult(lose_win, reason, false, addExp, newLv);
        }

        /// <summary>
        /// Shared end handling for friend and 1v1 challenges. Unlike the ladder handler it has no
        /// Normal branch, and on an opponent exit only a win (lose_win 1) reacts, by showing the
        /// result panel as a win.
        /// </summary>
        void Sub_ChallengeBattleResult(int lose_win, int reason, bool isFriend = true, int addExp = 0, int newLv = 0)
        {
            inBattle = false;
            isLoadedBattle = false;

            if (BattleStatistics.self)
            {
                //设置经验值
                if(!isFriend)
                    fn_SetExp(addExp,newLv);

                if (reason == (int)GameHardData.ResultType.HeroDie)      //一方主将死亡
                {
                    fn_ShowBattleResultPanel(lose_win);
                }
                else if (reason == (int)GameHardData.ResultType.ExitBattle)     //一方退出战斗 
                {
                    if (lose_win == 1)
                    {
                        Debug.Log(this.avatarName + "  胜利  对手下线了!");

                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OppLeave"), (int)GameHardData.InfoType.WARM);
                        //对手聊天时下线
                        playerScript.TalkScript.fn_ShowTalk_Opp(-1);
                        
                        fn_ShowBattleResultPanel(1);
                    }
                }
            }
            else if (reason == (int)GameHardData.ResultType.ExitBattle)
            {
                string contentStr = (lose_win == 1) ? "IDS_DNYINFO_LastBattleWin" : "IDS_DNYINFO_LastBattleLose";
                Debug.Log(this.avatarName + "  " + contentStr);
                initDnyInfoShowList.Add(Localization.Get(contentStr));
            }
        }

        public void fn_ShowBattleResultPanel(int lose_win)
        {
            // lose_win 0 passes the opponent's script to fn_GameEnd with 1; any other value passes
            // this player's script with 1.5.
            if (lose_win == 0)
            {
                Debug.Log(this.avatarName + "  战败");
                playerScript.MainScript.fn_GameEnd(playerScript.oppScript,1f);
            }
            else
            {
                Debug.Log(this.avatarName + "  胜利");
                playerScript.MainScript.fn_GameEnd(playerScript , 1.5f);
            }
        }

        /// <summary>
        /// 服务器判定当前玩家战败，并发回战败信息	用于观看模式快速退出
        /// </summary>
        /// <param name="reason"></param>
        //剧情战斗用怪物退出
        public void onBattleLose(Int32 reason)
        {
            // Acts only in watch mode and only for a reason other than Normal.
            if (!World.self.isWatchMode || reason == (int)GameHardData.ResultType.Normal)
            {
                return;
            }

            Debug.Log("onBattleLose  战败者：" + avatarName + "  this.id:" + id + "  reason:" + reason);

            if (playerScript && playerScript.MainScript)
            {
                // Ends the game by passing the opponent's script to fn_GameEnd, with no delay
                // argument.
                playerScript.MainScript.fn_GameEnd(playerScript.oppScript);
            }      
        }

        public void reqBattleWatch(ulong dbid)
        {
            Debug.Log("reqBattleWatch:" + dbid);
            // Sent through baseCall to the base entity; every other request in this class goes
            // through cellCall.
            baseCall("reqBattleWatch", new object[] { dbid });
        }

        public void respBattleWatch(ulong dbid, int errorCode)
        {
            Debug.Log("respBattleWatch  dbid:" + dbid + "  errorCode:" + errorCode);

            // Succeed needs no action, and Watching opens the waiting view. Every other code
            // cancels the watch and shows a notice: code 2 uses the not-online text, and 3 or 5
            // use the busy text.
            switch (errorCode)
            {
                case (int)GameHardData.BattleWatchOperate.Succeed:
                    break;
                case (int)GameHardData.BattleWatchOperate.Watching:
                    UI_ShowMode.self.fn_OpenWaitWatch();
                    break;
                default:
                    string str = "";
                    if (errorCode == 2)
                        str = "IDS_DNYINFO_NotOnLine";
                    else if (errorCode == 3 || errorCode == 5)
                        str = "IDS_DNYINFO_PlayerBusy";
                    UI_ShowMode.self.Click_CancelWatchBattle();
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get(str), (int)GameHardData.InfoType.WARM);
                    break;
            }
        }

        public void reqApplaudForPlayer(int contestantID)
        {
            Debug.Log("reqApplaudForPlayer " + avatarName + " 为" + contestantID + "鼓掌");

            cellCall("reqApplaudForPlayer", new object[] { contestantID });
        }

        public void onApplaudForPlayer(int contestantID)
        {
            Debug.Log("onApplaudForPlayer 收到 " + avatarName + " 为" + contestantID + "的掌声");

            Avatar PlayerA = UI.inst.playerA();
            Avatar PlayerB = UI.inst.playerB();

            // The "xxx" placeholder in the localized applause text is replaced with this avatar's
            // name.
            string str = Localization.Get("IDS_BATTLE_GuZhang").Replace("xxx",avatarName);
            // Player A is credited whenever its script exists; player B only when its script
            // exists and watch mode is on.
            if ( contestantID == PlayerA.id && PlayerA.playerScript)
            {
                PlayerA.playerScript.fn_AddShowDny_GuZhang(str);
            }
            else if (contestantID == PlayerB.id && PlayerB.playerScript && World.self.isWatchMode)
            {
                PlayerB.playerScript.fn_AddShowDny_GuZhang(str);
            }
        }

        public void onClientKickOff(int reason)
        {
            // Only the EarlyLogIn reason shows a notice; any other reason is ignored here.
            if(reason == (int)GameHardData.ClientKickOff.EarlyLogIn)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_EarlyLogIn"), (int)GameHardData.InfoType.WARM);
            }
        }
    }
}
