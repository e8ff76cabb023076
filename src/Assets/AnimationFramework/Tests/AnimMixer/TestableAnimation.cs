/*
 * Poses one animator layer at a set normalized time. The percent is first raised to the threshold
 * when it is below it, then either the stored clip hash or the Idle state is played on that layer.
 */
using System;
using UnityEngine;

[Serializable]
public class TestableAnimation
{
    [HideInInspector]
    public string m_clipName;
    public int m_layerIndex;

    [Range(.01f, 1)]
    public float m_animPercent;
    public float m_threshold;
    public bool enable = true;

    [SerializeField, HideInInspector]
    private int m_clipHash;

    public void Play(Animator animator)
    {
        // The raise is written back into the field, so the stored value stays clamped too.
        if (m_animPercent < m_threshold)
            m_animPercent = m_threshold;

        if (enable)
            animator.Play(this.m_clipHash, this.m_layerIndex, this.m_animPercent);
        else
            animator.Play("Idle", this.m_layerIndex, this.m_animPercent);
    }
}
