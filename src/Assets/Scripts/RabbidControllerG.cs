/*
 * Drives an Animator from gaze on a VRInteractiveItem. Over and out events set a looked flag and
 * restart a countdown. LateUpdate fires the LookAt or LeaveLook trigger and the Looked bool only
 * after the countdown expires. Head IK aims at the camera with the weight range. The public
 * listener methods start coroutines that ramp m_lookWeight up or down over a duration.
 */
using UnityEngine;
using System.Collections;

using VRStandardAssets.Utils;

[RequireComponent(typeof(Animator))]
public class RabbidControllerG : MonoBehaviour {

    public const float RabbidHeight = 0.8f;

    public Animator m_animator;
	public Transform m_cameraPos;
	public VRInteractiveItem m_item;
    public int LevelLayerIndex, LookAtLayerIndex = 1;

	public readonly int LeaveLookHash   = Animator.StringToHash("LeaveLook");
	public readonly int ClickHash       = Animator.StringToHash("Click");
	public readonly int LookAtHash      = Animator.StringToHash("LookAt");
	public readonly int LookedHash      = Animator.StringToHash("Looked");
	public readonly int LookHash        = Animator.StringToHash("Look");

    bool m_looked, m_lookedValidated;
    [SerializeField, Range(0f,5f)]
    public float m_lookDuration = 0.5f, m_leaveLookDuration = 0.5f;
    [Range(0f, 1f)]
    public float m_lookWeight;
    float lookTimer;
    [Range(0, 1f)]
    public float range;

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor. Camera.main must find
	/// a camera tagged MainCamera, or this line throws.
	/// </summary>
	void Reset()
	{
		m_animator      = GetComponent<Animator>();
		m_cameraPos     = Camera.main.transform;
		m_item          = GetComponent<VRInteractiveItem>();
	}

	void Start () 
	{
		
	}

	void OnEnable()
	{
        m_item.OnOver += LookCB;
        m_item.OnOut += LookLeaveCB;
	}

	void OnDisable()
	{
		m_item.OnOver -= LookCB;
		m_item.OnOut -= LookLeaveCB;
	}

    /// <summary>
    /// Every over event restarts the countdown, so gaze has to stay on the item for m_lookDuration
    /// seconds in a row.
    /// </summary>
    void LookCB()
    {
        m_looked = true;
        lookTimer = m_lookDuration;
    }

    void LookLeaveCB()
    {
        m_looked = false;
        lookTimer = m_leaveLookDuration;
    }

    /// <summary>
    /// This acts as hysteresis. With both durations at 0.5, gazing from t=0 validates at about
    /// t=0.5. Looking away at t=0.3 resets the timer, but neither branch runs (not validated, not
    /// looked), so no trigger fires.
    /// </summary>
    void LateUpdate()
    {
        if (!m_lookedValidated && m_looked)
        {
            lookTimer -= Time.deltaTime;

            if (lookTimer <= 0)
            {
                OnLookValidate();
            }
        }

        else if (m_lookedValidated && !m_looked)
        {
            lookTimer -= Time.deltaTime;

            if (lookTimer <= 0)
            {
                OnLeaveLookValidate();
            }
        }
    }

    void OnLookValidate()
    {
        m_lookedValidated = true;
        m_animator.SetTrigger(LookAtHash);
        m_animator.SetBool(LookedHash, true);
    }

    void OnLeaveLookValidate()
    {
        m_animator.SetBool(LookedHash, false);
        m_lookedValidated = false;
        m_animator.SetTrigger(LeaveLookHash);
    }

	/// <summary>
	/// Unity calls this during the IK pass of Animator layers that have IK Pass enabled.
	/// </summary>
	void OnAnimatorIK()
	{
		m_animator.SetLookAtPosition(m_cameraPos.position);
		m_animator.SetLookAtWeight(range);
	}

    public void StartLookAtListener(float duration)
    {
        StartCoroutine(LookAtCoroutine(duration));
    }

    /// <summary>
    /// The weight rises from 0 but is written before each increment, so the last value stays below
    /// 1. With time 1 and 0.1 s frames, the last value written is about 0.9. A time of 0 skips the
    /// loop.
    /// </summary>
    IEnumerator LookAtCoroutine(float time)
    {
        float timer = 0;
        while(timer < time)
        {
            m_lookWeight = timer / time;
            yield return null;
            timer += Time.deltaTime;
        }
    }

    public void StopLookAtListener(float duration)
    {
        StartCoroutine(StopLookAtCoroutine(duration));
    }

    /// <summary>
    /// The weight falls from 1 and never reaches exactly 0, because the loop exits once timer drops
    /// to 0 or below.
    /// </summary>
    IEnumerator StopLookAtCoroutine(float time)
    {
        float timer = time;
        while (timer > 0f)
        {
            m_lookWeight = timer / time;
            yield return null;
            timer -= Time.deltaTime;
        }
    }
}
