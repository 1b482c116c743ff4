/*
 * Exposes a single isOpen flag on its GameObject for other components to read.
 */
using UnityEngine;

public class RoadParam:MonoBehaviour
{
	public bool isOpen;
	void Start () {
	}
}
