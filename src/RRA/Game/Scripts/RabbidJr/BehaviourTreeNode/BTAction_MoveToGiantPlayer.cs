/*
 * A move action that first claims a giant-player slot on the current teleport waypoint. The slot
 * taken is the first one that is free or already held by this controller. The action then
 * retargets to that slot with a keep distance of 0.2 before running the base move. OnStop restores
 * the original target and keep distance. A stuck move ends with the controller's unreachable flag
 * as its result.
 */
using UnityEngine;
using HutongGames.PlayMaker;

using ParadoxNotion;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[ParadoxNotion.Design.Category("Rabbid")]
public class BTAction_MoveToGiantPlayer : BTAction_MoveToPos
{
    private Transform m_defaultTargetPos;
    private float m_initKeepDitance;
    protected override string info
    {
        get
        {
            return "BTAction Move to Giant Player";
        }
    }

    protected override void OnExecute()
    {
        m_initKeepDitance = m_keepDistance;
        m_defaultTargetPos = m_targetPos.value;
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");

        TeleportWaypoint curWaypoint = GVRHalfHand.Instance.m_curWaypoint;
        if (curWaypoint.m_giantPlayerPos.Length > 0)
        {
            for (int i = 0; i < curWaypoint.m_giantPlayerPosIsFree.Length; ++i)
            {
                // A slot counts as free when it is unreserved or already held by this same
                // controller, so re-entering reuses the controller's own slot.
                if (curWaypoint.m_giantPlayerPosIsFree[i] == null || curWaypoint.m_giantPlayerPosIsFree[i] == m_controller)
                {
                    m_targetPos.value = curWaypoint.m_giantPlayerPos[i];
                    m_keepDistance = 0.2f;
                    // Reserve pos
                    curWaypoint.m_giantPlayerPosIsFree[i] = m_controller;
                    break;
                }
            }
        }
        // The base OnExecute reads m_targetPos and m_keepDistance, so both must be replaced before
        // this call.
        base.OnExecute();
    }

    protected override void OnStop()
    {
        m_targetPos.value = m_defaultTargetPos;
        m_keepDistance = m_initKeepDitance;
        base.OnStop();
    }

    protected override void MoveFailedStuck()
    {
        // Force exit if unreachable
        EndAction(m_controller.mb_unreachableDest);
    }
}
