// Stand-in for UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer: hold their materials and enabled state; draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool mb_enabled = true;
		// Never changed in place: a clone made by Instantiate may share the array.
		private Material[] m_materials = new Material[0];

		protected Renderer()
		{
		}

		public bool enabled
		{
			get { return mb_enabled; }
			set { mb_enabled = value; }
		}

		// Nothing is culled: a renderer is visible while it is enabled on an active object.
		public bool isVisible
		{
			get { return mb_enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set
			{
				Material[] materials = m_materials.Length > 0 ? (Material[])m_materials.Clone() : new Material[1];
				materials[0] = value;
				m_materials = materials;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set { m_materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		// As Unity: reading it replaces the first material by a copy of its own, which it keeps from then on.
		public Material material
		{
			get
			{
				if (m_materials.Length == 0)
				{
					return null;
				}
				InstantiateMaterials(1);
				return m_materials[0];
			}
			set { sharedMaterial = value; }
		}

		// As Unity: reading them replaces every material by a copy of its own; the array is a copy.
		public Material[] materials
		{
			get
			{
				InstantiateMaterials(m_materials.Length);
				return (Material[])m_materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		private void InstantiateMaterials(int _count)
		{
			Material[] materials = null;
			for (int i = 0; i < _count; i++)
			{
				Material source = m_materials[i];
				if (source == null || ReferenceEquals(source.m_instanceOwner, this))
				{
					continue;
				}
				if (materials == null)
				{
					materials = (Material[])m_materials.Clone();
				}
				Material instance = new Material(source);
				instance.name = source.name + " (Instance)";
				instance.m_instanceOwner = this;
				materials[i] = instance;
			}
			if (materials != null)
			{
				m_materials = materials;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		protected MeshRenderer()
		{
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		protected SkinnedMeshRenderer()
		{
		}
	}
}
