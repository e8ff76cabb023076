using UnityEngine;
using NodeCanvas.Framework;
using System;
using System.Collections.Generic;

//
// Level-wide AI data shared by the rabbids: the scene blackboard (PlayerPos, PlayerHand and the
// PointsOfInterest list), the rabbids alive, the respawn points and the last plunger that hit something.
// It must be awake before any rabbid (NPC_Controller.Awake reads its blackboard): the scene creates it first.
//
public class SceneController : GameplayEventSystem
{
	public static SceneController Instance;

	#region public attributes

	public Blackboard m_blackBoard;

	// [0] is where a lost rabbid respawns
	public List<Transform> m_SpawnerList = new List<Transform>();

	// distance a rabbid keeps from the player while asking him to take what it holds
	public float m_askGiveDist = 4.5f;

	[NonSerialized]
	public List<NPC_Controller> m_RabbidsList = new List<NPC_Controller>();

	[NonSerialized]
	public GameObject m_lastPlunger;

	#endregion

	#region MonoBehaviour functions

	protected override void Awake()
	{
		base.Awake();
		Instance = this;

		if (m_blackBoard == null)
			m_blackBoard = GetComponent<Blackboard>();

		// Creates the list when the key is missing or null, so RegisterPointOfInterest can add to
		// it without checking.
		if (!m_blackBoard.ContainsKey("PointsOfInterest") || m_blackBoard.GetValue<List<NPC_PointOfInterest>>("PointsOfInterest") == null)
			m_blackBoard.SetValue("PointsOfInterest", new List<NPC_PointOfInterest>());

		RegisterListener<HitEvent>(OnHitEvent);
	}

	#endregion

	#region public functions

	public void RegisterPointOfInterest(NPC_PointOfInterest _poi)
	{
		List<NPC_PointOfInterest> pois = m_blackBoard.GetValue<List<NPC_PointOfInterest>>("PointsOfInterest");
		// A point registered twice is kept once.
		if (!pois.Contains(_poi))
			pois.Add(_poi);
	}

	public void RegisterRabbid(NPC_Controller _npc)
	{
		m_RabbidsList.Add(_npc);
		// The perf manager is optional, but the rabbid is still listed here without it.
		if (NPC_PerfManager.Instance)
			NPC_PerfManager.Instance.RegisterRabbid(_npc);
	}

	public void UnregisterRabbid(NPC_Controller _npc)
	{
		// Removing a rabbid that was never registered does nothing.
		m_RabbidsList.Remove(_npc);
		if (NPC_PerfManager.Instance)
			NPC_PerfManager.Instance.UnregisterRabbid(_npc);
	}

	#endregion

	#region events

	// PlungerBehavior sends every plunger hit here, with the plunger as sender
	private void OnHitEvent(GameplayEvent _event)
	{
		HitEvent hitEvent = (HitEvent)_event;
		// Other hit types leave m_lastPlunger at its previous value.
		if (hitEvent.m_hitType == HitEvent.HitType.Plunger)
			m_lastPlunger = hitEvent.m_sender;
	}

	#endregion
}
