// Stand-in for UnityEngine.AndroidJavaObject, AndroidJavaClass and AndroidJavaRunnable: this is not Android, so
// constructing a Java object throws, as Unity does off Android, and the game's own fallbacks run.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string _className, params object[] _args)
		{
			throw new Exception("AndroidJavaObject is only supported on Android");
		}

		internal AndroidJavaObject()
		{
		}

		public void Call(string _methodName, params object[] _args) { throw NotOnAndroid(); }
		public T Call<T>(string _methodName, params object[] _args) { throw NotOnAndroid(); }
		public T CallStatic<T>(string _methodName, params object[] _args) { throw NotOnAndroid(); }
		public T GetStatic<T>(string _fieldName) { throw NotOnAndroid(); }

		/// <summary>
		/// Empty because no Java object is held here, whereas Unity's Dispose releases the Java
		/// reference the object keeps.
		/// </summary>
		public void Dispose()
		{
		}

		private static Exception NotOnAndroid()
		{
			return new Exception("AndroidJavaObject is only supported on Android");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string _className)
		{
			throw new Exception("AndroidJavaClass is only supported on Android");
		}
	}
}
