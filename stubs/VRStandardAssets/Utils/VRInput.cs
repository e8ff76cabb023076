// Stand-in for the project's modified copy of Unity's VR Samples VRStandardAssets.Utils.VRInput: turns the Daydream
// controller (the GvrController stand-in) into events, once per frame in Update:
//   touchpad touched         -> OnTouch          touchpad released -> OnRelease (and a swipe, see below)
//   touchpad click down      -> OnDown           click up          -> OnUp, then OnClick, or OnDoubleClick instead
//                                                                     when the previous click up was less than
//                                                                     m_DoubleClickTime (0.3 s of Time.unscaledTime: the pause menus run at time scale 0) ago
//   app button down          -> OnCancel         app button up     -> OnCancelUp
//   every frame              -> OnSwipe(direction, GvrController.TouchPos), direction NONE but on the frame the
//                               touchpad is released after the finger moved at least m_SwipeMinLength (0.2 of the
//                               pad) from where it touched: the main axis of that move gives the direction, with the
//                               SDK's touchpad axes (y grows downwards: a move towards the bottom is DOWN).
// The project added the static Instance (set in Awake), OnTouch/OnRelease/OnCancelUp, IsTouching() and the
// touch position in OnSwipe.
using System;
using UnityEngine;

namespace VRStandardAssets.Utils
{
	public class VRInput : MonoBehaviour
	{
		public enum SwipeDirection
		{
			NONE,
			UP,
			DOWN,
			LEFT,
			RIGHT
		}

		public event Action<SwipeDirection, Vector2> OnSwipe;
		public event Action OnClick;
		public event Action OnDown;
		public event Action OnUp;
		public event Action OnDoubleClick;
		public event Action OnCancel;
		public event Action OnCancelUp;
		public event Action OnTouch;
		public event Action OnRelease;

		[SerializeField] private float m_DoubleClickTime = 0.3f;
		[SerializeField] private float m_SwipeMinLength = 0.2f;

		static VRInput m_instance;

		Vector2 m_touchDownPosition;
		float m_lastClickUpTime = float.NegativeInfinity;

		public static VRInput Instance
		{
			get { return m_instance; }
		}

		public bool IsTouching()
		{
			return GvrController.IsTouching;
		}

		void Awake()
		{
			m_instance = this;
		}

		void Update()
		{
			SwipeDirection swipe = SwipeDirection.NONE;

			if (GvrController.TouchDown)
			{
				m_touchDownPosition = GvrController.TouchPos;
				if (OnTouch != null)
					OnTouch();
			}

			if (GvrController.TouchUp)
			{
				swipe = DetectSwipe(GvrController.TouchPos - m_touchDownPosition);
				if (OnRelease != null)
					OnRelease();
			}

			if (OnSwipe != null)
				OnSwipe(swipe, GvrController.TouchPos);

			if (GvrController.ClickButtonDown)
			{
				if (OnDown != null)
					OnDown();
			}

			if (GvrController.ClickButtonUp)
			{
				if (OnUp != null)
					OnUp();

				if (Time.unscaledTime - m_lastClickUpTime < m_DoubleClickTime)
				{
					if (OnDoubleClick != null)
						OnDoubleClick();
				}
				else
				{
					if (OnClick != null)
						OnClick();
				}
				m_lastClickUpTime = Time.unscaledTime;
			}

			if (GvrController.AppButtonDown)
			{
				if (OnCancel != null)
					OnCancel();
			}

			if (GvrController.AppButtonUp)
			{
				if (OnCancelUp != null)
					OnCancelUp();
			}
		}

		SwipeDirection DetectSwipe(Vector2 _move)
		{
			if (_move.magnitude < m_SwipeMinLength)
				return SwipeDirection.NONE;

			if (Mathf.Abs(_move.y) >= Mathf.Abs(_move.x))
				return _move.y > 0f ? SwipeDirection.DOWN : SwipeDirection.UP;

			return _move.x > 0f ? SwipeDirection.RIGHT : SwipeDirection.LEFT;
		}
	}
}
