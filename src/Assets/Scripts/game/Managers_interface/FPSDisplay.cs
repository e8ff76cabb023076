/*
 * On enable, forces m_show false and hides the Target text if one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
	public Text Target;
	[System.NonSerialized]
	public int 	m_FPS;
	[SerializeField]
	private bool 	m_show;
	
	void OnEnable()
	{
		m_show = false;
		if(Target)
			Target.enabled = m_show;
		else
			m_show = false;
	}

	void OnDisable(){}
}
