/*
 * Counts m_exitTimer down by deltaTime and succeeds once it goes below zero.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Rabbid")]
public class BTAction_Idle : ActionTask 
{
    public float m_exitTimer = 5.0f;

    private float m_curTimer = 0.0f;

    protected override void OnExecute()
    {
        m_curTimer = m_exitTimer;
    }
    protected override void OnUpdate()
    {
        m_curTimer -= deltaTime;
        // Strictly below zero, so a zero timer ends on the first update.
        if(m_curTimer < 0.0f)
        {
            EndAction(true);
        }
    }
    protected override void OnStop()
    {
        base.OnStop();
    }
}
