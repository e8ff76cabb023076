// Stand-in for Google VR 1.x GvrController (Daydream controller): a device whose button, touchpad and orientation
// state the host (Player) or a test sets through the methods at the bottom; the game reads it through the SDK's
// static properties. XxxDown / XxxUp are true during exactly one frame: the frame after the one in which the change
// was made (Time.frameCount + 1 at the time of the change), as the SDK computes them once per frame. The levels
// (ClickButton, AppButton, IsTouching, TouchPos, Orientation, Gyro) change at once. Everything is back at rest after
// UnityEngine.Engine.Reset() (see GvrDevice).
using UnityEngine;

public static class GvrController
{
	// The controller's buttons, for Press/Release.
	public enum Button
	{
		Click,	// the touchpad click
		App		// the app button
	}

	#region read by the game (SDK names)

	public static Quaternion Orientation
	{
		get { GvrDevice d = GvrDevice.Existing; return d != null ? d.m_orientation : Quaternion.identity; }
	}

	// Angular speed, radians per second, in the controller's space.
	public static Vector3 Gyro
	{
		get { GvrDevice d = GvrDevice.Existing; return d != null ? d.m_gyro : Vector3.zero; }
	}

	public static bool ClickButton
	{
		get { GvrDevice d = GvrDevice.Existing; return d != null && d.mb_clickButton; }
	}

	public static bool ClickButtonDown
	{
		get { GvrDevice d = GvrDevice.Existing; return d != null && d.m_clickDownFrame == Time.frameCount; }
	}

	public static bool ClickButtonUp
	{
		get { GvrDevice d = GvrDevice.Existing; return d != null && d.m_clickUpFrame == Time.frameCount; }
	}

	public static bool AppButton
	{
		get { GvrDevice d = GvrDevice.Existing; return d != null && d.mb_appButton; }
	}

	public static bool AppButtonDown
	{
		get { GvrDevice d = GvrDevice.Existing; return d != null && d.m_appDownFrame == Time.frameCount; }
	}

	public static bool AppButtonUp
	{
		get { GvrDevice d = GvrDevice.Existing; return d != null && d.m_appUpFrame == Time.frameCount; }
	}

	public static bool IsTouching
	{
		get { GvrDevice d = GvrDevice.Existing; return d != null && d.mb_touching; }
	}

	public static bool TouchDown
	{
		get { GvrDevice d = GvrDevice.Existing; return d != null && d.m_touchDownFrame == Time.frameCount; }
	}

	public static bool TouchUp
	{
		get { GvrDevice d = GvrDevice.Existing; return d != null && d.m_touchUpFrame == Time.frameCount; }
	}

	// Touchpad position, (0,0) top left to (1,1) bottom right as in the SDK; keeps its last value after release.
	public static Vector2 TouchPos
	{
		get { GvrDevice d = GvrDevice.Existing; return d != null ? d.m_touchPos : Vector2.zero; }
	}

	// This controller has no accelerometer and is never recentred.
	public static Vector3 Accel
	{
		// Always zero in this stub, unlike the SDK, where Accel reports the controller's
		// accelerometer.
		get { return Vector3.zero; }
	}

	public static bool Recentering
	{
		get { return false; }
	}

	public static bool Recentered
	{
		// Always false in this stub; in the SDK it is true for one frame after the user recentres
		// the controller.
		get { return false; }
	}

	#endregion

	#region set by the host or a test

	// Presses a button: no effect if it is already down.
	public static void Press(Button _button)
	{
		GvrDevice d = GvrDevice.Current;
		if (_button == Button.Click)
		{
			if (!d.mb_clickButton)
			{
				d.mb_clickButton = true;
				d.m_clickDownFrame = GvrDevice.NextFrame;
			}
		}
		else if (!d.mb_appButton)
		{
			d.mb_appButton = true;
			d.m_appDownFrame = GvrDevice.NextFrame;
		}
	}

	// Releases a button: no effect if it is not down.
	public static void Release(Button _button)
	{
		GvrDevice d = GvrDevice.Current;
		if (_button == Button.Click)
		{
			if (d.mb_clickButton)
			{
				d.mb_clickButton = false;
				d.m_clickUpFrame = GvrDevice.NextFrame;
			}
		}
		else if (d.mb_appButton)
		{
			d.mb_appButton = false;
			d.m_appUpFrame = GvrDevice.NextFrame;
		}
	}

	// Puts the finger on the touchpad at _position (a touch down if it was not touching), or moves it there.
	public static void SetTouch(Vector2 _position)
	{
		GvrDevice d = GvrDevice.Current;
		if (!d.mb_touching)
		{
			d.mb_touching = true;
			d.m_touchDownFrame = GvrDevice.NextFrame;
		}
		d.m_touchPos = _position;
	}

	// Lifts the finger from the touchpad: no effect if it is not touching. TouchPos keeps the last position.
	public static void ReleaseTouch()
	{
		GvrDevice d = GvrDevice.Current;
		if (d.mb_touching)
		{
			d.mb_touching = false;
			d.m_touchUpFrame = GvrDevice.NextFrame;
		}
	}

	public static void SetOrientation(Quaternion _orientation)
	{
		GvrDevice.Current.m_orientation = _orientation;
	}

	public static void SetGyro(Vector3 _gyro)
	{
		GvrDevice.Current.m_gyro = _gyro;
	}

	#endregion
}
