// Stand-in for UnityEngine.PlayerPrefs: kept in memory (Engine.Reset empties it).
using System.Collections.Generic;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

		public static void SetInt(string _key, int _value) { s_values[_key] = _value; }
		public static void SetFloat(string _key, float _value) { s_values[_key] = _value; }
		public static void SetString(string _key, string _value) { s_values[_key] = _value; }

		public static int GetInt(string _key) { return GetInt(_key, 0); }
		public static float GetFloat(string _key) { return GetFloat(_key, 0f); }
		public static string GetString(string _key) { return GetString(_key, ""); }

		public static int GetInt(string _key, int _defaultValue)
		{
			object value;
			return s_values.TryGetValue(_key, out value) && value is int ? (int)value : _defaultValue;
		}

		public static float GetFloat(string _key, float _defaultValue)
		{
			object value;
			return s_values.TryGetValue(_key, out value) && value is float ? (float)value : _defaultValue;
		}

		public static string GetString(string _key, string _defaultValue)
		{
			object value;
			return s_values.TryGetValue(_key, out value) && value is string ? (string)value : _defaultValue;
		}

		public static bool HasKey(string _key) { return s_values.ContainsKey(_key); }
		public static void DeleteKey(string _key) { s_values.Remove(_key); }
		public static void DeleteAll() { s_values.Clear(); }
		/// <summary>
		/// Does nothing here, since the values live only in memory and are lost when the process
		/// ends, while Unity writes them to persistent storage.
		/// </summary>
		public static void Save() { }
	}
}
