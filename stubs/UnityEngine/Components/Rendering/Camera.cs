// Stand-in for UnityEngine.Camera: holds its view settings; Camera.main is found as Unity finds it; renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		// The enabled cameras, in the order they were enabled.
		private static readonly List<Camera> s_enabledCameras = new List<Camera>();

		private float m_nearClipPlane = 0.3f;
		private float m_farClipPlane = 1000f;
		private int m_cullingMask = -1;
		private Color m_backgroundColor = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);

		private Camera()
		{
		}

		// The first enabled camera on an active object tagged "MainCamera", or null.
		public static Camera main
		{
			get
			{
				for (int i = 0; i < s_enabledCameras.Count; i++)
				{
					Camera camera = s_enabledCameras[i];
					if (camera == null)
					{
						s_enabledCameras.RemoveAt(i--);
						continue;
					}
					if (camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == "MainCamera")
					{
						return camera;
					}
				}
				return null;
			}
		}

		public float nearClipPlane
		{
			get { return m_nearClipPlane; }
			set { m_nearClipPlane = value; }
		}

		public float farClipPlane
		{
			get { return m_farClipPlane; }
			set { m_farClipPlane = value; }
		}

		public int cullingMask
		{
			get { return m_cullingMask; }
			set { m_cullingMask = value; }
		}

		public Color backgroundColor
		{
			get { return m_backgroundColor; }
			set { m_backgroundColor = value; }
		}

		private void OnEnable()
		{
			if (!s_enabledCameras.Contains(this))
			{
				s_enabledCameras.Add(this);
			}
		}

		private void OnDisable()
		{
			s_enabledCameras.Remove(this);
		}
	}
}
