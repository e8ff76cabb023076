// Stand-in for UnityEngine.Resources and UnityEngine.TextAsset: Load answers the assets the host registered
// (Engine.RegisterResource), else the files shipped under a "Resources" folder next to the running assemblies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] m_bytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string _text)
		{
			m_bytes = Encoding.UTF8.GetBytes(_text ?? "");
		}

		internal TextAsset(byte[] _bytes)
		{
			m_bytes = _bytes;
		}

		public string text
		{
			get
			{
				int start = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, start, m_bytes.Length - start);
			}
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public sealed class Resources
	{
		private static readonly Dictionary<string, TextAsset> s_textAssets = new Dictionary<string, TextAsset>();

		public static Object Load(string _path)
		{
			return Load(_path, typeof(Object));
		}

		public static T Load<T>(string _path) where T : Object
		{
			return (T)Load(_path, typeof(T));
		}

		public static Object Load(string _path, Type _systemTypeInstance)
		{
			if (_path == null)
			{
				return null;
			}
			Object registered;
			if (Engine.s_resources.TryGetValue(_path, out registered) && registered != null)
			{
				return _systemTypeInstance.IsInstanceOfType(registered) ? registered : null;
			}
			// Only text assets come from files here, so any other type gives null unless the host
			// registered it, while Unity can load any asset type from a Resources folder.
			if (!_systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				return null;
			}
			return LoadTextAsset(_path);
		}

		private static TextAsset LoadTextAsset(string _path)
		{
			TextAsset asset;
			if (s_textAssets.TryGetValue(_path, out asset))
			{
				return asset;
			}
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", _path.Replace('\\', '/'));
			string directory = Path.GetDirectoryName(full);
			string fileName = Path.GetFileName(full);
			if (!Directory.Exists(directory))
			{
				return null;
			}
			foreach (string file in Directory.GetFiles(directory, fileName + ".*"))
			{
				string extension = Path.GetExtension(file);
				if (Path.GetFileNameWithoutExtension(file) != fileName || extension == ".meta" || extension == ".cs")
				{
					continue;
				}
				asset = new TextAsset(File.ReadAllBytes(file));
				asset.name = fileName;
				s_textAssets[_path] = asset;
				return asset;
			}
			return null;
		}

		internal static void Clear()
		{
			s_textAssets.Clear();
		}
	}
}
