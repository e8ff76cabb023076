/*
 * Runs the stadium intro for one NPC. After m_delay seconds it cross-fades the NPC into its show
 * animation, then waits until FinishPOI is called before marking itself complete and enabling
 * m_nextPOI. The first ShowScreen animation marker sets the crowd back to Normal, shows a flag and
 * posts a Wwise event on the stadium TV. That event calls Stadium.OnClassicHymnEnd when it ends.
 * Once the stadium code is decrypted, each play moves on to the next of three flag and sound
 * variants, and POI_IntroStadiumPlayer reads the same index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class POI_IntroStadium : NPC_PointOfInterest
{
	public Stadium m_stadium;

	[SerializeField]
	[HideInInspector]
	private uint m_wwiseEventIntroID;

	[SerializeField]
	[HideInInspector]
	private uint m_wwiseEventIntroIDVar1;

	[SerializeField]
	[HideInInspector]
	private uint m_wwiseEventIntroIDVar2;

	[HideInInspector]
	[SerializeField]
	private int m_idleToShowHash;

	public NPC_PointOfInterest m_nextPOI;

	public float m_delay;

	[System.NonSerialized]
	public bool m_readyToLeave;

	/// <summary>
	/// Set on the first ShowScreen marker and never cleared here, so the hymn plays at most once
	/// for the life of this component, even if the POI is activated again.
	/// </summary>
	private bool m_classicHymnPlayed;

	protected override void OnActivate()
	{
		base.OnActivate();
		StartCoroutine(StartPlay());
		m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
	}

	protected override void OnDeactivate()
	{
		m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);
		base.OnDeactivate();
		// Stopping StartPlay here means a POI that was deactivated will not later mark itself
		// complete or enable m_nextPOI.
		StopAllCoroutines();
	}

	private void OnAnimEvent(GameplayEvent _event)
	{
		AnimEvent animEvent = (AnimEvent)_event;
		if (animEvent.m_eventHash == m_npcController.m_animConfig.MRK_Stadium_ShowScreen && !m_classicHymnPlayed)
		{
			m_classicHymnPlayed = true;
			m_stadium.m_crowdManager.UpdateState(CrowdState.Normal);
			if (SaveData.IsCodeDecrypted(Levels.Stadium))
			{
				// Moves the stored sheet index on by one, wrapping modulo 3 (for example 2 becomes
				// 0), and the switch then reads the new value back.
				SaveData.MusiqueSheetSet((SaveData.MusiqueSheetGet() + 1) % 3);
				switch (SaveData.MusiqueSheetGet())
				{
				case 0:
					m_stadium.m_frFullFlag.SetActive(true);
					AkSoundEngine.PostEvent(m_wwiseEventIntroID, m_stadium.m_tv, (uint)AkCallbackType.AK_EndOfEvent, m_stadium.OnClassicHymnEnd, null);
					break;
				case 1:
					m_stadium.m_frFullFlagVar1.SetActive(true);
					AkSoundEngine.PostEvent(m_wwiseEventIntroIDVar1, m_stadium.m_tv, (uint)AkCallbackType.AK_EndOfEvent, m_stadium.OnClassicHymnEnd, null);
					break;
				case 2:
					m_stadium.m_frFullFlagVar2.SetActive(true);
					AkSoundEngine.PostEvent(m_wwiseEventIntroIDVar2, m_stadium.m_tv, (uint)AkCallbackType.AK_EndOfEvent, m_stadium.OnClassicHymnEnd, null);
					break;
				}
			}
			else
			{
				m_stadium.m_frFullFlag.SetActive(true);
				AkSoundEngine.PostEvent(m_wwiseEventIntroID, m_stadium.m_tv, (uint)AkCallbackType.AK_EndOfEvent, m_stadium.OnClassicHymnEnd, null);
			}
		}
	}

	private IEnumerator StartPlay()
	{
		yield return Yielders.Get(m_delay);
		// If FinishPOI ran during the delay, the show animation is skipped and the POI completes
		// on this frame.
		if (!m_readyToLeave)
		{
			m_npcController.m_animator.CrossFade(m_idleToShowHash, 0.1f);
		}
		while (!m_readyToLeave)
		{
			yield return null;
		}
		mb_complete = true;
		m_nextPOI.mb_enabled = true;
	}

	public void FinishPOI()
	{
		// StartPlay polls this flag every frame, so completion follows on the next frame at the
		// latest.
		m_readyToLeave = true;
		mb_moveToPOI = false;
	}
}
