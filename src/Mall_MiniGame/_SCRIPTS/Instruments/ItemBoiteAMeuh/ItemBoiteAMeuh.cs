/*
 * Plays a moo when the item is tipped over and a breath when it is turned upright again,
 * alternating so each needs the other in between. Start converts both angle limits to cosines, and
 * Update compares them with the dot product of the item's up axis against world down or up. Grab
 * events switch between grab and drop clips on a legacy Animation, or fire triggers on an Animator
 * if there is no Animation. A nonzero autoRotate spins the item continuously and makes its
 * Rigidbody kinematic.
 */
using UnityEngine;

public class ItemBoiteAMeuh : ItemMusic
{
	#region EXPOSED VARIABLES
	[WwiseID]
	public string wwiseIdBreath;
	#endregion

	#region 
	/// <summary>
	/// Angles in degrees from fully upside down (moo) and fully upright (breath); Start turns them
	/// into cosines.
	/// </summary>
	public float angleDegresPlay = 85f;
	public float angleDegresBreath = 25f;

	private float angleCosinusPlay;
	private float angleCosinusBreath;

	/// <summary>
	/// Rotation speed in degrees per second on each axis; any nonzero value enables auto mode.
	/// </summary>
	public Vector3 autoRotate;
	private bool modeAuto;

	/// <summary>
	/// Alternates the two checks: true waits for the moo tilt, false waits for the breath tilt.
	/// </summary>
	private bool canMeuh = true;

	/// <summary>
	/// Gates idle variants; cleared while held or after a moo, set again on drop.
	/// </summary>
	bool m_animIdleLoop = false;

	float m_lastVariantTime = 0;

	public AnimationClip m_animTurn;
	public AnimationClip m_animIdle;
    public AnimationClip m_animGrab;
    public AnimationClip m_animGrabStart;
	public AnimationClip m_animDrop;

	public AnimationClip m_animIdleVar1;
	public AnimationClip m_animIdleVar2;

	private float m_nextVariantDelay = 5f;

	/// <summary>
	/// Hashes are computed in the editor by OnValidate and serialized, and only when an Animator is
	/// present.
	/// </summary>
	[SerializeField, HideInInspector]
	private int m_animTurnHash;
	AnimationState m_animationStateIdle = null;

	[SerializeField, HideInInspector]
	private Animator m_animator;
	[SerializeField, HideInInspector]
	private Animation m_animation;

	[SerializeField]
	private string m_paramGrab;
	[SerializeField]
	private string m_paramDrop;
	[SerializeField, HideInInspector]
	private int PARAM_grab = 0;
	[SerializeField, HideInInspector]
	private int PARAM_drop = 0;

    #endregion

    void Start()
	{
		angleCosinusPlay = Mathf.Cos(angleDegresPlay * Mathf.Deg2Rad);
		angleCosinusBreath = Mathf.Cos(angleDegresBreath * Mathf.Deg2Rad);

		if (autoRotate.magnitude > 0f)
		{
			modeAuto = true;
			Rigidbody body = GetComponent<Rigidbody>();
			if (body != null)
			{
				// Kinematic so the spin driven by Update is not disturbed by physics.
				body.isKinematic = true;
			}
		}

		m_animIdleLoop = true;

		if (m_animation)
		{
			m_animationStateIdle = m_animation[m_animIdle.name];
		}

        RegisterListener<GrabEvent>(OnGrabEvent);
    }

    public void OnGrabEvent(GameplayEvent _event)
    {
        GrabEvent grabEvent = (GrabEvent)_event;
        m_userIsPlayer = grabEvent.m_sender == GVRHalfHand.Instance.gameObject;
        if (grabEvent.m_take)
		{
			m_grabbed = true;

			// The legacy Animation takes priority; the Animator trigger is used only when there is
			// no Animation.
			if (m_animation)
			{
				m_animIdleLoop = false;
				m_animation.clip = m_animGrabStart;
				m_animation.Play();
				m_animation.PlayQueued(m_animGrab.name);
			}
			else if (m_animator)
			{
				m_animator.SetTrigger(PARAM_grab);
			}
		}
		else
		{
			m_grabbed = false;

			if (m_animation)
			{
				m_animation.clip = m_animDrop;
				m_animation.Play();
				m_animation.PlayQueued(m_animIdle.name);
				
				m_animIdleLoop = true;
			}
			else if (m_animator)
			{
				m_animator.SetTrigger(PARAM_drop);
			}
		}
	}

	void OnValidate()
	{
		m_animation = GetComponent<Animation>();
		m_animator = GetComponent<Animator>();
		if (m_animator)
		{
			m_animTurnHash = Animator.StringToHash(m_animTurn.name);
			PARAM_grab = Animator.StringToHash(m_paramGrab);
			PARAM_drop = Animator.StringToHash(m_paramDrop);
		}
	}

	void Update()
	{
		if (modeAuto)
		{
			transform.Rotate(new Vector3(autoRotate.x, autoRotate.y, autoRotate.z) * Time.deltaTime);
		}

		if (canMeuh)
		{
			// With the default 85 degrees the cosine is about 0.087, so the moo fires once the up
			// axis points even slightly below horizontal.
			float dot = Vector3.Dot(transform.up, Vector3.down);
			if (dot > angleCosinusPlay)
			{
				Meuuuh();
			}
		}
		else
		{
			float dot = Vector3.Dot(transform.up, Vector3.up);
			// With the default 25 degrees the cosine is about 0.906, so the item must come back
			// within 25 degrees of upright to breathe and re-arm.
			if (dot > angleCosinusBreath)
			{
				Breath();
			}
		}

		if(m_animIdleLoop && m_animationStateIdle && m_animationStateIdle.normalizedTime > 0)
		{
			m_lastVariantTime += Time.deltaTime;

			// The first variant comes after 5 seconds; each later one after a random 8 to 12
			// seconds.
			if(m_lastVariantTime > m_nextVariantDelay)
			{
				m_nextVariantDelay = Random.Range(8f, 12f);
				m_lastVariantTime = 0;

				if (Random.Range(0f, 100f) < 50f)
				{
					m_animation.clip = m_animIdleVar1;
				}
				else
				{
					m_animation.clip = m_animIdleVar2;
				}

				m_animation.Play();
				// The returned state belongs to the queued idle clip, so further checks follow
				// that clip.
				m_animationStateIdle = m_animation.CrossFadeQueued(m_animIdle.name, 0.1f);
			}
		}
	}

	void Breath()
	{
		if (wwiseIdBreath.Length > 0)
		{
			AkSoundEngine.PostEvent(wwiseIdBreath, gameObject);
		}
		// Re-arms the moo.
		canMeuh = true;
	}

	void Meuuuh()
	{
		if (m_animation)
		{
			m_animIdleLoop = false;
			m_animation.clip = m_animTurn;
			m_animation.Play();
			m_animation.PlayQueued(m_animGrab.name);
		}
		else if (m_animator)
		{
			m_animator.Play(m_animTurnHash);
		}

		Play();

		// Organic events are sent only when the player is the one holding the item.
		if (m_userIsPlayer)
		{
			OrganicSoundEvent organicSoundEvent = new OrganicSoundEvent(m_instrumentId);

			EventManager.Instance.SendEvent(organicSoundEvent);
			if (!m_grabbed)
			{
				OrganicTHrownItemPlayNote organicTHrownItemPlayNote = new OrganicTHrownItemPlayNote(m_instrumentId);
				EventManager.Instance.SendEvent(organicTHrownItemPlayNote);
			}
		}

		canMeuh = false;
	}
}
