/*
 * Handles a collectible gift for one level. The gift stays active only while it is unpicked and
 * either the world is saved or the level is BatCave. On Awake it listens for grabs and, once per
 * level per session, plays a teaser video or a tutorial. When the player's hand grabs it, the pick
 * is recorded in static fields and SaveData, a GiftEvent is broadcast, and two coroutines run side
 * by side. PlayFX plays the effects, and MoveInFrontOfPlayer floats the gift toward the player;
 * whichever finishes first deactivates the object.
 */
using System.Collections;
using UnityEngine;

public class GPE_Gift : GameplayEventSystem
{
	private const float c_teaserTutoDelay = 1f;

	public Levels m_levelOfTheGift;

	[Header("____AUDIO____")]
	public tutorialID m_teaserGiftTutoID;
	public tutorialID m_pickedGiftTutoID;
	[HideInInspector] public uint m_fxWwiseID;

	[Header("____VIDEO____")]
	public GameObject m_videoPlayer;
	public string m_teaserGift_videoUrl;
	public string m_teaserGift_audioTrack;
	[HideInInspector] public uint m_teaserGift_audioWWiseEventID;

	[Header("____ANIM____")]
	public Animation m_animation;
	public Material m_fxMaterial;
	public Renderer m_renderer;
	public float m_fxAnimDelay;
	public AnimationClip m_fxAnim;
	public ParticleSystem m_fx;
	public AnimationCurve m_moveInFrontCurve;
	public AnimationCurve m_rotationCurve;
	public AnimationCurve m_scaleCurve;
	public AnimationCurve m_yTranslationCurve;

	static public bool		s_giftPicked = false;
	static public bool		s_giftJustEnabled = false;
	/// <summary>
	/// Indexed by (int)Levels and shared by every gift, so each level's reminder plays once per
	/// session; the first Awake allocates it.
	/// </summary>
	static public bool[]	s_giftReminderPlayed = null;

	public  float	m_animDuration = 1.5f;
	public  float	m_inFrontHeight = 0.9f;
	public  float	m_inFrontDist = 0.5f;
	public  float	m_inFrontPercent = 0.6f;

	private Quaternion m_initRotation;

	/// <summary>
	/// Levels.Count stands for "no gift picked yet".
	/// </summary>
	static public Levels	s_levelGiftPicked = Levels.Count;

	static public bool CanActivateGift(Levels _giftLevel)
	{
		if (SaveData.IsGiftPicked(_giftLevel))
			return false;

		if (SaveData.IsWorldSaved() == true)
			return true;

		if (_giftLevel == Levels.BatCave)
			return true;
		return false;
	}

	IEnumerator TutoPlayGiftTeaserVideo()
	{
		yield return Yielders.Get(2f);
		yield return AIUtils.PlayVideo(m_teaserGift_audioWWiseEventID, m_videoPlayer, m_teaserGift_videoUrl);
	}

	protected override void Awake()
	{
		base.Awake();
		m_initRotation = transform.rotation;

		if (s_giftReminderPlayed == null)
		{
			s_giftReminderPlayed = new bool[(int)Levels.Count];
		}

		if (GPE_Gift.CanActivateGift(m_levelOfTheGift) == false)
		{
			this.gameObject.SetActive(false);
			return;
		}

		RegisterListener<GrabEvent>(OnGrab);

		// Reaching here means the gift is unpicked; the reminder also needs a saved world, so a
		// BatCave gift in an unsaved world accepts grabs but plays no teaser.
		if (SaveData.IsGiftPicked(m_levelOfTheGift) == false && SaveData.IsWorldSaved() == true && s_giftReminderPlayed[(int)m_levelOfTheGift] == false)
		{
			s_giftReminderPlayed[(int)m_levelOfTheGift] = true;
			
			// A nonzero Wwise event id selects the video; the tutorial is only the fallback.
			if (m_teaserGift_audioWWiseEventID != 0)
			{
				StartCoroutine(TutoPlayGiftTeaserVideo());
			}
			else if (m_teaserGiftTutoID != tutorialID.tutoNone)
			{
				TutorialManager.Instance.PlayTutorial(m_teaserGiftTutoID, c_teaserTutoDelay);
			}

		}
	}

	void OnEnable ()
	{
		if (CanActivateGift(m_levelOfTheGift) == false)
		{
			gameObject.SetActive(false);
		}
	}

	void OnGrab(GameplayEvent _event)
	{
		GrabEvent ge = _event as GrabEvent;

		// Only a grab sent by the player's hand picks the gift; other senders just stop or resume
		// the animation through m_take.
		if (_event.m_sender == GVRHalfHand.Instance.gameObject)
		{
			// Unregistering first keeps a later grab from repeating the pick.
			UnregisterListener<GrabEvent>(OnGrab);

			if (m_pickedGiftTutoID != tutorialID.tutoNone)
			{
				TutorialManager.Instance.PlayTutorial(m_pickedGiftTutoID);
			}

			s_giftPicked = true;
			s_levelGiftPicked = m_levelOfTheGift;
			if (m_fxWwiseID != 0)
				AkSoundEngine.PostEvent(m_fxWwiseID, gameObject);
			SaveData.SetGiftPicked(m_levelOfTheGift);			
			GiftEvent giftEvt = new GiftEvent(gameObject);
			EventManager.Instance.SendEvent(giftEvt);
			StartCoroutine(MoveInFrontOfPlayer(m_animDuration));
		}
		else
		{
			m_animation.enabled = !ge.m_take;
		}
	}

	IEnumerator PlayFX()
	{
		yield return Yielders.Get(m_fxAnimDelay);
		
		m_renderer.material = m_fxMaterial;
		m_fx.Play();
		m_animation.Play(m_fxAnim.name);
		
		yield return Yielders.Get(m_animDuration);

		gameObject.SetActive(false);
	}

	IEnumerator MoveInFrontOfPlayer(float _duration)
	{
		// The one-frame wait lets the grab that called OnGrab finish before the hand is made to
		// drop the gift.
		yield return null;
		GVRHalfHand.Instance.DropObject(gameObject);

		gameObject.layer = (int)Constant.Layer.Default;

		Rigidbody body = GetComponent<Rigidbody>();
		if (body)
		{
			body.isKinematic = true;
		}
		if (AIUtils.IsChameleon(GVRHalfHand.Instance.m_grabbedObject) == true)
		{
			yield return Yielders.Get(0.7f);

			GrabEvent grabEvt = new GrabEvent(gameObject, gameObject, true);
			EventManager.Instance.SendEvent(grabEvt);
			yield return null;
		}

		yield return null;

		StartCoroutine(PlayFX());

		float timer = 0f;
		Transform tr = transform;
		// Restoring the Awake rotation gives the rotation curve a fixed starting pose.
		tr.rotation = m_initRotation;
		Vector3 startPos = tr.position;
		Transform playerPos = GVRHalfHand.Instance.transform.parent;
		// Example with defaults: gift at (0,1,2) and the player parent at the origin facing +z
		// give endPos (0,0,0.5). Lerp at 0.6 gives (0,0.4,1.1), and y then becomes 0.9.
		Vector3 endPos = playerPos.position + playerPos.forward * m_inFrontDist;
		Vector3 targetDest = Vector3.Lerp(startPos, endPos, m_inFrontPercent);
		targetDest.y = playerPos.position.y + m_inFrontHeight;

		Vector3 startScale = tr.localScale;
		while(timer < _duration)
		{
			yield return null;

			timer += Time.deltaTime;
			float percent = timer / _duration;

			// Position is set absolutely each frame, so the Translate below offsets only this
			// frame and never accumulates. Rotate does accumulate, so the rotation curve acts as a
			// per-frame yaw step in degrees.
			tr.position = Vector3.Lerp(startPos, targetDest, m_moveInFrontCurve.Evaluate(percent));
			tr.localScale = startScale * m_scaleCurve.Evaluate(percent);
			tr.Rotate(0, m_rotationCurve.Evaluate(percent), 0, Space.World);
			tr.Translate(0, m_yTranslationCurve.Evaluate(percent), 0, Space.World);
		}

		gameObject.SetActive(false);
	}
}
