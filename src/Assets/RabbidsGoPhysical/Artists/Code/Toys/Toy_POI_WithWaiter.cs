/*
 * Adds a waiter point and its NPC to a toy. DisableWaitPOI turns the waiter point off after 3
 * seconds if it is active, or at once if not. Taking the toy again cancels a pending disable.
 */
using System.Collections;
using UnityEngine;

public abstract class Toy_POI_WithWaiter : Toy_POI
{
	private const float c_disableDelay = 3f;

	public NPC_PointOfInterest m_waitPOI;

	public NPC_Controller m_npc;

	protected IEnumerator m_disableCoroutine;

	public override void UpdateToy(bool _taken, bool _grabbedByPlayer)
	{
		base.UpdateToy(_taken, _grabbedByPlayer);
		if (_taken && m_disableCoroutine != null)
		{
			StopCoroutine(m_disableCoroutine);
			m_disableCoroutine = null;
		}
	}

	protected void DisableWaitPOI()
	{
		if (m_disableCoroutine != null)
		{
			StopCoroutine(m_disableCoroutine);
		}
		m_disableCoroutine = DisableWaitPOICoroutine();
		StartCoroutine(m_disableCoroutine);
	}

	protected IEnumerator DisableWaitPOICoroutine()
	{
		if (m_waitPOI.IsActive())
		{
			yield return Yielders.Get(c_disableDelay);
		}
		m_waitPOI.mb_enabled = false;
		m_disableCoroutine = null;
	}
}
