/*
 * Runs while the blackboard flag "GiantPlayer" is set. The NPC is moved to the Interactive layer,
 * and after a random delay it turns to the camera and plays one of three reaction animations.
 * OnUpdate polls the hand's grabbed object to detect grab and release. A release starts a fall
 * with extra downward force until a ground contact or a stuck state plays the landing animation.
 * That animation's marker starts WaitForStop, which settles the NPC onto the nav mesh and ends the
 * action. A spawn event for this NPC ends the action early, and OnStop undoes the layer, physics,
 * listener and component changes.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections;

[Category("Rabbid")]
public class BTAction_GiantPlayer : ActionTask
{
    /// <summary>
    /// Read from the blackboard "Controller" entry in OnExecute; every other method assumes it is
    /// set.
    /// </summary>
    NPC_Controller m_npcController = null;
    /// <summary>
    /// Layer saved before switching to Interactive, written back in OnStop.
    /// </summary>
    private int m_layerBackup;
    /// <summary>
    /// True while the hand holds this NPC; selects which branch OnUpdate runs.
    /// </summary>
    private bool m_grabbed = false;
    /// <summary>
    /// Set on release and cleared once the ground is detected or the controller reports being
    /// stuck.
    /// </summary>
    private bool m_fall = false;
    /// <summary>
    /// Upright target rotation; it keeps the identity value it is declared with.
    /// </summary>
    private Quaternion m_verticalQuaternion = Constant.Quaternion.identity;

    /// <summary>
    /// Seconds WaitForStop spends sliding the NPC onto the nav mesh point.
    /// </summary>
    public float m_blendDuration = 0.2f;
    private float m_blendTimer;

    /// <summary>
    /// Written by OnCollision; cleared on grab so a fall only ends on a new ground contact.
    /// </summary>
    private bool m_groundDetected;
    /// <summary>
    /// Set by OnSpawn so that OnStop skips the StopGiant trigger.
    /// </summary>
    private bool m_teleported = false;

    /// <summary>
    /// Added every update during the fall in OnUpdate.
    /// </summary>
    public Vector3 m_gravityAddForce = new Vector3(0.0f, -20.0f, 0.0f);

    /// <summary>
    /// Set when the flag was off at start; OnStop then returns at once, since no listener or state
    /// was changed.
    /// </summary>
    private bool m_abort = false;
    protected override void OnExecute()
    {
        m_abort = false;
        if (!blackboard.GetValue<bool>("GiantPlayer"))
        {
            m_abort = true;
            EndAction(false);
            return;
        }

        // Delay before the reaction, picked between 0.5 and 2 seconds.
        float randomDuration = Random.Range(0.5f, 2.0f);
        m_npcController = blackboard.GetValue<NPC_Controller>("Controller");
        m_layerBackup = m_npcController.gameObject.layer;
        m_npcController.gameObject.layer = (int)Constant.Layer.Interactive;
        m_teleported = false;

        m_fall = false;
        m_groundDetected = true;

        // Each listener registered here is removed in OnStop, except on the aborted path, which
        // never registers them.
        m_npcController.RegisterListener<OnCollisionEvent>(OnCollision);
        m_npcController.RegisterListener<GrabEvent>(OnGrab);
        m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
        EventManager.Instance.RegisterListener<OnSpawnEvent>(OnSpawn);

        // Clears triggers left from an earlier run so they cannot fire during this one.
        m_npcController.m_animator.ResetTrigger(m_npcController.m_animConfig.PARAM_StopGiantGrab);
        m_npcController.m_animator.ResetTrigger(m_npcController.m_animConfig.PARAM_StartGiantGrab);
        m_npcController.m_animator.ResetTrigger(m_npcController.m_animConfig.PARAM_StopGiant);

        StartCoroutine(WaitBeforeReact(randomDuration));
    }

    protected override void OnStop()
    {
        if (m_abort)
            return;

        // A respawned NPC gets no StopGiant trigger.
        if (!m_teleported)
        {
            m_npcController.m_animator.SetTrigger(m_npcController.m_animConfig.PARAM_StopGiant);
        }

        m_npcController.gameObject.layer = m_layerBackup;
        m_npcController.transform.rotation = m_verticalQuaternion;
        m_npcController.SetKinematic(true);
        m_npcController.m_rigidBody.freezeRotation = false;

        m_npcController.UnregisterListener<OnCollisionEvent>(OnCollision);
        m_npcController.UnregisterListener<GrabEvent>(OnGrab);
        m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);
        EventManager.Instance.UnregisterListener<OnSpawnEvent>(OnSpawn);

        // Reset NPC_Controller flags
        m_npcController.mb_skipUpdateRespawn = true;
        // Re-enables the nav mesh agent and the shadow, which RabbidGrabbed clears from the mask.
        NPC_Controller.ComponentActivityMask componentMask = m_npcController.GetComponentActivityMask();
        componentMask |= NPC_Controller.ComponentActivityMask.NavMeshAgent;
        componentMask |= NPC_Controller.ComponentActivityMask.Shadow;
        m_npcController.SetComponentActivityMask(componentMask);

        m_grabbed = false;
        m_groundDetected = false;
        m_fall = false;

        m_npcController.mb_immuneHit = false;
    }

    protected override void OnUpdate()
    {
        // The flag turning off ends the action with success.
        if (!blackboard.GetValue<bool>("GiantPlayer"))
        {
            EndAction(true);
            return;
        }
        if (m_grabbed)
        {
            // The hand now holds nothing or something else, so the NPC counts as released.
            if(GVRHalfHand.Instance.m_grabbedObject != m_npcController.gameObject)
            {
                RabbidGrabbed(false);
            }
        }
        else
        {
            if(m_fall)
            {
                // A factor of 10 * deltaTime at 60 fps moves about a sixth of the remaining angle
                // each frame.
                m_npcController.transform.rotation = Quaternion.Lerp(m_npcController.transform.rotation, m_verticalQuaternion, 10.0f * Time.deltaTime);
                m_npcController.m_rigidBody.AddForce(m_gravityAddForce);

                if(m_groundDetected || m_npcController.IsStuck())
                {
                    m_fall = false;
                    m_npcController.m_animator.Play(m_npcController.m_animConfig.ANIM_FallReception);
                    m_npcController.mb_immuneHit = false;
                }
            }
            
            // Grab is detected by polling the hand rather than by an event.
            if(GVRHalfHand.Instance.m_grabbedObject == m_npcController.gameObject)
            {
                RabbidGrabbed(true);
            }
        }
    }

    /// <summary>
    /// On grab, turns off the nav agent and shadow, sets drag values and hit immunity. On release,
    /// starts the fall, plays the thrown animation and freezes rotation.
    /// </summary>
    private void RabbidGrabbed(bool _grabbed)
    {
        m_grabbed = _grabbed;
        if (m_grabbed)
        {
            NPC_Controller.ComponentActivityMask componentMask = m_npcController.GetComponentActivityMask();
            componentMask &= ~NPC_Controller.ComponentActivityMask.NavMeshAgent;
            componentMask &= ~NPC_Controller.ComponentActivityMask.Shadow;
            m_npcController.SetComponentActivityMask(componentMask);
            m_npcController.mb_skipUpdateRespawn = true;
            m_npcController.m_rigidBody.drag = 0.0f;
            m_npcController.m_rigidBody.angularDrag = 0.05f;

            // Forces the fall to wait for a fresh collision rather than an earlier ground contact.
            m_groundDetected = false;
            m_npcController.mb_immuneHit = true;
        }
        else
        {
            m_fall = true;
            m_npcController.mb_skipUpdateRespawn = false;
            m_npcController.m_animator.Play(m_npcController.m_animConfig.ANIM_Thrown);
            m_npcController.m_rigidBody.freezeRotation = true;
        }
    }

    /// <summary>
    /// Clears the ground flag, then sets it if any contact normal has y above 0.7071, meaning the
    /// surface is within 45 degrees of horizontal. A normal of (0, 0.8, 0.6) counts, (0, 0.5, 0.87)
    /// does not. A ground contact also re-enables the agent and shadow.
    /// </summary>
    public void OnCollision(GameplayEvent _event)
    {
        m_groundDetected = false;
        OnCollisionEvent collisionEvent = (OnCollisionEvent)_event;
        if (collisionEvent != null)
        {
            foreach (ContactPoint contactPoint in collisionEvent.m_collision.contacts)
            {
                if (contactPoint.normal.y > 0.70710678f)
                {
                    m_groundDetected = true;
                    NPC_Controller.ComponentActivityMask componentMask = m_npcController.GetComponentActivityMask();
                    componentMask |= NPC_Controller.ComponentActivityMask.NavMeshAgent;
                    componentMask |= NPC_Controller.ComponentActivityMask.Shadow;
                    m_npcController.SetComponentActivityMask(componentMask);
                }
            }
        }
    }

    /// <summary>
    /// Global spawn event; only reacts when this NPC is the sender.
    /// </summary>
    public void OnSpawn(GameplayEvent _event)
    {
        if(_event.m_sender == m_npcController.gameObject)
        {
            m_teleported = true;
            EndAction(true);
        }
    }

    /// <summary>
    /// First waits until squared speed is at or below m_stopVelocityMin and the NPC is near the nav
    /// mesh. Then it blends position and rotation toward the hit point, makes the body kinematic
    /// and ends with success.
    /// </summary>
    private IEnumerator WaitForStop()
    {
        m_npcController.m_rigidBody.drag = 0.1f;
        m_npcController.m_rigidBody.angularDrag = 0.1f;
        NavMeshHit hitpoint;
        while(true)
        {
            // Squared speed is compared directly, so the config value is in squared units.
            if (m_npcController.m_rigidBody.velocity.sqrMagnitude > m_npcController.m_config.m_stopVelocityMin)
                yield return false;
            else if (!m_npcController.isNearNavmesh(out hitpoint))
                yield return false;
            else
                break;
        }

        // With duration 0.2 and frames of 0.05 s, blendval runs 0.25, 0.5, 0.75, 1.0. Each lerp
        // starts from the current position, so the NPC closes in faster than linearly.
        m_blendTimer = m_blendDuration;
        while (m_blendTimer > 0.0f)
        {
            m_blendTimer -= deltaTime;
            float blendval = 1.0f - (m_blendTimer / m_blendDuration);
            Vector3 resultPos = Vector3.Lerp(m_npcController.transform.position, hitpoint.position, blendval);
            m_npcController.transform.position = resultPos;
            // Warp keeps the nav agent's position in step with the moved transform.
            m_npcController.m_navMeshAgent.Warp(resultPos);
            m_npcController.transform.rotation = Quaternion.Lerp(m_npcController.transform.rotation, m_verticalQuaternion, blendval);

            yield return null;
        }

        m_npcController.mb_skipUpdateRespawn = true;
        m_npcController.m_rigidBody.drag = 0.0f;
        m_npcController.m_rigidBody.angularDrag = 0.05f;
        m_npcController.SetKinematic(true);
        m_npcController.gameObject.transform.rotation = Constant.Quaternion.identity;

        EndAction(true);
    }

    /// <summary>
    /// Faces the camera at once, waits _delai seconds, then looks at the camera and stops moving. A
    /// roll below 33 plays Impressed, below 66 plays Var1, and anything else plays Var2; for
    /// example, a roll of 50 plays Var1.
    /// </summary>
    IEnumerator WaitBeforeReact(float _delai)
    {
        m_npcController.TurnTowardsPos(Camera.main.transform.position);

        yield return Yielders.Get(_delai);

        blackboard.SetValue("LookAtTarget", Camera.main.transform);

        m_npcController.StopMoving();

        float randomvalue = Random.Range(0.0f, 100.0f);

        if (randomvalue < 33)
        {
            m_npcController.m_animator.CrossFade(m_npcController.m_animConfig.ANIM_Impressed, 0.1f);
        }
        else if (randomvalue < 66)
        {
            m_npcController.m_animator.CrossFade(m_npcController.m_animConfig.ANIM_ImpressedVar1, 0.1f);
        }
        else
        {
            m_npcController.m_animator.CrossFade(m_npcController.m_animConfig.ANIM_ImpressedVar2, 0.1f);
        }
    }

    /// <summary>
    /// A grab event with m_take false makes the body non-kinematic so physics moves the thrown NPC.
    /// </summary>
    private void OnGrab(GameplayEvent _event)
    {
        GrabEvent grabEvent = (GrabEvent)_event;
        if(!grabEvent.m_take)
        {
            m_npcController.SetKinematic(false);
        }
    }

    /// <summary>
    /// The reception stop marker hands over to WaitForStop to finish the action.
    /// </summary>
    private void OnAnimEvent(GameplayEvent _evt)
    {
        AnimEvent animEvent = (AnimEvent)_evt;
        if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Reception_Stop)
        {
            StartCoroutine(WaitForStop());
        }
    }
}
