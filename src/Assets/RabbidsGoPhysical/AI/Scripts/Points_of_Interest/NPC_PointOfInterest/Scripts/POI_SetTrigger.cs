/*
 * When activated, fires one stored animator trigger on the controlling NPC and completes at once.
 */
using UnityEngine;

public class POI_SetTrigger : NPC_PointOfInterest
{
	[SerializeField]
	[HideInInspector]
	private int m_triggerID;

	protected override void OnActivate()
	{
		base.OnActivate();
		m_npcController.m_animator.SetTrigger(m_triggerID);
		mb_complete = true;
	}
}
