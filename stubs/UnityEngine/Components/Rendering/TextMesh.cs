// Stand-in for UnityEngine.TextMesh: holds its text and colour; draws nothing.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		private string m_text = string.Empty;
		private Color m_color = new Color(1f, 1f, 1f, 1f);

		private TextMesh()
		{
		}

		public string text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		public Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}
	}
}
