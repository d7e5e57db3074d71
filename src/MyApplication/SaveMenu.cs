/*
 * Runs the save/load screen: eight pages numbered 0–7 with 20 slots each, where page 6 holds quick
 * saves and page 7 auto saves. Start picks the page from the static page_index_ (kept between
 * openings) or from the last saved index, and requests that page's data. InitCoroutine waits for
 * the request, erases a failed page after warning dialogs, then fills the slots through
 * RefreshTextureAsync. Page changes from the tab, L1/R1 or the L/R buttons all run
 * ChangePageCoroutine, which blanks the slots between the PageOut and PageIn animations and then
 * loads the new page. A slot click runs SaveCoroutine or LoadCoroutine depending on is_load, and
 * every per-slot array is indexed by slot number 0–19.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Video;

namespace MyApplication
{
    //=========================================================================
    public class SaveMenu : ButtonGroup
    {
        //#### フィールド #######################################################
        //-------------------------------------------------------------------------
        static int page_index_ = -1;            //前回表示していたページです。

        /// <summary>
        /// Set only by ExitMenuCoroutine once the fade to black has finished; the owner polls it
        /// through IsFinished.
        /// </summary>
        private bool is_finished;

        /// <summary>
        /// False means save mode. Decides which background and title are shown, what a slot click
        /// does, and which last-saved index picks the first page.
        /// </summary>
        private bool is_load;

        /// <summary>
        /// Page 7 is both the auto-save page and the last page, so wrapping backward from page 0
        /// lands on it.
        /// </summary>
        public const int AUTO_PAGE_INDEX = 7;
        /// <summary>
        /// Quick-save page; SaveCoroutine refuses to save on this page and on any page after it.
        /// </summary>
        public const int QUICK_PAGE_INDEX = 6;
        public const int MAX_PAGE_INDEX = 7;

        /// <summary>
        /// Slots per page. A save data index is page * 20 + slot; for example page 6, slot 3 gives
        /// 123.
        /// </summary>
        public const int PAGE_IMAGE_NUM = 20;
        /// <summary>
        /// First sprite of the SpriteHolder on this object. It is set as the NoData image's
        /// overrideSprite on slots that have or may have data, which hides the no-data picture.
        /// </summary>
        private Sprite bg_texture;
        /// <summary>
        /// Set in Start only for simplified or traditional Chinese; otherwise it stays null and the
        /// prefab's own New/NoData sprites are kept.
        /// </summary>
        private Sprite new_texture_translated;
        private Sprite nodata_texture_translated;
        /// <summary>
        /// Info for each slot of the current page. An entry is null for an empty slot or when its
        /// info file cannot be read, and OnButtonSelected then clears the info panel.
        /// </summary>
        private NovelSceneMain.SaveDataInfo[] save_data_info_array;
        /// <summary>
        /// One handle per page (8 pages), indexed by page number; each new request for a page
        /// replaces that page's handle.
        /// </summary>
        private SaveRequestManager.RequestHandle[] load_request_handles;

        /// <summary>
        /// Filled in Awake by finding objects named saveslot00 to saveslot19.
        /// </summary>
        private GameObject[] save_slot_objects;

        /// <summary>
        /// Black placeholder shown on occupied slots until their thumbnail has been decoded.
        /// </summary>
        private Sprite sprite_black;
        /// <summary>
        /// This array owns each slot's sprite and its texture; CreateThumbSprite destroys the old
        /// pair before storing a new one.
        /// </summary>
        private Sprite[] thumb_sprites = new Sprite[PAGE_IMAGE_NUM];   //スロットごとに作ったサムネイル
        
        //Async mode
        private bool refreshing_textures_async = false;
        /// <summary>
        /// Indexed by slot number, so it needs at least 20 entries. A spinner is enabled while its
        /// slot's thumbnail is still pending.
        /// </summary>
        public Image[] spinners;
        public const float SPINNER_SPEED = -180.0f;


        //#### プロパティ #######################################################
        //-------------------------------------------------------------------------
        public bool IsFinished
        {
            get { return (this.is_finished); }
        }

        //#### PUBLIC メソッド###################################################
        //-------------------------------------------------------------------------
        public void SetLoadMode()
        {
            // Call this before Start, so that Start picks the first page from LastSavedIndex
            // instead of LastManualSavedIndex; it also switches the background at once.
            this.is_load = true;
            this.SetBG();
        }

        //-------------------------------------------------------------------------
        private void SetBG()
        {
            // Shows exactly one pair of background and title children by name; each of the four
            // children must exist, or Find returns null and the call after it throws.
            if (this.is_load)
            {
                this.transform.Find("LoadModeBG").gameObject.SetActive(true);
                this.transform.Find("LoadModeTitle").gameObject.SetActive(true);
                this.transform.Find("SaveModeBG").gameObject.SetActive(false);
                this.transform.Find("SaveModeTitle").gameObject.SetActive(false);
            }
            else
            {
                this.transform.Find("LoadModeBG").gameObject.SetActive(false);
                this.transform.Find("LoadModeTitle").gameObject.SetActive(false);
                this.transform.Find("SaveModeBG").gameObject.SetActive(true);
                this.transform.Find("SaveModeTitle").gameObject.SetActive(true);
            }
        }


        //#### PROTECTEDなメソッドや、コルーチン ###############################
        //-------------------------------------------------------------------------
        //Awake
        //-------------------------------------------------------------------------
        public void Awake()
        {
            save_data_info_array = new NovelSceneMain.SaveDataInfo[PAGE_IMAGE_NUM];
            // Eight handles, one for each page from 0 to MAX_PAGE_INDEX.
            load_request_handles = new SaveRequestManager.RequestHandle[8];
            // The SpriteHolder on this object must have at least one sprite.
            bg_texture = this.GetComponent<SpriteHolder>().sprite_list[0];
            // Selecting a tab starts a page change to that tab's index.
            var page_tab = GameObject.Find("PageTab").GetComponent<MenuItemTab>();
            page_tab.SetOnChangedCallback((int index) =>       //ページ切り替え
            {
                this.StartMenuCoroutine(this.ChangePageCoroutine(index));
            }
            );
            save_slot_objects = new GameObject[SaveMenu.PAGE_IMAGE_NUM];
            for (int i = 0; i < PAGE_IMAGE_NUM; i++)
            {
                // The "00" format pads to two digits, so slot 7 is found as "saveslot07".
                save_slot_objects[i] = GameObject.Find("saveslot" + i.ToString("00"));
            }

            //Async mode
            sprite_black = Sprite.Create(Resources.Load<Texture2D>("data/bgimage/blacksozai"), new Rect(0.0f, 0.0f, 16.0f, 16.0f), Vector2.zero);
            // All spinners start hidden; LoadAllTextureBlanks and RefreshTextureAsync turn them
            // on.
            for (int i = 0; i < spinners.Length; i++) {
                spinners[i].enabled = false;
            }
        }


        //-------------------------------------------------------------------------
        //Start
        //-------------------------------------------------------------------------
        public override void Start()
        {
            base.Start();
            this.Activate(true);

            // A single space clears the info panel until a slot is selected.
            GameObject.Find("Info_Title").GetComponent<TextMeshProUGUI>().text = " ";
            GameObject.Find("Info_Datetime").GetComponent<TextMeshProUGUI>().text = " ";
            GameObject.Find("Info_Message").GetComponent<TextMeshProUGUI>().text = " ";

            var button_caption = this.transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>();
            var back_caption = button_caption.AddCaption(ButtonCaptionUI.ButtonType.CANCEL, SystemMessageDataManager.GetMessage(Label.SystemMessage.CAPTION_BACK));

            // Reads the tab's navigation, points Up at the back caption's button and writes it
            // back, so pressing up from the tab row reaches Back.
            var buttonnav = GameObject.Find("PageTab").GetComponent<MenuItemTab>().navigation;
            buttonnav.selectOnUp = back_caption.GetComponentInChildren<MyButton>();
            GameObject.Find("PageTab").GetComponent<MenuItemTab>().navigation = buttonnav;


            // Applies the background again for the case where SetLoadMode was never called and
            // is_load is still false.
            this.SetBG();

            SingletonMonoBehaviour<LanguageDataManager>.Instance.SwapLangTexture(this.transform.Find("LoadModeTitle"));
            SingletonMonoBehaviour<LanguageDataManager>.Instance.SwapLangTexture(this.transform.Find("SaveModeTitle"));

            // First opening only: the page comes from the last save index divided by 20. In save
            // mode a last manual index of 47 gives page 2; in load mode an index of 127 gives page
            // 6.
            if (page_index_ == -1)
            {
                if (!this.is_load)
                {
                    page_index_ = SingletonMonoBehaviour<UserData>.Instance.LastManualSavedIndex / PAGE_IMAGE_NUM;
                }
                else
                {
                    page_index_ = SingletonMonoBehaviour<UserData>.Instance.LastSavedIndex / PAGE_IMAGE_NUM;
                }
            }
            // Keeps the page a valid index into the 8-entry handle array; an index of 165 would
            // give page 8 and is clamped to 7.
            page_index_ = Mathf.Clamp(page_index_, 0, MAX_PAGE_INDEX);

            // The request must exist before InitCoroutine runs, because that coroutine waits on
            // this handle.
            this.load_request_handles[page_index_] = SingletonMonoBehaviour<SaveRequestManager>.Instance.RequestLoadLiveSavePageData(page_index_);
            GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index_);

            var quick_save_str = SystemMessageDataManager.GetMessage(Label.SystemMessage.SAVELOAD_TAB_QUICK);
            var auto_save_str = SystemMessageDataManager.GetMessage(Label.SystemMessage.SAVELOAD_TAB_AUTO);
            // Tabs 6 and 7 carry localized Quick and Auto labels in both of their text objects.
            this.transform.Find("PageTab/Item6/Text").gameObject.GetComponent<TextMeshProUGUI>().text = quick_save_str;
            this.transform.Find("PageTab/Item6/Text2").gameObject.GetComponent<TextMeshProUGUI>().text = quick_save_str;
            this.transform.Find("PageTab/Item7/Text").gameObject.GetComponent<TextMeshProUGUI>().text = auto_save_str;
            this.transform.Find("PageTab/Item7/Text2").gameObject.GetComponent<TextMeshProUGUI>().text = auto_save_str;

            if (SingletonMonoBehaviour<UserData>.Instance.LanguageIndex
                == (int)defs.LangIndex.CH_SC)
            {
                new_texture_translated = Resources.Load<Sprite>("SaveLoad_new_sc");
                nodata_texture_translated = Resources.Load<Sprite>("SaveLoad_NoData_sc");
            }
            else if (SingletonMonoBehaviour<UserData>.Instance.LanguageIndex
                == (int)defs.LangIndex.CH_TC)
            {
                new_texture_translated = Resources.Load<Sprite>("SaveLoad_new_tc");
                nodata_texture_translated = Resources.Load<Sprite>("SaveLoad_NoData_tc");
            }
            else
            {
                new_texture_translated = null;
                nodata_texture_translated = null;
            }

            // A Unity Object converts to false when it is null, so slot sprites are replaced only
            // when a translated sprite was loaded.
            if (new_texture_translated)
            {
                for (int i = 0; i < PAGE_IMAGE_NUM; i++)
                {
                    this.transform.Find("saveslot" + i.ToString("00") + "/New").GetComponent<Image>().sprite = new_texture_translated;
                    this.transform.Find("saveslot" + i.ToString("00") + "/NoData").GetComponent<Image>().sprite = nodata_texture_translated;
                }
            }

            this.StartMenuCoroutine(InitCoroutine());
		}

		/// <summary>
		/// Delays one frame, waits for any save still in progress and for the current page's load
		/// request, and handles a failed page. It then starts the thumbnail refresh, waits for the
		/// background movie when it is played, and fades in.
		/// </summary>
		private IEnumerator InitCoroutine()
		{
			yield return null; 

			//If there is a quicksave in progress, wait until it is complete, so that the game doesn't crash when trying to open both at the same time
			while (SingletonMonoBehaviour<SaveRequestManager>.Instance.IsSaving) 
			{
				yield return null;
			}

            // Waits while the handle exists and is neither finished nor failed.
            while (load_request_handles[page_index_] != null &&
                !load_request_handles[page_index_].is_finished &&
                !load_request_handles[page_index_].is_failed)
            {
                yield return null;
            }

			// Records whether the failure branch has already faded out, so the fade-out at the end
			// is not requested a second time.
			bool faded_out_early = false;

			// For a failed page the slots are shown as empty, and the screen fades out so the
			// dialog is visible. The warning names the page, for example "Page 3" or "Page Q". The
			// page is then erased, and a restore message follows once the deletion completes.
			if(load_request_handles[page_index_].is_failed)
			{
				//Corrupt page warning
				RefreshTextureBlanks();
				SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(0.5f);
				faded_out_early = true;
				yield return StartCoroutine(CommonDialog.StartConfirmDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.SAVELOAD_CORRUPT_PAGE_01) + GetPageString(page_index_) + SystemMessageDataManager.GetMessage(Label.SystemMessage.SAVELOAD_CORRUPT_PAGE_02), ""));

				// Erases by the page index.
				ConsoleSaveManager.EraseSaveSlot(page_index_);

				while(!ConsoleSaveManager.fileDeletionComplete)
				{
					yield return null;
				}

				yield return StartCoroutine(CommonDialog.StartConfirmDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.SAVELOAD_RESTORE_PAGE), ""));
			}

            //Async mode
            StartCoroutine(RefreshTextureAsync());
            // In low-resolution mode no movie is started, and the wait below is skipped.
            var video_player = this.transform.Find("VideoPlayerSub").GetComponent<VideoPlayerControl>();
            if (!SingletonMonoBehaviour<UserData>.Instance.GetIsLowResolutionMode())
            {
                video_player.PlayMovie("MOV_config_effect.mp4"
                , true, 0f, 1f, true);

                // Waits until the movie is on screen, so the fade-out does not show the menu
                // without its background movie.
                while (!video_player.IsDisp())
                {
                    yield return null;
                }
            }

	        if(!faded_out_early)
	        {
				Debug.Log("Fadeout");
	        	SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(0.5f);
	        }

            
            this.Activate(true);
            yield return null;
        }

        //-------------------------------------------------------------------------
        //Update
        //-------------------------------------------------------------------------
        public override void Update()
        {
            // The base class runs first; input is ignored while the group is inactive, for example
            // before Activate in Start.
            base.Update();
            if (!this.IsActive())
            {
                return;
            }

            // Cancel closes the menu through the same fade path as the Title button.
            if (MyInput.GetButtonDown(MyInput.Label.Cancel))
            {   // Selectボタン
                this.StartMenuCoroutine(this.ExitMenuCoroutine());
                return;
            }

            // L1 moves to the previous page and wraps from page 0 to page 7; the tab highlight is
            // moved together with the page.
            if (MyInput.GetButtonDown(MyInput.Label.L1))
            {
                if (page_index_ > 0)
                {
                    SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON, 0.0f);
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index_ - 1);
                    this.StartMenuCoroutine(this.ChangePageCoroutine(page_index_ - 1));
                }
                else
                {
                    SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON, 0.0f);
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(MAX_PAGE_INDEX);
                    this.StartMenuCoroutine(this.ChangePageCoroutine(MAX_PAGE_INDEX));
                }
                // Returns so that R1 is not handled in the same frame as L1.
                return;
            }
            // R1 moves to the next page and wraps from page 7 to page 0.
            if (MyInput.GetButtonDown(MyInput.Label.R1))
            {
                if (page_index_ < MAX_PAGE_INDEX)
                {
                    SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON, 0.0f);
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index_ + 1);
                    this.StartMenuCoroutine(this.ChangePageCoroutine(page_index_ + 1));
                }
                else
                {
                    SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON, 0.0f);
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(0);
                    this.StartMenuCoroutine(this.ChangePageCoroutine(0));
                }
            }
        }

        //-------------------------------------------------------------------------
        public override void OnButtonSelected(SelectableInterface button)
        {
            // Slot buttons are children of objects named saveslotNN; any other selection clears
            // the info panel at the end.
            GameObject button_object = button.GetObject();
            if (button_object.transform.parent.name.IndexOf("saveslot") != -1)
            {   //saveslotTile
                // Removes the prefix and parses the digits: "saveslot05" becomes 5.
                int index = int.Parse(button_object.transform.parent.name.Replace("saveslot", ""));

                // A null entry, for an empty slot or an unread info file, skips to clearing the
                // panel.
                NovelSceneMain.SaveDataInfo info = this.save_data_info_array[index];
                if (info != null)
                {
                    GameObject.Find("Info_Datetime").GetComponent<TextMeshProUGUI>().text = info.datetime;
                    // Title and message are shown only when the save was made in the current
                    // language; otherwise only the number and date are shown.
                    if (info.language_index == SingletonMonoBehaviour<UserData>.Instance.LanguageIndex)
                    {
                        // The shown number is the save data index padded to three digits: page 2,
                        // slot 5 gives "045".
                        GameObject.Find("Info_Title").GetComponent<TextMeshProUGUI>().text = ((page_index_
                            * PAGE_IMAGE_NUM) + index).ToString("000", System.Globalization.CultureInfo.InvariantCulture) + ". " + info.title;
                        GameObject.Find("Info_Message").GetComponent<TextMeshProUGUI>().text = info.disp_message.Replace('\n', ' ');
                        return;
                    }
                    else
                    {
                        GameObject.Find("Info_Title").GetComponent<TextMeshProUGUI>().text = ((page_index_
                            * PAGE_IMAGE_NUM) + index).ToString("000", System.Globalization.CultureInfo.InvariantCulture) + ". ";
                        GameObject.Find("Info_Message").GetComponent<TextMeshProUGUI>().text = " ";
                        return;
                    }
                }
            }

            // Reached for buttons that are not slots and for slots without info.
            GameObject.Find("Info_Title").GetComponent<TextMeshProUGUI>().text = " ";
            GameObject.Find("Info_Datetime").GetComponent<TextMeshProUGUI>().text = " ";
            GameObject.Find("Info_Message").GetComponent<TextMeshProUGUI>().text = " ";
        }

        //-------------------------------------------------------------------------
        public override void OnClick(SelectableInterface button)
        {
            GameObject button_object = button.GetObject();
            // The Title button closes the menu.
            if (button_object.name == "Title")
            {
                this.StartMenuCoroutine(this.ExitMenuCoroutine());
            }
            else if (button_object.transform.parent.name.IndexOf("saveslot") != -1)
            {   //saveslotTile
                // Same name parsing as in OnButtonSelected; the mode decides between saving and
                // loading.
                int index = int.Parse(button_object.transform.parent.name.Replace("saveslot", ""));
                if (!this.is_load)
                {
                    this.StartMenuCoroutine(this.SaveCoroutine(index));
                }
                else
                {
                    this.StartMenuCoroutine(this.LoadCoroutine(index));
                }
            }
            else if (button_object.name.IndexOf("LButton") != -1)
            {
                if (page_index_ > 0)
                {
                    SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON, 0.0f);
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index_ - 1);
                    this.StartMenuCoroutine(this.ChangePageCoroutine(page_index_ - 1));
                }
                else
                {
                    SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON, 0.0f);
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(MAX_PAGE_INDEX);
                    this.StartMenuCoroutine(this.ChangePageCoroutine(MAX_PAGE_INDEX));
                }
            }
            else if (button_object.name.IndexOf("RButton") != -1)
            {
                if (page_index_ < MAX_PAGE_INDEX)
                {
                    SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON, 0.0f);
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index_ + 1);
                    this.StartMenuCoroutine(this.ChangePageCoroutine(page_index_ + 1));
                }
                else
                {
                    SoundManager.Instance.PlaySE(MyApplication.Label.SE.BUTTON, 0.0f);
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(0);
                    this.StartMenuCoroutine(this.ChangePageCoroutine(0));
                }
            }
        }


        //-------------------------------------------------------------------------
        /// <summary>
        /// メニューを閉じる
        /// </summary>
        private IEnumerator ExitMenuCoroutine()
        {
            // Fades to black, waits until the fade stops changing, then raises is_finished, so the
            // owner sees the menu as finished only once the screen is covered.
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(MyApplication.FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);
            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
            {
                yield return null;
            }
            this.is_finished = true;
            yield return null;
        }


        //-------------------------------------------------------------------------
        /// <summary>
        /// ページめくり
        /// </summary>
        private IEnumerator ChangePageCoroutine(int page_index)
        {
            // Written first, so a running RefreshTextureAsync sees the page mismatch and stops
            // before decoding another thumbnail from the old page.
            page_index_ = page_index;

            // Waits in real time, so the page turn also runs when the time scale is zero.
            this.GetComponent<Animator>().Play("PageOut");
            yield return new WaitForSecondsRealtime(0.5f);

            if (refreshing_textures_async)
            {
                StopCoroutine("RefreshTextureAsync");
            }

            // Waits until PageOut reaches its end, or until the animator has left that state.
            while (this.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("PageOut")
                && this.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                yield return null;
            }

            yield return null;
            yield return null;

            //Async_mode:
            this.LoadAllTextureBlanks();

            yield return null;
            yield return null;

            // PageIn is played before the new page's data is requested, so the blank slots slide
            // in first.
            this.GetComponent<Animator>().Play("PageIn");
            yield return new WaitForSecondsRealtime(0.5f);
            yield return null;

            while (this.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("PageIn")
                && this.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                yield return null;
            }

            // Stores the handle under the page argument; the wait below reads it through
            // page_index_.
            this.load_request_handles[page_index] = SingletonMonoBehaviour<SaveRequestManager>.Instance.RequestLoadLiveSavePageData(page_index);

            while (!this.load_request_handles[page_index_].is_finished && !this.load_request_handles[page_index_].is_failed)
            {
                yield return null;
            }

            // Same failure handling as in InitCoroutine, without the fade-out.
            if(this.load_request_handles[page_index_].is_failed)
            {
                //Corrupt page warning
                RefreshTextureBlanks();
                yield return StartCoroutine(CommonDialog.StartConfirmDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.SAVELOAD_CORRUPT_PAGE_01) + GetPageString(page_index_) + SystemMessageDataManager.GetMessage(Label.SystemMessage.SAVELOAD_CORRUPT_PAGE_02), ""));

                ConsoleSaveManager.EraseSaveSlot(page_index_);

                while(!ConsoleSaveManager.fileDeletionComplete)
                {
                    yield return null;
                }

                yield return StartCoroutine(CommonDialog.StartConfirmDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.SAVELOAD_RESTORE_PAGE), ""));
            }

            //Async mode
            StartCoroutine(RefreshTextureAsync());

            yield return null;
        }

        //-------------------------------------------------------------------------
        private void RefreshTexture()
        {

            // Refreshes the current page synchronously, decoding every thumbnail in one frame;
            // SaveCoroutine uses it after writing a save.
            var srl = new BinarySerializer();
            for (int i = 0; i < PAGE_IMAGE_NUM; i++)
            {
                //少女★ふぇの物語としては基本は、保存読込していないと触れない
                //バグ対応
                save_slot_objects[i].GetComponent<CanvasGroup>().blocksRaycasts = true;

                // A null texture means the virtual file has no image data, and the slot is shown
                // as empty.
                Texture2D thumb_texture = this.CreateTexture(NovelSceneMain.GetImageFileName(this.GetSaveDataIndex(i)));

                if (thumb_texture == null)
                {
                    GameObject save_slot = save_slot_objects[i];
                    Transform image = save_slot.transform.Find("Image");
                    Transform no_data = save_slot.transform.Find("NoData");
                    image.GetComponent<Image>().enabled = false;
                    // Clearing overrideSprite brings back the NoData image's own sprite.
                    no_data.GetComponent<Image>().overrideSprite = null;
                    save_slot.transform.Find("New").GetComponent<Image>().enabled = false;
                    save_data_info_array[i] = null;
                }
                else
                {
                    GameObject save_slot = save_slot_objects[i];
                    Transform image = save_slot.transform.Find("Image");
                    Component nodata = save_slot.transform.Find("NoData");

                    image.GetComponent<Image>().enabled = true;
                    image.GetComponent<Image>().sprite = this.CreateThumbSprite(i, thumb_texture);
					image.GetComponent<Image>().color = Color.white;
					image.GetComponent<Image>().raycastTarget = false;

                    // Covers the no-data picture with the background sprite.
                    nodata.GetComponent<Image>().overrideSprite = bg_texture;
					nodata.GetComponent<Image>().raycastTarget = false;

                    Component newicon = save_slot_objects[i].transform.Find("New");
                    // The New badge appears only on the slot whose save data index equals
                    // LastSavedIndex.
                    newicon.GetComponent<Image>().enabled = this.GetSaveDataIndex(i) == SingletonMonoBehaviour<UserData>.Instance.LastSavedIndex;
                    newicon.GetComponent<Image>().raycastTarget = false;
                    // If the info file cannot be opened, the slot keeps its thumbnail but gets
                    // null info, so selecting it clears the panel.
                    if (srl.BeginLoad(NovelSceneMain.GetInfoFileName(this.GetSaveDataIndex(i))))
                    {
                        NovelSceneMain.SaveDataInfo info = NovelSceneMain.SerializeInfo(srl);
                        save_data_info_array[i] = info;
                        srl.EndLoad();
                    }
                    else
                    {
                        save_data_info_array[i] = null;
                    }
                }
            }

            
        }

        //Async_mode:
        private void LoadAllTextureBlanks()
        {
            // Unlike RefreshTextureBlanks, this covers NoData with the background and enables
            // every spinner, so each slot looks like it is loading rather than empty.
            for (int i = 0; i < PAGE_IMAGE_NUM; i++)
            {
                GameObject save_slot = save_slot_objects[i];
                Transform image = save_slot.transform.Find("Image");
                Transform nodata = save_slot.transform.Find("NoData");
                image.GetComponent<Image>().enabled = false;
                nodata.GetComponent<Image>().overrideSprite = bg_texture;
                save_slot.transform.Find("New").GetComponent<Image>().enabled = false;
                save_data_info_array[i] = null;

                //Add spinner
                spinners[i].enabled = true;
            }
        }

        //Async_mode
        private IEnumerator RefreshTextureAsync()
        {
            // ChangePageCoroutine reads this flag while this coroutine is running.
            refreshing_textures_async = true;

            List<int> indices_with_thumbs = new List<int>();
            // Remembers the page this refresh belongs to, to compare against page_index_ in the
            // second pass.
            int current_save_page = page_index_;

            var srl = new BinarySerializer();
            for (int i = 0; i < PAGE_IMAGE_NUM; i++)
            {
                //少女★ふぇの物語としては基本は、保存読込していないと触れない
                //バグ対応
                save_slot_objects[i].GetComponent<CanvasGroup>().blocksRaycasts = true;

                // The first pass only checks whether a slot exists and reads its info; image
                // decoding is left for the second pass.
                if (!ConsoleSaveManager.SlotExistsInCurrentPage(i))
                {
                    GameObject save_slot = save_slot_objects[i];
                    Transform image = save_slot.transform.Find("Image");
                    Transform nodata = save_slot.transform.Find("NoData");
                    image.GetComponent<Image>().enabled = false;
                    nodata.GetComponent<Image>().overrideSprite = null;
                    save_slot.transform.Find("New").GetComponent<Image>().enabled = false;
                    spinners[i].enabled = false;
                    save_data_info_array[i] = null;
                }
                else
                {
                    indices_with_thumbs.Add(i);
                    GameObject save_slot = save_slot_objects[i];
                    Transform image = save_slot.transform.Find("Image");
                    Component nodata = save_slot.transform.Find("NoData");

                    image.GetComponent<Image>().enabled = true;
                    // Occupied slots show the black placeholder with a spinner until their
                    // thumbnail is decoded; because the Image is enabled, the slot can already be
                    // loaded.
                    image.GetComponent<Image>().sprite = sprite_black;
                    image.GetComponent<Image>().color = Color.black;
                    image.GetComponent<Image>().raycastTarget = false;

                    nodata.GetComponent<Image>().overrideSprite = bg_texture;
                    nodata.GetComponent<Image>().raycastTarget = false;

                    spinners[i].enabled = true;

                    Component newicon = save_slot_objects[i].transform.Find("New");
                    newicon.GetComponent<Image>().enabled = this.GetSaveDataIndex(i) == SingletonMonoBehaviour<UserData>.Instance.LastSavedIndex;
                    newicon.GetComponent<Image>().raycastTarget = false;
                    if (srl.BeginLoad(NovelSceneMain.GetInfoFileName(this.GetSaveDataIndex(i))))
                    {
                        NovelSceneMain.SaveDataInfo info = NovelSceneMain.SerializeInfo(srl);
                        save_data_info_array[i] = info;
                        srl.EndLoad();
                    }
                    else
                    {
                        save_data_info_array[i] = null;
                    }
                }
            }

            // The whole first pass runs in a single frame.
            yield return null;

            // Decodes one thumbnail per frame, so a page with 20 occupied slots needs 20 frames.
            for (int i = 0; i < indices_with_thumbs.Count; i++) {
                // On a page change the refresh stops; the slots it has not reached yet keep the
                // placeholder until a new refresh runs.
                if (current_save_page != page_index_) {
                    refreshing_textures_async = false;
                    yield break;
                }

                Texture2D thumb_texture = this.CreateTexture(NovelSceneMain.GetImageFileName(this.GetSaveDataIndex(indices_with_thumbs[i])));

				Component image = save_slot_objects[indices_with_thumbs[i]].transform.Find("Image");

                image.GetComponent<Image>().sprite = this.CreateThumbSprite(indices_with_thumbs[i], thumb_texture);
				image.GetComponent<Image>().color = Color.white;
                // The spinner is hidden only after the thumbnail sprite is set.
                spinners[indices_with_thumbs[i]].enabled = false;

                yield return null;
            }
            
            refreshing_textures_async = false;

            yield return null;
        }

        //Async_mode:
        private void RefreshTextureBlanks(int subPage = -1)
        {
            for (int i = 0; i < PAGE_IMAGE_NUM; i++)
            {
                GameObject save_slot = save_slot_objects[i];
                Transform image = save_slot.transform.Find("Image");
                Transform nodata = save_slot.transform.Find("NoData");
                image.GetComponent<Image>().enabled = false;
                nodata.GetComponent<Image>().overrideSprite = null;
                save_slot.transform.Find("New").GetComponent<Image>().enabled = false;
                save_data_info_array[i] = null;
            }
        }

        //-------------------------------------------------------------------------
        //-------------------------------------------------------------------------
        private Texture2D CreateTexture(string path)
        {
            // The bytes come from ConsoleSaveManager's virtual file; no data gives null, which
            // callers treat as no image.
            byte[] data = null;
            ConsoleSaveManager.GetVirtualFileData(path, ref data);
            if(data == null)
            {
                return null;
            }

            // The 320x180 size is only a starting size; LoadImage resizes the texture to the
            // decoded image.
            Texture2D texture = new Texture2D(320, 180);

            //受信したバイナリデータをロードしてサイズを取得
            texture.LoadImage(data);

            return (texture);
        
        }

        //-------------------------------------------------------------------------
        //スロットの前のサムネイルを破棄して、新しいテクスチャのスプライトを作ります。
        //-------------------------------------------------------------------------
        private Sprite CreateThumbSprite(int slot_index, Texture2D texture)
        {
            // Destroys the previous sprite and its texture, because Sprite.Create does not free
            // them, and every page change would otherwise leave them behind.
            if (thumb_sprites[slot_index] != null)
            {
                Destroy(thumb_sprites[slot_index].texture);
                Destroy(thumb_sprites[slot_index]);
            }
            // Uses the whole texture, with the pivot at the bottom-left corner.
            thumb_sprites[slot_index] = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero);
            return thumb_sprites[slot_index];
        }

        //-------------------------------------------------------------------------
        //ページ数とスロット番号からsave_data_index_を算出します。
        //-------------------------------------------------------------------------
        private int GetSaveDataIndex(int slot_index)
        {
            // Uses the current page.
            return (GetSaveDataIndex(page_index_, slot_index));
        }
        public static int GetSaveDataIndex(int page_index, int slot_index)
        {
            // Page 3, slot 19 gives 3 * 20 + 19 = 79.
            return (page_index * PAGE_IMAGE_NUM) + slot_index;
        }

        //-------------------------------------------------------------------------
        //-------------------------------------------------------------------------
        private IEnumerator SaveCoroutine(int slot_index)
        {
                    //ハーレム画面用クイックセーブとオートセーブはセーブ禁止
                    if (page_index_ >= SaveMenu.QUICK_PAGE_INDEX)
                    {
                        //エラー表示
                        CommonDialog.DispMessageDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.SAVELOAD_ERROR), 0f);
                        // Saving on pages 6 and 7 only shows an error dialog. The short real-time
                        // wait comes before polling Submit or a left mouse click to close it.
                        yield return new WaitForSecondsRealtime(0.2f);
                        while (!MyInput.GetButtonDown(MyInput.Label.Submit) && !Input.GetMouseButtonDown(0))
                        {
                            yield return null;
                        }
                        CommonDialog.HideMessageDialog();
                        yield break;
                    }

        	
                    // The save happens only after the player answers yes.
                    yield return CommonDialog.StartYesNoDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.SAVELOAD_CONFIRM));
                    if (!CommonDialog.GetIsYes())
                    {
                        yield break;
                    }

                    CommonDialog.DispMessageDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.SAVELOAD_SAVING), 0f);

                    // Lets the saving message show for half a second before the save starts.
                    yield return new WaitForSecondsRealtime(0.5f);

                    //セーブ実行
                    GameObject scene_main_object = GameObject.Find("NovelSceneRoot");
                    // The save is carried out by the NovelSceneMain on the NovelSceneRoot object,
                    // using the current page and the clicked slot.
                    NovelSceneMain scene_main = scene_main_object.GetComponent<NovelSceneMain>();
                    scene_main.SaveExec(page_index_, slot_index);
                    // Both the scene's flag and the request manager's flag must clear before the
                    // slots are redrawn.
                    while (scene_main.IsSaving || SingletonMonoBehaviour<SaveRequestManager>.Instance.IsSaving)
                    {
                        yield return null;
                    }

                    // The synchronous redraw picks up the new thumbnail and the New badge in the
                    // same frame.
                    this.RefreshTexture();
                    
                    yield return new WaitForSecondsRealtime(0.1f);
                    CommonDialog.HideMessageDialog();
            yield return null;
        }

        //-------------------------------------------------------------------------
        //-------------------------------------------------------------------------
        private IEnumerator LoadCoroutine(int slot_index)
        {
            // A disabled slot Image means the slot is empty or still blanked during a page change,
            // so the click does nothing.
            Transform image = GameObject.Find("saveslot" + slot_index.ToString("00")).transform.Find("Image");
            if (image.GetComponent<Image>().enabled == false)
            {
                yield break;
            }

            CommonDialog.DispMessageDialog(SystemMessageDataManager.GetMessage(Label.SystemMessage.SAVELOAD_LOADING), 0f);
            yield return new WaitForSecondsRealtime(0.3f);


            // Stops the BGM over 0.5 s and stops all sound effects before the confirmation sound
            // plays.
            SoundManager.Instance.StopBGM(
                MyApplication.SoundManager.BGM_LAYER.FIELD_DEFAULT,
                0.5f);
            SoundManager.Instance.StopSE();

            SoundManager.Instance.PlaySE(Label.SE.金貨の音);
            // Starts the fade to black before the scene request, so the scene changes behind a
            // covered screen.
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(MyApplication.FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);
            yield return new WaitForSecondsRealtime(0.1f);

            CommonDialog.HideMessageDialog();



            int save_data_index = this.GetSaveDataIndex(slot_index);

            // Requests the novel scene with the save data index of the clicked slot on the current
            // page.
            SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("", save_data_index);

            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
            {
                yield return null;
            }

            yield return null;
        }

		/// <summary>
		/// Turns a page index into the label used in the corrupt-page dialog: pages 0–5 give "Page
		/// 1" to "Page 6" (index 2 gives "Page 3"), page 6 gives "Page Q", and any higher index
		/// gives "Page A".
		/// </summary>
		public static string GetPageString(int pageIndex)
		{

			if(pageIndex < QUICK_PAGE_INDEX)
			{
				return "Page " + (pageIndex + 1).ToString();
			}
			else if(pageIndex == QUICK_PAGE_INDEX)
			{
				return "Page Q";
			}
			else
			{
				return "Page A";
			}
		}

    }   // class SaveMenu
}
