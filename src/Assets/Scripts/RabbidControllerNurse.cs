/*
 * Like the gaze controller, it counts down after over and out events before firing the LookAt or
 * LeaveLook trigger and the Looked bool. It also listens to YesNoRecognizer, and plays Yes or No
 * only while the item is gazed at. Each trigger is cleared one frame after it is set, so a trigger
 * the Animator did not consume is dropped. Head IK uses m_lookWeight.
 */
using UnityEngine;
using System.Collections;

using VRStandardAssets.Utils;

public class RabbidControllerNurse : MonoBehaviour {

    public const float RabbidHeight = 0.8f;

    public Animator m_animator;
    public Transform m_cameraPos;
    public VRInteractiveItem m_item;
    public int LevelLayerIndex, LookAtLayerIndex = 1;

    public readonly int LeaveLookHash = Animator.StringToHash("LeaveLook");
    public readonly int ClickHash = Animator.StringToHash("Click");
    public readonly int LookAtHash = Animator.StringToHash("LookAt");
    public readonly int YesHash = Animator.StringToHash("Yes");
    public readonly int NoHash = Animator.StringToHash("No");
    public readonly int LookedHash = Animator.StringToHash("Looked");
    public readonly int LookHash = Animator.StringToHash("Look");

    bool m_looked, m_lookedValidated;
    [SerializeField, Range(0f, 5f)]
    public float m_lookDuration = 0f;
    [SerializeField, Range(0f, 5f)]
    public float m_leaveLookDuration = 0.5f;
    [Range(0f, 1f)]
    public float m_lookWeight = 1f;
    float lookTimer;

    void OnEnable()
    {
        m_item.OnOver += LookCB;
        m_item.OnOut += LookLeaveCB;
        // YesNoRecognizer.Instance must already exist when this component is enabled.
        YesNoRecognizer.Instance.OnYes += YesCB;
        YesNoRecognizer.Instance.OnNo += NoCB;
    }

    void OnDisable()
    {
        m_item.OnOver -= LookCB;
        m_item.OnOut -= LookLeaveCB;
        YesNoRecognizer.Instance.OnYes -= YesCB;
        YesNoRecognizer.Instance.OnNo -= NoCB;
    }

    void Start()
    {

    }


    void YesCB()
    {
        // This checks the raw gaze flag, not the validated one, so a nod counts as soon as the
        // gaze arrives.
        if (m_looked)
        {
            SetTempTrigger(YesHash);
        }
    }


    void NoCB()
    {
        if (m_looked)
        {
            SetTempTrigger(NoHash);
        }
    }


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
    /// Same countdown logic as the gaze controller: looking away before validation cancels it
    /// silently.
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
        SetTempTrigger(LookAtHash);
        m_animator.SetBool(LookedHash, true);
    }

    void OnLeaveLookValidate()
    {
        m_animator.SetBool(LookedHash, false);
        m_lookedValidated = false;
        SetTempTrigger(LeaveLookHash);
    }

    void OnAnimatorIK()
    {
        m_animator.SetLookAtPosition(m_cameraPos.position);
        m_animator.SetLookAtWeight(m_lookWeight);
    }

    void SetTempTrigger(int hash)
    {
        m_animator.SetTrigger(hash);
        StartCoroutine(ResetTrigger(hash));
    }

    /// <summary>
    /// This resumes on the next frame, then clears the trigger whether or not a transition used it.
    /// </summary>
    IEnumerator ResetTrigger(int hash)
    {
        yield return null;
        m_animator.ResetTrigger(hash);
    }
}
