using UnityEngine;

//
// Look-at tuning shared by the rabbids (NPC_LookAt): how much of the horizontal head turn is applied
// for a target at a given signed angle percent (-1 = fully to one side, 0 = in front, 1 = fully to the other).
//
[CreateAssetMenu(fileName = "EyeConfiguration", menuName = "Utils/EyeConfiguration")]
public class EyeConfiguration : ScriptableObject
{
	public AnimationCurve m_eyesWeightByPercent = AnimationCurve.Linear(-1f, 1f, 1f, 1f);
}
