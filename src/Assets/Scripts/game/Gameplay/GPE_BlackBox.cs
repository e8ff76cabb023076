/*
 * Makes a grabbable item react to GrabEvent. A grab by the GVRHalfHand instance stops listening,
 * stops the idle animation, posts the Wwise event when its ID is nonzero, and runs a coroutine
 * that drops the item, flies it in front of the player along the curves, then deactivates it and
 * sets m_animationEnded. A grab by anything else only pauses the animation for six seconds.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class GPE_BlackBox : GameplayEventSystem
{
	public Animation m_animation;
	public Collider m_collider;
	public Rigidbody m_rigidBody;
	public ParticleSystem m_fx;
	public Material m_fxMaterial;
	public Renderer m_renderer;
	public AnimationClip m_fxAnim;
	[HideInInspector]
	public uint m_fxWwiseID;
	public AnimationCurve m_moveInFrontCurve;
	public AnimationCurve m_rotationCurve;
	public AnimationCurve m_scaleCurve;
	public AnimationCurve m_yTranslationCurve;
	[System.NonSerialized]
	public bool m_animationEnded;

	/// <summary>
	/// Captured in Start and restored before the flight, so the rotation curve spins from the
	/// item's starting orientation.
	/// </summary>
	private Quaternion m_initRotation;

	public float m_animDuration = 1.5f;
	public float m_inFrontHeight = 0.9f;
	public float m_inFrontDist = 0.5f;
	/// <summary>
	/// Fraction of the way from the start position toward the point in front of the player used as
	/// the flight target.
	/// </summary>
	public float m_inFrontPercent = 0.6f;

	void Start()
	{
		this.RegisterListener<GrabEvent>(new UnityAction<GameplayEvent>(OnGrab));
		m_initRotation = transform.rotation;
	}

	void OnGrab(GameplayEvent _event)
	{
		if (_event.m_sender == GVRHalfHand.Instance.gameObject)
		{
			this.UnregisterListener<GrabEvent>(new UnityAction<GameplayEvent>(OnGrab));
			m_animation.Stop();
			if (m_fxWwiseID != 0u)
				AkSoundEngine.PostEvent(m_fxWwiseID, gameObject);
			StartCoroutine(MoveInFrontOfPlayer(m_animDuration));
		}
		else
		{
			m_animation.Stop();
			// The listener stays registered, so every such grab starts another restart coroutine.
			StartCoroutine(RestartAnimation(6f));
		}
	}

	IEnumerator PlayFX()
	{
		// Counted from when MoveInFrontOfPlayer starts it, so it runs alongside the flight.
		yield return Yielders.Get(2.2f);
		m_renderer.material = m_fxMaterial;
		m_fx.Play();
		m_animation.Play(m_fxAnim.name);
	}

	IEnumerator MoveInFrontOfPlayer(float _duration)
	{
		// Waits one frame before dropping the item from the hand.
		yield return null;
		GVRHalfHand.Instance.DropObject(gameObject);
		gameObject.layer = (int)Constant.Layer.Default;
		if (m_rigidBody)
			m_rigidBody.isKinematic = true;

		// The chameleon check happens after the drop; a match waits 0.7 seconds and sends a
		// GrabEvent built from this object.
		if (AIUtils.IsChameleon(GVRHalfHand.Instance.m_grabbedObject))
		{
			yield return Yielders.Get(0.7f);
			GrabEvent gEvent = new GrabEvent(gameObject, gameObject, true);
			EventManager.Instance.SendEvent(gEvent);
			yield return null;
		}

		StartCoroutine(PlayFX());

		float timer = 0f;
		Transform tr = transform;
		tr.rotation = m_initRotation;
		Vector3 startPos = tr.position;
		Transform playerPos = GVRHalfHand.Instance.transform.parent;
		Vector3 endPos = playerPos.position + playerPos.forward * m_inFrontDist;
		Vector3 targetDest = Vector3.Lerp(startPos, endPos, m_inFrontPercent);
		// With the item at (0,0,2), the player at the origin facing +z and the default values,
		// endPos is (0,0,0.5), the lerp at 0.6 gives (0,0,1.1), and y is set to 0.9.
		targetDest.y = playerPos.position.y + m_inFrontHeight;
		Vector3 startScale = tr.localScale;

		while (timer < _duration)
		{
			yield return null;
			timer += Time.deltaTime;
			// On the last frame percent can go slightly above 1, for example 1.51 / 1.5.
			float percent = timer / _duration;
			tr.position = Vector3.Lerp(startPos, targetDest, m_moveInFrontCurve.Evaluate(percent));
			tr.localScale = startScale * m_scaleCurve.Evaluate(percent);
			// Position and scale are set absolutely each frame, but the rotation curve's value is
			// added to the current rotation, so the spin accumulates over frames; the Y
			// translation is only an offset on the position just set.
			tr.Rotate(0f, m_rotationCurve.Evaluate(percent), 0f, Space.World);
			tr.Translate(0f, m_yTranslationCurve.Evaluate(percent), 0f, Space.World);
		}

		gameObject.SetActive(false);
		m_animationEnded = true;
	}

	IEnumerator RestartAnimation(float _duration)
	{
		yield return Yielders.Get(_duration);
		m_animation.Play();
	}
}
