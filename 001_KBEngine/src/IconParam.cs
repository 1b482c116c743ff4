/*
 * Represents one node of a UI map. A click is rejected unless one of its roads is open (id 105
 * excepted); otherwise the node registers itself with RandomMap and opens the frame for its type.
 * respOpenIcon restyles the node, and a battle node also opens its roads. That opening spreads
 * through NearIcons to neighbours that can be passed through. While unopened, box, mystery and
 * hot-spring nodes play looping idle animations in Update, phased by a random offset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


// 当前关卡的参数
public class IconParam : MonoBehaviour
{
    public enum IconType { Empty, Battle, Box, Mystery, HotSpring, Inn, Start, EndBattle, AwardBox }

    public IconType iconType = IconType.Battle;

    public int id = 0;
    public int num = 0;
    public Vector2 posXY = Vector2.zero;

    public bool isOpen = false;
    public bool isPass = false;
    public bool isFeeder = false;

    public RectTransform FeederrRect = null;
    public List<RectTransform> Roads = new List<RectTransform>();
    public List<IconParam> NearIcons = new List<IconParam>();

    RectTransform IconRect;
    /// <summary>
    /// Index 0 holds the closed sprite and index 1 the open one, as set by fn_SetIcon2Sprite and
    /// read by Sub_SwitchIconShow.
    /// </summary>
    public Sprite[] Icon2Sprite = new Sprite[2];
    public float offset = 0f;


    void Start()
    {
        // Random.Range with ints returns 0 to 7, so offset is one of 0, 0.5 … 3.5, which keeps
        // icons out of step in Update.
        offset = UnityEngine.Random.Range(0, 8) * 0.5f;
        IconRect = GetComponent<RectTransform>();
    }

    public void fn_SetIcon2Sprite(Sprite spr, Sprite sprOpen)
    {
        Icon2Sprite[0] = spr;
        Icon2Sprite[1] = sprOpen;
    }


    public void Click_IconType()
    {
        if (!Check_OpenRoad())
        {
            Debug.Log("此路不通 X:" + posXY.x + "  Y:" + posXY.y + "  " + DnyamicInfoManager.self);
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_OPENFRAME_RoadNoPass"), 3);
            
            return;
        }

        // Registration comes before the isOpen test, so clicks on already opened nodes are
        // recorded too.
        RandomMap.self.fn_SetClickIconID(id, this);

        // 小白引导
        if (RandomMap.self.Tut_Ill)
        {
            // The tutorial branch returns before the isOpen test and opens the battle frame for
            // any reachable node type.
            RandomMap.self.fn_OpenTutBattleFrame(true);
            return;
        }


        if (isOpen) return;

        switch (iconType)
        {
            // 只能打开已开的战场层图标，未开的无法点击
            case IconType.Battle:
                Debug.Log("点击战场  " + num);
                RandomMap.self.fn_OpenBattleFrame();
                break;
            case IconType.Box:
                Debug.Log("点击宝箱  " + num);
                RandomMap.self.fn_OpenBoxFrame(true);
                break;
            case IconType.Mystery:
                Debug.Log("点击轮盘  " + num);
                RandomMap.self.fn_OpenMysteryFrame(true);
                break;
            case IconType.HotSpring:
                Debug.Log("点击温泉  " + num);
                RandomMap.self.fn_OpenHotSpringFrame(true);
                break;
            case IconType.Inn:
                Debug.Log("点击客栈  " + num);
                RandomMap.self.fn_OpenInnFrame(true);
                break;
            case IconType.EndBattle:
                Debug.Log("点击最终战场  " + num);
                RandomMap.self.fn_OpenBattleFrame();
                break;
            case IconType.AwardBox:
                Debug.Log("点击最终奖励  " + num);
                // The award box opens no frame and sends its request directly with its id and 0.
                UI.inst.player().reqIllusoryOpenBox(id, 0);
                break;
        }
    }

    // 响应图标打开
    public void respOpenIcon(bool isOpen)
    {
        switch (iconType)
        {
            case IconType.Battle:
                Debug.Log("打开战场  num:" + num);
                
                // A battle node is always shown as open whatever the argument, then opens its
                // roads; the early return skips the shared call below.
                fn_SetIconOpen_Show(true);
                fn_OpenRoad();
                transform.Find("Swords").GetComponent<SwordRot>().isActive = false;
                return;
            case IconType.Box:
                Debug.Log("打开宝箱  id：" + id);
                break;
            case IconType.Mystery:
                Debug.Log("打开轮盘  id：" + id);
                break;
            case IconType.HotSpring:
                Debug.Log("打开温泉  id：" + id);
                break;
            case IconType.Inn:
                Debug.Log("打开客栈  " + num);
                break;
            case IconType.EndBattle:
                Debug.Log("打开最终战场  num:" + num);
                break;
            case IconType.AwardBox:
                Debug.Log("打开最终奖励 AwardBox  id：" + id);
                break;
        }

        fn_SetIconOpen_Show(isOpen);
    }


    public void fn_AddIcon(RectTransform IconRect)
    {
        NearIcons.Add(IconRect.GetComponent<IconParam>());
    }

    public void fn_AddRoad(RectTransform RoadRect)
    {
        Roads.Add(RoadRect);
    }

    // 打开连接的道路
    public void fn_OpenRoad(IconParam ExIcon = null)
    {
        
        // 道路显示
        foreach (var road in Roads)
        {
            // Marking a road open lets Check_OpenRoad accept clicks on any node whose Roads list
            // holds it.
            road.GetComponent<Image>().color = Color.white;
            road.GetComponent<RoadParam>().isOpen = true;
        }

        foreach (var nearIcon in NearIcons)
        {
            // 可以打开对方的  加载读条关卡   类型为战场且不是对象爸爸
            if (!nearIcon.isFeeder && (nearIcon.iconType == IconType.Battle || nearIcon.iconType == IconType.EndBattle || nearIcon.iconType == IconType.AwardBox))
            {
                if(nearIcon != ExIcon)
                {
                    RandomMap.self.fn_SetCurBattlePos(nearIcon.GetComponent<RectTransform>());
                }
            }

            // && binds tighter than ||, so the walk continues into any pass-through type, or into
            // a battle or final battle already passed; unpassed battles and award boxes stop it.
            if (Check_AllFilter(nearIcon) || (nearIcon.iconType == IconType.Battle || nearIcon.iconType == IconType.EndBattle) && nearIcon.isPass)
            {
                // ExIcon excludes only the immediate caller, so the walk does not go straight back
                // along the road it came from.
                if (nearIcon != ExIcon)
                {
                    nearIcon.fn_OpenRoad(this);
                }
            }
        }
    }

    // 对确定可以打开图标的过滤
    bool Check_AllFilter(IconParam scr)
    {
        // Battle, EndBattle and AwardBox are the only types left out.
        return scr.iconType == IconType.Start || scr.iconType == IconType.Empty
            || scr.iconType == IconType.Inn || scr.iconType == IconType.Box || scr.iconType == IconType.Mystery || scr.iconType == IconType.HotSpring;
    }

    // 打开过道路时，自身才可开启，保持自身道路状态
    bool Check_OpenRoad()
    {
        // 开始图标直接返回true
        if (this.id == 105) return true;

        bool isOpenRoad = false;
        foreach (var road in Roads)
        {
            if (road.GetComponent<RoadParam>().isOpen)
            {
                isOpenRoad = true;
                break;
            }
        }

        return isOpenRoad;
    }


    // 设置图标为打开的样式
    public void fn_SetIconOpen_Show(bool open)
    {
        isOpen = open;
        Transform swordT = transform.Find("Swords");

        switch (iconType)
        {
            // 战场  悬空剑C要消失重新倒计时
            case IconType.Battle:
                // Id 105 only gets isOpen set; its look and isPass stay as they are.
                if (this.id == 105) return;
                Sub_SwitchIconShow(open);
                if (open)
                {
                    swordT.gameObject.SetActive(false);
                }
                // A battle becomes passable only once open, which fn_OpenRoad tests before walking
                // through it.
                isPass = open;
                break;
            case IconType.EndBattle:
                Sub_SwitchIconShow(open);
                if (open)
                {
                    swordT.gameObject.SetActive(false);
                }
                isPass = open;
                break;
            // 轮盘
            case IconType.Mystery:
                GetComponent<Image>().material = open ? GeneralResources.self.GrayMaterial : GeneralResources.self.NormalMaterial;
                // These types count as passed whatever the open value; award boxes below never set
                // isPass.
                isPass = true;
                break;
            // 温泉
            case IconType.HotSpring:
                Sub_SwitchIconShow(open);
                isPass = true;
                break;
            // 宝箱
            case IconType.Box:
                Sub_SwitchIconShow(open);
                isPass = true;
                break;
            // 最终奖励的宝箱
            case IconType.AwardBox:
                Sub_SwitchIconShow(open);
                break;
            // 客栈与开始
            case IconType.Inn:
            case IconType.Start:
                GetComponent<Image>().material = open ? GeneralResources.self.GrayMaterial : GeneralResources.self.NormalMaterial;
                isPass = true;
                break;
        }
    }

    // 图标显示及大小切换
    void Sub_SwitchIconShow(bool open)
    {
        Image im = GetComponent<Image>();
        im.sprite = open ? Icon2Sprite[1] : Icon2Sprite[0];

        // The rect takes the pixel size of the sprite's texture, so each sprite shows at its own
        // size.
        GetComponent<RectTransform>().sizeDelta = new Vector2(im.sprite.texture.width, im.sprite.texture.height);
        if (open)
        {
            // Opening snaps the icon back to posXY, clearing any shake offset left by Update.
            GetComponent<RectTransform>().anchoredPosition = posXY;
        }
    }


    void Update()
    {
        if (!isOpen)
        {
            if (iconType == IconType.Box || iconType == IconType.AwardBox)
            {
                // value runs from 0.25 to 4.25 once every 4/3 s, and the box shakes only while it
                // is at most 1.75, 0.5 s per cycle. PingPong gives 0.25 at both ends, so the x
                // offset (5 - 20p) and angle (16p - 4) are 0 there; in between they swing within
                // ±5 and ±4.
                float value = (Time.time + offset) * 3.0f % 4.0f + 0.25f;
                if (value <= 1.75f)
                {
                    IconRect.anchoredPosition = new Vector2(posXY.x + (Mathf.PingPong(value, 0.5f) * -20.0f + 5.0f), posXY.y);
                    IconRect.localEulerAngles = new Vector3(0, 0, Mathf.PingPong(value, 0.5f) * 16.0f - 4.0f);
                }
                    
            }
            else if (iconType == IconType.Mystery)
            {
                // The squash runs while value is at most 2, two-thirds of each 4/3 s cycle. ss
                // peaks at 0.1, giving a scale of 0.95 by 1.1, and is 0 at value 0 and 2.
                float value = (Time.time + offset) * 3.0f % 4.0f;
                if (value <= 2f)
                {
                    float ss = Mathf.PingPong(value, 0.5f) * 0.2f;
                    IconRect.localScale = new Vector3(1f - ss / 2f, 1 + ss, 1);
                }
                    
            }
            else if(iconType == IconType.HotSpring)
            {
                // Half the rate gives a 2 s cycle with the stretch active for the first second; ss
                // peaks at 0.075, so the scale reaches 0.925 by 1.075.
                float value = ((Time.time + offset) * 2.0f % 4.0f);
                float ss = Mathf.PingPong(value, 0.5f) * 0.15f;
                if (value <= 2)
                {
                    IconRect.localScale = new Vector3(1f - ss, 1 + ss, 1);
                }
                    
            }
        }
    }

}
