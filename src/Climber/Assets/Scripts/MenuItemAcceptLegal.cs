/*
 * On click, records legal acceptance in the save data, then loads the configured scene.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MenuItemAcceptLegal : MenuItemBase
{
    public string m_sceneToLoadStr;

	protected override void OnClickCallback()
	{
		base.OnClickCallback();
        SaveData.setLegalAccepted();
        loadingManager.Instance.LoadScene(m_sceneToLoadStr, true);
	}
}
