/*
 * Plays tutorial voice lines, each tutorial being a sequence of up to four Wwise events described
 * by a TutorialAsset, with only one tutorial active at a time. PlayTutorial applies a cancel
 * cooldown, then either cuts the current tutorial or parks the request in a single waiting slot,
 * which Update starts once nothing is playing. The WaitEndDialogue coroutine runs the sequence: it
 * waits for m_donePlaying, which the Wwise end-of-event callback sets while advancing
 * m_sequencePosition, waits that step's delay, then posts the next event. The speaker objects and
 * screen renderer must be set before audio or icons play, and assets are indexed in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour
{
    public event System.Action OnTutoStart;
    public event System.Action<tutorialID> OnTutoStop;
    public event System.Action OnGeneralSpeechStart;
    public event System.Action OnGeneralSpeechStop;
    public event System.Action<bool, bool> OnYesNoAsked;

    private static TutorialManager m_instance;
    public TutorialAsset[] tutorials;
    /// <summary>
    /// Filled in Start from the tutorials array; a duplicate m_tutoID makes Dictionary.Add throw.
    /// </summary>
    private Dictionary<tutorialID, TutorialAsset> m_tutorialsDict = new Dictionary<tutorialID, TutorialAsset>();

    /// <summary>
    /// Together with the next field, this forms a cooldown: PlayTutorial ignores an id while
    /// Time.time &lt; cancel time + duration, so a cancel at 10s with duration 5 blocks that id
    /// until 15s.
    /// </summary>
    private Dictionary<tutorialID, float> m_cancelledTimeDict = new Dictionary<tutorialID, float>();
    private Dictionary<tutorialID, float> m_cancelledDurationDict = new Dictionary<tutorialID, float>();
    /// <summary>
    /// Holds ids with m_needSyntheticReminder that have played once; later requests for them go
    /// through the reminder path in PlayTutorial.
    /// </summary>
    private Dictionary<tutorialID, bool> m_alreadyPlayed = new Dictionary<tutorialID, bool>();

    public static TutorialManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    private bool m_isGeneralSpeaking;
    private bool m_generalHasStarted;
    /// <summary>
    /// Enables the rule in PlayTutorial that lets a general-speaking tutorial cut one that is not.
    /// </summary>
    private bool m_BrendanaIsCutByGeneral = true;

    private GameObject m_generalSource;
    private GameObject m_syntheticSource;

    private Renderer m_screenSource;

    private tutorialID m_currentlyPlaying;

    private Coroutine m_currentlyPlayingCoroutine;

    /// <summary>
    /// Set by ExitCurrentLoopingTuto; when it matches the current id, WaitEndDialogue stops the
    /// sequence and does not requeue a repeating tutorial.
    /// </summary>
    private tutorialID m_exitCurrentPlayingLooping;

    /// <summary>
    /// Single slot: a newer blocked request overwrites an older one.
    /// </summary>
    private tutorialID m_waitingToPlay;

    /// <summary>
    /// Holds the original id while the reminder line plays in its place, so Update can replay the
    /// original afterwards.
    /// </summary>
    private tutorialID m_reminderTutorialWaitingToPlay;

    /// <summary>
    /// Seconds waited after OnGeneralSpeechStart before the first general line; it is skipped when
    /// the event has no subscriber.
    /// </summary>
    private float m_generalStartSoundDelay = 1.2f;

    /// <summary>
    /// True when no step's audio is in flight; it starts true so the first step does not wait for a
    /// callback.
    /// </summary>
    private bool m_donePlaying;
    /// <summary>
    /// Step index 0 to 3 into the asset's delay and GUID fields; any higher value gives delay 0 and
    /// no event, which ends the sequence.
    /// </summary>
    private int m_sequencePosition;
    private Material m_materialBackup;
    private Material m_materialForced;

    public void ResetTutos()
    {
        // Cancelling first still raises OnTutoStop and the general-stop event for the interrupted
        // tutorial before all the state below is wiped.
        if (m_currentlyPlaying != tutorialID.invalid)
            cancelTutorial(m_currentlyPlaying);

        m_currentlyPlaying = tutorialID.invalid;
        m_waitingToPlay = tutorialID.invalid;
        m_donePlaying = true;
        m_sequencePosition = 0;
        m_isGeneralSpeaking = false;
        m_generalHasStarted = false;
        m_cancelledTimeDict.Clear();
        m_cancelledDurationDict.Clear();
        m_alreadyPlayed.Clear();
        m_reminderTutorialWaitingToPlay = tutorialID.invalid;
    }

    public bool IsPlaying(tutorialID _tuto)
    {
        return m_currentlyPlaying == _tuto;
    }

    public void setGeneralSource(GameObject _generalSource)
    {
        m_generalSource = _generalSource;
    }

    public void setSyntheticSource(GameObject _syntheticSource)
    {
        m_syntheticSource = _syntheticSource;
    }

    public void setScreenSource(Renderer _screenSource)
    {
        m_screenSource = _screenSource;
    }

    void Awake()
    {
        m_instance = this;
    }

    void Start()
    {
        for (int i = 0; i < tutorials.Length; ++i)
        {
            m_tutorialsDict.Add(tutorials[i].m_tutoID, tutorials[i]);
        }
    }

    void Update()
    {
        // Not cleared here: PlayTutorial clears it when it sees the same id again, and if a
        // cooldown blocks the call, the call is retried every frame.
        if (m_reminderTutorialWaitingToPlay != tutorialID.invalid && m_currentlyPlaying == tutorialID.invalid)
        {
            PlayTutorial(m_reminderTutorialWaitingToPlay);
        }

        if (m_waitingToPlay != tutorialID.invalid && m_currentlyPlaying == tutorialID.invalid)
        {
            // Cleared before the call, so a request refused by the cooldown is dropped rather than
            // retried each frame.
            tutorialID newTutoToPlay = m_waitingToPlay;
            m_waitingToPlay = tutorialID.invalid;
            PlayTutorial(newTutoToPlay);
        }
    }

    private void WWiseEventCallback(object in_cookie, AkCallbackType in_type, object in_info)
    {
        if (in_type == AkCallbackType.AK_EndOfEvent)
        {
            // The cookie is the tutorial id passed to PostEvent, so callbacks from a tutorial that
            // is no longer current, such as the Stop_Dial posted on cancel, do not advance the
            // sequence.
            tutorialID currentTuto = (tutorialID)in_cookie;
            if (currentTuto == m_currentlyPlaying)
            {
                ++m_sequencePosition;
                m_donePlaying = true;
            }
        }
    }

    /// <summary>
    /// Delay before the step at m_sequencePosition: position 0 waits m_delay before the first
    /// event, and after that event ends (position 1), m_delay_1 is waited before the second.
    /// </summary>
    private float getNextWaitDelay(tutorialID _id)
    {
        if (_id == tutorialID.invalid)
            return 0;

        float waitDelay = 0;
        switch (m_sequencePosition)
        {
            case 0:
                waitDelay = m_tutorialsDict[_id].m_delay;
                break;
            case 1:
                waitDelay = m_tutorialsDict[_id].m_delay_1;
                break;
            case 2:
                waitDelay = m_tutorialsDict[_id].m_delay_2;
                break;
            case 3:
                waitDelay = m_tutorialsDict[_id].m_delay_3;
                break;
            default:
                waitDelay = 0;
                break;
        }
        return waitDelay;
    }

    /// <summary>
    /// Returns false when the current step has no GUID (0), which WaitEndDialogue treats as the end
    /// of the sequence.
    /// </summary>
    private bool startAudio(tutorialID _id)
    {
        uint toPlayId = 0;
        switch (m_sequencePosition)
        {
            case 0:
                toPlayId = m_tutorialsDict[_id].m_wwiseGUID;
                break;
            case 1:
                toPlayId = m_tutorialsDict[_id].m_wwiseGUID_1;
                break;
            case 2:
                toPlayId = m_tutorialsDict[_id].m_wwiseGUID_2;
                break;
            case 3:
                toPlayId = m_tutorialsDict[_id].m_wwiseGUID_3;
                break;
            default:
                toPlayId = 0u;
                break;
        }


        if (toPlayId == 0u)
        {
            return false;
        }
        if (m_isGeneralSpeaking)
        {
            AkSoundEngine.PostEvent(toPlayId, m_generalSource, (uint)(AkCallbackType.AK_EndOfEvent), WWiseEventCallback, _id);
        }
        else
        {
            AkSoundEngine.PostEvent(toPlayId, m_syntheticSource, (uint)(AkCallbackType.AK_EndOfEvent), WWiseEventCallback, _id);
        }

        // A null material skips the icon; otherwise each started step shows it and schedules its
        // restore after m_delayIcon seconds.
        if (m_tutorialsDict[_id].m_IconOnScreen)
        {
            changeScreenTexture(m_tutorialsDict[_id].m_IconOnScreen);
            StartCoroutine(restoreScreenTexture(m_tutorialsDict[_id].m_delayIcon));
        }

        return true;
    }

    public void changeScreenTexture(Material _mat)
    {
        if (!m_materialBackup)    // an icon still shown: keep the screen's own material to restore
            m_materialBackup = m_screenSource.sharedMaterial;
        m_screenSource.sharedMaterial = _mat;
        m_materialForced = _mat;
    }

    /// <summary>
    /// Restores only while a backup exists and then clears it, so when icons overlap, the first
    /// restore puts back the original material and later restores do nothing.
    /// </summary>
    private IEnumerator restoreScreenTexture(float _delai)
    {
        yield return Yielders.Get(_delai);
        if (m_materialBackup)
        {
            m_screenSource.sharedMaterial = m_materialBackup;
            m_materialBackup = null;
        }
    }

    /// <summary>
    /// A zero duration leaves any earlier cooldown for this id as it was.
    /// </summary>
    public void cancelTutorial(tutorialID _id, float _duration = 0f)
    {
        if (m_waitingToPlay == _id)
            m_waitingToPlay = tutorialID.invalid;

        if (m_reminderTutorialWaitingToPlay == _id)
            m_reminderTutorialWaitingToPlay = tutorialID.invalid;

        if (m_currentlyPlaying == _id)
        {
            AkSoundEngine.PostEvent("Stop_Dial", m_isGeneralSpeaking ? m_generalSource : m_syntheticSource, (uint)(AkCallbackType.AK_EndOfEvent), WWiseEventCallback, _id);

            // The coroutine is stopped before it can reach its own OnCurrentTutoFinished, so the
            // finish events fire once, from the call below.
            if (m_currentlyPlayingCoroutine != null)
            {
                StopCoroutine(m_currentlyPlayingCoroutine);
                m_currentlyPlayingCoroutine = null;
            }

            OnCurrentTutoFinished();
        }

        if (_duration > 0f)
        {
            if (m_cancelledTimeDict.ContainsKey(_id))
            {
                m_cancelledTimeDict[_id] = Time.time;
            }
            else
            {
                m_cancelledTimeDict.Add(_id, Time.time);
            }

            if (m_cancelledDurationDict.ContainsKey(_id))
            {
                m_cancelledDurationDict[_id] = _duration;
            }
            else
            {
                m_cancelledDurationDict.Add(_id, _duration);
            }
        }
    }

    public void PlayTutorial(tutorialID _id, float _delay)
    {
        StartCoroutine(PlayTutorialCoroutine(_id, _delay));
    }

    /// <summary>
    /// The cooldown and priority checks run only when the delay has elapsed, not when this is
    /// called.
    /// </summary>
    private IEnumerator PlayTutorialCoroutine(tutorialID _id, float _delay)
    {
        yield return Yielders.Get(_delay);
        PlayTutorial(_id);
    }

    public void PlayTutorial(tutorialID _id)
    {
        if (m_cancelledTimeDict.ContainsKey(_id) && m_cancelledDurationDict.ContainsKey(_id))
        {
            float timeOut = m_cancelledDurationDict[_id];
            float timeStart = m_cancelledTimeDict[_id];
            if (Time.time < timeStart + timeOut)
            {
                return;
            }
        }

        // A busy slot is taken over when the current tutorial is low-priority, or when a general
        // line meets a non-general one that allows being cut; otherwise the request waits,
        // replacing any waiting one.
        if (m_currentlyPlaying != tutorialID.invalid)
        {
            if (m_tutorialsDict[m_currentlyPlaying].m_lowPrioCanBeCut)
            {
                cancelTutorial(m_currentlyPlaying);
            }
            else if (m_BrendanaIsCutByGeneral && _id != tutorialID.invalid &&
                     m_tutorialsDict[_id].m_IsGeneralSpeaking &&
                     !m_tutorialsDict[m_currentlyPlaying].m_IsGeneralSpeaking &&
                     !m_tutorialsDict[m_currentlyPlaying].m_BrendanaCannotBeCutByGeneral)
            {
                cancelTutorial(m_currentlyPlaying);
            }
            else
            {
                m_waitingToPlay = _id;
                return;
            }
        }

        // Unknown ids, including invalid, start nothing, though the current tutorial may already
        // have been cancelled above.
        if (m_tutorialsDict.ContainsKey(_id))
        {
            m_isGeneralSpeaking = m_tutorialsDict[_id].m_IsGeneralSpeaking;

            if (m_tutorialsDict[_id].m_needSyntheticReminder)
            {
                if (m_alreadyPlayed.ContainsKey(_id))
                {
                    // Reminder path: the first repeat request plays Tuto_SYN_235_Reminder and
                    // stores the original id; Update's next request for it clears that slot and
                    // plays the original with the synthetic voice.
                    m_isGeneralSpeaking = false;

                    if (m_reminderTutorialWaitingToPlay == _id)
                    {
                        m_reminderTutorialWaitingToPlay = tutorialID.invalid;
                    }
                    else
                    {
                        m_reminderTutorialWaitingToPlay = _id;
                        _id = tutorialID.Tuto_SYN_235_Reminder;
                    }
                }
                else
                {
                    m_alreadyPlayed.Add(_id, true);
                }
            }

            // Raised before m_currentlyPlaying changes, so handlers still see the previous value.
            if (OnTutoStart != null)
                OnTutoStart();

            m_currentlyPlaying = _id;
            m_donePlaying = true;
            m_sequencePosition = 0;

            m_currentlyPlayingCoroutine = StartCoroutine(WaitEndDialogue());
        }
    }

    public void PlayGeneralAskYesNo(bool active, bool yes = true)
    {
        if (OnYesNoAsked != null)
        {
            OnYesNoAsked(active, yes);
        }
    }

    public void ExitCurrentLoopingTuto(tutorialID _id)
    {
        m_exitCurrentPlayingLooping = _id;
    }

    /// <summary>
    /// Drives the steps of m_currentlyPlaying until a step has no event, another request is
    /// waiting, or looping is exited.
    /// </summary>
    IEnumerator WaitEndDialogue()
    {
        while (true)
        {
            while (!m_donePlaying)
            {
                yield return false;
            }
            float delayToWait = getNextWaitDelay(m_currentlyPlaying);

            if (delayToWait > 0f)
            {
                // The delay is split into ten slices so a waiting request interrupts it within a
                // tenth: a 3s delay is checked every 0.3s.
                float timeSlice = delayToWait / 10f;
                for (int i = 0; i < 10; ++i)
                {
                    if (m_waitingToPlay != tutorialID.invalid)
                        break;

                    yield return Yielders.Get(timeSlice);
                }
            }

            if (m_exitCurrentPlayingLooping == m_currentlyPlaying)
                break;

            if (m_waitingToPlay != tutorialID.invalid)
                break;

            if (m_isGeneralSpeaking && !m_generalHasStarted)
            {
                m_generalHasStarted = true;

                if (OnGeneralSpeechStart != null)
                {
                    OnGeneralSpeechStart();
                    yield return Yielders.Get(m_generalStartSoundDelay);
                }
            }

            if (m_currentlyPlaying == tutorialID.invalid)
                break;

            if (startAudio(m_currentlyPlaying))
            {
                m_donePlaying = false;
            }
            else
            {
                break;
            }
        }

        // A repeat-forever tutorial queues itself again, and Update restarts it from step 0 after
        // the finish below.
        if (m_currentlyPlaying != tutorialID.invalid &&
            m_tutorialsDict[m_currentlyPlaying].m_repeatForever &&
            m_waitingToPlay == tutorialID.invalid &&
            m_exitCurrentPlayingLooping != m_currentlyPlaying)
        {
            m_waitingToPlay = m_currentlyPlaying;
        }

        OnCurrentTutoFinished();
    }

    /// <summary>
    /// OnTutoStop receives the finishing id before it is cleared; general-speech stop and its flag
    /// reset happen only for general tutorials.
    /// </summary>
    private void OnCurrentTutoFinished()
    {
        if (OnTutoStop != null)
            OnTutoStop(m_currentlyPlaying);

        if (m_isGeneralSpeaking)
        {
            if (OnGeneralSpeechStop != null)
                OnGeneralSpeechStop();

            m_generalHasStarted = false;
        }

        m_exitCurrentPlayingLooping = tutorialID.invalid;
        m_currentlyPlaying = tutorialID.invalid;
    }

    public bool isTutorialPlaying()
    {
        return m_currentlyPlaying != tutorialID.invalid;
    }
}
