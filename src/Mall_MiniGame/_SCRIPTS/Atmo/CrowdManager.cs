/*
 * Drives a crowd's look and sound from a small set of named states. Each state maps to a
 * CrowdDescription (shader amplitude, speed and desync plus Wwise events) or an OlaDescription
 * (wave parameters), and SetState dispatches to SetCrowd or SetOla. SetCrowd posts sounds, then
 * starts a coroutine that blends the material's _Amplitude over m_lerpFrameCount frames before
 * setting _Speed and _Desync. Temporary states save the current state, switch, and restore it
 * after a delay without replaying sounds. Start must run first, since it fills the shader property
 * ids every later material call uses.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Marker attribute with no members, placed on the Vector4 tuning fields below.
/// </summary>
public class SingleLineVector4Attribute : PropertyAttribute { }

public class CrowdManager : MonoBehaviour
{
    #region Exposed Var
    /// <summary>
    /// Default duration, in seconds, for SetTemporaryState.
    /// </summary>
    private const float c_temporaryStateDuration = 2f;
    [HideInInspector]
    public Material m_crowdMaterial;
    public GameObject m_crowdSoundSource;

    [System.Serializable]
    public class SpatializedSounds
    {
        [HideInInspector]
        [SerializeField]
        public int m_wwiseIDCrowdBack;
        [SerializeField, HideInInspector]
        public int m_wwiseIDCrowdFront;
        [HideInInspector]
        [SerializeField]
        public int m_wwiseIDCrowdLeft;
        [HideInInspector]
        [SerializeField]
        public int m_wwiseIDCrowdRight;
    }

    [System.Serializable]
    public class CrowdDescription
    {
        [HideInInspector]
        public uint m_wwiseEventID;
        /// <summary>
        /// Sent to the material's _Amplitude; it is the only value blended frame by frame.
        /// </summary>
        [SingleLineVector4]
        public Vector4 m_amplitude;
        [SingleLineVector4]
        public Vector4 m_speed;
        [SingleLineVector4]
        public Vector4 m_desync;
        public SpatializedSounds m_sounds;
    }

    [System.Serializable]
    public class OlaDescription
    {
        [HideInInspector]
        public uint m_wwiseEventID;
        [SingleLineVector4]
        public Vector4 m_olaParams = new Vector4(20f, 10f, 0.8f, 25f);
        public float m_olaValue;
    }

    public CrowdDescription m_normal;
    public CrowdDescription m_jubilation;
    public CrowdDescription m_dead;
    public OlaDescription m_olaOn;
    public OlaDescription m_olaOff;
    public CrowdDescription m_makeFun;
    public CrowdDescription m_happy;

    public AkAmbient m_back;
    public AkAmbient m_front;
    public AkAmbient m_left;
    public AkAmbient m_right;

    /// <summary>
    /// Number of frames the amplitude blend spans; for example 4 gives blend factors 0.25, 0.5,
    /// 0.75 and 1 on successive frames.
    /// </summary>
    public float m_lerpFrameCount = 0f;
    #endregion

    #region Private Var
    Shader m_shader;

    bool m_temporaryState;
    /// <summary>
    /// While true, SetCrowd changes the shader but posts no sounds; only SetCrowd reads it.
    /// </summary>
    bool m_temporaryStateSound;
    CrowdState m_currentState = CrowdState.None;
    CrowdState m_savedState = CrowdState.None; //used for tempStateCoroutine

    // Shader parameters hash id
    //
    int m_amplitudeHash;
    int m_speedHash;
    int m_desyncHash;
    int m_olaParamsHash;
    int m_olaHash;

    Coroutine m_tempStateCoroutine;
    Coroutine m_lerpCoroutine;
    /// <summary>
    /// m_currentCD is the blend target and m_lastCD the blend source; WaitForIntroEnd also compares
    /// against m_currentCD.
    /// </summary>
    CrowdDescription m_currentCD;
    CrowdDescription m_lastCD;
    #endregion

    void Start()
    {
        //Load shader parameters hash id
        //
        m_amplitudeHash = Shader.PropertyToID("_Amplitude");
        m_speedHash = Shader.PropertyToID("_Speed");
        m_desyncHash = Shader.PropertyToID("_Desync");
        m_olaParamsHash = Shader.PropertyToID("_OlaParams");
        m_olaHash = Shader.PropertyToID("_Ola");

        // Initial state is applied one frame later rather than inside Start.
        StartCoroutine(PostStart());
    }

    IEnumerator PostStart()
    {
        yield return null;
        //set crowd state FIRST
        InitCrowdState();
    }

    public void SetTemporaryState(CrowdState _state, float _duration = c_temporaryStateDuration)
    {
        // A request matching the current state, or arriving while another temporary state is
        // active, is ignored.
        if (_state == m_currentState || m_temporaryState)
            return;

        m_tempStateCoroutine = StartCoroutine(TemporaryState(_state, _duration));
    }

    private IEnumerator TemporaryState(CrowdState _state, float duration)
    {
        if (m_temporaryState)
            yield break;

        m_temporaryState = true;
        // The state to return to is captured before switching, so EndTempState can restore it.
        m_savedState = m_currentState;

        SetState(_state);

        yield return Yielders.Get(duration);

        EndTempState();
    }

    /// <summary>
    /// Restores the saved state with sounds suppressed, so returning to it changes only the
    /// visuals, then lets new temporary states start.
    /// </summary>
    private void EndTempState()
    {
        m_temporaryStateSound = true;
        SetState(m_savedState);
        m_temporaryStateSound = false;

        m_temporaryState = false;
    }

    public void UpdateState(CrowdState _state)
    {
        if (_state == m_currentState)
            return;

        // Stopping the coroutine alone would leave m_temporaryState set, blocking later temporary
        // states; EndTempState clears it before the new state is applied.
        if (m_tempStateCoroutine != null)
        {
            StopCoroutine(m_tempStateCoroutine);
            if (m_temporaryState)
            {
                EndTempState();
            }
        }

        SetState(_state);
    }

    void SetState(CrowdState _state)
    {
        m_currentState = _state;
        switch (_state)
        {
            case CrowdState.Jubilation:
                SetCrowd(m_jubilation);
                break;
            case CrowdState.Dead:
                SetCrowd(m_dead);
                break;
            case CrowdState.Normal:
                SetCrowd(m_normal);
                break;
            case CrowdState.OlaOn:
                SetOla(m_olaOn);
                break;
            case CrowdState.OlaOff:
                SetOla(m_olaOff);
                break;
            case CrowdState.Happy:
                SetCrowd(m_happy);
                break;
            case CrowdState.MakeFun:
                SetCrowd(m_makeFun);
                break;
        }
    }

    public void InitCrowdState()
    {
        // Passing true makes the blend a single frame, so the crowd appears in jubilation almost
        // immediately.
        SetCrowd(m_jubilation, true);
        SetOla(m_olaOff);

        // Set directly because SetCrowd and SetOla do not record the state themselves.
        m_currentState = CrowdState.Jubilation;

        StartCoroutine(WaitForIntroEnd());
    }

    private IEnumerator WaitForIntroEnd()
    {
        yield return Yielders.Get(10f);
        // Falls back to Normal only if nothing replaced the jubilation description during the 10
        // seconds.
        if (m_currentCD == m_jubilation)
            SetState(CrowdState.Normal);
    }

    void SetCrowd(CrowdDescription _cd, bool _init = false)
    {
        // On the very first call there is no previous description, so the blend starts from the
        // target itself.
        if (m_currentCD == null)
            m_currentCD = _cd;

        m_lastCD = m_currentCD;
        m_currentCD = _cd;

        if (!m_temporaryStateSound)
        {
            AkSoundEngine.PostEvent(_cd.m_wwiseEventID, m_crowdSoundSource);

            //Play spatialized sounds
            PlaySounds(_cd.m_sounds);
        }

        // A running blend is stopped first so two coroutines never write _Amplitude at once; the
        // new blend starts from m_lastCD, not from whatever value the old one had reached.
        if (m_lerpCoroutine != null)
            StopCoroutine(m_lerpCoroutine);
        m_lerpCoroutine = StartCoroutine(LerpCoroutine(_init ? 1f :m_lerpFrameCount));
    }

    IEnumerator LerpCoroutine(float frameLerpCount)
    {
        // Each pass waits one frame, then sets amplitude at factor i / frameLerpCount; with a
        // count of 1 the target is set on the next frame.
        for (int i = 1; i < frameLerpCount + 1; i++)
        {
            yield return null;
            m_crowdMaterial.SetVector(m_amplitudeHash, Vector4.Lerp(m_lastCD.m_amplitude, m_currentCD.m_amplitude, i / frameLerpCount));
        }
        // Speed and desync are not blended: a factor of 1 yields the target value, applied once
        // the amplitude loop ends.
        m_crowdMaterial.SetVector(m_speedHash, Vector4.Lerp(m_lastCD.m_speed, m_currentCD.m_speed, 1f));
        m_crowdMaterial.SetVector(m_desyncHash, Vector4.Lerp(m_lastCD.m_desync, m_currentCD.m_desync, 1f));
    }

    void SetOla(OlaDescription od)
    {
        AkSoundEngine.PostEvent(od.m_wwiseEventID, m_crowdSoundSource);
        m_crowdMaterial.SetVector(m_olaParamsHash, od.m_olaParams);
        m_crowdMaterial.SetFloat(m_olaHash, od.m_olaValue);
    }

    void PlaySounds(SpatializedSounds _sounds)
    {
        // An id of zero means no sound for that direction, and that emitter is left as is.
        if (_sounds.m_wwiseIDCrowdBack != 0)
        {
            // The AkAmbient's event id is replaced before it is fired through HandleEvent.
            m_back.eventID = _sounds.m_wwiseIDCrowdBack;
            m_back.HandleEvent(null);
        }
        if (_sounds.m_wwiseIDCrowdFront != 0)
        {
            m_front.eventID = _sounds.m_wwiseIDCrowdFront;
            m_front.HandleEvent(null);
        }
        if (_sounds.m_wwiseIDCrowdLeft != 0)
        {
            m_left.eventID = _sounds.m_wwiseIDCrowdLeft;
            m_left.HandleEvent(null);
        }
        if (_sounds.m_wwiseIDCrowdRight != 0)
        {
            m_right.eventID = _sounds.m_wwiseIDCrowdRight;
            m_right.HandleEvent(null);
        }
    }

    #region Context Methods
    /// <summary>
    /// Editor context actions call SetCrowd and SetOla directly, bypassing SetState, so
    /// m_currentState is left unchanged.
    /// </summary>
    [ContextMenu("Launch Jubilation")]
    public void LaunchJubilation()
    {
        SetCrowd(m_jubilation);
    }

    [ContextMenu("Launch Dead")]
    public void LaunchDead()
    {
        SetCrowd(m_dead);
    }

    [ContextMenu("Launch Ola")]
    public void LaunchOla()
    {
        SetOla(m_olaOn);
    }

    [ContextMenu("Stop Ola")]
    public void StopOla()
    {
        SetOla(m_olaOff);
    }

    [ContextMenu("Reset Crowd")]
    public void ResetCrowd()
    {
        SetCrowd(m_normal);
    }
    #endregion
}
