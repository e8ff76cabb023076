/*
 * Button whose click only plays the base click sound; Awake does nothing.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MenuItemGoogle : MenuItemBase
{
    public PauseMenu m_pauseMenu;
    void Awake()
    {
    }
    protected override void OnClickCallback()
    {
        base.OnClickCallback();
    }
}
