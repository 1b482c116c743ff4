/*
 * Forwards a click on a hero item to the injected shared script, opening info for the HeroId set
 * when the item was drawn.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickHeroIcon : MonoBehaviour, IPointerClickHandler
{
    //被点击的英雄ID
    [HideInInspector]
    public int HeroId;
    //动态预置体时注入
    public ZJ_ShareScript ZhuJianScript;

    void Start()
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        ZhuJianScript.pb_OpenHeroInfo(HeroId);
    }

}
