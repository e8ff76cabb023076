/*
 * Empty MonoBehaviour; adding it to an object changes nothing.
 */
using UnityEngine;

public class ScreenShot : MonoBehaviour
{
}
