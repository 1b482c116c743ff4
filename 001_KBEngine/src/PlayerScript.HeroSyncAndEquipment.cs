using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PlayerScript : MonoBehaviour
{
    #region 主将 HP / AP / 气力 同步
    // The server sends each hero value with the operation ID (oID) it belongs to. The values are
    // stored here on arrival and shown when the playback of that operation reaches them, the same
    // way as the force values (fn_AddSyncHeroFc / Wait_SyncHeroFc). The round start syncs under
    // oID -1, the ID of the automatic operations before the first action.

    public void fn_AddSyncHeroHp(int oID, int[] TowHeroHp)
    {
        Debug.Log("* " + AVATAR.avatarName + "  增加血量值：" + oID + "  Contain:" + WD_SyncHeroHp.ContainsKey(oID));
        WD_SyncHeroHp[oID] = TowHeroHp;
    }

    public void fn_AddSyncHeroAp(int oID, int HeroAp)
    {
        Debug.Log("* " + AVATAR.avatarName + "  增加机动值：" + oID + "  Contain:" + WD_SyncHeroAp.ContainsKey(oID));
        WD_SyncHeroAp[oID] = HeroAp;
    }

    public void fn_AddSyncHeroPw(int oID, int[] TowHeroPw)
    {
        Debug.Log("* " + AVATAR.avatarName + "  增加气力值：" + oID + "  Contain:" + WD_SyncHeroPw.ContainsKey(oID));
        WD_SyncHeroPw[oID] = TowHeroPw;
    }

    /// <summary>
    /// Waits for the HP pair of oID (index 0 this hero, index 1 the opponent), sets both heroes
    /// and removes the pair.
    /// </summary>
    public IEnumerator Wait_SyncHeroHp(int oID = -1)
    {
        float delay = 0;
        while (!WD_SyncHeroHp.ContainsKey(oID)) {
            if (UI.inst.startRelogin) yield break;
            delay += Time.deltaTime;
            //檢查是不是同步問題
            if (delay >= 1) {
                MainScript.fn_ShowErrorText(true, "HP", oID);
                Debug.Log(AVATAR.avatarName + "  还没收到同步血量数据 - oID: " + oID);
                delay = 0;
            }
            yield return null;
        }
        MainScript.fn_ShowErrorText(false, "", 0);

        int[] MyHeroHp = WD_SyncHeroHp[oID];
        int N1 = MyHeroHp[0], N2 = MyHeroHp[1];

        AVATAR.fn_SetAvatarHp(N1);
        fn_SetHeroHP(N1);
        oppScript.AVATAR.fn_SetAvatarHp(N2);
        oppScript.fn_SetHeroHP(N2);

        Debug.Log("* " + AVATAR.avatarName + "  删除血量数据：" + oID);
        WD_SyncHeroHp.Remove(oID);
    }

    /// <summary>
    /// Waits for the action points of oID and shows them. The entry stays until
    /// Wait_RemoveSyncHeroAp of the same oID, which closes the step.
    /// </summary>
    public IEnumerator Wait_SyncHeroAp(int oID = -1)
    {
        float delay = 0;
        while (!WD_SyncHeroAp.ContainsKey(oID)) {
            if (UI.inst.startRelogin) yield break;
            delay += Time.deltaTime;
            if (delay >= 1) {
                MainScript.fn_ShowErrorText(true, "AP", oID);
                Debug.Log(AVATAR.avatarName + "  还没收到同步机动数据 - oID: " + oID);
                delay = 0;
            }
            yield return null;
        }
        MainScript.fn_ShowErrorText(false, "", 0);

        AVATAR.fn_SetAvatarAp(WD_SyncHeroAp[oID]);
        fn_SetHeroAp(WD_SyncHeroAp[oID]);
    }

    /// <summary>
    /// Waits until the action points of oID have arrived, sets them and removes the entry.
    /// </summary>
    public IEnumerator Wait_RemoveSyncHeroAp(int oID = -1)
    {
        float delay = 0;
        while (!WD_SyncHeroAp.ContainsKey(oID)) {
            if (UI.inst.startRelogin) yield break;
            delay += Time.deltaTime;
            if (delay >= 1) {
                MainScript.fn_ShowErrorText(true, "AP", oID);
                Debug.Log(AVATAR.avatarName + "  还没收到同步机动数据 - oID: " + oID);
                delay = 0;
            }
            yield return null;
        }
        // One frame lets a Wait_SyncHeroAp of the same oID see the entry before it is removed.
        yield return null;
        MainScript.fn_ShowErrorText(false, "", 0);

        if (WD_SyncHeroAp.ContainsKey(oID)) {
            AVATAR.fn_SetAvatarAp(WD_SyncHeroAp[oID]);
            fn_SetHeroAp(WD_SyncHeroAp[oID]);
            Debug.Log("* " + AVATAR.avatarName + "  删除机动数据：" + oID);
            WD_SyncHeroAp.Remove(oID);
        }
    }

    /// <summary>
    /// Waits for the power pair of oID (index 0 this hero, index 1 the opponent), sets both heroes
    /// and removes the pair.
    /// </summary>
    public IEnumerator Wait_SyncHeroPw(int oID = -1)
    {
        float delay = 0;
        while (!WD_SyncHeroPw.ContainsKey(oID)) {
            if (UI.inst.startRelogin) yield break;
            delay += Time.deltaTime;
            if (delay >= 1) {
                MainScript.fn_ShowErrorText(true, "PW", oID);
                Debug.Log(AVATAR.avatarName + "  还没收到同步气力数据 - oID: " + oID);
                delay = 0;
            }
            yield return null;
        }
        MainScript.fn_ShowErrorText(false, "", 0);

        int[] MyHeroPw = WD_SyncHeroPw[oID];
        int N1 = MyHeroPw[0], N2 = MyHeroPw[1];

        AVATAR.fn_SetAvatarPw(N1);
        fn_SetHeroPower(N1);
        oppScript.AVATAR.fn_SetAvatarPw(N2);
        oppScript.fn_SetHeroPower(N2);

        Debug.Log("* " + AVATAR.avatarName + "  删除气力数据：" + oID);
        WD_SyncHeroPw.Remove(oID);
    }

    /// <summary>
    /// Drops the action-point entries and the pending number pop-ups (relogin, re-entering a level).
    /// </summary>
    public void fn_ClearWD_AP()
    {
        WD_SyncHeroAp.Clear();
        APArray.Clear();
        HPArray.Clear();
    }

    public void fn_SetHeroHP(int value)
    {
        HitPoint = value;
        Text_HitPoint.enabled = true;
        Text_HitPoint.text = HitPoint.ToString();
        skl_CheckHeroWarning();
    }

    public void fn_SetHeroHpMax()
    {
        HitPoints_Max = AVATAR.GetHeroMaxHp();
        Text_HitPointMax.text = "/" + HitPoints_Max;
    }

    /// <summary> The max-HP number grows to 1.5 times and back in 0.3 s. </summary>
    public IEnumerator IE_ZoomMaxHPNum()
    {
        float delay = 0;
        while (delay < 1) {
            delay = Mathf.Clamp01(delay + Time.deltaTime / 0.3f);
            Text_HitPointMax.transform.localScale = Vector3.one * (1 + 0.5f * Mathf.Sin(delay * Mathf.PI));
            yield return null;
        }
    }

    public void fn_SetHeroAp(int value)
    {
        ActionPoints = value;
        Text_ActionPoint.text = ActionPoints.ToString();
    }

    public void fn_SetHeroPower(int value)
    {
        SkillPower = value;
        Text_PowerCur.text = SkillPower.ToString();
        fn_SetPowerFill();
    }

    /// <summary>
    /// Local change of the hero HP before the server value arrives; the change pops up beside the
    /// HP number.
    /// </summary>
    public void fn_UpdatePlayerHP(int value)
    {
        HitPoint = Mathf.Max(0, HitPoint + value);
        Text_HitPoint.text = HitPoint.ToString();
        if (value != 0) {
            HPArray.Add(value);
            if (!isHPShowLoop) StartCoroutine(IE_LoopShowHP());
        }
        skl_CheckHeroWarning();
    }

    IEnumerator IE_LoopShowHP()
    {
        isHPShowLoop = true;
        while (HPArray.Count > 0) {
            int value = HPArray[0];
            HPArray.RemoveAt(0);
            TextNumScript.fn_NumTextShow(Text_HitPoint.transform.position, Vector2.zero,
                value > 0 ? Text2DMove.NumberColor.Green_AddHp : Text2DMove.NumberColor.Red_Normal, value, fn_isPlayer1() ? 2 : 3, 1.5f);
            yield return new WaitForSeconds(0.2f);
        }
        isHPShowLoop = false;
    }

    /// <summary>
    /// Adds (or with a negative value takes back) action points shown at once, before the server
    /// value arrives.
    /// </summary>
    public void fn_AddAP_DnyShow(int value)
    {
        ActionPoints = Mathf.Max(0, ActionPoints + value);
        Text_ActionPoint.text = ActionPoints.ToString();
        if (value != 0) {
            APArray.Add(value);
            if (!isAPShowLoop) StartCoroutine(IE_LoopShowAP());
        }
    }

    IEnumerator IE_LoopShowAP()
    {
        isAPShowLoop = true;
        while (APArray.Count > 0) {
            int value = APArray[0];
            APArray.RemoveAt(0);
            TextNumScript.fn_NumTextShow(Text_ActionPoint.transform.position, Vector2.zero, Text2DMove.NumberColor.Blue_AP, value, fn_isPlayer1() ? 2 : 3, 1.5f);
            yield return new WaitForSeconds(0.2f);
        }
        isAPShowLoop = false;
    }

    /// <summary>
    /// Local power gain of a power-skill hero: the reason text shows on the power button and, with
    /// FlyFX, a trail flies from StartPos to EndPos. The server value comes with Wait_SyncHeroPw.
    /// </summary>
    public void fn_UpdatePower(string ShowText, int value, bool FlyFX, Vector2 StartPos, Vector2 EndPos)
    {
        if (!isSkillPowerMode || value == 0) return;

        fn_AddShowDnyInfo(ShowText + " +" + value);
        if (FlyFX) StartCoroutine(FX_PointFly(StartPos, EndPos, "Skill"));

        SkillPower = Mathf.Min(SkillPower + value, SkillPower_Max);
        Text_PowerCur.text = SkillPower.ToString();
        fn_SetPowerFill();
    }
    #endregion

    #region 主将警告
    const int HeroDangerHP = 5;     // 主将危急的血量

    /// <summary>
    /// The hero is warned while a column in front of it is open to the opponent, and is in danger
    /// when its HP is also HeroDangerHP or less.
    /// </summary>
    public void skl_CheckHeroWarning()
    {
        try {
            HasWarning = HitPoint > 0 && Blocks != null && Check_HeroFrontHasEmpty();
            isDanger = HasWarning && HitPoint <= HeroDangerHP;

            Icon_TanHao.gameObject.SetActive(HasWarning);
            InjuredLight.gameObject.SetActive(isDanger);
            if (isDanger && !HeartJump) StartCoroutine(IE_HeartJump());
            fn_TanHao_Follow();
        } catch (System.Exception ex) {
            UI.inst.AddTestText_Error(ex);
        }
    }

    IEnumerator IE_HeartJump()
    {
        HeartJump = true;
        float delay = 0;
        while (isDanger) {
            delay += Time.deltaTime * 4;
            Icon_TanHao.localScale = Vector3.one * (1 + 0.15f * Mathf.Abs(Mathf.Sin(delay)));
            yield return null;
        }
        Icon_TanHao.localScale = Vector3.one;
        HeartJump = false;
    }

    /// <summary> Keeps the warning mark above the hero model. </summary>
    public void fn_TanHao_Follow()
    {
        if (Icon_TanHao == null || mainCamera == null) return;
        Vector2 heroPos = mainCamera.WorldToScreenPoint(HeroTrans.position + Vector3.up);
        Icon_TanHao.anchoredPosition = UI.inst.fn_GetRealPos(heroPos, true);
    }

    /// <summary> The warning mark is hidden while the battle camera is on. </summary>
    public void fn_BattleView_TanhaoShow(bool OnOff)
    {
        Icon_TanHao.gameObject.SetActive(OnOff && HasWarning);
    }
    #endregion

    #region 装备
    public bool fn_isUseBauZhu(PlayerEquip equip)
    {
        return equip >= PlayerEquip.星光宝珠 && equip <= PlayerEquip.幽光宝珠;
    }

    public bool fn_isUseShoes(PlayerEquip equip)
    {
        return equip == PlayerEquip.青铜之履 || equip == PlayerEquip.紫金之履 || equip == PlayerEquip.银光战履;
    }

    bool fn_isUseHuShou(PlayerEquip equip)
    {
        return equip >= PlayerEquip.勇士护手 && equip <= PlayerEquip.帝皇护手;
    }

    int fn_GetEquipMaxValue(PlayerEquip equip)
    {
        return int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, (int)equip, "maxValue").ToString());
    }

    /// <summary>
    /// Applies what an item gives while worn: a pearl raises the shield with the pearl HP, gloves
    /// add their table value to the extra power. isMainEquip is false for a second item worn
    /// for a while.
    /// </summary>
    public void fn_AddEquipEffect_Init(bool isMainEquip, PlayerEquip equip)
    {
        Debug.Log(AVATAR.avatarName + "  装备效果：" + equip + "  isMainEquip:" + isMainEquip);
        if (equip == PlayerEquip.无) return;

        if (fn_isUseBauZhu(equip)) {
            fn_ShowShield(AVATAR.BaoZhuHp);
        } else if (fn_isUseHuShou(equip)) {
            ExtraPower += fn_GetEquipMaxValue(equip);
        }
    }

    public void fn_RemoveEquipEffect(bool isMainEquip, PlayerEquip equip)
    {
        Debug.Log(AVATAR.avatarName + "  移除装备效果：" + equip + "  isMainEquip:" + isMainEquip);
        if (equip == PlayerEquip.无) return;

        if (fn_isUseBauZhu(equip)) {
            fn_HideShield();
        } else if (fn_isUseHuShou(equip)) {
            ExtraPower = Mathf.Max(0, ExtraPower - fn_GetEquipMaxValue(equip));
        }
    }

    /// <summary> At each round start the pearl shield shows the pearl HP the server holds. </summary>
    public void fn_EquipSetting_RoundStart(PlayerEquip equip, int RoundNum)
    {
        if (fn_isUseBauZhu(equip)) {
            fn_ShowShield(AVATAR.BaoZhuHp);
        }
    }

    void fn_ShowShield(int hp)
    {
        if (ShieldHPText == null) ShieldHPText = Icon_Shield.GetComponentInChildren<Text>();
        ShieldHP = Mathf.Max(0, hp);
        if (ShieldHPText) ShieldHPText.text = ShieldHP.ToString();
        Icon_Shield.SetActive(true);
        if (PS_LightWall) {
            PS_LightWall.SetActive(ShieldHP > 0);
            WallBasePos = PS_LightWall.transform.position;
        }
    }

    public void fn_HideShield()
    {
        ShieldHP = 0;
        Icon_Shield.SetActive(false);
        if (PS_LightWall) PS_LightWall.SetActive(false);
    }

    /// <summary> The shield takes the blow locally; the wall dips once. </summary>
    public void fn_UpdateShieldHP(int value)
    {
        if (!Icon_Shield.activeSelf) return;
        ShieldHP = Mathf.Max(0, ShieldHP + value);
        if (ShieldHPText) ShieldHPText.text = ShieldHP.ToString();
        if (PS_LightWall && PS_LightWall.activeSelf) StartCoroutine(IE_ShowPearlDef());
    }

    /// <summary> After a fight the shield shows the pearl HP the server reported again. </summary>
    public void fn_AffterRecoverShield()
    {
        if (fn_isUseBauZhu(playerEquip) || fn_isUseBauZhu(playerEquip2)) {
            fn_ShowShield(AVATAR.BaoZhuHp);
        }
    }
    #endregion

    #region 其他
    /// <summary>
    /// Keeps the supply soldiers the server sends; IE_WaitSupplySoldiers places them.
    /// </summary>
    public void fn_SetBattleSupplySoldiers(List<object> SoldierList, bool isRoundStart)
    {
        Debug.Log(AVATAR.avatarName + "  设置补兵数据  isRoundStart:" + isRoundStart + "  Count:" + SoldierList.Count);
        WD_BattleSupplySoldiers = SoldierList;
        ExdSupplyNum = SoldierList.Count;
    }

    /// <summary>
    /// Index 0 of the stored pair: soldier ID to its evened-out HP; index 1: soldier ID to the
    /// block it moves to (read by Wait_FroutOrder_AverageHP).
    /// </summary>
    public void fn_AddOrderData_AverageHP(int oID, Dictionary<int, int> SoldiersPos, Dictionary<int, int> AverageHP)
    {
        WD_FroutOrder_AverageHP[oID] = new List<Dictionary<int, int>> { AverageHP, SoldiersPos };
    }

    /// <summary>
    /// Shows the short battle notice IDS_BATTLE_&lt;TextType&gt; ("Supply", "CallHelp", "Spare");
    /// xxx in the text becomes Value.
    /// </summary>
    public void shell_ShowSmallText(string TextType, int Value)
    {
        string showStr = Localization.Get("IDS_BATTLE_" + TextType).Replace("xxx", Value.ToString());
        StopCoroutine("Sub_ShowSmallText");
        StartCoroutine("Sub_ShowSmallText", showStr);
    }

    /// <summary> 1 lights the screen edge (a skill mode is on), 0 fades it out, in 0.3 s. </summary>
    public IEnumerator IE_EdgeLightShow(int OnOff)
    {
        Image EdgeLight = Img_HeroPic.transform.parent.Find("EdgeLight").GetComponent<Image>();
        float target = OnOff == 1 ? 1 : 0;
        Color c = EdgeLight.color;
        if (OnOff == 1) EdgeLight.gameObject.SetActive(true);
        while (c.a != target) {
            c.a = Mathf.MoveTowards(c.a, target, Time.deltaTime / 0.3f);
            EdgeLight.color = c;
            yield return null;
        }
        if (OnOff != 1) EdgeLight.gameObject.SetActive(false);
    }

    CoordXY GetXY(int id)
    {
        CoordXY r;
        r.x = id % LISTNUM_X;
        r.y = id / LISTNUM_X;
        return r;
    }
    #endregion
}
