/*
 * An action that only fetches the agent's NavMeshAgent when executed and does nothing on update.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

public class TestNode : ActionTask
{
    private NavMeshAgent m_agent;
    protected override void OnExecute()
    {
        m_agent = agent.GetComponent<NavMeshAgent>();
    }

    protected override void OnUpdate ()
    {
    }
}
