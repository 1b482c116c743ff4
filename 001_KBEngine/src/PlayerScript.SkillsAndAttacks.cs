/*
 * Manages one player's hero skill. It swaps in the skill component that matches a hero ID, then
 * loads that hero's row from the JSON skill table to set the cost, uses per round, and either a
 * cooldown or a charge bar. A skill use is sent to the server by fn_reqUseSkill_Server, and the
 * result comes back through Exe_UseSkill. That coroutine plays the effects, runs the skill
 * component, syncs HP, AP and power, then resets skill state in fn_UseSkill_Exit. Floating gain
 * text is queued in PowArray and shown one entry every 0.3 s, guarded by isLoopAddPower. The team
 * helpers share the AttackSoldiers list and test each entry before use, because entries can be
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// Replaces the skill component on this GameObject with the class that matches hID and keeps it
    /// in SkillScript. Any exception is passed to UI.inst.AddTestText_Error and not rethrown, so
    /// callers never see a failure here.
    /// </summary>
    private void fn_AddSkillComponent(int hID) {
        try
        {
        Debug.Log("fn_AddSkillComponent  hID:"+hID+"  CurScript:"+SkillScript);

        // The old component clears its own objects first and is removed with DestroyImmediate, not
        // Destroy, so it is gone in this frame before the new AddComponent runs and only one skill
        // component is left on the object.
        if (SkillScript != null) {
            SkillScript.fn_ClearObjects();
            DestroyImmediate(SkillScript);
        }

        // An ID with no case (hero 0 of the tutorial and the boss) gets the base skill.
        switch (hID)
        {
            // Each case ties one numeric hero ID to one skill class, so a new hero needs its own
            // case here; the same ID in two cases would not compile.
            case 35:
                SkillScript = gameObject.AddComponent<A_ZhaoShe>();
                break;
            case 15:
                SkillScript = gameObject.AddComponent<A_PingYuanJun>();
                break;
            case 70:
                SkillScript = gameObject.AddComponent<A_MiYue>();
                break;
            case 39:
                SkillScript = gameObject.AddComponent<A_XiangYan>();
                break;
            case 7:
                SkillScript = gameObject.AddComponent<A_SongXiangGong>();
                break;
            case 29:
                SkillScript = gameObject.AddComponent<B_WeiRan>();
                break;
            case 33:
                SkillScript = gameObject.AddComponent<B_SunBin>();
                break;
            case 34:
                SkillScript = gameObject.AddComponent<B_PangJuan>();
                break;
            case 4:
                SkillScript = gameObject.AddComponent<B_QiHuanGong>();
                break;
            case 23:
                SkillScript = gameObject.AddComponent<B_WuZiXu>();
                break;
            case 62:
                SkillScript = gameObject.AddComponent<B_GuiGuZi>();
                break;
            case 37:
                SkillScript = gameObject.AddComponent<B_SiMaCuo>();
                break;
            case 31:
                SkillScript = gameObject.AddComponent<B_SunWu>();
                break;
            case 32:
                SkillScript = gameObject.AddComponent<B_WuQi>();
                break;
            case 8:
                SkillScript = gameObject.AddComponent<C_QinMuGong>();
                break;
            case 13:
                SkillScript = gameObject.AddComponent<C_XinLingJun>();
                break;
            case 40:
                SkillScript = gameObject.AddComponent<C_YueYi>();
                break;
            case 43:
                SkillScript = gameObject.AddComponent<C_LianPo>();
                break;
            case 49:
                SkillScript = gameObject.AddComponent<C_MengTian>();
                break;
            case 55:
                SkillScript = gameObject.AddComponent<C_MoZi>();
                break;
            case 60:
                SkillScript = gameObject.AddComponent<C_ZhuangZi>();
                break;
            case 10:
                SkillScript = gameObject.AddComponent<D_WuLingWang>();
                break;
            case 12:
                SkillScript = gameObject.AddComponent<D_GouJian>();
                break;
            case 21:
                SkillScript = gameObject.AddComponent<D_ShangYang>();
                break;
            case 47:
                SkillScript = gameObject.AddComponent<D_MengAo>();
                break;
            case 48:
                SkillScript = gameObject.AddComponent<D_MengWu>();
                break;
            case 52:
                SkillScript = gameObject.AddComponent<D_BoLe>();
                break;
            case 53:
                SkillScript = gameObject.AddComponent<D_LuBan>();
                break;
            case 56:
                SkillScript = gameObject.AddComponent<D_KongZi>();
                break;
            case 57:
                SkillScript = gameObject.AddComponent<D_MengZi>();
                break;
            case 59:
                SkillScript = gameObject.AddComponent<D_LaoZi>();
                break;
            case 67:
                SkillScript = gameObject.AddComponent<D_MengJiangNv>();
                break;
            case 6:
                SkillScript = gameObject.AddComponent<E_ChuZhuangWang>();
                break;
            case 18:
                SkillScript = gameObject.AddComponent<E_ZhaoGao>();
                break;
            case 22:
                SkillScript = gameObject.AddComponent<E_GuanZhong>();
                break;
            case 25:
                SkillScript = gameObject.AddComponent<E_ZhangYi>();
                break;
            case 26:
                SkillScript = gameObject.AddComponent<E_SuQin>();
                break;
            case 27:
                SkillScript = gameObject.AddComponent<E_GongSunYan>();
                break;
            case 36:
                SkillScript = gameObject.AddComponent<E_ZhaoKuo>();
                break;
            case 61:
                SkillScript = gameObject.AddComponent<E_HanFei>();
                break;
            case 19:
                SkillScript = gameObject.AddComponent<E_LiSi>();
                break;
            case 66:
                SkillScript = gameObject.AddComponent<E_DongShi>();
                break;
            case 1:
                SkillScript = gameObject.AddComponent<F_QinShiHuang>();
                break;
            case 3:
                SkillScript = gameObject.AddComponent<F_ZhouYouWang>();
                break;
            case 9:
                SkillScript = gameObject.AddComponent<F_WeiYiGong>();
                break;
            case 38:
                SkillScript = gameObject.AddComponent<F_XianZhen>();
                break;
            case 41:
                SkillScript = gameObject.AddComponent<F_BaiQi>();
                break;
            case 2:
                SkillScript = gameObject.AddComponent<G_HuHai>();
                break;
            case 16:
                SkillScript = gameObject.AddComponent<G_ChunShenJun>();
                break;
            case 42:
                SkillScript = gameObject.AddComponent<G_LiMu>();
                break;
            case 54:
                SkillScript = gameObject.AddComponent<G_BianQue>();
                break;
            case 64:
                SkillScript = gameObject.AddComponent<G_QuYuan>();
                break;
            case 68:
                SkillScript = gameObject.AddComponent<G_LiJi>();
                break;
            case 5:
                SkillScript = gameObject.AddComponent<H_JinWenGong>();
                break;
            case 28:
                SkillScript = gameObject.AddComponent<H_ChenZhen>();
                break;
            case 46:
                SkillScript = gameObject.AddComponent<H_WangLi>();
                break;
            case 45:
                SkillScript = gameObject.AddComponent<H_WangBen>();
                break;
            case 44:
                SkillScript = gameObject.AddComponent<H_WangJian>();
                break;
            case 58:
                SkillScript = gameObject.AddComponent<H_XunZi>();
                break;
            case 50:
                SkillScript = gameObject.AddComponent<H_MengYi>();
                break;
            case 65:
                SkillScript = gameObject.AddComponent<H_XiShi>();
                break;
            case 69:
                SkillScript = gameObject.AddComponent<H_XiaJi>();
                break;
            case 14:
                SkillScript = gameObject.AddComponent<I_MengChangJun>();
                break;
            case 20:
                SkillScript = gameObject.AddComponent<I_LvBuWei>();
                break;
            case 30:
                SkillScript = gameObject.AddComponent<I_TianDan>();
                break;
            case 63:
                SkillScript = gameObject.AddComponent<I_ZouYan>();
                break;
            case 11:
                SkillScript = gameObject.AddComponent<J_FuChai>();
                break;
            case 17:
                SkillScript = gameObject.AddComponent<J_GuoKai>();
                break;
            case 24:
                SkillScript = gameObject.AddComponent<J_FanLi>();
                break;
            case 51:
                SkillScript = gameObject.AddComponent<J_JingKe>();
                break;
            default:
                SkillScript = gameObject.AddComponent<HeroClass.Skill_Base>();
                break;
        }

        Debug.Log(AVATAR.avatarName+"  设置技能脚本： "+hID+"  检查当前有无脚本："+SkillScript);
    } catch (Exception ex)
    {
        UI.inst.AddTestText_Error(ex);
    }
    }

    // 点对点感叹号移动(落点位置，飞行时间)
    public IEnumerator FX_PointFly(Vector2 StartPos, Vector2 EndPos,string ColorType="Battle"){

        // The distance is measured in units of 1280 pixels, so two points 640 px apart give 0.5.
        // The step at 290 divides by it, which makes short flights speed up faster. If StartPos
        // equals EndPos it is 0, speed becomes infinite, Lerp clamps to EndPos and the loop ends
        // after one frame.
        float distance = Vector2.Distance(StartPos, EndPos)/1280;

        // Each call clones Ref_Trail, so several flights can run at once; the clone is destroyed
        // when its flight ends.
        Transform NewTrail = Instantiate(Ref_Trail.gameObject).GetComponent<Transform>(); // 分拆药效动画
        NewTrail.gameObject.SetActive(true);
        float Size=1;
        // This is the colour for "Battle" and for any ColorType not matched below.
        Color EffColor = new Color(0.55f,0.47f,0.25f,0.5f);

        if(ColorType=="Skill"){
            EffColor = new Color(0.3f,0.49f,0.8f,0.5f);
            Size=1.6f;
        }else if(ColorType=="ExtAP"){
            EffColor = new Color(0.27f,0.39f,0.9f,0.5f);
            Size=2;
        }else if(ColorType=="Force"){
            EffColor = new Color(0.35f,0.55f,0.85f,0.7f);
            Size=1.6f;
        }

        TrailRenderer TR = NewTrail.GetComponent<TrailRenderer>();
        TR.enabled = false;
        // Size scales both widths and the trail lifetime, for example 1.6 for "Skill" and 2 for
        // "ExtAP".
        TR.startWidth *= Size;
        TR.endWidth *= Size;
        TR.time *= Size;

        // "Force" first gets the 1.6 scaling, then its lifetime is set to a fixed 3 seconds.
        if (ColorType == "Force")
            TR.time = 3;
        
        NewTrail.GetComponent<Renderer>().material.SetColor("_TintColor",EffColor);
        NewTrail.GetComponent<SpriteRenderer>().color = EffColor;

        float delay = 0.0f;
        float speed = 0.0f;
        // Half the time the x axis gets the larger exponent. With run1 = 2.5 and run2 = 1.1, y
        // moves almost linearly while x lags early and catches up late, which bends the path; the
        // swap picks which axis leads.
        bool isHighUp = UnityEngine.Random.Range(0,10) < 5;
        float flyMinHeight = UnityEngine.Random.Range(1.0f,1.2f);
        float flyMaxHeight = UnityEngine.Random.Range(1.2f,3.0f);
        float run1 = isHighUp ? flyMaxHeight : flyMinHeight;
        float run2 = isHighUp ? flyMinHeight : flyMaxHeight;
        TR.enabled = true;

        while (delay < 1.0f)
        {
            // Speed grows each frame and delay grows by half of (frame time + speed), so the
            // flight accelerates until delay reaches 1.
            speed += Time.deltaTime*0.1f/distance;
            delay += (Time.deltaTime+speed)*.5f;
            // StartPos and EndPos are offsets from the screen centre, as fn_GetObjectViewCoord and
            // fn_GetRectViewCoord return them. Half the screen size is added back, and z = 10
            // places the trail 10 units in front of the main camera.
            Vector3 MovePos = new Vector3(Mathf.Lerp(StartPos.x, EndPos.x, Mathf.Pow(delay,run1)), Mathf.Lerp(StartPos.y, EndPos.y, Mathf.Pow(delay,run2))) + new Vector3(Screen.width,Screen.height,20)/2;
            NewTrail.position = Camera.main.ScreenToWorldPoint(MovePos);

            yield return null;
        }

        // The extra AP for "ExtAP" is granted only when the trail arrives, not when it starts.
        if (ColorType == "ExtAP") {
            fn_AddAP_DnyShow(1); //道兵额外体力
        } 

        Destroy(NewTrail.gameObject);
    }

    /// <summary>
    /// Takes a point 0.5 units above the transform, converts it to screen pixels and returns it as
    /// an offset from the screen centre, the form FX_PointFly expects.
    /// </summary>
    public Vector2 fn_GetObjectViewCoord(Transform Trans){
        return Camera.main.WorldToScreenPoint(Trans.position+Vector3.up*0.5f)-new Vector3(Screen.width,Screen.height)/2;
    }

    public Vector2 fn_GetRectViewCoord(GameObject rect){
        // Uses the UI object's world position directly as screen pixels. The integer halving drops
        // half a pixel on odd screen sizes.
        return rect.transform.position-new Vector3(Screen.width/2,Screen.height/2);
    }

    /// <summary>
    /// Every message goes into one queue. A new display loop starts only when none is running, so
    /// messages added during a loop wait their turn.
    /// </summary>
    private void fn_AddShowDnyInfo(string AddInfo){
        PowArray.Add((object)AddInfo);

        if (!isLoopAddPower) {
            StartCoroutine(fn_StartLoopShow());
        }
    }

    /// <summary>
    /// Shows the queued texts in order, 0.3 s apart. Starting IE_ShowAddPowerText by its string
    /// name is what lets StopCoroutine cut off the previous text. The while condition is checked
    /// again after each wait, so a message added during the last wait is still shown before the
    /// flag is cleared.
    /// </summary>
    private IEnumerator fn_StartLoopShow(){
        isLoopAddPower = true;

        while (PowArray.Count>0){
            StopCoroutine("IE_ShowAddPowerText");
            StartCoroutine("IE_ShowAddPowerText",PowArray[0].ToString());
            PowArray.RemoveAt(0);
            yield return new WaitForSeconds(0.3f);
        }

        isLoopAddPower = false;
    }

    /// <summary>
    /// StartDelay falls by 4 per second, so in about 0.25 s the text moves from y = 0 down to y =
    /// -15 (Lerp clamps at the end). It then stays for 1 s and hides, keeping its original x.
    /// </summary>
    private IEnumerator IE_ShowAddPowerText(string AddValueText){
        Rect_AddPowerText.GetComponent<Text>().text = AddValueText;

        float px = Rect_AddPowerText.anchoredPosition.x;

        Rect_AddPowerText.gameObject.SetActive(true);

        float StartDelay = 1;

        while(StartDelay>0){
            StartDelay -= Time.deltaTime*4;
            Rect_AddPowerText.anchoredPosition = new Vector2(px,Mathf.Lerp(-15,0,StartDelay));
            yield return null;
        }
        
        yield return new WaitForSeconds(1);

        Rect_AddPowerText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Width is the charge as a percentage: 3 of 6 gives 50. The 0.1 floor keeps the bar from
    /// reaching zero width, and a full charge tints the child orange. A maximum of 0 shows a full
    /// white bar and avoids dividing by zero.
    /// </summary>
    private void fn_SetPowerFill(){ // 超常技能的充能条6格子，这里是从0-6格完成变化

        if (SkillPower_Max != 0){
            float FillX = Mathf.Max(0.1f, ((float)SkillPower/SkillPower_Max)*100);

            Rect_PowerBar.sizeDelta = new Vector2(FillX, 8);

            Rect_PowerBar.GetChild(0).GetComponent<Image>().color = SkillPower!=SkillPower_Max ? Color.white : new Color(1,0.7f,0.3f);
        }else{
            Rect_PowerBar.sizeDelta = new Vector2(100, 8);

            Rect_PowerBar.GetChild(0).GetComponent<Image>().color = Color.white;
        }
    }

    public bool fn_IsPowerSkill(){ // 获取当前角色是否因为是超常技能而提前结束回合。
        return isSkillPowerMode;
    }

    public void fn_SetSkillMode(bool Mode){ // 设置技能模式(是否启用技能模式，还是说是否是技能模式)
        isSkillMode = Mode;
    }

    private void fn_SetCallHelpPosMode(bool Mode){
        isCallHelpPosMode = Mode;
    }

    private void fn_SetFarMoveNum(int HeroID){
        // The value comes from AVATAR for the given hero ID; fn_SetSkillParament passes the base
        // hero ID.
        FarMoveNum = AVATAR.fn_GetFarMoveNum(HeroID);

        Debug.Log("主将："+HeroID+"  FarMoveNum:"+FarMoveNum);
    }

    /// <summary>
    /// Sets, not adds, the two values based on MapParamArray[6] and AVATAR.SpID, and leaves them
    /// unchanged when no rule matches, so callers must start them at 0. For example, map 4 with
    /// SpID 6 gives cost -2 and cooldown -1, which are later added to the table values.
    /// </summary>
    private void fn_GetIllPara_EX(ref int Consume_Dec,ref int CoolDown_Dec){ // 获取地图不利状态(消耗-1) 
        
        int map_id = (int)AVATAR.MapParamArray[6];

        if (map_id == 3 && AVATAR.SpID == 5){ // 高消耗技能（消耗-更多一点）
            Consume_Dec = -1;
        }else if (map_id == 3 && AVATAR.SpID == 6){ // 连击技能（消耗-更多一点）
            Consume_Dec = -2;
        }else if (map_id == 4) {
            switch(AVATAR.SpID) {
                case 2: // 首次技能
                    CoolDown_Dec = -1;
                    return;
                case 3: // 锦集技能
                    Consume_Dec = -1;
                    return;
                case 5: // 大招
                    CoolDown_Dec = -1;
                    Consume_Dec = -1;
                    return;
                case 6: // 正福2连击技能
                    CoolDown_Dec = -1;
                    Consume_Dec = -2;
                    return;
                case 7: // 大招2 风暴镇压
                    CoolDown_Dec = -1;
                    Consume_Dec = -2;
                    return;
            }
        }
    }

    /// <summary>
    /// Reads the hero's skill row and sets cost, uses per round, click or drag mode, and either the
    /// charge bar or the cooldown display. The force and FarMoveNum setup runs before the early
    /// return, so it still happens for ID 0, ID 100 or a missing row. Errors are reported and
    /// swallowed.
    /// </summary>
    public void fn_SetSkillParament(int hID) // 设置技能参数
    {
        Debug.Log("fn_SetSkillParamentfn_SetSkillParamentfn_SetSkillParamentfn_SetSkillParamentfn_SetSkillParamentfn_SetSkillParamentfn_SetSkillParament");

        try {
        HeroSkillData = JSonLoader.self.GetTableRow(JSonLoader.self.HeroSkillList, hID);
        
        if (spaceType != 4){ // 训练场无特性显示
            fn_SetInitForce();

            // FarMoveNum is set only for player 1 when that player is a fighter and has a base
            // hero ID above 0.
            if (fn_isPlayer1() && UI.inst.isFighter(UI.inst.player().id) && AVATAR.CurHeroID_Base > 0)
                fn_SetFarMoveNum(AVATAR.CurHeroID_Base); // 使用主将真实ID   
        }
        

        if (hID == 0 || HeroSkillData == null || hID == 100){
            Debug.LogWarning("没有获取到主将ID："+hID); 
            return;
        }

        SkillLimitSoldierLV = AVATAR.LimitSoldierLV;

        Debug.Log("*********************************************主将ID："+hID+"  Name:"+HeroSkillData["heroName"] + "AVATAR.LimitSoldierLV:"+ AVATAR.LimitSoldierLV);

        Text_HeroName.text = Localization.Get(HeroSkillData["heroName"].ToString()); // 设置主将名字
        string skillName = HeroSkillData["skillName"].ToString(); // 设置技能名字

        SkillButtonScript.transform.GetChild(0).GetComponent<Text>().text =  Localization.Get(skillName);
        SkillTextAnim.transform.Find("Text_SkillName/SkillName").GetComponent<Text>().text = Localization.Get(skillName);
        SkillTextAnim.transform.Find("HeroPic").GetComponent<Image>().sprite = Img_HeroPic.sprite;

        Img_HeroPic.sprite = Img_HeroPic.sprite;

        int Consume_Dec = 0;
        int CoolDown_Dec = 0;

        fn_GetIllPara_EX(ref Consume_Dec,ref CoolDown_Dec); // 获取地图不利状态(消耗-1)

        // Example: actionCost 3 on map 4 with SpID 6 gives 3 - 2 = 1; any negative result is
        // clamped to 0.
        SkillConsume_Org = (int)HeroSkillData["actionCost"] + Consume_Dec; // 获取技能点

        if (SkillConsume_Org < 0)
            SkillConsume_Org = 0;

        // && binds tighter than ||, so the white ring lowers costs of 2 or more and the yellow
        // ring lowers costs of 1 or more. A cost of 1 becomes 0 only with the yellow ring.
        // SkillConsume_Org keeps the value before the ring, so skl_ResetSkillConsume restores it
        // without the ring discount.
        if (playerEquip == PlayerEquip.白玉指环 && SkillConsume_Org>=2 || playerEquip == PlayerEquip.黄玉指环 && SkillConsume_Org >= 1)
            fn_SetSkillConsume(SkillConsume_Org - 1);
        else
            fn_SetSkillConsume(SkillConsume_Org);

        MaxSkillNum = (int)HeroSkillData["useNum"]; // 获取技能每回合可使用次数
        // Only 0 maps to true; both 1 (drag) and 2 (direct) give false.
        Click_Drag = (int)HeroSkillData["click_drag"]==0 ? true : false; // 获取技能点击或拖动
        // click_drag = 0.点击 1.拖动 2.直接发动

        int SkillPowerMax =(int)HeroSkillData["power"];
        isSkillPowerMode = SkillPowerMax>0; // 设置技能采用充能模式
        // pickOne = 0.选择一个 1.选择二个(第二个目标交换)
        pickOne_DragTow = (int)HeroSkillData["pickOne"]; //英集，超常需要拖动基础技能为2个目标。

        // MP_level and CH_level are only written to the log below.
        int MP_level = AVATAR.GetAbilityMaxLevel(fn_GetHeroAbilitiesCell(), 6);
        int CH_level = AVATAR.GetAbilityMaxLevel(fn_GetHeroAbilitiesCell(), 4);

        Debug.Log(">-----------------------  avatarName:"+ AVATAR.avatarName+"  MP:"+ MP_level+"  CH:"+ CH_level);

        // A power value above 0 selects charge mode. fn_UpdatePowerMax(0) does not change the
        // maximum; it only refreshes the "/max" label.
        if (isSkillPowerMode){ // 根据技能模式显示CD/充能条
            BT_ConerR.SetActive(false);
            BT_Power.SetActive(true);

            SkillPower_Max = SkillPowerMax;
            fn_UpdatePowerMax(0);
        }else{
            fn_SetSkillCoolDown((int)AVATAR.getDefinedProperty("skillCoolDown"));
            // 获取技能冷却时间(加上资质弱化BUFF)
            SkillFreezeRound_Max = (int)HeroSkillData["coolDown"]+CoolDown_Dec;
            
            // The cooldown corner is shown only for a maximum cooldown above 1, the same threshold
            // fn_UpdateFreezeNumShow uses.
            if (SkillFreezeRound_Max>1){ // 技能冷却大于1
                BT_ConerR.SetActive(true);   
            }

            BT_Power.SetActive(false);
        }

            Debug.Log("Text_HeroName: "+Text_HeroName.GetComponent<Text>().text
                    +" SkillConsume: "+SkillConsume
                    +" MaxSkillNum: "+MaxSkillNum
                    +" Click_Drag: " + Click_Drag.ToString()
                    +" isSkillPowerMode: "+isSkillPowerMode.ToString()
                    +" SkillPower_Max: "+SkillPower_Max
                    +" SkillFreezeRound_Max: "+SkillFreezeRound_Max);
        }catch (Exception ex){
            UI.inst.AddTestText_Error(ex);
        }
    }

    public List<object> fn_GetHeroAbilitiesCell(){ // 获取技能系别资质列表
        return (List<object>)AVATAR.getDefinedProperty("heroAbilitiesCell");
    }

    private void fn_UpdatePowerMax(int Value) {
        // Adds Value to the maximum, so passing 0 just redraws the label.
        SkillPower_Max += Value;
        Text_PowerMax.text = "/" + SkillPower_Max;
    }

    public void fn_UpdateFreezeNumShow(int CurFreezeNum){
        Debug.Log("----------------fn_UpdateFreezeNumShow  SkillNum:"+SkillNum);

        // Nothing is shown for cooldowns of 1 or less. With no skill uses left it shows the full
        // cooldown, otherwise the current count.
        if (SkillFreezeRound_Max>1)
            Text_FreezeRound.text = SkillNum==0 ? SkillFreezeRound_Max.ToString() : CurFreezeNum+"";
    }

    public void skl_ResetSkillConsume(){
        // Drops any ring discount applied in fn_SetSkillParament, because SkillConsume_Org holds
        // the cost before the ring.
        SkillConsume = SkillConsume_Org;

        Text_SkillConsume.text = SkillConsume.ToString();
    }

    public void fn_SetSkillConsume(int ConsumeValue){
        SkillConsume = ConsumeValue;
        Text_SkillConsume.text = SkillConsume.ToString();
    }

    public void fn_reqUseSkill_Server(int para1, int para2, int para3, Vector2 pos1, Vector2 pos2) {
        
        // Input is switched off and the skill button disabled before the request is sent; the
        // result arrives later through Exe_UseSkill.
        ActivePlayer = false;

        fn_ClearAllShow(); // 清除局部显示

        SkillButtonScript.fn_OffInteract();

        AVATAR.reqSkill(AVATAR.GetOperateID, para1, para2, para3, pos1, pos2);
    }

    public void Exe_UseSkill(List<object> Data){
        StartCoroutine(IE_UseSkill(Data));
    }

    /// <summary>
    /// Data layout: [0] operator ID, [1] skillID, [2] soldiers, [3] card HP, [4] card IDs, [5]
    /// damage results. For skillID 1 only, [6] and [7] hold the hero and target as (pos, area). A
    /// different layout makes these casts throw inside the coroutine.
    /// </summary>
    private IEnumerator IE_UseSkill(List<object> Data){

        int oID = (int)Data[0];
        int skillID = (int)Data[1];

        List<object> soldiersList = (List<object>)Data[2]; // 英魂士兵参加技能
        List<object> hpList = (List<object>)Data[3]; // 卡牌的生命
        List<object> idList = (List<object>)Data[4]; // 卡牌的ID
        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList = (Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>>)Data[5]; //技能伤害结果


        // IDs above 1 go to fn_SkillOut_More, and yield break skips fn_UseSkill_Exit and the
        // tutorial steps below. ID 1 is the main skill, 0 is a failure, and 0 or negative IDs
        // still reach the reset.
        if (skillID >1)
        {            
            yield return StartCoroutine(SkillScript.fn_SkillOut_More(oID,skillID, soldiersList, hpList, idList));
            yield break;
        } else if (skillID == 1) {

            UseSkillNum++; // 当回合使用技能计数++
            // A use resets the combo count to -1 and spends one of this round's uses before any
            // effect plays.
            ComboNum = -1;
            SkillNum--; // 剩余技能次数-1
            StartCoroutine(Wait_SyncHeroAp(oID));

            Vector2 hero_pos =(Vector2)Data[6];
            Vector2 soldier_pos = (Vector2)Data[7];
            int pos1 = (int)hero_pos.x;
            int area1 = (int)hero_pos.y;
            int pos2 = (int)soldier_pos.x;
            int area2 = (int)soldier_pos.y;
            Debug.Log("area1:"+area1+"  pos1:"+pos1 + "  area2:"+ area2 + "  pos2:"+ pos2);

            // For the local player the effect runs alongside the skill. For the opponent it is
            // awaited, so the hand gesture and skill result follow it.
            if (AVATAR.isPlayer()) // 自已及时显示技能动效
                StartCoroutine(fn_SkillFX());
            else
                yield return StartCoroutine(fn_SkillFX());
            
            // 判定是否需要显示手势描述效果
            if (!AVATAR.isPlayer() && area2 > -1)
            {
                Transform HeroBlock = Sub_GetSkillBlock(area2,pos2); // 目标
                Transform TargetHero = 0 <= area1 ? Sub_GetSkillBlock(area1,pos1) : HeroBlock;
                Vector3 StartPos = TargetHero.position;
                Vector3 EndPos = HeroBlock.position;
                Debug.Log("block1:" + TargetHero.parent.name + "." + TargetHero.name + "  block2:" + HeroBlock.parent.name + "." + HeroBlock.name);
                StartCoroutine(MainScript.IE_HandMotion(StartPos,EndPos));
                yield return StartCoroutine(MainScript.Wait_HandZoomTime());
            }
            Debug.Log("最终执行技能前  oID:"+oID);
            // Order matters: the skill resolves first, then the opponent's after-skill reaction,
            // then the HP sync, the AP removal and the power sync, each awaited before the next.
            yield return StartCoroutine(SkillScript.fn_SkillOut(oID,skillID, soldiersList, hpList, idList, FightList));

            //机动会使敌人中止攻击
            yield return StartCoroutine(oppScript.SkillScript.fn_AttackAffter_Skill(oID));
            
            yield return StartCoroutine(Wait_SyncHeroHp(oID));

            yield return StartCoroutine(Wait_RemoveSyncHeroAp(oID)); // 同步英魂体力

            yield return StartCoroutine(Wait_SyncHeroPw(oID));

            if (AVATAR.isPlayer()) { // 技能最后再显示console按钮
                fn_ActiveCallHelpBtn(true);
            }

        } else if (skillID == 0) {
            Debug.Log("技能使用没有成功");
        }

        // 技能处理完成，重置技能数据
        fn_UseSkill_Exit();

        // In the training space, a tutorial row whose Next is "skill" moves the tutorial on one
        // second after the skill.
        if (spaceType == 4)
        {
            // TUT第一回合教学
            if (TutorialBattle.self.CurTutRow["Next"].ToString() == "skill")
            {
                Debug.Log(">>>>>>>>>>>>>>>>>>>>下一步");
                yield return new WaitForSeconds(1);
                TutorialBattle.self.Click_NextTip();
            }

            fn_CheckTutRoundEndTips(); // 检查教学遮罩                
        }
    }

    /// <summary>
    /// Each entry maps a soldier ID to its new HP, and IDs no longer in SoldiersSets are skipped.
    /// The change is computed before the overwrite: HitPoint 10 and new value 6 pass -4 to
    /// fn_UpdateHP, then HP is set to 6.
    /// </summary>
    public void fn_OppUseSkill(int oID, Dictionary<int,int> hpDict){ // 敌方释放技能，出现减血封系特效，并减血
        
        MainScript.fn_PlayGlobalSound(MainScript.Sound_SkillWeaken);

        foreach (KeyValuePair<int, int> pair in hpDict)
        {
            if (!SoldiersSets.ContainsKey(pair.Key)) // 连击士兵已经死亡
                continue;

            //更新血量
            SoldierScript Soldier = SoldiersSets[pair.Key]; 
            
            Soldier.fn_UpdateHP(pair.Value - Soldier.HitPoint, ""); // 更新HP
            Soldier.fn_SetHP(pair.Value); 
            StartCoroutine(Soldier.IE_Shockwave(SoldierScript.ShockColor.Weaken)); // 冲击波特效
        }
    }

    // 技能区域
    private Transform Sub_GetSkillBlock(int areaId, int pos) {
        // Area 0 is the battle line, mirrored for player 2 so pos 0 becomes 5. Area 1 is this
        // player's team, 2 the opponent's team, 3 this player's barrack and 4 the opponent's
        // barrack. Any other area returns null.
        Transform block = null;
        if (areaId == 0) {
            if (!fn_isPlayer1()) pos = 5 - pos;
            block = BattleLine.GetChild(pos); // 攻击位置
        } else if (areaId == 1) {
            block = Player.GetChild(pos); // 队伍位置
        } else if (areaId == 2) {
            block = oppPlayer.GetChild(pos); // 队伍位置
        } else if (areaId == 3) {
            block = Barrack.GetChild(pos);
        } else if (areaId == 4) {
            block = oppScript.Barrack.GetChild(pos);
        }
        return block;
    }

    private void fn_UseSkill_Exit(){ // 技能释放流程结束，重置部分变量
        // Runs only for the local player. Skill mode and the button are reset, and actions are
        // reactivated only during the player's own round.
        if (AVATAR.isPlayer())
        { // 技能释放完成
            fn_SetSkillMode(false);//关闭技能模式+关闭技能描述手势按钮
            SkillButtonScript.fn_ResetButton();
            if (AVATAR.isSelfRound) // 非第一回合可以重置
                fn_CheckActiveAll();
        }
    }

    public void fn_TutorialTipsPart(bool mode)
    {
        // The tip shows only in the training space, for skills that are not click-type, and while
        // the tutorial level is below 100; true shows tip 1, false tip 0.
        if (spaceType != 4 || Click_Drag || TutorialLevel.self.fn_GetCurLevel()>=100)
            return;

        TutorialBattle.self.fn_ShowNoviceText(mode ? 1 : 0);
    }

    private void fn_PlayerSkill_RoundStart()
    {
        try
        {
            // Both round-start steps share one try block, so an exception in the first skips the
            // second.
            fn_SealRoundDec(); // 技能封系回合闭合
            fn_ResetDecHp_Lao(); // 获取当前老子对方减伤
        }
        catch (Exception ex)
        {
            UI.inst.AddTestText_Error(ex);
        }
    }

    private void fn_PlayerSkill_RoundEnd()
    { // 触发回合结束的技能被动
        try
        {
            if (UsingRenTu)
            {
                skl_CancelRenTu(); // 取消忍图的增伤
            }

            // A slot count below 3 means the lock-slot effect is active and is released here.
            if (SoldierSlotNum < 3)
            {
                skl_CancelLockSlot(); // 取消式锁图的锁定格子
            }

            // The bind counter counts down once per round end, updates its buff icon and stops at
            // 0.
            if (skl_BindHeroRound > 0)
            {
                skl_BindHeroRound--;
                fn_SetBufferNum(SkillIconID_ShuFu, skl_BindHeroRound);
            }

            fn_SetSkillMode(false);
        }
        catch (Exception ex)
        {
            UI.inst.AddTestText_Error(ex);
        }
    }

    // 技能动效片段
    public IEnumerator fn_SkillFX(bool ShowHeroPic = true){
        // The ring particles play first, and the name animation starts 0.1 s later. The coroutine
        // ends only when the particle count drops to zero, then the ring is hidden again.
        MainScript.fn_PlayGlobalSound(MainScript.Sound_SkillHoly);
       
        Transform Ring = HeroTrans.transform.Find("Ring");
        ParticleSystem ps = Ring.GetComponent<ParticleSystem>();//粒子播放器，拿到粒子对象进行操作
        Ring.gameObject.SetActive(true);//将预制体设置为活跃状态
        ps.Play();

        yield return new WaitForSeconds(0.1f);

        if (ShowHeroPic)
            StartCoroutine(fn_SkillNameAnim());

        while (ps.particleCount >0) 
        {
            yield return null;
        }

        Ring.gameObject.SetActive(false);//将预制体设置为非活跃状态
    }

    private IEnumerator fn_SkillNameAnim(){
        SkillTextAnim.gameObject.SetActive(true);//将文字设置为活跃状态

        // Stop then Play restarts the clip from the beginning even if it is already playing, and
        // the text object is hidden when it ends.
        SkillTextAnim.Stop();
        SkillTextAnim.Play();
        while (SkillTextAnim.isPlaying){//如果动画还在播放
            yield return null;
        }

        SkillTextAnim.gameObject.SetActive(false);//将文字设置为非活跃状态
    }

    public float GetAttackDelay{// 获取当前攻速
        get{ return AttackDelay; }
    }

    public void fn_AddKillNum(){ // 击杀计数      
        KillNum++;

    }

    public bool fn_CheckTeamAttackDone(){ // 检查队伍是否完成了攻击任务
        // True when no existing soldier in AttackSoldiers has isAttacking set. Destroyed entries
        // fail Unity's object test and are skipped, and an empty list returns true.
        bool Exe = true;
        for (int i=0 ; i<get_AttackCount() ; i++){
            
            if (AttackSoldiers[i]) {
               
                if (AttackSoldiers[i].isAttacking){
                   
                    Exe = false;
                    break;
                }

            }
        }
            
        return Exe;
    }

    private bool fn_CheckAttackDone_Once() {
        // Same check as fn_CheckTeamAttackDone, but on isAttackStep, so it reports the end of a
        // single attack step during multi-hit attacks.
        bool Exe = true;
        for (int i = 0; i < get_AttackCount() ; i++){
            // 如果某个存在的士兵正在执行攻击，那么这评判执行完毕
            if (AttackSoldiers[i]) {
                if (AttackSoldiers[i].isAttackStep) { // 检查队伍中是否有正在执行攻击的士兵
                    Exe = false;
                    break;
                }
            }
        }
        return Exe; // 检查队伍所有免疫是否执行结束，用于多次攻击
    }

    public void fn_AddSoldierToAttackArray(SoldierScript CurSoldier){ // 将士兵单位添加到队伍数组中，防止因滚动而导致队伍阵列变化
        // Soldiers are kept in the order added, so the team is unaffected when the grid scrolls;
        // fn_ResetAttackArray empties the list.
        AttackSoldiers.Add(CurSoldier);
    }

    private int get_AttackCount(){ // 获取存储的队伍关系的士兵数量，用于检查是否攻击完成
        return AttackSoldiers.Count;
    }

    public void fn_ResetAttackArray(){ // 重置攻击数组
        AttackSoldiers.Clear();
    }

    private void fn_TeamForward(float value){ // 队伍单位前进
        
        for (int i=0 ; i<get_AttackCount() ; i++){
            
            if (AttackSoldiers[i]) {
                // Dead soldiers with fn_NotRushTeam true stay in place; other dead soldiers move
                // at 30% of the step, so a value of 2 moves them 0.6. Movement is along each
                // soldier's own forward axis.
                float value2 = value;
                
                if (AttackSoldiers[i].HitPoint<=0){// 死亡的士兵渐渐退场
                    
                    if (AttackSoldiers[i].fn_NotRushTeam())
                        continue;

                    value2 = value*0.3f;
                }

                AttackSoldiers[i].fn_CheckMaJumpStart(); // 检查马匹跳跃攻击
                AttackSoldiers[i].transform.Translate(Vector3.forward * value2, Space.Self);
            }
        }
    }

    private void fn_TeamRunAnim() {
        for (int i=0 ; i<get_AttackCount() ; i++) {
            if (AttackSoldiers[i]) {
                // Entries destroyed since they were added fail the object test and are skipped
                // here and in the other team loops.
                AttackSoldiers[i].fn_RunAnimState(); // 队伍单位播放跑步动画
            }
        }
    }

    private void fn_TeamIdelAnim() {
        for (int i = 0; i < get_AttackCount(); i++) {
            if (AttackSoldiers[i]) {
                AttackSoldiers[i].fn_SetAnimState(SoldierScript.AnimState.Idel); // 队伍单位播放待机画面
            }
        }
    }

    private void fn_ClearTeamFightData() { // 清除攻击数据表中的记录
        for (int i=0 ; i<get_AttackCount() ; i++) {
            
            if (AttackSoldiers[i]) {
                AttackSoldiers[i].fn_ClearFightData(); // 清除交战数据(可能遇到攻击者已经销毁的情况)
            }
        }
    }

    public int GetSoldierParentBlockX(SoldierScript soldier) {
        // The column is the X of the parent's BlockScript plus the soldier's HoleOffsetMoveX, so
        // the soldier must be parented under a block.
        return soldier.transform.parent.GetComponent<BlockScript>().Coord_X + soldier.HoleOffsetMoveX;
    }
}
