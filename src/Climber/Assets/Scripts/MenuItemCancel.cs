/*
 * On click, calls the linked pause menu's PauseMechanism with true.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MenuItemCancel : MenuItemBase
{
    public PauseMenu m_pauseMenu;

	protected override void OnClickCallback()
	{
		base.OnClickCallback();
		m_pauseMenu.PauseMechanism(true);
	}
}
