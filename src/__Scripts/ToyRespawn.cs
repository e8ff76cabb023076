/*
 * Returns a toy to its start pose after it is left away from it. While the toy is not grabbed,
 * Update watches its distance from the start position and turns gravity on. After m_repawnDelay
 * seconds, or at once below y = -1 when m_respawnIfUnderGround is set, Update starts the Respawn
 * coroutine. Respawn shrinks the toy over frames, moves it back and grows it again with disappear
 * and appear effects, then raises OnRespawn. Grab state comes from GrabEvents received through
 * EventManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ToyRespawn : MonoBehaviour 
{
	public System.Action OnRespawn;
	private const float			c_blendFrames = 10.0f;
	public float				m_repawnDelay = 3f;
	public float				m_yOffsetAppearFX = -0.2f;
	public float				m_distToRespawn = 0.5f;
	public bool					m_respawnIfUnderGround = false;
	[NonSerialized]
	public float				m_respawnTimer = 0.0f;
	public bool					m_technoFX = false;
	private Transform			m_transform;
	private Vector3				m_initPos;
	private Quaternion			m_initRot;
	private Rigidbody			m_rigidbody;
	private Vector3				m_initScale;
	private bool				m_grabbed = false;
	private bool				m_useGravity = false;
	private GrabEvent			m_respawnGrabEvent = null;
	private bool				m_respawning = false;

	void Start()
	{
		m_transform = transform;
		m_rigidbody = GetComponent<Rigidbody>();
		m_useGravity = m_rigidbody.useGravity;
		m_initPos = m_transform.position;
		m_initRot = m_transform.rotation;
		EventManager.Instance.RegisterListener<GrabEvent>(OnGrab);
	}

	private void OnDestroy()
	{
		EventManager.Instance.UnregisterListener<GrabEvent>(OnGrab);
	}

	void Update () 
	{
		// Comparing squared distances avoids a square root. With the default 0.5, the toy counts
		// as displaced beyond a squared offset of 0.25.
		bool shouldRespawn = (m_transform.position - m_initPos).sqrMagnitude > m_distToRespawn*m_distToRespawn;
		shouldRespawn &= !m_grabbed;

		if (shouldRespawn)
		{
			if(m_respawnTimer == 0)
			{
				m_rigidbody.useGravity = true;
			}
			m_respawnTimer += Time.deltaTime;
			// m_respawning blocks a second coroutine and clears only once the toy is back within
			// range or is grabbed.
			if (!m_respawning && (m_respawnTimer > m_repawnDelay ||
			    (m_respawnIfUnderGround && m_transform.position.y < -1.0f)))
			{
				m_respawnTimer = 0.0f;
				m_respawning = true;
				StartCoroutine(Respawn());
			}
		}
		else
		{
			m_respawnTimer = 0.0f;
			m_respawning = false;
		}
	}

	private void OnGrab(GameplayEvent _event)
	{
		GrabEvent grabEvent = (GrabEvent)_event;
		// Not the same object is holding the grabbed object AND it is us !
		if (grabEvent.m_grabbedObj == gameObject && grabEvent.m_sender != gameObject)
			m_grabbed = grabEvent.m_take;
	}

    // Make the toy appear/disappear over 10 frames
    IEnumerator Respawn()
    {
		m_initScale = m_transform.localScale;

		Vector3 playerDir = (Camera.main.transform.position - m_transform.position).normalized*0.2f;
		playerDir.y = 0.0f;
		if (m_technoFX)
			FXPoolManager.Instance.PlayFX(FXPoolManager.Instance.m_technoDisappearFX, m_transform.position + playerDir);
		else
			FXPoolManager.Instance.PlayFX(FXPoolManager.Instance.m_respawnFX, m_transform.position);

		// The event is built once and reused on later respawns.
		if (m_respawnGrabEvent == null)
			m_respawnGrabEvent = new GrabEvent(gameObject, gameObject, true);
		EventManager.Instance.SendEvent(m_respawnGrabEvent);
		if (!m_respawnIfUnderGround || m_transform.position.y > -1.0f)
		{
			// Eleven frames scale the toy from 10/10 down to 0/10, so i = 5 gives half size. The
			// loop is skipped when an under-ground respawn finds the toy at or below y = -1, so
			// the toy snaps back without shrinking.
			for (float i = c_blendFrames; i >= 0.0f; --i)
			{
				yield return null;
				m_transform.localScale = m_initScale * i / c_blendFrames;
			}
		}

		m_transform.position = m_initPos;
		m_transform.rotation = m_initRot;
		m_rigidbody.useGravity = m_useGravity;
		// Clear possible noise that impact the movement time to time
		m_rigidbody.velocity = Vector3.zero;
		m_rigidbody.angularVelocity = Vector3.zero;

		playerDir = (Camera.main.transform.position - m_transform.position).normalized*0.2f;
		playerDir.y = m_yOffsetAppearFX;
		if (m_technoFX)
			FXPoolManager.Instance.PlayFX(FXPoolManager.Instance.m_technoAppearFX, m_transform.position + playerDir);
		else
			FXPoolManager.Instance.PlayFX(FXPoolManager.Instance.m_respawnFX, m_transform.position + playerDir);

		for (float i = 0.0f; i <= c_blendFrames; ++i)
		{
			yield return null;
			m_transform.localScale = m_initScale * i / c_blendFrames;
		}

		// The pose, gravity and velocities are set again after the grow frames, undoing any motion
		// during them.
		transform.position = m_initPos;
		transform.rotation = m_initRot;
		m_rigidbody.useGravity = m_useGravity;
		// Clear possible noise that impact the movement time to time
		m_rigidbody.velocity = Vector3.zero;
		m_rigidbody.angularVelocity = Vector3.zero;

		if (OnRespawn != null)
			OnRespawn();
    }
}
