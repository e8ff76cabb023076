/*
 * Picks the nearest available point of interest for this NPC through
 * AIUtils.GetNearestAvailablePOI, limited by m_minPriority and m_maxCheckDist, then reserves it,
 * stores its transform as PointOfInterest and succeeds; it fails when none is found.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Rabbid")]
public class BTAction_FindNearestPOI : ActionTask
{
    private NPC_Controller m_controller;

    public float m_maxCheckDist = 100f;

    public NPC_PointOfInterest.Priority m_minPriority = NPC_PointOfInterest.Priority.Default;

    protected override void OnExecute()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");

        NPC_PointOfInterest targetPOI = null;

        targetPOI = AIUtils.GetNearestAvailablePOI(m_controller, m_controller.transform.position, m_minPriority, m_maxCheckDist);

        if (targetPOI)
        {
            blackboard.SetValue("PointOfInterest", targetPOI.transform);
            targetPOI.Reserve(m_controller);
            EndAction(true);
        }
        else
        {
            EndAction(false);
        }
    }
}
