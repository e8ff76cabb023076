/*
 * Makes a thrown toy glide like a frisbee and sends the waiting NPC after it. While the player
 * holds it, the waiter point is placed in front of the player, but only if the NPC is more than 2
 * units away. On release, UpdateVelocity reshapes the throw. Repath steers the NPC toward the toy
 * every 0.2 seconds until a timeout or a grab by something other than the player stops all
 * coroutines. Impact sounds on default-layer hits play at most once every three frames.
 */
using System.Collections;
using UnityEngine;

public class POI_Toy_Frisbee : Toy_POI_WithWaiter
{
	public AnimationCurve m_impulseByForce;

	public float m_gravity = 8f;

	public float m_angularVelocity = 10f;

	public float m_curveAmount = 1f / 100f;

	public float m_minLaunchingForce;

	[WwiseID]
	public string m_impactSfx;

	public string m_teaseAnim = "RBD_Toys_Fribee_Tease_Obj";

	private bool mb_inHand;

	private Vector3 m_direction;

	private Coroutine m_throwCoroutine;

	private int m_lastFrame;

	public override void UpdateToy(bool _taken, bool _grabbedByPlayer)
	{
		base.UpdateToy(_taken, _grabbedByPlayer);
		if (!_grabbedByPlayer)
		{
			if (_taken)
			{
				StopAllCoroutines();
				m_rigidBody.velocity = Constant.Vector3.zero;
				m_rigidBody.angularVelocity = Constant.Vector3.zero;
				m_waitPOI.mb_enabled = false;
			}
			return;
		}
		if (_taken)
		{
			m_waitPOI.mb_enabled = true;
			Transform player = GVRHalfHand.Instance.transform.parent;
			// A squared distance of 4 is a distance of 2. A closer NPC stays where it is and does
			// not walk to the waiter point.
			if ((m_npc.m_transform.position - player.position).sqrMagnitude > 4f)
			{
				AIUtils.ComputeValidDestination(player.position + player.forward, out var _destination, 2f);
				m_waitPOI.transform.position = _destination;
				m_waitPOI.transform.LookAt(player.position);
				m_waitPOI.mb_moveToPOI = true;
			}
			else
			{
				m_waitPOI.mb_moveToPOI = false;
			}
		}
		else
		{
			DisableWaitPOI();
			if (m_throwCoroutine != null)
			{
				StopCoroutine(m_throwCoroutine);
			}
			m_throwCoroutine = StartCoroutine(UpdateVelocity());
			StartCoroutine(Repath());
			m_waitPOI.mb_enabled = false;
			m_waitPOI.mb_moveToPOI = false;
		}
	}

	protected override void OnTimeOut()
	{
		mb_enabled = false;
		StopAllCoroutines();
	}

	private void OnCollisionEnter(Collision _coll)
	{
		if (_coll.gameObject.layer == (int)Constant.Layer.Default && Time.frameCount > m_lastFrame + 2)
		{
			AkSoundEngine.PostEvent(m_impactSfx, gameObject);
			m_lastFrame = Time.frameCount;
		}
	}

	private IEnumerator Repath()
	{
		while (true)
		{
			yield return Yielders.Get(0.2f);
			if (m_npcController)
			{
				Vector3 _targetPos = transform.position;
				if (AIUtils.ComputeValidDestination(_targetPos, out _targetPos, m_maxSampleDistance))
				{
					m_npcController.SetDestination(_targetPos, transform.position);
				}
			}
		}
	}

	private IEnumerator UpdateVelocity()
	{
		m_direction = m_rigidBody.velocity;
		float initYVelocity = m_direction.y;
		m_direction.y = 0f;
		float launchingForce = Mathf.Abs(m_direction.magnitude);
		m_direction.Normalize();
		// If the horizontal throw speed is below m_minLaunchingForce, normal physics takes over:
		// no spin, impulse or lift is added.
		if (!(launchingForce < m_minLaunchingForce))
		{
			Vector3 angVelocity = m_rigidBody.angularVelocity;
			// A Y spin between -1 and 1 is raised to plus or minus m_angularVelocity, keeping its
			// sign, and zero counts as negative. With the default of 10, a spin of 0.3 becomes 10
			// and 0 becomes -10. Faster spins are left as they are.
			if (angVelocity.y > 0f && angVelocity.y < 1f)
			{
				angVelocity.y = m_angularVelocity;
			}
			else if (angVelocity.y <= 0f && angVelocity.y > -1f)
			{
				angVelocity.y = 0f - m_angularVelocity;
			}
			m_rigidBody.angularVelocity = angVelocity;
			m_rigidBody.velocity = Constant.Vector3.zero;
			// Velocity is zeroed and the impulse is added a frame later. The flight speed
			// therefore comes only from m_impulseByForce, evaluated at the horizontal throw speed.
			yield return null;
			m_rigidBody.AddForce(m_direction * m_impulseByForce.Evaluate(launchingForce), ForceMode.Impulse);
			// Each frame the disc is awake, upright and above y 0, it gets an upward force. This
			// works against the rigidbody gravity that release switched on.
			while (!m_rigidBody.IsSleeping() && transform.up.y > 0f && transform.position.y > 0f)
			{
				yield return null;
				m_rigidBody.AddForce(Constant.Vector3.up * m_gravity);
			}
			Vector3 pos = transform.position;
			if (pos.y < 0f)
			{
				pos.y = 0.1f;
				transform.position = pos;
			}
			m_rigidBody.velocity = Constant.Vector3.zero;
			m_rigidBody.angularVelocity = Constant.Vector3.zero;
		}
	}
}
