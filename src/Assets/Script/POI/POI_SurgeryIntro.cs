/*
 * Runs one of two surgery intro steps, chosen by m_SurgeryIntroStep. In LookAtMe the NPC's head
 * radius is enlarged and it looks at the camera while IsLookedTimer is set; the step completes
 * once that timer passes m_isLookedTimerToStart or after a 10 s timeout. In TurnOnECG a coroutine
 * plays an animation, starts the score UI and then flags the step done. On a completed
 * deactivation the next POI is enabled and reserved for the same NPC, with a tutorial or intro
 * completion depending on the step.
 */
using UnityEngine;
using System.Collections;

public class POI_SurgeryIntro : NPC_PointOfInterest
{
    public POI_SurgeryIntro()
    {

    }

    protected override void Start()
    {
        // When the intro cannot play, the POI is disabled and marked complete; an NPC already here
        // is deactivated at once, which still chains it to m_nextPOI.
        if (!Surgery.Instance.canPlayIntro())
        {
            Disable();
            mb_complete = true;
            if (m_npcController != null)
            {
                OnDeactivate();
            }
        }
        base.Start();
    }

    /// <summary>
    /// Tracks whether the camera is the current look target, so the blackboard is written only when
    /// that changes.
    /// </summary>
    bool mb_isLookingPlayer = false;
    public enum eSurgeryIntroStep
    {
        SurgeryIntroStep_LookAtMe = 0,
        SurgeryIntroStep_TurnOnECG,
    }
    public float m_isLookedTimerToStart = 2f;

    public NPC_PointOfInterest m_nextPOI;

    public eSurgeryIntroStep m_SurgeryIntroStep = eSurgeryIntroStep.SurgeryIntroStep_LookAtMe;
    bool mb_stepComplete = false;
    public string AnimToPlay_Name;
    [HideInInspector]
    public int AnimToPlay_Hash;
    bool mb_animPlayed = false;
    bool mb_animComplete = false;

    public float m_RabbidVRItemForcedRadius = 2.5f;
    /// <summary>
    /// Stores the head radius from before the enlargement so OnDeactivate can restore it.
    /// </summary>
    float m_RabbidVRItemDefaultRadius = 0.5f;


    private float m_timeOutLookAtMe = 10f;

    protected override void UpdateActive()
    {
        if (m_SurgeryIntroStep == eSurgeryIntroStep.SurgeryIntroStep_LookAtMe)
        {
            if (!mb_complete)
            {
                // The timeout runs only in the LookAtMe step while incomplete, and ends the step
                // even if the player never looks.
                m_timeOutLookAtMe -= Time.deltaTime;
                if (m_timeOutLookAtMe <= 0f)
                {
                    mb_complete = true;
                }
            }
            if (m_npcController != null)
            {
                float isLookedTimer = m_npcController.m_blackboard.GetValue<float>("IsLookedTimer");
                // A looked timer of 0.1 or more turns the NPC toward the camera; falling below it
                // hands the gaze back to LookAtTarget().
                if (isLookedTimer >= 0.1f)
                {
                    if (!mb_isLookingPlayer)
                    {
                        mb_isLookingPlayer = true;
                        m_npcController.m_blackboard.SetValue("LookAtTarget", Camera.main.transform);
                    }
                }
                else
                {
                    if (mb_isLookingPlayer)
                    {
                        mb_isLookingPlayer = false;
                        LookAtTarget();
                    }
                }
            }
        }

        base.UpdateActive();
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        if (m_SurgeryIntroStep == eSurgeryIntroStep.SurgeryIntroStep_LookAtMe)
        {
            Surgery.Instance.SetIntroSequenceStarted();
            m_RabbidVRItemDefaultRadius = m_npcController.m_rabbidHead.radius;
            m_npcController.m_rabbidHead.radius = m_RabbidVRItemForcedRadius; // to help VR player to catch the rabbid...
        }
        else if (m_SurgeryIntroStep == eSurgeryIntroStep.SurgeryIntroStep_TurnOnECG)
        {
            StartCoroutine(TurnOnECGScreen());
        }
    }

    protected override void OnDeactivate()
    {
        // Undoes the coucou immunity set in Reserve.
        m_npcController.mb_immuneCoucou = false;
        if (m_SurgeryIntroStep == eSurgeryIntroStep.SurgeryIntroStep_LookAtMe)
        {
            m_npcController.m_rabbidHead.radius = m_RabbidVRItemDefaultRadius;
        }
        if (mb_complete && (m_nextPOI != null))
        {
            m_nextPOI.Enable();
            // Reserving the next POI for the same NPC chains the intro steps together.
            m_nextPOI.TryReservation(m_npcController);

            if (m_SurgeryIntroStep == eSurgeryIntroStep.SurgeryIntroStep_LookAtMe)
            {
                // The tutorial plays only when the world has not been saved.
                if (!SaveData.IsWorldSaved())
                {
                    TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Surgery_GEN_19);
                }
            }
            else if (m_SurgeryIntroStep == eSurgeryIntroStep.SurgeryIntroStep_TurnOnECG)
            {
                Surgery.Instance.SetIntroSequenceCompleted();
                POI_SurgeryMiniGame miniGame = m_nextPOI.GetComponent<POI_SurgeryMiniGame>();
                if (miniGame != null)
                {
                    miniGame.SetCanShowItems();
                }
            }
        }
        base.OnDeactivate();
    }



    public override void Reserve(NPC_Controller _controller)
    {
        base.Reserve(_controller);
        m_npcController.mb_immuneCoucou = true;
    }

    IEnumerator TurnOnECGScreen()
    {
        yield return Yielders.Get(1f);
        // The NPC may have left during the wait, so the animation is skipped.
        if (m_npcController == null)
        {
            yield break;
        }
        m_npcController.m_animator.Play(AnimToPlay_Hash);
        mb_animPlayed = true;
        yield return Yielders.Get(1.0f);
        Surgery.Instance.startScoreUI();
        yield return Yielders.Get(1.0f);
        mb_stepComplete = true;
    }


    protected override bool IsComplete()
    {
        if (!mb_complete)
        {
            if (m_SurgeryIntroStep == eSurgeryIntroStep.SurgeryIntroStep_LookAtMe)
            {
                float isLookedTimer = m_npcController.m_blackboard.GetValue<float>("IsLookedTimer");
                // Recomputed on each call until complete: with a threshold of 2, a looked timer of
                // 2.1 completes the step, 1.9 does not.
                mb_stepComplete = isLookedTimer > m_isLookedTimerToStart;
                mb_complete = mb_stepComplete;
            }
            else if (m_SurgeryIntroStep == eSurgeryIntroStep.SurgeryIntroStep_TurnOnECG)
            {
                // Mirrors the flag TurnOnECGScreen sets after its three waits.
                mb_complete = mb_stepComplete;
            }
        }

        return base.IsComplete();
    }
}
