/*
 * Gathers every menu item under this GameObject into one group, makes itself their parent, and
 * decides which item holds keyboard and gamepad selection. Init fills the list once. Activate and
 * Deactivate then switch raycasting, the Selectable components and highlight states on or off.
 * active_button_ keeps the selected item across a deactivation. All selection goes through the
 * scene object named "EventSystem". StartMenuCoroutine deactivates the group, runs a nested
 * coroutine, then activates the group again. Subclasses change which items count as usable by
 * overriding CheckButtonState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonGroup : MonoBehaviour
{
	protected List<SelectableInterface>	button_list_	= new List<SelectableInterface>();				//!< このグループに所属するボタンリスト
	private SelectableInterface			active_button_;													//!< 現在アクティブなボタン
	private bool						is_active_		= false;										//!< ButtonGroup自体がアクティブ化

    public virtual void Start()
	{
        Init();
    }

	/// <summary>
	/// Rebuilds the list after the children change. The item that holds EventSystem selection is
	/// remembered; List.Find gives null if it is no longer a member. The list is cleared so Init's
	/// guard lets it refill, and Init(false) keeps the current visual states.
	/// </summary>
	public void OnItemChanged()
	{
		EventSystem my_event_system = GameObject.Find("EventSystem").GetComponent<EventSystem>();
		if (my_event_system.currentSelectedGameObject != null && my_event_system.currentSelectedGameObject.GetComponent<SelectableInterface>() != null)
		{
			active_button_ = button_list_.Find((elem) => { return elem == my_event_system.currentSelectedGameObject.GetComponent<SelectableInterface>(); });
		}
		button_list_.Clear();
		// Saved first because Init sets is_active_ to false; Activate(false) then restores the
		// selection without clearing active_button_.
		bool old_active_flag = this.is_active_;

		Init(false);
		if (old_active_flag)
		{
			Activate(false);
		}
	}

    /// <summary>
    /// 初期化。サブクラスでオーバーライドする際はBaseを呼ぶこと
    /// </summary>
    public virtual void Init(bool change_state = true)
	{
		// A filled list makes Init a no-op, so running it again does nothing until the list is
		// cleared, as OnItemChanged does.
		if (button_list_.Count > 0)
			return;

		// Items are added by type: buttons, then sliders, toggles, selects, tabs and lists.
		// SelectItem indexes follow this order. Passing true to GetComponentsInChildren includes
		// inactive children.
		MyButton[] components = this.gameObject.GetComponentsInChildren<MyButton>(true);
		foreach (var c in components)
		{
			if (change_state)
			{
				c.SetNormalstate();
			}
			c.SetParentButtonGroup(this);
			button_list_.Add(c);
		}

		MenuItemSlider[] slider_components = this.gameObject.GetComponentsInChildren<MenuItemSlider>(true);
		foreach (var c in slider_components)
		{
			if (change_state)
			{
				c.SetNormalstate();
			}
			c.SetParentButtonGroup(this);
			button_list_.Add(c);
		}

		MenuItemToggle[] toggle_components = this.gameObject.GetComponentsInChildren<MenuItemToggle>(true);
		foreach (var c in toggle_components)
		{
			if (change_state)
			{
				c.SetNormalstate();
			}
			c.SetParentButtonGroup(this);
			button_list_.Add(c);
		}
		MenuItemSelect[] select_components = this.gameObject.GetComponentsInChildren<MenuItemSelect>(true);
		foreach (var c in select_components)
		{
			if (change_state)
			{
				c.SetNormalstate();
			}
			c.SetParentButtonGroup(this);
			button_list_.Add(c);
		}

		MenuItemTab[] tab_components = this.gameObject.GetComponentsInChildren<MenuItemTab>(true);
		foreach (var c in tab_components)
		{
			if (change_state)
			{
				c.SetNormalstate();
			}
			c.SetParentButtonGroup(this);
			button_list_.Add(c);
		}

		MenuItemList[] list_components = this.gameObject.GetComponentsInChildren<MenuItemList>(true);
		foreach (var c in list_components)
		{
			if (change_state)
			{
				c.SetNormalstate();
			}
			c.SetParentButtonGroup(this);
			button_list_.Add(c);
		}

		// Lets a later Activate get past its already-active guard.
		is_active_	= false;

		CheckButtonStateAll();
	}

	/// <summary>
	/// 最初のアイテムを選択。初期化時一度だけ行う前提。
	/// </summary>
	public void SelectFirstItem(bool mute_se = false, bool force_exec = false)
	{
		// Without force_exec the call does nothing; Update passes true.
		if (!force_exec)
			return;

		float saved_se_volume = MyApplication.SoundManager.Instance.master_volume.SE;
		if (mute_se)
        {
			MyApplication.SoundManager.Instance.master_volume.SE = 0;
		}
		active_button_ = null;
		// There is no break, so the last usable item with the first-select flag wins.
		foreach (var button in button_list_)
		{
			if (CheckButtonState(button) && button.GetFirstSelectFlag())
			{
				active_button_ = button;
			}
		}

		// Falls back to the first usable item in list order.
		if (active_button_ == null)
		{
			foreach (var button in button_list_)
			{
				if (CheckButtonState(button))
				{
					active_button_ = button;
					break;
				}
			}
		}
		foreach (var button in button_list_)
		{
			if (active_button_ == button)
				button.Select();
			button.SetAutoControl();
		}
		// Restores the volume saved above, so muting only covers the Select call.
		MyApplication.SoundManager.Instance.master_volume.SE = saved_se_volume;
	}

	internal void OnMouseClick(SelectableInterface button)
	{
		Debug.Log("OnMouseClick");
		// Clearing the selection lets the next directional press in Update call SelectFirstItem
		// again.
		GameObject.Find("EventSystem").GetComponent<EventSystem>().SetSelectedGameObject(null);

		active_button_ = null;
	}

    /// <summary>
    /// 指定インデックスのアイテムを選択。初期化時一度だけ行う前提。
    /// </summary>
    public void SelectItem(int select_index, bool play_se = true)
    {
        float saved_se_volume = MyApplication.SoundManager.Instance.master_volume.SE;
		active_button_ = null;
		if (active_button_ == null)
		{
			int index = 0;
			// index counts every list item, including unusable ones, so select_index is a position
			// in button_list_. For [A, B hidden, C], index 2 selects C, while index 1 or an index
			// out of range selects nothing.
			foreach (var button in button_list_)
			{
				if (CheckButtonState(button) && index == select_index)
				{
					active_button_ = button;
					break;
				}
				index++;
			}
		}
		foreach (var button in button_list_)
		{
			if (active_button_ == button)
			{
                // Turns the select sound off only around this Select call when play_se is false.
                if (!play_se)
                {
                    active_button_.SetSelectSEEnabled(false);
                }
				active_button_.Select();

                if (!play_se)
                {
                    active_button_.SetSelectSEEnabled(true);
                }
            }
			button.SetAutoControl();
		}
	}

	private Vector2 GetRawMoveVector()
	{
		Vector2 dir = Vector2.zero;

		dir.x = Input.GetAxisRaw("Horizontal");
		dir.y = Input.GetAxisRaw("Vertical");

		// Only on the frame the button goes down, a nonzero axis is snapped to full strength; for
		// example, raw 0.4 becomes 1 and -0.2 becomes -1.
		if (Input.GetButtonDown("Horizontal"))
		{
			if (dir.x < 0)
				dir.x = -1f;
			if (dir.x > 0)
				dir.x = 1f;
		}
		if (Input.GetButtonDown("Vertical"))
		{
			if (dir.y < 0)
				dir.y = -1f;
			if (dir.y > 0)
				dir.y = 1f;
		}
		return dir;
	}

    public virtual void Update()
	{
		if (!is_active_)
			return;

		// Works only while the group is active and nothing is selected, for example after a mouse
		// click cleared the selection.
		if (MyInput.GetButtonDown(MyInput.Label.Down) || MyInput.GetButtonDown(MyInput.Label.Up) || MyInput.GetButtonDown(MyInput.Label.Left) || MyInput.GetButtonDown(MyInput.Label.Right))
		{
			if (!GameObject.Find("EventSystem").GetComponent<EventSystem>().currentSelectedGameObject)
			{
				SelectFirstItem(false, true);
			}
		}
	}

	public bool IsActive()
	{
		return is_active_;
	}

    /// <summary>
    /// ボタングループを有効化。
    /// </summary>
    public void Activate(bool clear_state = false)
	{
		// Calling it again while active does nothing.
		if (this.is_active_)
			return;
		this.is_active_	= true;

		if (clear_state)
		{
			active_button_	= null;
		}
        foreach (var button_interface in button_list_)
        {
            var button = button_interface.GetButtonObject();
            if (button && button.image != null)
            {
                button.image.raycastTarget = true;
            }
			button_interface.GetObject().GetComponent<Selectable>().enabled = true;
			// Items with no MyButton always take the else branch. An unusable active item is
			// forgotten so it is not reselected below.
			if (button && !CheckButtonState(button))
			{
				if (button_interface == active_button_)
				{
					active_button_ = null;
				}
			}
			else
			{
				button_interface.SetAutoControl();
			}
		}

		CheckButtonStateAll();
		// In the scene named "SplashScene", no item is reselected.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "SplashScene")
		{
			EventSystem my_event_system = GameObject.Find("EventSystem").GetComponent<EventSystem>();
			if (active_button_ != null)
			{
				// The sound is muted so restoring the selection makes no select sound.
				active_button_.SetSelectSEEnabled(false);
				active_button_.Select();
				active_button_.SetSelectSEEnabled(true);
			}
		}
	}

	public void Deactivate(bool clear_state = false)
	{
		if (!this.is_active_)
			return;
		this.is_active_ = false;

		// In "SplashScene" only the flag changes; items stay enabled.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "SplashScene")
		{
			EventSystem my_event_system = GameObject.Find("EventSystem").GetComponent<EventSystem>();
			foreach (var button_interface in button_list_)
			{
				// The item selected in the EventSystem becomes active_button_, so Activate can
				// restore it. It stays highlighted unless clear_state is set.
				if (button_interface.GetObject() == my_event_system.currentSelectedGameObject)
				{
					active_button_ = button_interface;
					if (clear_state)
					{
						button_interface.SetNormalstate();
					}
					else
					{
						button_interface.SetHighlighted();
					}
				}
				else
				{
					button_interface.SetNormalstate();
				}
				var button = button_interface.GetButtonObject();
				if (button && button.image != null)
				{
					button.image.raycastTarget = false;
				}
				// A disabled Selectable can't take navigation or clicks while the group is
				// inactive.
				button_interface.GetObject().GetComponent<Selectable>().enabled = false;
			}
		}
    }

    /// <summary>
    /// 選択が切り替わったとき
    /// </summary>
	virtual public void OnClick(SelectableInterface button)
	{
		active_button_ = button;
	}

	virtual public void OnValueChanged(SelectableInterface button)
	{
	}

	/// <summary>
	/// ボタンが選択状態になったとき
	/// </summary>
	virtual public void OnButtonSelected(SelectableInterface button)
	{
	}

	/// <summary>
	/// 指定ボタンが実行可能かを判定。サブクラスで任意に効くように実装
	/// </summary>
	virtual protected bool CheckButtonState(SelectableInterface button)
	{
		// By default an item is usable only if its object exists and is active in the hierarchy.
		return (button != null && button.GetObject() && button.GetObject().activeInHierarchy);
	}

	/// <summary>
	/// 全ボタンを判定して有効無効を切り替える
	/// </summary>
	private void CheckButtonStateAll()
	{
		foreach (var button in button_list_)
	{
			// Unusable items lose their Selectable, their button image raycast and every child
			// Image. Usable items get them back.
			if (!CheckButtonState(button))
			{
				MyButton mybutton = button.GetButtonObject();
				if (mybutton && mybutton.image != null)
				{
					mybutton.image.raycastTarget = false;
					mybutton.image.enabled = false;
				}
				button.GetObject().GetComponent<Selectable>().enabled = false;

				var imageComponents = button.GetObject().GetComponentsInChildren<Image>();
				foreach (var image in imageComponents)
				{
					image.enabled = false;
				}
			}
			else
			{
				MyButton mybutton = button.GetButtonObject();
				if (mybutton && mybutton.image != null)
				{
					mybutton.image.raycastTarget = true;
					mybutton.image.enabled = true;
				}
				button.GetObject().GetComponent<Selectable>().enabled = true;

				var imageComponents = button.GetObject().GetComponentsInChildren<Image>();
				foreach (var image in imageComponents)
				{
					image.enabled = true;
				}
			}
		}
	}

    public void StartMenuCoroutine(IEnumerator coroutine)
	{
		Deactivate();
		StartCoroutine(MenuCoroutine(coroutine));
	}

	public IEnumerator StartMenuCoroutineAndWait(IEnumerator coroutine)
	{
		Deactivate();
		StartCoroutine(MenuCoroutine(coroutine));
		// Ends once IsActive is true. MenuCoroutine sets that after the nested coroutine, but any
		// other Activate call ends the wait too.
		while (true)
		{
			if (IsActive())
			{
				break;
			}
			yield return null;
		}
	}

	private IEnumerator MenuCoroutine(IEnumerator coroutine)
	{
		// Waits for the nested coroutine to finish before reactivating.
		yield return StartCoroutine(coroutine);
		Activate(false);
		yield return null;
	}

    protected virtual void SetButtonLabelList(Dictionary<string, MyApplication.Label.SystemMessage> message_label_list)
	{
		foreach (var select in button_list_)
		{
			// Keys are item GameObject names. Every TextMeshProUGUI under a matching item gets the
			// message in the user's language; items that don't match keep their text.
			if (message_label_list.ContainsKey(select.GetObject().name))
			{
				var label = message_label_list[select.GetObject().name];

				var texts = select.GetObject().GetComponentsInChildren<TMPro.TextMeshProUGUI>();
				foreach (var text in texts)
				{
					text.text = MyApplication.SystemMessageDataManager.Instance.GetMessage(label, MyApplication.UserData.Instance.LanguageIndex);
				}
			}
		}
	}

	protected virtual SelectableInterface FindSelectable(string name)
	{
		foreach (var select in button_list_)
		{
			// Returns the first item whose GameObject name equals name, or null.
			if (name == select.GetObject().name)
				return select;
		}
		return null;
	}
}
