// Stand-in for the project's modified copy of Google VR's sample GVRSample.AutoPlayVideo: starts the
// GvrVideoPlayerTexture beside it once it is initialized, and tells the game through its event bus (EventManager)
// that the video started (VideoStartedEvent, on which AIUtils starts the video's sound) and that it ended
// (VideoFinishedEvent). The project added prepareForNextVideo() (play again after a new videoURL) and
// waitForMovieRestart() (after a pause: post the sound-resume event once the video plays again).
using System.Collections;
using UnityEngine;

namespace GVRSample
{
	public class AutoPlayVideo : MonoBehaviour
	{
		GvrVideoPlayerTexture m_player;
		bool mb_started;
		bool mb_finished;

		void Awake()
		{
			m_player = GetComponent<GvrVideoPlayerTexture>();
		}

		void Update()
		{
			if (m_player == null)
			{
				return;
			}

			if (!mb_started && m_player.isInitialized())
			{
				mb_started = true;
				m_player.Play();
				SendEvent(new VideoStartedEvent());
			}
			else if (mb_started && !mb_finished && m_player.State == GvrVideoPlayerTexture.VideoState.Ended)
			{
				mb_finished = true;
				SendEvent(new VideoFinishedEvent());
			}
		}

		// The player has a new videoURL: prepare it and play it as a new video.
		public void prepareForNextVideo()
		{
			m_player.Init();
			mb_started = false;
			mb_finished = false;
		}

		// The player was told to play again after a pause: once it plays, post _wwiseEventID (the sound's resume) on _gameObject.
		public void waitForMovieRestart(uint _wwiseEventID, GameObject _gameObject)
		{
			StartCoroutine(WaitForMovieRestart(_wwiseEventID, _gameObject));
		}

		IEnumerator WaitForMovieRestart(uint _wwiseEventID, GameObject _gameObject)
		{
			while (m_player.State != GvrVideoPlayerTexture.VideoState.Playing)
			{
				yield return null;
			}
			AkSoundEngine.PostEvent(_wwiseEventID, _gameObject);
		}

		void SendEvent(GameplayEvent _event)
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.SendEvent(_event);
			}
		}
	}
}
