/*
 * Carries one of the player's soldiers onto an opponent block. During picking, reset highlights
 * eligible own soldiers, and a successful first pick highlights target rows in the mirrored
 * opponent column. Release sends the soldier's sID and the packed target position. When the server
 * answers, fn_SkillOut moves the soldier to a new team and animates a crane that flies in, lifts
 * the soldier along an arc to the target and flies off, and then it runs the team attack with
 * FightList. The crane is created once and kept hidden between uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class F_WeiYiGong : HeroClass.Skill_Base
{
    /// <summary>
    /// He is the crane root that moves; HeChild is its first child, which holds the animation,
    /// carries the soldier and is scaled by height.
    /// </summary>
    Transform He, HeChild;
    Animation Anim;
    float FlySpeed = 5;
    public override void fn_Init()
    {        
        if (He == null) fn_InitHe();
    }
    void fn_InitHe()
    {
        He = Instantiate(playerScript.MainScript.Crane);
        // Starts ten units behind the player along its facing and stays inactive until a flight
        // begins.
        He.position = PlayerTrans.forward * -10;
        He.eulerAngles = PlayerTrans.eulerAngles;
        HeChild = He.GetChild(0);
        Anim = HeChild.GetComponent<Animation>();
        Anim["Fly"].speed = 0.5f;
        He.gameObject.SetActive(false);
    }
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowSoldiersMyPos();
        // Clears the first-pick flag so an earlier selection cannot be sent.
        isPick1DownSuccess = false;
        BackupPickTrans = null;
    }    
    void fn_ShowSoldiersMyPos()
    {
        for (byte X = 0; X < LISTNUM_X; X++)
        {
            for (byte Y = 0; Y < LISTNUM_Y; Y++)
            {
                SoldierScript CheckScript = Blocks[X, Y].soldierScript;
                if (CheckScript && playerScript.fn_isInHeroRange(X) && playerScript.fn_TestLimitSoldierLV(CheckScript) && CheckScript.Team_Index == 0 && CheckScript.fn_Not_FCT() && CheckScript.OrgSoldierType!= SoldierScript.SoldierType.PAO)
                    Blocks[X, Y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
            }
        }
    }
    void fn_ShowLineSoldier_Opp()
    {
        // Lower HP reaches more rows: HitPoint 1 gives 3 and highlights rows 0 to 3, while
        // HitPoint 4 or more gives 0 and highlights only row 0.
        int LinkSoldierNum = 4 - Mathf.Clamp(PickBlock1_Script.soldierScript.HitPoint, 1, 4);
        for (int Y = 0; Y <= LinkSoldierNum; Y++)
        {
            oppBlocks[5 - PickBlock1_Script.Coord_X, Y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
        }
    }
    public override void fn_SkillMode_PickDown()
    {
        if (playerScript.fn_IsBlockPickable(PickBlock1_Script, true))
        {
            isPick1DownSuccess = true;
            playerScript.fn_ClearBlocksShow(1);
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
            fn_ShowLineSoldier_Opp();
        }
    }
    public override void fn_SkillMode_Drag()
    {
        // Reacts only when the hovered transform changes; BackupPickTrans holds the last one.
        if (Pick_2 != BackupPickTrans)
        {
            if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
                playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
            else
                playerScript.fn_SetPickFrameShow(0, null);            
        }
        BackupPickTrans = Pick_2;
    }
    public override void fn_isSkillUseable()
    {
        if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2) SEND_SERVER();
        else fn_SkillMode_Reset();
    }    
    IEnumerator fn_SoldierFly(BlockScript CurBlock,BlockScript DestBlock)
    {
        He.gameObject.SetActive(true);
        Anim.Play();
        // The crane flies lower the farther the block is from z = 0: |z| = 5 gives (11 - 5) / 10 *
        // 3 = 1.8.
        float He_Height = (11 - Mathf.Abs(CurBlock.transform.position.z)) / 10 * 3;
        He.position = new Vector3(CurBlock.transform.position.x, He_Height, PlayerTrans.forward.z * -10);
        Vector3 TakePos = CurBlock.transform.position + Vector3.up - Vector3.forward * 0.2f;
        while (Vector3.Distance(He.position,TakePos) > 0.001f)
        {
            He.position = Vector3.MoveTowards(He.position, TakePos, Time.deltaTime * FlySpeed);
            fn_ChangeHeSize();
            yield return null;
        }
        Transform CurSoldier = CurBlock.soldierScript.transform;
        Transform SoldierOrgParent = CurSoldier.parent;
        // Parenting the soldier to the crane's child makes it follow and scale with the crane; the
        // old parent is kept so it can be restored.
        CurSoldier.parent = He.GetChild(0);
        SoldierScript CatchUpdateScript = CurSoldier.GetComponent<SoldierScript>();
        if (CatchUpdateScript.soldierType == SoldierScript.SoldierType.GONG) CatchUpdateScript.fn_SoldierTypeNormal();
        Vector3 DestPos = DestBlock.transform.position + Vector3.up + DestBlock.transform.forward * 0.4f;
        Vector3 InitPos = He.position;
        float InitDistance = Vector3.Distance(He.position, DestPos);
        float CurDistance = InitDistance;
        // CurDistance drops by FlySpeed per second. On the last frame it may go negative, and Lerp
        // and the clamp then give the exact destination at height 1.
        while (CurDistance > 0.001f)
        {
            CurDistance -= Time.deltaTime * FlySpeed;
            float ratio = CurDistance / InitDistance;
            Vector3 CurPos = Vector3.Lerp(InitPos, DestPos, 1 - ratio);
            // The arc factor rises from 0 to 1 over the first 30% of travel, stays at 1 in the
            // middle and falls back to 0 over the last 30%. With InitDistance 10, halfway gives y
            // = 1 + 1 * 5 * 0.2 = 2.
            if (ratio < 0.7f) ratio = Mathf.Clamp(ratio,0,0.3f) / 0.3f;
            else ratio = (1 - ratio) / 0.3f;
            CurPos.y = 1 + ratio * (InitDistance - CurDistance) * 0.2f;
            He.position = CurPos;            
            fn_ChangeHeSize();
            yield return null;
        }        
        CurSoldier.parent = SoldierOrgParent;
        // Resets the scale that the crane's child applied during the carry.
        CurSoldier.localScale = Vector3.one;        
        // The fly-out is not awaited; the caller continues after 0.6 s, so the attack can start
        // while the crane leaves.
        StartCoroutine(fn_FlyOut(DestBlock.transform));
        yield return new WaitForSeconds(0.6f);
    }
    IEnumerator fn_FlyOut(Transform DestTrans)
    {    
        Vector3 OutPos = new Vector3(DestTrans.position.x, 2, playerScript.oppScript.transform.forward.z * -10);
        while (Vector3.Distance(He.position, OutPos) > 0.001f)
        {
            He.position = Vector3.MoveTowards(He.position, OutPos, Time.deltaTime * FlySpeed);
            fn_ChangeHeSize();
            yield return null;
        }        
        Anim.Stop();        
        He.gameObject.SetActive(false);
    }
    void fn_ChangeHeSize()
    {
        // Height 1 gives scale 1; height 2 gives 1.5.
        float Scale = 0.5f + He.position.y * 0.5f;
        HeChild.localScale = Vector3.one * Scale;
    }
    public override void SetParament_Server()
    {
        Para1 = PickBlock1_Script.soldierScript.sID;
        // Packs the target block as Y * 6 + X: X 2 and Y 1 give 8.
        Para2 = PickBlock2_Script.Coord_Y * 6 + PickBlock2_Script.Coord_X;
    }
    
    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        Debug.Log(" sID idList[0]:" + idList[0] + "  posID idList[1]:" + idList[1] +" NewTeam idList[2]:"+idList[2]+ "  FightList.count:" + FightList.Count);
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillTweet);
        // idList holds the soldier id, the packed position and the new team index, in that order.
        int sID = (int)idList[0];
        // Nothing happens on this side unless the soldier is in this player's own set.
        if (playerScript.SoldiersSets.ContainsKey(sID))
        {            
            int posID = (int)idList[1];
            int Oppteam = (int)idList[2];
            SoldierScript soldierScript = playerScript.SoldiersSets[sID];
            soldierScript.Team_Index = Oppteam;
            // The source block is read from the soldier's parent before the flight moves it.
            BlockScript CurBlock = soldierScript.transform.parent.GetComponent<BlockScript>();
            CoordXY CoordPos = GetXY(posID);
            BlockScript DestBlock = oppBlocks[CoordPos.x, CoordPos.y];
            yield return StartCoroutine(fn_SoldierFly(CurBlock, DestBlock));
            // The attack coroutine is stored on playerScript before it runs.
            playerScript.IE_TeamAttacking = playerScript.Sub_TeamAttacking(CurBlock, DestBlock, FightList);
            yield return StartCoroutine(playerScript.IE_TeamAttacking);
            playerScript.fn_BattleView(false);
            playerScript.MainScript.fn_StopLoopSound();
            // Opponent reordering runs alongside; only the team data check is awaited.
            StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID, 0));            
            yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
        }
    }
    public override void fn_ClearObjects()
    {
        if (He != null) DestroyImmediate(He.gameObject);        
    }
}
