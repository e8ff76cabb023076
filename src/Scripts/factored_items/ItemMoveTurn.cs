/*
 * Lets a held instrument be played by twisting the controller. While it is grabbed, LateUpdate
 * turns the gyro's x/y motion into a spin of m_headRotate about its local z axis. While it spins,
 * updatePlaySound plays the note and turn animation at random intervals. It drives a legacy
 * Animation when OnValidate finds one, else the Animator. When it is not held, idle variants play
 * every 8 to 12 seconds.
 */
using System;
using UnityEngine;

public class ItemMoveTurn : ItemMusic
{
	public Transform m_headRotate;

	private Vector3 m_gyroOld;

	private Quaternion m_headrotation;

	[WwiseID]
	public string wwiseIdGeneric;

	private bool m_acceptRotation;

	private float m_timeRotate;

	public GameObject m_turnFX;

	public GameObject m_grabFX;

	private Quaternion m_angularSpeed = Constant.Quaternion.identity;

	public float m_rotationSpeed = 30f;

	public float m_rotationAcceleration = 1.5f;

	private float m_yellDelai = 0.5f;

	private float m_nextVariantDelay = 5f;

	public AnimationClip m_animIdle;

	public AnimationClip m_animGrab;

	public AnimationClip m_animTurn;

	public AnimationClip m_animBack;

	public AnimationClip m_animGrabStart;

	public AnimationClip m_animIdleVar1;

	public AnimationClip m_animIdleVar2;

	private float m_lastVariantTime;

	private AnimationState m_animationStateIdle;

	[HideInInspector]
	[SerializeField]
	private int m_animIdleHash;

	[HideInInspector]
	[SerializeField]
	private int m_animGrabHash;

	[HideInInspector]
	[SerializeField]
	private int m_animTurnHash;

	[HideInInspector]
	[SerializeField]
	private int m_animBackHash;

	[HideInInspector]
	[SerializeField]
	private Animator m_animator;

	[HideInInspector]
	[SerializeField]
	private Animation m_animation;

	private bool m_firstNotePlayed;

	private float m_slowDownTimer;

	private void Start()
	{
		RegisterListener<GrabEvent>(OnGrabEvent);
		if (m_animation)
		{
			m_animationStateIdle = m_animation[m_animIdle.name];
		}
		m_slowDownTimer = 0f;
	}

	private void OnValidate()
	{
		m_animator = GetComponent<Animator>();
		m_animation = GetComponent<Animation>();
	}

	public void OnGrabEvent(GameplayEvent _event)
	{
		GrabEvent grabEvent = (GrabEvent)_event;
		// Set on every grab or release from whether the sender is the player's hand; PlaySound
		// broadcasts notes only when it is.
		m_userIsPlayer = grabEvent.m_sender == GVRHalfHand.Instance.gameObject;
		if (grabEvent.m_take)
		{
			OnGrab();
		}
		else
		{
			OnDrop();
		}
	}

	private void OnGrab()
	{
		m_acceptRotation = true;
		m_firstNotePlayed = false;
		// Each grab restarts the spin from identity and lets the first note play again.
		m_headrotation = Constant.Quaternion.identity;
		if (m_animation)
		{
			m_animation.clip = m_animGrabStart;
			m_animation.Play();
			m_animation.PlayQueued(m_animGrab.name);
		}
		else
		{
			m_animator.Play(m_animGrabHash);
		}
	}

	private void OnDrop()
	{
		m_acceptRotation = false;
		if (m_animation)
		{
			m_animation.clip = m_animBack;
			m_animation.Play();
			m_animation.PlayQueued(m_animIdle.name);
		}
		else
		{
			m_animator.Play(m_animBackHash);
		}
	}

	private void LateUpdate()
	{
		if (m_acceptRotation)
		{
			Vector3 gyro = GvrController.Gyro;
			// Only x and y rates count; a rate vector shorter than about 0.32 (squared 0.1) counts
			// as still.
			gyro.z = 0f;
			Vector3 eulerAngles;
			if (gyro.sqrMagnitude > 0.1f)
			{
				eulerAngles = Quaternion.FromToRotation(m_gyroOld, gyro).eulerAngles;
				float direction = 1f;
				// A z angle above 180 degrees means the turn from last frame's rate to this one is
				// negative, so the spin reverses.
				if (eulerAngles.z > 180f)
				{
					direction = -1f;
				}
				Quaternion targetSpeed = Quaternion.Euler(new Vector3(0f, 0f, direction * m_rotationSpeed));
				m_angularSpeed = Quaternion.Lerp(m_angularSpeed, targetSpeed, m_rotationAcceleration * Time.deltaTime);
				m_slowDownTimer = 0f;
			}
			else
			{
				m_slowDownTimer += Time.deltaTime;
				// Without motion the spin decays toward none, and after half a second of stillness
				// the grab animation restarts on every following frame.
				m_angularSpeed = Quaternion.Lerp(m_angularSpeed, Constant.Quaternion.identity, 5f * Time.deltaTime);
				if (m_slowDownTimer > 0.5f)
				{
					if (m_animation)
					{
						m_animation.Play(m_animGrab.name);
					}
					else
					{
						m_animator.Play(m_animGrabHash);
					}
				}
			}
			m_gyroOld = gyro;
			// Applied once per LateUpdate, so at full speed the head turns m_rotationSpeed degrees
			// each frame.
			m_headrotation *= m_angularSpeed;
			updatePlaySound();
			m_headRotate.localRotation = m_headrotation;
			m_headrotation = m_headRotate.localRotation;
		}
		else if (m_animationStateIdle && m_animationStateIdle.normalizedTime > 0f)
		{
			m_lastVariantTime += Time.deltaTime;
			if (m_lastVariantTime > m_nextVariantDelay)
			{
				m_nextVariantDelay = UnityEngine.Random.Range(8f, 12f);
				m_lastVariantTime = 0f;
				if (UnityEngine.Random.Range(0f, 100f) < 50f)
				{
					m_animation.clip = m_animIdleVar1;
				}
				else
				{
					m_animation.clip = m_animIdleVar2;
				}
				m_animation.Play();
				// CrossFadeQueued returns the queued idle state, which becomes the one watched
				// next.
				m_animationStateIdle = m_animation.CrossFadeQueued(m_animIdle.name, 0.1f);
			}
		}
	}

	private void updatePlaySound()
	{
		// The spin counts as moving when any component is more than 0.01 from the identity (0, 0,
		// 0, 1).
		if (Mathf.Abs(m_angularSpeed.x) > 0.01f || Mathf.Abs(m_angularSpeed.y) > 0.01f || Mathf.Abs(m_angularSpeed.z) > 0.01f || Mathf.Abs(m_angularSpeed.w - 1f) > 0.01f)
		{
			m_timeRotate += Time.deltaTime;
			if (m_timeRotate > m_yellDelai)
			{
				if (m_animation)
				{
					m_animation.clip = m_animTurn;
					m_animation.Play();
				}
				else
				{
					m_animator.Play(m_animTurnHash);
				}
				PlaySound();
				m_timeRotate = 0f;
				// The first sound comes after 0.5 s of turning, then every 0.3 to 1 s.
				m_yellDelai = UnityEngine.Random.Range(0.3f, 1f);
			}
		}
		else
		{
			m_timeRotate = 0f;
			// Stopping lets the next spin open with the real note again.
			m_firstNotePlayed = false;
		}
	}

	private void PlaySound()
	{
		// The first sound of a spin plays the note; later ones post the generic Wwise event when
		// its id is non-empty.
		if (!m_firstNotePlayed)
		{
			Play();
			m_firstNotePlayed = true;
			if (m_userIsPlayer)
			{
				OrganicSoundEvent evt = new OrganicSoundEvent(m_instrumentId);
				EventManager.Instance.SendEvent(evt);
				if (!m_acceptRotation)
				{
					OrganicTHrownItemPlayNote thrownEvent = new OrganicTHrownItemPlayNote(m_instrumentId);
					EventManager.Instance.SendEvent(thrownEvent);
				}
			}
		}
		else if (wwiseIdGeneric.Length > 0)
		{
			AkSoundEngine.PostEvent(wwiseIdGeneric, gameObject);
		}
	}
}
