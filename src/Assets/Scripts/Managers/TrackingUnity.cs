using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

// Reports to Unity Analytics. Unity Analytics counts sessions itself, so only the events are sent.
public class TrackingUnity : TrackingInterface
{
	public TrackingUnity()
	{
		m_trackingType = TrackingManager.TrackingSolution.Unity;
	}

	public override void StartSession()
	{
	}

	public override void EndSession()
	{
	}

	public override void SendEvent(string _eventName, Dictionary<string, object> _eventParams)
	{
		AnalyticsResult result = Analytics.CustomEvent(_eventName, _eventParams);
		if (result != AnalyticsResult.Ok)
		{
			Debug.Log("TrackingUnity: " + _eventName + " not sent (" + result + ")");
		}
	}
}
