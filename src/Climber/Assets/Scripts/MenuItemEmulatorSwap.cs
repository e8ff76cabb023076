/*
 * Button that toggles the half-hand controller's emulator flag. It reads the flag on Awake, flips
 * a local copy on each click, and writes that copy back along with an ON or OFF label.
 */
using UnityEngine;
using VRStandardAssets.Utils;
using InControl;

public class MenuItemEmulatorSwap : MenuItemBase
{
    public PauseMenu m_pauseMenu;

    [System.NonSerialized]
    bool m_controlEmulator;

    GVRHalfHand m_remoteScript;

    void Awake()
    {
        Transform cameraParent = Camera.main.transform.parent;
        m_remoteScript = cameraParent.GetComponentInChildren<GVRHalfHand>();
        // Seeding the local state from the controller means the first write-back in Awake leaves
        // the flag unchanged.
        m_controlEmulator = m_remoteScript.m_emulatorActive;
        SetEmulatorActivity();
    }
    protected override void OnClickCallback()
    {
        base.OnClickCallback();
        m_controlEmulator = !m_controlEmulator;
        SetEmulatorActivity();
    }

    void SetEmulatorActivity()
    {
        if (m_buttonText)
        {
            if (m_controlEmulator)
            {
                m_buttonText.text = "Emulator ON";
            }
            else
            {
                m_buttonText.text = "Emulator OFF";
            }
        }

        // The controller is looked up again if missing, before the flag is written.
        if (!m_remoteScript)
        {
         Transform cameraParent = Camera.main.transform.parent;
         m_remoteScript = cameraParent.GetComponentInChildren<GVRHalfHand>();
        }            

            m_remoteScript.m_emulatorActive = m_controlEmulator;
        
    }

}
