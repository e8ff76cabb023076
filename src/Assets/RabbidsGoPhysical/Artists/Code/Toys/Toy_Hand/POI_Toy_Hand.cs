/*
 * Lets a held hand toy slap the NPC standing in front of the player. Grabbing widens the NPC's
 * capsule, swaps colliders, listens for the NPC's animation markers and starts two coroutines: one
 * frees the body from kinematic a frame later, the other pins the NPC to the waiter point and
 * bends the toy's root bone. A contact counts as a hit only when the hand is fast enough and the
 * last hit animation has sent a marker. Slow contacts instead bend the toy against the NPC.
 * Release restores the capsule and colliders and stops listening.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class POI_Toy_Hand : Toy_POI_WithWaiter
{
	[HideInInspector]
	public int m_hitAnimID;

	[HideInInspector]
	public int m_hitAnimMirrorID;

	[HideInInspector]
	public int m_laughParamID;

	public Transform m_rootBone;

	public Transform m_fingersBone;

	public CapsuleCollider m_rabbidCollider;

	public BoxCollider m_idleCollider;

	public BoxCollider m_grabbedCollider;

	[HideInInspector]
	public int m_hitStopMRKHash;

	[HideInInspector]
	public int m_hitInterMRKHash;

	public float m_minHitSpeed = 1f;

	public float m_hitCooldown = 0.4f;

	public int m_count;

	public AnimationCurve m_hitSpeedByTime;

	public float m_distanceFromPlayer = 0.925f;

	/// <summary>
	/// Starts true, so the first hit needs no marker. Each hit clears it until the hit stop or hit
	/// inter marker arrives.
	/// </summary>
	private bool m_mrkReceived = true;

	private bool m_mrkStopReceived;

	private bool m_handActive;

	/// <summary>
	/// False while the toy rests against the NPC after a slow contact. In that state
	/// UpdateLazyMovement tilts the root bone toward m_hitPos.
	/// </summary>
	private bool m_flexible;

	private Vector3 m_hitPos;

	private bool m_hitRight;

	private float m_rabbidRadius;

	private float m_rabbidheight;

	private void OnAnimEvent(GameplayEvent _event)
	{
		AnimEvent animEvent = (AnimEvent)_event;
		if (animEvent.m_eventHash == m_hitStopMRKHash || animEvent.m_eventHash == m_hitInterMRKHash)
		{
			m_mrkReceived = true;
		}
	}

	private void OnCollisionExit(Collision _coll)
	{
		m_flexible = true;
	}

	private void OnCollisionEnter(Collision _coll)
	{
		if (!m_mrkReceived || !m_handActive)
		{
			return;
		}
		NPC_Controller rabbid = _coll.gameObject.GetComponent<NPC_Controller>();
		if (!rabbid)
		{
			return;
		}
		m_hitRight = false;
		if (_coll.contacts.Length > 0)
		{
			Vector3 hitDir = _coll.contacts[0].point - rabbid.transform.position;
			hitDir.y = 0f;
			hitDir.Normalize();
			// The contact point is compared with the NPC's position on the ground plane. A
			// positive dot with the NPC's left axis sets m_hitRight, which selects the mirrored
			// hit animation.
			float dot = Vector3.Dot(hitDir, -rabbid.transform.right);
			m_hitRight = dot > 0f;
		}
		m_hitSpeedByTime.AddKey(Time.time, GVRHalfHand.Instance.Speed.sqrMagnitude);
		// The speed is squared, so m_minHitSpeed 4 means 2 units per second. A hand moving at 1.5
		// gives 2.25, which only presses the toy against the NPC.
		if (GVRHalfHand.Instance.Speed.sqrMagnitude < m_minHitSpeed)
		{
			m_flexible = false;
			if (_coll.contacts.Length > 0)
			{
				m_hitPos = _coll.contacts[0].point;
			}
			else
			{
				// A zero hit point means no bend is applied in UpdateLazyMovement.
				m_hitPos = Constant.Vector3.zero;
			}
		}
		else
		{
			m_flexible = true;
			m_mrkReceived = false;
			m_mrkStopReceived = false;
			rabbid.StopMoving();
			if (m_hitRight)
			{
				rabbid.m_animator.Play(m_hitAnimMirrorID, 0, 0f);
			}
			else
			{
				rabbid.m_animator.Play(m_hitAnimID, 0, 0f);
			}
			rabbid.m_animator.SetTrigger(m_laughParamID);
		}
	}

	public override void UpdateToy(bool _taken, bool _grabbedByPlayer)
	{
		base.UpdateToy(_taken, _grabbedByPlayer);
		if (!_grabbedByPlayer)
		{
			if (_taken)
			{
				m_waitPOI.mb_enabled = false;
			}
			return;
		}
		if (_taken)
		{
			// The NPC's capsule size is saved before enlarging it, so that release can put it
			// back.
			m_rabbidRadius = m_rabbidCollider.radius;
			m_rabbidheight = m_rabbidCollider.height;
			m_rabbidCollider.radius = 0.5f;
			m_rabbidCollider.height = 1.85f;
			m_handActive = true;
			m_waitPOI.mb_enabled = true;
			m_idleCollider.enabled = false;
			m_grabbedCollider.enabled = true;
			m_npc.RegisterListener<AnimEvent>(OnAnimEvent);
			m_mrkReceived = true;
			m_mrkStopReceived = false;
			Transform player = GVRHalfHand.Instance.transform.parent;
			m_waitPOI.transform.position = player.position + player.forward * m_distanceFromPlayer;
			m_waitPOI.transform.LookAt(player.position);
			StartCoroutine(ResetKinematic());
			StartCoroutine(UpdateLazyMovement());
		}
		else
		{
			m_rabbidCollider.radius = m_rabbidRadius;
			m_rabbidCollider.height = m_rabbidheight;
			DisableWaitPOI();
			m_idleCollider.enabled = true;
			m_grabbedCollider.enabled = false;
			m_handActive = false;
			m_npc.UnregisterListener<AnimEvent>(OnAnimEvent);
		}
	}

	protected override void OnTimeOut()
	{
		m_waitPOI.mb_enabled = false;
	}

	private IEnumerator UpdateLazyMovement()
	{
		while (m_handActive)
		{
			if (m_waitPOI.IsActive() && m_npc.m_transform.position != m_waitPOI.transform.position)
			{
				m_npc.m_navMeshAgent.Warp(m_waitPOI.transform.position);
			}
			yield return null;
			if (m_flexible)
			{
				m_rootBone.localRotation = Quaternion.identity;
			}
			else if (m_hitPos != Constant.Vector3.zero)
			{
				Vector3 up = transform.up;
				up.y = 0f;
				Vector3 hitDir = m_hitPos - transform.position;
				hitDir.y = 0f;
				// The tilt is the ground-plane angle between the toy's up axis and the hit point,
				// negated when m_hitRight is false. An angle of 30 on that side gives Euler(-30,
				// 0, 0).
				float angle = Vector3.Angle(up, hitDir);
				if (!m_hitRight)
				{
					angle *= -1f;
				}
				m_rootBone.localRotation = Quaternion.Euler(angle, 0f, 0f);
			}
		}
	}

	private IEnumerator ResetKinematic()
	{
		yield return null;
		m_rigidBody.isKinematic = false;
	}
}
