// Stand-in for UnityEngine.Texture and Texture2D: a named image of a given size; holds no pixels.
namespace UnityEngine
{
	public class Texture : Object
	{
		private int m_width;
		private int m_height;

		protected Texture()
		{
		}

		public virtual int width
		{
			get { return m_width; }
			set { m_width = value; }
		}

		public virtual int height
		{
			get { return m_height; }
			set { m_height = value; }
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int _width, int _height)
		{
			width = _width;
			height = _height;
			name = string.Empty;
		}
	}
}
