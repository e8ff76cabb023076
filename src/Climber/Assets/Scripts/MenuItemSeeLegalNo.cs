/*
 * On click, tells the legal manager to cancel its pending yes/no request.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MenuItemSeeLegalNo : MenuItemBase
{
    public LegalManager legalManager;

	protected override void OnClickCallback()
	{
        base.OnClickCallback();
        legalManager.cancelYesNoRequest();
	}
}
