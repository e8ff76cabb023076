/*
 * Empty MonoBehaviour with only a public parameterless constructor and no behaviour.
 */
using UnityEngine;

public class ControllerOrientationDebug : MonoBehaviour
{
	public ControllerOrientationDebug () {}
}
