/*
 * Connects a Rabbid to the player: it stops, connects, looks and turns toward the camera, and
 * stays immune to hits until OnStop clears the flag and stops the coroutine.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections;

[Category("Rabbid")]
public class BTAction_ConnectToPlayer : ActionTask
{
    private NPC_Controller m_controller;

    Coroutine m_coroutine;

    protected override void OnExecute()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");

        m_controller.StopMoving();
        m_controller.ConnectToPlayer();
        
        //Add immune
        m_controller.mb_immuneHit = true;

        blackboard.SetValue("LookAtTarget", Camera.main.transform);

        m_controller.TurnTowardsPos(Camera.main.transform.position);

        // Only an NPC not hit for more than 3 seconds plays the coucou sequence (0.3 s wait,
        // PlayCoucou, 0.5 s wait) before succeeding; otherwise it succeeds at once.
        if (m_controller.m_notHitTimer > 3f)
        {
            m_coroutine = StartCoroutine(Coucou());
        }
        else
        {
            EndAction(true);
        }
    }

    protected override void OnStop()
    {
        if(m_coroutine != null) StopCoroutine(m_coroutine);
        m_controller.mb_immuneHit = false;
    }

    IEnumerator Coucou()
    {
        yield return Yielders.Get(0.3f);
        m_controller.PlayCoucou();
        yield return Yielders.Get(0.5f);
        EndAction(true);
    }
}
