/*
 * Condition that fails once, clearing the controller's give event, when that event has timed out
 * on this target object; otherwise it passes.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category( "✫ Blackboard" )]
public class BTCondition_TargetObjectValid : ConditionTask
{
    public BBParameter<Transform> m_targetObject;
    public BBParameter<NPC_Controller> m_controller;

    protected override string info
    {
        get { return m_targetObject.name + " valid ?"; }
    }

    protected override bool OnCheck()
    {
        NPC_Controller controller = m_controller.value;
        // Clearing the give event means the next check on the same target passes again.
        if( controller.m_giveEvent != null && controller.m_giveEvent.mb_timeOut && controller.m_giveEvent.m_giveObject == m_targetObject.value.gameObject )
        {
            controller.m_giveEvent = null;
            return false;
        }
        return true;
    }
}
