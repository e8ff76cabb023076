using System.Collections.Generic;

// Reports to Flurry. The Flurry service and its Android plugin are not reachable here: the session
// and the events it is given are kept in memory instead.
public class TrackingFlurry : TrackingInterface
{
	public struct SentEvent
	{
		public string m_name;
		public Dictionary<string, object> m_params;
	}

	public bool mb_sessionStarted = false;
	public List<SentEvent> m_sentEvents = new List<SentEvent>();

	public TrackingFlurry()
	{
		m_trackingType = TrackingManager.TrackingSolution.Flurry;
	}

	public override void StartSession()
	{
		mb_sessionStarted = true;
	}

	public override void EndSession()
	{
		mb_sessionStarted = false;
	}

	public override void SendEvent(string _eventName, Dictionary<string, object> _eventParams)
	{
		SentEvent sent;
		sent.m_name = _eventName;
		sent.m_params = new Dictionary<string, object>(_eventParams);
		m_sentEvents.Add(sent);
	}
}
