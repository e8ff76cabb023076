/*
 * On click, calls the pause menu's PauseMechanism with false, then asks the loading manager to
 * reload the scene.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MenuItemReload : MenuItemBase
{
    public PauseMenu m_pauseMenu;

	protected override void OnClickCallback()
	{
		base.OnClickCallback();
        m_pauseMenu.PauseMechanism(false);
		loadingManager.Instance.ReloadScene();
	}
}
