// Stand-in for UnityEngine.Rect: an axis-aligned 2D rectangle (x, y, width, height).
namespace UnityEngine
{
	public struct Rect
	{
		private float m_XMin;
		private float m_YMin;
		private float m_Width;
		private float m_Height;

		public Rect(float _x, float _y, float _width, float _height)
		{
			m_XMin = _x;
			m_YMin = _y;
			m_Width = _width;
			m_Height = _height;
		}

		public Rect(Vector2 _position, Vector2 _size)
		{
			m_XMin = _position.x;
			m_YMin = _position.y;
			m_Width = _size.x;
			m_Height = _size.y;
		}

		public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }

		public float x { get { return m_XMin; } set { m_XMin = value; } }
		public float y { get { return m_YMin; } set { m_YMin = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		public Vector2 position
		{
			get { return new Vector2(m_XMin, m_YMin); }
			set { m_XMin = value.x; m_YMin = value.y; }
		}

		public Vector2 size
		{
			get { return new Vector2(m_Width, m_Height); }
			set { m_Width = value.x; m_Height = value.y; }
		}

		public Vector2 center
		{
			get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); }
			set { m_XMin = value.x - m_Width / 2f; m_YMin = value.y - m_Height / 2f; }
		}

		public Vector2 min { get { return new Vector2(xMin, yMin); } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } }

		public float xMin
		{
			get { return m_XMin; }
			set { float oldXMax = xMax; m_XMin = value; m_Width = oldXMax - m_XMin; }
		}

		public float yMin
		{
			get { return m_YMin; }
			set { float oldYMax = yMax; m_YMin = value; m_Height = oldYMax - m_YMin; }
		}

		public float xMax
		{
			get { return m_Width + m_XMin; }
			set { m_Width = value - m_XMin; }
		}

		public float yMax
		{
			get { return m_Height + m_YMin; }
			set { m_Height = value - m_YMin; }
		}

		public bool Contains(Vector2 _point)
		{
			return _point.x >= xMin && _point.x < xMax && _point.y >= yMin && _point.y < yMax;
		}

		public bool Contains(Vector3 _point)
		{
			return _point.x >= xMin && _point.x < xMax && _point.y >= yMin && _point.y < yMax;
		}

		public bool Overlaps(Rect _other)
		{
			return _other.xMax > xMin && _other.xMin < xMax && _other.yMax > yMin && _other.yMin < yMax;
		}

		public static bool operator ==(Rect _lhs, Rect _rhs)
		{
			return _lhs.x == _rhs.x && _lhs.y == _rhs.y && _lhs.width == _rhs.width && _lhs.height == _rhs.height;
		}

		public static bool operator !=(Rect _lhs, Rect _rhs) { return !(_lhs == _rhs); }

		public override bool Equals(object _other)
		{
			return _other is Rect && this == (Rect)_other;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return "(x:" + FloatFormat.Fixed(x, 2) + ", y:" + FloatFormat.Fixed(y, 2) + ", width:" + FloatFormat.Fixed(width, 2) + ", height:" + FloatFormat.Fixed(height, 2) + ")";
		}
	}
}
