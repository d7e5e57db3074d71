/*
 * A Toggle subclass for menus that reports to a ButtonGroup and tints only its target graphic.
 * When it goes from Normal to Highlighted or Selected, it tells the group it was selected and can
 * play a button sound. After a click or submit, it tells the group its value changed.
 * SetParentButtonGroup must be called before any of this happens, because those calls use
 * parent_buttonGroup without a null check. Its value is read and written as 0 or 1 through isOn.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuItemToggle : Toggle, SelectableInterface
{
	/// <summary>
	/// Collects every Graphic in the children once, on first access, and then reuses that array.
	/// Children added later are not picked up.
	/// </summary>
	protected Graphic[] Graphics
	{
		get
		{
			if (m_graphics == null)
			{
				m_graphics = ( GetComponentsInChildren<Graphic>() );
			}

			return m_graphics;
		}
	}
	private Graphic[] m_graphics;

	private ButtonGroup parent_buttonGroup;
	/// <summary>
	/// Reads the state recorded by the last DoStateTransition, so Highlighted and Selected both
	/// count.
	/// </summary>
	public bool isHighlighted{ get{ return this.last_state == Selectable.SelectionState.Highlighted || this.last_state == Selectable.SelectionState.Selected; } }

	Selectable.SelectionState last_state;
	bool first_select_flag_;

	public void SetFirstSelectFlag()
	{
		first_select_flag_ = true;
	}

	public bool GetFirstSelectFlag()
	{
		return first_select_flag_;
	}

	private bool select_se_enabled_ = true;

	public void SetSelectSEEnabled(bool enabled)
	{
		select_se_enabled_ = enabled;
	}

	public void SetAutoControl(){}
	public void SetHighlighted(){}
	public void SetNormalstate(){}

	protected override void Start()
	{
		base.Start();
	}

	public override void Select()
	{
		base.Select();
	}

	public override void OnMove(AxisEventData eventData)
	{
		base.OnMove(eventData);
	}

	/// <summary>
	/// The group call and the sound run only on a change from Normal. Moving between Highlighted
	/// and Selected, or from Pressed, does neither.
	/// </summary>
	protected override void DoStateTransition(SelectionState state, bool instant)
	{
		if( state == Selectable.SelectionState.Highlighted || state == Selectable.SelectionState.Selected)
		{
			if(last_state == Selectable.SelectionState.Normal)
			{
				parent_buttonGroup.OnButtonSelected(this);

				if(select_se_enabled_)
				{
					MyApplication.SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON);
				}
			}
		}

		// Recorded after the check above, so the next transition compares against this state and
		// not the one before it.
		last_state = state;

		Color tintColor;
		switch (state)
		{
		case Selectable.SelectionState.Normal:
			tintColor = colors.normalColor;
			break;
		case Selectable.SelectionState.Highlighted:
		case Selectable.SelectionState.Selected:
			tintColor = colors.highlightedColor;
			break;
		case Selectable.SelectionState.Pressed:
			tintColor = colors.pressedColor;
			break;
		case Selectable.SelectionState.Disabled:
			tintColor = colors.disabledColor;
			break;
		default:
			tintColor = Color.black;
			break;
		}

		// ColorTint is the only transition handled. Any other mode throws while the object is
		// active in the hierarchy.
		if (gameObject.activeInHierarchy)
		{
			switch (transition)
			{
			case Transition.ColorTint:
				ColorTween(tintColor * colors.colorMultiplier, instant);
				break;
			default:
				throw new System.NotSupportedException();
			}
		}
	}

	public void SetParentButtonGroup(ButtonGroup buttonGroup)
	{
		parent_buttonGroup = buttonGroup;
	}

	void ColorTween(Color targetColor, bool instant)
	{
		if (targetGraphic == null)
			return;

		// An instant transition uses a duration of 0. The two true flags make the fade ignore time
		// scale and include alpha.
		targetGraphic.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
	}

	public GameObject GetObject()
	{
		return this.gameObject;
	}

	public MyButton GetButtonObject(){return null;}

	public float GetValue()
	{
		if(this.isOn)return 1.0f;
		return 0.0f;
	}

	/// <summary>
	/// Anything above 0.5 turns the toggle on. For example, 0.5 gives off and 0.51 gives on.
	/// </summary>
	public void SetValue(float value)
	{
		if(value > 0.5f)
		{
			this.isOn = true;
		}
		else
		{
			this.isOn = false;
		}
	}

	public bool GetValueAsBool()
	{
		return this.isOn;
	}

	public void SetValueAsBool( bool value )
	{
		SetValue( value ? 1.0f : 0.0f );
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		base.OnPointerClick(eventData);
		// The base call runs first, so the group reads the value after the click has toggled it.
		parent_buttonGroup.OnValueChanged(this);
	}
	public override void OnSubmit(BaseEventData eventData)
	{
		base.OnSubmit(eventData);
		parent_buttonGroup.OnValueChanged(this);
	}

	/// <summary>
	/// targetGraphic is taken away while the base disable logic runs, so that logic cannot recolour
	/// it. It is then put back so the toggle still has its graphic when enabled again.
	/// </summary>
	protected override void OnDisable()
	{
		Graphic tmp = this.targetGraphic;
		this.targetGraphic = null;
		base.OnDisable();
		this.targetGraphic = tmp;
	}
}
