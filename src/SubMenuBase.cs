/*
 * A ButtonGroup shown as a list of items (the MyButtons below it, in child order). disp(n) shows
 * the first n items, hides the rest and activates the group with nothing selected; the first arrow
 * press selects the first item (ButtonGroup.Update), then the EventSystem moves the selection and
 * submits it as for any button. A pressed item reaches OnClick, which records its index in
 * LastSelected and marks the menu decided; Cancel (through MyInput) marks it canceled. Both stay
 * set until ClearInputState or the next disp.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SubMenuBase : ButtonGroup
{
	private int		last_selected_	= -1;		//!< 最後に決定された項目のインデックス
	private bool	is_decided_		= false;	//!< 決定されたか
	private bool	is_canceled_	= false;	//!< キャンセルされたか

	public int LastSelected
	{
		get { return last_selected_; }
	}

	/// <summary>
	/// 先頭からcount個の項目を表示して有効化。残りは隠す。
	/// </summary>
	public virtual void disp(int count)
	{
		Init();
		ClearSelection();
		SetItemCount(count);
		ClearInputState();
		Activate(true);
	}

	/// <summary>
	/// 指定項目の文言を設定
	/// </summary>
	public void settext(int index, string text)
	{
		Init();
		foreach (var label in button_list_[index].GetObject().GetComponentsInChildren<TMPro.TextMeshProUGUI>(true))
		{
			label.text = text;
		}
	}

	public bool IsCanceled()
	{
		return is_canceled_;
	}

	public bool IsDecided()
	{
		return is_decided_;
	}

	public void ClearInputState()
	{
		is_decided_		= false;
		is_canceled_	= false;
	}

	/// <summary>
	/// 無効化して項目を隠す
	/// </summary>
	public virtual void hide()
	{
		Deactivate(true);
		ClearSelection();
		SetItemCount(0);
	}

	public override void Update()
	{
		base.Update();

		if (IsActive() && MyInput.GetButtonDown(MyInput.Label.Cancel))
		{
			is_canceled_ = true;
		}
	}

	public override void OnClick(SelectableInterface button)
	{
		base.OnClick(button);
		last_selected_	= button_list_.IndexOf(button);
		is_decided_		= true;
	}

	/// <summary>
	/// 先頭からcount個の項目だけアクティブにする
	/// </summary>
	protected void SetItemCount(int count)
	{
		for (int i = 0; i < button_list_.Count; i++)
		{
			button_list_[i].GetObject().SetActive(i < count);
		}
	}

	/// <summary>
	/// このメニューの項目が選択中なら選択を外す
	/// </summary>
	protected void ClearSelection()
	{
		EventSystem my_event_system = GameObject.Find("EventSystem").GetComponent<EventSystem>();
		GameObject selected = my_event_system.currentSelectedGameObject;
		if (selected != null && button_list_.Exists((elem) => { return elem.GetObject() == selected; }))
		{
			my_event_system.SetSelectedGameObject(null);
		}
	}
}
