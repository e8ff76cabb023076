/*
 * Turns a radio toy into a dance spot. Taking it enables the point and starts the music. The NPC
 * that reserves it walks toward the player until a ray from the camera to its head is unblocked.
 * On activation, Dance sets the NPC's dance triggers and changes the dance index every
 * m_changingDanceDelay seconds while the radio is held. Release stops the music and the dance, and
 * Dance then waits for the stop marker, or 5 seconds, before completing. Shift markers turn the
 * NPC 90 degrees about Y and back over 0.233 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class POI_Toy_Radio : Toy_POI
{
	[WwiseID]
	public string m_wwiseMusic;

	[WwiseID]
	public string m_wwiseMusicStop;

	public float m_keepDistanceIfInvisible;

	public float m_raycastOffset;

	public int m_animToPlay;

	public bool m_canPlaySameDance;

	private bool m_musicStarted;

	private bool m_mrkReceived;

	private Coroutine m_danceCoroutine;

	public float m_changingDanceDelay = 3f;

	[HideInInspector]
	[SerializeField]
	private int m_stopMRK;

	[HideInInspector]
	[SerializeField]
	private int m_shiftStartMRKHash;

	[HideInInspector]
	[SerializeField]
	private int m_shiftStopMRKHash;

	private Coroutine m_shiftCoroutine;

	private bool m_dancing;

	private bool m_rabbidOnDestination;

	private Quaternion m_initRotation;

	private Transform m_playerTr;

	public override void Reserve(NPC_Controller _controller)
	{
		base.Reserve(_controller);
		m_rabbidOnDestination = false;
		m_playerTr = GVRHalfHand.Instance.transform.parent;
		StartCoroutine(CheckNeedMoving());
	}

	private IEnumerator CheckNeedMoving()
	{
		// Runs every 1.85 seconds. Both ends of the ray are pulled m_raycastOffset toward each
		// other on the ground plane; an offset of 0.3 over a 3 unit gap leaves 2.4 units tested.
		// Any hit sends the NPC one unit in front of the player and switches to the keep distance
		// used when the NPC cannot be seen.
		while (m_npcController != null)
		{
			Vector3 playerPos = Camera.main.transform.position;
			Vector3 rabbidPos = m_npcController.m_animRefs.m_headBone.position;
			Vector3 playerDir = playerPos - rabbidPos;
			playerDir.y = 0f;
			playerDir = playerDir.normalized * m_raycastOffset;
			playerPos -= playerDir;
			rabbidPos += playerDir;
			Vector3 toRabbid = rabbidPos - playerPos;
			if (Physics.Raycast(playerPos, toRabbid, out var _, toRabbid.magnitude, ~(int)RaycastManager.Instance.m_remoteExclusionLayer))
			{
				m_keepDistance = m_keepDistanceIfInvisible;
				m_npcController.SetDestination(m_playerTr.position + m_playerTr.forward);
			}
			else
			{
				m_npcController.StopMoving();
				m_npcController.TurnTowardsPos(m_playerTr.position);
				m_rabbidOnDestination = true;
				// A clear line ends the loop for good. The NPC stops and faces the player, and
				// Dance may then continue.
				break;
			}
			yield return Yielders.Get(1.85f);
		}
	}

	protected override void OnDeactivate()
	{
		m_npcController.UnregisterListener<AnimEvent>(OnAnimEvent);
		// Clearing the start trigger keeps a pending dance from starting after the point is left.
		m_npcController.m_animator.ResetTrigger(m_npcController.m_animConfig.PARAM_StartDance);
		base.OnDeactivate();
		if (m_danceCoroutine != null)
		{
			StopCoroutine(m_danceCoroutine);
		}
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		m_danceCoroutine = StartCoroutine(Dance());
		m_npcController.RegisterListener<AnimEvent>(OnAnimEvent);
		// The stop marker hash comes from the current NPC's animation config, so it is refreshed
		// on every activation.
		m_stopMRK = m_npcController.m_animConfig.MRK_Dance_Stop;
		m_mrkReceived = false;
		m_musicStarted = false;
	}

	private void OnAnimEvent(GameplayEvent _event)
	{
		// If an event arrives after the controller is gone, the point is disabled instead of being
		// read.
		if (!m_npcController)
		{
			mb_enabled = false;
			return;
		}
		AnimEvent animEvent = (AnimEvent)_event;
		if (animEvent.m_eventHash == m_stopMRK)
		{
			m_mrkReceived = true;
		}
		else if (animEvent.m_eventHash == m_shiftStartMRKHash)
		{
			if (m_shiftCoroutine != null)
			{
				StopCoroutine(m_shiftCoroutine);
			}
			m_shiftCoroutine = StartCoroutine(StartShift(0.233f));
		}
		else if (animEvent.m_eventHash == m_shiftStopMRKHash)
		{
			if (m_shiftCoroutine != null)
			{
				StopCoroutine(m_shiftCoroutine);
				m_shiftCoroutine = null;
			}
			// StopShift returns to m_initRotation, which was saved when the last shift started,
			// even if that shift was cut short.
			StartCoroutine(StopShift(0.233f));
		}
	}

	private IEnumerator StartShift(float _duration)
	{
		float timer = 0f;
		m_initRotation = m_npcController.m_transform.rotation;
		// Multiplying on the right turns the NPC about its own up axis.
		Quaternion endRotation = m_npcController.m_transform.rotation * Quaternion.Euler(0f, 90f, 0f);
		while (timer < _duration)
		{
			yield return null;
			timer += Time.deltaTime;
			if (!m_npcController)
			{
				break;
			}
			// On the last frame, timer divided by duration can go past 1. Slerp clamps the value,
			// so the NPC ends exactly on the target rotation.
			m_npcController.m_transform.rotation = Quaternion.Slerp(m_initRotation, endRotation, timer / _duration);
		}
		m_shiftCoroutine = null;
	}

	private IEnumerator StopShift(float _duration)
	{
		float timer = 0f;
		Quaternion startRotation = m_npcController.m_transform.rotation;
		while (timer < _duration)
		{
			yield return null;
			timer += Time.deltaTime;
			if (!m_npcController)
			{
				break;
			}
			m_npcController.m_transform.rotation = Quaternion.Slerp(startRotation, m_initRotation, timer / _duration);
		}
	}

	private IEnumerator Dance()
	{
		// The flag stops the music event from being posted a second time if UpdateToy has already
		// started it.
		if (!m_musicStarted)
		{
			m_musicStarted = true;
			AkSoundEngine.PostEvent(m_wwiseMusic, gameObject);
		}
		int newDance = 0;
		m_npcController.m_animator.ResetTrigger(m_npcController.m_animConfig.PARAM_StopDance);
		m_npcController.m_animator.SetTrigger(m_npcController.m_animConfig.PARAM_StartDance);
		// Waits until the NPC stands in view. It then keeps waiting while the radio is held and
		// the start trigger is still set, which lasts until the animator consumes the trigger.
		while (!m_rabbidOnDestination || (m_dancing && m_npcController.m_animator.GetBool(m_npcController.m_animConfig.PARAM_StartDance)))
		{
			yield return null;
		}
		float waitTime = Time.time;
		while (m_dancing)
		{
			while (Time.time < waitTime + m_changingDanceDelay && m_dancing)
			{
				yield return null;
			}
			int random;
			do
			{
				// Random.Range with ints excludes its upper bound, so the index is 1 to 3. Unless
				// m_canPlaySameDance is set, the current dance is rerolled. The first pick can be
				// any of the three, because newDance starts at 0.
				random = Random.Range(1, 4);
			}
			while (random == newDance && !m_canPlaySameDance);
			newDance = random;
			m_npcController.m_animator.SetInteger(m_npcController.m_animConfig.PARAM_DanceIndex, newDance);
			waitTime = Time.time;
		}
		m_npcController.m_animator.SetTrigger(m_npcController.m_animConfig.PARAM_StopDance);
		float timeOut = 5f;
		// Completes on the stop marker or after 5 seconds, whichever comes first.
		while (timeOut > 0f && !m_mrkReceived)
		{
			yield return null;
			timeOut -= Time.deltaTime;
		}
		mb_complete = true;
	}

	public override void UpdateToy(bool _taken, bool _grabbedByPlayer)
	{
		base.UpdateToy(_taken, _grabbedByPlayer);
		if (!_grabbedByPlayer)
		{
			return;
		}
		if (_taken)
		{
			mb_enabled = true;
			m_dancing = true;
			if (!m_musicStarted)
			{
				m_musicStarted = true;
				AkSoundEngine.PostEvent(m_wwiseMusic, gameObject);
			}
			return;
		}
		// An unused point is disabled now. An active one stays enabled while Dance plays out its
		// stop and completes.
		if (!mb_active)
		{
			mb_enabled = false;
		}
		m_dancing = false;
		if (m_npcController)
		{
			m_npcController.m_animator.ResetTrigger(m_npcController.m_animConfig.PARAM_StartDance);
		}
		AkSoundEngine.PostEvent(m_wwiseMusicStop, gameObject);
		m_musicStarted = false;
	}
}
