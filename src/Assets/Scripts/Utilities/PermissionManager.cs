/*
 * Gates startup on platform permissions and localization data. Unless the strings asset already
 * loads, it checks permission, hides the art and loading menu behind a warning while permission is
 * missing, and shows a data warning if the asset still cannot load. When permission is not granted
 * at once, Update polls until it is, then restores the UI and reruns Awake.
 */
using UnityEngine;
using System;

public class PermissionManager : MonoBehaviour
{
    public LoadingMenu m_loadingMenu;
    public GameObject m_permissionWarning;
    public GameObject m_dataWarning;

    public GameObject m_art;

	bool m_waitingPermission = false;

	private void Awake()
    {
        // If the asset is already present, no permission check is needed.
        if (Resources.Load<TextAsset>("Data/Localization/Strings") != null)
        {
            return;
        }

        bool hasPermision;
        try
        {
            hasPermision = BootManager.checkPermissions();
        }
        catch (Exception)
        {
            m_art.SetActive(false);
            m_loadingMenu.enabled = false;
            m_dataWarning.SetActive(true);
            enabled = false;
            
            // Rethrows after showing the data warning, so the failure still propagates out of
            // Awake.
            throw;
        }

        if (!hasPermision)
        {
            m_art.SetActive(false);
            m_loadingMenu.enabled = false;

            m_permissionWarning.SetActive(true);
            BootManager.askPermissions();
			if (BootManager.checkPermissions())
			{
				m_permissionWarning.SetActive(false);
				m_art.SetActive(true);
				m_loadingMenu.enabled = true;

				enabled = false;
				m_waitingPermission = false;
			}
			else
			{
				m_waitingPermission = true;
				return;
			}
			
        }
        
        TextAsset data = Resources.Load<TextAsset>("Data/Localization/Strings");
        if (data == null)
        {
            m_art.SetActive(false);
            m_loadingMenu.enabled = false;
            m_dataWarning.SetActive(true);
        }
    }

	void Update ()
	{
		if (m_waitingPermission)
		{
			// The menu was re-enabled while waiting, so it is hidden again.
			if (m_loadingMenu.enabled)
			{
				m_art.SetActive(false);
				m_loadingMenu.enabled = false;
				m_permissionWarning.SetActive(true);
			}
			if(BootManager.checkPermissions())
			{	
				m_permissionWarning.SetActive(false);
				m_art.SetActive(true);
				m_loadingMenu.enabled = true;

				m_waitingPermission = false;
				enabled = false;

				Awake();	// permission granted: the localization data check
			}
		}
	}
}
