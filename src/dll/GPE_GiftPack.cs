/*
 * Unpacks a gift that has been picked but not yet unpacked; in any other state Awake deactivates
 * it. While it waits, it spins slowly. The first grab or hit marks it unpacked and starts three
 * concurrent coroutines: a delayed sound, a move-and-shrink, and an effect sequence. The move
 * coroutine drops the pack from the hand and returns it to its Awake position while curves spin
 * and scale it. The effect coroutine swaps the material, plays particles, grows the toy in, then
 * deactivates the pack.
 */
using System.Collections;
using UnityEngine;

public class GPE_GiftPack : GameplayEventSystem
{
	public Levels	m_levelOfTheGift;
	public Toy_POI	m_toy;

	[Header("____AUDIO____")]
	[HideInInspector] public uint m_fxWwiseID;
	public float m_soundDelay;

	[Header("____ANIM____")]
	public Material m_fxMaterial;
	public Renderer m_renderer;
	public float m_fxAnimDelay;
	public ParticleSystem m_fx;
	public AnimationCurve m_rotationCurve;
	public AnimationCurve m_scaleCurve;
	public AnimationCurve m_scaleToyCurve;

	private Vector3 m_startPos;
	private Transform m_transform;

	public float m_animDuration = 1.5f;
	public float m_spawnToyDelay = 1.5f;
	public float m_toyAppearDuration = 0.25f;

	protected override void Awake()
	{
		base.Awake();

		m_transform = transform;

		// Captured before any movement; both ResetPos and the snap in MoveInFrontOfPlayer return
		// the pack here.
		m_startPos = m_transform.position;

		if (SaveData.IsGiftPicked(m_levelOfTheGift) == false || SaveData.IsGiftUnpacked(m_levelOfTheGift) == true)
		{
			this.gameObject.SetActive(false);
			return;
		}

		RegisterListener<GrabEvent>(OnInteract);
		RegisterListener<HitEvent>(OnInteract);
	}

	void OnInteract(GameplayEvent _event)
	{
		SaveData.SetGiftUnpacked(m_levelOfTheGift);
		UnregisterListener<GrabEvent>(OnInteract);
		UnregisterListener<HitEvent>(OnInteract);

		GrabEvent ge = _event as GrabEvent;

		// True when the hand grabbed it while holding a chameleon, or when a rabbid sent the
		// event; then the pack glides back instead of snapping.
		bool changeStartPos = ((ge != null) && (_event.m_sender == GVRHalfHand.Instance.gameObject && AIUtils.IsChameleon(GVRHalfHand.Instance.m_grabbedObject))) || AIUtils.IsRabbid(_event.m_sender);

		StartCoroutine(PlaySound());
		StartCoroutine(MoveInFrontOfPlayer(m_animDuration, changeStartPos));
		StartCoroutine(FXAnimCor());
	}

	void Update()
	{
		// Idle spin of 10 degrees per second about world up.
		m_transform.Rotate(0f, 10f * Time.deltaTime, 0f, Space.World);
	}

	IEnumerator PlaySound()
	{
		yield return Yielders.Get(m_soundDelay);
		AkSoundEngine.PostEvent(m_fxWwiseID, this.gameObject);
	}

	IEnumerator FXAnimCor()
	{
		yield return Yielders.Get(m_fxAnimDelay);
		m_renderer.material = m_fxMaterial;
		m_fx.Play();

		yield return Yielders.Get(m_spawnToyDelay);
		m_toy.gameObject.SetActive(true);

		float timer = 0f;
		float duration = m_toyAppearDuration;

		// The toy stays kinematic while growing so physics cannot move it, then regains dynamics
		// at full scale.
		m_toy.m_rigidBody.isKinematic = true;
		while(timer < duration)
		{
			m_toy.transform.localScale = Vector3.one * m_scaleToyCurve.Evaluate(timer / duration);
			yield return null;
			timer += Time.deltaTime;
		}
		m_toy.transform.localScale = Vector3.one;
		m_toy.m_rigidBody.isKinematic = false;

		gameObject.SetActive(false);
	}

	IEnumerator MoveInFrontOfPlayer(float _duration, bool _needResetPos)
	{
		yield return null;
		GVRHalfHand.Instance.DropObject(gameObject);

		gameObject.layer = (int)Constant.Layer.Default;

		Rigidbody body = GetComponent<Rigidbody>();
		if (body)
		{
			body.isKinematic = true;
		}

		GrabEvent grabEvt = new GrabEvent(gameObject, gameObject, true);
		EventManager.Instance.SendEvent(grabEvt);

		if (_needResetPos == true)
		{
			StartCoroutine(ResetPos());
		}
		else
		{
			m_transform.position = m_startPos;
		}

		yield return null;

		float timer = 0f;

		Vector3 startScale = m_transform.localScale;
		while(timer < _duration)
		{
			yield return null;

			timer += Time.deltaTime;
			float percent = timer / _duration;

			m_transform.localScale = startScale * m_scaleCurve.Evaluate(percent);
			m_transform.Rotate(0, m_rotationCurve.Evaluate(percent), 0, Space.World);
		}

		// Ends at zero scale, so the pack stays invisible until FXAnimCor deactivates it.
		m_transform.localScale = Constant.Vector3.zero;
	}

	IEnumerator ResetPos()
	{
		Vector3 initPos = m_transform.position;
		Vector3 targetRotEuler = m_transform.rotation.eulerAngles;
		targetRotEuler.x = 0f;
		targetRotEuler.z = 0f;
		targetRotEuler.y += 15f;
		Quaternion targetRot = Quaternion.Euler(targetRotEuler);
		Quaternion initRot = m_transform.rotation;

		// Eight frames at fractions 0, 0.125 up to 0.875; the line after the loop lands exactly on
		// m_startPos. The rotation stops 0.875 of the way to a pose with pitch and roll cleared
		// and yaw 15 degrees further.
		for(int i = 0; i < 8; i++)
		{
			m_transform.position = Vector3.Lerp(initPos, m_startPos, (float)i / 8f);
			m_transform.rotation = Quaternion.Lerp(initRot, targetRot, (float)i / 8f);
			yield return null;
		}

		m_transform.position = m_startPos;
	}
}
