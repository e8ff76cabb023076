/*
 * While the player holds the stick, the NPC waits at the waiter point one unit in front of the
 * player. The stick's height relative to the player rig decides whether the NPC sings. CheckShake
 * starts the sing animation when the stick rises above m_highPos, and posts the stop sound and
 * trigger when it drops below m_lowPos. Each action fires once, and the stick must return between
 * the two heights before the next one.
 */
using System.Collections;
using UnityEngine;

public class POI_Toy_Stick : Toy_POI_WithWaiter
{
	[SerializeField]
	[HideInInspector]
	private int m_bwaahAnimHash;

	[HideInInspector]
	[SerializeField]
	private uint m_stopBwahID;

	public float m_highPos;

	public float m_lowPos;

	private bool m_stickActive;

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
			m_stickActive = true;
			m_waitPOI.mb_enabled = true;
			Transform player = GVRHalfHand.Instance.transform.parent;
			m_waitPOI.transform.position = player.position + player.forward;
			m_waitPOI.transform.LookAt(player.position);
			StartCoroutine(CheckShake());
			return;
		}
		m_stickActive = false;
		StopAllCoroutines();
		DisableWaitPOI();
	}

	private IEnumerator CheckShake()
	{
		// The reference is the rig position at grab time and is not updated while the stick is
		// held.
		Vector3 pos = GVRHalfHand.Instance.transform.parent.position;
		bool ready = true;
		while (true)
		{
			yield return null;
			if (!m_waitPOI.active)
			{
				continue;
			}
			Vector3 newPos = transform.position - pos;
			if (ready)
			{
				if (newPos.y > m_highPos)
				{
					m_npc.m_animator.ResetTrigger(m_npc.m_animConfig.PARAM_StopSingBwaah);
					m_npc.m_animator.Play(m_bwaahAnimHash);
					ready = false;
				}
				else if (newPos.y < m_lowPos)
				{
					AkSoundEngine.PostEvent(m_stopBwahID, gameObject);
					m_npc.m_animator.SetTrigger(m_npc.m_animConfig.PARAM_StopSingBwaah);
					ready = false;
				}
			}
			else if (newPos.y < m_highPos && newPos.y > m_lowPos)
			{
				ready = true;
			}
		}
	}

	protected override void OnTimeOut()
	{
		m_waitPOI.mb_enabled = false;
	}
}
