/*
 * Stops the NPC and asks it to turn toward m_target. If mb_waitEndTurn is set, the action keeps
 * running until the flat forward is within about 25.8° of the target direction (dot above 0.9).
 * Meanwhile it reissues the turn every m_turnRepeatTimer seconds.
 */
using UnityEngine;
using HutongGames.PlayMaker;

using ParadoxNotion;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[ParadoxNotion.Design.Category("Rabbid")]
public class BTAction_TurnTowards : ActionTask
{
    public BBParameter<Transform> m_target;
    public bool mb_waitEndTurn;

    public float m_turnRepeatTimer = 3.0f; // Retry turn time



    private NPC_Controller m_controller;

    private float m_timer;

    protected override string info
    {
        get
        {
            return "Turn towards " + m_target.ToString();
        }
    }

    protected override void OnExecute()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");
        
        m_controller.StopMoving();
        m_controller.TurnTowardsPos(m_target.value.position);

        if (!mb_waitEndTurn)
        {
            EndAction(true);
        }
    }

    protected override void OnUpdate()
    {
        
        Vector3 targetPos = m_target.value.position;

        Vector3 toTarget = targetPos - m_controller.m_transform.position;
        toTarget.y = 0.0f;
        toTarget.Normalize();
        Vector3 forwardVec = m_controller.m_transform.forward;
        forwardVec.y = 0.0f;
        forwardVec.Normalize();
        // EndAction does not return from this method, so the timer code below still runs on the
        // same tick.
        if (Vector3.Dot(forwardVec, toTarget) > 0.9f)
        {
            // We are looking at the target 
            EndAction(true);
        }

        // Rabbid was not able to turn even after he called to turn (he is disturbed) so he is turning again
        m_timer += deltaTime;
        if(m_timer > m_turnRepeatTimer)
        {
            m_controller.TurnTowardsPos(m_target.value.position);
            m_timer = 0.0f;
        }
    }

}
