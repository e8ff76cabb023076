/*
 * Drives a flying plunger. Update aims it along its velocity and raycasts ahead from m_jointPos,
 * and OnCollisionEnter backs this up with averaged contact points; both feed ProcessCollision,
 * which acts once per flight. ProcessCollision broadcasts a HitEvent, forwards it to the target's
 * GameplayEventSystem, and pushes the target's rigidbody. It sticks the plunger only within
 * m_maxSnapAngle and only when the target is not a rabbid, toy, tool or inventory UI. Reset
 * prepares the plunger for another shot.
 */
using UnityEngine;

public class PlungerBehavior : MonoBehaviour
{
	[SerializeField, HideInInspector] private Rigidbody m_rigidbody;

	public Transform m_jointPos;
	public LayerMask m_stickIgnoreLayer;
	[WwiseID]
	public string wwiseIdPlug;
	[WwiseID]
	public string wwiseIdHit;
	[WwiseID]
	public string wwiseIdMallHit;

	private bool m_hasCollided;

	public float m_maxSnapAngle = 60.0f;

	/// <summary>
	/// Sentinel value, so Reset can still record the scale if it runs before Start.
	/// </summary>
	private Vector3 m_localScale = Constant.Vector3.invalid;

	private float m_collisionValidDot = -0.17364818f;

	private bool m_dynamicMode = true;

	void Start()
	{
		m_localScale = transform.localScale;
	}

	public void Reset()
	{
		m_hasCollided = false;
		transform.parent = null;

		if (m_localScale.Equals(Constant.Vector3.invalid))
			m_localScale = transform.localScale;

		transform.localScale = m_localScale;

		m_rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		m_dynamicMode = true;
	}

	void Update()
	{
		if (m_hasCollided == false)
		{
			if (m_rigidbody.velocity.sqrMagnitude > 0.01f)
			{
				Vector3 direction = m_rigidbody.velocity;
				direction.Normalize();
				transform.forward = direction;
			}

			Ray ray = new Ray(m_jointPos.position, transform.forward);
			RaycastHit hit;
			// Looks one fixed step ahead: at 20 m/s with a fixedDeltaTime of 0.02 the ray is 0.4 m
			// long.
			if (Physics.Raycast(ray, out hit, m_rigidbody.velocity.magnitude * Time.fixedDeltaTime, ~m_stickIgnoreLayer.value))
			{
				if (hit.collider.isTrigger == false)
				{
					ProcessCollision(hit.collider.gameObject, hit.point, hit.normal);
				}
			}
		}
	}

	void ProcessCollision(GameObject _hitObject, Vector3 _hitPos, Vector3 _hitNormal)
	{
		if (m_hasCollided)
			return;

		float dotAngle = Vector3.Dot(_hitNormal, transform.forward);
		// A normal opposite to forward gives a dot near -1 and passes; a side-on normal gives 0,
		// which is above the threshold, so the hit is ignored.
		if (dotAngle > m_collisionValidDot)		// ignore collision coming from the back of the object
			return;

		m_hasCollided = true;
		
		bool isStickTarget = AIUtils.IsRabbid(_hitObject);
		bool isToy = AIUtils.IsToy(_hitObject);
		bool isTool = _hitObject.CompareTag("DoNotPlug") || AIUtils.IsTool(_hitObject);
		bool isIUI = AIUtils.IsInventoryUI(_hitObject);
		
		HitEvent hitEvt = new HitEvent(_hitPos, transform.forward, HitEvent.HitType.Plunger);
		hitEvt.m_hitObject = _hitObject;
		hitEvt.m_sender = gameObject;
		SceneController.Instance.SendEvent(hitEvt);
		
		GameplayEventSystem gpe = _hitObject.GetComponent<GameplayEventSystem>();
		if (gpe)
		{
			gpe.SendEvent<HitEvent>(hitEvt);
		}
		
		Rigidbody body = _hitObject.GetComponent<Rigidbody>();
		if (body)
		{
			Vector3 shockForce = m_rigidbody.velocity;
			// Scales velocity by half its magnitude: a velocity of (0,0,4) gives a force of
			// (0,0,8).
			shockForce *= shockForce.magnitude / 2;
			body.AddForceAtPosition(shockForce, _hitPos);
		}
		
		//adding azimuth tolerance
		float deltaAngle = Vector3.Angle(transform.forward, -_hitNormal);
		bool azimuthCheck = deltaAngle <= m_maxSnapAngle;


		if (!isStickTarget && !isToy && !isTool && !isIUI && azimuthCheck)
		{

            MallMiniGame.Ingredient targetIngredient;
			// A hit on a child of an object named "Colliders", whose parent has an Ingredient with
			// no npcController, also calls TakeHit on that ingredient.
			if (_hitObject.transform.parent != null && _hitObject.transform.parent.name == "Colliders" && MallMiniGame.StaticMethods.HasComponent<MallMiniGame.Ingredient>(_hitObject.transform.parent.parent.gameObject, out targetIngredient) && targetIngredient.npcController == null)
			{
				targetIngredient.TakeHit(m_rigidbody.velocity.normalized);
			}

			m_rigidbody.detectCollisions = false;
			m_rigidbody.isKinematic = true;

			// Orientation is set first, so the joint-to-root offset is measured in the new pose
			// and the joint lands on the hit point.
			transform.forward = -_hitNormal;
			transform.position = _hitPos + (transform.position - m_jointPos.position);

            transform.parent = _hitObject.transform;

			if (wwiseIdPlug.Length > 0)
				AkSoundEngine.PostEvent(wwiseIdPlug, gameObject);
		}
        else if (MallMiniGame.Mall.Instance != null && isStickTarget == true)
        {
            if (wwiseIdMallHit.Length > 0)
                AkSoundEngine.PostEvent(wwiseIdMallHit, gameObject);
        }
        else if (wwiseIdHit.Length > 0)
			AkSoundEngine.PostEvent(wwiseIdHit, gameObject);
	}

	void OnCollisionEnter(Collision col)
	{
		// This sound plays on every collision, including ones after the plunger has stuck.
		if (wwiseIdHit.Length > 0)
			AkSoundEngine.PostEvent(wwiseIdHit, gameObject);

		if (!m_hasCollided)
		{
			Vector3 hitPos = Constant.Vector3.zero;
			Vector3 hitNormal = Constant.Vector3.zero;
			for (int i = 0; i < col.contacts.Length; i++)
			{
				hitPos += col.contacts[i].point;
				hitNormal += col.contacts[i].normal;
			}
			hitPos /= col.contacts.Length;
			hitNormal /= col.contacts.Length;

			ProcessCollision(col.collider.gameObject, hitPos, hitNormal);
		}

		// Only the first collision since Reset schedules the switch to Continuous detection.
		if (m_dynamicMode)
			StartCoroutine(DisableDynamic());
	}

	System.Collections.IEnumerator DisableDynamic()
	{
		m_dynamicMode = false;
		yield return null;		// a little latency to allow to sink into the object
		m_rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
	}
}
