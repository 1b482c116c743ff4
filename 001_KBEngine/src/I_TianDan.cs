/*
 * Lets the player pick one column in the opponent's front row, sends that column to the server,
 * and then keeps one fire effect object for each board position the server reports. Fires maps a
 * position ID to its spawned effect and is shared by every step. fn_SkillOut adds the first fire;
 * fn_SkillOut_More either applies HP results (skill 2) or adds and removes fires (skill 3);
 * fn_SetRelogin rebuilds fires from a list of positions; fn_ClearObjects destroys them all. The
 * drag and release handlers act only while the second pick is on a highlighted or selected block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 点燃
/// </summary>
public class I_TianDan : HeroClass.Skill_Base
{
    /// <summary>
    /// Keys are position IDs as passed to GetXY; values are the spawned fire effects, which are
    /// never parented to a block.
    /// </summary>
    private Dictionary<int, Transform> Fires = new Dictionary<int, Transform>();

    // ------------------------------ virtual ------------------------------
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        // 显示出对手的第一排且没有火焰的格子
        fn_ShowOppFirstEmptyBlocks_NotFire();

        // Clearing the backup makes the next drag call treat Pick_2 as changed, so the pick frame
        // is refreshed at once.
        BackupPickTrans = null;
    }

    private void fn_ShowOppFirstEmptyBlocks_NotFire()
    {
        // Only row 0 is scanned, and the lookup uses the column index x as the key, so a front-row
        // block counts as burning only when its position ID equals x.
        for (byte x = 0; x < LISTNUM_X; ++x)
        {
            if (!Fires.ContainsKey(x))
            {
                oppBlocks[x, 0].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
            }
        }
    }

    public override void fn_SkillMode_Drag()
    {
        // ----- 拖动过程，设置Pick 的图标显示
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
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
            // When the check fails, nothing is sent and pick frame 2 is shown with no block
            // instead.
            SEND_SERVER();
        }
        else
        {
            playerScript.fn_SetPickFrameShow(2, null);
        }
    }

    public override void SetParament_Server()
    {
        // Only the column of the second pick is sent in Para1.
        Para1 = PickBlock2_Script.Coord_X;
    }

    private Transform fn_AddFire(int posID)
    {
        CoordXY xy = GetXY(posID);

        BlockScript script = oppBlocks[xy.x, xy.y];
        Transform _FX_Fire = Instantiate(playerScript.MainScript.FireChain);

        // The indexer replaces any existing entry for posID instead of throwing as Add would;
        // fn_SkillOut checks ContainsKey before calling.
        Fires[posID] = _FX_Fire;
        _FX_Fire.position = script.transform.position;

        return _FX_Fire;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList,
                                            List<object> idList, Dictionary<int, Dictionary<int,
                                            List<Dictionary<string, int>>>> FightList)
    {
        // idList[0] is the position of the new fire; a fire is created only if that position has
        // none yet.
        int No_x = (int)idList[0];
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_PutDown);

        // 创建火焰
        if (!Fires.ContainsKey(No_x))
        {
            fn_AddFire(No_x);
        }

        yield return null;
    }

    public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        // --------------------------------------- 烈火
        if (skillID == 2)
        {
            // 更改HP
            foreach (Dictionary<string, object> Data in hpList)
            {
                // Each hpList entry carries "id" and "hp"; the soldier is looked up in the
                // opponent's set, which throws if the ID is absent.
                int SID = (int)Data["id"];
                int hp = (int)Data["hp"];
                SoldierScript script = playerScript.oppScript.SoldiersSets[SID];

                Debug.Log(" -->>-->>  name:" + script.transform.parent.name + "  sID:" + SID + "  hp:" + hp);

                // 如果服务器真正的死亡
                if (idList.Contains(SID))
                {
                    // For IDs the server also lists in idList, fn_UpdateHP(-1) runs before
                    // fn_SetHP applies the server's HP value.
                    script.fn_UpdateHP(-1);
                }

                script.fn_SetHP(hp);
                if (script.HitPoint <= 0)
                {// 非常规死亡
                    playerScript.oppScript.DestroyRemoveSoldierSets(SID);
                }
            }
            // Runs only after every HP entry is applied, and waits for the opponent's post-attack
            // coroutine to finish.
            yield return StartCoroutine(playerScript.oppScript.SkillScript.fn_AttackAffter_Skill());
        }
        // --------------------------------------- 蔓延
        else if (skillID == 3)
        {
            int typeVal, posID;
            // idList holds (type, position) pairs: type 1 adds a fire and shows a text; any other
            // type removes one. Example: [1, 7, 0, 3] adds a fire at 7, then removes the fire at
            // 3.
            for (int i = 0; i < idList.Count; i += 2)
            {
                typeVal = (int)idList[i];
                posID = (int)idList[i + 1];

                if (typeVal == 1)//  生成
                {
                    Transform add2dFire2 = fn_AddFire(posID);

                    Vector2 txtTarget = Camera.main.WorldToScreenPoint(add2dFire2.position);
                    playerScript.TextNumScript.fn_NumTextShow(txtTarget, Vector2.zero, Text2DMove.NumberColor.White, 1,
                                        playerScript.oppScript.fn_isPlayer1() ? 2 : 3, 1, Localization.Get("IDS_BATTLE_TextAddFire"));
                }
                else //   删除
                {
                    if (Fires.ContainsKey(posID))
                    {
                        Transform fireTrans = Fires[posID];
                        // The entry is removed before the object is destroyed, so Fires never
                        // keeps a destroyed transform.
                        Fires.Remove(posID);
                        DestroyImmediate(fireTrans.gameObject);
                    }
                }
            }
        }

        yield return null;
    }

    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // Existing entries are not cleared first; each listed position gets a new effect through
        // fn_AddFire.
        foreach (int i in idList)
        {
            fn_AddFire(i);
        }
    }

    public override void fn_ClearObjects()
    {
        // 删除对象
        if (Fires.Count > 0)
        {
            foreach (KeyValuePair<int, Transform> pairs in Fires)
            {
                DestroyImmediate(pairs.Value.gameObject);
            }

            // A new dictionary replaces the old one after the loop, since entries cannot be
            // removed while enumerating.
            Fires = new Dictionary<int, Transform>();
        }
    }

}
