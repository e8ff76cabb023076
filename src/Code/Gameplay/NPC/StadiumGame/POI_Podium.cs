/*
 * Runs a podium spot that one NPC claims for good. A static list shared by every podium stops any
 * NPC from owning two podiums. An NPC arriving with a carried object either plays a cup animation,
 * with chance m_cupAnimRandom, or waits a random eating time and then plays an eat animation. When
 * eating stops, the object is hidden and taken from the NPC, then shown again after
 * m_respawnObjectTime and handed back to m_bringer. Give events from m_eventSystem are held until
 * the podium has an active NPC and are then passed to it. Rabbid-tagged colliders entering or
 * leaving the trigger disable or re-enable m_disableWhenActive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class POI_Podium : NPC_PointOfInterest
{
	public TeleportWaypoint m_disableWhenActive;

	public POI_BringObject m_bringer;

	public Stadium m_stadium;

	public float m_maxTimeLookMedal;

	public float m_cupAnimRandom;

	[System.NonSerialized]
	public NPC_PointOfInterest m_nextPOI;

	[SerializeField]
	[HideInInspector]
	private int m_eatAnimHash;

	[SerializeField]
	[HideInInspector]
	private int m_cupAnimHash;

	[HideInInspector]
	[SerializeField]
	private int m_eatStopHash;

	[SerializeField]
	[HideInInspector]
	private int m_cupStopHash;

	[SerializeField]
	[HideInInspector]
	private GameplayEventSystem m_eventSystem;

	private GiveEvent m_giveEvent;

	public float m_minTimeEat = 5f;

	public float m_maxTimeEat = 15f;

	public float m_respawnObjectTime = 5f;

	[System.NonSerialized]
	public bool m_canEat = true;

	private NPC_Controller m_npc;

	private Coroutine m_coroutine;

	/// <summary>
	/// Holds the owner NPCs of all POI_Podium instances. Destroying any one podium empties the list
	/// for all of them.
	/// </summary>
	private static List<NPC_Controller> s_podiumRabbids = new List<NPC_Controller>(3);

	private void OnDestroy()
	{
		s_podiumRabbids.Clear();
	}

	/// <summary>
	/// Accepts an NPC only if the base check passes and the NPC is either this podium's owner, or
	/// the podium has no owner and the NPC does not own another podium.
	/// </summary>
	protected override bool MatchNPC(NPC_Controller _controller)
	{
		if (base.MatchNPC(_controller))
		{
			if (!(m_npc == _controller))
			{
				return m_npc == null && !s_podiumRabbids.Contains(_controller);
			}
			return true;
		}
		return false;
	}

	protected override void Start()
	{
		base.Start();
		m_eventSystem.RegisterListener<GiveEvent>(OnGiveEvent);
		// The look target is kept when the NPC leaves; ResetLookTarget clears it later, once the
		// NPC has moved away.
		mb_resetLookAtTargetOnExit = false;
	}

	protected override void OnActivate()
	{
		m_npcController.m_blackboard.SetValue("LookAtTarget", m_lookAtTarget);
		if (m_npc == null)
		{
			// The first NPC to activate becomes the owner. Nothing in this class clears m_npc, so
			// MatchNPC keeps rejecting every other NPC after that.
			m_npc = m_npcController;
			s_podiumRabbids.Add(m_npcController);
		}
		if (m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject") != null)
		{
			m_npcController.m_blackboard.SetValue("LookAtTarget", null);
			// For example, with m_cupAnimRandom at 0.3 about three arrivals in ten play the cup
			// animation, and the rest take the timed eating path.
			if (Random.Range(0f, 1f) < m_cupAnimRandom)
			{
				m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
				m_npcController.m_animator.CrossFade(m_cupAnimHash, 0.1f);
			}
			else
			{
				if (m_coroutine != null)
				{
					StopCoroutine(m_coroutine);
				}
				m_coroutine = StartCoroutine(ObjectCarriedCoroutine(Random.Range(m_minTimeEat, m_maxTimeEat)));
			}
		}
	}

	protected override void OnDeactivate()
	{
		// The NPC is kept in a local and written back after base.OnDeactivate, so that OnAnimEvent
		// and WaitForRabbidOnGive can still reach it after deactivation.
		NPC_Controller npcController = m_npcController;
		StartCoroutine(ResetLookTarget(npcController));
		if (m_nextPOI)
		{
			m_nextPOI.TryReservation(npcController);
		}
		base.OnDeactivate();
		if (m_coroutine != null)
		{
			StopCoroutine(m_coroutine);
		}
		m_npcController = npcController;
	}

	private IEnumerator ResetLookTarget(NPC_Controller _npc)
	{
		// Over ten frames, clears the NPC's look target on any frame where it is more than about
		// 0.45 units away (squared distance above 0.2). If the NPC stays close, the target is
		// kept.
		for (int i = 0; i < 10; i++)
		{
			yield return null;
			float distSqr = (transform.position - _npc.m_transform.position).sqrMagnitude;
			if (distSqr > 0.2f)
			{
				_npc.m_blackboard.SetValue("LookAtTarget", null);
			}
		}
	}

	private IEnumerator ObjectCarriedCoroutine(float _eatTimer)
	{
		float timer = 0f;
		while (timer < _eatTimer)
		{
			yield return null;
			timer += Time.deltaTime;
		}
		GameObject carriedObj = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
		if (carriedObj)
		{
			m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
			m_npcController.m_animator.Play(m_eatAnimHash);
		}
	}

	protected override bool IsComplete()
	{
		Transform targetObj = m_npcController.m_blackboard.GetValue<Transform>("TargetObject");
		GameObject carriedObj = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
		// The POI is complete when the NPC has a target but carries nothing, when the POI is
		// disabled and the NPC has neither, or when its carried object was stolen.
		if (targetObj && !carriedObj)
		{
			return true;
		}
		if (!mb_enabled && !carriedObj && !targetObj)
		{
			return true;
		}
		if (m_npcController.m_blackboard.GetValue<bool>("CarriedObjectStolen"))
		{
			return true;
		}
		return false;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Rabbid") && m_disableWhenActive != null)
		{
			m_disableWhenActive.Disable();
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Rabbid") && m_disableWhenActive != null)
		{
			m_disableWhenActive.Enable();
		}
	}

	private void OnAnimEvent(GameplayEvent _evt)
	{
		AnimEvent animEvent = (AnimEvent)_evt;
		if (animEvent.m_eventHash == m_eatStopHash)
		{
			GameObject carriedObj = m_npcController.m_blackboard.GetValue<GameObject>("CarriedObject");
			if (carriedObj)
			{
				// The respawn coroutine runs on this podium rather than on the NPC, so it goes on
				// after the carried object is removed.
				StartCoroutine(RespawnObject(carriedObj.transform, m_respawnObjectTime));
			}
			if (m_npcController)
			{
				m_npcController.RemoveCarriedObject(false);
				m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);
			}
		}
		else if (animEvent.m_eventHash == m_cupStopHash)
		{
			if (m_npcController)
			{
				m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);
			}
			if (m_coroutine != null)
			{
				StopCoroutine(m_coroutine);
			}
			// When the cup animation ends, the NPC moves on to the timed eating path with a fresh
			// random wait.
			m_coroutine = StartCoroutine(ObjectCarriedCoroutine(Random.Range(m_minTimeEat, m_maxTimeEat)));
		}
	}

	private void OnGiveEvent(GameplayEvent _event)
	{
		m_giveEvent = _event as GiveEvent;
		StartCoroutine(WaitForRabbidOnGive());
	}

	private IEnumerator RespawnObject(Transform _obj, float delay)
	{
		_obj.gameObject.SetActive(false);
		yield return Yielders.Get(delay);
		_obj.gameObject.SetActive(true);
		// The object is unparented before it is returned to the bringer, so it no longer follows
		// whatever held it.
		_obj.parent = null;
		m_bringer.AddBringableObj(_obj);
	}

	private IEnumerator WaitForRabbidOnGive()
	{
		// Waits until the podium has an NPC and is active. If the give event times out first, the
		// event is dropped.
		while (m_npcController == null || !mb_active)
		{
			if (m_giveEvent.mb_timeOut)
			{
				yield break;
			}
			yield return null;
		}
		m_npcController.SendEvent(m_giveEvent);
	}
}
