using UnityEngine;
using System;
using System.Collections;

//
// Exit point: the rabbid that reaches it leaves the level (its object is deactivated), after OnDespawn has
// let the level take what it carries. With mb_respawn it comes back m_respawnDelay seconds later at the
// level's respawn point (SceneController.m_SpawnerList[0], or where it left if the level has none).
//
public class POI_Despawn : NPC_PointOfInterest
{
	public bool mb_respawn = true;
	public float m_respawnDelay = 5f;

	public event Action<NPC_Controller> OnDespawn;

	// The rabbid is removed on the update after its activation, outside of its behaviour tree tick
	protected override void UpdateActive()
	{
		if (!mb_complete)
		{
			Despawn(m_npcController);
		}
		base.UpdateActive();
	}

	private void Despawn(NPC_Controller _npc)
	{
		if (OnDespawn != null)
			OnDespawn(_npc);

		_npc.StopMoving();
		_npc.gameObject.SetActive(false);
		mb_complete = true;

		if (mb_respawn)
			StartCoroutine(Respawn(_npc));
	}

	private IEnumerator Respawn(NPC_Controller _npc)
	{
		yield return Yielders.Get(m_respawnDelay);

		Transform npcTransform = _npc.transform;
		if (SceneController.Instance.m_SpawnerList.Count > 0)
		{
			Transform spawner = SceneController.Instance.m_SpawnerList[0];
			npcTransform.position = spawner.position;
			npcTransform.rotation = spawner.rotation;
		}
		_npc.gameObject.SetActive(true);
		_npc.m_navMeshAgent.Warp(npcTransform.position);
	}
}
