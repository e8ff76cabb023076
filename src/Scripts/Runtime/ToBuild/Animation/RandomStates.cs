/*
 * Cross-fades to one of the generated state hashes, either at once on entry when the maximum delay
 * is zero, or once normalizedTime passes a rounded random delay.
 */
using UnityEngine;

public class RandomStates : StateMachineBehaviour
{
	[SerializeField, HideInInspector] public int[] m_generated;
	public float m_blendTime = 0.1f;

	/// <summary>
	/// Stays -1 until the first pick, then is kept across entries so states are visited in order.
	/// </summary>
	protected int m_curIndex = -1;
	protected float delaiRandom = 5f;
	public float delaiMinRandom = 4f;
	public float delaiMaxRandom = 8f;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(delaiMaxRandom == 0)
		{
			animator.CrossFade(GetRandomState(),m_blendTime,layerIndex);
		}
		else
		{
			delaiRandom = Mathf.Round(Random.Range(delaiMinRandom,delaiMaxRandom));
		}
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(stateInfo.normalizedTime > delaiRandom)
		{
			animator.CrossFade(GetRandomState(),m_blendTime,layerIndex);
			delaiRandom = float.MaxValue;	// once per entry, while the crossfade runs: OnStateEnter draws the next delay
		}
	}

	protected virtual int GetRandomState() 
	{
		// The first pick starts at a random index and is stepped one forward below: with 3 states
		// a start of 2 becomes 3, wraps to 0, and later calls give 1, 2, 0.
		if (m_curIndex == -1) 
		{
			m_curIndex = Random.Range (0, m_generated.Length);
		}

		m_curIndex++;

		if (m_curIndex >= m_generated.Length) 
		{
			m_curIndex = 0;	
		}

		return m_generated[m_curIndex];
	}
}
