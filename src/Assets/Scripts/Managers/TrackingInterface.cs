using System.Collections.Generic;

// An analytics service TrackingManager reports to; m_trackingType says which TrackingSolution it is.
public abstract class TrackingInterface
{
	public TrackingManager.TrackingSolution m_trackingType;

	public abstract void StartSession();
	public abstract void EndSession();
	public abstract void SendEvent(string _eventName, Dictionary<string, object> _eventParams);
}
