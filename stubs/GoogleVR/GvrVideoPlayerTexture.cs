// Stand-in for Google VR 1.x GvrVideoPlayerTexture (the Daydream video player drawing into a texture). It plays
// nothing and keeps its state: Init() prepares the video at videoURL, Play() starts it, Pause() pauses it. Having no
// frames, a playing video ends on the frame after the one it started (or resumed) in.
using UnityEngine;

public class GvrVideoPlayerTexture : MonoBehaviour
{
	internal enum VideoState
	{
		None,		// not initialized
		Ready,
		Playing,
		Paused,
		Ended
	}

	public string videoURL;

	VideoState m_state = VideoState.None;
	int m_playFrame;

	internal VideoState State
	{
		get { return m_state; }
	}

	public void Init()
	{
		m_state = VideoState.Ready;
	}

	public bool isInitialized()
	{
		return m_state != VideoState.None;
	}

	public void Play()
	{
		if (m_state != VideoState.None)
		{
			m_state = VideoState.Playing;
			m_playFrame = Time.frameCount;
		}
	}

	public void Pause()
	{
		if (m_state == VideoState.Playing)
		{
			m_state = VideoState.Paused;
		}
	}

	void Update()
	{
		if (m_state == VideoState.Playing && Time.frameCount > m_playFrame)
		{
			m_state = VideoState.Ended;
		}
	}
}
