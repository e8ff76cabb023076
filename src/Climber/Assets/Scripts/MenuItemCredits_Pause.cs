/*
 * On click, plays the base click sound and pauses the credits.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MenuItemCredits_Pause : MenuItemBase
{
    public Credits m_credits;

	protected override void OnClickCallback()
	{
		base.OnClickCallback();
		m_credits.buttonPause();
	}
}
