// Stand-in for Wwise's AkSoundEngine (pre-2017 Unity integration): nothing is heard. Every posted event is recorded in
// PostedEvents (for the host and the tests) and ends on the frame after the one it was posted in; at its end, the
// callback given with the AK_EndOfEvent flag is called as (cookie, AkCallbackType.AK_EndOfEvent, the PostedEvent).
// The ending is ticked by a hidden DontDestroyOnLoad object (AkEventPump) created at the first post; it lives across
// scene loads. UnityEngine.Engine.Reset() destroys it: events still pending then never end, and the record starts
// empty again.
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
	public class PostedEvent
	{
		public uint PlayingId;		// what PostEvent returned
		public string EventName;	// the event's name, or null if posted by id
		public uint EventId;		// the event's id, or 0 if posted by name
		public GameObject GameObject;
		public int Frame;			// Time.frameCount when posted
		public uint Flags;
		public object Cookie;
		public bool Ended;

		internal AkCallbackManager.EventCallback m_callback;
	}

	static List<PostedEvent> m_posted = new List<PostedEvent>();
	static List<PostedEvent> m_playing = new List<PostedEvent>();
	static AkEventPump m_pump;
	static uint m_lastPlayingId;
	static string m_language;

	// Every event posted since the start or the last engine reset, in order; the host may Clear() it.
	public static List<PostedEvent> PostedEvents
	{
		get
		{
			CheckReset();
			return m_posted;
		}
	}

	public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
	{
		return Post(in_pszEventName, 0, in_gameObjectID, 0, null, null);
	}

	public static uint PostEvent(uint in_eventID, GameObject in_gameObjectID)
	{
		return Post(null, in_eventID, in_gameObjectID, 0, null, null);
	}

	public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID, uint in_uFlags, AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie)
	{
		return Post(in_pszEventName, 0, in_gameObjectID, in_uFlags, in_pfnCallback, in_pCookie);
	}

	public static uint PostEvent(uint in_eventID, GameObject in_gameObjectID, uint in_uFlags, AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie)
	{
		return Post(null, in_eventID, in_gameObjectID, in_uFlags, in_pfnCallback, in_pCookie);
	}

	public static void SetCurrentLanguage(string in_pszLanguageName)
	{
		m_language = in_pszLanguageName;
	}

	public static string GetCurrentLanguage()
	{
		return m_language;
	}

	static uint Post(string _name, uint _id, GameObject _gameObject, uint _flags, AkCallbackManager.EventCallback _callback, object _cookie)
	{
		CheckReset();
		if (m_pump == null)
		{
			GameObject go = new GameObject("AkEventPump");
			Object.DontDestroyOnLoad(go);
			m_pump = go.AddComponent<AkEventPump>();
		}

		PostedEvent posted = new PostedEvent();
		posted.PlayingId = ++m_lastPlayingId;
		posted.EventName = _name;
		posted.EventId = _id;
		posted.GameObject = _gameObject;
		posted.Frame = Time.frameCount;
		posted.Flags = _flags;
		posted.Cookie = _cookie;
		posted.m_callback = _callback;
		m_posted.Add(posted);
		m_playing.Add(posted);
		return posted.PlayingId;
	}

	// The pump was destroyed by an engine reset: forget the old world's events.
	static void CheckReset()
	{
		if (!ReferenceEquals(m_pump, null) && m_pump == null)
		{
			m_pump = null;
			m_posted.Clear();
			m_playing.Clear();
			m_lastPlayingId = 0;
		}
	}

	// Called by the pump each frame: ends the events posted in an earlier frame.
	internal static void EndEvents()
	{
		List<PostedEvent> ending = m_playing.FindAll(e => e.Frame < Time.frameCount);
		m_playing.RemoveAll(e => e.Frame < Time.frameCount);
		foreach (PostedEvent e in ending)
		{
			e.Ended = true;
			if (e.m_callback != null && (e.Flags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
			{
				e.m_callback(e.Cookie, AkCallbackType.AK_EndOfEvent, e);
			}
		}
	}
}
