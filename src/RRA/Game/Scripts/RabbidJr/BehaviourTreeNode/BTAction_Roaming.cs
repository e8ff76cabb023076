/*
 * Idle roaming. On start it picks a random navmesh point around the NPC, walks there at a random
 * speed, and ends successfully after a random wait. On each tick it sets the blackboard
 * "LookAtTarget" to the main camera when the camera is within m_maxLookPlayerDist, and clears it
 * otherwise. About once a second it looks for an available Toy point of interest; finding one
 * stores it in "PointOfInterest", reserves it and ends the action early. OnStop stops movement and
 * the coroutine, and clears the look-at target only if it is still the camera.
 */
using UnityEngine;
using System.Collections;

using ParadoxNotion;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[ParadoxNotion.Design.Category("Rabbid")]
public class BTAction_Roaming : ActionTask
{
    private float m_checkPlungerTimer;
    private Coroutine m_curCoroutine;
    private NPC_Controller m_controller;
    private float m_previousSpeed;
    public float m_roamingDist = 10.0f;       // Random dist in front of Rabbid

    public float m_minTimeInterval = 3.0f;    // Min timeInterval before next roam
    public float m_maxTimeInterval = 10.0f;   // Max timeInterval before next roam

    public float m_maxLookPlayerDist = 6.0f;  //  Distance to look at player
    public float m_minMoveSpeed = 0.5f;      // Move speed tweaker
    public float m_maxMoveSpeed = 5.5f;      // Move speed tweaker

    protected override void OnExecute()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");
        
        m_curCoroutine = StartCoroutine(StartRoaming());
        m_previousSpeed = m_controller.m_navMeshAgent.speed;
        m_controller.SetSpeed(Random.Range(m_minMoveSpeed, m_maxMoveSpeed));
        // Starting at zero makes the first tick search for a point of interest immediately.
        m_checkPlungerTimer = 0;
    }

    protected override void OnStop()
    {
        m_controller.StopMoving();
        if (m_curCoroutine != null)
            StopCoroutine(m_curCoroutine);
        if(blackboard.GetValue<Transform>("LookAtTarget") == Camera.main.transform)
            blackboard.SetValue("LookAtTarget", null);
    }

    protected override void OnUpdate()
    {
        Transform cameraTransform = Camera.main.transform;
        Transform lookAtTransform = blackboard.GetValue<Transform>("LookAtTarget");

        Vector3 distVec = m_controller.transform.position - cameraTransform.position;
        // The distances are compared squared; the default 6 gives a threshold of 36.
        if (distVec.sqrMagnitude < m_maxLookPlayerDist * m_maxLookPlayerDist)
        {
            // Player is too close
            {
                blackboard.SetValue("LookAtTarget", cameraTransform);
            }
        }
        else
        {
            // Player is too far for automatic lookat
            {
                blackboard.SetValue("LookAtTarget", null);
            }
        }


        if (m_checkPlungerTimer <= 0)
        {
            m_checkPlungerTimer = 1.0f;
            // Search for plunger
            NPC_PointOfInterest plunger = AIUtils.GetRandomAvailablePOI(m_controller, m_controller.transform.position, NPC_PointOfInterest.Priority.Toy, 100);
            if(plunger)
            {
                blackboard.SetValue("PointOfInterest", plunger.transform);
                // The point is reserved for this controller before the action ends.
                plunger.Reserve(m_controller);
                EndAction(true);
                return;
            }
        }
        // The timer is decremented after the check, so with the 1.0 reset the search runs roughly
        // once per second.
        m_checkPlungerTimer -= deltaTime;
    }

    public IEnumerator StartRoaming()
    {
        Vector3 samplePos = m_controller.transform.position;
        // The offsets are uniform within a square, up to m_roamingDist on each axis, and the
        // navmesh sample uses that same radius.
        samplePos.x += Random.Range(-m_roamingDist, m_roamingDist);
        samplePos.z += Random.Range(-m_roamingDist, m_roamingDist);
        NavMeshHit hitPoint;
        // If no navmesh point is found, the NPC does not move but still waits before ending.
        if (NavMesh.SamplePosition(samplePos, out hitPoint, m_roamingDist, NavMesh.AllAreas))
        {
            m_controller.SetDestination(hitPoint.position);
        }

        // Ends with success after a random interval between min and max, whether or not the NPC
        // has arrived.
        yield return Yielders.Get(Random.Range(m_minTimeInterval, m_maxTimeInterval));

        EndAction(true);
    }
}
