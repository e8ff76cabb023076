/*
 * Applies only to an NPC that already carries an object; on activation it hands that object to the
 * player and completes in the same step.
 */
using UnityEngine;

public class POI_BringBackObject : NPC_PointOfInterest 
{
    protected override bool MatchNPC(NPC_Controller _controller)
    {
        return base.MatchNPC(_controller) && _controller.m_blackboard.GetValue<GameObject>("CarriedObject") != null;
    }

    /// <summary>
    /// The NPC is never sent to this point first, so activation runs wherever it stands.
    /// </summary>
    public override bool NeedMoveToPOI(NPC_Controller _controller) 
    { 
        return false;
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        m_npcController.BringObjectToPlayer();
        m_npcController.m_blackboard.SetValue("DropGivingObjectIfFail", true);

        mb_complete = true;
    }
}
