/*
 * Runs a whack-a-mole target: grabbing the item makes a target rise out of a hole, and dropping it
 * makes the target sink and hide. Grab events start the rise coroutine and drop events the sink
 * coroutine, each waiting half a second and then moving the target's vertical offset between -0.2
 * and 0 at one unit per second. When the target enters this object's trigger, it squashes to half
 * height, the yell sound and an organic event fire, and half a second later hits are allowed
 * again. Update eases the scale back to full height whenever no hit is in progress.
 */
using UnityEngine;
using System.Collections;

public class ItemMoveHit : GameplayEventSystem
{
    public Transform m_hole;
    public GameObject m_hittingTarget;
    public InstrumentItem.InstrumentId m_instrumentId;

    [WwiseID]
    public string wwiseIdYell;

    /// <summary>
    /// Vertical offset, in world units, of the hidden target below the hole.
    /// </summary>
    private static float ms_offsetMax = -0.2f;

    /// <summary>
    /// True during the half second after a hit; blocks new hits and pauses the scale recovery in
    /// Update.
    /// </summary>
    private bool m_targetHitten;

    private Vector3 m_offsetTarget = Constant.Vector3.zero;

    private Coroutine m_hideCoroutine;


    #region UNITY METHODS
    void Start()
    {
        this.RegisterListener<GrabEvent>(OnGrabEvent);
    }

    public void OnGrabEvent(GameplayEvent _event)
    {
        GrabEvent grabEvent = (GrabEvent)_event;

        if (grabEvent.m_take)
        {
            OnGrab();
        }
        else
        {
            OnDrop();
        }
    }
    #endregion

    void OnGrab()
    {
        // Stops a pending or running sink so it does not pull the target back down during the
        // rise.
        if (m_hideCoroutine != null)
            StopCoroutine(m_hideCoroutine);
        StartCoroutine(activeHole());
    }

    private IEnumerator activeHole()
    {
        m_hittingTarget.SetActive(true);
        yield return Yielders.Get(0.5f);

        m_hittingTarget.transform.rotation = m_hole.transform.rotation;
        m_hittingTarget.transform.localScale = new Vector3(1, 1, 1);

        // Rising from -0.2 at one unit per second reaches the hole in about 0.2 seconds.
        m_offsetTarget.y = ms_offsetMax;

        while (m_offsetTarget.y < 0f)
        {
            m_offsetTarget.y = Mathf.Min(m_offsetTarget.y + Time.deltaTime, 0f);

            m_hittingTarget.transform.position = m_hole.transform.position + m_offsetTarget;

            // Waits one frame per step.
            yield return false;
        }
    }

    private IEnumerator squatchTarget()
    {
        m_targetHitten = true;

        // Squashed to half height; Update eases it back to full height once the hit window ends.
        m_hittingTarget.transform.localScale = new Vector3(1, 0.5f, 1);
        PlaySound();
        yield return Yielders.Get(0.5f);

        m_targetHitten = false;
    }
    
    void OnDrop()
    {
        m_hideCoroutine = StartCoroutine(hideInHole());
    }

    private IEnumerator hideInHole()
    {
        yield return Yielders.Get(0.5f);
        
        m_hittingTarget.transform.rotation = m_hole.transform.rotation;

        m_offsetTarget.y = 0f;

        while (m_offsetTarget.y > ms_offsetMax)
        {
            m_offsetTarget.y = Mathf.Max(m_offsetTarget.y - Time.deltaTime, ms_offsetMax);

            m_hittingTarget.transform.position = m_hole.transform.position + m_offsetTarget;

            yield return false;
        }

        // The target is deactivated only once it is fully below the hole.
        m_hittingTarget.SetActive(false);
    }
    
    void Update()
    {
        if (!m_targetHitten)
        {
            // Eases toward full scale: at 60 frames per second each frame closes about 12 percent
            // of the gap, so 0.5 becomes about 0.56.
            m_hittingTarget.transform.localScale = Vector3.Lerp(m_hittingTarget.transform.localScale, new Vector3(1, 1, 1), 7 * Time.deltaTime);
        }
    }

    private void OnTriggerEnter(Collider collision)
    {
        // Only the assigned target counts, and not while a hit is already in progress.
        if (collision.gameObject == m_hittingTarget && !m_targetHitten)
        {
            StartCoroutine(squatchTarget());
        }
    }

    private void PlaySound()
    {
        // An empty yell id skips the sound but the organic event is still sent.
        if (wwiseIdYell.Length > 0)
        {
            AkSoundEngine.PostEvent(wwiseIdYell, gameObject);
        }

        OrganicSoundEvent organicSoundEvent = new OrganicSoundEvent(m_instrumentId);

        EventManager.Instance.SendEvent(organicSoundEvent);
    }
}
