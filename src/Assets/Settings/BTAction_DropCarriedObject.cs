/*
 * Makes a Rabbid drop what it carries, reusing BTAction_PlayAnimation's end-of-animation handling.
 * With nothing carried it fails; otherwise it clears a look-at aimed at the carried object and,
 * when mb_waitEndAnim is set, triggers the drop animation and finishes on the m_endAnimMRKHash
 * marker or, with a zero hash, through WaitEndAnim.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Rabbid")]
public class BTAction_DropCarriedObject : BTAction_PlayAnimation
{
    public BBParameter<GameObject> m_carriedObject;
    private bool m_playAnim;

    protected override void OnExecute()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");

        if (m_carriedObject.value == null)
        {
            m_playAnim = false;
            EndAction(false);
        }

        else
        {
            m_playAnim = true;

            if(blackboard.GetValue<Transform>("LookAtTarget") == m_carriedObject.value.transform)
            {
                blackboard.SetValue("LookAtTarget", null);
            }

            // Without waiting, the action succeeds before the drop trigger is set.
            if (!mb_waitEndAnim)
            {
                EndAction(true);
                return;
            }

            m_controller.m_animator.SetTrigger(m_controller.m_animConfig.PARAM_DropCarriedObj);

            if(m_endAnimMRKHash != 0)
            {
                m_controller.RegisterListener<AnimEvent>(OnAnimEvent);
            }
            else StartCoroutine(WaitEndAnim());
        }
    }
    
    protected override void OnStop()
    {
        //Reset trigger as the animation maybe interrupt by another task
        m_controller.m_animator.ResetTrigger(m_controller.m_animConfig.PARAM_DropCarriedObj);
        // The DropCarriedObject request is cleared on every stop, whether the action succeeded or
        // failed.
        blackboard.SetValue("DropCarriedObject", false);
    }
}
