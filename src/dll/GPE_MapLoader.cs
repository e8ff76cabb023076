/*
 * Loads the scene named by m_sceneToLoadStr m_delay seconds after the linked switch toggles on;
 * the handler unsubscribes itself, so later toggles start no second load.
 */
using UnityEngine;
using System.Collections;

public class GPE_MapLoader : MonoBehaviour
{
	[SerializeField, HideInInspector]
	private string m_sceneToLoadStr;
	[HideInInspector, SerializeField]
	private GPE_Switch m_switch;

	public float m_delay;

	void Start() 
	{
		if (m_switch)
		{
			m_switch.OnToggleOn += TriggerLoadMap;
		}
	}

	void TriggerLoadMap()
	{
		if (m_switch)
		{
			m_switch.OnToggleOn -= TriggerLoadMap;
		}
		StartCoroutine(LoadMap());
	}

	IEnumerator LoadMap()
	{
		yield return Yielders.Get(m_delay);
		loadingManager.Instance.LoadScene(m_sceneToLoadStr, true);
	}
}
