using UnityEngine;

//
// Ear reaction of the rabbids to the instruments (BTAction_EarController): a reaction lasts GetLength()
// seconds and the ears turn with a weight that follows m_earWeightCurve over that length, looping.
// Update() samples the curve for the current time; it may be called by every rabbid sharing the asset.
//
[CreateAssetMenu(fileName = "InteractionConfig", menuName = "Utils/InteractionConfig")]
public class InteractionConfig : ScriptableObject
{
	public float m_length = 1f;
	// weight over the normalized time of a reaction
	public AnimationCurve m_earWeightCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);

	private float m_earWeight;

	public void Update()
	{
		float percent = m_length > 0f ? Mathf.Repeat(Time.time, m_length) / m_length : 0f;
		m_earWeight = m_earWeightCurve.Evaluate(percent);
	}

	public float GetLength()
	{
		return m_length;
	}

	public float GetEarWeight()
	{
		return m_earWeight;
	}
}
