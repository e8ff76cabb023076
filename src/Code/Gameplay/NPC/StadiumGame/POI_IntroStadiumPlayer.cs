/*
 * Stages the organ part of the stadium intro. After m_delay the NPC cross-fades toward the player,
 * and play then waits until the organ reports all its instruments spawned. If no instrument has
 * been played yet, the NPC turns to the screen, plays the same animation again and waits for its
 * length. It then starts the organ once and waits for m_instrumentPlayed before it enables the
 * stadium's bring POIs and completes. Animation markers enable the organ, show the small flag that
 * matches the current music sheet index, and set the crowd to Dead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class POI_IntroStadiumPlayer : NPC_PointOfInterest
{
	public Stadium m_stadium;

	public float m_delay;

	public Transform m_screen;

	[System.NonSerialized]
	public bool m_instrumentPlayed;

	[SerializeField]
	[HideInInspector]
	private int m_toPlayerHash;

	[SerializeField]
	[HideInInspector]
	private int m_toIdleHash;

	private bool m_toPlayerPlayed;

	private bool m_organPlayStarted;

	protected override void OnActivate()
	{
		base.OnActivate();
		StartCoroutine(IntroToPlayer());
		m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
	}

	protected override void OnDeactivate()
	{
		m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);
		base.OnDeactivate();
		StopAllCoroutines();
		// If the POI is left after the to-player step but before an instrument was played, this
		// POI's own transform is turned to face the screen.
		if (!m_instrumentPlayed && m_toPlayerPlayed)
		{
			transform.LookAt(m_screen.position);
		}
	}

	private void OnAnimEvent(GameplayEvent _event)
	{
		AnimEvent animEvent = (AnimEvent)_event;
		if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Stadium_EnableOrgan && !m_toPlayerPlayed)
		{
			m_stadium.m_organ.enabled = true;
			switch (SaveData.MusiqueSheetGet())
			{
			case 0:
				m_stadium.m_frSmallFlag.SetActive(true);
				break;
			case 1:
				m_stadium.m_frSmallFlagVar1.SetActive(true);
				break;
			case 2:
				m_stadium.m_frSmallFlagVar2.SetActive(true);
				break;
			}
			// Only the EnableOrgan marker sets this flag, so when the POI is activated again
			// IntroToPlayer skips the first delay and cross-fade.
			m_toPlayerPlayed = true;
		}
		else if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Stadium_ShowPlayer)
		{
			m_stadium.m_crowdManager.UpdateState(CrowdState.Dead);
		}
	}

	private IEnumerator IntroToPlayer()
	{
		bool showingTarget = false;
		if (!m_toPlayerPlayed)
		{
			yield return Yielders.Get(m_delay);
			showingTarget = true;
			m_npcController.m_animator.CrossFade(m_toPlayerHash, 0.1f);
		}
		while (!m_stadium.m_organ.allInstrumentsAreSpawned)
		{
			yield return null;
		}
		if (!m_instrumentPlayed)
		{
			m_npcController.TurnTowardsPos(m_screen.position);
			yield return Yielders.Get(0.5f);
			showingTarget = true;
			m_npcController.m_animator.CrossFade(m_toPlayerHash, 0.1f);
			// Waits one frame after the cross-fade before the animator state's length is read and
			// used as the wait time.
			yield return null;
			yield return Yielders.Get(m_npcController.m_animator.GetCurrentAnimatorStateInfo(0).length);
			// Makes sure StartOrganPlay is called only once, even if the coroutine runs again
			// after the POI is reactivated.
			if (!m_organPlayStarted)
			{
				m_organPlayStarted = true;
				m_stadium.m_organ.StartOrganPlay();
			}
			while (!m_instrumentPlayed)
			{
				yield return null;
			}
		}
		m_stadium.EnableBringPOIs();
		mb_complete = true;
	}
}
