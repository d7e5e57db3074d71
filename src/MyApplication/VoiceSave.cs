/*
 * A menu of 100 voice slots held in UserData.voice_info_list and shown through a scrolling list of
 * buttons. In play mode, choosing a filled slot replays its voice. After SetSaveMode, choosing an
 * empty slot or pressing Square writes the pending line into the selected slot and saves system
 * data, and a filled slot asks for confirmation first. scroll_num is the first slot shown; the
 * list's scroll callback and mouse drags on the scroller change it, and RefleshDisp clamps it
 * before redrawing the buttons and scroll bar. Cancel ends the menu, and in play mode it also
 * fades to black and loads ExtraMenu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

namespace MyApplication
{

	// ボイス保存メニュー
	public class VoiceSave : UIObjectList
	{
		/// <summary>
		/// Set by Cancel and again at the end of the exit coroutine.
		/// </summary>
		public bool IsFinished {
			get { return is_finished; }
		}

		// セーブモードを設定
		public void SetSaveMode( string message, string speaker, Label.VOICE voice_id ) {
			// Only stores the pending line and turns on save mode. Call it before Start runs,
			// because Start reads is_save_mode once to pick the background and the Square caption.
			new_voice_info.message = message;
			new_voice_info.speaker = speaker;
			new_voice_info.voice_id = voice_id;
			is_save_mode = true;
		}

		public override void Start() {
			base.Start();

			// Needs an EventSystem object with PS4InputModule, which the mouse drag code uses to
			// find the focused object.
			inputModule = GameObject.Find("EventSystem").GetComponent<PS4InputModule>( );

			menu_item_list = transform.Find("MenuItemList").GetComponent<MenuItemList>( );
			menu_item_list.SetParentButtonGroup( this );
			menu_item_list.Select( );
			menu_item_list.SetNoPosReset();
			// y is the button row, so y + scroll_num is the slot index. A filled slot stops any
			// playing voice and plays its own, and an empty slot starts a save only in save mode.
			menu_item_list.SetOnDecideCallback( delegate( int x, int y) {
				if ( SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ y + scroll_num ].voice_id != Label.VOICE.INVALID ) { // ボイス番号が不正じゃなければ
					// 再生する
					SoundManager.Instance.StopVoice();
					SoundManager.Instance.PlayVoice( SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ y + scroll_num ].voice_id );
				} else { // 不正なら
					if ( is_save_mode ) { // セーブモードなら
						// セーブする
						StartMenuCoroutine( SaveCoroutine() );
					}
				}
			} );
			// Up and Down move one slot. Right and Left jump by DISP_BUTTON_NUM - 1 = 5 slots, so
			// one row stays on screen from the previous page. The values may go out of range here,
			// because RefleshDisp clamps them afterwards.
			menu_item_list.SetScrollCallback( delegate( UnityEngine.EventSystems.MoveDirection dir ) {
				if ( dir == MoveDirection.Up ) {
					--scroll_num;
				}
				if ( dir == MoveDirection.Down ) {
					++scroll_num;
				}
				if ( dir == MoveDirection.Right ) {
					// At the last page (scroll_num 94), Right cannot scroll, so it moves the
					// cursor to the bottom button; at 0, Left moves it to the top button.
					if ( scroll_num == MAX_SLOT_NUM - DISP_BUTTON_NUM ) {
						menu_item_list.SelectItem(0,DISP_BUTTON_NUM - 1);
					}
					scroll_num += DISP_BUTTON_NUM - 1;
				}
				if ( dir == MoveDirection.Left ) {
					if ( scroll_num == 0 ) {
						menu_item_list.SelectItem(0,0);
					}
					scroll_num -= DISP_BUTTON_NUM - 1;
				}
				RefleshDisp();
			} );

			SingletonMonoBehaviour<LanguageDataManager>.Instance.SwapLangTexture( transform.Find("BG_Save/Title") );
			SingletonMonoBehaviour<LanguageDataManager>.Instance.SwapLangTexture( transform.Find("BG_Play/Title") );

			// МENUを開く
			Open();
			// Only the background for the current mode is active.
			transform.Find("BG_Save").gameObject.SetActive( is_save_mode );
			transform.Find("BG_Play").gameObject.SetActive( !is_save_mode );

			// Captions are rebuilt in order, and Square appears only in save mode.
			transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().Clear();
			if ( is_save_mode ) {
				transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().AddCaption( ButtonCaptionUI.ButtonType.SQUARE, SystemMessageDataManager.GetMessage( Label.SystemMessage.VOICESAVE_SAVE ) );
			}
			transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().AddCaption( ButtonCaptionUI.ButtonType.DECIDE, SystemMessageDataManager.GetMessage( Label.SystemMessage.VOICESAVE_PLAYBACK ) );
			transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().AddCaption( ButtonCaptionUI.ButtonType.CANCEL, SystemMessageDataManager.GetMessage( Label.SystemMessage.CAPTION_BACK ) );

			// Input stays blocked until InitCoroutine activates the menu.
			SelectFirstItem();

			// 初期化待機
			StartMenuCoroutine( InitCoroutine() );
		}

		// 初期化待機
		private System.Collections.IEnumerator InitCoroutine() {
			// フレーム延長
			yield return null;

			// 共通背景表示
			var video_player = transform.Find("VideoPlayerSub").GetComponent<VideoPlayerControl>();
			// Low-resolution mode skips the background movie; otherwise input is held back until
			// the movie is displayed.
			if ( !SingletonMonoBehaviour<UserData>.Instance.GetIsLowResolutionMode() ) {
				video_player.PlayMovie( "MOV_config_effect.mp4", true );
				while( !video_player.IsDisp() ) {
					yield return null;
				}
			}

			// ユーザー操作許可
			Activate( false );

			// フレーム延長
			yield return null;

			// Draws one frame after activation. If FadeManager is in its fade-in state, it then
			// requests a 0.5 second fade-out.
			RefleshDisp();

			if(SingletonMonoBehaviour<FadeManager>.Instance.IsFadeInState())	{
				SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut (0.5f);
			}

		}

		// 更新
		public override void Update() {
			base.Update();

			// UIがアクティブでなければ抜ける
			if (!IsActive()) {
				return;
			}

			// セーブモードでかつ□ボタンを押されていたらセーブ
			if ( is_save_mode && MyInput.GetButtonDown( MyInput.Label.Square ) ) {
				// Square saves into the selected slot whether or not it is filled; for a filled
				// slot, SaveCoroutine asks before overwriting.
				StartMenuCoroutine( SaveCoroutine() );
			}
			// ✕ボタンを押されたら
			else if ( MyInput.GetButtonDown( MyInput.Label.Cancel ) ) {
				// 終了フラグを立てる
				is_finished = true;
				// 自身を無効に
				Deactivate( false );

				// Save mode only deactivates and flags completion, with no scene change here; play
				// mode fades out and loads ExtraMenu.
				if (!is_save_mode)
				{
					// メニュー終了へ
					StartMenuCoroutine( ExitMenuCoroutine() );
				}
			}

			// Reached only while the menu is active, so dragging is ignored otherwise.
			UpdateMouseInput();
		}

		// 再描画
		private void RefleshDisp() {
			// Keeps the first shown slot within 0..94 (100 - 6), so six buttons reach at most slot
			// 99.
			scroll_num = Mathf.Clamp( scroll_num, 0, MAX_SLOT_NUM - DISP_BUTTON_NUM );

			int i = 0;
			// Stops when GetItemObject returns null or the slot entry is null, so the list decides
			// how many buttons are filled.
			for ( i = 0; ; ++i ) {
				GameObject g_button = menu_item_list.GetItemObject( 0, i );
				if ( g_button == null ||SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ scroll_num + i ] == null ) {
					break;
				}
				Transform text = g_button.transform.Find("Text_");
				Transform text2 = g_button.transform.Find("Text2");
				Transform text_num = g_button.transform.Find("Text_num");
				Transform text_speaker = g_button.transform.Find("Text_speaker");

				// Empty slots show the no-data text in the current UI language with a blank
				// speaker. Filled slots use the font of the language stored with the entry.
				if ( SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ scroll_num + i ].voice_id == Label.VOICE.INVALID ) {
					if (text) {
						text.gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage( Label.SystemMessage.VOICESAVE_NODATA );
						text.GetComponent<FontReplacer>().ForceSwapFont( SingletonMonoBehaviour<UserData>.Instance.LanguageIndex );
					}
					if (text2) {
						text2.gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage( Label.SystemMessage.VOICESAVE_NODATA );
						text2.GetComponent<FontReplacer>().ForceSwapFont( SingletonMonoBehaviour<UserData>.Instance.LanguageIndex );
					}
					if (text_speaker) {
						text_speaker.GetComponent<TMPro.TextMeshProUGUI>().text = " ";
						text_speaker.GetComponent<FontReplacer>().ForceSwapFont( SingletonMonoBehaviour<UserData>.Instance.LanguageIndex );
					}
				} else {
					var info = SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ scroll_num + i ];
					if (text) {
						text.gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = info.message;
						text.GetComponent<FontReplacer>().ForceSwapFont( info.lang_index );
					}
					if (text2) {
						text2.gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = info.message;
						text2.GetComponent<FontReplacer>().ForceSwapFont( info.lang_index );
					}
					if (text_speaker) {
						text_speaker.GetComponent<TMPro.TextMeshProUGUI>().text = info.speaker;
						text_speaker.GetComponent<FontReplacer>().ForceSwapFont( info.lang_index );
					}
				}
				// Slot numbers start at one and are padded to two digits: scroll_num 10 with
				// button 2 shows "13".
				if (text_num) { text_num.GetComponent<TMPro.TextMeshProUGUI>().text = (scroll_num + i + 1).ToString("00"); }
			}

			UpdateScrollBar( MAX_SLOT_NUM, scroll_num );
		}

		// スクロールバーの更新
		private void UpdateScrollBar( int total_size, int scroll_size ) {
			var scroll_bar = transform.Find("Scroller") as RectTransform;
			// With 100 slots, size = 5 / 100 * 6 = 0.3 of the track, and t1 = scroll_size / 95
			// places the thumb.
			const int split1_ = DISP_BUTTON_NUM - 1;
			float size = 1.0f;
			float t1 = 0.0f;
			if ( total_size > split1_ ) {
				// Worked through: the thumb is 0.3 * 775 = 232.5 units tall.
				size = ( ( float )split1_ / ( float )total_size ) * DISP_BUTTON_NUM;
				t1 = ( float )scroll_size / ( float )( total_size - split1_ );
			}
			var size_delta = scroll_bar.GetComponent<RectTransform>().sizeDelta;
			float scroll_height = 775.0f;
			size_delta.y = size * scroll_height;
			// The thumb moves around a centre y of -544 by half the free height, scaled by
			// localScale.y. Lerp goes from max to min, so t1 = 0 puts it at the top and a larger
			// scroll_num moves it down.
			float min = -544.0f - ((( scroll_height - size_delta.y ) / 2) * scroll_bar.localScale.y );
			float max = -544.0f + ((( scroll_height - size_delta.y ) / 2) * scroll_bar.localScale.y );
			scroll_bar.GetComponent<RectTransform>().sizeDelta = size_delta;
			var anchored_position = scroll_bar.GetComponent<RectTransform>().anchoredPosition;
			anchored_position.Set( scroll_bar.GetComponent<RectTransform>().anchoredPosition.x, Mathf.Lerp( max, min, t1 ) );
			scroll_bar.GetComponent<RectTransform>().anchoredPosition = anchored_position;
		}

		// マウス入力の更新
		private void UpdateMouseInput() {
			// スライダークリック時
			if ( inputModule.CurrentFocusd() && inputModule.CurrentFocusd().name == "Scroller"  && Input.GetMouseButtonDown( 0 ) ) {
				// A left click on the Scroller starts a drag, records the start y and resets the
				// steps already applied.
				start_mouse_y = Input.mousePosition.y;
				current_drag_scroll_y = 0;
				is_dragging = true;
			}
			// ドラッグ
			if ( is_dragging  ) {
				// マウスボタンが離されていたら
				if ( !Input.GetMouseButton( 0 ) ) {
					// Releasing the button ends the drag without scrolling in that frame.
					is_dragging = false;
					return;
				}

				var size_delta = transform.Find("Scroller").GetComponent<RectTransform>().sizeDelta;
				// Mouse movement is scaled to a 1920-unit width: 60 pixels on a 960-pixel screen
				// becomes 120 units.
				var diff_y = ( Input.mousePosition.y - start_mouse_y ) * ( 1920.0f / Screen.width );

				// One slot step is the free track height divided by 94 positions. With the 232.5
				// unit thumb, that is 542.5 / 94 ≈ 5.77 units.
				float scroll_len = ( 775.0f - size_delta.y ) / ( MAX_SLOT_NUM - DISP_BUTTON_NUM );
				// The cast truncates toward zero, so a 120 unit drag is 20 steps and partial steps
				// are ignored.
				int scroll_y = ( int )( diff_y / scroll_len );
				if ( current_drag_scroll_y != scroll_y ) {
					// Only the change since the last applied step is applied. Upward mouse motion
					// raises y, so it lowers scroll_num.
					scroll_num -= scroll_y - current_drag_scroll_y;
					RefleshDisp();
					current_drag_scroll_y = scroll_y;
				}
			}
		}

		// メニュー終了コルーチン
		private IEnumerator ExitMenuCoroutine() {
			// Fades to black over 0.5 seconds and waits for it to finish. It then marks the menu
			// finished and loads ExtraMenu after a 0.2 second real-time pause.
			SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);

			while(SingletonMonoBehaviour<FadeManager>.Instance.isChanging()){
				yield return null;
			}

			is_finished = true;

			yield return new WaitForSecondsRealtime(0.2f);
			TransitionManager.LoadScene("ExtraMenu");
			yield return null;
		}

		// セーブコルーチン
		private IEnumerator SaveCoroutine() {

			bool need_save = true;
			// The slot index is the selected button row plus scroll_num. A filled slot asks before
			// it is overwritten; an empty slot is written without asking.
			if ( SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ menu_item_list.GetSelectY() + scroll_num ].voice_id != Label.VOICE.INVALID ) {
				// システムデータを上書きしていいか確認ダイアログ表示
				yield return CommonDialog.StartYesNoDialog( SystemMessageDataManager.GetMessage( Label.SystemMessage.MENU_VOICESAVE_OVERWRITE ) );

				// システムデータのセーブを行わない場合は中断する
				if ( !CommonDialog.GetIsYes() ) {
					// Declining skips the write and the redraw.
					need_save = false;
				}
			}

			if ( need_save ) {
				// The old entry's fields are copied into a new VoiceInfo so they can be written
				// back if the save fails.
				var old_voice_info = new UserData.VoiceInfo();
				old_voice_info.message = SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ menu_item_list.GetSelectY() + scroll_num ].message;
				old_voice_info.voice_id = SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ menu_item_list.GetSelectY() + scroll_num ].voice_id;
				old_voice_info.speaker = SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ menu_item_list.GetSelectY() + scroll_num ].speaker;
				old_voice_info.lang_index = SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ menu_item_list.GetSelectY() + scroll_num ].lang_index;
				SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ menu_item_list.GetSelectY() + scroll_num ].message = new_voice_info.message;
				SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ menu_item_list.GetSelectY() + scroll_num ].voice_id = new_voice_info.voice_id;
				SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ menu_item_list.GetSelectY() + scroll_num ].speaker = new_voice_info.speaker;
				// The stored language is the current UI language at the moment of saving.
				SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ menu_item_list.GetSelectY() + scroll_num ].lang_index = SingletonMonoBehaviour<UserData>.Instance.LanguageIndex;

				var save_request_handle = SingletonMonoBehaviour<UserData>.Instance.SaveSystemData();

				// セーブ中ダイアログを閉じるまで待機
				var common_dialog = GameObject.Find("CommonDialog").GetComponent<CommonDialog>();
				// Waits until the CommonDialog has finished and the save request has either failed
				// or completed.
				while ( !common_dialog.IsFinished || ( !save_request_handle.is_failed && !save_request_handle.is_finished ) ) {
					yield return null;
				}

				// セーブに失敗した場合はデータメモリを戻しておく
				if ( save_request_handle.is_failed ) {
					// After a failure, the slot gets its previous contents back, so the redraw
					// below shows the old entry.
					SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ menu_item_list.GetSelectY() + scroll_num ].message = old_voice_info.message;
					SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ menu_item_list.GetSelectY() + scroll_num ].voice_id = old_voice_info.voice_id;
					SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ menu_item_list.GetSelectY() + scroll_num ].speaker = old_voice_info.speaker;
					SingletonMonoBehaviour<UserData>.Instance.voice_info_list[ menu_item_list.GetSelectY() + scroll_num ].lang_index = old_voice_info.lang_index;
				}

				RefleshDisp();
			}

			yield return null;
		}

		// МENUを開く
		internal void Open() {
			// Shows the menu with its tween and allows input.
			GetComponent<TweenDispControl>().disp();
			Activate(false);
		}
		// МENUを閉じる
		internal void Close() {
			// Hides the menu and blocks input.
			GetComponent<TweenDispControl>().hide();
			Deactivate(false);
		}
		public override void OnClick( SelectableInterface button ) {
		}
		public void disp()
		{
			GetComponent<TweenDispControl>().disp();
		}
		public void hide()
		{
			GetComponent<TweenDispControl>().hide();
		}
		#region Field
		/// <summary>
		/// The pending line set by SetSaveMode, which is copied into a slot on save.
		/// </summary>
		private UserData.VoiceInfo new_voice_info = new UserData.VoiceInfo();
		private const int MAX_SLOT_NUM = 100;
		private const int DISP_BUTTON_NUM = 6;
		/// <summary>
		/// Index of the slot shown on the first button. The scroll callback and mouse drag can push
		/// it out of range until RefleshDisp clamps it.
		/// </summary>
		private int scroll_num = 0;
		private int selecting_index = 0;
		private PS4InputModule inputModule;
		private float start_mouse_y; // マウスドラッグ開始時点Y座標
		private int current_drag_scroll_y; // マウスドラッグ時に、現在スクロールしているY方向の量
		private bool is_dragging = false;
		private bool is_save_mode = false;
		private MenuItemList menu_item_list;
		private bool is_finished = false;
		#endregion
	}
}
