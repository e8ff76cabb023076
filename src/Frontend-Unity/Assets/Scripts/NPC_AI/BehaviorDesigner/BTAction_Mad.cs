/*
 * Behavior-tree action for an angry rabbid. It stops the NPC, plays the Mad animation and ends on
 * the Mad_Stop animation marker, or earlier once HitRabbid turns true on the blackboard. OnStop
 * clears Mad. Unless the rabbid was hit or the mall game has ended, it also sets
 * StealIngredientChameleon and m_skipStartRun for the behaviour that follows.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Rabbid")]
public class BTAction_Mad : ActionTask
{
    public string animMadName;
    private NPC_Controller npcController;
    private GameObject carriedObject;

    protected override void OnExecute()
    {
        npcController = blackboard.GetValue<NPC_Controller>("Controller");
        carriedObject = blackboard.GetValue<GameObject>("CarriedObject");
        npcController.m_animator.SetBool(npcController.m_animConfig.PARAM_WalkLaugh, false);

        blackboard.SetValue("TargetObject", null);
        blackboard.SetValue("EatIngredient", false);
        npcController.StopMoving();
        npcController.m_animator.Play(npcController.m_animConfig.ANIM_Mad);
        
        npcController.RegisterListener(typeof(AnimEvent), OnAnimExitEvent);
    }

    protected override void OnUpdate()
    {
        // Replays the animation whenever layer 0 is no longer in animMadName, registering the
        // listener again each time.
        if (!npcController.m_animator.GetCurrentAnimatorStateInfo(0).IsName(animMadName))
        {
            npcController.m_animator.Play(npcController.m_animConfig.ANIM_Mad);
            npcController.RegisterListener(typeof(AnimEvent), OnAnimExitEvent);
        }

        // A hit takes priority over finishing the tantrum: movement stops and the action ends at
        // once.
        if (blackboard.GetValue<bool>("HitRabbid"))
        {
            npcController.StopMoving();
            EndAction();
        }
    }

    private void OnAnimExitEvent(GameplayEvent _event)
    {
        AnimEvent l_animEvent = (AnimEvent)_event;
        if (l_animEvent.m_eventHash == npcController.m_animConfig.MRK_Mad_Stop)
        {
            EndAction();
        }
    }

    protected override void OnStop()
    {
        blackboard.SetValue("Mad", false);
        npcController.UnregisterListener(typeof(AnimEvent), OnAnimExitEvent);
        // Needs a live Mall.Instance, since gameEnd is read from it without a null check.
        if (!blackboard.GetValue<bool>("HitRabbid") && !MallMiniGame.Mall.Instance.gameEnd)
        {
            blackboard.SetValue("StealIngredientChameleon", true);
            npcController.m_skipStartRun = true;
        }
    }
}
