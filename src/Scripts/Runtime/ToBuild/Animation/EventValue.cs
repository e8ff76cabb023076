using UnityEngine;

//
// What an animation state sends to its GameplayEventSystem on enter, on a frame or on exit (AnimEventSender):
// anim events by hash, a Wwise event at a sound position, an FX to enable or disable at an FX position.
// A zero hash or id (or no FX) sends nothing of that kind.
//
[System.Serializable]
public struct EventValue
{
	public int m_eventHash;
	public int m_animEventHash;
	[HideInInspector]
	public uint m_wwiseEventID;
	[HideInInspector]
	public uint m_wwiseEventOverrideID;
	public WwiseEvent.SoundPosition m_wwisePosIndex;
	public GameObject m_fx;
	public bool m_disableFX;
	public bool m_instantDisableFX;
	public bool m_fxParented;
	public int m_fxPosIndex;
	// frame event still sent when the state is left before reaching its frame
	public bool m_CallOnExit;
}
