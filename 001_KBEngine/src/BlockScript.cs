/*
 * Colors one board tile by display state, writing a frame color and a main color into this
 * renderer's own material and pulsing the main color's alpha each frame for states that flash.
 * Awake caches the material and reads the grid preference, Start picks the first state,
 * fn_ChangeDisplayState sets the colors and the base alpha, and Update oscillates around that
 * base.
 */
using UnityEngine;

public class BlockScript : MonoBehaviour
{
    public enum DisplayState
    {
        NONE,
        NORMAL,
        HIGHLIGHT,
        SELFSELECT,
        ATTACK,
        ATTACK2,
        ENABLEGO,
        LOCK,
    }

    public int Coord_X;
    public int Coord_Y;
    public SoldierScript soldierScript;
    public FX_Hole Hole;
    /// <summary>
    /// Current state; a LOCK set before Start is kept, and LOCK never flashes in Update.
    /// </summary>
    public DisplayState displayState;       
    public bool isShowNormalGrid;
    private float CurAlpha = 1;

    private Color CurFrame;
    private Color CurColor;
    private Material BlockMat;
    private bool FlashOnOff;
    public int AreaID = -1;

    void Awake()
    {
        // Renderer.material gives this renderer its own material instance, so one tile's colors
        // don't spread to other tiles.
        BlockMat = GetComponent<Renderer>().material;
        // A missing key reads as 0, so the normal grid stays hidden unless the preference is
        // stored as exactly 1.
        isShowNormalGrid = PlayerPrefs.GetInt("ShowBattleGrid") == 1;
    }

    void Start()
    {
        if (fn_isHideLineGrid())
        {
            fn_ChangeDisplayState(DisplayState.NONE);
            return;
        }

        if (displayState != DisplayState.LOCK)
        {
            fn_ChangeDisplayState(DisplayState.NORMAL);
        }
    }

    /// <summary>
    /// True only for tiles tagged Block_BattleLine or Quarters; those start in NONE and get no
    /// visible NORMAL frame.
    /// </summary>
    public bool fn_isHideLineGrid()
    {
        bool result = false;

        switch (transform.tag)
        {
            case "Block_BattleLine":
                {
                    result = true;
                }
                break;

            case "Quarters":
                {
                    result = true;
                }
                break;

        }

        return result;
    }


    public void fn_ChangeDisplayState(DisplayState NewState, bool isAttack2 = false)
    {
        displayState = NewState;
        // Flashing is on by default; NONE, NORMAL and LOCK switch it back off below.
        FlashOnOff = true;

        switch (displayState)
        {
            case DisplayState.NONE:
                {
                    CurFrame = Color.clear;
                    CurColor = Color.clear;
                    FlashOnOff = false;
                }
                break;
            case DisplayState.NORMAL:
                {
                    // Frame alpha is 0.3 only when the grid preference is on and the tile isn't a
                    // hidden-line tile; otherwise it is 0.
                    float CurAlpha = (isShowNormalGrid == true && !fn_isHideLineGrid()) ? 0.3f : 0f;
                    CurFrame = new Color(1f, 1f, 1f, CurAlpha);
                    CurColor = Color.clear;
                    FlashOnOff = false;
                }
                break;
            case DisplayState.HIGHLIGHT:
                {
                    CurFrame = new Color(1.00f, 0.85f, 0.10f, 0.2f);
                    CurColor = new Color(0.85f, 0.7f, 0.1f, 0.8f);
                }
                break;
            case DisplayState.SELFSELECT:
                {
                    CurFrame = new Color(0.7f, 0.3f, 0.10f, 0.8f);
                    CurColor = new Color(0.9f, 0.5f, 0.00f, 0.8f);
                }
                break;
            case DisplayState.ATTACK:
                {
                    // With isAttack2 set, ATTACK takes the ATTACK2 colors but keeps the larger
                    // ATTACK flash amplitude in Update.
                    if (isAttack2 == false)
                    {
                        CurFrame = new Color(1.0f, 0.3f, 0.2f, 1.00f);
                        CurColor = new Color(0.9f, 0.08f, 0.18f, 0.75f);
                    }
                    else
                    {
                        CurFrame = new Color(1.0f, 0.5f, 0.2f, 1f);
                        CurColor = new Color(0.9f, 0.4f, 0.2f, 0.75f);
                    }
                }
                break;

            case DisplayState.ATTACK2:
                {
                    CurFrame = new Color(1.0f, 0.5f, 0.2f, 1f);
                    CurColor = new Color(0.9f, 0.4f, 0.2f, 0.75f);
                }
                break;

            case DisplayState.ENABLEGO:
                {
                    CurFrame = new Color(0, 0.8f, 0.25f, 0.75f);
                    CurColor = new Color(0, 0.8f, 0.20f, 0.8f);
                }
                break;

            case DisplayState.LOCK:
                {
                    CurFrame = new Color(0.3f, 0.3f, 0.3f, 0.3f);
                    CurColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
                    FlashOnOff = false;
                }
                break;
        }

        BlockMat.SetColor("_FrameColor", CurFrame);
        BlockMat.SetColor("_MainColor", CurColor);
        // Saved before Update changes CurColor.a, so the flash always swings around the state's
        // own alpha instead of drifting.
        CurAlpha = CurColor.a;
    }

    void Update()
    {
        if (FlashOnOff && displayState != DisplayState.LOCK)
        {
            // Angular speed 5 gives a period of about 1.26 s; ATTACK at base 0.75 swings from 0.35
            // to 1.15, HIGHLIGHT at base 0.8 from 0.55 to 1.05.
            float FlashChange = CurAlpha - (Mathf.Sin(Time.time * 5) * (displayState == DisplayState.ATTACK ? 0.4f : 0.25f));
            CurColor.a = FlashChange;
            BlockMat.SetColor("_MainColor", CurColor);
        }
    }
}
