/*
 * Menu button that, when clicked, can wipe the save and re-mark legal acceptance, can force a save
 * reload, and then loads its stored scene through the loading manager.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class HubMenuItem : MenuItemBase
{
    [SerializeField][HideInInspector] string m_sceneToLoadStr;

	public bool m_resetSave = false;
	public bool m_forceReloadSave = false;

    public void clickAction()
    {
		if (m_resetSave)
		{
			SaveData.DeleteSave();
            SaveData.setLegalAccepted();
		}

		if (m_forceReloadSave)
		{
			SaveData.ForceReloadSave();
		}

        loadingManager.Instance.LoadScene(m_sceneToLoadStr, true);
    }
	protected override void OnClickCallback()
	{
        base.OnClickCallback();
        clickAction();
	}
}
