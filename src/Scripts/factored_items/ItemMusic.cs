/*
 * Base for instruments: Play posts the m_noteSound Wwise event on this object and sets mb_played.
 */
using System;

public class ItemMusic : GameplayEventSystem
{
	public InstrumentItem.InstrumentId m_instrumentId;

	[WwiseID]
	public string m_noteSound;

	[NonSerialized]
	public bool mb_played;

	protected bool m_grabbed;

	protected bool m_userIsPlayer;

	public void Play()
	{
		AkSoundEngine.PostEvent(m_noteSound, gameObject);
		mb_played = true;
	}
}
