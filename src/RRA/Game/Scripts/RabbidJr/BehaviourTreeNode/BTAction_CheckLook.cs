/*
 * Sets the blackboard's "Connected" flag to true once the controller's VR interactive item has
 * been looked at without a break for longer than m_timeToStartConnected seconds. OnExecute
 * subscribes to the item's over and out events, which set and clear m_looked. OnUpdate adds up
 * time while m_looked is set and resets it otherwise. OnStop removes both handlers.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[ParadoxNotion.Design.Category("Rabbid")]
public class BTAction_CheckLook : ActionTask
{
    private NPC_Controller m_controller;
    public float m_timeToStartConnected;
    private float m_timer;

    private bool m_looked;

    protected override void OnExecute()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");

        m_controller.m_VRInteractiveItem.OnOut += VRInteractiveItem_OnOut;
        m_controller.m_VRInteractiveItem.OnOver += VRInteractiveItem_OnOver;
        

    }

    private void VRInteractiveItem_OnOver()
    {
        m_looked = true;
    }

    private void VRInteractiveItem_OnOut()
    {
        m_looked = false;
    }

    protected override void OnStop()
    {
        m_controller.m_VRInteractiveItem.OnOut -= VRInteractiveItem_OnOut;
        m_controller.m_VRInteractiveItem.OnOver -= VRInteractiveItem_OnOver;
    }

    protected override void OnUpdate()
    {
        if (m_looked)
        {
            m_timer += deltaTime;

            // The comparison is strict: with a threshold of 2, the flag is set on the first tick
            // where the accumulated time exceeds 2 seconds.
            if (m_timer > m_timeToStartConnected)
            {
                blackboard.SetValue("Connected", true);
            }
        }
        else
        {
            m_timer = 0.0f;
        }
    }
}
