// Stand-in for UnityEngine.Light, LightmapSettings, LightmapData and LightProbes: hold the lighting values set on them; light nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		private Color m_color = new Color(1f, 1f, 1f, 1f);
		private float m_intensity = 1f;

		private Light()
		{
		}

		public Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		public float intensity
		{
			get { return m_intensity; }
			set { m_intensity = value; }
		}
	}

	public sealed class LightmapData
	{
		// The Unity 5.4 name of the lightmap's colour texture.
		public Texture2D lightmapFar { get; set; }
	}

	public sealed class LightProbes : Object
	{
		private SphericalHarmonicsL2[] m_bakedProbes = new SphericalHarmonicsL2[0];

		internal LightProbes()
		{
		}

		public SphericalHarmonicsL2[] bakedProbes
		{
			get { return (SphericalHarmonicsL2[])m_bakedProbes.Clone(); }
			set { m_bakedProbes = value != null ? (SphericalHarmonicsL2[])value.Clone() : new SphericalHarmonicsL2[0]; }
		}
	}

	// The game's scenes are baked with light probes, so there is a LightProbes object from the start (and after Engine.Reset).
	public sealed class LightmapSettings : Object
	{
		private static LightmapData[] s_lightmaps = new LightmapData[0];
		private static LightProbes s_lightProbes = new LightProbes();

		static LightmapSettings()
		{
			Engine.onReset += ResetState;
		}

		private LightmapSettings()
		{
		}

		private static void ResetState()
		{
			s_lightmaps = new LightmapData[0];
			s_lightProbes = new LightProbes();
		}

		public static LightmapData[] lightmaps
		{
			get { return (LightmapData[])s_lightmaps.Clone(); }
			set { s_lightmaps = value != null ? (LightmapData[])value.Clone() : new LightmapData[0]; }
		}

		public static LightProbes lightProbes
		{
			get { return s_lightProbes; }
			set { s_lightProbes = value; }
		}
	}
}
