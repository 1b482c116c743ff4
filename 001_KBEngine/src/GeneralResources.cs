/*
 * Holds inspector-assigned sprites, colors, prefabs and materials for other scripts to share
 * through the static self reference. The arrays are created at fixed lengths, but the lengths the
 * inspector serializes may replace them. Nothing in this class checks indexes, so callers must
 * stay within the lengths that are actually assigned.
 */
using UnityEngine;

public class GeneralResources : MonoBehaviour
{
    public static GeneralResources self;

    public Sprite[] HeroIcon = new Sprite[70];
    public Color[] Hero_BGColor = new Color[10];
    public Sprite[] HeroType = new Sprite[10];
    public enum CountryName
    {
        无, 齐, 楚, 燕, 韩, 赵, 魏, 秦
    }
    public Sprite[] PoetryIcon = new Sprite[3];

    public Sprite[] EquipIcon = new Sprite[32];
    public Sprite[] SoldierIcon = new Sprite[11];
    public Sprite[] ConerIcon = new Sprite[3];
    public Sprite[] BuyButtons = new Sprite[3];
    public Sprite IconCopper, IconGold, IconBook;
    public Sprite IconCopperBig;
    public Sprite[] ChargeIcon = new Sprite[6];
    public Sprite Soldier_Slot;

    public Color[] State_Color = new Color[7];

    public Transform[] SoldierPrefabs = new Transform[11];
    public Sprite[] Icon_Frame = new Sprite[3];
    public Sprite SlotLight_Enable, SlotLight_Disable;
    public Material GrayMaterial, NormalMaterial;

    public Sprite[] FlagSprites = new Sprite[8];
    public Sprite FlagWin, FlagLose;
    public UnityEngine.UI.CanvasScaler UICanvasScaler;
    /// <summary>
    /// Awake runs before any Start, so scripts that read self in their own Start will find it set.
    /// </summary>
    void Awake()
    {
        self = this;
    }
  
}
