/*
 * On click, has the legal manager show its yes/no prompt for the FAQ.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MenuItemSeeFAQ : MenuItemBase
{
    public LegalManager legalManager;

	protected override void OnClickCallback()
	{
        base.OnClickCallback();
        legalManager.ShowYesNoFor(LegalManager.YesNoRequest.forFAQ);
	}
}
