// Stand-in for UnityEngine.Material: keeps its shader and the colours, floats, vectors, textures and texture offsets set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private static readonly int s_colorId = Shader.PropertyToID("_Color");
		private static readonly int s_mainTexId = Shader.PropertyToID("_MainTex");

		private Shader m_shader;
		// Colours and vectors share their storage, as in Unity.
		private Dictionary<int, Vector4> m_vectors = new Dictionary<int, Vector4>();
		private Dictionary<int, float> m_floats = new Dictionary<int, float>();
		private Dictionary<int, Texture> m_textures = new Dictionary<int, Texture>();
		private Dictionary<int, Vector2> m_textureOffsets = new Dictionary<int, Vector2>();

		// The renderer this material was instantiated for by Renderer.material(s), if any.
		[System.NonSerialized] internal Renderer m_instanceOwner;

		public Material(Shader _shader)
		{
			m_shader = _shader;
			name = string.Empty;
		}

		public Material(Material _source)
		{
			name = _source.name;
			CopyFrom(_source);
		}

		public Shader shader
		{
			get { return m_shader; }
			set { m_shader = value; }
		}

		/// <summary>
		/// This stub always reads and writes _Color here. Unity uses the shader's main colour
		/// property, which is _Color by default but can be another property marked [MainColor]. The
		/// same holds for mainTexture with _MainTex and [MainTexture].
		/// </summary>
		public Color color
		{
			get { return GetColor(s_colorId); }
			set { SetColor(s_colorId, value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture(s_mainTexId); }
			set { SetTexture(s_mainTexId, value); }
		}

		/// <summary>
		/// Unity asks the shader whether it declares the property; this stub has no shader
		/// properties, so it answers true only for names set on this material and for _Color and
		/// _MainTex.
		/// </summary>
		public bool HasProperty(string _name)
		{
			return HasProperty(Shader.PropertyToID(_name));
		}

		// True for a property that was set on this material, and for the standard _Color and _MainTex.
		public bool HasProperty(int _nameID)
		{
			return _nameID == s_colorId || _nameID == s_mainTexId || m_vectors.ContainsKey(_nameID) || m_floats.ContainsKey(_nameID)
				|| m_textures.ContainsKey(_nameID) || m_textureOffsets.ContainsKey(_nameID);
		}

		public void SetColor(string _name, Color _color)
		{
			SetColor(Shader.PropertyToID(_name), _color);
		}

		public void SetColor(int _nameID, Color _color)
		{
			m_vectors[_nameID] = new Vector4(_color.r, _color.g, _color.b, _color.a);
		}

		public Color GetColor(string _name)
		{
			return GetColor(Shader.PropertyToID(_name));
		}

		// An unset _Color is white (the standard shaders' default); other unset colours are (0, 0, 0, 0).
		public Color GetColor(int _nameID)
		{
			Vector4 value;
			if (m_vectors.TryGetValue(_nameID, out value))
			{
				return new Color(value.x, value.y, value.z, value.w);
			}
			return _nameID == s_colorId ? new Color(1f, 1f, 1f, 1f) : new Color(0f, 0f, 0f, 0f);
		}

		public void SetVector(string _name, Vector4 _vector)
		{
			SetVector(Shader.PropertyToID(_name), _vector);
		}

		public void SetVector(int _nameID, Vector4 _vector)
		{
			m_vectors[_nameID] = _vector;
		}

		public Vector4 GetVector(string _name)
		{
			return GetVector(Shader.PropertyToID(_name));
		}

		public Vector4 GetVector(int _nameID)
		{
			Color color = GetColor(_nameID);
			return new Vector4(color.r, color.g, color.b, color.a);
		}

		public void SetFloat(string _name, float _value)
		{
			SetFloat(Shader.PropertyToID(_name), _value);
		}

		public void SetFloat(int _nameID, float _value)
		{
			m_floats[_nameID] = _value;
		}

		public float GetFloat(string _name)
		{
			return GetFloat(Shader.PropertyToID(_name));
		}

		public float GetFloat(int _nameID)
		{
			float value;
			return m_floats.TryGetValue(_nameID, out value) ? value : 0f;
		}

		public void SetTexture(string _name, Texture _texture)
		{
			SetTexture(Shader.PropertyToID(_name), _texture);
		}

		public void SetTexture(int _nameID, Texture _texture)
		{
			m_textures[_nameID] = _texture;
		}

		public Texture GetTexture(string _name)
		{
			return GetTexture(Shader.PropertyToID(_name));
		}

		public Texture GetTexture(int _nameID)
		{
			Texture texture;
			return m_textures.TryGetValue(_nameID, out texture) ? texture : null;
		}

		public void SetTextureOffset(string _name, Vector2 _offset)
		{
			m_textureOffsets[Shader.PropertyToID(_name)] = _offset;
		}

		public Vector2 GetTextureOffset(string _name)
		{
			Vector2 offset;
			return m_textureOffsets.TryGetValue(Shader.PropertyToID(_name), out offset) ? offset : new Vector2(0f, 0f);
		}

		private void CopyFrom(Material _source)
		{
			m_shader = _source.m_shader;
			m_vectors = new Dictionary<int, Vector4>(_source.m_vectors);
			m_floats = new Dictionary<int, float>(_source.m_floats);
			m_textures = new Dictionary<int, Texture>(_source.m_textures);
			m_textureOffsets = new Dictionary<int, Vector2>(_source.m_textureOffsets);
		}
	}
}
