using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Shared yield instructions for coroutines, so that waiting does not allocate each time.
public static class Yielders
{
	/// <summary>
	/// Cached per exact float value, so each distinct duration adds an entry that is never removed.
	/// </summary>
	private static Dictionary<float, WaitForSeconds> s_waitForSeconds = new Dictionary<float, WaitForSeconds>();
	private static WaitForEndOfFrame s_endOfFrame = new WaitForEndOfFrame();

	public static WaitForEndOfFrame EndOfFrame
	{
		get { return s_endOfFrame; }
	}

	public static WaitForSeconds Get(float _seconds)
	{
		WaitForSeconds wait;
		if (!s_waitForSeconds.TryGetValue(_seconds, out wait))
		{
			wait = new WaitForSeconds(_seconds);
			s_waitForSeconds[_seconds] = wait;
		}
		return wait;
	}

	// yield return Yielders.GetFrame(n) waits n frames
	public static IEnumerator GetFrame(int _frameCount)
	{
		// A count of zero or less ends at once without waiting a frame.
		for (int i = 0; i < _frameCount; i++)
		{
			yield return null;
		}
	}
}
