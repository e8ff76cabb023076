/*
 * Implements a two-state switch. It toggles on a ToggleEvent, optionally on a plunger HitEvent, or
 * on a VRInteractiveItem click once the remote tool is unlocked and the camera is within
 * m_maxDistance. Toggle is the single path: it stops when CanToggle fails, flips m_on, picks on or
 * off clips, raises OnToggleOn or OnToggleOff, and plays the sound and animations. A switch with a
 * key starts locked until the key enters its trigger, and a nonnegative m_resetTime lets Update
 * turn it back off.
 */
using System;
using UnityEngine;
using VRStandardAssets.Utils;

public class GPE_Switch : GameplayEventSystem
{
	public const float c_playerDistMax = 2f;

	public bool m_on = false;
	public bool m_triggerOnce = false;
	public bool m_interactWithPlunger = false;
	public GameObject m_key;
	public bool m_keyTriggerSwitch = false;

	public tutorialID m_tutoWhenToggledId = tutorialID.tutoNone;

	/// <summary>
	/// Set in Start when a key is assigned; only Unlock clears it.
	/// </summary>
	[NonSerialized]	public bool mb_locked = false;
	private 		bool mb_tutoPlayed = false;
	private			bool mb_triggered = false;

#region Target Animation
	
	[SerializeField, HideInInspector] private VRInteractiveItem m_VRInteractiveItem;
	public Animation m_targetAnimComponent;
	[SerializeField] private AnimationClip m_targetAnimOn;
	[SerializeField] private AnimationClip m_targetAnimOff;

#endregion
	
#region Switch Animation
	
	[SerializeField] private Animation m_animComponent;
	[SerializeField] private AnimationClip m_switchAnimOn;
	[SerializeField] private AnimationClip m_switchAnimOff;
	public Shader		m_highlightShader;
	public Renderer		m_renderer;
	private Shader		m_shader;
	
#endregion
	
#region Sound
	
	[WwiseID]
	public string m_switchSound;

#endregion
	
#region RabbidToy Gameplay
	
	[HideInInspector]
	public int m_rabbidOverrideHashOn  = -1;
	[HideInInspector]
	public int m_rabbidOverrideHashOff = -1;
	
#endregion
	
#region RabbidDance Gameplay Neon Tubes: Stage 1, Zone 3
	public float m_maxDistance = 0f;
#endregion
	
#region Auto switch off
	public float m_resetTime		= -1f;
	private float m_curResetTimer	= -1f;		// internal timer
#endregion	
	
#region Interact with toy, player hand or anything else
	public bool m_interactWithPlayerHand = true;
#endregion

	
	public event Action OnToggleOn;
	public event Action OnToggleOff;

	void Start()
	{
		if (m_key)
		{
			mb_locked = true;
			m_pivot = AIUtils.FindPivotInChildren(transform);
		}
	}

	private Transform m_pivot;

	void OnEnable()
	{
		// OnDisable removes listeners under the same flags, so m_interactWithPlunger and
		// m_interactWithPlayerHand must not change while the switch is enabled.
		RegisterListener<ToggleEvent>(OnToggle);

		if (m_interactWithPlunger)
		{
			RegisterListener<HitEvent>(OnToggle);
		}

		if (m_interactWithPlayerHand && m_VRInteractiveItem)
		{
			m_VRInteractiveItem.OnClick		+= OnClick;
			m_VRInteractiveItem.OnOver		+= OnOver;
			m_VRInteractiveItem.OnOut			+= OnOut;
		}
	}

	void OnDisable()
	{
		UnregisterListener<ToggleEvent>(OnToggle);

		if (m_interactWithPlunger)
		{
			UnregisterListener<HitEvent>(OnToggle);
		}

		if (m_interactWithPlayerHand && m_VRInteractiveItem)
		{
			m_VRInteractiveItem.OnClick		-= OnClick;
			m_VRInteractiveItem.OnOver		-= OnOver;
			m_VRInteractiveItem.OnOut			-= OnOut;
		}
	}

	void OnClick()
	{
		// Only the click path checks the tool and the distance; events reach Toggle without these
		// checks.
		if (SaveData.IsToolUnlocked(InventoryTools.ToolRemote) == false)
		{
			return;
		}

		if (m_maxDistance > 0)
		{
			if ((transform.position - Camera.main.transform.position).magnitude > m_maxDistance)
			{
				return;
			}
		}

		Toggle();
	}

	public void Toggle()
	{
		if (CanToggle() == false)
			return;
		
		m_on = !m_on;
		
		if (m_on)
		{
			if (m_animComponent)
			{
				m_animComponent.clip = m_switchAnimOn;
			}
			if (m_targetAnimComponent)
			{
				m_targetAnimComponent.clip = m_targetAnimOn;
			}

			// With the default m_resetTime of -1 the timer stays negative and the switch never
			// turns itself off; with 3 it turns off about 3 seconds later.
			m_curResetTimer = m_resetTime;

			if (OnToggleOn != null)
				OnToggleOn();
			
			if (m_tutoWhenToggledId != tutorialID.tutoNone && mb_tutoPlayed == false)
			{
				mb_tutoPlayed = true;
				TutorialManager.Instance.PlayTutorial(m_tutoWhenToggledId);
			}
		}
		else
		{
			if (m_animComponent)
			{
				m_animComponent.clip = m_switchAnimOff;
			}
			if (m_targetAnimComponent)
			{
				m_targetAnimComponent.clip = m_targetAnimOff;
			}

			// Zero rather than negative, so Update makes one more decrement to go idle; m_on is
			// false by then, so no extra toggle occurs.
			m_curResetTimer = 0;

			if (OnToggleOff != null)
				OnToggleOff();
		}

		if (string.IsNullOrEmpty(m_switchSound) == false)
		{
			AkSoundEngine.PostEvent(m_switchSound, this.gameObject);
		}
		
		if (m_animComponent && m_animComponent.clip)
		{
			m_animComponent.Play();
		}
		if (m_targetAnimComponent && m_targetAnimComponent.clip)
		{
			m_targetAnimComponent.Play();
		}

		// Set after any toggle, on or off, so an m_triggerOnce switch refuses after its first
		// change.
		mb_triggered = true;
	}

	void Update()
	{
		if (m_curResetTimer >= 0)
		{
			m_curResetTimer -= Time.deltaTime;
			if (m_curResetTimer < 0 && m_on == true)
			{
				Toggle();
			}
		}
	}

	void OnToggle(GameplayEvent _event)
	{
		Toggle();
	}

	void OnOver()
	{
		if (m_maxDistance > 0)
		{
			if ((transform.position - Camera.main.transform.position).magnitude > m_maxDistance)
			{
				return;
			}
		}

		// Caches the original shader on the first hover so OnOut can restore it.
		if (m_renderer && m_shader == null)
		{
			m_shader = m_renderer.material.shader;
		}

		// A locked or spent switch gets no highlight.
		if (m_renderer && CanToggle() && m_highlightShader)
		{
			m_renderer.material.shader = m_highlightShader;
		}
	}

	void OnOut()
	{
		if (m_renderer && m_shader)
		{
			m_renderer.material.shader = m_shader;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject == m_key)
		{
			Unlock();
		}
	}

	void Unlock()
	{
		if (m_key && mb_locked)
		{
			// The key is released from the hand and announced with a GrabEvent, then seated at the
			// pivot with zero local offset and made kinematic.
			GVRHalfHand.Instance.DropObject(m_key);

			GrabEvent grabEvt = new GrabEvent(gameObject, m_key, true);
			EventManager.Instance.SendEvent(grabEvt);

			Transform keyTr = m_key.transform;
			keyTr.parent = m_pivot;
			keyTr.localPosition = Constant.Vector3.zero;
			keyTr.localRotation = Constant.Quaternion.identity;

			Rigidbody body = m_key.GetComponent<Rigidbody>();
			if (body)
			{
				body.isKinematic = true;
			}

			m_key.layer = (int)Constant.Layer.Default;

			mb_locked = false;
			// mb_locked is already cleared, so CanToggle lets this toggle through.
			if (m_keyTriggerSwitch)
			{
				Toggle();
			}
		}
	}

	// check conditions to see if switch can be toggled
	public bool CanToggle()
	{
		if (mb_triggered && m_triggerOnce)
			return false;
		if (mb_locked)
			return false;
		return true;
	}
}
