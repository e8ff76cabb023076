/*
 * Tips a target 90 degrees about its local x axis over m_rotationTime when it is hit. After a
 * random 2 to 10 s it swings 90 degrees back the other way. Hits during that reset swing are
 * ignored.
 */
using System.Collections;
using UnityEngine;

public class PlungerTarget : GameplayEventSystem
{
	public float m_rotationTime = 0.15f;

	float m_resetDelta;
	float m_hitDelta;
	float m_initAngle;
	public bool mb_hit = false;

	void Start()
	{
		RegisterListener(typeof(HitEvent), OnTargetHit);
	}

	void Update()
	{
		if (m_hitDelta > 0 || m_resetDelta > 0)
		{
			float destAngle = m_hitDelta > 0 ? (m_initAngle - 90) : (m_initAngle + 90);
			float deltaTime = m_hitDelta > 0 ? m_hitDelta : m_resetDelta;
			// Example: m_rotationTime 0.15 and m_hitDelta 0.075 give a fraction of 0.5, so the
			// angle is m_initAngle - 45.
			float hitAngle = Mathf.Lerp(m_initAngle, destAngle, 1f - (deltaTime / m_rotationTime));
			transform.localRotation = Quaternion.Euler(hitAngle, transform.localRotation.eulerAngles.y, transform.localRotation.eulerAngles.z);
		}

		m_hitDelta = Mathf.Max(m_hitDelta - Time.deltaTime, 0f);
		m_resetDelta = Mathf.Max(m_resetDelta - Time.deltaTime, 0f);
	}

	IEnumerator ResetTarget()
	{
		yield return Yielders.Get(Random.Range(2f, 10f));
		
		if (mb_hit)
		{
			mb_hit = false;
			m_resetDelta = m_rotationTime;
			m_initAngle = transform.localRotation.eulerAngles.x;
		}
	}

	public void OnTargetHit(GameplayEvent _event)
	{
		if (mb_hit == false && m_resetDelta <= 0)
		{
			mb_hit = true;
			m_hitDelta = m_rotationTime;
			m_initAngle = transform.localRotation.eulerAngles.x;

			StartCoroutine(ResetTarget());
		}
	}
}
