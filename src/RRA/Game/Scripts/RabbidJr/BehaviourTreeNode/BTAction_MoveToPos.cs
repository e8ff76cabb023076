/*
 * A general move action for behaviour trees. It saves the agent's stopping distance and replaces
 * it with the keep distance, and sets the move speed. It then either turns toward the target if
 * already within stopping distance, or paths to a navmesh point sampled near the target. OnUpdate
 * repaths every m_repathDelay seconds and starts TurnTowardsDestination on arrival. The action
 * ends successfully on the tick after that coroutine sets mb_canExit. Derived actions override
 * Repath, HasArrived and MoveFailedStuck. OnStop restores the stopping distance and stops any
 * running coroutine.
 */
using UnityEngine;
using System.Collections;

using ParadoxNotion;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[ParadoxNotion.Design.Category("Rabbid")]
public class BTAction_MoveToPos : ActionTask
{
    [RequiredField]
    public BBParameter<Transform> m_targetPos;

    public float m_keepDistance = 0.5f;    // Distance to keep with target

    public float m_maxSampleDistance = 1.0f; // Distance to search navmesh edge
    public float m_moveSpeed = 3.5f;

    public float m_repathDelay;

    protected NPC_Controller m_controller;
    /// <summary>
    /// The initial value delays the first periodic repath by one second. If m_repathDelay is zero
    /// or less, repathing stops after that first one.
    /// </summary>
    protected float m_repathTimer = 1.0f;

    private float m_stoppingDistance;
    private float m_previousSpeed;
    /// <summary>
    /// The navmesh point being moved to; HasArrived and the derived classes measure against it.
    /// </summary>
    protected Vector3 m_samplePos;
    /// <summary>
    /// Non-null while the turn coroutine runs; OnUpdate skips all movement logic during that time.
    /// </summary>
    protected Coroutine m_coroutine;
    private bool mb_canExit;

    protected override string info
    {
        get
        {
            return "Move to " + m_targetPos.ToString();
        }
    }

    protected override void OnExecute()
    {
        InitNavigationParams();

        if (m_targetPos.value == null)
        {
            EndAction(false);
            return;
        }

        // At this point m_samplePos is the target's raw position, as set by InitNavigationParams.
        if (HasArrived())
        {
            m_coroutine = StartCoroutine(TurnTowardsDestination());
        }
        else
        {
            Repath(m_targetPos.value);
        }
    }

    protected void InitNavigationParams()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");
        m_stoppingDistance = m_controller.m_navMeshAgent.stoppingDistance;
        m_previousSpeed = m_controller.m_navMeshAgent.speed;
        // The keep distance becomes the stopping distance, so the agent halts short of the target.
        m_controller.m_navMeshAgent.stoppingDistance = m_keepDistance;
        m_controller.SetSpeed(m_moveSpeed);
        m_coroutine = null;
        mb_canExit = false;
        if (m_targetPos.value != null)
            m_samplePos = m_targetPos.value.position;
    }

    protected override void OnStop()
    {
        m_controller.m_navMeshAgent.stoppingDistance = m_stoppingDistance;
        // The agent is only stopped if it is still under way.
        if (!m_controller.DestinationReached())
        {
            m_controller.StopMoving();
        }
        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }
    }

    protected virtual void MoveFailedStuck()
    {
        // Force exit 
        EndAction(false);
    }

    protected override void OnUpdate()
    {
        if (mb_canExit)
        {
            EndAction(true);
            return;
        }

        if (m_coroutine != null)
            return;

        if (m_targetPos.value == null)
        {
            EndAction(false);
            return;
        }

        // All checks are skipped while the agent traverses an off-mesh link.
        if (!m_controller.m_navMeshAgent.isOnOffMeshLink)
        {
            if (HasArrived())
            {
                m_coroutine = StartCoroutine(TurnTowardsDestination());
            }
            else if (m_controller.DestinationReached())
            {
                // The agent reports its destination reached but is not within stopping distance of
                // m_samplePos, so the move is treated as stuck.
                MoveFailedStuck();
            }

            // Periodically repath towards target
            if (m_repathTimer > 0.0f)
            {
                m_repathTimer -= deltaTime;
                if(m_repathTimer <= 0.0f )
                {
                    Repath(m_targetPos.value);
                }
            }
        }
    }

    protected virtual void Repath(Transform _target)
    {
        bool bPosValid = AIUtils.ComputeValidDestination(_target.position, out m_samplePos, m_maxSampleDistance);
        // A second, wider sample is made only when the keep distance exceeds the first radius, for
        // example keep 2 with a sample radius of 1.
        if (!bPosValid && m_keepDistance > m_maxSampleDistance)
        {
            bPosValid = AIUtils.ComputeValidDestination(_target.position, out m_samplePos, m_keepDistance);
            Vector3 distVector = m_samplePos - _target.position;
            distVector.y = 0;
            if (distVector.sqrMagnitude <= m_keepDistance * m_keepDistance + 0.01f)
            {
                // The stopping distance shrinks by how far the sample drifted from the target,
                // minus 0.1, and is floored at 0.1. For example, keep 2 with a drift of 1.5 gives
                // 0.4.
                m_controller.m_navMeshAgent.stoppingDistance = Mathf.Max(m_keepDistance - distVector.magnitude - 0.1f , 0.1f);
            }
            else
            {
                m_controller.m_navMeshAgent.stoppingDistance = 0.1f;
            }
        }
        if (bPosValid)
        {
            m_controller.SetDestination(m_samplePos);
            m_repathTimer = m_repathDelay;
        }
        else
        {
            // No navmesh point was found, so the action fails.
            EndAction(false);
        }
    }

    protected virtual bool HasArrived()
    {
        return (m_controller.transform.position - m_samplePos).sqrMagnitude
                <= (m_controller.m_navMeshAgent.stoppingDistance)
                    * (m_controller.m_navMeshAgent.stoppingDistance)
                    + 0.01f;
    }

    protected IEnumerator TurnTowardsDestination()
    {
        m_controller.StopMoving();
        // Waits frame by frame until the controller reports its destination reached, and only then
        // turns.
        while(m_controller.DestinationReached() == false)
        {
            yield return null;
        }

        m_controller.TurnTowardsPos(m_targetPos.value.position);
        
        // OnUpdate sees this flag on its next tick and ends the action with success.
        mb_canExit = true;
        m_coroutine = null;
    }
}
