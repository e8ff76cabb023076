// Stand-in for UnityEngine.Debug (and LogType): the log goes to standard output (exceptions to standard error too)
// and to Application.logMessageReceived; drawing calls do nothing.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public class Debug
	{
		/// <summary>
		/// Always false in this stub, unlike Unity, which answers true in the Editor and in
		/// development builds.
		/// </summary>
		public static bool isDebugBuild
		{
			get { return false; }
		}

		public static void Log(object _message) { Write(LogType.Log, _message); }
		/// <summary>
		/// The context object is ignored here, whereas Unity links the console entry to it in the
		/// Editor.
		/// </summary>
		public static void Log(object _message, Object _context) { Write(LogType.Log, _message); }
		public static void LogFormat(string _format, params object[] _args) { Write(LogType.Log, string.Format(_format, _args)); }
		public static void LogFormat(Object _context, string _format, params object[] _args) { Write(LogType.Log, string.Format(_format, _args)); }
		public static void LogWarning(object _message) { Write(LogType.Warning, _message); }
		public static void LogWarning(object _message, Object _context) { Write(LogType.Warning, _message); }
		public static void LogWarningFormat(string _format, params object[] _args) { Write(LogType.Warning, string.Format(_format, _args)); }
		public static void LogError(object _message) { Write(LogType.Error, _message); }
		public static void LogError(object _message, Object _context) { Write(LogType.Error, _message); }
		public static void LogErrorFormat(string _format, params object[] _args) { Write(LogType.Error, string.Format(_format, _args)); }

		public static void LogException(Exception _exception)
		{
			LogException(_exception, null);
		}

		public static void LogException(Exception _exception, Object _context)
		{
			Engine.RecordException(_exception);
			string text = _exception.GetType().Name + ": " + _exception.Message;
			Console.Out.WriteLine(text);
			Console.Error.WriteLine(_exception.ToString());
			Application.Notify(text, _exception.StackTrace ?? "", LogType.Exception);
		}

		/// <summary>
		/// These draw nothing here; Unity shows the lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 _start, Vector3 _end) { }
		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color) { }
		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color, float _duration) { }
		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color, float _duration, bool _depthTest) { }
		public static void DrawRay(Vector3 _start, Vector3 _dir) { }
		public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color) { }
		public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color, float _duration) { }
		public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color, float _duration, bool _depthTest) { }

		private static void Write(LogType _type, object _message)
		{
			string text = _message != null ? _message.ToString() : "Null";
			switch (_type)
			{
				case LogType.Warning:
					Console.Out.WriteLine("Warning: " + text);
					break;
				case LogType.Error:
					Console.Out.WriteLine("Error: " + text);
					break;
				default:
					Console.Out.WriteLine(text);
					break;
			}
			Application.Notify(text, "", _type);
		}
	}
}
