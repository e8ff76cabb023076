/*
 * While the player holds the puppet, watches its vertical motion. A hard enough shake plays the
 * shake clip and sound, makes the NPC play m_anim and halts its navigation for m_stoppingDelay
 * seconds. Grabbing places the waiter point one unit in front of the player and starts CheckShake.
 * Release restores navigation if a halt was pending, stops every coroutine and schedules the
 * waiter point off.
 */
using System.Collections;
using UnityEngine;

public class POI_Toy_Puppet : Toy_POI_WithWaiter
{
	public const int c_frameToWatch = 20;

	public float m_threshold = 0.7f;

	public AnimationClip m_animIdle;

	public AnimationClip m_animShake;

	public Animation m_animation;

	private float[] m_deltas = new float[c_frameToWatch];

	[WwiseID]
	public string m_shakeSfx;

	public string m_anim;

	[Range(0.5f, 2f)]
	public float m_stoppingDelay;

	private Coroutine m_stopRabbidCoroutine;

	public override void UpdateToy(bool _taken, bool _grabbedByPlayer)
	{
		base.UpdateToy(_taken, _grabbedByPlayer);
		if (!_grabbedByPlayer)
		{
			if (_taken)
			{
				m_waitPOI.mb_enabled = false;
			}
			return;
		}
		if (_taken)
		{
			m_waitPOI.mb_enabled = true;
			Transform player = GVRHalfHand.Instance.transform.parent;
			m_waitPOI.transform.position = player.position + player.forward;
			m_waitPOI.transform.LookAt(player.position);
			StartCoroutine(CheckShake());
			return;
		}
		// StopAllCoroutines below would end DisableRabbidMovement before it turns the NavMeshAgent
		// back on, so the agent is turned back on here.
		if (m_stopRabbidCoroutine != null)
		{
			m_npc.SetComponentActivityMask(m_npc.GetComponentActivityMask(_getVisibleMask: true) | NPC_Controller.ComponentActivityMask.NavMeshAgent, _forceUpdate: false, _updateDefault: true);
		}
		StopAllCoroutines();
		DisableWaitPOI();
	}

	protected override void OnTimeOut()
	{
		m_waitPOI.mb_enabled = false;
	}

	private void Shake()
	{
		m_animation.clip = m_animShake;
		AkSoundEngine.PostEvent(m_shakeSfx, gameObject);
		m_animation.Play();
		// Queuing the idle clip brings the puppet back to rest after the shake.
		m_animation.PlayQueued(m_animIdle.name);
		if (m_stopRabbidCoroutine != null)
		{
			StopCoroutine(m_stopRabbidCoroutine);
		}
		m_stopRabbidCoroutine = StartCoroutine(DisableRabbidMovement());
		m_npc.m_animator.Play(m_anim);
	}

	private IEnumerator DisableRabbidMovement()
	{
		m_npc.StopMoving();
		m_npc.SetComponentActivityMask(m_npc.GetComponentActivityMask(_getVisibleMask: true) & ~NPC_Controller.ComponentActivityMask.NavMeshAgent, _forceUpdate: false, _updateDefault: true);
		yield return Yielders.Get(m_stoppingDelay);
		m_npc.SetComponentActivityMask(m_npc.GetComponentActivityMask(_getVisibleMask: true) | NPC_Controller.ComponentActivityMask.NavMeshAgent, _forceUpdate: false, _updateDefault: true);
		m_stopRabbidCoroutine = null;
	}

	private IEnumerator CheckShake()
	{
		Vector3 pos = transform.position;
		bool firstFrame = true;
		int index = 0;
		while (true)
		{
			yield return null;
			// On the first frame only the reference is reset, so the first delta is not measured
			// from the position at grab time.
			if (firstFrame)
			{
				pos = transform.position;
				firstFrame = false;
			}
			Vector3 newPos = transform.position;
			// Each frame's absolute Y change fills a ring of 20 slots.
			m_deltas[index++] = Mathf.Abs(newPos.y - pos.y);
			pos = newPos;
			if (index >= c_frameToWatch)
			{
				index = 0;
			}
			float sum = 0f;
			for (int i = 0; i < c_frameToWatch; i++)
			{
				sum += m_deltas[i];
			}
			// A shake is when the Y travel summed over the last 20 frames passes m_threshold. For
			// example, 0.04 per frame over 20 frames is 0.8, above the default 0.7. Clearing the
			// ring afterwards means the next shake needs fresh motion.
			if (sum > m_threshold)
			{
				Shake();
				for (int i = 0; i < c_frameToWatch; i++)
				{
					m_deltas[i] = 0f;
				}
			}
		}
	}
}
