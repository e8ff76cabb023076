/*
 * Plays a scripted demo in which the NPC aims the chameleon gun at m_target, loads the target as
 * munition, shows it, then shoots it out, after which the target returns to its start pose.
 * DemoCoroutine drives these steps from OnActivate, waiting on the animator and on the shoot
 * marker that OnAnimEvent flags. Grab events on the target toggle mb_enabled and the shared static
 * s_demoCount, which scales the cooldown set on deactivation.
 */
using System.Collections;
using UnityEngine;

public class POI_Demo_Chameleon : POI_AnimSequence
{
	public Transform m_target;

	public Rigidbody m_targetRigidbody;

	public itemChameleonGun m_chameleon;

	public float m_carryDelay = 2f;

	public float m_offset = 0.15f;

	private Coroutine m_coroutine;

	[HideInInspector]
	public int m_shootChameleonMRKHash;

	private static int s_demoCount = 5;

	private Vector3 m_initPos;

	private Quaternion m_initRot;

	private static Quaternion s_handRotation = Quaternion.Euler(0f, -90f, 0f);

	private bool mb_aiming;

	private bool mb_shooting;

	private bool mb_carryingBottle;

	private Vector3 m_aimPosition;

	protected override void Start()
	{
		base.Start();
		// Static, so every instance's Start writes 3 again; grab events then move it up or down
		// for all instances together.
		s_demoCount = 3;
		m_initPos = m_target.position;
		m_initRot = m_target.rotation;
		// Unparented so the start pose recorded here stays fixed in world space.
		m_target.parent = null;
		transform.forward = m_target.position - transform.position;
		EventManager.Instance.RegisterListener<GrabEvent>(OnGrabEventBroadcast);
	}

	private void OnGrabEventBroadcast(GameplayEvent _event)
	{
		GrabEvent grabEvent = (GrabEvent)_event;
		// Continues only when the grabbed object is m_target, the sender is not this POI (so
		// ResetTarget's own event is skipped), and either no controller is assigned or the sender
		// is not the gun.
		if (!(grabEvent.m_grabbedObj == m_target.gameObject) || !(grabEvent.m_sender != gameObject) || !(m_npcController == null) && !(grabEvent.m_sender != m_chameleon.gameObject))
		{
			return;
		}
		if (grabEvent.m_take && mb_enabled)
		{
			mb_enabled = false;
			s_demoCount--;
		}
		else if (!grabEvent.m_take && !mb_enabled)
		{
			mb_enabled = true;
			s_demoCount++;
		}
	}

	protected override void OnActivate()
	{
		m_target.parent = null;
		ResetTarget();
		m_npcController.m_blackboard.SetValue("LookAtTarget", m_target);
		m_coroutine = StartCoroutine(DemoCoroutine());
		m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
	}

	protected override void OnDeactivate()
	{
		if (mb_carryingBottle)
		{
			StartCoroutine(DropBottle());
		}
		m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);
		StartCoroutine(ResetTargetDelayed(4f));
		if (m_coroutine != null)
		{
			StopCoroutine(m_coroutine);
		}
		// With s_demoCount at 3 this gives 15 to 22 seconds; at 1 the cooldown is 0.
		m_cooldown = UnityEngine.Random.Range(7.5f, 11f) * (float)(s_demoCount - 1);
		base.OnDeactivate();
	}

	private IEnumerator DropBottle()
	{
		int startFrame = Time.frameCount;
		// Waits at most 50 frames for the gun to hold the target before shooting, and gives up
		// early if the POI is disabled meanwhile.
		while (!m_chameleon.HasMunition && Time.frameCount < startFrame + 50)
		{
			yield return null;
			if (!mb_enabled)
			{
				yield break;
			}
		}
		m_chameleon.Shoot();
	}

	private IEnumerator ResetTargetDelayed(float _time)
	{
		yield return Yielders.Get(_time);
		FXPoolManager.Instance.PlayFX(FXPoolManager.Instance.m_respawnFX, m_target.position);
		ResetTarget();
		FXPoolManager.Instance.PlayFX(FXPoolManager.Instance.m_respawnFX, m_target.position);
	}

	private void ResetTarget()
	{
		// Sent with this POI as sender and m_take true, before the rigidbody is stilled and the
		// start pose restored.
		GrabEvent evt = new GrabEvent(gameObject, m_target.gameObject, true);
		EventManager.Instance.SendEvent(evt);
		m_targetRigidbody.velocity = Constant.Vector3.zero;
		m_targetRigidbody.angularVelocity = Constant.Vector3.zero;
		m_target.position = m_initPos;
		m_target.rotation = m_initRot;
	}

	protected override void UpdateActive()
	{
		base.UpdateActive();
		if (mb_aiming)
		{
			m_chameleon.transform.LookAt(m_aimPosition);
		}
		if (m_npcController != null && m_npcController.m_blackboard.GetValue<bool>("Connected"))
		{
			mb_complete = true;
		}
	}

	private void OnAnimEvent(GameplayEvent _event)
	{
		AnimEvent animEvent = (AnimEvent)_event;
		if (animEvent.m_eventHash == m_shootChameleonMRKHash)
		{
			mb_shooting = true;
		}
	}

	private IEnumerator DemoCoroutine()
	{
		mb_shooting = false;
		m_npcController.m_animator.SetTrigger(m_npcController.m_animConfig.PARAM_ToolAim);
		// GetBool reads the trigger, which stays true until the animator consumes it, so this
		// waits for the aim transition to begin.
		while (m_npcController.m_animator.GetBool(m_npcController.m_animConfig.PARAM_ToolAim))
		{
			yield return null;
		}
		while (!mb_shooting)
		{
			yield return null;
		}
		// Aims m_offset metres above the target's pivot.
		m_aimPosition = m_target.position + Constant.Vector3.up * m_offset;
		mb_aiming = true;
		mb_carryingBottle = true;
		m_chameleon.use();
		// Gives the gun three seconds to load the target; without munition the sequence ends here
		// with nothing carried.
		float timeOut = 3f;
		while (!m_chameleon.HasMunition && timeOut > 0f)
		{
			yield return null;
			timeOut -= Time.deltaTime;
		}
		m_npcController.m_blackboard.SetValue("LookAtTarget", null);
		if (!m_chameleon.HasMunition)
		{
			mb_complete = true;
			yield break;
		}
		yield return Yielders.GetFrame(3);
		PlayAnim(1, 0.05f);
		mb_aiming = false;
		// Once aiming stops, UpdateActive no longer turns the gun, so its local rotation is set
		// back to the fixed hand rotation.
		m_chameleon.transform.localRotation = s_handRotation;
		yield return Yielders.Get(m_carryDelay);
		PlayAnim(2, 0f);
		m_npcController.m_blackboard.SetValue("LookAtTarget", Camera.main.transform);
		yield return Yielders.Get(m_npcController.m_animConfig.LENGTH_Tool_WatchTool);
		m_npcController.m_blackboard.SetValue("LookAtTarget", null);
		yield return Yielders.Get(m_carryDelay);
		PlayAnim(0, 0.025f);
		yield return Yielders.GetFrame(4);
		// Cleared before Shoot so that a later OnDeactivate does not start DropBottle for a bottle
		// already fired.
		mb_carryingBottle = false;
		m_chameleon.Shoot();
		mb_complete = true;
	}
}
