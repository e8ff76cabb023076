/*
 * Base for toys that act as points of interest. Start records the spawn position, puts the active
 * material into the slot renderer's second material and subscribes to respawns. UpdateToy pauses
 * the idle rotator and gravity while the toy is taken, and arms a timeout on release. Update then
 * calls OnTimeOut once, after the respawner's timer passes m_timeOut. A respawn also calls
 * OnTimeOut and stops the body.
 */
using UnityEngine;

public abstract class Toy_POI : NPC_PointOfInterest
{
	public Rigidbody m_rigidBody;

	public UnityStandardAssets.Utility.AutoMoveAndRotate m_rotator;

	public Renderer m_slot;

	public Material m_activeMaterial;

	public float m_timeOut = 8f;

	protected Vector3 m_startPos;

	public ToyRespawn m_respawner;

	protected bool m_checkTimeOut;

	protected override void Start()
	{
		base.Start();
		m_startPos = transform.position;
		Material[] materials = m_slot.materials;
		materials[1] = m_activeMaterial;
		m_slot.materials = materials;
		m_respawner.OnRespawn += OnRespawnEvent;
	}

	protected virtual void OnTimeOut()
	{
	}

	protected void OnRespawnEvent()
	{
		OnTimeOut();
		m_rotator.enabled = true;
		m_rigidBody.velocity = Constant.Vector3.zero;
		m_rigidBody.angularVelocity = Constant.Vector3.zero;
	}

	public virtual void UpdateToy(bool _taken, bool _grabbedByPlayer)
	{
		if (_taken)
		{
			m_checkTimeOut = false;
			m_rotator.enabled = false;
			m_rigidBody.useGravity = false;
		}
		else
		{
			m_checkTimeOut = true;
			m_rigidBody.useGravity = true;
		}
	}

	protected override void Update()
	{
		base.Update();
		if (m_checkTimeOut && m_respawner.m_respawnTimer > m_timeOut)
		{
			m_checkTimeOut = false;
			OnTimeOut();
		}
	}
}
