/*
 * Moves an object back and forth along a local-space velocity, reversing every m_duration seconds,
 * optionally spins it, and can turn it partly toward the main camera with per-axis weights.
 */
using UnityEngine;

public class PatrollingObject : MonoBehaviour
{
	public bool m_facePlayer = false;
	public Vector3 m_facingWeightAngles = Constant.Vector3.one;
	public Vector3 m_linearVelocity;
	public Vector3 m_angularVelocity;
	public float m_duration = 5;

	float m_curDuration;
	Vector3 m_defaultForward;
	Vector3 m_defaultUp;
	Vector3 m_defaultRight;
	bool mb_forward = true;

	void Start()
	{
		m_curDuration = m_duration;
		m_defaultForward = transform.forward;
		m_defaultUp = transform.up;
		m_defaultRight = transform.right;
	}

	void Update()
	{
		// Converted every frame, so a rotating object changes its travel direction as it turns.
		Vector3 worldLinearVelocity = transform.TransformDirection(m_linearVelocity);

		Vector3 pos = transform.position;

		if (mb_forward)
		{
			pos += worldLinearVelocity * Time.deltaTime;
		}
		else
		{
			pos -= worldLinearVelocity * Time.deltaTime;
		}

		transform.position = pos;

		if (m_angularVelocity.sqrMagnitude > 0.01f)
		{
			Quaternion rot = transform.rotation;
			AIUtils.ApplyAngularVelocity(ref rot, m_angularVelocity, Time.deltaTime);
			transform.rotation = rot;
		}

		// With m_duration 5 the object moves forward for 5 s, then backward for 5 s, and repeats.
		m_curDuration = Mathf.Max(m_curDuration - Time.deltaTime, 0f);
		if(m_curDuration <= 0.0f)
		{
			m_curDuration = m_duration;
			mb_forward = !mb_forward;
		}

		if (m_facePlayer)
		{
			Vector3 direction = Camera.main.transform.position - pos;
			Vector3 newForward = m_defaultForward;

			Quaternion defaultRotation = Quaternion.LookRotation(m_defaultForward);
			Quaternion newRotation = Quaternion.LookRotation(direction);
			Quaternion focusingRotation = newRotation * Quaternion.Inverse(defaultRotation);
			Vector3 focusingAngles = focusingRotation.eulerAngles;
			// DeltaAngle maps Euler angles to signed values, e.g. 350 becomes -10, so the weights
			// scale the shorter turn.
			focusingAngles = new Vector3(Mathf.DeltaAngle(0f, focusingAngles.x), Mathf.DeltaAngle(0f, focusingAngles.y), Mathf.DeltaAngle(0f, focusingAngles.z));
			
			// Each signed angle times its weight is applied about the axes captured in Start;
			// weights of (0,1,0) turn only in yaw.
			newForward = Quaternion.AngleAxis(focusingAngles.x * m_facingWeightAngles.x, m_defaultRight) * newForward;
			newForward = Quaternion.AngleAxis(focusingAngles.y * m_facingWeightAngles.y, m_defaultUp) * newForward;
			newForward = Quaternion.AngleAxis(focusingAngles.z * m_facingWeightAngles.z, m_defaultForward) * newForward;
			
			transform.forward = newForward;
		}
	}
}
