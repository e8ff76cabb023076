using UnityEngine;

public class AudioEventListener : MonoBehaviour 
{
	public GameplayEventSystem m_eventSystem;

	private bool mb_started;

	private void Start()
	{
		// Unity calls OnEnable before Start, so the first registration waits until here; later
		// re-enables register directly.
		mb_started = true;
		OnEnable();
	}

	// registered again when enabled again (OnDisable unregisters)
	private void OnEnable()
	{
		if ( mb_started )
			m_eventSystem.RegisterListener< WwiseEvent >( PostWwiseEvent );
	}

	private void OnDisable()
	{
		// Runs even if OnEnable never registered, such as when disabled before Start.
		m_eventSystem.UnregisterListener< WwiseEvent >( PostWwiseEvent );
	}

	/// <summary>
	/// Posts the wwise event.
	/// </summary>
	/// <param name="_event">Event.</param>
	protected virtual void PostWwiseEvent( GameplayEvent _event )
	{
		WwiseEvent wEvent = ( WwiseEvent )_event;
		AkSoundEngine.PostEvent( wEvent.m_eventID, this.gameObject );
	}

	/// <summary>
	/// Sets the wwise event.
	/// </summary>
	/// <param name="animEvent">Anim event.</param>
	void SetWwiseEvent( AnimationEvent animEvent ) 
	{		
	}
}
