/*
 * Selects one motion of a blend tree at a time by setting its float parameter to 1 and every other
 * one to 0. Delays are measured in state normalized time (cycles), rounded to whole numbers, and
 * they add up: with 4 and 8, a draw of 6 switches after the sixth cycle, then a draw of 5 after
 * the eleventh. On exit motion 0 is selected again.
 */
using UnityEngine;

public class RandomBlendTree : StateMachineBehaviour
{
	[SerializeField, HideInInspector] 
	private int[] 						m_BlendTreeIndexHash;							

	private int 						m_currentIndex;									
	private float 						m_randomTime;

	public float 						delaiMinRandom = 4f;
	public float						delaiMaxRandom = 8f;
	public int 							m_blendTreeMotionCount;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		m_randomTime = Mathf.Round(Random.Range(delaiMinRandom,delaiMaxRandom));
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (stateInfo.normalizedTime > m_randomTime)
		{
			int newIndex;
			// Redraws until the motion differs from the current one, unless there is only one;
			// Random.Range excludes the upper bound.
			do{
				newIndex = Random.Range(0,m_blendTreeMotionCount);
			}while(m_currentIndex == newIndex && m_blendTreeMotionCount > 1);

			m_currentIndex = newIndex;
			m_randomTime += Mathf.Round(Random.Range(delaiMinRandom,delaiMaxRandom));

			for (int i = 0; i < m_blendTreeMotionCount; i++)
			{
				animator.SetFloat(m_BlendTreeIndexHash[i], i == m_currentIndex ? 1 : 0);
			}
		}
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{		
		for (int i = 0; i < m_blendTreeMotionCount; i++)
		{
            if (i == 0)
            {
                animator.SetFloat(m_BlendTreeIndexHash[i], 1);
            }
            else
            {
                animator.SetFloat(m_BlendTreeIndexHash[i], 0);
            }
		}
	}
}
