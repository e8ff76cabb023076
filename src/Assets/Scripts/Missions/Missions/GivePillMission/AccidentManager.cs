using UnityEngine;
using System.Collections;

public class AccidentManager : MonoBehaviour
{
	public Animation m_accidentAnim;

	[WwiseID]
	public string m_swirlSound;

	public Animation m_giftAnim;
	bool m_giftSpawned;

	[WwiseID]
	public string m_bigAccident;

	[WwiseID]
	public string m_smallAccident;

	[WwiseID]
	public string m_giftReboundSound;

	[WwiseID]
	public string m_giftSound;

	public Animation m_giftIdleAnim;
	public Rigidbody m_giftRigidBody;

	public float m_soundMinTriggerHeight;

	/// <summary>
	/// Starting at -10 keeps the 10-second cooldown from blocking an accident at scene start.
	/// </summary>
	float m_lastAccidentTime = -10;

	void OnTriggerEnter(Collider other)
	{
		// Only interactive-layer objects react, and the gift itself is ignored.
		if (other.gameObject.layer != (int)Constant.Layer.Interactive
			|| other.gameObject.tag == "Gift")
			return;

		Rigidbody physics = other.GetComponent<Rigidbody>();

		// ( Attention le son de l'anim est en sync avec les movements;
		//		donc pas besoin de tester si l'animation Accident
		//		est jouée ou pas: la condition déclenchante du son est la même)

		// Si l'objet tombe mais est assez haut pour ne pas déclencher le GrandAccident...
		if (other.transform.position.y > m_soundMinTriggerHeight)
		{
			// Above the height only a sound plays. Objects under 1.1 mass also vanish, while
			// heavier ones stay.
			if (physics.mass < 1.1f)
			{
				AkSoundEngine.PostEvent(m_smallAccident, gameObject);
				other.gameObject.SetActive(false);
			}
			else
			{
				AkSoundEngine.PostEvent(m_bigAccident, gameObject);
			}
		}
		else // (...sinon déclenche vraiment le Accident (sauf si il est pas assez lourd: <= 1.6)
			if (!m_accidentAnim.isPlaying
				&& Time.time - m_lastAccidentTime > 10
				&& physics.mass > 1.6f)
		{
			other.gameObject.SetActive(false);
			m_lastAccidentTime = Time.time;

			// Swirl
			AkSoundEngine.PostEvent(m_swirlSound, gameObject);
            m_accidentAnim.Play();

			// The gift spawns at most once per component and only if it has not been picked yet.
			if (!SaveData.IsGiftPicked(Levels.Office) && !m_giftSpawned)
			{
				m_giftAnim.Play();

				StartCoroutine(PlayGiftSound());
				m_giftSpawned = true;
			}
		}
	}

	IEnumerator PlayGiftSound()
	{
		// The three waits add up to about 3.05 s before the gift gets gravity.
		yield return Yielders.Get(2.6167f);
		AkSoundEngine.PostEvent(m_giftReboundSound, gameObject);

		yield return Yielders.Get(0.28330016f);
		AkSoundEngine.PostEvent(m_giftReboundSound, gameObject);

		// Yield Length of Gift Animation
		yield return Yielders.Get(0.14999986f);
		AkSoundEngine.PostEvent(m_giftSound, gameObject);

		// GIFT After Activate Collider
		m_giftIdleAnim.enabled = true;
		m_giftRigidBody.useGravity = true;
		// Zeroing velocities makes the gift start falling from rest.
		m_giftRigidBody.velocity = Constant.Vector3.zero;
		m_giftRigidBody.angularVelocity = Constant.Vector3.zero;
	}
}
