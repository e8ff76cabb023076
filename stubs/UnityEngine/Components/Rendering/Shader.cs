// Stand-in for UnityEngine.Shader: a named shader (Find answers one per name) and the property-name-to-id table.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> s_propertyIds = new Dictionary<string, int>();
		private static readonly List<string> s_propertyNames = new List<string>();
		private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		private Shader()
		{
		}

		// The shader of that name (the same object each time, as Unity's loaded shader).
		public static Shader Find(string _name)
		{
			if (_name == null)
			{
				return null;
			}
			lock (s_shaders)
			{
				Shader shader;
				if (!s_shaders.TryGetValue(_name, out shader) || shader == null)
				{
					shader = new Shader();
					shader.name = _name;
					s_shaders[_name] = shader;
				}
				return shader;
			}
		}

		// A stable id per property name, for the whole run.
		public static int PropertyToID(string _name)
		{
			if (_name == null)
			{
				_name = string.Empty;
			}
			lock (s_propertyIds)
			{
				int id;
				if (!s_propertyIds.TryGetValue(_name, out id))
				{
					id = s_propertyNames.Count;
					s_propertyNames.Add(_name);
					s_propertyIds[_name] = id;
				}
				return id;
			}
		}

		internal static string IDToPropertyName(int _id)
		{
			lock (s_propertyIds)
			{
				return (_id >= 0 && _id < s_propertyNames.Count) ? s_propertyNames[_id] : null;
			}
		}
	}
}
