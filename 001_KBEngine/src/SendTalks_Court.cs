/*
 * Adds nothing of its own; all behaviour comes from SendTalks_Root.
 */
using UnityEngine;

public class SendTalks_Court : SendTalks_Root {
	
}
