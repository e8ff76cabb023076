/*
 * Walks the NPC to a spot in front of the target instead of onto it, reusing the
 * BTAction_MoveToPos flow. When the target is the player and a teleport waypoint is current,
 * Repath tries the waypoint's authored front positions and takes the navmesh-valid one nearest the
 * NPC. It uses the left-handed set only when the user prefers left and that set is non-empty.
 * Otherwise it samples a point ahead of the target's forward. As a last resort it samples near the
 * target itself with a shortened stopping distance. OnExecute repaths and, if the NPC already
 * stands close enough, cancels movement and only turns toward the target.
 */
using HutongGames.PlayMaker;

using System.Collections.Generic;

using UnityEngine;

using ParadoxNotion;
using ParadoxNotion.Design;
using NodeCanvas.Framework;


[ParadoxNotion.Design.Category("Rabbid")]
public class BTAction_MoveInFront : BTAction_MoveToPos
{
    private bool mb_desiredPosValid = false;

    private bool mb_turning = false;

    /// <summary>
    /// True when m_samplePos came from one of the waypoint's authored front positions; OnExecute
    /// then uses a much tighter arrival test.
    /// </summary>
    private bool mb_preferredPos;

    /// <summary>
    /// Shared by all instances and cleared at the start of each player-targeted Repath, so it only
    /// holds data during a single call.
    /// </summary>
    static List<Vector3> s_validDestinations = new List<Vector3>(2);
    protected override string info
    {
        get
        {
            return "Move in front of " + m_targetPos.ToString();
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
        mb_turning = false;
        Repath(m_targetPos.value);
        // When the target is the player, a position closer than 0.71 units (about 0.50 squared)
        // does not count as being in place, so the NPC keeps moving instead of only turning. For
        // other targets, any distance within keep range counts.
        float minDistToPosition = TargetIsPlayer() ? 0.71f * 0.71f : 0;
        Vector3 offset = m_controller.transform.position - m_samplePos;
        offset.y = 0;
        float distance = offset.sqrMagnitude;
        bool mustTurn = false;
        if (mb_preferredPos)
        {
            // For authored positions, the NPC must already stand within about 0.14 units (0.02
            // squared) of the point.
            if (distance < 0.02f)
                mustTurn = true;
        }
        else
        {
            if ((distance < m_keepDistance * m_keepDistance + 0.01f && distance > minDistToPosition))
            {
                mustTurn = true;
            }
        }
        if (mustTurn)
        {
            // Drops the destination Repath just set, so the coroutine turns the NPC in place
            // instead of letting it walk.
            m_controller.CancelDestination();
            m_controller.StopMoving();
            m_coroutine = StartCoroutine(TurnTowardsDestination());
        }
    }
    bool TargetIsPlayer()
    {
        // The target counts as the player only when it is exactly the parent transform of the
        // GVRHalfHand instance.
        return m_targetPos.value == GVRHalfHand.Instance.transform.parent;
    }

    protected override void Repath(Transform _target)
    {
        Vector3 targetPos;

        bool bDestinationValid = false;
        // Reset on every call; it is set to true below only when an authored front position passes
        // the navmesh check.
        mb_preferredPos = false;


        // Get best position only targeting player hand
        if (GVRHalfHand.Instance.m_curWaypoint && TargetIsPlayer())
        {
            s_validDestinations.Clear();

            // Check is player is on left-handed
            bool leftHanded = false;
            if(GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left && GVRHalfHand.Instance.m_curWaypoint.m_bestFrontPos_LeftHanded.Length > 0)
            {
                leftHanded = true;
            }

            int numItems = leftHanded ? GVRHalfHand.Instance.m_curWaypoint.m_bestFrontPos_LeftHanded.Length : GVRHalfHand.Instance.m_curWaypoint.m_bestFrontPos.Length;
            Transform[] targets = leftHanded ? GVRHalfHand.Instance.m_curWaypoint.m_bestFrontPos_LeftHanded : GVRHalfHand.Instance.m_curWaypoint.m_bestFrontPos;
            for (int i = 0; i < targets.Length; i++)
            {
                targetPos = targets[i].position;

                // Is the position valid ?
                bDestinationValid = AIUtils.ComputeValidDestination(targetPos, out m_samplePos, 0.1f);

                // Distance from target to rabbid
                float distance = Vector3.SqrMagnitude(targetPos - m_controller.m_transform.position);
                if (bDestinationValid )
                {
                    // Add valid destination to list
                    s_validDestinations.Add(targetPos);
                    mb_preferredPos = true;
                }
                else if (distance < 0.55f * 0.55f)
                {
                    // Try to create a virtual path towards target (only accessible because of offmeshlink)
                    m_controller.m_navMeshAgent.stoppingDistance = 0.1f;
                    // An authored point that is off the navmesh but within 0.55 units of the NPC
                    // (0.3025 squared) is targeted directly. m_samplePos is overwritten with the
                    // raw point so HasArrived measures against it, and the method returns before
                    // the checks that follow.
                    m_controller.SetDestination(targetPos, m_targetPos.value.position);
                    m_samplePos = targetPos;
                    return;
                }
            }

            // Find closer valid destination
            float minDistance = float.MaxValue;
            // Picks the valid authored point nearest the NPC. If the list is empty,
            // bDestinationValid keeps the last loop result, which is then false because any valid
            // point would have been added.
            for(int i = 0; i < s_validDestinations.Count; ++i)
            {
                Vector3 pos = s_validDestinations[i];
                float distance = Vector3.SqrMagnitude(pos - m_controller.m_transform.position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    m_samplePos = pos;
                    bDestinationValid = true;
                }
            }
        }
        
        if (bDestinationValid == false)
        {
            // Positions is not valid
            // Compute new target based on target forward vector
            targetPos = _target.position + _target.forward * m_keepDistance * 0.9f;

            // Is the position valid ?
            bDestinationValid = AIUtils.ComputeValidDestination(targetPos, out m_samplePos, m_maxSampleDistance);
        }

        Vector3 distanceToPos = m_samplePos - _target.position;
        distanceToPos.y = 0;
        // Authored positions skip the keep-distance check. Any other sampled point must lie
        // horizontally within m_keepDistance of the target, with 0.01 of slack on the squared
        // value.
        if (bDestinationValid && (mb_preferredPos || distanceToPos.sqrMagnitude <= m_keepDistance * m_keepDistance + 0.01f))
        {
            // New position within minDistance to stop robot
                UpdateDestination();
                m_controller.m_navMeshAgent.stoppingDistance = 0.1f;
                mb_desiredPosValid = true;
        }
        else
        {
            mb_desiredPosValid = false;
            // Position is not valid
            // Try to walk behind target
            bDestinationValid = AIUtils.ComputeValidDestination(_target.position, out m_samplePos, m_keepDistance);

            // Position is valid
            if (bDestinationValid)
            {
                UpdateDestination();

                // Reduce stopping distance if we are too close to target
                distanceToPos = (m_samplePos - _target.position);
                distanceToPos.y = 0;
                if (distanceToPos.sqrMagnitude <= m_keepDistance * m_keepDistance + 0.01f)
                {
                    // Shrinks the stopping distance so the NPC halts roughly m_keepDistance from
                    // the target. For example, keep 0.5 with the sample 0.2 away gives 0.5 − 0.2 −
                    // 0.1 = 0.2, and the result is floored at 0.1.
                    m_controller.m_navMeshAgent.stoppingDistance = Mathf.Max(m_keepDistance - distanceToPos.magnitude - 0.1f, 0.1f);
                }
                else
                {
                    m_controller.m_navMeshAgent.stoppingDistance = 0.1f;
                }
                return;
            }
            else
            {
                EndAction(false);
            }
        }
    }
    protected override bool HasArrived()
    {
        // Counts as arrived when the NPC is within the agent's current stopping distance of
        // m_samplePos in 3D, with 0.01 added to the squared threshold.
        return (m_controller.transform.position - m_samplePos).sqrMagnitude
                <= (m_controller.m_navMeshAgent.stoppingDistance)
                    * (m_controller.m_navMeshAgent.stoppingDistance)
                    + 0.01f;
    }

    private void UpdateDestination()
    {
        m_controller.SetDestination(m_samplePos, m_targetPos.value.position);
        // Restarts the periodic repath countdown that the base OnUpdate runs.
        m_repathTimer = m_repathDelay;
    }
}
