/*
 * Holds the state of one hole effect: the owning player, skill script and block, a mode of portal,
 * attack or defense, and links to one defense hole and two attack holes.
 */
using UnityEngine;

public class FX_Hole : MonoBehaviour
{
    PlayerScript SelfPlayer;
    [HideInInspector]
    public I_MengChangJun SelfSkillScript = null;
    public BlockScript SelfBlock = null;
    public HoleMode holeMode = HoleMode.Portal;
    public enum HoleMode { Portal = 0, Attack, Defense }
    public PlayerScript GetSetSelfPlayer { get { return SelfPlayer; } set { SelfPlayer = value; } }
    public I_MengChangJun GetSetSelfSkillScript { get { return SelfSkillScript; } set { SelfSkillScript = value; } }
    public FX_Hole DefenseHole = null;
    /// <summary>
    /// Fixed two-slot array whose slots start null.
    /// </summary>
    public FX_Hole[] AttackHoles = new FX_Hole[2] { null, null };
    public FX_Hole SelectAttackHole = null;
    public bool isInit = true;    
}
