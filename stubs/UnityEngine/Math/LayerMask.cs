// Stand-in for UnityEngine.LayerMask: a 32-bit layer mask, and the layer-name table (filled by the host).
namespace UnityEngine
{
	public struct LayerMask
	{
		/// <summary>The 32 layer names; Unity's built-in ones preset, the rest set by the host (Engine.SetLayerName).</summary>
		internal static string[] s_layerNames = new string[]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", "",
		};

		private int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask _mask) { return _mask.m_Mask; }

		public static implicit operator LayerMask(int _intVal)
		{
			LayerMask mask;
			mask.m_Mask = _intVal;
			return mask;
		}

		/// <summary>The layer's index, or -1 when no layer has that name.</summary>
		public static int NameToLayer(string _layerName)
		{
			if (string.IsNullOrEmpty(_layerName))
			{
				return -1;
			}
			for (int i = 0; i < s_layerNames.Length; i++)
			{
				if (s_layerNames[i] == _layerName)
				{
					return i;
				}
			}
			return -1;
		}

		public static string LayerToName(int _layer)
		{
			if (_layer < 0 || _layer >= s_layerNames.Length)
			{
				return "";
			}
			return s_layerNames[_layer] ?? "";
		}

		/// <summary>The mask of the named layers; unknown names are skipped.</summary>
		public static int GetMask(params string[] _layerNames)
		{
			if (_layerNames == null)
			{
				return 0;
			}
			int mask = 0;
			foreach (string name in _layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}
}
