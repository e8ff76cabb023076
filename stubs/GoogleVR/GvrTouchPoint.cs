// Stand-in for Google VR's GvrTouchPoint, the dot showing the finger on the controller's touchpad. It draws nothing:
// the game only activates its object and sets its layer.
using UnityEngine;

public class GvrTouchPoint : MonoBehaviour
{
}
