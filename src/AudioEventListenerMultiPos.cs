/*
 * Posts each Wwise event on the m_pos object chosen by the event's m_posIndex rather than on this
 * object.
 */
using UnityEngine;

public class AudioEventListenerMultiPos : AudioEventListener
{
	public GameObject[] m_pos;

	protected override void PostWwiseEvent( GameplayEvent _event )
	{
		WwiseEvent wEvent = ( WwiseEvent )_event;
		AkSoundEngine.PostEvent( wEvent.m_eventID, m_pos[ ( int )wEvent.m_posIndex ] );
	}
}
