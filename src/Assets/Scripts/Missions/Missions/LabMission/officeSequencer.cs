/*
 * Drives the office scene as a linear chain of steps held in a delegate list indexed by
 * officeSequence. ChangeOfficeSequence saves the step to SaveData and runs it, so Start resumes
 * from the saved step. Each step starts a coroutine that calls ChangeOfficeSequence for the next
 * step. The chain waits out the fade, plays the intro video, then plays a tutorial and waits for a
 * yes nod while the general is looked at. After that it plays a final tutorial, waits for it to
 * stop, unlocks the Lab and loads the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRStandardAssets.Utils;

public class officeSequencer : MonoBehaviour {

    public GameObject m_videoPlayer;
    public Renderer m_videoScreen;
    public GPE_Switch m_switch;
    public VRInteractiveItem m_lookingGeneralItem;

    List<Updatecoroutine> m_Sequences;
    officeSequence m_currentSequenceID;
    [HideInInspector, SerializeField] string m_sceneToLoadStr;

    delegate void Updatecoroutine();

    public string firstTime_videoUrl;
    public string firstTime_audioTrack;
    [HideInInspector] public uint m_firstTime_wwiseEventID;

    public string revisite_videoUrl;
    public string revisite_audioTrack;
    [HideInInspector] public uint m_revisite_wwiseEventID;

    bool m_yesforMission;
    tutorialID m_tutoWaitingForEnd;

    void InitSequenceOrder()
    {
        // The list order must match the officeSequence values, because ChangeOfficeSequence
        // indexes it by the cast value.
        m_Sequences = new List<Updatecoroutine>();
        m_Sequences.Add(EnterForTheFirstTime);
        m_Sequences.Add(WaitForVideoFinish);
        m_Sequences.Add(WaitForYes);
        m_Sequences.Add(WaitForButonLeave);
        m_Sequences.Add(Finished);
    }

    void Start()
    {
        InitSequenceOrder();
        TutorialManager.Instance.setScreenSource(m_videoScreen);
        ChangeOfficeSequence(SaveData.GetOfficeSequence());
    }

    void ChangeOfficeSequence(officeSequence _sequence)
    {
        m_currentSequenceID = _sequence;
        SaveData.SetOfficeSequence(_sequence);
        // The step runs right away. Each step only starts a coroutine, so no chain of calls nests
        // deeper than one.
        m_Sequences[(int)m_currentSequenceID]();
    }

    //sequence officeSequence.enterforthefirsttime : attend la transition puis passe à waitforvideofinish
    public void EnterForTheFirstTime()
    {
        StartCoroutine(UpdateEnterForTheFirstTime());
    }

    IEnumerator UpdateEnterForTheFirstTime()
    {
        // An unassigned switch is skipped.
        if (m_switch)
        {
            m_switch.enabled = false;
        }

        yield return Yielders.Get(4f);//transition du fade in

        ChangeOfficeSequence(officeSequence.waitforvideofinish);
    }

    //sequence officeSequence.waitforvideofinish : joue la video, attend la fin puis passe à waitforyes
    public void WaitForVideoFinish()
    {
        StartCoroutine(UpdateWaitForVideoFinish());
    }

    IEnumerator UpdateWaitForVideoFinish()
    {
        yield return StartCoroutine(AIUtils.PlayVideo(m_firstTime_wwiseEventID, m_videoPlayer, firstTime_videoUrl));
        ChangeOfficeSequence(officeSequence.waitforyes);
    }

    //sequence officeSequence.waitforyes : Demande ok.
    public void WaitForYes()
    {
        StartCoroutine(UpdateWaitForYes());
    }

    IEnumerator UpdateWaitForYes()
    {
        TutorialManager.Instance.setGeneralSource(m_videoPlayer);
        StartCoroutine(AIUtils.PlayTutorial(tutorialID.Tuto_Office_GEN_2_3_4_5, 0f));

        yield return Yielders.Get(11f);//wait 11 seconds for the explanation to finish

        // The recognizer is flagged and the subscription made only after the 11 s explanation, so
        // earlier nods are not counted.
        YesNoRecognizer.Instance.mb_tutoWaitAnswer = true;
        TutorialManager.Instance.PlayGeneralAskYesNo(true, true);
        YesNoRecognizer.Instance.OnYes += OnYesDetected;

        m_lookingGeneralItem.gameObject.SetActive(true);
        float reminder = 0f;
        // Until a yes is accepted, the question is asked again after each 9 s of accumulated frame
        // time.
        while (!m_yesforMission)
        {
            reminder += Time.deltaTime;
            if (reminder > 9f)
            {            
                TutorialManager.Instance.PlayGeneralAskYesNo(true, true);
                reminder = 0f;
            }
            // Yielding false waits one frame, the same as yielding null.
            yield return false;
        }

        YesNoRecognizer.Instance.mb_tutoWaitAnswer = false;
        YesNoRecognizer.Instance.OnYes -= OnYesDetected;
        m_lookingGeneralItem.gameObject.SetActive(false);
        TutorialManager.Instance.PlayGeneralAskYesNo(false, true);

        // The stop handler is attached before the tutorial starts, so its stop event cannot be
        // missed.
        TutorialManager.Instance.OnTutoStop += OnTutoStopped;
        TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Office_GEN_123);
        m_tutoWaitingForEnd = tutorialID.Tuto_Office_GEN_123;

        // OnTutoStopped sets the field to invalid once this tutorial stops.
        while (m_tutoWaitingForEnd != tutorialID.invalid)
        {
            yield return false;
        }
        
        TutorialManager.Instance.OnTutoStop -= OnTutoStopped;
        // The scene load is deferred by one frame. Meanwhile the sequence advances and saves
        // waitforbutonleave.
        StartCoroutine(LoadNextFrame());
        ChangeOfficeSequence(officeSequence.waitforbutonleave);
    }

    IEnumerator LoadNextFrame()
    {
        yield return false;//wait 1 Frame
        SaveData.SetLevelUnlocked(Levels.Lab);
        loadingManager.Instance.LoadScene(m_sceneToLoadStr,true);
    }

    public void OnYesDetected()
    {
        // A nod counts only while the gaze is on the general's interactive item.
        if (m_lookingGeneralItem.IsOver)
        {
            m_yesforMission = true;
        }
    }

    public void OnTutoStopped(tutorialID _tutoID)
    {
        // Stop events for other tutorials are ignored.
        if (_tutoID == m_tutoWaitingForEnd)
        {
            m_tutoWaitingForEnd = tutorialID.invalid;
        }
    }

    //sequence officeSequence.waitforbutonleave : None.
    public void WaitForButonLeave()
    {
        StartCoroutine(UpdateWaitForButonLeave());        
    }

    IEnumerator UpdateWaitForButonLeave()
    {
        yield return false; //wait 1 Frame

        // This step only waits one frame before moving to finished.
        ChangeOfficeSequence(officeSequence.finished);
    }

    //sequence officeSequence.finished
    public void Finished()
    {
        StartCoroutine(UpdateFinished());
    }

    IEnumerator UpdateFinished()
    {
        // The final step does nothing beyond waiting one frame.
        yield return false; //wait 1 Frame
    }
}
