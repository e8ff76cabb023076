/*
 * Empty MonoBehaviour with only a public parameterless constructor and no behaviour.
 */
using UnityEngine;

public class ControllerOrientation : MonoBehaviour 
{
	public ControllerOrientation () {}
}
