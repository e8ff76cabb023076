using UnityEngine;

/// <summary>
/// Delays the restart of an animator state by a frame count that is shared across all instances
/// through s_lastIndex. Each entry steps 24 or 48 frames past the previous delay and wraps above
/// 240. OnStateUpdate counts that delay down and calls Play on StateID for every update once it
/// reaches zero or below.
/// </summary>
public class AnimationOffset : StateMachineBehaviour
{
    const int c_maxFrameOffset = 2;
    const int c_granularity = 24;
    const int c_maxDifferentRabbids = 5;

    private static int s_lastIndex = 0;
    [HideInInspector] public int StateID;
    private int m_randomFramesCount;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Example: with s_lastIndex at 230 and a step of 24, the sum is 254. That exceeds 24 * 5 *
        // 2 = 240, so the delay wraps to 14.
        m_randomFramesCount = s_lastIndex + (Random.Range(1, c_maxFrameOffset + 1) * c_granularity);
        if (m_randomFramesCount > (c_granularity * c_maxDifferentRabbids * c_maxFrameOffset))
        {
            m_randomFramesCount -= (c_granularity * c_maxDifferentRabbids * c_maxFrameOffset);
        }
        s_lastIndex = m_randomFramesCount;
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_randomFramesCount <= 0)
        {
            animator.Play(StateID, layerIndex);
        }
        m_randomFramesCount--;
    }
}
