/*
 * Places two markers on the player's own battle line, a Yin one on the first valid click and a
 * Yang one on the second, then sends both columns to the server. Markers become children of
 * battle-line blocks and are tracked in AllSnares, while PlaceFirstSnare and place2Snare hold the
 * pending placement between clicks. At round start each tracked marker is told one round has
 * passed, and at round end a placement with only its first marker is cancelled. Server results and
 * relogin data both go through fn_ServerSnareCreate, which for the local player reuses a marker
 * already on the block and otherwise creates a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 奏严
/// </summary>
public class I_ZouYan : HeroClass.Skill_Base
{
    /// <summary>
    /// The Yin marker of the placement in progress; null until the first valid click.
    /// </summary>
    private Transform PlaceFirstSnare = null;
    /// <summary>
    /// Index 0 is the block holding the Yin marker, index 1 the block holding the Yang marker;
    /// SetParament_Server reads both.
    /// </summary>
    private BlockScript[] place2Snare = new BlockScript[2];
    /// <summary>
    /// Holds Transforms untyped, so each read casts back; fn_CreateSnare adds to it and
    /// fn_ServerSnareCreate can adopt markers already on a block.
    /// </summary>
    private ArrayList AllSnares = new ArrayList();

    // ------------------------------ virtual ------------------------------
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        playerScript.fn_ShowBattleLine(true);

        // Reset drops the pending state but does not destroy a first marker that was already
        // created.
        place2Snare = new BlockScript[2];
        PlaceFirstSnare = null;
        BackupPickTrans = null;
    }

    public override void fn_SkillUsed_RoundStart()
    {
        // Walking from the end keeps the loop valid if entries at or after i leave the list during
        // fn_SubductionRound.
        for (int i = AllSnares.Count - 1; i >= 0; --i)
        {
            Transform Snare = (Transform)AllSnares[i];
            FX_Snare script = Snare.GetComponent<FX_Snare>();
            script.fn_SubductionRound(1);
        }
    }

    public override IEnumerator fn_SkillUsed_RoundEnd()
    {
        Debug.Log(place2Snare[1] + "  " + place2Snare[0]);

        // 只摆放了一个日晷时，删除之前的日晷
        if (place2Snare[1] == null && (place2Snare[0] != null))
        {
            fn_SkillCancel();
        }
        yield return null;
    }

    public override void fn_SkillMode_Drag()
    {
        // ----- 拖动过程，设置Pick 的图标显示
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                playerScript.fn_SetPickFrameShow(1, PickBlock2_Script);
            }
            else
            {
                playerScript.fn_SetPickFrameShow(0, null);
            }
        }

        BackupPickTrans = Pick_2;
    }

    public override void fn_isSkillUseable()
    {
        // 拖动完成后，检查点击的第二下index2是否符合要求
        if (fn_isPicking2HighOrSelect())
        {
            #region 摆放日晷

            // Clicking the block that already holds the first marker removes it and returns before
            // the sound. After DestroyImmediate, Unity reports PlaceFirstSnare as null, so the
            // next click places a new Yin marker.
            if (Pick_2 && Pick_2.childCount > 0 && Pick_2.GetChild(0) == PlaceFirstSnare)//  移除
            {
                fn_RemoveSnare(PlaceFirstSnare);
                return;
            }
            else if (PlaceFirstSnare == null)
            {
                PlaceFirstSnare = fn_CreateSnare(Pick_2, playerScript.MainScript.SnareYin);
                place2Snare[0] = PickBlock2_Script;
                // Clearing the backup forces the next drag call to refresh the pick frame.
                BackupPickTrans = null;
            }
            else
            {
                // The second click places the Yang marker and sends at once, with both place2Snare
                // entries now set.
                fn_CreateSnare(Pick_2, playerScript.MainScript.SnareYang);
                place2Snare[1] = PickBlock2_Script;
                SEND_SERVER();
            }

            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_PutDown);

            #endregion
        }
        else
        {
            playerScript.fn_SetPickFrameShow(0, null);
        }
    }

    public override void fn_SkillCancel()
    {
        // Unity's bool conversion is false for both null and destroyed objects, so a removed first
        // marker is not removed again.
        if (PlaceFirstSnare)
        {
            fn_RemoveSnare(PlaceFirstSnare);

            place2Snare = new BlockScript[2];
        }
    }

    public void fn_RemoveSnare(Transform Snare)
    {
        // Dropped from the list before destruction so AllSnares never holds a destroyed transform.
        AllSnares.Remove(Snare);
        DestroyImmediate(Snare.gameObject);
    }

    private Transform fn_CreateSnare(Transform LineBlock, Transform YinYang)
    {
        Transform Snare = Instantiate(YinYang);

        // The marker sits at the centre of its block; child 1 is turned to the player's rotation,
        // so the prefab needs at least two children.
        Snare.gameObject.layer = LayerMask.NameToLayer("Snare");
        Snare.parent = LineBlock;
        Snare.localPosition = Vector3.zero;
        Snare.GetChild(1).localEulerAngles = playerScript.transform.eulerAngles;

        AllSnares.Add(Snare);
        // The back-reference lets the marker reach this skill, including its public
        // fn_RemoveSnare.
        Snare.GetComponent<FX_Snare>().SelfSkillScript = this;
        return Snare;
    }

    public override void SetParament_Server()
    {
        // Both entries must be non-null here, as they are after the second placement.
        Para1 = place2Snare[0].Coord_X;
        Para2 = place2Snare[1].Coord_X;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList,
                                            List<object> idList, Dictionary<int, Dictionary<int,
                                            List<Dictionary<string, int>>>> FightList)
    {
        // idList is [pos1, pos2, Yin lives, Yang lives, rounds]. For player 2, positions are
        // mirrored across the six-block line: server position 1 becomes child 4.
        int pos1 = (int)idList[0];
        int pos2 = (int)idList[1];
        if (!playerScript.fn_isPlayer1())
        {
            pos1 = 5 - pos1;
            pos2 = 5 - pos2;
        }

        Transform LineBlock1 = playerScript.BattleLine.GetChild(pos1);
        Transform LineBlock2 = playerScript.BattleLine.GetChild(pos2);
        int LiveNumYin = (int)idList[2];
        int LiveNumYang = (int)idList[3];
        int RoundNum = (int)idList[4];

        Debug.Log("pos1:" + pos1 + "  pos2:" + pos2 + "  LiveNumYin:" + LiveNumYin + "  LiveNumYang:" + LiveNumYang + "  RoundNum:" + RoundNum);

        fn_ServerSnareCreate(LineBlock1, playerScript.MainScript.SnareYin, LiveNumYin, RoundNum);
        fn_ServerSnareCreate(LineBlock2, playerScript.MainScript.SnareYang, LiveNumYang, RoundNum);

        yield return null;
    }

    private void fn_ServerSnareCreate(Transform LineBlock, Transform Snare, int LiveNum, int RoundNum)
    {
        // For the local player the block may already hold the marker placed by clicking; if its
        // first child has FX_Snare it is adopted and given its life values, otherwise that child
        // is removed and a new marker made. Other players always get a new marker.
        if (playerScript.AVATAR.isPlayer())
        {
            if (LineBlock.childCount > 0)
            {
                FX_Snare script = LineBlock.GetChild(0).GetComponent<FX_Snare>();
                if (script)
                {
                    if (!AllSnares.Contains(script.transform))
                        AllSnares.Add(script.transform);
                    script.SetLifeNum(LiveNum, RoundNum);
                }
                else
                {
                    // Removes the block's existing child before creating a new one.
                    fn_RemoveSnare(LineBlock.GetChild(0));
                    Sub_CreateSnare(LineBlock, Snare, LiveNum, RoundNum);
                }
            }
            else
            {
                Sub_CreateSnare(LineBlock, Snare, LiveNum, RoundNum);
            }
        }
        else
        {
            Sub_CreateSnare(LineBlock, Snare, LiveNum, RoundNum);
        }
    }



    private Transform Sub_CreateSnare(Transform LineBlock, Transform Snare, int LiveNum, int RoundNum)
    {
        Transform snare = fn_CreateSnare(LineBlock, Snare);
        FX_Snare script = snare.GetComponent<FX_Snare>();
        script.SetLifeNum(LiveNum, RoundNum);

        return snare;
    }

    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        AllSnares = new ArrayList();
        // Relogin entries come in fours: type (1 is Yin, anything else Yang), position, lives,
        // rounds. AllSnares starts empty, but markers still on blocks can be adopted again for the
        // local player.
        for (int i = 0; i < idList.Count; i += 4)
        {
            int type = (int)idList[i];
            int pos = (int)idList[i + 1];
            if (!playerScript.fn_isPlayer1())
            {
                pos = 5 - pos;
            }

            int LiveNum = (int)idList[i + 2];
            int RoundNum = (int)idList[i + 3];
            Debug.Log("idList  " + (i / 4) + ":  type:" + type + "  posID:" + pos + "  LiveNum:" + LiveNum + "  RoundNum:" + RoundNum);
            Transform LineBlock = playerScript.BattleLine.GetChild(pos);
            Transform snare = type == 1 ? playerScript.MainScript.SnareYin : playerScript.MainScript.SnareYang;

            fn_ServerSnareCreate(LineBlock, snare, LiveNum, RoundNum);
        }
    }

}
