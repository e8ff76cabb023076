// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Image and Text: hold their colour, material and text; draw nothing.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		private static Material s_defaultGraphicMaterial;

		private Color m_color = new Color(1f, 1f, 1f, 1f);
		private Material m_material;

		public virtual Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		// The material set on it, else the canvas's default UI material.
		public virtual Material material
		{
			get
			{
				if (m_material != null)
				{
					return m_material;
				}
				if (s_defaultGraphicMaterial == null)
				{
					s_defaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
					s_defaultGraphicMaterial.name = "Default UI Material";
				}
				return s_defaultGraphicMaterial;
			}
			set { m_material = value; }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		protected Image()
		{
		}
	}

	public class Text : MaskableGraphic
	{
		private string m_text = string.Empty;

		protected Text()
		{
		}

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? string.Empty; }
		}
	}
}
