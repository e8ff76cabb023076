/*
 * Makes the NPC flip the GPE_Switch found on the blackboard's "TargetSwitch" transform. After
 * m_toggleDelay seconds it plays the switch's own override animation for its current state, or
 * this task's default on or off hash if there is none. It then listens for an AnimEvent whose hash
 * equals m_toggleMRKHash; that event toggles the switch. Once the switch is toggled, the action
 * ends when the layer-0 state's normalized time reaches 1. It fails immediately if there is no
 * target or the switch cannot be toggled.
 */
using UnityEngine;
using HutongGames.PlayMaker;

using ParadoxNotion;
using ParadoxNotion.Services;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[ParadoxNotion.Design.Category("Rabbid")]
public class BTAction_ToggleSwitch : ActionTask
{
    private NPC_Controller m_controller;

    private float m_curDelay;
    public float m_toggleDelay = 0.5f;
    private bool mb_toggled = false;

    [SerializeField]
    [HideInInspector]
    private int m_toggleOnHash;

    [HideInInspector]
    [SerializeField]
    private int m_toggleOffHash;

    [SerializeField]
    [HideInInspector]
    private int m_toggleMRKHash;
    private GPE_Switch m_switch;

    protected override void OnExecute()
    {
        Transform targetSwitch = blackboard.GetValue<Transform>("TargetSwitch");
        if (!targetSwitch)
        {
            EndAction(false);
            return;
        }

        m_curDelay = m_toggleDelay;
        mb_toggled = false;
        m_switch = targetSwitch.GetComponent<GPE_Switch>();
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");
        if (!m_switch.CanToggle())
        {
            EndAction(false);
            return;
        }
    }

    protected override void OnStop()
    {
        blackboard.SetValue("TargetSwitch", null);
        // m_controller may be unset if the action failed before reading it.
        if (m_controller)
            m_controller.UnregisterListener<AnimEvent>(OnAnimEvent);
    }

    protected override void OnUpdate()
    {
        // Switch has been toggled, wait end of animation
        if (m_curDelay <= 0 && mb_toggled)
        {
            if (m_controller.m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                EndAction(true);
            }
        }

        if (m_curDelay > 0)
        {
            m_curDelay -= deltaTime;
            if (m_curDelay <= 0)
            {
                // Play toggle anim
                int animToPlay = m_switch.m_on ? m_switch.m_rabbidOverrideHashOn : m_switch.m_rabbidOverrideHashOff;
                // Zero means the switch defines no override for its current state.
                if (animToPlay == 0)
                {
                    // A switch that is on plays the off animation and vice versa, because the
                    // animation's marker performs the toggle.
                    animToPlay = m_switch.m_on ? m_toggleOffHash : m_toggleOnHash;
                }
                m_controller.RegisterListener<AnimEvent>(OnAnimEvent);

                m_controller.m_animator.Play(animToPlay);
            }
        }
    }

    private void OnAnimEvent(GameplayEvent _event)
    {
        AnimEvent evt = (AnimEvent)_event;
        if (evt.m_eventHash == m_toggleMRKHash)
        {
            m_switch.Toggle();
            mb_toggled = true;
            // Unregistering after the first matching marker means the switch toggles only once per
            // execution.
            m_controller.UnregisterListener<AnimEvent>(OnAnimEvent);
        }
    }
}
