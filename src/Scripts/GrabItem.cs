using UnityEngine;

//
// Marks an object that the hand holds at a set angle: GVRHalfHand grabs it with
// the rotation Euler(m_angleGrabx, m_angleGraby, m_angleGrabz) instead of finding its "Pivot" child.
//
public class GrabItem : MonoBehaviour
{
	public float m_angleGrabx;
	public float m_angleGraby;
	public float m_angleGrabz;
}
