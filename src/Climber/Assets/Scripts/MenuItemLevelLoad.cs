/*
 * On click, unpauses if paused, posts the Stop_Map sound event, then loads the hidden serialized
 * scene name through the loading manager.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MenuItemLevelLoad : MenuItemBase
{
    [SerializeField][HideInInspector] string m_sceneToLoadStr;

	protected override void OnClickCallback()
	{
		base.OnClickCallback();

		if (PauseMenu.Instance.isPaused())
		{
			PauseMenu.Instance.PauseMechanism(false);
		}

		AkSoundEngine.PostEvent("Stop_Map", gameObject);
        loadingManager.Instance.LoadScene(m_sceneToLoadStr, true);
	}
}
