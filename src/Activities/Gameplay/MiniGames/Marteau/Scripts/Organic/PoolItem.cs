/*
 * Turns its object into a spawner. A grab reported on its own GameplayEventSystem places a pooled
 * copy at the object's position and rotation, and the object starts kinematic and hidden until a
 * coroutine sees it ungrabbed. The pool is sized from m_nbAlloc at start and flushed when the
 * object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class PoolItem : MonoBehaviour {

	public PoolManager m_itemPool;
	public uint m_nbAlloc = 5;

	private Rigidbody m_rigidbody;
	private MeshRenderer m_meshRenderer;	
	private bool m_grabbed;
	
	private void Start()
	{
		GameplayEventSystem eventSystem = gameObject.AddComponent<GameplayEventSystem>();
		eventSystem.RegisterListener<GrabEvent>(OnGrabEvent);
		
		m_itemPool.SetNbPreAlloc(m_nbAlloc);
		
		m_rigidbody = GetComponent<Rigidbody>();
		m_rigidbody.isKinematic = true;
		m_meshRenderer = GetComponent<MeshRenderer>();
		m_meshRenderer.enabled = false;

		StartCoroutine(WaitingForUngrab());
	}

	private IEnumerator WaitingForUngrab()
	{
		// Polls once per frame while held; physics and rendering come back only after this loop
		// ends.
		while (m_grabbed)
		{
			yield return false;
		}
		
		m_rigidbody.isKinematic = false;
		m_meshRenderer.enabled = true;
	}

	private void OnDestroy()
	{
		m_itemPool.Flush();
	}

	public void OnGrabEvent(GameplayEvent _event)
	{
		GrabEvent grabEvent = (GrabEvent)_event;
		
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
		GameObject instance = m_itemPool.RequestInstance();
		instance.transform.position = transform.position;
		instance.transform.rotation = transform.rotation;
		
		m_grabbed = true;
	}
	
	private void OnDrop()
	{
		m_grabbed = false;
	}
}
