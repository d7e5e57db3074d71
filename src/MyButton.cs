/*
 * A Unity UI button that adds a second tinted graphic, select and click sound effects, and
 * reporting to an optional ButtonGroup. DoStateTransition plays the select sound and notifies the
 * group only on a move from Normal into Selected or Highlighted, using last_state, and copies the
 * colour tint onto m_TargetGraphic2. SetHighlighted and SetNormalstate force one visual state,
 * make the button non-interactable and freeze later transitions; SetAutoControl lifts the freeze
 * unless the unselectable flag is set. Clicks go through the private OnClick handler that
 * SetParentButtonGroup or SetOnClickCallback installs, which plays the click sound, then calls the
 * group, then the callback.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using uTools;
using Debug = UnityEngine.Debug;

/** @brief ボタン */
public class MyButton : Button, SelectableInterface
{
	/// <summary>
	/// While true, DoStateTransition returns at once, so no colour change, sound or group
	/// notification happens; SetHighlighted and SetNormalstate set it, and Start and SetAutoControl
	/// clear it.
	/// </summary>
	private bool disable_transition;	// !< 遷移を禁止する
	
	private bool select_se_enabled = true;
	private bool click_se_enabled = true;
	
	private ButtonGroup parent_group;	// !< 親ボタングループ
	public Graphic m_TargetGraphic2;	// !< 遷移対象のグラフィック（増やしました）
	
	/// <summary>
	/// State from the previous DoStateTransition call; the select sound fires only when this was
	/// Normal, so going from Highlighted to Selected does not play it again.
	/// </summary>
	private SelectionState last_state;

	private OnClickCallBack on_click_callback_;

	/// <summary>
	/// While true, SetAutoControl does nothing, so a button frozen by SetNormalstate stays
	/// non-interactable.
	/// </summary>
	private bool unselectable_flag;

	/// <summary>
	/// Set by SetFirstSelectFlag and read by GetFirstSelectFlag; nothing in this class clears it.
	/// </summary>
	private bool first_select_flag_;
	
	internal delegate void OnClickCallBack();

	/**
	 @brief 初回の選択であることを設定
	*/
	public void SetFirstSelectFlag()
	{
		first_select_flag_  = true;
	}
	
	
	/**
	 @brief 初回の選択かどうか
	 @return			成否
	*/
	public bool GetFirstSelectFlag()
	{
		return first_select_flag_;
	}
	
	protected override void Start()
	{
		base.Start();
		
		disable_transition = false;
		
		// The second graphic is snapped to the normal colour with a zero fade time, so it shows no
		// other tint before the first transition.
		Color c = base.colors.normalColor;
		if ( m_TargetGraphic2 ) m_TargetGraphic2.CrossFadeColor(c, 0.0f, true, true);
	}

	/// <summary>
	/// Left empty so calls that Selectable makes to InstantClearState leave the current look alone;
	/// SetHighlighted and SetNormalstate call the base version themselves.
	/// </summary>
	protected override void InstantClearState()
	{
	}

	/**
	 @brief 選択SEを再生したいか
	 @param	is_enabled		成否
	*/
	public void SetSelectSEEnabled(bool is_enabled)
	{
		this.select_se_enabled	= is_enabled;
	}

	/**
	 @brief 決定SEを再生したいか
	 @param	is_enabled		成否
	*/
	public void SetClickSEEnabled(bool is_enabled)
	{
		this.click_se_enabled = is_enabled;
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		base.OnPointerClick(eventData);
		// The base call handles the click first, and only then is the group told that the click
		// came from the mouse.
		if ( parent_group ) parent_group.OnMouseClick(this);
	}

	protected override void DoStateTransition(SelectionState state, bool instant)
	{
		if ( disable_transition ) return;
		
		// Sound and group notification happen only on entry into a selected or hovered state from
		// Normal, not on every state change.
		if ( state == SelectionState.Selected || state == SelectionState.Highlighted )
		{
			if ( last_state == SelectionState.Normal )
			{
				if ( select_se_enabled ) MyApplication.SoundManager.Instance.PlaySE( MyApplication.Label.SE.BUTTON, 0.0f, 1.0f, -1, false );
				if ( parent_group ) parent_group.OnButtonSelected(this);
			}
		}
		last_state = state;
		
		// The base applies the transition to targetGraphic; the switch below repeats the ColorTint
		// for m_TargetGraphic2 with the same colours.
		base.DoStateTransition(state, instant);

		if ( this.transition == Transition.ColorTint )
		{
			Color tintColor;

			switch (state)
			{
				case SelectionState.Normal:
					tintColor = base.colors.normalColor;
					break;
				
				case SelectionState.Highlighted:
					tintColor = base.colors.highlightedColor;
					break;
				
				case SelectionState.Pressed:
					tintColor = base.colors.pressedColor;
					break;
				
				case SelectionState.Disabled:
					tintColor = base.colors.disabledColor;
					break;
				
				// Selected uses the highlighted colour, so keyboard selection and pointer hover
				// look the same on the second graphic.
				case SelectionState.Selected:
					tintColor = base.colors.highlightedColor;
					break;
				
				default:
					tintColor = Color.black;
					break;
			}


			// An instant transition uses a fade time of 0; otherwise the block's fadeDuration is
			// used.
			if ( m_TargetGraphic2 ) m_TargetGraphic2.CrossFadeColor(tintColor, (instant ? 0f : base.colors.fadeDuration), true, true);
		}
	}


	/**
	* @brief ボタンを強調状態に設定する
	*/
	public void SetHighlighted()
	{
		// The order matters: the freeze is lifted only for this one forced, instant transition and
		// set again right after, so later pointer or selection events cannot change the shown
		// state.
		base.InstantClearState();
		interactable = false;
		
		disable_transition = false;
		DoStateTransition(SelectionState.Highlighted, true);
		disable_transition = true;
	}

	/**
	* @brief ボタンを通常状態に設定する
	*/
	public void SetNormalstate()
	{
		base.InstantClearState();
		interactable = false;
		
		disable_transition = false;
		DoStateTransition(SelectionState.Normal, true);
		disable_transition = true;
	}

	/**
	* @brief 選択不可能フラグがofff状態で呼び出されたら再びinputできるようにする
	*/
	public void SetAutoControl()
	{
		if ( unselectable_flag ) return;
		disable_transition = false;
		// Setting interactable back to true lets Selectable drive states again, and with the
		// freeze lifted DoStateTransition runs normally.
		interactable = true;
	}

	/**
	 * @brief 選択不可能フラグを設定
	 * @param flag：フラグ
	 */
	public void SetUnselectableFlag( bool flag )
	{
		if ( unselectable_flag == flag ) return;

		unselectable_flag = flag;
		
		if ( unselectable_flag )
		{
			// Only an interactable button is frozen here; one that is already non-interactable is
			// left as it is.
			if ( interactable ) SetNormalstate();
		}
		else
		{
			SetAutoControl();
		}
	}

	public void SetParentButtonGroup(ButtonGroup parent)
	{
		// Both setters remove the listeners added at runtime before adding OnClick, so calling
		// either setter again never stacks handlers, and calling both still leaves a single
		// OnClick.
		onClick.RemoveAllListeners();
		onClick.AddListener( OnClick );
		
		parent_group = parent;
	}

	internal void SetOnClickCallback(OnClickCallBack callback)
	{
		onClick.RemoveAllListeners();
		onClick.AddListener(OnClick);
		
		on_click_callback_ = callback;
	}

	private void OnClick()
	{
		Debug.Log("OnClick");
		// Order on each click: click sound if enabled, then the group's OnClick, then the stored
		// callback.
		if ( click_se_enabled ) MyApplication.SoundManager.Instance.PlaySE( MyApplication.Label.SE.CLICK, 0.0f, 1.0f, -1, false );
		if ( parent_group ) parent_group.OnClick(this);
		if ( on_click_callback_ != null ) on_click_callback_();
	}

	public GameObject GetObject()
	{
		return gameObject;
	}

	public MyButton GetButtonObject()
	{
		return this;
	}

	public float GetValue()
	{
		return 0;
	}
}
