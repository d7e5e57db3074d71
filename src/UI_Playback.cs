/*
 * Playback button bar for the novel scene that slides with a uTweenValue, shows and hides through
 * TweenDispControl and hands clicks to a poller. OnClick records the pressed object, Update turns
 * that record into a one-frame window read through GetClickedObject, and ClearClicked drops it
 * early. While a quick save or load runs, clicks are ignored and Update freezes both the position
 * and the click state.
 */
using UnityEngine;

public class UI_Playback : ButtonGroup
{
	const float HIDE_OFFSET = -100;
	
	float orig_y = 0;

	GameObject clicked_object = null;

	bool clicked_frame = false;

	GameObject button_fast;

	// Use this for initialization
	void Start ()
	{
		base.Start();

		// StartでないとlocalPositionがとれない
		orig_y = GetComponent<RectTransform>().localPosition.y - HIDE_OFFSET;

		button_fast = transform.Find("ButtonFast").gameObject;

		GameObject button_voice = transform.Find( "ButtonVoice" ).gameObject;

		button_voice.GetComponent<MyButton>().SetClickSEEnabled( false );

		// リ・インキャネーションのみ、ボイスリストをいつでも表示。他は隠しておく。
		if( MyApplication.Event.NovelUtil.get_scenario_type() != MyApplication.Event.NovelUtil.ScenarioTypeID.REIN )
		{
			button_voice.SetActive( false );
		}
		
		if( !defs.ENABLE_BACK_SKIP )
		{
			transform.Find("ButtonBackSkip").gameObject.SetActive(false);
		}

		// クイックボタンはテキストが長いコンフィグ毎で切り替える
		MyApplication.SystemMessageDataManager.SetMessage( transform.Find( "ButtonQuickSave/Text2" ).gameObject, MyApplication.Label.SystemMessage.MENU_Q_SAVE );
		MyApplication.SystemMessageDataManager.SetMessage( transform.Find( "ButtonQuickSave/Text" ).gameObject, MyApplication.Label.SystemMessage.MENU_Q_SAVE );
		MyApplication.SystemMessageDataManager.SetMessage( transform.Find( "ButtonQuickLoad/Text2" ).gameObject, MyApplication.Label.SystemMessage.MENU_Q_LOAD );
		MyApplication.SystemMessageDataManager.SetMessage( transform.Find( "ButtonQuickLoad/Text" ).gameObject, MyApplication.Label.SystemMessage.MENU_Q_LOAD );
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( MyApplication.NovelSceneMain.is_quick_saving_or_loading )
		{
			return;
		}
		
		base.Update();
		
		// For example, a starting y of 20 gives orig_y 120; a tween value of 1 puts the bar at 20,
		// 0 puts it at 120 and 0.5 puts it at 70.
		GetComponent<RectTransform>().SetLocalPositionY (orig_y + HIDE_OFFSET * GetComponent<uTools.uTweenValue>().value );

		// The Update after a click opens the window and the following Update closes it, so
		// GetClickedObject returns the object for just one frame.
		if( clicked_object && !clicked_frame )
		{
			clicked_frame = true;
		}
		else if( clicked_frame )
		{
			clicked_frame = false;
			clicked_object = null;
		}
	}

	internal void Open( bool is_reset_state = false )
	{
		GetComponent<TweenDispControl>().disp();
		Activate(is_reset_state);
	}

	internal void Close()
	{
		GetComponent<TweenDispControl>().hide();
		Deactivate(false);
	}

	internal void TempDeactivate()
	{
		// Only a shown bar is deactivated here, and TempActivate likewise reactivates only a shown
		// bar, so a hidden bar stays inactive.
		if( GetComponent<TweenDispControl>().is_disp() )
		{
			Deactivate(false);
		}
	}

	internal void TempActivate()
	{
		if( GetComponent<TweenDispControl>().is_disp() )
		{
			// 非表示状態以外では状態を変更する
			Activate(false);
		}
	}

	public override void OnClick( SelectableInterface button )
	{
		if( MyApplication.NovelSceneMain.is_quick_saving_or_loading )
		{
			return;
		}
		
		clicked_object = button.GetObject();
	}
	
	internal GameObject GetClickedObject()
	{
		if( !clicked_frame )
		{
			return null;
		}

		return clicked_object;
	}
	
	internal void SetAutoMode( bool isAutoMode )
	{
		// オート中はオートボタンの文字を光らせておく
		Transform glow = transform.Find( "ButtonAutoPlay/Text2" );
		if( glow )
		{
			glow.GetComponent<TMPro.TextMeshProUGUI>().enabled = isAutoMode;
		}
	}
	
	internal bool IsFastButtonPressing()
	{
		// True only while the fast button is held down and the group is active.
		return (button_fast.GetComponent<MyButtonLongPress>().IsPressing && IsActive() );
	}

	public void ClearClicked()
	{
		clicked_frame = false;
		clicked_object = null;
	}
}
