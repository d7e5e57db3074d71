/*
 * Drives two title screens: a main menu that routes to story sets, sub-title scenes, load, options
 * and extras, and a dedicated menu for one sub-title. On Start the main menu reads unlock flags
 * from UserData, renames the placeholder TitleItemN objects to entry names, greys out locked
 * entries and hands ButtonGroup its labels before Init and Activate. OnButtonSelected swaps the
 * matching background, and OnClick maps the clicked object's name to a fade coroutine, a
 * novel-scene request or an overlay menu. The second menu decides from a clear flag whether to
 * show its extra button right away or reveal it once through a cross-fade sequence.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using MyApplication.Event;

namespace MyApplication{

	using Label;

	/// <summary>
	/// いわゆる「タイトル画面」。各ファンタスティックシーンへ飛べます。
	/// </summary>
	public class TitleMenuRoot : ButtonGroup
	{
		
		/// <summary>
		/// Order matters: flags must be read and items renamed before the dark-colour lookups run,
		/// and the label list and Init must come before Activate.
		/// </summary>
		public override void Start()
		{
			base.Start();

            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(0.5f);

			SoundManager.Instance.PlayBGM(BGM.REENCARNACAO__INST, SoundManager.BGM_LAYER.FIELD_DEFAULT);
			// Shows only the "Default" background child and snaps it into place, so no hover image
			// is visible on entry.
			SwapBGImage("Default", true);

			// Forced to 1 so that scaled-time effects in this scene run at normal speed whatever
			// value an earlier scene left.
			Time.timeScale = 1.0f;

            // Each flag gates one entry, both for its colour here and for its branch in OnClick.
            // The Rein and ShortStories entries read the same flag, so they unlock together.
            is_another_opened = SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.fataend");
            is_rein_opened = SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.scenarioFD");
            is_ss_opened = SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.scenarioFD");
            is_chapter_opened = SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.mainprologue");
            is_extra_opened = SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.appendEND");
            // Renaming has to happen before the SetTextColorDark calls, because those calls look
            // entries up by the names assigned here.
            SetItemsDefault();

            // Locked entries stay visible but turn grey and unselectable; unlocked ones keep the
            // colour they already have in the scene.
            if (!is_another_opened) SetTextColorDark("AnotherTitle");
            if (!is_rein_opened) SetTextColorDark("ReinTitle");
            if (!is_ss_opened) SetTextColorDark("ShortStories");
            if (!is_chapter_opened) SetTextColorDark("Chapter");
            if (!is_extra_opened) SetTextColorDark("Extra");

            // The static map ties each renamed object to its message id, so every name set by a
            // SetItems method needs an entry there to get a label.
            SetButtonLabelList(message_label_list);
            
            Init();
			Activate();
		}

        /// <summary>
        /// Each call renames the next TitleItem placeholder, so list order becomes on-screen order.
        /// Here indices 0 to 8 get names, and RemoveUnusedItems then hides any TitleItem9 to
        /// TitleItem14 still carrying its placeholder name.
        /// </summary>
        void SetItemsDefault()
        {
            int i = 0;

            SetItemName(i++, "MainTitle");
            SetItemName(i++, "AnotherTitle");            
            SetItemName(i++, "ReinTitle");
            SetItemName(i++, "ShortStories");            
            SetItemName(i++, "LoadGame");
            SetItemName(i++, "Chapter");
            SetItemName(i++, "Config");            
            SetItemName(i++, "Extra");
            SetItemName(i++, "Password");                                        

            // Runs after renaming so that only placeholders left without a name still match the
            // "TitleItem" + i search.
            RemoveUnusedItems();
        }

        /// <summary>
        /// Alternative layout with eight entries including Quit; TitleItem8 and above are hidden
        /// afterward.
        /// </summary>
        void SetItemsForPC_MAIN()
        {
            int i = 0;

            SetItemName(i++, "MainTitle");
            SetItemName(i++, "LoadGame");
            SetItemName(i++, "Chapter");
            SetItemName(i++, "Config");
            SetItemName(i++, "ArtGallery");
            SetItemName(i++, "ConcertHall");
            SetItemName(i++, "Omake");                    
            SetItemName(i++, "Quit");                        

            RemoveUnusedItems();
        }

        /// <summary>
        /// Like the PC main layout, but led by AnotherTitle and with ShortStories inserted, giving
        /// nine entries.
        /// </summary>
        void SetItemsForPC_Another()
        {
            int i = 0;

            SetItemName(i++, "AnotherTitle");
            SetItemName(i++, "LoadGame");
            SetItemName(i++, "ShortStories");            
            SetItemName(i++, "Chapter");
            SetItemName(i++, "Config");
            SetItemName(i++, "ArtGallery");
            SetItemName(i++, "ConcertHall");
            SetItemName(i++, "Omake");                    
            SetItemName(i++, "Quit");                        

            RemoveUnusedItems();
        }

        /// <summary>
        /// Eleven-entry layout that also shifts the TestEntryMenu object 70 local units upward;
        /// that object must exist and be active or Find returns null.
        /// </summary>
        void SetItemsForNoveCollection()
        {
            int i = 0;

            SetItemName(i++, "MainTitle");
            SetItemName(i++, "AnotherTitle");                        
            SetItemName(i++, "SeventhCoat");
            SetItemName(i++, "Erasmus");            
            SetItemName(i++, "ShortStories");
            SetItemName(i++, "LoadGame");
            SetItemName(i++, "Chapter");
            SetItemName(i++, "Config");            
            SetItemName(i++, "Extra");
            SetItemName(i++, "Password");                                        
            SetItemName(i++, "Quit");                        

            var gobj_test_entry = GameObject.Find("TestEntryMenu");
            var test_entry_pos = gobj_test_entry.GetComponent<RectTransform>().localPosition;
            test_entry_pos.y += 70;
            gobj_test_entry.GetComponent<RectTransform>().localPosition = test_entry_pos;

            RemoveUnusedItems();
        }

        /// <summary>
        /// Scans fixed indices 0 to 14. A placeholder that was renamed no longer matches, and
        /// indices with no object are skipped by the null check, so only unused placeholders are
        /// deactivated.
        /// </summary>
        void RemoveUnusedItems()
        {
            int MAX_ITEM = 15;
            for (int i = 0; i < MAX_ITEM; ++i)
            {
                GameObject gobj = GameObject.Find("TitleItem" + i);
                if (gobj)
                {
                    gobj.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Precondition: the active object TitleItem + index must exist, because GameObject.Find
        /// returns null for missing or inactive objects and the name assignment would then throw.
        /// </summary>
        void SetItemName(int index, string name)
        {
            GameObject gobj = GameObject.Find("TitleItem" + index);
            gobj.name = name;
        }
        
        /// <summary>
        /// 未解禁ボタンを 明るくする
        /// </summary>
        /// <param name="name"></param>
        public void SetTextColorLight(string name)
        {
            // Two GetButtonObject calls are chained to reach the object that owns the Text and
            // Text2 children and the MyButton component.
            var my_button = FindSelectable(name).GetButtonObject().GetButtonObject();
            my_button.transform.Find("Text").GetComponent<TextMeshProUGUI>().color = Color.white;
            my_button.transform.Find("Text2").GetComponent<TextMeshProUGUI>().color = Color.white;

            // Reverses the unselectable flag set by SetTextColorDark, so the entry can be focused
            // again.
            my_button.GetComponent<MyButton>().SetUnselectableFlag(false);
        }
        /// <summary>
        /// 未解禁ボタンを 暗くする
        /// </summary>
        /// <param name="name"></param>
        public void SetTextColorDark(string name, bool hide = false)
        {
            // Unlike the light variant, a name with no matching selectable is ignored, so layouts
            // that leave out an entry can still call this.
            var selectable = FindSelectable(name);
            if (selectable == null)
            {
                return;
            }
            var my_button = selectable.GetButtonObject().GetButtonObject();
            // hide keeps the same grey but sets alpha to 0, making the text invisible while the
            // button remains in place.
            if (hide)
            {
                my_button.transform.Find("Text").GetComponent<TextMeshProUGUI>().color = new Color(0.5f, 0.5f, 0.5f, 0.0f);
                my_button.transform.Find("Text2").GetComponent<TextMeshProUGUI>().color = new Color(0.5f, 0.5f, 0.5f, 0.0f);
            }
            else
            {
                my_button.transform.Find("Text").GetComponent<TextMeshProUGUI>().color = new Color(0.5f, 0.5f, 0.5f);
                my_button.transform.Find("Text2").GetComponent<TextMeshProUGUI>().color = new Color(0.5f, 0.5f, 0.5f);                                      
            }
            // Both variants mark the button unselectable, so a locked entry cannot be focused
            // either way.
            my_button.GetComponent<MyButton>().SetUnselectableFlag(true);
        }

        public override void OnButtonSelected(SelectableInterface button)
        {
            // The background is chosen by the hovered object's name, so background children must
            // be named like the menu entries; the swap runs before the base handler.
            SwapBGImage(button.GetButtonObject().name, false);
            base.OnButtonSelected(button);
        }
        
		/// <summary> ボタン押下時の処理 </summary>
        /// <param name="button"> 押されたボタンのオブジェクト </param>
        public override void OnClick(SelectableInterface button)
        {
			// The branches are separate ifs rather than else-ifs, and each tests a distinct name,
			// so at most one matches. The early return inside a locked branch ends the whole
			// method with no sound or fade.
			GameObject button_obj = button.GetObject();
            if( button_obj.name == "Main" )
            {
				// NovelUtil receives this scenario set's pair of numbers and folder prefix before
				// the novel scene is requested, and the request then names the entry script.
				NovelUtil.set_param( 800F, 600F, "scenario/" );

                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("scenario");
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }
            if (button_obj.name == "Another")
            {
                NovelUtil.set_param(800F, 600F, "scenarioFD/");

                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("scenarioFD");
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }
            if (button_obj.name == "Rein")
            {
                NovelUtil.set_param(960F, 544F, "scenario_append/");

                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("scenario_append/append_00");
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }
            if (button_obj.name == "MainTitle")
            {
                // Scene changes go through the menu coroutine so the fade finishes before the
                // load; BGM stops and the click sound plays in the same frame the fade starts.
                StartMenuCoroutine(ToOtherScene("MainTitle"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
				SoundManager.Instance.PlaySE(SE.CLICK);
			}
            if (button_obj.name == "AnotherTitle")
            {
                // Second guard behind the unselectable flag: a locked entry that still receives a
                // click does nothing.
                if (!is_another_opened)
                {
                    return;
                }
                StartMenuCoroutine(ToOtherScene("AnotherTitle"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
				SoundManager.Instance.PlaySE(SE.CLICK);
			}
            if (button_obj.name == "ReinTitle")
            {                
                if (!is_rein_opened)
                {
                    return;
                }
                StartMenuCoroutine(ToOtherScene("ReinTitle"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }
            if (button_obj.name == "ShortStories")
            {
                if (!is_ss_opened)
                {
                    return;
                }
                // Unlike the other story sets, this one requests the "title" script inside its own
                // folder rather than a start script.
                NovelUtil.set_param(3840F, 2160F, "scenario_ss/");

                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("title");
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }
            if (button_obj.name == "Chapter")
            {
                if (!is_chapter_opened)
                {
                    return;
                }
                // The Chapter menu is the only destination here that fades through white instead
                // of black.
                StartMenuCoroutine(ToOtherScene("ChapterMenu", true));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
				SoundManager.Instance.PlaySE(SE.CLICK);
			}
            if (button_obj.name == "Extra")
            {
                if (!is_extra_opened)
                {
                    return;
                }
                StartMenuCoroutine(ToOtherScene("ExtraMenu"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }

            if (button_obj.name == "ToTitle")
            {
                StartMenuCoroutine(ToOtherScene("TitleMenuScene"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }

            if ( button_obj.name == "LoadGame" )
            {
                // Load leaves the BGM playing and plays no click sound, because it opens an
                // overlay menu instead of leaving the scene.
                StartMenuCoroutine(LoadGameCoroutine());
            }            
            if ( button_obj.name == "Config" )
            {
                StartMenuCoroutine(ToOptionsCoroutine());
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }

            if (button_obj.name == "Password")
            {
                StartMenuCoroutine(ToOtherScene("QuizMenu"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }
            if (button_obj.name == "ConcertHall")
            {
                StartMenuCoroutine(ToOtherScene("ConcertHallScene"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }
            if (button_obj.name == "ArtGallery")
            {
                StartMenuCoroutine(ToOtherScene("ArtGalleryScene"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }
            if (button_obj.name == "Omake")
            {
                // Uses the same numbers and folder as the Another story set, but starts a
                // different script from it.
                NovelUtil.set_param(800F, 600F, "scenarioFD/");

                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("scenariobutaiura");
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }
            
            if (button_obj.name == "SeventhCoat")
            {
                StartMenuCoroutine(ToOtherScene("SeventhCoatTitle"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }
            if (button_obj.name == "Erasmus")
            {
                StartMenuCoroutine(ToOtherScene("ErasmusTitle"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }
            // The click sound plays before the BGM stops and before the one-second fade in
            // QuitGameCoroutine begins.
            if (button_obj.name == "Quit")
            {
                SoundManager.Instance.PlaySE(SE.CLICK);
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                StartMenuCoroutine(QuitGameCoroutine());
            }
        }

        /// <summary>
        /// Fades to black over 0.2 s, spawns the SaveMenu prefab from Resources in load mode, polls
        /// IsFinished once per frame, then destroys the menu and fades back in over 0.5 s.
        /// GetComponentInChildren also searches the root object, and the prefab must contain a
        /// SaveMenu component.
        /// </summary>
        IEnumerator LoadGameCoroutine()
        {
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.2f);
            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
                yield return null;

            GameObject menu_prefab = Resources.Load<GameObject>("SaveMenu");

            GameObject menu_obj = GameObject.Instantiate<GameObject>(menu_prefab);

            SaveMenu save_menu = menu_obj.GetComponentInChildren<SaveMenu>();
                        
            save_menu.SetLoadMode();

            while (save_menu.IsFinished == false)
                yield return null;

            GameObject.Destroy(menu_obj);

            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(0.5f);
            yield return null;
        }
        /// <summary>
        /// Static so that other menus can start it as well; it waits for a one-second black fade so
        /// the quit happens on a dark screen.
        /// </summary>
        public static IEnumerator QuitGameCoroutine()
        {
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 1.0f);

            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
                yield return null;

            Application.Quit();
            yield return null;
        }
        /// <summary>
        /// Same fade-then-load pattern as ToOtherScene, fixed to the options scene and always
        /// fading through black.
        /// </summary>
        IEnumerator ToOptionsCoroutine()
        {
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);

            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
                yield return null;

            MyApplication.TransitionManager.LoadScene("OptionMenuScene");
            yield return null;
        }
        /// <summary>
        /// Requests a 0.5 s fade, white or black, and waits until FadeManager reports it has
        /// finished before loading, so the new scene never appears mid-fade.
        /// </summary>
        IEnumerator ToOtherScene(string scene_name, bool white = false)
        {
            if (white)
            {
                SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_WHITE, 0.5f);
            }
            else
            {
                SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);
            }

            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
                yield return null;
            
            MyApplication.TransitionManager.LoadScene(scene_name);
            yield return null;
        }
        /// <summary>各ボタンのホバー時に対応した背景絵を表示する</summary>
		void SwapBGImage( string name, bool immediate = false)
		{
            // Every TweenDispControl under BGImages is visited, including nested ones. The child
            // named like the entry is shown, all others are hidden, and when immediate is set each
            // one also gets change_immediate.
            foreach (TweenDispControl item in GameObject.Find("BGImages").transform.GetComponentsInChildren<TweenDispControl>())
			{
				if( item.gameObject.name == name)
				{
					item.disp();
				}
				else
				{
					item.hide();
				}

				if( immediate )
				{
					item.change_immediate();
				}
			}
		}
        
        /// <summary>
        /// Static and shared by every instance; keys are the object names assigned by the SetItems
        /// methods, values the SystemMessage ids passed to ButtonGroup as labels.
        /// </summary>
        static Dictionary<string, Label.SystemMessage> message_label_list = new Dictionary<string, SystemMessage> 
        {
            { "MainTitle", Label.SystemMessage.TITLE_HONPEN },
            { "AnotherTitle", Label.SystemMessage.TITLE_REQUIEM },
            { "ReinTitle", Label.SystemMessage.TITLE_REIN },
            { "ShortStories", Label.SystemMessage.TITLE_SHORT_STO },
            { "LoadGame", Label.SystemMessage.TITLE_LOAD },
            { "Chapter", Label.SystemMessage.TITLE_CHAPTER },
            { "Config", Label.SystemMessage.TITLE_CONFIG },
            { "Extra", Label.SystemMessage.TITLE_EXTRA },
            { "Password", Label.SystemMessage.TITLE_PASSWORD },
            { "ArtGallery", Label.SystemMessage.TITLE_ARTGALLERY },
            { "ConcertHall", Label.SystemMessage.TITLE_CONCERTHALL },
            { "Omake", Label.SystemMessage.TITLE_OMAKE },
            { "SeventhCoat", Label.SystemMessage.TITLE_SEVENTHCOAT },
            { "Erasmus", Label.SystemMessage.TITLE_ERASMUS },
            { "Quit", Label.SystemMessage.TITLE_QUIT },
        };
        /// <summary>
        /// Set only in Start and read by OnClick to ignore clicks on locked entries.
        /// </summary>
        bool is_another_opened;
        bool is_rein_opened;
        bool is_ss_opened;
        bool is_chapter_opened;
        bool is_extra_opened;
    }

    /// <summary>
    /// 箱庭ノヴェレ、七番目の地図専用のタイトルメニュー.
    /// </summary>
    public class TitleMenuSeventh : ButtonGroup
    {
        /// <summary>
        /// The three buttons are cached before anything else, because SetButtonPosition and the
        /// prologue coroutine use them.
        /// </summary>
        public override void Start()
        {
            base.Start();

            main = GameObject.Find("Main");
            heaven_obj = GameObject.Find("Fragment");
            ToTitle_obj = GameObject.Find("ToTitle");
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(0.5f);

            // The clear flag picks the BGM here and, together with the title flag, decides whether
            // the extra button appears at once or through the intro.
            is_cleared = SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.sevenend");

            if( is_cleared )
            {
                SoundManager.Instance.PlayBGM(BGM._5_7_DAYS_IN_SUNSHINE__CORNFIELD_LOVE_, SoundManager.BGM_LAYER.FIELD_DEFAULT);
            }
            else
            {
                SoundManager.Instance.PlayBGM(BGM.SACKJO22___NON_MI_RICORDO, SoundManager.BGM_LAYER.FIELD_DEFAULT);
            }

            // まだBGMと背景絵を交換していなくて、かつクリア済み -> まだ前回の画面とフローが一致していない
            var first_intro = is_cleared && (SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.sevenend_title", false) == false );

            // The flag is saved on the first visit after clearing, so on later visits first_intro
            // is false and the open layout is applied directly in Start.
            if( first_intro )
            {
                //  今だけはfalse で演出する
                SingletonMonoBehaviour<UserData>.Instance.SetNovelFlag("sf.sevenend_title", 1);
            }

            // For example, cleared with the title flag already set gives true and the open layout
            // at once; cleared on the first visit gives false here and the layout switches later
            // in OpenPrologueCoroutine.
            SetButtonPosition(is_cleared && !first_intro );      
            SwapImage(is_cleared && !first_intro );
            
            Init();
            Activate();

            // 演出のみ。
            if (first_intro)
            {
                // Started after Activate, so the menu is already interactive in its closed layout
                // while the reveal plays.
                StartMenuCoroutine(OpenPrologueCoroutine());
            }
        }

        /// <summary>
        /// With true, the main background takes the first sprite from the SpriteHolder on that same
        /// object; with false, the sprite already in the scene is kept.
        /// </summary>
        void SwapImage(bool is_cleared)
        {
            if (is_cleared)
            {
                GameObject.Find("MainBGImage").GetComponent<UnityEngine.UI.Image>().sprite = GameObject.Find("MainBGImage").GetComponent<SpriteHolder>().sprite_list[0];
            }
        }

        /// <summary>
        /// Stacks the buttons downward 83 units apart: Main at -164, Fragment at -247 (the -= also
        /// moves button_y), and ToTitle at -330 without moving button_y further. The positions are
        /// the same in both states; only the Fragment content differs.
        /// </summary>
        void SetButtonPosition(bool is_open_fragment )
        {
            float button_y_start = -164;
            float BUTTON_DIFF = 83;

            float button_y = button_y_start;

            main.GetComponent<RectTransform>().SetLocalPositionY(button_y);

            heaven_obj.GetComponent<RectTransform>().SetLocalPositionY(button_y -= BUTTON_DIFF);
            // 例によって最下部へ
            ToTitle_obj.GetComponent<RectTransform>().SetLocalPositionY(button_y - BUTTON_DIFF);

            // When closed, Fragment keeps whatever text, colour and selectability it has in the
            // scene.
            if (!is_open_fragment)
            {
                return;
            }
            
            var heaven_obj_text = heaven_obj.transform.Find("Text");
            // The id on each SystemMessageSetter and the current text are both updated, so the
            // label shows the new message at once and the setter holds the new id.
            heaven_obj_text.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.SEV_TITLE_HEAVEN;
            heaven_obj_text.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.SEV_TITLE_HEAVEN);

            var heaven_obj_text2 = heaven_obj.transform.Find("Text2");
            heaven_obj_text2.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.SEV_TITLE_HEAVEN);
            heaven_obj_text2.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.SEV_TITLE_HEAVEN;

            MyButton my_button = heaven_obj.GetComponent<MyButton>();
            // Makes the Fragment button focusable and clickable, then brightens both texts to a
            // light grey.
            my_button.SetUnselectableFlag(false);
            
            heaven_obj_text.GetComponent<TextMeshProUGUI>().color = new Color(0.80784315f, 0.80784315f, 0.80784315f);
            heaven_obj_text2.GetComponent<TextMeshProUGUI>().color = new Color(0.80784315f, 0.80784315f, 0.80784315f);

        }

        public override void OnClick(SelectableInterface button)
        {
            GameObject button_obj = button.GetObject();

            if (button_obj.name == "Main")
            {
                NovelUtil.set_param(800F, 600F, "scenarioFD/");
                // This entry starts at a fixed scenario and tag from defs instead of a script
                // name, with -1 as the second argument.
                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene(defs.START_SCENARIO_SEVENTH, -1, defs.START_TAG_SEVENTH);
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }
            if (button_obj.name == "Fragment")
            {
                // The Fragment button opens an external page and does not leave the scene, so no
                // fade, sound or BGM change happens.
                OpenRoyaumeURL();
            }

            if (button_obj.name == "ToTitle")
            {
                StartMenuCoroutine(ToOtherScene("TitleMenuScene"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(SE.CLICK);
            }
        }

        /// <summary>
        /// Static so that other code can open the same page. The language index picks one of four
        /// localised pages, and any other language falls through to the default link.
        /// </summary>
        public static void OpenRoyaumeURL()
        {
            // 言語によってリンク先を変える
            if (SingletonMonoBehaviour<UserData>.Instance.LanguageIndex == (int)defs.LangIndex.FR)
            {
                Application.OpenURL("https://studio.example/royaume_fr/royaume.html");
            }
            else if (SingletonMonoBehaviour<UserData>.Instance.LanguageIndex == (int)defs.LangIndex.EN)
            {
                Application.OpenURL("https://studio.example/royaume_en/royaume.html");
            }
            else if (SingletonMonoBehaviour<UserData>.Instance.LanguageIndex == (int)defs.LangIndex.CH_SC)
            {
                Application.OpenURL("https://studio.example/royaume_sc/royaume.html");
            }
            else if (SingletonMonoBehaviour<UserData>.Instance.LanguageIndex == (int)defs.LangIndex.CH_TC)
            {
                Application.OpenURL("https://studio.example/royaume_tc/royaume.html");
            }
            else
            {
                Application.OpenURL("http://studio.example/royaume.html");
            }
        }
        /// <summary>
        /// Same as the main menu's version, but always fades through black.
        /// </summary>
        IEnumerator ToOtherScene(string scene_name)
        {
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);
            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
                yield return null;
            MyApplication.TransitionManager.LoadScene(scene_name);
            yield return null;
        }

        /// <summary>
        /// Runs only on the first visit after clearing. After a 2 s wait, a 0.5 s cross fade is
        /// requested, and one frame later the buttons and image change beneath it; then a 2 s
        /// fade-out runs, and the coroutine waits until it completes.
        /// </summary>
        IEnumerator OpenPrologueCoroutine()
        {
            // とりあえず完了後数秒止める
            yield return new WaitForSeconds(2.0f);

            var endinglistui_obj = GameObject.Find("EndingListUI"); 

            // クロスフェードを使って瞬間的に交換する
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_CROSS, 0.5f);            
            
            yield return null;

            // The open layout is forced here because the flag was already saved in Start.
            // is_cleared is always true on this path, so the background swaps as well.
            SetButtonPosition(true);
            SwapImage(is_cleared);
            
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(2.0f);
            
            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
                yield return null;
            yield return null;
        }

        /// <summary>
        /// Cached in Start by GameObject.Find, so the objects must be active when the scene starts.
        /// </summary>
        GameObject main;
        GameObject heaven_obj;
        GameObject ToTitle_obj;

        /// <summary>
        /// Value of the clear flag read in Start; the coroutine reuses it for the background swap.
        /// </summary>
        bool is_cleared;
        bool is_cleared_now;
    }
}
