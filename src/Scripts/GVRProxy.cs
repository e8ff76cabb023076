using UnityEngine;

// The controller state the game reads. It comes from the Daydream controller (GvrController), unless an
// OnlineManager replays a session: once it is a synchronous slave, or an asynchronous one replaying a session, the
// state is the one received from the master.
public static class GVRProxy
{
	// set by OnlineManager.Instance when it is created
	public static OnlineManager onlineMgr;

	public static bool ClickButton
	{
		get
		{
			if (isReplaying())
			{
				return onlineMgr.GvrClickButton();
			}
			return GvrController.ClickButton;
		}
	}

	public static Quaternion Orientation
	{
		get
		{
			if (isReplaying())
			{
				return onlineMgr.GvrOrientation();
			}
			return GvrController.Orientation;
		}
	}

	private static bool isReplaying()
	{
		return onlineMgr != null && (onlineMgr.isSynchronousSlaveReady() || onlineMgr.isAsynchronousSlaveReady());
	}
}
