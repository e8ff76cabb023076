/*
 * On click, plays the click sound and invokes the quit menu's callback.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MenuItemDontQuit : MenuItemBase
{
    public QuitMenu m_quitMenu;

	protected override void OnClickCallback()
	{
		base.OnClickCallback();
		m_quitMenu.quitMenuCB();
	}
}
