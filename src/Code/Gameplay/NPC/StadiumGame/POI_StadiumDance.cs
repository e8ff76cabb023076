/*
 * Makes an NPC dance on cue from outside code. While active, the NPC is immune to Coucou. The
 * coroutine waits for m_startDance and fires the StartDance trigger, unless m_stopDance is already
 * set. It then waits for m_stopDance and fires StopDance only if the dance started. A Dance_Stop
 * animation marker also completes the POI.
 */
using System.Collections;
using UnityEngine;

public class POI_StadiumDance : NPC_PointOfInterest
{
	[System.NonSerialized]
	public bool m_startDance;

	[System.NonSerialized]
	public bool m_stopDance;

	protected override void OnActivate()
	{
		base.OnActivate();
		m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
		m_npcController.mb_immuneCoucou = true;
		StartCoroutine(DanceCoroutine());
	}

	protected override void OnDeactivate()
	{
		m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);
		m_npcController.mb_immuneCoucou = false;
		base.OnDeactivate();
		StopAllCoroutines();
	}

	private void OnAnimEvent(GameplayEvent _event)
	{
		AnimEvent animEvent = (AnimEvent)_event;
		if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Dance_Stop)
		{
			mb_complete = true;
		}
	}

	private IEnumerator DanceCoroutine()
	{
		while (!m_startDance)
		{
			yield return null;
		}
		bool danceStarted = false;
		if (!m_stopDance)
		{
			// Clears any leftover StopDance trigger so that it cannot end the new dance at once.
			m_npcController.m_animator.ResetTrigger(m_npcController.m_animConfig.PARAM_StopDance);
			m_npcController.m_animator.SetTrigger(m_npcController.m_animConfig.PARAM_StartDance);
			danceStarted = true;
		}
		while (!m_stopDance)
		{
			yield return null;
		}
		// If stop was requested before the dance began, no StopDance trigger is fired, because
		// none is needed.
		if (m_stopDance && danceStarted)
		{
			m_npcController.m_animator.SetTrigger(m_npcController.m_animConfig.PARAM_StopDance);
		}
		mb_complete = true;
	}
}
