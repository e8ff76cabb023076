/*
 * Runs a dance spot for an NPC. While the controller's occlusion is zero it starts the dance
 * animation with a random dance index, and it stops the dance while occluded. During the dance,
 * each dancing marker switches to a different index. On deactivation it stops the dance and passes
 * the same controller to m_nextPOI's reservation.
 */
using UnityEngine;

public class POI_Dance : NPC_PointOfInterest
{
	private const int c_minDanceIndex = 0;

	public bool m_pauseDance;

	public bool mb_keepSameController;

	public int m_maxDanceIndex = 2;

	[System.NonSerialized]
	public NPC_PointOfInterest m_nextPOI;

	private int m_index;

	private bool m_dancing;

	protected override void OnDeactivate()
	{
		// Captured before base.OnDeactivate so it can still be handed to m_nextPOI, and restored
		// afterwards when mb_keepSameController is set.
		NPC_Controller npcController = m_npcController;
		StopDance();
		m_dancing = false;
		if (m_nextPOI)
		{
			m_nextPOI.TryReservation(npcController);
		}
		base.OnDeactivate();
		if (mb_keepSameController)
		{
			m_npcController = npcController;
		}
	}

	protected override void UpdateActive()
	{
		if (!m_pauseDance)
		{
			bool occluded = m_npcController.m_occlusion > 0;
			// m_dancing makes start and stop fire once per change rather than every frame;
			// m_pauseDance freezes whichever state is current.
			if (!occluded && !m_dancing)
			{
				m_dancing = true;
				StartDance();
			}
			else if (occluded && m_dancing)
			{
				m_dancing = false;
				StopDance();
			}
		}
		base.UpdateActive();
	}

	private void StartDance()
	{
		m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
		m_npcController.m_animator.SetTrigger(m_npcController.m_animConfig.PARAM_StartDance);
		m_npcController.m_animator.ResetTrigger(m_npcController.m_animConfig.PARAM_StopDance);
		// Integer Random.Range excludes its upper bound, so the +1 makes m_maxDanceIndex
		// reachable: with 2 the index is 0, 1 or 2.
		m_index = UnityEngine.Random.Range(0, m_maxDanceIndex + 1);
		m_npcController.m_animator.SetInteger(m_npcController.m_animConfig.PARAM_DanceIndex, m_index);
	}

	private void StopDance()
	{
		m_npcController.m_animator.ResetTrigger(m_npcController.m_animConfig.PARAM_StartDance);
		m_npcController.m_animator.SetTrigger(m_npcController.m_animConfig.PARAM_StopDance);
		m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);
	}

	private void OnAnimEvent(GameplayEvent _event)
	{
		AnimEvent animEvent = (AnimEvent)_event;
		if (!m_pauseDance && animEvent.m_eventHash == m_npcController.m_animConfig.MRK_IsDancing)
		{
			int index = m_index;
			// Redraws until the index differs; the second condition ends the loop when
			// m_maxDanceIndex is 0, where 0 is the only value.
			do
			{
				m_index = UnityEngine.Random.Range(0, m_maxDanceIndex + 1);
			}
			while (index == m_index && m_maxDanceIndex > c_minDanceIndex);
			m_npcController.m_animator.SetInteger(m_npcController.m_animConfig.PARAM_DanceIndex, m_index);
		}
	}
}
