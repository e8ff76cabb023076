using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//
// Objects left in the level for the rabbids to bring to the player (the code dropped by a despawned rabbid,
// the food eaten at the podium once it is back). An empty-handed rabbid that activates this point gets the
// nearest of them as its "TargetObject"; once it holds it, it brings it to the player. An object that
// someone takes meanwhile is no longer waiting; one that the rabbid failed to grab waits for the next one.
//
public class POI_BringObject : NPC_PointOfInterest
{
	private List<Transform> m_bringableObjs = new List<Transform>();
	private HashSet<Transform> m_heldObjs = new HashSet<Transform>();

	protected override void Start()
	{
		base.Start();
		EventManager.Instance.RegisterListener<GrabEvent>(OnGrabBroadcast);
	}

	private void OnDestroy()
	{
		EventManager.Instance.UnregisterListener<GrabEvent>(OnGrabBroadcast);
	}

	public void AddBringableObj(Transform _obj)
	{
		m_heldObjs.Remove(_obj);
		if (!m_bringableObjs.Contains(_obj))
			m_bringableObjs.Add(_obj);
	}

	protected override bool IsAvailable()
	{
		return base.IsAvailable() && m_bringableObjs.Count > 0;
	}

	protected override bool MatchNPC(NPC_Controller _controller)
	{
		return base.MatchNPC(_controller) && _controller.m_blackboard.GetValue<GameObject>("CarriedObject") == null;
	}

	protected override void OnActivate()
	{
		base.OnActivate();

		Transform obj = null;
		float minSqrDist = float.MaxValue;
		for (int i = 0; i < m_bringableObjs.Count; ++i)
		{
			float sqrDist = (m_bringableObjs[i].position - m_npcController.m_transform.position).sqrMagnitude;
			if (sqrDist < minSqrDist)
			{
				minSqrDist = sqrDist;
				obj = m_bringableObjs[i];
			}
		}
		m_bringableObjs.Remove(obj);

		m_npcController.m_blackboard.SetValue("TargetObject", obj);
		StartCoroutine(BringToPlayer(m_npcController, obj));
		mb_complete = true;
	}

	private IEnumerator BringToPlayer(NPC_Controller _npc, Transform _obj)
	{
		// the target stays set until the rabbid holds the object or gives up
		while (_npc.m_blackboard.GetValue<Transform>("TargetObject") == _obj)
		{
			yield return null;
		}

		if (_npc.m_blackboard.GetValue<GameObject>("CarriedObject") == _obj.gameObject)
			_npc.BringObjectToPlayer();
		else if (!m_heldObjs.Contains(_obj))
			AddBringableObj(_obj);
	}

	private void OnGrabBroadcast(GameplayEvent _event)
	{
		GrabEvent grab = (GrabEvent)_event;
		if (grab.m_grabbedObj == null)
			return;

		Transform obj = grab.m_grabbedObj.transform;
		if (grab.m_take)
		{
			m_heldObjs.Add(obj);
			m_bringableObjs.Remove(obj);
		}
		else
		{
			m_heldObjs.Remove(obj);
		}
	}
}
