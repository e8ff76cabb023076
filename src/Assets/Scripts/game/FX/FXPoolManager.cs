/*
 * Pools particle effect instances keyed by their prefab, as a singleton set up in Start. PlayFX
 * hands out the first inactive instance, or an active one whose particle systems have all stopped,
 * and instantiates a new one only when every instance is still emitting; a reused instance is
 * reactivated, switched to m_currentLOD and has its particles cleared and replayed. StopFX lets
 * particles die out so a later PlayFX can reclaim the instance, while InstantStopFX deactivates it
 * at once. On scene change every live instance is moved back under the manager and hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class FXPoolManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start, so it is null for any caller that runs before this component starts.
	/// </summary>
	public static FXPoolManager Instance;

	public bool m_fxEnabled;
	[Range(0, 3)]
	public int m_currentLOD;
	public GameObject[] m_startFXs;
	public GameObject m_respawnFX;
	public GameObject m_technoAppearFX;
	public GameObject m_technoDisappearFX;

	private Dictionary<GameObject, List<GameObject>> m_FXs = new Dictionary<GameObject, List<GameObject>>();

	void Start()
	{
		Instance = this;
		loadingManager.Instance.onSceneChange += OnSceneChange;
		for (int i = 0; i < m_startFXs.Length; i++)
		{
			// A prefab listed twice just gets a fresh empty list again.
			m_FXs[m_startFXs[i]] = new List<GameObject>();
		}
		m_FXs[m_respawnFX] = new List<GameObject>(2);
		m_FXs[m_technoAppearFX] = new List<GameObject>(3);
		m_FXs[m_technoDisappearFX] = new List<GameObject>(3);
	}

	//bring every pooled FX back under the manager and hide it
	void OnSceneChange()
	{
		foreach (KeyValuePair<GameObject, List<GameObject>> pair in m_FXs)
		{
			List<GameObject> pool = m_FXs[pair.Key];
			if (pool == null)
			{
				m_FXs.Remove(pair.Key);
			}
			else
			{
				int i = 0;
				// The index advances only when an element is kept: for [a, destroyed, b], index 1
				// is removed, b shifts to index 1 and is checked next.
				while (i < pool.Count)
				{
					if (pool[i] == null)
					{
						pool.RemoveAt(i);
					}
					else
					{
						pool[i].transform.parent = transform;
						pool[i].gameObject.SetActive(false);
						i++;
					}
				}
			}
		}
	}

	public void RegisterFX(GameObject _prefab, int _nbPreAlloc)
	{
		// A null prefab or a count of zero or less does nothing.
		if (!_prefab || _nbPreAlloc <= 0)
			return;

		if (!m_FXs.ContainsKey(_prefab))
			m_FXs[_prefab] = new List<GameObject>(_nbPreAlloc);

		for (int i = 0; i < _nbPreAlloc; i++)
		{
			// These copies are not parented to the manager and get no LOD until PlayFX reuses them
			// through EnableFX.
			GameObject instance = Object.Instantiate<GameObject>(_prefab);
			instance.SetActive(false);
			m_FXs[_prefab].Add(instance);
		}
	}

	public void UnregisterFX(GameObject _prefab)
	{
		if (!m_FXs.ContainsKey(_prefab))
			return;

		List<GameObject> pool = m_FXs[_prefab];
		foreach (GameObject instance in pool)
		{
			Object.Destroy(instance);
		}
		pool.Clear();
		m_FXs.Remove(_prefab);
	}

	public GameObject PlayFX(GameObject fx)
	{
		return PlayFX(fx, Constant.Vector3.zero);
	}

	public GameObject PlayFX(GameObject fx, Vector3 _pos)
	{
		if (!m_fxEnabled)
			return null;

		// An unknown prefab gets an empty pool here, so registering it first is optional.
		if (!m_FXs.ContainsKey(fx))
			m_FXs[fx] = new List<GameObject>();

		GameObject available = null;
		foreach (GameObject instance in m_FXs[fx])
		{
			if (!instance.activeSelf)
			{
				available = instance;
				break;
			}
			// Deactivates the instance only if every particle system in it has stopped, so it can
			// be taken right away.
			TryDisable(instance);
			if (!instance.activeSelf)
			{
				available = instance;
				break;
			}
		}

		if (!available)
		{
			// A new instance skips EnableFX: its LOD is set here, but its particles are not
			// cleared or replayed.
			available = Object.Instantiate<GameObject>(fx);
			SetLOD(available.transform, m_currentLOD);
			available.transform.SetParent(transform);
			m_FXs[fx].Add(available);
		}
		else
		{
			EnableFX(available, m_currentLOD);
		}
		available.transform.position = _pos;
		return available;
	}

	//each child of an FX is one level of detail
	void SetLOD(Transform _fx, int _lod)
	{
		// With 3 children and _lod 1, child 1 is activated and children 0 and 2 are deactivated;
		// with _lod 5, all three are deactivated by the loop and child 0 is then turned on with a
		// warning.
		bool found = false;
		for (int i = 0; i < _fx.childCount; i++)
		{
			if (i == _lod)
			{
				_fx.GetChild(i).gameObject.SetActive(true);
				found = true;
			}
			else
			{
				_fx.GetChild(i).gameObject.SetActive(false);
			}
		}

		if (_lod >= _fx.childCount && _fx.childCount > 0)
		{
			_fx.GetChild(0).gameObject.SetActive(true);
			Debug.LogWarning("LOD required : " + _lod + " on " + _fx.name);
		}
		else if (!found)
		{
			Debug.LogError("No LOD group in " + _fx.name);
		}
	}

	void EnableFX(GameObject fxGo, int _lod)
	{
		fxGo.SetActive(true);
		SetLOD(fxGo.transform, _lod);
		foreach (ParticleSystem particles in fxGo.GetComponentsInChildren<ParticleSystem>())
		{
			// Clear removes particles left over from the previous use before Play restarts the
			// effect.
			particles.Clear();
			particles.Play();
		}
	}

	public void InstantStopFX(GameObject fxGo)
	{
		fxGo.SetActive(false);
	}

	public void StopFX(GameObject fxGo)
	{
		foreach (ParticleSystem particles in fxGo.GetComponentsInChildren<ParticleSystem>())
		{
			// The object stays active after this; it is only deactivated by TryDisable during a
			// later PlayFX.
			particles.Stop();
		}
	}

	void TryDisable(GameObject fxGo)
	{
		// An object with no particle systems counts as stopped and is deactivated.
		bool allStopped = true;
		foreach (ParticleSystem particles in fxGo.GetComponentsInChildren<ParticleSystem>())
		{
			if (!particles.isStopped)
			{
				allStopped = false;
				break;
			}
		}
		if (allStopped)
			fxGo.SetActive(false);
	}
}
