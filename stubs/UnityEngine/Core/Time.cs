// Stand-in for UnityEngine.Time: advanced by the frame loop (Engine.Step), never by the wall clock.
namespace UnityEngine
{
	public sealed class Time
	{
		/// <summary>Tolerance of the loop's time comparisons (WaitForSeconds, Invoke, delayed Destroy, fixed steps).</summary>
		internal const double k_epsilon = 1e-5;

		internal static double s_time;
		internal static double s_fixedTime;
		internal static double s_unscaledTime;
		internal static double s_realtime;
		internal static double s_levelLoadTime;
		internal static float s_deltaTime;
		internal static float s_unscaledDeltaTime;
		internal static int s_frameCount;
		internal static bool s_inFixedStep;
		private static float s_timeScale = 1f;
		private static float s_fixedDeltaTime = 0.02f;
		private static float s_maximumDeltaTime = 1f / 3f;

		/// <summary>Time.time in double precision, for the loop's schedules.</summary>
		internal static double Now
		{
			get { return s_inFixedStep ? s_fixedTime : s_time; }
		}

		/// <summary>Scaled time at the start of this frame (Time.fixedTime inside FixedUpdate).</summary>
		public static float time
		{
			get { return (float)(s_inFixedStep ? s_fixedTime : s_time); }
		}

		public static float deltaTime
		{
			get { return s_inFixedStep ? s_fixedDeltaTime : s_deltaTime; }
		}

		public static float fixedTime
		{
			get { return (float)s_fixedTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		public static float maximumDeltaTime
		{
			get { return s_maximumDeltaTime; }
			set { s_maximumDeltaTime = value; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_unscaledDeltaTime; }
		}

		public static float unscaledTime
		{
			get { return (float)s_unscaledTime; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)s_realtime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(s_time - s_levelLoadTime); }
		}

		public static float smoothDeltaTime
		{
			get { return s_deltaTime; }
		}

		public static int frameCount
		{
			get { return s_frameCount; }
		}

		public static float timeScale
		{
			get { return s_timeScale; }
			set
			{
				if (value < 0f)
				{
					Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100.");
					return;
				}
				s_timeScale = value;
			}
		}

		/// <summary>Starts a frame: advances the clocks by _deltaTime (scaled by timeScale where Unity scales it).</summary>
		internal static void BeginFrame(float _deltaTime)
		{
			s_frameCount++;
			s_unscaledDeltaTime = _deltaTime;
			s_deltaTime = _deltaTime * s_timeScale;
			s_time += s_deltaTime;
			s_unscaledTime += _deltaTime;
			s_realtime += _deltaTime;
		}

		/// <summary>Enters the next fixed step if scaled time has reached it.</summary>
		internal static bool NextFixedStep()
		{
			if (s_fixedTime + s_fixedDeltaTime > s_time + k_epsilon)
			{
				return false;
			}
			s_fixedTime += s_fixedDeltaTime;
			return true;
		}

		internal static void LevelLoaded()
		{
			s_levelLoadTime = s_time;
		}

		internal static void Reset()
		{
			s_time = 0;
			s_fixedTime = 0;
			s_unscaledTime = 0;
			s_realtime = 0;
			s_levelLoadTime = 0;
			s_deltaTime = 0f;
			s_unscaledDeltaTime = 0f;
			s_frameCount = 0;
			s_inFixedStep = false;
			s_timeScale = 1f;
			s_fixedDeltaTime = 0.02f;
			s_maximumDeltaTime = 1f / 3f;
		}
	}
}
