/*
 * Places the soldiers the server lists as a column in an empty stretch of this player's board.
 * Reset highlights qualifying empty runs. Dragging frames a three-row window around the hovered
 * block and records its first row in RangeMin2 and its usability in Moveabel. Release sends the
 * window as a packed position. fn_SkillOut builds the listed soldiers, fn_SkillOut_More removes
 * soldiers for skill id 2, and fn_SetRelogin reapplies buffer 0; the button is enabled only while
 * the two heroes' ranges cross.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class F_ZhouYouWang : HeroClass.Skill_Base
{
    const int SkillID = 0;
    int RangeMin2 = -1;
    bool Moveabel;
    public void fn_Show3EmptyBlocks()
    {
        for (byte X = 0; X < LISTNUM_X; X++)
        {
            // Counters reset per column, so runs never continue across columns; only columns
            // inside this hero's range whose mirror 5 - X is inside the opponent hero's range are
            // searched.
            int count = 0,ShowMin = -1, ShowMax = -1;
            bool Findatleast1 = false;
            if (playerScript.fn_isInHeroRange(X) && playerScript.oppScript.fn_isInHeroRange(5 - X))
            {
                for (int Y = 0; Y < LISTNUM_Y; Y++)
                {
                    if (Blocks[X, Y].soldierScript == null)
                    {
                        // ShowMin tracks where the current empty run began only until some run
                        // reaches three; after that, later runs of three move ShowMax but not
                        // ShowMin. Example: row 0 occupied and rows 1 to 4 empty give ShowMin 1
                        // and ShowMax 4.
                        if (count == 0&& !Findatleast1) ShowMin = Y;
                        count++;
                        if (count >= 3)
                        {
                            ShowMax = Y;
                            Findatleast1 = true;
                        }
                    }
                    else count = 0;
                }
                if (Findatleast1)
                {
                    for (int Y = ShowMin; Y <= ShowMax; Y++)
                    {
                        Blocks[X, Y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    }
                }
            }
        }
    }
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_Show3EmptyBlocks();
        BackupPickTrans = null;        
    }
    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {            
            int MoveDir = 1;
            int SearchMinY = -1, SearchMaxY = -1;
            // Both checks must pass; otherwise Moveabel is cleared and the frame hidden.
            if (playerScript.fn_IsBlockPickable(PickBlock2_Script) && Pick_2.tag == "Block")
            {
                SearchMinY = -1;
                SearchMaxY = -1;                
                int PlusOrMinusFrame = 0;
                Moveabel = true;
                // SearchMinY is the first pickable row in the hovered column and SearchMaxY the
                // last one after it; with a single pickable row SearchMaxY stays -1.
                for (int Y = 0; Y < LISTNUM_Y; Y++)
                {
                    if (playerScript.fn_IsBlockPickable(Blocks[PickBlock2_Script.Coord_X, Y], true))
                    {
                        if (SearchMinY == -1) SearchMinY = Y;
                        else SearchMaxY = Y;
                    }
                }
                // By default the window is centred on the hovered row, so row 3 gives rows 2 to 4;
                // at the first pickable row the window starts there, and at the last it ends
                // there.
                RangeMin2 = PickBlock2_Script.Coord_Y - 1;
                Debug.Log("RangeMin:" + SearchMinY + " RangeMin2:" + RangeMin2);
                if (PickBlock2_Script.Coord_Y == SearchMinY)
                {
                    PlusOrMinusFrame = -MoveDir;                    
                    RangeMin2 = PickBlock2_Script.Coord_Y;
                }
                else if (PickBlock2_Script.Coord_Y == SearchMaxY)
                {
                    PlusOrMinusFrame = MoveDir;                    
                    RangeMin2 = PickBlock2_Script.Coord_Y - 2;
                }
                // The last argument is 1 for a centred window, 0 at the first pickable row and 2
                // at the last.
                playerScript.fn_SetPickFrameShow_HV(PickBlock2_Script, false, 3, MoveDir + PlusOrMinusFrame);
            }
            else
            {
                Moveabel = false;
                playerScript.fn_SetPickFrameShow(0, null);
            }            
        }
        BackupPickTrans = Pick_2;
    }
    public override void fn_isSkillUseable()
    {
        // Moveabel reflects the last hovered block, since it changes only when the hover changes.
        if (Moveabel) SEND_SERVER();
        else fn_SkillMode_Reset();        
    }
    public override void SetParament_Server()
    {        
        // Packs the window's first row as RangeMin2 * 6 + X: a window starting at row 2 in column
        // 3 gives 15.
        Para1 = RangeMin2 * 6 + PickBlock2_Script.Coord_X;
    }
    public override bool fn_isButtonabel_Special()
    {                
        return fn_HasHeroCrossPos();
    }
    bool fn_HasHeroCrossPos()
    {
        return playerScript.oppScript.fn_isInHeroRange(5 - playerScript.HeroPos1) || playerScript.oppScript.fn_isInHeroRange(5 - playerScript.HeroPos2);        
    }
    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
        Debug.Log("soldiersList:" + soldiersList.Count + " TeamID:" + idList[0]);
        Transform ParentAt1 = null;
        int IndexAt1 = 0;
        foreach (Dictionary<string, object> soldier in soldiersList)
        {
            int posID = (int)soldier["posID"];
            Debug.Log("posID:" + posID);
            // posID selects the parent block as the child of the player's transform at that index.
            Transform parent = PlayerTrans.GetChild(posID);                                            
            Transform createSoldier = playerScript.fn_CreateNewSoldier(soldier, parent);
            SoldierScript Script = createSoldier.GetComponent<SoldierScript>();
            parent.GetComponent<BlockScript>().soldierScript = Script;
            Script.Team_Index = (int)idList[0];
            Script.fn_SetSoldierText(true, "HP");
            if (Script.soldierType == SoldierScript.SoldierType.JIAN) StartCoroutine(Script.fn_JianDamageEffect(false));
            // The first soldier in the list is remembered as one end of the link line.
            if (ParentAt1 == null)
            {
                ParentAt1 = createSoldier;
                IndexAt1 = posID;
            }
            Script.fn_SetWT(0, true);
            Script.fn_AddBuffer(0, 0);
            StartCoroutine(Script.IE_Shockwave(SoldierScript.ShockColor.Intensify));
        }                             
        // Needs at least one listed soldier and a soldier at IndexAt1 + 12, which under the Y * 6
        // + X packing is the same column two rows further on.
        playerScript.fn_CreateLinkLine(ParentAt1, playerScript.slfBlocks[IndexAt1 + 12].soldierScript.transform, true);        
        ParentAt1.GetComponent<SoldierScript>().fn_SetWT(0, true);
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }
    public override IEnumerator fn_SkillOut_More(int oID,int skillID,List<object> soldiersList, List<object> hpList, List<object> idList)
    {        
        // Only skill id 2 is handled; other ids finish at once without change.
        if (skillID == 2)
        {
            foreach (int sID in idList)
            {
                // Ids missing from the own set are skipped.
                if (playerScript.SoldiersSets.ContainsKey(sID)) playerScript.DestroyRemoveSoldierSets(sID);
            }
            yield return StartCoroutine(playerScript.Wait_FroutOrder_AverageHP(oID, 0));
        }
    }
    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        foreach (int sID in idList)
        {
            // Reapplies buffer 0 only to listed soldiers still in the own set.
            if(playerScript.SoldiersSets.ContainsKey(sID))
                playerScript.SoldiersSets[sID].fn_AddBuffer(0, 0);
         }
    }
}
