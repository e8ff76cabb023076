/*
 * Switches a state to a variant after a random delay: on entry it draws a delay in seconds between
 * the min and max, counts it down each update, and at zero cross-fades to the variant state on the
 * same layer, or plays it directly if the blend duration is not positive.
 */
using UnityEngine;

public class AnimStateTrigger : StateMachineBehaviour 
{
    private float           m_Timer = 0.0f;
    private bool            m_TimerConfigValid = false;

    // Plays the variant animation after a random time
    public float            m_TimerToVariantMin = 0.0f;
    public float            m_TimerToVariantMax = 0.0f;

    public string           m_variantAnimName;
    [HideInInspector]
    public int              m_variantAnim;
    public float            m_blendDuration = 0.08f;

    /// <summary>
    /// Editor hook that stores the hash of the variant name; at runtime only the hash is used.
    /// </summary>
    public void OnValidate()
    {
        m_variantAnim = Animator.StringToHash(m_variantAnimName);
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Both bounds must be positive and ordered and the variant hash set; otherwise the state
        // never switches.
        m_TimerConfigValid = ((m_TimerToVariantMin > 0.0f) && (m_TimerToVariantMax > 0.0f) && (m_TimerToVariantMax >= m_TimerToVariantMin) && (m_variantAnim != 0));

        if (m_TimerConfigValid)
            m_Timer = Random.Range(m_TimerToVariantMin, m_TimerToVariantMax);
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_TimerConfigValid)
        {
            // Counting stops once the timer reaches zero or below, so the switch happens at most
            // once per entry.
            if (m_Timer > 0f)
            {
                m_Timer -= Time.deltaTime;

                if (m_Timer <= 0.0f)
                {
                    if (m_blendDuration > 0.0f)
                    {
                        animator.CrossFade(m_variantAnim, m_blendDuration, layerIndex);
                    }
                    else
                    {
                        animator.Play(m_variantAnim, layerIndex);
                    }
                }
            }
        }
    }
}
