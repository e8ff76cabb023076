/*
 * Rings a hand-held bell when a swing stops or reverses. Grab events enable the child hinge joint
 * and grab animation, and after a short delay Update starts measuring velocity from position
 * changes. The fastest velocity since the last ring is kept; once it reaches velocityMinToRing, a
 * ring fires on a direction reversal or on stillness. The first ring of a gesture plays the
 * instrument note and notifies listeners; later rings post only the generic Wwise event. While not
 * held, the idle animation occasionally swaps in a variant clip.
 */
using UnityEngine;
using System.Collections;


public class ItemBell : ItemMusic
{
    [WwiseID]
    public string wwiseIdGeneric;

    public GameObject m_shakeFX;
    public GameObject m_grabFX;

    public Rigidbody body;

    /// <summary>
    /// Compared squared, against the fastest swing speed: 2 means a swing must reach 2 units per
    /// second before it can ring.
    /// </summary>
    public float velocityMinToRing = 2f;
    private float sqrVelocityMinToRing;
    /// <summary>
    /// Speeds at or below this count as still; squared into idleSqrNorm.
    /// </summary>
    private float idleNorm = 0.2f;
    /// <summary>
    /// Seconds of stillness after which a fast swing rings even without a reversal.
    /// </summary>
    private float idleTimer = 0.05f;

    private bool m_firstNotePlayed;

    /// <summary>
    /// While true, Update only records the position, so the first measured move starts from a fresh
    /// sample.
    /// </summary>
    private bool init = true;
    private Vector3 position;
    private Vector3 move;
    private Vector3 speed;
    private int ringCpt;

    private float idleSqrNorm;

    private float m_immobileTimer;
    /// <summary>
    /// Fastest velocity since the last ring, cleared in Ring; it sets both the ringing threshold
    /// and the direction checked for reversals.
    /// </summary>
    private Vector3 bestSwipeVelocity;

    public AnimationClip m_animIdle;
    public AnimationClip m_animShake;
    public AnimationClip m_animGrab;

    public AnimationClip m_animIdleVar1;
    public AnimationClip m_animIdleVar2;
    float m_lastVariantTime = 0;

    private float m_nextVariantDelay = 5f;
    AnimationState m_animationStateIdle = null;

    [SerializeField, HideInInspector]
    private Animation m_animation;

    private HingeJoint m_hingeJoint;
    private Coroutine m_coroutine;

    void Start()
    {
        sqrVelocityMinToRing = velocityMinToRing * velocityMinToRing;
        idleSqrNorm = idleNorm * idleNorm;
        RegisterListener<GrabEvent>(OnGrabEvent);
        // The hinge joint child stays inactive until the bell is grabbed.
        m_hingeJoint = this.GetComponentInChildren<HingeJoint>();
        if (m_hingeJoint)
        {
            m_hingeJoint.gameObject.SetActive(false);
        }

        if (m_animation)
        {
            // Cached so Update can tell when the idle clip is playing.
            m_animationStateIdle = m_animation[m_animIdle.name];
        }
    }

    void OnValidate()
    {
        m_animation = GetComponent<Animation>();
    }

    public void OnGrabEvent(GameplayEvent _event)
    {
        GrabEvent grabEvent = (GrabEvent)_event;
        m_userIsPlayer = grabEvent.m_sender == GVRHalfHand.Instance.gameObject;
        if (grabEvent.m_take)
        {
            if (m_hingeJoint)
            {
                m_hingeJoint.gameObject.SetActive(true);
            }

            if (m_animation)
            {
                m_animation.clip = m_animGrab;
                m_animation.Play();
            }

            // Releasing stops this coroutine, so a quick grab and release never sets m_grabbed.
            m_coroutine = StartCoroutine(GrabItem());
        }
        else
        {
            if (m_hingeJoint)
            {
                m_hingeJoint.gameObject.SetActive(false);
            }

            if (m_animation)
            {
                m_animation.clip = m_animIdle;
                m_animation.Play();
            }

            if (m_coroutine != null)
            {
                StopCoroutine(m_coroutine);
                m_coroutine = null;
            }

            m_grabbed = false;
        }
    }

    IEnumerator GrabItem()
    {
        init = true;
        // The half-second wait lets the grab animation play before ringing is possible.
        yield return Yielders.Get(0.5f);
        m_grabbed = true;
        m_firstNotePlayed = false;
        // init stays true for one more Update, which stores the current position before the first
        // speed is measured.
        yield return null;
        init = false;
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        if (m_grabbed)
        {
            var lastPosition = position;
            position = transform.position;
            if (init)
            {
                return;
            }

            move = position - lastPosition;
            // Speed is the position change divided by the frame time, in units per second.
            speed = move / deltaTime;

            if (speed.sqrMagnitude > idleSqrNorm)
            {
                m_immobileTimer = 0;
            }
            else
            {
                m_immobileTimer += deltaTime;
            }

            bool isImmobile = m_immobileTimer > idleTimer;

            // A quarter second of stillness ends the gesture, so the next ring plays the note
            // again.
            if (m_immobileTimer > 0.25f)
            {
                m_firstNotePlayed = false;
            }

            if (speed.sqrMagnitude > bestSwipeVelocity.sqrMagnitude)
            {
                bestSwipeVelocity = speed;
            }

            // Example: a swing at 3 units/s along +x makes the best squared speed 9, at least 4; a
            // next frame at 0.5 units/s along -x is above idle and has a negative dot product, so
            // the bell rings.
            if (bestSwipeVelocity.sqrMagnitude >= sqrVelocityMinToRing)
            {
                bool ring = false;
                float dot = 0;

                if (speed.sqrMagnitude > idleSqrNorm)
                {
                    dot = Vector3.Dot(speed, bestSwipeVelocity);
                    if (dot < 0)
                    {
                        ring = true;
                    }
                }
                else
                {
                    // With no motion, the swing rings only after the stillness timer passes
                    // idleTimer.
                    ring = isImmobile;
                }

                if (ring)
                {
                    Ring();
                }
            }
        }
        else if (m_animationStateIdle && m_animationStateIdle.normalizedTime > 0)
        {
            m_lastVariantTime += Time.deltaTime;

            if (m_lastVariantTime > m_nextVariantDelay)
            {
                // The first variant comes after 5 seconds; each later one after a random 8 to 12
                // seconds.
                m_nextVariantDelay = Random.Range(8f, 12f);
                m_lastVariantTime = 0;

                if (Random.Range(0f, 100f) < 50f)
                {
                    m_animation.clip = m_animIdleVar1;
                }
                else
                {
                    m_animation.clip = m_animIdleVar2;
                }

                m_animation.Play();
                // The returned state belongs to the queued idle clip, so further checks follow
                // that clip.
                m_animationStateIdle = m_animation.CrossFadeQueued(m_animIdle.name, 0.1f);
            }
        }
    }

    void Ring()
    {
        if (m_animation)
        {
            m_animation.clip = m_animShake;
            m_animation.Play();
            // The grab clip is queued after the shake so the held pose resumes.
            m_animation.PlayQueued(m_animGrab.name);
        }

        // Only the first ring of a gesture plays the note and sends the organic events; these
        // reach EventManager only when the player holds the bell.
        if (!m_firstNotePlayed)
        {
            Play();
            m_firstNotePlayed = true;
            if (m_userIsPlayer)
            {
                OrganicSoundEvent organicSoundEvent = new OrganicSoundEvent(m_instrumentId);

                EventManager.Instance.SendEvent(organicSoundEvent);
                if (!m_grabbed)
                {
                    OrganicTHrownItemPlayNote organicTHrownItemPlayNote = new OrganicTHrownItemPlayNote(m_instrumentId);
                    EventManager.Instance.SendEvent(organicTHrownItemPlayNote);
                }
            }
        }
        else if (wwiseIdGeneric.Length > 0)
        {
            AkSoundEngine.PostEvent(wwiseIdGeneric, gameObject);
        }
        ringCpt++;
        bestSwipeVelocity = Vector3.zero;
    }
}
