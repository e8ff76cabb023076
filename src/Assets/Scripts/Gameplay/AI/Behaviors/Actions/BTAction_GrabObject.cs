/*
 * Picks up the Transform in m_targetObject. The target must exist, be on the Interactive or
 * CatchBychameleon layer, and the NPC must carry nothing. The NPC then turns toward the object's
 * pivot and looks at it. An Idle_Start marker starts a coroutine that plays a take animation once
 * the destination is reached; OnUpdate also plays it after m_mrkTimeOut. Grab_Start attaches the
 * object and Grab_Stop ends with success. It fails if the target disappears, its give timed out,
 * the NPC is too far, 8 seconds pass, or another sender takes the object.
 */
using UnityEngine;
using System.Collections;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Rabbid")]
public class BTAction_GrabObject : ActionTask
{
    public BBParameter<Transform> m_targetObject;
    public float m_mrkTimeOut = 1.5f;
    public float m_maxHeightToTakeGround = 0.2f;
    public float m_minHeightToTakeUp = 1.0f;

    private Transform m_targetTransform;
    private NPC_Controller m_controller;
    Transform m_pivot;

    private bool m_animPlayed = false;
    private Coroutine m_grabCoroutine;

    public string m_animOverride;
    /// <summary>
    /// Computed in OnValidate from m_animOverride; a nonzero value replaces the height-based
    /// animation choice.
    /// </summary>
    [HideInInspector]public int ANIM_animOverride = 0;

    public override void OnValidate(ITaskSystem ownerSystem)
    {
        base.OnValidate(ownerSystem);
        ANIM_animOverride = Animator.StringToHash(m_animOverride);
    }

    protected override void OnExecute()
    {
        m_animPlayed = false;

        m_targetTransform = m_targetObject.value;

        GameObject carriedObject = blackboard.GetValue<GameObject>("CarriedObject");

        if (m_targetTransform == null)
        {
            EndAction(false);
            return;
        }

        int pickUpLayer = m_targetTransform.gameObject.layer;
        // && binds tighter than ||, so this fails on a wrong layer or on anything already carried.
        if (pickUpLayer != (int)Constant.Layer.Interactive && pickUpLayer != (int)Constant.Layer.CatchBychameleon || carriedObject != null)
        {
            EndAction(false);
            return;
        }

        if (carriedObject == m_targetTransform.gameObject)
        {
            EndAction(true);
            return;
        }
        // Distance and height checks below use this pivot, not the target's root.
        m_pivot = AIUtils.FindPivotInChildren(m_targetTransform);
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");
        m_controller.TurnTowardsPos(m_targetTransform.position);
        blackboard.SetValue("LookAtTarget", m_targetTransform);

        m_controller.RegisterListener(typeof(AnimEvent), OnAnimEvent);
        EventManager.Instance.RegisterListener<GrabEvent>(OnGrabEvent);
    }

    protected override void OnUpdate()
    {
        // Reads as: target gone, or a give of this same object that timed out.
        if (m_targetObject.value == null || m_controller.m_giveEvent != null && m_controller.m_giveEvent.mb_timeOut && m_controller.m_giveEvent.m_giveObject == m_targetObject.value)
        {
            EndAction(false);
            return;
        }

        // Horizontal distance only. A max of 1.0 fails a separation of 1.2 (1.44 > 1.0); a max of
        // 0 or less disables the check.
        Vector3 distVector = m_controller.transform.position - m_pivot.position;
        distVector.y = 0;
        if ((m_controller.m_config.m_maxGrabDist > 0 && distVector.sqrMagnitude > m_controller.m_config.m_maxGrabDist * m_controller.m_config.m_maxGrabDist) || elapsedTime > 8.0f)
        {
            EndAction(false);
            return;
        }

        // Fallback for when no Idle_Start marker arrives in time.
        if (!m_animPlayed && elapsedTime > m_mrkTimeOut)
        {
            PlayTakeObject();
        }
    }

    protected override void OnStop()
    {
        if (m_controller)
        {
            // Clears the controller's give event once it was grabbed.
            if (m_controller.m_giveEvent != null && m_controller.m_giveEvent.mb_grabbed)
                m_controller.m_giveEvent = null;
            m_controller.UnregisterListener(typeof(AnimEvent), OnAnimEvent);    
        }
        EventManager.Instance.UnregisterListener<GrabEvent>(OnGrabEvent);
        if (m_grabCoroutine != null)
        {
            StopCoroutine(m_grabCoroutine);
            m_grabCoroutine = null;
        }

        // Clears the blackboard target so a later run needs a new one.
        m_targetObject.value = null;

        blackboard.SetValue("LookAtTarget", null);
    }

    private void OnAnimEvent(GameplayEvent _event)
    {
        if(m_targetObject.value == null)
        {
            EndAction(false);
            return;
        }

        AnimEvent animEvent = (AnimEvent)_event;
        if (animEvent.m_eventHash == m_controller.m_animConfig.MRK_Idle_Start)
        {
            // Guards against starting a second coroutine or replaying the animation.
            if (!m_animPlayed && m_grabCoroutine == null)
            {
                m_grabCoroutine = StartCoroutine(StartGrab());
            }
        }
        else if (animEvent.m_eventHash == m_controller.m_animConfig.MRK_Grab_Start)
        {
            m_controller.GrabStart(m_targetObject.value.gameObject, m_pivot);
        }
        else if (animEvent.m_eventHash == m_controller.m_animConfig.MRK_Grab_Stop)
        {
            EndAction(true);
        }
    }

    private void OnGrabEvent(GameplayEvent _event)
    {
        if(m_controller == null)
        {
            return;
        }

        if (m_targetObject.value == null)
        {
            EndAction(false);
            return;
        }

        GrabEvent grabEvent = (GrabEvent)_event;
        if (grabEvent.m_grabbedObj == m_targetObject.value.gameObject && grabEvent.m_take)
        {
            // Another sender taking the object ends this action with failure.
            if (grabEvent.m_sender != m_controller.gameObject)
            {
                EndAction(false);
            }
        }
    }

    /// <summary>
    /// Skips a frame, then checks DestinationReached on each tick before playing the animation.
    /// </summary>
    IEnumerator StartGrab()
    {
        yield return null;

        while (!m_controller.DestinationReached())
        {
            yield return WaitForTick();
        }

        // Cleared before playing so OnStop does not try to stop a finished coroutine.
        m_grabCoroutine = null;
        PlayTakeObject();
    }

    void PlayTakeObject()
    {
        if (m_targetObject.value == null)
        {
            EndAction(false);
            return;
        }

        if (ANIM_animOverride != 0)
        {
            m_controller.m_animator.Play(ANIM_animOverride);
        }
        else
        {
            // A tool wins first. Otherwise, with the defaults, a deltaY of 0.1 takes from the
            // ground, 1.5 takes up, and 0.5 plays the plain take.
            float deltaY = Mathf.Abs(m_controller.transform.position.y - m_pivot.position.y);
            if (AIUtils.IsTool(m_targetObject.value.gameObject))
            {
                m_controller.m_animator.Play(m_controller.m_animConfig.ANIM_TakeTool);
            }
            else if (deltaY < m_maxHeightToTakeGround)
            {
                m_controller.m_animator.Play(m_controller.m_animConfig.ANIM_TakeObjectGround);
            }
            else if (deltaY > m_minHeightToTakeUp)
            {
                m_controller.m_animator.Play(m_controller.m_animConfig.ANIM_TakeObjectUp);
            }
            else
            {
                m_controller.m_animator.Play(m_controller.m_animConfig.ANIM_TakeObject);
            }
        }
        m_animPlayed = true;
    }
}
