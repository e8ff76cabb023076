/*
 * Keeps a clock playing its idle clip and counts down a random number of idle-clip lengths in
 * Update. When the countdown runs out, a coroutine plays the ring clip, queues idle after it and,
 * once ringing stops, starts a new countdown.
 */
using UnityEngine;
using System.Collections;

public class ItemClock : MonoBehaviour
{
    public AnimationClip m_animIdle;
    public AnimationClip m_animRing;
    public int m_RingLoopNbMin = 2;
    public int m_RingLoopNbMax = 5;


    [SerializeField, HideInInspector]
    private Animation m_animation;

    private float m_RingCooldown = 0;

    private Coroutine m_RingCoroutine = null;

    void Start()
    {
        m_animation.clip = m_animIdle;    // set the animation
        m_animation.Play();
        RingCooldown();
    }

    void RingCooldown()
    {
        // The integer overload excludes the maximum, so 2 and 5 give 2, 3 or 4 loops; a 1.5 s idle
        // with 3 loops waits 4.5 s.
        int rndLoopNb = Random.Range(m_RingLoopNbMin, m_RingLoopNbMax);
        m_RingCooldown = m_animIdle.length * rndLoopNb;
    }

    IEnumerator RingCoroutine()
    {
        if (m_animation)
        {
            m_animation.clip = m_animRing;
            m_animation.Play();
            m_animation.PlayQueued(m_animIdle.name);
        }
        yield return new WaitUntil(() => { return !m_animation.IsPlaying(m_animRing.name); });
        RingCooldown();
    }

    void Update()
    {
        if (m_RingCooldown > 0)
        {
            m_RingCooldown -= Time.deltaTime;
            // The countdown stays at or below zero while ringing, so Update starts no second ring
            // until RingCooldown sets a new one.
            if (m_RingCooldown <= 0)
            {
                m_RingCoroutine = StartCoroutine(RingCoroutine());
            }
        }
    }
}
