/*
 * Moves the NPC to a point m_awayDistance along the target's flattened forward. The agent's
 * stopping distance is set to m_keepDistance until OnStop restores it. It re-paths when the target
 * moves, and on arrival it turns toward the target and succeeds.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Rabbid")]
public class BTAction_MoveAway : ActionTask
{
    [RequiredField]
    public BBParameter<Transform> m_targetPos;
    public float m_awayDistance = 1.5f;
    public float m_arrivedDistance = 0.5f;
    public float m_keepDistance = 0.5f;
    public float m_arrivedDistanceForward = 0.5f;
    public float m_repathDelay;
    private Transform m_target;
    private NPC_Controller m_controller;
    private float m_stoppingDistance;
    private Vector3 m_forwardPosition;
    private Vector3 m_targetPosition;

    protected override string info
    {
        get { return "Move in front of " + m_targetPos; }
    }

    protected override void OnExecute()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");
        m_target = m_targetPos.value;
        m_targetPosition = m_target.position;
        m_stoppingDistance = m_controller.m_navMeshAgent.stoppingDistance;
        m_controller.m_navMeshAgent.stoppingDistance = m_keepDistance;

        Vector3 forward = m_target.forward;
        forward.y = 0.0f;
        forward.Normalize();
        // Example: a target at the origin facing +z with distance 1.5 gives (0, 0, 1.5).
        m_forwardPosition = m_targetPosition + forward * m_awayDistance;

        Vector3 validDest;
        bool bvalid = AIUtils.ComputeValidDestination(m_forwardPosition, out validDest);

        m_controller.SetDestination(m_forwardPosition);
    }

    protected override void OnStop()
    {
        m_controller.m_navMeshAgent.stoppingDistance = m_stoppingDistance;
    }

    protected override void OnUpdate()
    {
        Debug.DrawLine(m_controller.transform.position, m_forwardPosition, Color.red);

        // Arrival is not checked while crossing an off-mesh link.
        if (!m_controller.m_navMeshAgent.isOnOffMeshLink)
        {
            // Arrival means close to both the target and the forward point, or DestinationReached.
            if ((Vector3.Distance(m_controller.transform.position, m_targetPosition) <= m_arrivedDistance && Vector3.Distance(m_controller.transform.position, m_forwardPosition) < m_arrivedDistanceForward) || m_controller.DestinationReached())
            {
                m_controller.TurnTowardsPos(m_targetPosition);
                EndAction(true);
                return;
            }
        }

        // Any target movement recomputes the forward point and sends a new destination.
        if(m_targetPosition != m_target.position)
        {
            m_targetPosition = m_target.position;
            Vector3 forward = m_target.forward;
            forward.y = 0.0f;
            forward.Normalize();
            m_forwardPosition = m_targetPosition + forward * m_awayDistance;
            m_controller.SetDestination(m_forwardPosition);
        }
    }
}
