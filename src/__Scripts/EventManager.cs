/*
 * Gives static access to the scene's GameplayEventSystem; Instance is null until Awake runs, and
 * the last Awake wins.
 */
using UnityEngine;

public class EventManager : GameplayEventSystem
{
	public static EventManager Instance
	{
		get { return m_instance; }
	}

	#region private members 	
	
	private static EventManager m_instance;
	
	#endregion
	
	#region MonoBehaviour functions

	protected override void Awake()
	{
		base.Awake();

		m_instance = this;
	}
	
	#endregion
}
