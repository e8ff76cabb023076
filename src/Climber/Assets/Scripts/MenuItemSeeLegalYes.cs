/*
 * On click, tells the legal manager to complete its pending yes/no request.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MenuItemSeeLegalYes : MenuItemBase
{
    public LegalManager legalManager;

	protected override void OnClickCallback()
	{
        base.OnClickCallback();
        legalManager.completeYesNoRequest();
	}
}
