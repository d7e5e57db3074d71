/*
 * Drives an options screen: it builds selectable items from stored user settings, writes each
 * change straight back to the UserData singleton or SoundManager, and then redraws the screen from
 * those stored values. Start fills the language and button-layout choices, collects five option
 * groups in tab order, applies layout tweaks, opens tab 0 and starts a coroutine that plays a
 * background movie and requests a fade-out. Update turns Cancel, Triangle and L1/R1 into menu
 * coroutines for leaving, resetting to defaults and switching tabs. RefreshDisp always ends in
 * OnLanguageChanged, so every value change also rebuilds the localized labels and captions. In
 * additive mode leaving sets IsFinished instead of loading the title scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Video;
using MyApplication.Label;

namespace MyApplication
{
	/// <summary>
	/// Options menu built on ButtonGroup; its overrides of Start, Update, OnClick, OnButtonSelected
	/// and OnValueChanged call the base versions where needed and route each item by its GameObject
	/// name.
	/// </summary>
	public class OptionMenuRoot : ButtonGroup {

		/// <summary>
		/// Fetched in Awake and used only by ChangeTabCoroutine to play the tab out and in
		/// animations.
		/// </summary>
		private Animator animator_;
		/// <summary>
		/// Option groups in tab order: index 0 Sound, 1 Voice, 2 Text, 3 System, 4 Guide. This
		/// matches the MainTab items Item0 to Item4 labelled in SetTabText, so a tab index can be
		/// used directly as a list index.
		/// </summary>
		private List<GameObject> tab_obj_list = new List<GameObject>();
		/// <summary>
		/// Index into tab_obj_list of the group currently shown. It is set only by ChangeTab, so
		/// during a tab animation it still holds the old tab.
		/// </summary>
		private int selecting_tab_index_ = 0;
		/// <summary>
		/// When true, the menu is layered over another scene. Language switching is locked, no BGM
		/// is started, and leaving sets is_finished instead of loading the title scene.
		/// </summary>
		public bool additive_menu_mode_ = false;
		/// <summary>
		/// Set once by ToTitleCoroutine in additive mode and never cleared, so a host can poll
		/// IsFinished to know when to remove this menu.
		/// </summary>
		private bool is_finished = false;
		/// <summary>
		/// Button-layout selector found in Awake. Label 0 clears SWAP_DECIDE_BUTTON_FOR_EN and
		/// label 1 sets it.
		/// </summary>
		private MenuItemSelect decide_button;


        /// <summary>
        /// Read-only view of is_finished; it becomes true only after the fade, save and resolution
        /// change in ToTitleCoroutine have run in additive mode.
        /// </summary>
        public bool IsFinished
        {
            get { return is_finished; }
        }


		/// <summary>
		/// Runs before Start, so the layout selector already has its labels and callback when Start
		/// applies the stored flag to it with SetLabelIndex.
		/// </summary>
		public void Awake()
		{
			decide_button = GameObject.Find("DecideButtonSwap").GetComponent<MenuItemSelect>();
			// Picks the pair of label texts that matches the active controller family; when no
			// known controller is detected it falls back to the same pair as the first branch.
			if(MyInput.IsPS4ControllerActive() == true){
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_JPN) );
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_EN) );
			}else if(MyInput.IsXBControllerActive() == true){
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_XB_JPN) );
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_XB_EN) );
			}else if(MyInput.IsSwitchControllerActive() == true){
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_SW_JPN) );
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_SW_EN) );
			}else{
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_JPN) );
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_EN) );
			}
			// The callback stores the choice and rebuilds the button captions. For example,
			// picking label 1 sets the swap flag to true, and RefreshDisp later shows the
			// Button_for_WW images in the guide tab.
			decide_button.SetOnChangedCallback((index) => {
                if(index == 0)
                    SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.SWAP_DECIDE_BUTTON_FOR_EN, false);
                else        // index == 1
                    SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.SWAP_DECIDE_BUTTON_FOR_EN, true);

				SetCaption();
            });

			// The Animator must sit on this same GameObject; ChangeTabCoroutine uses it without a
			// null check.
			animator_ = GetComponent<Animator>();
		}


        public override void Start()
		{
			// Runs the ButtonGroup setup before any item is configured here.
			base.Start();
			
			MenuItemSelect language_select = GameObject.Find("LanguageSelect").GetComponent<MenuItemSelect>();
			// Picking a language stores its index, relabels the whole screen, and then calls
			// OnButtonSelected again so the footer caption for this item is redrawn in the new
			// language.
			language_select.SetOnChangedCallback((index) => {
				SingletonMonoBehaviour<UserData>.Instance.LanguageIndex = index;
				OnLanguageChanged();
				OnButtonSelected( GameObject.Find("LanguageSelect").GetComponent<MenuItemSelect>() );
            });
			{
				// One label is added per language that LanguageDataManager reports, so a label
				// index equals a language index; for example, with 3 languages the labels are 0, 1
				// and 2.
				int num = SingletonMonoBehaviour<LanguageDataManager>.Instance.GetLanguageNum();
				for( int i = 0; i < num; i++ )
				{
					language_select.AddLabel( SingletonMonoBehaviour<LanguageDataManager>.Instance.GetLanguageName(i) );
				}
			}

			//追加モードならば言語切替え不可に
			if( additive_menu_mode_ )
			{
				language_select.interactable = false;
			}

			// Activates the group so that Update starts handling input; Update returns early while
			// IsActive() is false.
			Activate(true);

			// フッターボタン表示
			GameObject.Find("Footer").GetComponent<TweenDispControl>().disp();

			TextMeshProUGUI footer_text = GameObject.Find("FooterText").GetComponent<TextMeshProUGUI>();
			// Starts with an empty footer; OnButtonSelected fills it when an item gets focus.
			footer_text.text = "";
			
			// Applies the stored values only after the labels exist, since SetLabelIndex picks
			// from the labels added above.
			language_select.SetLabelIndex( SingletonMonoBehaviour<UserData>.Instance.LanguageIndex );
			
			// The stored flag maps to a label: true gives 1, false gives 0, the reverse of the
			// callback set in Awake.
			decide_button.SetLabelIndex(SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.SWAP_DECIDE_BUTTON_FOR_EN) == true ? 1 : 0);

			// タブ類の生成
			Transform group_list = transform.Find("Menu").transform.Find("MenuGroups");
			// The list must be filled before ChangeTab(0) below, which indexes it and toggles each
			// group's active state.
			tab_obj_list.Add(group_list.transform.Find("SoundOptionGroup").gameObject);
			tab_obj_list.Add(group_list.transform.Find("VoiceOptionGroup").gameObject);
			tab_obj_list.Add(group_list.transform.Find("TextOptionGroup").gameObject);
			tab_obj_list.Add(group_list.transform.Find("SystemOptionGroup").gameObject);
			tab_obj_list.Add(group_list.transform.Find("GuideOptionGroup").gameObject);
			
			// 説明文の変更
			SetCaption();
			
			// The field BGM is started only when this menu owns the scene; in additive mode the
			// host scene's audio is left alone.
			if( additive_menu_mode_ == false )
			{
				SoundManager.Instance.PlayBGM(BGM.YASASHII09_090923_YORUTOKOORINOMURA_WAV, SoundManager.BGM_LAYER.FIELD_DEFAULT);
			}

			// SetFirstSelectFlag on the main tab and the novel-flag check prepare the tab strip,
			// but SetItemPlatformSetting right after deactivates index 1 whatever the flag says.
			MenuItemTab tab = GameObject.Find("MainTab").GetComponent<MenuItemTab>();
			tab.SetFirstSelectFlag();
			if( SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.scenarioFD", true) == false )
			{
				//タブ1を無効化
				tab.SetDeactiveIndex(1, false);
			}

			// Runs before ChangeTab(0), while the option groups are still in their scene state, so
			// that GameObject.Find can reach the items it repositions or hides.
			SetItemPlatformSetting();

			// RefreshDisp copies stored values into every item it can find, then ChangeTab(0)
			// shows only the sound group and refreshes again.
			RefreshDisp();

			ChangeTab(0);

			SelectFirstItem();

			// The movie and fade are started from a coroutine so they begin at least one frame
			// after this setup.
			StartCoroutine(InitCoroutine());
		}


		/// <summary>
		/// Rebuilds every localized text on the screen: selector labels, resolution and fullscreen
		/// choices, all SystemMessageSetter children, the title texture, tab names and captions.
		/// RefreshDisp calls it last, so it runs after every value change.
		/// </summary>
		void OnLanguageChanged()
		{
			//★まだ最初の表示処理が終わっていないかもしれないので無視
			if(GameObject.Find("DecideButtonSwap") == false){ return; }

			decide_button.ClearLabel();
			// The layout choice can only be changed when the Input System reports a current
			// gamepad.
			decide_button.interactable = (Gamepad.current != null);
			if(MyInput.IsPS4ControllerActive() == true){
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_JPN) );
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_EN) );
			}else if(MyInput.IsXBControllerActive() == true){
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_XB_JPN) );
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_XB_EN) );
			}else if(MyInput.IsSwitchControllerActive() == true){
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_SW_JPN) );
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_SW_EN) );
			}else{
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_JPN) );
				decide_button.AddLabel( SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_BUTTON_LAYOUT_EN) );
			}
			// Labels are cleared and re-added in the new language, then SetLabelText redraws the
			// current choice.
			decide_button.SetLabelText();

			if(GameObject.Find("Resolution")){
				MenuItemSelect resolution_select = GameObject.Find("Resolution").GetComponent<MenuItemSelect>();
				resolution_select.ClearLabel();

				// maxX is the width of the currently stored resolution; it stays 0 if that entry
				// is null.
				var maxX  = 0;
				var current_res_index =SingletonMonoBehaviour<UserData>.Instance.Resolution;
				UserData.ResolutionInfo currentInfo = SingletonMonoBehaviour<UserData>.Instance.resolutionInfos[current_res_index];
				if(currentInfo != null)
				{
					maxX = currentInfo.x;
				}

				var infos = SingletonMonoBehaviour<UserData>.Instance.resolutionInfos;
				// A resolution is listed if it is marked valid or is no wider than the current
				// one. For example, with the current width at 1920, an invalid 2560 entry is left
				// out and an invalid 1280 entry is kept.
				foreach (var i in infos)
				{
					if (i.IsValid || (maxX >= i.x))
					{
						resolution_select.AddLabel(SystemMessageDataManager.GetMessage(i.message)); 
					}
				}
				
				resolution_select.SetLabelText();
			}

			if(GameObject.Find("FullScreen")){
				MenuItemSelect full_select = GameObject.Find("FullScreen").GetComponent<MenuItemSelect>();
				full_select.ClearLabel();
				// Label 0 means off and label 1 means on, matching OnValueChanged, which enables
				// fullscreen only when the value is 1.
				full_select.AddLabel(SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_OFF));
				full_select.AddLabel(SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_ON));
				full_select.SetLabelText();
			}

			// The root may have been instantiated from a prefab, in which case Unity appends
			// "(Clone)" to its name, so both names are tried.
			var root_obj = GameObject.Find("OptionMenuRoot");
			if(!root_obj){
				root_obj = GameObject.Find("OptionMenuRoot(Clone)");
			}

			var children = root_obj.FindComponentsRecursive<SystemMessageSetter>();

			// Each SystemMessageSetter under the root re-fetches its text for the current
			// language.
			foreach(var child in children){

				child.Replace();
			}

			SingletonMonoBehaviour<LanguageDataManager>.Instance.SwapLangTexture(transform.Find("Title"));
			
			SetTabText();

			SetCaption();
		}


		/// <summary>
		/// Waits one frame, then plays the background movie and waits until it is displayed before
		/// requesting the fade-out, so the screen stays covered until the movie shows. In
		/// low-resolution mode the movie is skipped and the fade is requested at once.
		/// </summary>
		IEnumerator InitCoroutine()
		{
			yield return null;

			if(!SingletonMonoBehaviour<UserData>.Instance.GetIsLowResolutionMode())
			{
				VideoPlayerControl video_player = transform.Find("VideoPlayerSub").GetComponent<VideoPlayerControl>();
				video_player.PlayMovie("MOV_config_effect.mp4", true, 0.0f);
				while(video_player.IsDisp() == false)
				{
					yield return null;
				}
			}
			
			SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(0.5f);
			yield return null;
		}


		/// <summary>
		/// Per-frame input handling: Cancel leaves the menu, Triangle asks to reset to defaults,
		/// and L1/R1 step to the previous or next tab. Only one of these is handled per frame, in
		/// that order of priority.
		/// </summary>
		public override void Update()
		{
			base.Update();

			// While the group is inactive, input is ignored and the layout selector's interactable
			// state is not refreshed either.
			if( IsActive() == false )
			{
				return;
			}

			if(MyInput.GetButtonDown( MyInput.Label.Cancel ))
			{
				StartMenuCoroutine(ToTitleCoroutine());
			}
			else if(MyInput.GetButtonDown( MyInput.Label.Triangle ))
			{
				StartMenuCoroutine(SetDefaultCoroutine());
			}
			else if(MyInput.GetButtonDown( MyInput.Label.L1 ) || MyInput.GetButtonDown( MyInput.Label.R1 ))
			{
				// L1 steps by -1 and R1 by +1; if both are pressed in the same frame, R1 wins.
				int diff = -1;
				if( MyInput.GetButtonDown( MyInput.Label.R1 ) )
				{
					diff = 1;
				}
				
				int next_index = selecting_tab_index_ + diff;
				MenuItemTab tablist = GameObject.Find("MainTab").GetComponent<MenuItemTab>();

				// Steps past deactivated tabs in the chosen direction, up to 10 steps. For
				// example, with tab 1 deactivated, R1 from tab 0 tries 1 and then lands on 2; L1
				// from tab 2 tries 1 and then lands on 0.
				for(int i = 0; i < 10; i++)
				{
					if( tablist.IsDeactiveIndex(next_index) == true )
					{
						next_index = next_index + diff;
					}
				}

				// Wraps around after skipping: stepping left from 0 gives 4 and stepping right
				// from 4 gives 0 with the five tabs.
				if( next_index < 0 )
				{
					next_index = tab_obj_list.Count - 1;
				}
				else if( next_index >= tab_obj_list.Count )
				{
					next_index = 0;
				}

				// The tab strip's select sound is turned off around Select() and SE.BUTTON is
				// played directly, then the select sound is turned back on.
				tablist.SetSelectIndex(next_index);
				tablist.SetSelectSEEnabled(false);
				tablist.Select();
				SoundManager.Instance.PlaySE( SE.BUTTON );
				tablist.SetSelectSEEnabled(true);

				// The groups switch inside ChangeTabCoroutine, so selecting_tab_index_ keeps the
				// old index until the out animation has finished.
				StartMenuCoroutine(ChangeTabCoroutine(next_index));
			}

			if(decide_button)
			{
				// Re-evaluated every active frame, so plugging in or removing a gamepad enables or
				// disables the layout choice.
				decide_button.interactable = (Gamepad.current != null);
			}

		}


		/// <summary>
		/// Adapts the layout: the voice tab (index 1) is deactivated and moved off-screen, the rest
		/// are packed, the auto-BGM item and the voice slider are hidden, and the SE slider takes
		/// the voice slider's place.
		/// </summary>
		void SetItemPlatformSetting()
		{
			MenuItemTab tab = GameObject.Find("MainTab").GetComponent<MenuItemTab>();
			tab.SetDeactiveIndex(1, false);
			int item_count = 0;
			// Tab 1 goes to x=500000, far outside the strip. The other four get -1000 plus 340 per
			// position, so items 0, 2, 3 and 4 land at -1000, -660, -320 and 20.
			for( int i = 0; i < 5; i++ )
			{
				GameObject child_obj = tab.GetItem(i);
				if( i == 1 )
				{
					if(child_obj)
					{
						//タブ画面から消す
						child_obj.transform.localPosition = new Vector3(500000, 0, 0);		//タブ横幅分外へ
					}
				}
				else
				{
					if(child_obj)
					{
						child_obj.transform.localPosition = new Vector3(-1000 + item_count * 340, 0, 0);
					}
					item_count++;
				}
			}

			//自動BGMの削除
			GameObject.Find("BGMAutoControll").SetActive(false);

			// Moves the sound group up to y = -140 when it can be found.
			GameObject sound_group = GameObject.Find("SoundOptionGroup");
			if(sound_group)
			{
				//上を詰める
				Vector3 pos = sound_group.GetComponent<RectTransform>().localPosition;
				pos.y = -140;
				sound_group.GetComponent<RectTransform>().localPosition = pos;
			}

			//SEの表示位置を音声のスライダーと同じ位置にする
			GameObject.Find("SEVolume").transform.position = GameObject.Find("VoiceVolume").transform.position;

			//音声のスライダーを消去
			GameObject.Find("VoiceVolume").SetActive(false);

			// Labels the tabs once during setup; OnLanguageChanged calls this again after every
			// language change.
			SetTabText();
		}


		/// <summary>
		/// Each tab item holds two text objects, Text and Text2, and both get the same localized
		/// name.
		/// </summary>
		void SetTabText()
		{
			MenuItemTab tablist = GameObject.Find("MainTab").GetComponent<MenuItemTab>();
			Action<string, Label.SystemMessage> set_text = (itemName, messageId)=>
			{
				string message = SystemMessageDataManager.GetMessage(messageId);
				tablist.transform.Find(itemName + "/Text").GetComponent<TextMeshProUGUI>().text = message;
				tablist.transform.Find(itemName + "/Text2").GetComponent<TextMeshProUGUI>().text = message;
			};
			set_text("Item0", Label.SystemMessage.CONFIG_TAB_SOUND);
			set_text("Item1", Label.SystemMessage.CONFIG_TAB_VOICE);
			set_text("Item2", Label.SystemMessage.CONFIG_TAB_TEXT);
			set_text("Item3", Label.SystemMessage.CONFIG_TAB_SYSTEM);
			set_text("Item4", Label.SystemMessage.CONFIG_TAB_GUIDE);
		}


		/// <summary>
		/// Besides the base click handling, clicking the item named "Title" leaves the menu the
		/// same way the Cancel button does.
		/// </summary>
		public override void OnClick(SelectableInterface button)
		{
			base.OnClick(button);

			if(button.GetObject().name == "Title")
			{
				StartMenuCoroutine(ToTitleCoroutine());
			}
		}

		// 説明文を出すために、上のfunctionを上書き
		public override void OnButtonSelected(SelectableInterface selectable)
		{
			TextMeshProUGUI footer_text = GameObject.Find("FooterText").GetComponent<TextMeshProUGUI>();
			switch( selectable.GetObject().name )
			{
				case "BGMVolume":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_BGM_VOL);
					break;
				case "VoiceVolume":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_VOICE_VOL);
					break;
				case "SEVolume":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_SE_VOL);
					break;
				case "SystemVolume":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_SYS_VOL);
					break;
				case "BGMAutoControll":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_AUTO_BGM);
					break;
				// All ten mute toggles share one caption.
				case "GiselleButton":
				case "MichelButton":
				case "NellieButton":
				case "MellButton":
				case "JacopoButton":
				case "MorganaButton":
				case "YukimasaButton":
				case "PaulineButton":
				case "MariaButton":
				case "OtherButton":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_MUTE_CHARA);
					break;
				case "TextDispSpeed":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_TEXT_SPEED);
					break;
				case "WindowAlpha":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_WIN_TRANSPA);
					break;
				case "TextAutoSpeed":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_AUTO_TEXT_SPEED);
					break;
				case "SkipMode":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_SKIP_MODE);
					break;
				case "StopSkipOnSelect":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_SKIP_AUTO_STOP);
					break;
				case "LanguageSelect":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_LANG_SEL);
					break;
				case "DecideButtonSwap":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_BUTTON_LAYOUT);
					break;
				case "Resolution":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_RESOLUTION);
					break;
				case "FullScreen":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_FULLSCREEN);
					break;
				case "AutoSave":
					footer_text.text = SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_CAP_AUTO_SAVE);
					break;
				default:
					footer_text.text = "";
					break;
			}
		}


		/// <summary>
		/// Writes the changed item's value to storage, then calls RefreshDisp so every item is
		/// redrawn from the stored values. Sliders give 0..1, tabs and selectors give an index as a
		/// float, which is why values are rounded or compared with 0.5.
		/// </summary>
		public override void OnValueChanged(SelectableInterface selectable)
		{
			GameObject select_obj = selectable.GetObject();
			// This is a separate if rather than part of the chain, so a tab change only starts the
			// coroutine and then falls through to RefreshDisp.
			if(select_obj.name == "MainTab")
			{
				StartMenuCoroutine(ChangeTabCoroutine( Mathf.RoundToInt(selectable.GetValue()) ));
			}
			if(select_obj.name == "TextDispSpeed")
            {
				// The slider is inverted: value 1 gives delay 0 and value 0 gives
				// MAX_TEXT_PUT_DELAY. RefreshDisp computes 1 - delay/MAX to put the slider back.
				SingletonMonoBehaviour<UserData>.Instance.TextPutDelay = Mathf.RoundToInt( (1 - selectable.GetValue()) * UserData.MAX_TEXT_PUT_DELAY );
			}
			else if( select_obj.name == "WindowAlpha" )
            {
				// Stored as a whole percent; for example, 0.374 becomes 37, and RefreshDisp shows
				// it as 0.37.
				SingletonMonoBehaviour<UserData>.Instance.WindowOpacity = Mathf.RoundToInt(selectable.GetValue() * 100.0f);
			}
			else if(select_obj.name == "TextAutoSpeed")
            {
				SingletonMonoBehaviour<UserData>.Instance.TextPageDelay = Mathf.RoundToInt( (1 - selectable.GetValue()) * UserData.PAGE_DELAY_OPT_MAX );
			}
			else if(select_obj.name == "SkipMode")
            {
				// For this tab and the next two, index 0 (value below 0.5) stores true and index 1
				// stores false; RefreshDisp maps them back the same way.
				SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.SKIP_DISPITE_READ_OR_NOT, selectable.GetValue() < 0.5f);
			}
			else if(select_obj.name == "StopSkipOnSelect")
            {
				SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.END_SKIP_ON_SELECTION, selectable.GetValue() < 0.5f);
			}
			else if(select_obj.name == "BGMAutoControll")
            {
				SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.DISABLE_DUCKING, selectable.GetValue() < 0.5f);
			}
			else if(select_obj.name == "LanguageSelect")
			{
				int selected_num = Mathf.RoundToInt(selectable.GetValue());
				// Only the index is stored here; the language labels are rebuilt by RefreshDisp at
				// the end through OnLanguageChanged, and by the selector's own callback.
				SingletonMonoBehaviour<UserData>.Instance.LanguageIndex = selected_num;

			}
			else if(select_obj.name == "Resolution")
			{
				int selected_num = Mathf.RoundToInt(selectable.GetValue());
				// The rounded value is used directly as an index into the stored resolution list.
				SingletonMonoBehaviour<UserData>.Instance.Resolution = selected_num;
			}
			else if( select_obj.name == "FullScreen" )
			{
				int selected_num = Mathf.RoundToInt(selectable.GetValue());
				SingletonMonoBehaviour<UserData>.Instance.IsFullScreen = selected_num == 1;
			}
			else if( select_obj.name == "SEVolume" )
			{
				// Volumes go both to the live SoundManager mixer, which RefreshDisp reads back,
				// and to UserData; the voice volume goes to the mixer only.
				SoundManager.Instance.master_volume.SE = selectable.GetValue();
				SingletonMonoBehaviour<UserData>.Instance.SeVolume = selectable.GetValue();
			}
			else if( select_obj.name == "BGMVolume" )
			{
				SoundManager.Instance.master_volume.BGM = selectable.GetValue();
				SingletonMonoBehaviour<UserData>.Instance.BgmVolume = selectable.GetValue();
			}
			else if( select_obj.name == "VoiceVolume" )
			{
				SoundManager.Instance.master_volume.Voice = selectable.GetValue();
			}
			else if( select_obj.name == "AutoSave" )
			{
				// The value is the index of the pressed toggle. Each press flips the stored flag:
				// 0 toggles auto-save on select and 1 toggles auto-save at title.
				if(selectable.GetValue() == 0)
				{
					bool is_on = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.ENABLE_AUTO_SAVE_SELECT);
					SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.ENABLE_AUTO_SAVE_SELECT, !is_on);
				}
				else if(selectable.GetValue() == 1)
				{
					bool is_on = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.ENABLE_AUTO_SAVE_TITLE);
					SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.ENABLE_AUTO_SAVE_TITLE, !is_on);
				}
			}
			else if( select_obj.name == "GiselleButton" )
			{
				// For each character toggle, value 1 stores the mute flag as true and any other
				// value as false.
				SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.MUTE_GISELLE, selectable.GetValue() == 1);
			}
			else if( select_obj.name == "MichelButton" )
			{
				SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.MUTE_MICHEL, selectable.GetValue() == 1);
			}
			else if( select_obj.name == "NellieButton" )
			{
				SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.MUTE_NELLIE, selectable.GetValue() == 1);
			}
			else if( select_obj.name == "MellButton" )
			{
				SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.MUTE_MELL, selectable.GetValue() == 1);
			}
			else if( select_obj.name == "JacopoButton" )
			{
				SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.MUTE_JACOPO, selectable.GetValue() == 1);
			}
			else if( select_obj.name == "MorganaButton" )
			{
				SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.MUTE_MORGANA, selectable.GetValue() == 1);
			}
			else if( select_obj.name == "YukimasaButton" )
			{
				SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.MUTE_YUKIMASA, selectable.GetValue() == 1);
			}
			else if( select_obj.name == "PaulineButton" )
			{
				SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.MUTE_PAULINE, selectable.GetValue() == 1);
			}
			else if( select_obj.name == "MariaButton" )
			{
				SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.MUTE_MARIA, selectable.GetValue() == 1);
			}
			else if( select_obj.name == "OtherButton" )
			{
				SingletonMonoBehaviour<UserData>.Instance.SetFlag(UserData.Flags.MUTE_OTHER, selectable.GetValue() == 1);
			}
			RefreshDisp();
		}

		/// <summary>
		/// Pushes every stored setting into whichever items are currently found (inactive tabs are
		/// skipped by GameObject.Find), sets up the guide tab's images for the current controller
		/// and layout, and finally relabels everything through OnLanguageChanged.
		/// </summary>
		void RefreshDisp()
		{
			//モードボタン
			{
				GameObject text_delay = GameObject.Find("TextDispSpeed");
				if(text_delay)
				{
					GameObject text_delay_text = text_delay.GetComponent<MenuItemSlider>().transform.Find("Value_Text").gameObject;
					text_delay_text.GetComponent<TextMeshProUGUI>().text = ("" + SingletonMonoBehaviour<UserData>.Instance.TextPutDelay) + "ms";
					text_delay_text.GetComponent<TextMeshProUGUI>().text = "";
				}
				GameObject auto_delay = GameObject.Find("TextAutoSpeed");
				if(auto_delay)
				{
					GameObject auto_delay_text = auto_delay.GetComponent<MenuItemSlider>().transform.Find("Value_Text").gameObject;
					auto_delay_text.GetComponent<TextMeshProUGUI>().text = ("" + SingletonMonoBehaviour<UserData>.Instance.TextPageDelay) + "ms";
					auto_delay_text.GetComponent<TextMeshProUGUI>().text = "";
				}
				
				GameObject window_alpha = GameObject.Find("WindowAlpha");
				if(window_alpha)
				{
					GameObject window_alpha_text = window_alpha.GetComponent<MenuItemSlider>().transform.Find("Value_Text").gameObject;
					window_alpha_text.GetComponent<TextMeshProUGUI>().text = ("" + SingletonMonoBehaviour<UserData>.Instance.WindowOpacity) + "%";
					window_alpha_text.GetComponent<TextMeshProUGUI>().text = "";
				}
			}

			//トグルボタン
			GameObject auto_save_toggles = GameObject.Find("AutoSave");
			// Each auto-save toggle's Text_toggle text is enabled only while its flag is set:
			// Item0 for select and Item1 for title.
			if(auto_save_toggles)
			{
				Transform toggle_obj = auto_save_toggles.transform.Find("Item0");
				bool flag_1 = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.ENABLE_AUTO_SAVE_SELECT);
				toggle_obj.transform.Find("Text_toggle").GetComponent<TextMeshProUGUI>().enabled = flag_1;

				Transform toggle_obj2 = auto_save_toggles.transform.Find("Item1");
				bool flag_2 = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.ENABLE_AUTO_SAVE_TITLE);
				toggle_obj2.transform.Find("Text_toggle").GetComponent<TextMeshProUGUI>().enabled = flag_2;
			}

			GameObject text_delay_slider = GameObject.Find("TextDispSpeed");
			if(text_delay_slider)
			{
				// Reverses the mapping in OnValueChanged: a delay of 0 puts the slider at 1 and
				// MAX_TEXT_PUT_DELAY puts it at 0.
				text_delay_slider.GetComponent<MenuItemSlider>().SetValue( 1 - ((float)SingletonMonoBehaviour<UserData>.Instance.TextPutDelay/(float)UserData.MAX_TEXT_PUT_DELAY) );
				text_delay_slider.GetComponent<MenuItemSlider>().SetFirstSelectFlag();
			}

			GameObject window_alpha_slider = GameObject.Find("WindowAlpha");
			if(window_alpha_slider)
			{
				window_alpha_slider.GetComponent<MenuItemSlider>().SetValue( SingletonMonoBehaviour<UserData>.Instance.WindowOpacity/100.0f );
			}
			
			GameObject auto_delay_slider = GameObject.Find("TextAutoSpeed");
			if(auto_delay_slider)
			{
				auto_delay_slider.GetComponent<MenuItemSlider>().SetValue( 1 - ((float)SingletonMonoBehaviour<UserData>.Instance.TextPageDelay/(float)UserData.PAGE_DELAY_OPT_MAX) );
			}

			GameObject skip_mode_tab = GameObject.Find("SkipMode");
			if(skip_mode_tab)
			{
				// A true flag selects index 0 and a false flag selects index 1, matching the value
				// < 0.5 test in OnValueChanged.
				skip_mode_tab.GetComponent<MenuItemTab>().SetSelectIndex( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.SKIP_DISPITE_READ_OR_NOT) ? 0 : 1 );
			}

			GameObject skip_end_tab = GameObject.Find("StopSkipOnSelect");
			if(skip_end_tab)
			{
				skip_end_tab.GetComponent<MenuItemTab>().SetSelectIndex( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.END_SKIP_ON_SELECTION) ? 0 : 1 );
			}

			GameObject bgm_auto = GameObject.Find("BGMAutoControll");
			if(bgm_auto)
			{
				bgm_auto.GetComponent<MenuItemTab>().SetSelectIndex( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.DISABLE_DUCKING) ? 0 : 1 );
			}

			GameObject bgm_slider = GameObject.Find("BGMVolume");
			if(bgm_slider)
			{
				// Volume sliders read from the SoundManager mixer, so after SetDefaultCoroutine
				// reinitializes it the sliders show its new values.
				bgm_slider.GetComponent<MenuItemSlider>().SetValue( SoundManager.Instance.master_volume.BGM );
			}

			GameObject voice_slider = GameObject.Find("VoiceVolume");
			if(voice_slider)
			{
				voice_slider.GetComponent<MenuItemSlider>().SetValue( SoundManager.Instance.master_volume.Voice );
			}

			GameObject se_slider = GameObject.Find("SEVolume");
			if(se_slider)
			{
				se_slider.GetComponent<MenuItemSlider>().SetValue( SoundManager.Instance.master_volume.SE );
			}

			// Labels a toggle through its sibling whose name has "Button" replaced with "Name",
			// for example OtherButton to OtherName, setting both its Text and TextLight children.
			Action<GameObject, Label.SystemMessage> displayMute = (obj, messageId)=>{
				Transform button_name = obj.transform.parent.Find( obj.name.Replace("Button", "Name") );
				SystemMessageDataManager.SetMessage(button_name.Find("Text").gameObject, messageId);
				SystemMessageDataManager.SetMessage(button_name.Find("TextLight").gameObject, messageId);
			};

			GameObject giselle = GameObject.Find("GiselleButton");
			if(giselle)
			{
				giselle.GetComponent<MenuItemToggle>().SetValueAsBool( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_GISELLE) );
				displayMute(giselle, Label.SystemMessage.CONFIG_GISELLE);
			}

			GameObject michel = GameObject.Find("MichelButton");
			if(michel)
			{
				michel.GetComponent<MenuItemToggle>().SetValueAsBool( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_MICHEL) );
				displayMute(michel, Label.SystemMessage.CONFIG_MICHEL);
			}

			GameObject nellie = GameObject.Find("NellieButton");
			if(nellie)
			{
				nellie.GetComponent<MenuItemToggle>().SetValueAsBool( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_NELLIE) );
				displayMute(nellie, Label.SystemMessage.CONFIG_NELLIE);
			}
			
			GameObject mell = GameObject.Find("MellButton");
			if(mell)
			{
				mell.GetComponent<MenuItemToggle>().SetValueAsBool( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_MELL) );
				displayMute(mell, Label.SystemMessage.CONFIG_MELL);
			}

			GameObject jacopo = GameObject.Find("JacopoButton");
			if(jacopo)
			{
				jacopo.GetComponent<MenuItemToggle>().SetValueAsBool( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_JACOPO) );
				displayMute(jacopo, Label.SystemMessage.CONFIG_JACOPO);
			}

			GameObject morgana = GameObject.Find("MorganaButton");
			if(morgana)
			{
				morgana.GetComponent<MenuItemToggle>().SetValueAsBool( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_MORGANA) );
				displayMute(morgana, Label.SystemMessage.CONFIG_MORGANA);
			}

			GameObject yukimasa = GameObject.Find("YukimasaButton");
			if(yukimasa)
			{
				yukimasa.GetComponent<MenuItemToggle>().SetValueAsBool( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_YUKIMASA) );
				displayMute(yukimasa, Label.SystemMessage.CONFIG_YUKIMASA);
			}

			GameObject pauline = GameObject.Find("PaulineButton");
			if(pauline)
			{
				pauline.GetComponent<MenuItemToggle>().SetValueAsBool( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_PAULINE) );
				displayMute(pauline, Label.SystemMessage.CONFIG_PAULINE);
			}

			GameObject maria = GameObject.Find("MariaButton");
			if(maria)
			{
				maria.GetComponent<MenuItemToggle>().SetValueAsBool( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_MARIA) );
				displayMute(maria, Label.SystemMessage.CONFIG_MARIA);
			}

			GameObject other = GameObject.Find("OtherButton");
			if(other)
			{
				other.GetComponent<MenuItemToggle>().SetValueAsBool( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_OTHER) );
				displayMute(other, Label.SystemMessage.CONFIG_OTHER);
			}

			GameObject decide_button_obj = GameObject.Find("DecideButtonSwap");
			if(decide_button_obj)
			{
				// Keeps the layout selector in step with the stored flag: true shows label 1.
				decide_button_obj.GetComponent<MenuItemSelect>().SetLabelIndex( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.SWAP_DECIDE_BUTTON_FOR_EN) ? 1 : 0 );
			}

			GameObject resolution = GameObject.Find("Resolution");
			if(resolution)
			{
				// Uses the stored resolution index directly as the label index.
				resolution.GetComponent<MenuItemSelect>().SetLabelIndex( SingletonMonoBehaviour<UserData>.Instance.Resolution );
			}

			GameObject fullscreen = GameObject.Find("FullScreen");
			if(fullscreen)
			{
				fullscreen.GetComponent<MenuItemSelect>().SetLabelIndex( SingletonMonoBehaviour<UserData>.Instance.IsFullScreen ? 1 : 0 );
			}

			GameObject guide_group = GameObject.Find("GuideOptionGroup");
			if(guide_group)
			{
				// The guide tab always shows BG_PC and hides BG when either is present.
				Transform bg_jp = guide_group.transform.Find("BG");
				Transform bg_pc = guide_group.transform.Find("BG_PC");
				if(bg_jp)
				{
					bg_jp.gameObject.SetActive(false);
				}

				if(bg_pc)
				{
					bg_pc.gameObject.SetActive(true);
				}
			
				Transform button_only_default = guide_group.transform.Find("ButtonImageOnly");
				Transform button_only_ps4 = guide_group.transform.Find("ButtonImageOnlyPS4");
				Transform button_only_xb = guide_group.transform.Find("ButtonImageOnlyXB");
				Transform button_only = null;
				// Picks the button image set for the active controller: the PS4 or XB set, or the
				// default set for Switch and when no known controller is found. Only the chosen
				// set stays active.
				if(MyInput.IsPS4ControllerActive() == true){
					button_only = button_only_ps4;
				}else if(MyInput.IsXBControllerActive() == true){
					button_only = button_only_xb;
				}
				else if(MyInput.IsSwitchControllerActive() == true)
				{
					button_only = button_only_default;
				}
				else{
					button_only = button_only_default;
				}
				button_only_default.gameObject.SetActive(button_only_default == button_only);
				button_only_ps4.gameObject.SetActive(button_only_ps4 == button_only);
				button_only_xb.gameObject.SetActive(button_only_xb == button_only);

				// Inside the chosen set, Button_for_JP is shown when the swap flag is off and
				// Button_for_WW when it is on.
				Transform button_for_jp = button_only.Find("Button_for_JP");
				if(button_for_jp){
					button_for_jp.gameObject.SetActive( !SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.SWAP_DECIDE_BUTTON_FOR_EN) );
				}
			
				Transform button_for_ww = button_only.Find("Button_for_WW");
				if(button_for_ww){
					button_for_ww.gameObject.SetActive( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.SWAP_DECIDE_BUTTON_FOR_EN) );
				}
			}

			//言語の表示切り替え
			OnLanguageChanged();
		}


		/// <summary>
		/// Animates the switch to another option group. It plays an out animation, waits at least
		/// 0.2 s of real time and then until the animation's normalized time reaches 1, swaps the
		/// groups, and plays an in animation. If the target is already shown it does nothing.
		/// </summary>
		IEnumerator ChangeTabCoroutine( int index )
		{
			if( selecting_tab_index_ == index )
			{
				yield break;
			}

			bool guide_in = false;
			// The footer is hidden while the guide group is shown and shown again for any other
			// group.
			if(tab_obj_list[index].name == "GuideOptionGroup")
			{
				GameObject.Find("Footer").GetComponent<TweenDispControl>().hide();
				guide_in = true;
			}
			else
			{
				GameObject.Find("Footer").GetComponent<TweenDispControl>().disp();
			}

			bool is_out_left = false;
			if(tab_obj_list[selecting_tab_index_].name == "GuideOptionGroup")
			{
				is_out_left = true;
			}
			// Leaving the guide group plays "OptionMenuOut"; leaving any other group plays
			// "OptionMenuOutLeft".
			animator_.Play (is_out_left? "OptionMenuOut" : "OptionMenuOutLeft");

			// WaitForSecondsRealtime ignores Time.timeScale, and the extra end-of-frame wait lets
			// the new animator state start before its normalized time is read.
			yield return new WaitForSecondsRealtime (0.2f);
			yield return new WaitForEndOfFrame ();
			while (animator_.GetCurrentAnimatorStateInfo (0).normalizedTime < 1.0f) {
				yield return null;
			}
			ChangeTab(index);

			// Entering the guide group plays "OptionMenuIn"; entering any other group plays
			// "OptionMenuInRight".
			animator_.Play (guide_in? "OptionMenuIn" : "OptionMenuInRight");

			yield return new WaitForEndOfFrame ();
			yield return null;
		}


		/// <summary>
		/// Shows only the group at index, records it as the current tab, and calls RefreshDisp so
		/// items in the newly active group get their values.
		/// </summary>
		void ChangeTab( int index )
		{
            selecting_tab_index_ = index;
			for(int i = 0; i < tab_obj_list.Count; i++)
			{
				if( i == index )
				{
					tab_obj_list[i].SetActive(true);
				}
				else
				{
					tab_obj_list[i].SetActive(false);
				}
			}
			RefreshDisp();
        }


		/// <summary>
		/// Fades to black and saves the system data at once, waits for the fade to end, applies the
		/// stored resolution while the screen is black, then after 0.2 s either loads the title
		/// scene or, in additive mode, marks the menu finished.
		/// </summary>
		IEnumerator ToTitleCoroutine()
		{
			SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK);

			SingletonMonoBehaviour<UserData>.Instance.SaveSystemData();
			// フェードが終わるまで待機
			while(SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
			{
				yield return null;
			}

            SingletonMonoBehaviour<UserData>.Instance.SetResolution();

			yield return new WaitForSecondsRealtime(0.2f);
			if( additive_menu_mode_ == false )
			{
				TransitionManager.LoadScene("TitleMenuScene");
            }
            else
            {
				is_finished = true;
			}

			yield return null;
		}


		/// <summary>
		/// Clears the button captions while a yes/no dialog asks to restore defaults. "No" only
		/// restores the captions; "Yes" resets the stored config and the SoundManager volumes, then
		/// redraws the screen and captions.
		/// </summary>
		IEnumerator SetDefaultCoroutine()
		{
			transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().Clear();
			yield return CommonDialog.StartYesNoDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_SET_DEFAULT_COMFIRM));
			if( CommonDialog.GetIsYes() == false )
			{
				SetCaption();
				yield break;
			}

			SingletonMonoBehaviour<UserData>.Instance.SetToDefaultConfig();
			// The mixer volumes are reset along with UserData, since RefreshDisp reads the volume
			// sliders back from SoundManager.
			SoundManager.Instance.master_volume.Init();
			RefreshDisp();
			SetCaption();
			yield return null;
		}


		/// <summary>
		/// Rebuilds the caption bar with two entries in the current language: Triangle for restore
		/// defaults and Cancel for back. It clears first, so repeated calls do not add duplicates.
		/// </summary>
		void SetCaption()
		{
			transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().Clear();
			transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.TRIANGLE, SystemMessageDataManager.GetMessage(Label.SystemMessage.CONFIG_SET_DEFAULT));
			transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.CANCEL, SystemMessageDataManager.GetMessage(Label.SystemMessage.CAPTION_BACK));
		}

		/// <summary>
		/// Switches to additive mode from outside and locks the language selector at once, for the
		/// case where Start has already run. LanguageSelect must be active when this is called, or
		/// GameObject.Find will not return it.
		/// </summary>
		public void SetAdditiveModeFlag()
		{
			additive_menu_mode_ = true;
			GameObject.Find("LanguageSelect").GetComponent<MenuItemSelect>().interactable = false;
		}
	}
}
