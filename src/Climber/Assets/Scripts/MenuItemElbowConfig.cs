/*
 * Button that asks the half-hand controller script under the main camera's parent to change the
 * elbow configuration. It then labels itself right or left handed from the player manager's
 * setting.
 */
using UnityEngine;
using VRStandardAssets.Utils;
using InControl;

public class MenuItemElbowConfig : MenuItemBase
{
    public PauseMenu m_pauseMenu;

    [System.NonSerialized]
    private GVRHalfHand m_remoteScript;

    void Awake()
    {
        Transform cameraParent = Camera.main.transform.parent;
        m_remoteScript = cameraParent.GetComponentInChildren<GVRHalfHand>();
        DisplayElbowConfig();
    }

    protected override void OnClickCallback()
    {
        base.OnClickCallback();

        // The lookup is retried on click in case Awake found no controller script.
        if (!m_remoteScript)
        {
            Transform cameraParent = Camera.main.transform.parent;
            m_remoteScript = cameraParent.GetComponentInChildren<GVRHalfHand>();
        }

        m_remoteScript.ElbowConfigChange();
        DisplayElbowConfig();
    }

    void DisplayElbowConfig()
    {
        if (m_buttonText)
        {
            // Only values 0 and 1 set a label; any other value leaves the text as it was.
            switch (PlayerManager.Instance.m_elbowConfig)
            {
                case 0:
                    m_buttonText.text = "Right Handed";
                    break;

                case 1:
                    m_buttonText.text = "Left Handed";
                    break;
            }
        }
    }
}
