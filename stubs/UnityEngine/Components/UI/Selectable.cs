// Stand-in for UnityEngine.UI.Selectable, Button and Slider: hold their state and invoke their events as Unity does; take no pointer input.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		private bool mb_interactable = true;

		protected Selectable()
		{
		}

		public bool interactable
		{
			get { return mb_interactable; }
			set { mb_interactable = value; }
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent m_onClick = new ButtonClickedEvent();

		protected Button()
		{
		}

		public ButtonClickedEvent onClick
		{
			get { return m_onClick; }
			set { m_onClick = value; }
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		private float m_minValue;
		private float m_maxValue = 1f;
		private float m_value;
		private SliderEvent m_onValueChanged = new SliderEvent();

		protected Slider()
		{
		}

		public float minValue
		{
			get { return m_minValue; }
			set
			{
				if (m_minValue != value)
				{
					m_minValue = value;
					Set(m_value);
				}
			}
		}

		public float maxValue
		{
			get { return m_maxValue; }
			set
			{
				if (m_maxValue != value)
				{
					m_maxValue = value;
					Set(m_value);
				}
			}
		}

		// Clamped to [minValue, maxValue]; a change invokes onValueChanged.
		public float value
		{
			get { return m_value; }
			set { Set(value); }
		}

		public SliderEvent onValueChanged
		{
			get { return m_onValueChanged; }
			set { m_onValueChanged = value; }
		}

		private void Set(float _input)
		{
			// Unity's Slider also rounds here when wholeNumbers is set. This stub has no
			// wholeNumbers, so stored values stay fractional.
			float newValue = Mathf.Clamp(_input, m_minValue, m_maxValue);
			if (m_value == newValue)
			{
				return;
			}
			m_value = newValue;
			m_onValueChanged.Invoke(newValue);
		}
	}
}
