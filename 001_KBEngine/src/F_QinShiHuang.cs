/*
 * Plays a beam attack for this hero skill and then applies the server's results. The beam image is
 * built once from a prefab and reused. IE_JiGuang grows the beam over the hero's column, may knock
 * the opponent hero back, then shrinks and hides it. fn_SkillOut waits for that animation, applies
 * hero damage and the HP values from hpList to soldiers of either side or to the shield, and then
 * starts reordering on both sides while it waits on the team data check. The button is enabled
 * only while MoveNum is positive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class F_QinShiHuang : HeroClass.Skill_Base
{
    RectTransform rectJG;
    Image imgJG;
    public override void fn_Init()
    {
        // Created once; after fn_ClearObjects destroys it, Unity's null comparison lets the beam
        // be rebuilt.
        if (rectJG == null) fn_InitJG();        
    }
    public override bool fn_isButtonabel_Special()
    {
        return playerScript.MoveNum > 0;
    }
    void fn_InitJG()
    {
        rectJG = Instantiate(playerScript.MainScript.JiGuang);
        rectJG.SetParent(playerScript.ComboRect.parent);
        rectJG.SetSiblingIndex(12);
        rectJG.anchoredPosition = Vector2.zero;        
        imgJG = rectJG.GetComponent<Image>();
    }
    public override void fn_UseClickSkill()
    {
        SEND_SERVER();
    }
    SoldierScript GetSoldier_In2Players(int sID)
    {
        // Own soldiers win when both sides hold the same id; null means neither side has it.
        if (playerScript.SoldiersSets.ContainsKey(sID)) return playerScript.SoldiersSets[sID];        
        if (playerScript.oppScript.SoldiersSets.ContainsKey(sID)) return playerScript.oppScript.SoldiersSets[sID];                
        return null;
    }    
    IEnumerator IE_JiGuang(bool isDamageHero)
    {
        yield return new WaitForSeconds(1.2f);
        playerScript.fn_SetAnimState(PlayerScript.AnimState.InvertAttack);
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_JiGuang);
        Vector2 posHero = UI.inst.fn_GetRealPos(Camera.main.WorldToScreenPoint(playerScript.HeroTrans.position), true);
        posHero.x -= 360;
        // Player1's beam starts near the bottom; the other side's starts near the top and is
        // rotated 180 degrees.
        if (PlayerTrans.name == "Player1") rectJG.anchoredPosition = new Vector2(posHero.x, 50);
        else
        {
            rectJG.anchoredPosition = new Vector2(posHero.x, 1230);
            rectJG.eulerAngles = new Vector3(0,0,180);
        }        
        float Leng = Screen.height + 20;
        imgJG.enabled = true;        
        float delay = 0, showTime = 0.7f;
        imgJG.color = new Color(1, 1, 1, 0);           
        while(delay < showTime)
        {
            delay += Time.deltaTime;
            float t = delay / showTime;
            imgJG.color = new Color(1, 1, 1, t * 10);
            // Mathf.Lerp clamps its t, so width reaches 200 at t = 1/3 (about 0.23 s) and height
            // reaches Leng at t = 0.4 (0.28 s); alpha reaches 1 at t = 0.1.
            rectJG.sizeDelta = new Vector2(Mathf.Lerp(120, 200, t * 3), Mathf.Lerp(120, Leng, t * 2.5f));
            yield return null;
        }
        if (isDamageHero) StartCoroutine(playerScript.oppScript.IE_HeroBeatBack());
        delay = 0;showTime = 0.3f;
        while (delay < showTime)
        {
            delay += Time.deltaTime;
            float t = delay / showTime;            
            // Width falls from 200 to 20 by t = 0.5 (0.15 s), while alpha starts at 2, stays at or
            // above 1 until that point and reaches 0 at the end.
            rectJG.sizeDelta = new Vector2(Mathf.Lerp(200, 20, t*2), Leng);
            imgJG.color = new Color(1, 1, 1, Mathf.Lerp(2, 0, t));        
            yield return null;
        }
        imgJG.enabled = false;
        if (isDamageHero) StartCoroutine(playerScript.oppScript.IE_ResetOppPos());        
    }
    bool fn_HasHeroCrossPos()
    {
        // Mirrors each own hero column as 5 - X against the opponent's hero range: HeroPos1 = 1
        // checks opponent column 4.
        return playerScript.oppScript.fn_isInHeroRange(5 - playerScript.HeroPos1) || playerScript.oppScript.fn_isInHeroRange(5 - playerScript.HeroPos2);
    }
    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        yield return StartCoroutine(IE_JiGuang(fn_HasHeroCrossPos()));        
        int HeroDamage = 0;
        if (playerScript.AVATAR.BattleOid_oppHp.ContainsKey(oID))
        {
            // Damage is the opponent's current HitPoint minus the HP stored for this oID; with no
            // stored entry it stays 0.
            HeroDamage = playerScript.oppScript.HitPoint - playerScript.AVATAR.BattleOid_oppHp[oID];
            Debug.Log("HeroDamage:" + HeroDamage + "  HeroHp:" + playerScript.AVATAR.BattleOid_oppHp[oID]);
        }
        if (playerScript.oppScript.fn_KillHeroSelf_SlowTime(HeroDamage)) playerScript.oppScript.fn_OnSlowTime(true);        
        foreach (Dictionary<string, object> item in hpList)
        {
            int id = (int)item["id"];
            int hp = (int)item["hp"];
            SoldierScript UnitScript = GetSoldier_In2Players(id);
            if (UnitScript)
            {
                // The delta must be taken before fn_SetHP overwrites HitPoint: HitPoint 5 and hp 2
                // pass -3.
                UnitScript.fn_UpdateHP(hp - UnitScript.HitPoint);
                UnitScript.fn_SetHP(hp);
                if (UnitScript.HitPoint <= 0)
                {
                    // Own soldiers at zero HP are destroyed here only when Team_Index is 0;
                    // opponent soldiers at zero HP always are.
                    if (playerScript.SoldiersSets.ContainsKey(id))
                    {
                        if (UnitScript.Team_Index == 0) UnitScript.fn_CheckDestroy(false, SoldierScript.PowerAddTo.Self);
                    }
                    else UnitScript.fn_CheckDestroy(false, SoldierScript.PowerAddTo.Self);
                }
            }
            // Id 0 is also treated as the shield: its hp is passed negated, and the shield
            // recovery runs 0.5 s later.
            if (id == 0)
            {
                playerScript.oppScript.fn_UpdateShieldHP(-hp);
                yield return new WaitForSeconds(0.5f);
                playerScript.oppScript.fn_AffterRecoverShield();
            }
        }
        yield return new WaitForSeconds(0.25f);
        playerScript.oppScript.fn_OnSlowTime(false);
        StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID, 0));
        StartCoroutine(playerScript.Wait_FroutOrder_AverageHP(oID, 0));                    
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }
    public override void fn_ClearObjects()
    {
        if (rectJG != null) DestroyImmediate(rectJG.gameObject);
    }
    void Update()
    {
        if (rectJG != null && Input.GetKeyDown(KeyCode.Space))
        {
            StartCoroutine(IE_JiGuang(true));
        }
    }
}
