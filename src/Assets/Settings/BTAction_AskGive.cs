/*
 * Runs a Rabbid's request for the player to take what it carries, as a NodeCanvas action task.
 * OnExecute first settles quick cases with an immediate result: a target that is not the player,
 * an object already agreed on or a gift, standing very close, a failed random roll, the NPC not
 * being visible, or the line-of-sight check. Otherwise it either asks at once or starts Repath,
 * which walks the agent toward a NavMesh point near the player until OnUpdate finds it within
 * m_keepDistance and calls AskGiving. AskGiving attaches OnYes/OnNo to YesNoRecognizer. The
 * answer, a timeout or losing the carried object ends the action, and OnStop restores the stopping
 * distance, detaches handlers and disconnects from the player when no yes arrived.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections;
using UnityEngine.Events;

[Category("Rabbid")]
public class BTAction_AskGive : ActionTask
{
    private NPC_Controller m_controller;

    /// <summary>
    /// Overwritten from SceneController.m_askGiveDist on each OnExecute when a SceneController
    /// exists, so the inspector value only applies without one.
    /// </summary>
    public float m_keepDistance = 4.5f;

    //The max distance to look for a position to give
    public float m_maxSampleDistance = 2f;

    //The target Transform to give
    public BBParameter<Transform> m_giveTarget;

    /// <summary>
    /// Seconds spent waiting for an answer; reset by AskGiving, OnYes and OnNo, and advanced in
    /// OnUpdate only while m_waitingAnswer is set.
    /// </summary>
    private float m_timer;

    /// <summary>
    /// Besides recording the answer, this is the success result that OnNo and OnYes pass to
    /// EndAction, and OnStop reads it to decide whether to disconnect from the player.
    /// </summary>
    private bool m_yesReceived;
    private bool m_noReceived;
    private bool m_targetIsPlayer;
    private bool m_waitingAnswer;
    /// <summary>
    /// Tracks whether OnYes/OnNo are attached to YesNoRecognizer, so SetRegistered can be called
    /// repeatedly without adding or removing the handlers twice.
    /// </summary>
    private bool m_registered;

    //Vector3 to sample on Navmesh
    private Vector3 m_samplePos;

    /// <summary>
    /// Point the Rabbid turns toward when asking; set from the target in OnExecute and refreshed,
    /// possibly offset forward, by Repath.
    /// </summary>
    private Vector3 m_targetPos;

    //The default stopping distance of Rabbid
    private float m_rabbidStoppingDistance;

    private Coroutine m_askAnim;
    private Coroutine m_repathCoroutine;
    private Coroutine m_answerCoroutine;

    //Refresh the sample position
    public float m_repathTimer = 2f;

    protected override void OnExecute()
    {
        // Answer flags from a previous run are cleared so OnStop does not act on stale values.
        m_yesReceived = false;
        m_noReceived = false;
        m_waitingAnswer = false;

        if (SceneController.Instance)
        {
            m_keepDistance = SceneController.Instance.m_askGiveDist;
        }

        m_controller = blackboard.GetValue<NPC_Controller>("Controller");
        // Saved so OnStop can restore it after the approach phase lowers it.
        m_rabbidStoppingDistance = m_controller.m_navMeshAgent.stoppingDistance;
        m_controller.m_animator.ResetTrigger(m_controller.m_animConfig.PARAM_GiveTimeout);

        // A target other than the player's transform succeeds without asking; m_targetIsPlayer
        // stays false, so OnStop will not disconnect.
        m_targetIsPlayer = m_giveTarget.value == SceneController.Instance.m_blackBoard.GetValue<Transform>("PlayerPos");
        if (!m_targetIsPlayer)
        {
            EndAction(true);
            return;
        }

        GameObject carried = blackboard.GetValue<GameObject>("CarriedObject");
        GameObject objectToBring = blackboard.GetValue<GameObject>("ObjectToBring");

        if (carried)
        {
            // Carrying the object it was asked to bring (OnYes stores the carried object as
            // ObjectToBring) or a Gift-tagged object counts as an immediate yes.
            if(carried == objectToBring || carried.CompareTag("Gift"))
            {
                m_yesReceived = true;
                EndAction(true);
                return;
            }
        }
    

        //Immediate Yes if Rabbid just stand next to Player
        Vector3 camPos = Camera.main.transform.parent.position;
        Vector3 rabbidPos = m_controller.transform.position;

        Vector3 distVec = camPos - rabbidPos;
        // 2.89 is 1.7 squared, so this fires when the camera rig's parent is within 1.7 units;
        // e.g. 1.5 units apart gives 2.25, which is at most 2.89.
        if (distVec.sqrMagnitude <= 2.89f)
        {
            m_yesReceived = true;
            EndAction(true);
            return;
        }

        // ask for give if the player head is visible from the head of the rabbid
        blackboard.SetValue("LookAtTarget", Camera.main.transform);

        RaycastHit hit;
        Vector3 cameraPosition = Camera.main.transform.position;
        Vector3 rabbidHeadPosition = m_controller.m_animRefs.m_headBone.position;
        Vector3 dir = (rabbidHeadPosition - cameraPosition);
        Ray r = new Ray(cameraPosition, dir.normalized);
        // The ray runs from the camera toward the Rabbid's head, stops at the head's distance and
        // ignores RaycastManager's camera-exclusion layers.
        bool hitBool = Physics.Raycast(r, out hit, dir.magnitude, ~RaycastManager.Instance.m_cameraExclusionLayer);
        bool visibleFromPlayerBool = false;
        
        Debug.DrawLine(cameraPosition, rabbidHeadPosition, Color.yellow, 3f);
        if (hitBool)
        {
            // A hit with no rigidbody, or on the Rabbid's own rigidbody, leaves the flag false; a
            // hit on any other rigidbody sets it, and the check below then skips the question.
            if (!hit.collider.attachedRigidbody || hit.collider.attachedRigidbody.gameObject == m_controller.gameObject)
            {
                visibleFromPlayerBool = false;
            }
            else
            {
                visibleFromPlayerBool = true;
            }
        }        

        float random = UnityEngine.Random.Range(0f, 1f);
        // m_askGivePercent acts as the chance of asking: with 0.3, rolls above 0.3 (about 70%)
        // give an immediate yes. Not being visible to NPC_PerfManager, or the flag set above, also
        // skips the question.
        if (random > m_controller.m_config.m_askGivePercent || !NPC_PerfManager.IsVisible(m_controller) || visibleFromPlayerBool)
        {
            m_yesReceived = true;
            EndAction(true);
            return;
        }

        // Detached in OnStop; OnTeleport also detaches itself if it fires after the controller is
        // gone.
        itemTeleportGun.OnTeleportToWaypointEvent += OnTeleport;

        m_targetPos = m_giveTarget.value.position;

        float dist = (m_controller.m_transform.position - m_targetPos).sqrMagnitude;

        // Compared squared to avoid a square root; a keep distance of 4.5 gives a threshold of
        // 20.25.
        if(dist < m_keepDistance * m_keepDistance)
        {
            AskGiving();
        }
        else
        {
            // The agent stops 0.5 short of the keep distance, e.g. 4.0 for 4.5, so it halts inside
            // the radius that OnUpdate tests against m_samplePos.
            m_controller.m_navMeshAgent.stoppingDistance = m_keepDistance - 0.5f;
            m_repathCoroutine = StartCoroutine(Repath());
        }

        m_timer = 0f;
    }

    void OnTeleport(GameObject obj)
    {
        if(m_controller == null)
        {
            itemTeleportGun.OnTeleportToWaypointEvent -= OnTeleport;
        }
        else m_controller.TurnTowardsPos(Camera.main.transform.position);
    }

    void SetRegistered(bool _value)
    {
        if(m_registered == _value) return;

        m_registered = _value;

        if(m_registered)
        {
            YesNoRecognizer.Instance.OnYes += OnYes;
            YesNoRecognizer.Instance.OnNo += OnNo;
        }
        else
        {
            YesNoRecognizer.Instance.OnYes -= OnYes;
            YesNoRecognizer.Instance.OnNo -= OnNo;
        }
    }

    void OnNo()
    {
        m_timer = 0f;
        m_noReceived = true;

        if(m_askAnim != null) StopCoroutine(m_askAnim);

        SetRegistered(false);

        // A no ends the action with m_yesReceived, which stays false unless a yes already arrived;
        // OnStop then disconnects and quickly reconnects.
        EndAction(m_yesReceived);
    }

    void OnYes()
    {
        m_timer = 0f;
        m_yesReceived = true;

        if(m_askAnim != null) StopCoroutine(m_askAnim);

        SetRegistered(false);

        GameObject carried = blackboard.GetValue<GameObject>("CarriedObject");
        // Recording the carried object as ObjectToBring makes a later OnExecute with the same
        // object succeed straight away.
        blackboard.SetValue("ObjectToBring", carried);

        EndAction(m_yesReceived);
    }

    protected override void OnStop()
    {
        m_controller.m_navMeshAgent.stoppingDistance = m_rabbidStoppingDistance;

        m_controller.m_animator.ResetTrigger(m_controller.m_animConfig.PARAM_AskGive);

        SetRegistered(false);

        itemTeleportGun.OnTeleportToWaypointEvent -= OnTeleport;

        if(m_askAnim != null) StopCoroutine(m_askAnim);
        if(m_repathCoroutine != null) StopCoroutine(m_repathCoroutine);
        if(m_answerCoroutine != null) StopCoroutine(m_answerCoroutine);

        // Without a yes, an explicit no reconnects quickly after disconnecting, while a timeout or
        // failure only disconnects.
        if (!m_yesReceived && m_targetIsPlayer)
        {
            if(m_noReceived)
            {
                m_controller.DisconnectFromPlayer();
                m_controller.QuickConnectToPlayer();
            }
            else m_controller.DisconnectFromPlayer();
        }
    }

    /// <summary>
    /// Ask for give mechanism
    /// </summary>
    protected override void OnUpdate()
    {
        GameObject carried = blackboard.GetValue<GameObject>("CarriedObject");

        // Losing the carried object in either phase triggers the timeout animation and fails.
        if(!carried)
        {
            m_controller.m_animator.SetTrigger(m_controller.m_animConfig.PARAM_GiveTimeout);
            EndAction(false);
            return;
        }

        if(!m_waitingAnswer)
        {
            // Approach phase: coming within m_keepDistance of the sampled point stops Repath and
            // asks; reaching the destination while still outside that radius fails.
            if((m_controller.m_transform.position - m_samplePos).sqrMagnitude < m_keepDistance * m_keepDistance)
            {
                if(m_repathCoroutine != null) StopCoroutine(m_repathCoroutine);
                AskGiving();
            }
            else if(m_controller.DestinationReached())
            {
                EndAction(false);
            }
        }
        else
        {
            m_timer += deltaTime;

            // Answer phase: no answer within m_askGiveTimeOut seconds plays the timeout animation
            // and fails.
            if(m_timer > m_controller.m_config.m_askGiveTimeOut)
            {
                m_controller.m_animator.SetTrigger(m_controller.m_animConfig.PARAM_GiveTimeout);
                EndAction(false);
            }
        }
    }

    /// <summary>
    /// Play anim. No or yes process raised from registered event (Yes Or No button). 
    /// </summary>
    void AskGiving()
    {
        m_timer = 0f;
        m_waitingAnswer = true;
        m_controller.StopMoving();
        m_controller.TurnTowardsPos(m_targetPos);
        // PlayAnim sets the ask trigger after 0.5 seconds; OnYes, OnNo and OnStop stop it, so an
        // early answer prevents the trigger.
        m_askAnim = StartCoroutine(PlayAnim());
        SetRegistered(true);

        // A RabbidCode NPC also prompts the Surgery tutorial when one exists.
        if(m_controller.m_category == NPC_Category.RabbidCode && Surgery.Instance != null)
        {
            Surgery.Instance.TutoSayYesToCodeRabbid();
        }
    }

    IEnumerator Repath()
    {
        while(true)
        {
            m_targetPos = m_giveTarget.value.position;
            // Without a Stadium instance the goal moves one unit along the target's forward, in
            // front of the player.
            if (Stadium.Instance == null) 
            {
                m_targetPos += m_giveTarget.value.forward;
            }

            // Fails the action if no NavMesh point lies within m_maxSampleDistance of the goal;
            // otherwise the loop repeats every m_repathTimer seconds until stopped.
            if(AIUtils.ComputeValidDestination(m_targetPos, out m_samplePos, m_maxSampleDistance))
            {   
                m_controller.SetDestination(m_samplePos, m_targetPos);
            }
            else
            {
                EndAction(false);
            }

            yield return Yielders.Get(m_repathTimer);
        }
    }

    IEnumerator PlayAnim()
    {
        yield return Yielders.Get(0.5f);

        m_controller.m_animator.SetTrigger(m_controller.m_animConfig.PARAM_AskGive);
    }

    void OnAnimEvent(GameplayEvent _event)
    {
        AnimEvent evt = (AnimEvent)_event;

        if (evt.m_eventHash ==  m_controller.m_animConfig.MRK_WaitAnswer_Stop)
        {
            m_controller.UnregisterListener<AnimEvent>(OnAnimEvent);
            EndAction(m_yesReceived);
        }
    }
}
