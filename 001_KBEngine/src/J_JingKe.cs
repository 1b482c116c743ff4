/*
 * Removes one of the player's soldiers and applies a server HP value to an opponent soldier, with
 * a fading cross effect at the target. fn_Init creates a single hidden KillCross instance. A valid
 * first pick highlights every occupied opponent cell. Drag and fn_isSkillUseable then accept a
 * different second block that passes fn_isPicking2HighOrSelect, sharing isPick1DownSuccess and
 * BackupPickTrans. fn_SkillOut moves the own soldier to the target, removes it, sets the target's
 * HP and awaits averaging and team-data updates in turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class J_JingKe : HeroClass.Skill_Base
{
    Transform KillCross;

    public override void fn_Init()
    {
        fn_InitKill();
    }
    void fn_InitKill()
    {
        // fn_KillEffect repositions and reuses this one instance each time.
        KillCross = Instantiate(playerScript.MainScript.KillCross) as Transform;
        KillCross.eulerAngles = new Vector3(0, 180, 0);
        KillCross.gameObject.SetActive(false);
    }


    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();//清除棋盤上的顯示方塊
        playerScript.fn_ShowSoldiers_Single();

        // Clearing BackupPickTrans lets the next Drag re-evaluate on the same block.
        isPick1DownSuccess = false;//換條件Bool狀態
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_PickDown()
    {
        if (playerScript.fn_IsBlockPickable(PickBlock1_Script, true))//檢查方塊是否可點
        {
            isPick1DownSuccess = true;

            playerScript.fn_ClearBlocksShow(1);//清除棋盤上的顯示方塊

            PickBlock1_Script.
                fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);

            fn_ShowAllSoldiers();
        }

    }

    /// <summary>
    /// Every occupied opponent cell is highlighted, whatever its Team_Index.
    /// </summary>
    void fn_ShowAllSoldiers()
    {
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            for (byte j = 0; j < LISTNUM_Y; j++)
            {
                if (oppBlocks[i, j].soldierScript)
                {
                    oppBlocks[i, j].
                         fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                }
            }
        }
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)//只有在滑動到新方塊時才會啟動判斷
        {
            if (
                isPick1DownSuccess &&
                fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
            {
                playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
            }
            else
                playerScript.fn_SetPickFrameShow(0, null);
        }
        BackupPickTrans = Pick_2;//儲存這次的Pick2方塊
    }

    public override void fn_isSkillUseable()
    {
        if ((
              isPick1DownSuccess
        && fn_isPicking2HighOrSelect()
        && Pick_1 != Pick_2))
        {
            SEND_SERVER();
        }
        else
        {
            fn_SkillMode_Reset();//若要重新按一次判定滑動,在滑動最後才執行重置
        }
    }

    public override void SetParament_Server()
    {
        // Both picked blocks must hold a soldier.
        Para1 = PickBlock1_Script.soldierScript.sID;
        Para2 = PickBlock2_Script.soldierScript.sID;
    }

    public override IEnumerator
        fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.
        fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);

        // idList[0] names the player's soldier to remove, and hpList[0] carries the opponent
        // soldier's "id" and new "hp". Both are looked up directly by index, so a missing id
        // throws.
        Dictionary<string, object> soldierInfo = (Dictionary<string, object>)(hpList[0]);
        int SoldierID = (int)idList[0];
        int oppSid = (int)soldierInfo["id"];
        SoldierScript destSoldier = playerScript.SoldiersSets[SoldierID];//消滅對象
        SoldierScript oppSoldier = playerScript.oppScript.SoldiersSets[oppSid];


        Vector3 DestPos = oppSoldier.transform.parent.position;

        // The soldier is hidden, and its move is awaited. Then the kill effect starts without
        // being awaited, and the soldier is removed.
        destSoldier.gameObject.SetActive(false);
        yield return StartCoroutine(playerScript.
            fn_SubSoldierMove(destSoldier.transform, DestPos, 15f, false));
        StartCoroutine(fn_KillEffect(DestPos));
        playerScript.
            DestroyRemoveSoldierSets(SoldierID);

        int addHP = (int)soldierInfo["hp"];
        // The delta is taken from the old HitPoint, before fn_SetHP stores the new value.
        oppSoldier.fn_UpdateHP(addHP - oppSoldier.HitPoint, "");
        oppSoldier.fn_SetHP(addHP);

        StartCoroutine(oppSoldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
        yield return new WaitForSeconds(0.3f);
        // After the 0.3 s pause, the destroy check runs. Averaging and the team-data check are
        // then awaited one after the other.
        oppSoldier.fn_CheckDestroy(false, SoldierScript.PowerAddTo.Both, 0);
        //這樣要算被攻防方的hp與算攻防方的hp平均

        yield return StartCoroutine(playerScript.oppScript.
            Wait_FroutOrder_AverageHP(oID, 0));
        yield return StartCoroutine(playerScript.
            Wait_CheckNewTeamData(oID));
    }

    IEnumerator fn_KillEffect(Vector3 DestPos)
    {
        playerScript.MainScript.
            fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillYin);

        KillCross.position = DestPos + Vector3.up + (Vector3.forward * -0.5f);
        KillCross.gameObject.SetActive(true);
        Material mat = KillCross.GetComponent<MeshRenderer>().material;

        // Delay falls from 1 by twice deltaTime per frame, so the effect lasts about 0.5 s. tmp,
        // Delay squared, eases scale from 3 to 1 and alpha from 1 to 0. For example, Delay 0.5
        // gives tmp 0.25, scale 2.5 and alpha 0.25.
        float Delay = 1f;
        while (Delay > 0.001f)
        {
            Delay -= Time.deltaTime * 2.0f;
            float tmp = Mathf.Pow(Delay, 2f);
            KillCross.localScale = Vector3.one * Mathf.Lerp(3, 1, tmp);
            mat.SetColor("_MainColor", new Color(1, 1, 1, tmp));
            yield return null;
        }
        // The cross is hidden once the loop ends, so it stays invisible between uses.
        KillCross.gameObject.SetActive(false);
    }
}
