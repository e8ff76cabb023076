/*
 * Each frame plays every test animation at its fixed normalized time, then feeds the last
 * animation's percent into the layer weights.
 */
using UnityEngine;

public class AnimTester : MonoBehaviour
{
    public TestableAnimation[] m_animations;
    public FunctionWeights m_weights;

    [HideInInspector, SerializeField]
    private Animator m_anim;

    private void Update()
    {
        foreach (TestableAnimation animation in this.m_animations)
        {
            animation.Play(this.m_anim);
        }

        // Needs at least one entry; an empty array throws here.
        this.m_weights.m_userWeight = m_animations[m_animations.Length-1].m_animPercent;

        this.m_weights.Update(this.m_anim);
    }
}
