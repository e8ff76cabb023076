/*
 * Makes a Rabbid run away for m_fleeDuration seconds at m_fleeSpeed. OnExecute drops any carried
 * object, then after 0.15 s Flee sends the agent m_fleeRange away from the camera. OnUpdate picks
 * random new destinations whenever the current one is nearly reached, and when time runs out
 * StopFleeing halts the agent, waits 0.6 s and succeeds. OnStop restores the previous speed,
 * clears the Flee flag and, for RabbidCode NPCs, sets the dropped tool as TargetObject.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections;

[Category("Rabbid")]
public class BTAction_Flee : ActionTask
{
    private NPC_Controller m_controller;

    public float m_fleeSpeed = 4.5f;
    public float m_fleeDuration = 8f;
    public float m_fleeRange = 10f;

    private float m_previousSpeed;
    private float m_fleeTimer;

    private GameObject m_objectToGrab;
    private Coroutine m_stopCoroutine;

    protected override void OnExecute()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");
        
        m_previousSpeed = m_controller.m_navMeshAgent.speed;
        m_controller.SetSpeed(m_fleeSpeed);

        blackboard.SetValue("LookAtTarget", null);

        m_fleeTimer = m_fleeDuration;

        GameObject carried = blackboard.GetValue<GameObject>("CarriedObject");
        
        // A tool is remembered before RemoveCarriedObject so OnStop can point TargetObject back at
        // it.
        if (carried && AIUtils.IsTool(carried))
        {
            m_objectToGrab = carried;
        }

        if(carried)
        {
            m_controller.RemoveCarriedObject(true);
        }

        StartCoroutine(Flee(0.15f, true));
    }

    protected override void OnStop()
    {
        if(m_stopCoroutine != null) StopCoroutine(m_stopCoroutine);
        m_stopCoroutine = null;
        m_controller.StopMoving();
        m_controller.m_navMeshAgent.speed = m_previousSpeed;

        blackboard.SetValue("Flee", false);

        if (m_objectToGrab && m_controller.m_category == NPC_Category.RabbidCode)
        {
            blackboard.SetValue("TargetObject", m_objectToGrab.transform);
        }
    }

    /// <summary>
    /// Once the timer goes negative StopFleeing starts a single time, with m_stopCoroutine guarding
    /// later frames; before that, a complete path with 2 units or less remaining triggers a random
    /// repath.
    /// </summary>
    protected override void OnUpdate()
    {
        m_fleeTimer -= deltaTime;
        
        if(m_fleeTimer < 0f)
        {
            if(m_stopCoroutine == null)
            {
                m_stopCoroutine = StartCoroutine(StopFleeing());
            }
            return;
        }

        // repath
        if (m_controller.m_navMeshAgent.pathStatus == NavMeshPathStatus.PathComplete && m_controller.m_navMeshAgent.remainingDistance <= 2.0f)
        StartCoroutine(Flee(0f, false));
    }

    IEnumerator StopFleeing()
    {
        AkSoundEngine.PostEvent("Stop_Vox_Rabbid_Yell_Run", m_controller.gameObject);
        m_controller.StopMoving();

        yield return Yielders.Get(0.6f);

        EndAction(true);

        m_stopCoroutine = null;
    }

    IEnumerator Flee(float _waitTime, bool _firstFlee = false)
    {
        yield return Yielders.Get(_waitTime);

        if(_firstFlee) AkSoundEngine.PostEvent("Play_Vox_Rabbid_Yell_Run", m_controller.gameObject);

        m_controller.m_skipStartRun = true;

        Vector3 samplePos = m_controller.transform.position;

        Vector3 fleeDir = Constant.Vector3.zero;

        if(_firstFlee)
        {
            // First flee: the horizontal direction away from the camera scaled to m_fleeRange,
            // e.g. camera 3 units west with range 10 aims 10 units east; later flees add a random
            // x and z offset of up to m_fleeRange each way.
            fleeDir = samplePos - Camera.main.transform.position;
            fleeDir.y = 0f;
            fleeDir.Normalize();
            fleeDir *= m_fleeRange;
        }
        else
        {
            fleeDir.x += Random.Range(-m_fleeRange, m_fleeRange);
            fleeDir.z += Random.Range(-m_fleeRange, m_fleeRange);
        }

        samplePos += fleeDir;

        NavMeshHit hitPoint;
        // The goal is snapped to the NavMesh within m_fleeRange; if nothing is found,
        // SetDestination is not called.
        if(NavMesh.SamplePosition(samplePos, out hitPoint, m_fleeRange, NavMesh.AllAreas))
        {   
            m_controller.SetDestination(hitPoint.position);
        }
    }
}
