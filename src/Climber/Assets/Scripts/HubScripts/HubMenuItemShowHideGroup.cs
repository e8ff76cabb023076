/*
 * Menu button with two outcomes. When a fallback item is linked and neither the Lab nor the
 * BatCave is unlocked, it runs that item's click action. Otherwise it hides one group of objects,
 * shows another, and reveals one of two continue buttons depending on save progress.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class HubMenuItemShowHideGroup : MenuItemBase
{
    public GameObject[] hideGroup;
    public GameObject[] showGroup;
    public GameObject showContinueToCave = null;
    public GameObject showContinue = null;
    public HubMenuItem executeIfNoSave = null;

	protected override void OnClickCallback()
	{
		base.OnClickCallback();
        ResetMaterial();

        // The no-save shortcut needs a linked item; without one, the group swap runs even with no
        // progress.
        if(executeIfNoSave != null && !SaveData.IsLevelUnlocked(Levels.Lab) && !SaveData.IsLevelUnlocked(Levels.BatCave))
        {
            executeIfNoSave.clickAction();
        }
        else
        {
            //Perform group hide changes
            foreach (GameObject hideGO in hideGroup)
            {
                hideGO.SetActive(false);
            }

            //Perform group show changes
            foreach (GameObject showGO in showGroup)
            {
                showGO.SetActive(true);
            }

            //Clean up reference for "continue" jumping directly to the cave or Lab        
            if (showContinue != null && showContinueToCave != null)
            {
                // The cave variant appears only when the BatCave is unlocked and the Lab is not;
                // every other case shows the plain continue button.
                if (!SaveData.IsLevelUnlocked(Levels.Lab) && SaveData.IsLevelUnlocked(Levels.BatCave))
                {
                    showContinueToCave.SetActive(true);
                }
                else
                {
                    showContinue.SetActive(true);    
                }
            }
        }
	}
}
