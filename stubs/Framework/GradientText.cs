// Stand-in for a UI mesh effect that colours a Text with a gradient. The game only turns it on
// and off (enabled); nothing is drawn here.
using UnityEngine;

public class GradientText : MonoBehaviour
{
}
