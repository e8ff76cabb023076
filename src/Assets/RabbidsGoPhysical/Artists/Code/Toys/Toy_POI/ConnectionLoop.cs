/*
 * While enabled, reconnects the target NPC to the player every m_reconnectionDelay seconds, the
 * first time after one full delay. Disabling stops the loop.
 */
using System.Collections;
using UnityEngine;

public class ConnectionLoop : MonoBehaviour
{
	public NPC_Controller m_rabbidTarget;

	public float m_reconnectionDelay = 4f;

	private Coroutine m_coroutine;

	private void OnEnable()
	{
		m_coroutine = StartCoroutine(Reconnect());
	}

	private void OnDisable()
	{
		if (m_coroutine != null)
		{
			StopCoroutine(m_coroutine);
		}
	}

	private IEnumerator Reconnect()
	{
		while (true)
		{
			yield return Yielders.Get(m_reconnectionDelay);
			m_rabbidTarget.ConnectToPlayer();
		}
	}
}
