/*
 * Plays or cross-fades an animator state on layer 0 from its start. Unless told not to wait, the
 * action ends in one of two ways. If m_endAnimMRKHash is set, it ends when an AnimEvent with that
 * hash arrives. If the hash is 0, it ends once the current layer-0 state's normalized time reaches
 * 1.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

using System.Collections;

[ParadoxNotion.Design.Category("Rabbid")]
public class BTAction_PlayAnimation : ActionTask
{
    protected NPC_Controller m_controller;

    [HideInInspector]
    [SerializeField]
    protected int m_animationHash;

    [HideInInspector]
    [SerializeField]
    protected int m_endAnimMRKHash;

    public float m_blendTime;
    public bool mb_waitEndAnim = true;

    protected override void OnExecute()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");

        if (m_blendTime > 0)
        {
            // m_blendTime is passed as the normalized transition duration, with a zero time
            // offset.
            m_controller.m_animator.CrossFade(m_animationHash, m_blendTime, 0, 0);
        }
        else
        {
            m_controller.m_animator.Play(m_animationHash, 0, 0);
        }

        if (mb_waitEndAnim == false)
        {
            EndAction(true);
            return;
        }

        if(m_endAnimMRKHash != 0)
        {
            m_controller.RegisterListener<AnimEvent>(OnAnimEvent);
        }
        else
        {
            StartCoroutine(WaitEndAnim());
        }
    }

    protected IEnumerator WaitEndAnim()
    {
        yield return null; // wait for animator update
        // normalizedTime reaches 1 at the end of the first cycle, so a looping state ends the
        // action after one pass.
        while (m_controller.m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
        {
            yield return null;
        }
        EndAction(true);
    }

    protected void OnAnimEvent(GameplayEvent _event)
    {
        if (!m_controller)
            return;
        
        AnimEvent evt = (AnimEvent)_event;
        if (evt.m_eventHash == m_endAnimMRKHash)
        {
            EndAction(true);
            // The listener is removed only after a matching event; events with other hashes are
            // ignored.
            m_controller.UnregisterListener<AnimEvent>(OnAnimEvent);
        }
    }
}
