using UnityEngine;

// The player's hands on the headset's controller: aims it at an object and presses its buttons, through the Google VR
// stand-in, as a user would. The game's own arm model and raycaster do the rest.
public static class PlayerInput
{
	// Turns the controller towards the object's centre, so that the hand's ray goes through it after a few frames.
	public static void Aim(GameObject _target)
	{
		RaycastManager raycaster = RaycastManager.Instance;
		Transform ray = raycaster.m_remoteTransformOverride != null ? raycaster.m_remoteTransformOverride : raycaster.m_remoteTransform;
		Transform body = Camera.main.transform.parent;
		Collider collider = _target.GetComponentInChildren<Collider>();
		Vector3 point = collider != null ? collider.bounds.center : _target.transform.position;
		Quaternion toTarget = Quaternion.LookRotation(point - ray.position);
		// the ray's rotation in the hand, which the controller's orientation turns with the body
		Quaternion inHand = Quaternion.Inverse(body.rotation * GvrController.Orientation) * ray.rotation;
		Quaternion orientation = Quaternion.Inverse(body.rotation) * toTarget * Quaternion.Inverse(inHand);
		// half-way steps, as the arm model moves the hand as it turns; a unit quaternion, as the device gives
		orientation = Quaternion.Slerp(GvrController.Orientation, orientation, 0.5f);
		GvrController.SetOrientation(Quaternion.Euler(orientation.eulerAngles));
	}

	// Aims until the game's raycaster points at the object; false if it never does within the frames given.
	public static bool PointAt(GameObject _target, int _maxFrames = 30)
	{
		for (int i = 0; i < _maxFrames; i++)
		{
			Aim(_target);
			Engine.Step();
			if (IsPointing(_target))
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsPointing(GameObject _target)
	{
		VRStandardAssets.Utils.VRInteractiveItem item = RaycastManager.Instance.GetRemoteCurrentInteractiveItem();
		return item != null && item.transform.IsChildOf(_target.transform);
	}

	internal static float s_lastClickTime = float.NegativeInfinity;

	// Presses the click button for one frame. A user's clicks are apart: a second click within VRInput's double-click
	// time would be read as a double click, so this waits until that time has passed.
	public static void Click()
	{
		while (Time.unscaledTime - s_lastClickTime < 0.4f && Time.unscaledTime >= s_lastClickTime)
		{
			Engine.Step();
		}
		GvrController.Press(GvrController.Button.Click);
		Engine.Step();
		GvrController.Release(GvrController.Button.Click);
		Engine.Step();
		s_lastClickTime = Time.unscaledTime;
	}

	// The app button ("back"), which the game reads as cancel.
	public static void Back()
	{
		GvrController.Press(GvrController.Button.App);
		Engine.Step();
		GvrController.Release(GvrController.Button.App);
		Engine.Step();
	}
}
