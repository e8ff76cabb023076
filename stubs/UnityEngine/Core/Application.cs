// Stand-in for UnityEngine.Application (with RuntimePlatform and SystemLanguage) and UnityEngine.SystemInfo: a Linux
// player; OpenURL and Quit are recorded for the host (Engine.openedURLs, Engine.quitRequested).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Afrikaans = 0,
		Arabic = 1,
		Basque = 2,
		Belarusian = 3,
		Bulgarian = 4,
		Catalan = 5,
		Chinese = 6,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Estonian = 11,
		Faroese = 12,
		Finnish = 13,
		French = 14,
		German = 15,
		Greek = 16,
		Hebrew = 17,
		Hugarian = 18,
		Hungarian = 18,
		Icelandic = 19,
		Indonesian = 20,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Latvian = 24,
		Lithuanian = 25,
		Norwegian = 26,
		Polish = 27,
		Portuguese = 28,
		Romanian = 29,
		Russian = 30,
		SerboCroatian = 31,
		Slovak = 32,
		Slovenian = 33,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		Ukrainian = 38,
		Vietnamese = 39,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42
	}

	public class Application
	{
		public delegate void LogCallback(string _condition, string _stackTrace, LogType _type);

		/// <summary>Every log message, as Unity's (the host may listen; cleared by Engine.Reset).</summary>
		public static event LogCallback logMessageReceived;

		private static bool sb_runInBackground;
		private static int s_targetFrameRate = -1;

		/// <summary>
		/// This stub always answers true. Unity answers false in the Editor outside Play mode.
		/// </summary>
		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		/// <summary>
		/// This is a fixed string, whereas Unity answers the version set in the project's Player
		/// Settings.
		/// </summary>
		public static string version
		{
			get { return "1.0"; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return Engine.systemLanguage; }
		}

		public static bool runInBackground
		{
			get { return sb_runInBackground; }
			set { sb_runInBackground = value; }
		}

		public static int targetFrameRate
		{
			get { return s_targetFrameRate; }
			set { s_targetFrameRate = value; }
		}

		/// <summary>The folder the environment variable PERSISTENT_DATA_PATH names, else one under the temp folder; created.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Path.GetTempPath(), "unity-standin", "persistentDataPath");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string _url)
		{
			Engine.s_openedURLs.Add(_url);
		}

		public static void Quit()
		{
			Engine.sb_quitRequested = true;
		}

		internal static void Notify(string _condition, string _stackTrace, LogType _type)
		{
			LogCallback callback = logMessageReceived;
			if (callback != null)
			{
				callback(_condition, _stackTrace, _type);
			}
		}

		internal static void ResetState()
		{
			logMessageReceived = null;
			sb_runInBackground = false;
			s_targetFrameRate = -1;
		}
	}

	/// <summary>
	/// Each property here answers a fixed string. Unity reads these values from the device it runs
	/// on.
	/// </summary>
	public sealed class SystemInfo
	{
		public static string deviceModel
		{
			get { return "Stand-in Linux Player"; }
		}

		public static string deviceUniqueIdentifier
		{
			get { return "0123456789abcdef0123456789abcdef01234567"; }
		}

		public static string operatingSystem
		{
			get { return "Linux 5.0 64bit"; }
		}
	}
}
