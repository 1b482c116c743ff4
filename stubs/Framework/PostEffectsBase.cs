// Stand-in for the image-effect base class of the camera effects (a Unity Standard Assets
// script, not engine API). Image effects draw nothing here.
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
}
