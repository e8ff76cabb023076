using UnityEngine;
using System.Collections.Generic;

//
// Pool of copies of one prefab (the plungers of the sucker guns, the endless props of PoolItem).
// The copies are handed out in turn: once all have been handed out, the oldest one is taken back
// wherever it is and handed out again. Not MallMiniGame.PoolManager, which pools by type and id.
//
public class PoolManager : MonoBehaviour
{
	public GameObject m_prefab;

	private List<GameObject> m_instances = new List<GameObject>();
	private int m_nextIndex;

	// Makes sure that _nbPreAlloc copies exist (inactive until requested)
	public void SetNbPreAlloc(uint _nbPreAlloc)
	{
		while (m_instances.Count < _nbPreAlloc)
		{
			m_instances.Add(CreateInstance());
		}
	}

	public GameObject RequestInstance()
	{
		if (m_instances.Count == 0)
			m_instances.Add(CreateInstance());
		if (m_nextIndex >= m_instances.Count)
			m_nextIndex = 0;

		GameObject instance = m_instances[m_nextIndex];
		// a copy destroyed meanwhile (with the object it stuck to, or with its scene) is made again
		if (instance == null)
		{
			instance = CreateInstance();
			m_instances[m_nextIndex] = instance;
		}
		m_nextIndex = (m_nextIndex + 1) % m_instances.Count;

		instance.SetActive(true);
		return instance;
	}

	// Destroys every copy
	public void Flush()
	{
		for (int i = 0; i < m_instances.Count; i++)
		{
			if (m_instances[i] != null)
				Destroy(m_instances[i]);
		}
		m_instances.Clear();
		m_nextIndex = 0;
	}

	private GameObject CreateInstance()
	{
		GameObject instance = Instantiate(m_prefab);
		instance.SetActive(false);
		return instance;
	}
}
