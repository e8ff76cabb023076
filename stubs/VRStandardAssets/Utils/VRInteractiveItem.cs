// Stand-in for the project's modified copy of Unity's VR Samples VRStandardAssets.Utils.VRInteractiveItem: an object
// the player can point at. The raycasters (the project's RaycastManager, the tools) call Over/Out/Click... on it;
// each call raises the matching event. The project added Touch(), Release() and m_raycastInput, the ray (remote or
// camera) that may select it.
using System;
using UnityEngine;

namespace VRStandardAssets.Utils
{
	public class VRInteractiveItem : MonoBehaviour
	{
		public event Action OnOver;
		public event Action OnOut;
		public event Action OnClick;
		public event Action OnDoubleClick;
		public event Action OnUp;
		public event Action OnDown;
		public event Action OnTouch;
		public event Action OnRelease;

		public RaycastManager.RaycastInput m_raycastInput;

		protected bool m_IsOver;

		public bool IsOver
		{
			get { return m_IsOver; }
		}

		public void Over()
		{
			m_IsOver = true;
			if (OnOver != null)
				OnOver();
		}

		public void Out()
		{
			m_IsOver = false;
			if (OnOut != null)
				OnOut();
		}

		public void Click()
		{
			if (OnClick != null)
				OnClick();
		}

		public void DoubleClick()
		{
			if (OnDoubleClick != null)
				OnDoubleClick();
		}

		public void Up()
		{
			if (OnUp != null)
				OnUp();
		}

		public void Down()
		{
			if (OnDown != null)
				OnDown();
		}

		public void Touch()
		{
			if (OnTouch != null)
				OnTouch();
		}

		public void Release()
		{
			if (OnRelease != null)
				OnRelease();
		}
	}
}
