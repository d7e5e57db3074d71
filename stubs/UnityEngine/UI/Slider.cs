// Stand-in for UnityEngine.UI.Slider (Unity UI, left-to-right): keeps value within minValue..maxValue (whole
// numbers when wholeNumbers), fires onValueChanged when it changes, and steps it on a left or right move.
// No pointer positions exist, so a drag changes nothing.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		float m_Value;

		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		public float minValue = 0f;
		public float maxValue = 1f;
		public bool wholeNumbers;

		public virtual float value
		{
			get { return wholeNumbers ? (float)System.Math.Round(m_Value) : m_Value; }
			set { Set(value); }
		}

		float stepSize
		{
			get { return wholeNumbers ? 1f : (maxValue - minValue) * 0.1f; }
		}

		void Set(float input)
		{
			float newValue = Mathf.Clamp(input, minValue, maxValue);
			if (wholeNumbers) newValue = (float)System.Math.Round(newValue);
			if (m_Value == newValue) return;
			m_Value = newValue;
			onValueChanged.Invoke(newValue);
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
		}

		/// <summary>Left and right step the value when no selectable lies that way; up and down navigate.</summary>
		public override void OnMove(AxisEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				base.OnMove(eventData);
				return;
			}
			switch (eventData.moveDir)
			{
				case MoveDirection.Left:
					if (FindSelectableOnLeft() == null) Set(value - stepSize);
					else base.OnMove(eventData);
					break;
				case MoveDirection.Right:
					if (FindSelectableOnRight() == null) Set(value + stepSize);
					else base.OnMove(eventData);
					break;
				default:
					base.OnMove(eventData);
					break;
			}
		}

		public override Selectable FindSelectableOnLeft()
		{
			if (navigation.mode == Navigation.Mode.Automatic) return null;
			return base.FindSelectableOnLeft();
		}

		public override Selectable FindSelectableOnRight()
		{
			if (navigation.mode == Navigation.Mode.Automatic) return null;
			return base.FindSelectableOnRight();
		}
	}
}
