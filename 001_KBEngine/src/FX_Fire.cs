/*
 * Moves this fire effect onto the world position of a given block.
 */
using UnityEngine;

public class FX_Fire : MonoBehaviour {
    
    void Start () {
		
	}
    public void fn_SetFireParament(BlockScript curBlock, PlayerScript player)
    {
        transform.position = curBlock.transform.position;
    }
}
