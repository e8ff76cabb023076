/*
 * Offers the blackboard "CarriedObject" to a target that must stay between m_giveDistanceMin and
 * m_giveDistanceMax. OnExecute checks the distance, builds a GiveEvent, raises the Give animation
 * bool and listens for grab broadcasts, animation markers and, when the target is the player, a
 * spoken "no". The Connected_Start marker sends the event to the target's GameplayEventSystem. A
 * grab of the carried object ends the give with success; a lost object, bad distance, timeout or
 * "no" ends it with failure. EndGive latches the result, and OnUpdate calls EndAction once
 * m_endAction is also set. OnStop reports through OnGiveEnd and cleans up.
 */
using UnityEngine;
using System.Collections;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System;
using System.Collections.Generic;

[Category("Rabbid")]
public class BTAction_Give : ActionTask
{
    /// <summary>
    /// Static, so shared by every instance; OnStop calls it with the controller and the final
    /// m_success.
    /// </summary>
    public static System.Action<NPC_Controller, bool> OnGiveEnd;
    public float m_lerpDownTimer = 0.5f;
    public float m_lerpUpTimer = 0.33f;
    public AnimationCurve m_chestCurve;
    /// <summary>
    /// Distances are compared squared, both at start and on every update.
    /// </summary>
    public float m_giveDistanceMin = 1.25f;
    public float m_giveDistanceMax = 1.25f;
    public BBParameter<Transform> m_giveTargetRoot;
    public BBParameter<Transform> m_giveTargetHand;

    private NPC_Controller m_controller = null;
    private Transform m_giveTargetPos;
    private Transform m_giveHand;
    private GameObject m_carriedObject;
    /// <summary>
    /// Stays null when the start distance check fails; OnStop tests it before use.
    /// </summary>
    private GiveEvent m_event;

    private bool m_markerReceived = false;
    private bool m_giveReady = false;

    /// <summary>
    /// m_timeOutTimerMRK counts until the Connected_Start marker arrives; m_timeOutTimer counts
    /// only afterwards, while the offer is shown.
    /// </summary>
    private float m_timeOutTimer = 0.0f;
    private float m_timeOutTimerMRK = 0.0f;

    /// <summary>
    /// m_ended is latched by EndGive; OnUpdate ends the action only once m_endAction is also true.
    /// </summary>
    private bool m_ended = false;
    private bool m_success = false;
    private bool m_endAction = false;
    /// <summary>
    /// Tracks whether the Give bool is on, so UpdateInventory switches it once per inventory
    /// change.
    /// </summary>
    private bool m_giving;


    protected override string info
    {
        get { return "Rabbid Give to " + m_giveTargetRoot; }
    }

    protected override void OnExecute()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");
        m_giveTargetPos = m_giveTargetRoot.value;
        m_giveHand = m_giveTargetHand.value;

        m_carriedObject = blackboard.GetValue<GameObject>("CarriedObject");
        m_event = null;
        m_success = false;

        // Example: min 1 and max 2 give bounds 1 and 4; a distance of 1.5 gives 2.25, which
        // passes.
        float giveSqrDistance = (m_giveTargetPos.position - m_controller.transform.position).sqrMagnitude;

        if (giveSqrDistance > m_giveDistanceMax * m_giveDistanceMax ||
       giveSqrDistance < m_giveDistanceMin * m_giveDistanceMin)
        {
            EndAction(false);
            return;
        }

        m_event = new GiveEvent(m_controller.gameObject, m_carriedObject);

        m_markerReceived = false;
        m_timeOutTimer = 0.0f;
        m_timeOutTimerMRK = 0.0f;
        m_giveReady = false;
        m_ended = false;
        m_endAction = false;

        m_controller.m_animator.SetBool(m_controller.m_animConfig.PARAM_Give, true);
        m_giving = true;

        EventManager.Instance.RegisterListener<GrabEvent>(OnGrabBroadcast);
        m_controller.RegisterListener(typeof(AnimEvent), OnAnimEventReceive);

        // The voice handler is removed in OnStop and in OnNo.
        if (AIUtils.GiveTargetIsPlayer(m_controller))
        {
            YesNoRecognizer.Instance.OnNo += OnNo;
        }
    }

    protected override void OnStop()
    {
        // m_success stays false unless EndGive(true) ran on a grab of the carried object.
        if (OnGiveEnd != null)
        {
            OnGiveEnd(m_controller, m_success);
        }
        m_controller.UnregisterListener(typeof(AnimEvent), OnAnimEventReceive);
        EventManager.Instance.UnregisterListener<GrabEvent>(OnGrabBroadcast);

        m_controller.m_animator.SetBool(m_controller.m_animConfig.PARAM_Give, false);

        blackboard.SetValue("LookAtTarget", null);
        blackboard.SetValue("ObjectToBring", null);

        m_controller.DisconnectFromPlayer();

        // Reconnects only when the hand grabbed the given object and the config allows it.
        if (m_event != null && m_event.mb_grabbed && m_event.m_grabber == GVRHalfHand.Instance.gameObject && m_controller.m_config.m_reconnectAfterGive)
        {
            m_controller.QuickConnectToPlayer();
            blackboard.SetValue("LookAtTarget", m_carriedObject.transform);
        }

        YesNoRecognizer.Instance.OnNo -= OnNo;

        if (m_controller.m_category == NPC_Category.RabbidCode && GVRHalfHand.Instance.m_raycastToGrabPliersInSurgery)
        {
            GVRHalfHand.Instance.stopRaycastToGrabPliersInSurgery();
        }
    }

    protected override void OnUpdate()
    {
        // After EndGive, waits for the delay coroutine or the Give_Stop marker before ending.
        if (m_ended)
        {
            if (m_endAction)
            {
                EndAction(m_success);
            }
            return;
        }

        if (blackboard.GetValue<GameObject>("CarriedObject") == null)
        {
            EndGive(false);
            return;
        }

        float giveSqrDistance = (m_giveTargetPos.position - m_controller.transform.position).sqrMagnitude;
        if (giveSqrDistance > m_giveDistanceMax * m_giveDistanceMax ||
            giveSqrDistance < m_giveDistanceMin * m_giveDistanceMin)
        {
            EndGive(false);
            return;
        }

        // Before the marker, only the marker timeout can end the give.
        if (!m_markerReceived)
        {
            m_timeOutTimerMRK += deltaTime;
            if (m_timeOutTimerMRK > m_controller.m_config.m_giveTimeOut)
            {
                EndGive(false);
            }
            return;
        }

        // The timer pauses while the inventory hides the offer, since m_giving is then false.
        if (m_giveReady && m_giving)
            m_timeOutTimer += deltaTime;

        if (m_timeOutTimer > m_controller.m_config.m_giveTimeOut)
        {
            // This flag lets BTAction_GrabObject abandon picking up the same object.
            m_event.mb_timeOut = true;
            EndGive(false);
            return;
        }

        UpdateInventory();
    }

    /// <summary>
    /// While the inventory is open, the Give bool is dropped and GiveToIdleObj is triggered. When
    /// it closes, the bool is raised again.
    /// </summary>
    private void UpdateInventory()
    {
        if (m_giving && InventoryManager.Instance.isActive())
        {
            m_controller.m_animator.SetBool(m_controller.m_animConfig.PARAM_Give, false);
            if (blackboard.GetValue<GameObject>("CarriedObject") != null)
                m_controller.m_animator.SetTrigger(m_controller.m_animConfig.PARAM_GiveToIdleObj);
            m_giving = false;
        }
        else if (!m_giving && !InventoryManager.Instance.isActive())
        {
            m_controller.m_animator.SetBool(m_controller.m_animConfig.PARAM_Give, true);
            m_giving = true;
        }
    }

    private void OnAnimEventReceive(GameplayEvent gpEvent)
    {
        AnimEvent animEvent = (AnimEvent)gpEvent;
        if (animEvent.m_eventHash == m_controller.m_animConfig.MRK_Connected_Start)
        {
            // Set before the null checks so the timeout logic moves on even without a target.
            m_markerReceived = true;
            m_giveReady = true;

            if (m_giveTargetRoot.value == null || m_giveTargetHand.value == null)
            {
                return;
            }

            // Looks for the event system on the root first, then on the hand.
            GameplayEventSystem gpEventsys = m_giveTargetRoot.value.GetComponent<GameplayEventSystem>();
            if (!gpEventsys)
            {
                gpEventsys = m_giveTargetHand.value.GetComponent<GameplayEventSystem>();
            }
            if (gpEventsys)
            {
                gpEventsys.SendEvent(m_event);

                if (m_controller.m_category == NPC_Category.RabbidCode && Surgery.Instance != null)
                {
                    GVRHalfHand.Instance.m_raycastToGrabPliersInSurgery = true;
                    TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Surgery_SYN_232);
                }
            }
            else
            {
                Debug.LogError("No GameplayEventSystem on " + m_giveTargetRoot.value.name);
            }
        }
        else if (animEvent.m_eventHash == m_controller.m_animConfig.MRK_Give_Stop)
        {
            // This alone does not end the action; OnUpdate acts on it only after EndGive.
            m_endAction = true;
        }
    }

    private void OnGrabBroadcast(GameplayEvent gpEvent)
    {
        GrabEvent grabEvent = (GrabEvent)gpEvent;
        // Any grabber of the carried object counts as a successful give.
        if (grabEvent.m_grabbedObj == m_carriedObject)
        {
            blackboard.SetValue("LookAtTarget", m_carriedObject.transform);
            EndGive(true);
        }
    }

    private void EndGive(bool _success)
    {
        // Only the first call takes effect, so the first reason to end decides m_success.
        if (m_ended)
            return;
        m_ended = true;

        m_success = _success;
        m_giving = false;

        // Rabbid love to carry objects, reactivate carried Object animation in case of bad dodge or failure
        m_controller.m_animator.SetBool(m_controller.m_animConfig.PARAM_Give, false);
        // Drops the object or returns to the carrying idle, depending on the blackboard
        // "DropGivingObjectIfFail".
        if (blackboard.GetValue<GameObject>("CarriedObject") != null)
        {
            if (blackboard.GetValue<bool>("DropGivingObjectIfFail"))
            {
                m_controller.m_animator.SetTrigger(m_controller.m_animConfig.PARAM_DropCarriedObj);
            }
            else
            {
                m_controller.m_animator.SetTrigger(m_controller.m_animConfig.PARAM_GiveToIdleObj);
            }
        }
        StartCoroutine(EndActionCoroutine());
    }

    /// <summary>
    /// Waits 0.633 seconds. If OnExecute has since reset m_ended, m_endAction is not set.
    /// </summary>
    private IEnumerator EndActionCoroutine()
    {
        yield return Yielders.Get(0.633f);
        if (m_ended)
        {
            m_endAction = true;
        }
    }

    /// <summary>
    /// Unsubscribes itself so a second "no" is not handled.
    /// </summary>
    void OnNo()
    {
        EndGive(false);
        YesNoRecognizer.Instance.OnNo -= OnNo;
    }
}
