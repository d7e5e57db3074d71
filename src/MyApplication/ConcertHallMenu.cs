/*
 * Runs a paged music-player menu: each page shows up to 18 track buttons filled from
 * ConcertHallDataManager's list, alongside repeat, previous, play/stop and next controls and a
 * lyrics overlay. playing_index_ is -1 when nothing plays and otherwise indexes the full list,
 * while page_index_ picks which 18-entry slice RefreshTexture draws. PlayBGM and StopBGM update
 * that state, then redraw the list, the transport sprites and the button captions. Awake wires the
 * tab callbacks and finds the data manager. Start computes the page count, draws page 0 and starts
 * the intro coroutine, and Update handles input and advances to the next track when repeat is off.
 */
using UnityEngine;
using System.Collections;

using TMPro;
using UnityEngine.EventSystems;
using System.IO;
using System.Collections.Generic;
using UnityEngine.UI;

namespace MyApplication {
    public class ConcertHallMenu : ButtonGroup
    {
        /// <summary>
        /// Becomes true only after the exit fade has finished, just before the scene load.
        /// </summary>
        bool is_finished = false;
        public bool IsFinished { get { return is_finished; } }
        int page_index_ = 0;

        /// <summary>
        /// Written only by StopBGM, so play/stop can resume the last track, and -1 means nothing
        /// has been stopped yet.
        /// </summary>
        int last_played_index_ = -1;
        int playing_index_ = -1;

        /// <summary>
        /// Holds the page-relative button number (0-17) of the last list button selected. It is
        /// never reset, and -1 means no list button has been selected yet.
        /// </summary>
        int selecting_index_ = -1;

        /// <summary>
        /// MAX_PAGE_NUM is how many tab items exist, and PAGE_IMAGE_NUM is how many list buttons
        /// one page holds.
        /// </summary>
        const int MAX_PAGE_NUM = 9;
        const int PAGE_IMAGE_NUM = 18;
        /// <summary>
        /// Overwritten in Start from the data count.
        /// </summary>
        int page_num_ = 8; //ページ総数
        bool repeat_one_ = true;
        ConcertHallDataManager data_manager;
        static readonly Dictionary<ArtGalleryDataManager.TabGroupID, int> s_page_num_data = new Dictionary<ArtGalleryDataManager.TabGroupID, int>{
            {ArtGalleryDataManager.TabGroupID.HONPEN, 4},
            {ArtGalleryDataManager.TabGroupID.ANOTHER, 2},
            {ArtGalleryDataManager.TabGroupID.REIN, 2},
            {ArtGalleryDataManager.TabGroupID.ILLUSTRATIONS, 3}
        };

        // Use this for initialization
        public void Awake()
        {
            //ページ切替タブのイベント追加
            GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetOnChangedCallback((int index) => {

                ChangePage(index);
            });
            //ボタン選択腕先のイベント追加
            MenuItemTab buttonlist = GameObject.Find("ButtonList").GetComponent<MenuItemTab>();
            // Index 0-3 of the transport button list maps to repeat, previous, play/stop and next.
            buttonlist.SetOnChangedCallback((int index) => {
                switch(index)
                {
                case 0: //リピート
                {
                        // The loop flag is pushed to the sound manager at once, so the track
                        // already playing picks up the new repeat state. Sprites 0/1 show repeat
                        // on and sprites 2/3 show repeat off.
                        repeat_one_ = !repeat_one_;

                        SoundManager.Instance.SetBGMLoopFlag(repeat_one_);
                        Transform item = buttonlist.transform.Find("Item0");
                        Transform selected = buttonlist.transform.Find("Item0").transform.Find("Selected");

                        if (repeat_one_)
                        {
                            item.GetComponent<Image>().sprite = item.GetComponent<SpriteHolder>().sprite_list[0];
                            selected.GetComponent<Image>().sprite = item.GetComponent<SpriteHolder>().sprite_list[1];
                        }
                        else
                        {
                            item.GetComponent<Image>().sprite = item.GetComponent<SpriteHolder>().sprite_list[2];
                            selected.GetComponent<Image>().sprite = item.GetComponent<SpriteHolder>().sprite_list[3];
                        }
                        break;
                }
                case 1: //前へ
                {
                        // Previous wraps from track 0 to the last track, and does nothing while
                        // stopped (-1).
                        if (playing_index_ > 0)
                        {
                            PlayBGM(playing_index_ - 1);
                        }
                        else if (playing_index_ == 0)
                        {
                            List<ConcertHallDataManager.ConcertHallData> data_array = data_manager.GetDataArray();
                            PlayBGM(data_array.Count - 1);
                        }
                        break;
                }
                case 2: //再生停止
                {
                        Transform item = buttonlist.transform.Find("Item2");
                        Transform selected = buttonlist.transform.Find("Item2").transform.Find("Selected");

                        // While stopped, this resumes last_played_index_, and if nothing has ever
                        // been stopped the button does nothing.
                        if (playing_index_ != -1)
                        {
                            StopBGM();
                        }
                        else
                        {
                            if (last_played_index_ != -1)
                            {
                                PlayBGM(last_played_index_);
                            }
                        }
                        break;
                }
                case 3: //次へ
                {
                        // Next only works while playing and wraps from the end to 0: with 20
                        // tracks, playing 19 moves to 0.
                        if (playing_index_ != -1)
                        {
                            int next_index = playing_index_ + 1;

                            List<ConcertHallDataManager.ConcertHallData> data_array = data_manager.GetDataArray();

                            if (next_index == data_array.Count)
                            {
                                next_index = 0;
                            }
                            PlayBGM(next_index);
                        }
                        break;
                }
                }
            });

            // The callbacks above read data_manager only when they fire, so it is enough to assign
            // it at the end of Awake.
            data_manager = GameObject.Find("ConcertHallDataManager").GetComponent<ConcertHallDataManager>();
        }

        override public void Start()
        {
            base.Start();

            Activate();
            GameObject.Find("ConcertHallTextButton (0)").GetComponent<MyButton>().SetFirstSelectFlag();

            //言語に合わせてテクスチャを切替える
            LanguageDataManager.Instance.SwapLangTexture(transform.Find("TitleImage"));

            //ボタンガイドの更新
            SetCaption();

            List<ConcertHallDataManager.ConcertHallData> data_list = data_manager.GetDataArray();
            // Rounds the count up to whole pages and gives at least one page: 0 or 18 tracks give
            // 1 page, 19 give 2, and 37 give 3.
            page_num_ = (Mathf.Max(0, data_list.Count - 1) / PAGE_IMAGE_NUM) + 1;

            //ページ切替タブの使用制限
            MenuItemTab page_tab = GameObject.Find("PageTab").GetComponent<MenuItemTab>();
            // Tabs whose index is at or past page_num_ are deactivated, so only existing pages can
            // be picked.
            for (int i = 0; i < MAX_PAGE_NUM; ++i)
            {
                if (page_num_ <= i)
                {
                    page_tab.SetDeactiveIndex(i, true);
                }
            }

            // With 8 or more pages, each tab moves left by 80 times its index, so Item8 shifts by
            // -640 to keep the row packed.
            if (page_num_ > 7) 
            {
                for (int i = 0; i < MAX_PAGE_NUM; ++i)
                {
                    page_tab.transform.Find("Item" + i).GetComponent<RectTransform>().AddLocalPositionX(i * (-80));
                }
            }

            //テクスチャ更新
            SelectFirstItem(true);

            // page_index_ is still 0 here, so this fills the buttons for the first page.
            RefreshTexture();

            StartCoroutine(InitCoroutine());
        }

        void SetCaption()
        {
            bool has_text = false;
            List<ConcertHallDataManager.ConcertHallData> data_list = data_manager.GetDataArray();
            // Requires an active track whose lyric filename is non-empty, so the lyrics caption
            // appears only while such a track plays.
            if (data_list.Count > 0 && playing_index_ >= 0 && data_list[playing_index_].lyric_filename != "")
            {
                has_text = true;
            }
            transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().Clear();
            if (has_text)
            {
                transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.TRIANGLE, "", 30f);
                transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.LYRICS, SystemMessageDataManager.GetMessage(Label.SystemMessage.VIEW_LYRIC), 0);
            }
            transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.CANCEL, SystemMessageDataManager.GetMessage(Label.SystemMessage.CAPTION_BACK), 0f);
        }

        IEnumerator InitCoroutine()
        {
            // Waits one frame before starting the video.
            yield return 0;

            //ムービー再生
            VideoPlayerControl video_player = transform.Find("VideoPlayerSub").GetComponent<VideoPlayerControl>();
            // In low-resolution mode the background video is skipped and the fade starts at once.
            // Otherwise the fade waits until the video reports it is displayed.
            if (!UserData.Instance.GetIsLowResolutionMode())
            {
                video_player.PlayMovie("MOV_config_effect.mp4", true, 0f, 1f, true);
                while (!video_player.IsDisp()) { yield return 0; } 
            }

            UserData.Instance.SetNovelFlag("sf.enterConcertHall", 1);

            FadeManager.Instance.RequestFadeOut(0.5f);

            yield return 0;
        }

        override public void Update ()
        {
            base.Update();

            if(!IsActive()){
                return;
            }

            // Auto-advance: when repeat is off the track does not loop, so once the BGM stops
            // while playing_index_ is set, the next track starts, wrapping to 0 after the last
            // one.
            if (!repeat_one_ && !SoundManager.Instance.IsBGMPlaying() && playing_index_ != -1)
            {
                int next_index = playing_index_ + 1;

                List<ConcertHallDataManager.ConcertHallData> data_list = data_manager.GetDataArray();

                if (next_index == data_list.Count)
                {
                    next_index = 0;
                }
                PlayBGM(next_index);
            }

            // Returning keeps the remaining inputs from being handled in the same frame as the
            // exit request.
            if (MyInput.GetButtonDown(MyInput.Label.Cancel))
            {
                StartMenuCoroutine(ExitMenuCoroutine());
                return;
            }

            // Shows lyrics for the playing track, not the selected button, and an empty filename
            // ignores the press.
            if (MyInput.GetButtonDown(MyInput.Label.Triangle) && selecting_index_ >= 0 && playing_index_ >= 0)
            {
                List<ConcertHallDataManager.ConcertHallData> data_list = data_manager.GetDataArray();
                string lyric_filename = data_list[playing_index_].lyric_filename;
                if(lyric_filename == "")
                {
                    return;
                }

                StartMenuCoroutine(DispLyricsCoroutine(lyric_filename));
                return;
            }

            //ページ前後
            if(MyInput.GetButtonDown(MyInput.Label.L1))
            {
                // L1 wraps from the first page to the last. The tab index is set before ChangePage
                // so the highlighted tab matches the page shown.
                if(page_index_ > 0)
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON);
						
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index_ - 1);
                    ChangePage(page_index_ - 1);
                }
                else
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON);
						
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_num_ - 1);
                    ChangePage(page_num_ - 1);
                }
                return;
            }
            if (MyInput.GetButtonDown(MyInput.Label.R1))
            {
                // R1 wraps from the last page back to page 0.
                if (page_index_ < page_num_ - 1)
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON);
						
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index_ + 1);
                    ChangePage(page_index_ + 1);
                }
                else
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON);
						
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(0);
                    ChangePage(0);
                }
            }
        }

        public override void OnButtonSelected(SelectableInterface button){
            GameObject obj = button.GetObject();

            // Reads the number out of a name shaped like "ConcertHallTextButton (5)", which gives
            // 5. int.Parse throws on any other shape.
            if (obj.name.IndexOf("ConcertHallTextButton") != -1)
            {
                string name = obj.name.Replace("ConcertHallTextButton","");
                name = name.Replace(" (","");
                name = name.Replace(")","");
                selecting_index_ = int.Parse(name);
            }
        }

        override public void OnClick(SelectableInterface button){
            base.OnClick(button);

            GameObject obj = button.GetObject();

            //戻る
            if (obj.name == "Title") {
                // The "Title" button takes the same exit path as Cancel.
                StartMenuCoroutine(ExitMenuCoroutine());
                return;
            }

            //リスト選択
            if (obj.name.IndexOf("ConcertHallTextButton") != -1)
            {
                string name = obj.name.Replace("ConcertHallTextButton","");
                name = name.Replace(" (","");
                name = name.Replace(")","");
                int index = int.Parse(name);

                // Maps the page-relative button to a list index: page 2, button 5 gives 2*18+5 =
                // 41.
                int data_index = page_index_ * PAGE_IMAGE_NUM + index;
                PlayBGM(data_index);
                return;
            }

            //ページ切替
            if (obj.name.IndexOf("PageTab") != -1)
            {
                MenuItemTab mit = obj.GetComponent<MenuItemTab>();
                int index = (int)mit.GetValue();
                return;
            }
            // LButton and RButton repeat the L1/R1 wrapping logic for pointer input.
            if (obj.name.IndexOf("LButton") != -1)
            {
                if(page_index_ > 0)
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON);
						
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index_ - 1);
                    ChangePage(page_index_ - 1);
                }
                else
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON);
						
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_num_ - 1);
                    ChangePage(page_num_ - 1);
                }
                return;
            }

            if (obj.name.IndexOf("RButton") != -1)
            {
                if(page_index_ < page_num_ - 1)
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON);
						
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index_ + 1);
                    ChangePage(page_index_ + 1);
                }
                else
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON);
						
                    GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(0);
                    ChangePage(0);
                }
                return;
            }
        }

        //メニュー終了時の処理
        IEnumerator ExitMenuCoroutine()
        {
            // Resets the loop flag so it does not carry over into the next scene.
            SoundManager.Instance.ResetBGMLoopFlag();

            FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);
            // Waits for the black fade to finish, then for 0.2s of real time, which ignores
            // timeScale, before loading ExtraMenu.
            while (FadeManager.Instance.isChanging()) { yield return 0; }
            is_finished = true;
				
            yield return new WaitForSecondsRealtime(0.2f);
				
            TransitionManager.LoadScene("ExtraMenu");
            yield return 0;
        }

        void ChangePage(int page_index)
        {
            // No bounds check is made, and every caller in this class passes a page between 0 and
            // page_num_ - 1.
            page_index_ = page_index;
            RefreshTexture();
        }

        void RefreshTexture()
        {
            List<ConcertHallDataManager.ConcertHallData> data_array = data_manager.GetDataArray();

            // Page 1 starts at list index 18.
            int start_index = page_index_ * PAGE_IMAGE_NUM;

            //ページの残り数
            int rest_size = data_array.Count - start_index;

            EventSystem event_system = GameObject.Find("EventSystem").GetComponent<EventSystem>();
            // When the selected list button has no entry on the new page, selection moves to the
            // last filled button. With 40 tracks, page 2 holds 4 entries, so button 10 moves to
            // button 3. The select sound is muted for that jump. If rest_size is 0, the lookup for
            // "(-1)" finds nothing and the null check skips it.
            if(event_system.currentSelectedGameObject)
            {
                GameObject button = event_system.currentSelectedGameObject;
                if (button.name.IndexOf("ConcertHallTextButton") != -1)
                {
                    int index = int.Parse(button.name.Replace("ConcertHallTextButton","").Replace(" (","").Replace(")",""));
                    //選択位置をページの最後に移動する
                    if(rest_size <= index)
                    {
                        GameObject new_text = GameObject.Find("ConcertHallTextButton (" + (rest_size - 1) + ")");
                        if (new_text && new_text.GetComponent<MyButton>())
                        {
                            new_text.GetComponent<MyButton>().SetSelectSEEnabled(false);
                            new_text.GetComponent<MyButton>().Select();
                            new_text.GetComponent<MyButton>().SetSelectSEEnabled(true);
                        }
                    }
                }
            }

            for(int i = 0; i < PAGE_IMAGE_NUM; ++i)
            {
                int list_index = i + start_index;
                // Slots past the end of the data have their texts cleared, their button disabled
                // and made unselectable, and both icons hidden through alpha 0. The alpha is
                // copied from Image_lyric's color into both icons.
                if(data_array.Count <= list_index)
                {
                    //ページに入りきらない場合は、リストボタンを非表示にする。
                    GameObject text = GameObject.Find("ConcertHallTextButton (" + i + ")");
                    text.transform.Find("Text2").GetComponent<TextMeshProUGUI>().text = "";
                    text.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "";
                    text.transform.Find("TextNo2").GetComponent<TextMeshProUGUI>().text = "";
                    text.transform.Find("TextNo").GetComponent<TextMeshProUGUI>().text = "";
                    text.GetComponent<MyButton>().enabled = false;
                    text.GetComponent<MyButton>().SetUnselectableFlag(true);  //決定ボタンを押せなくする
                    Color temp = text.transform.Find("Image_lyric").GetComponent<Image>().color;
                    temp.a = 0;
                    text.transform.Find("Image_lyric").GetComponent<Image>().color = temp;
                    text.transform.Find("Image_note").GetComponent<Image>().color = temp;
                    continue;
                }
                ConcertHallDataManager.ConcertHallData d = data_array[list_index];

                GameObject button = GameObject.Find("ConcertHallTextButton (" + i + ")");
                button.GetComponent<MyButton>().enabled = true;
                button.GetComponent<MyButton>().SetUnselectableFlag(false);  //決定ボタンを押せるようにする

                // Text2 and TextNo2 show only on the playing track's button.
                if (list_index == playing_index_)
                {
                    button.transform.Find("Text2").GetComponent<TextMeshProUGUI>().enabled = true;
                    button.transform.Find("TextNo2").GetComponent<TextMeshProUGUI>().enabled = true;
                }
                else
                {
                    button.transform.Find("Text2").GetComponent<TextMeshProUGUI>().enabled = false;
                    button.transform.Find("TextNo2").GetComponent<TextMeshProUGUI>().enabled = false;
                }

                // "00" pads to two digits: 5 becomes "05", while 123 stays "123".
                button.transform.Find("TextNo2").GetComponent<TextMeshProUGUI>().text = list_index.ToString ("00") + ". ";
                button.transform.Find("TextNo").GetComponent<TextMeshProUGUI>().text = list_index.ToString ("00") + ". ";
                button.transform.Find("Text2").GetComponent<TextMeshProUGUI>().text = d.disp_text[UserData.Instance.LanguageIndex];
                button.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = d.disp_text[UserData.Instance.LanguageIndex];

                //数字の幅をそのままにして、右詰めになるように位置を調節する
                Vector3 pos = new Vector3(list_index >= 100 ? 87 : 70, button.transform.Find("Text2").transform.localPosition.y, button.transform.Find("Text2").transform.localPosition.z);
                button.transform.Find("Text").transform.localPosition = pos;
                button.transform.Find("Text2").transform.localPosition = pos;

                // The lyrics icon shows only for entries that have a lyric filename.
                if (d.lyric_filename != "")
                {
                    Color temp = button.transform.Find("Image_lyric").GetComponent<Image>().color;
                    temp.a = 1;
                    button.transform.Find("Image_lyric").GetComponent<Image>().color = temp;
                }
                else
                {
                    Color temp = button.transform.Find("Image_lyric").GetComponent<Image>().color;
                    temp.a = 0;
                    button.transform.Find("Image_lyric").GetComponent<Image>().color = temp;
                }

                if(list_index == playing_index_)
                {
                    Color temp = button.transform.Find("Image_note").GetComponent<Image>().color;
                    temp.a = 1;
                    button.transform.Find("Image_note").GetComponent<Image>().color = temp;
                }
                else
                {
                    Color temp = button.transform.Find("Image_note").GetComponent<Image>().color;
                    temp.a = 0;
                    button.transform.Find("Image_note").GetComponent<Image>().color = temp;
                }
            }
            OnItemChanged();
        }

        /// <summary>
        /// Returns null when the file is absent and otherwise reads the whole file into memory.
        /// Texture2D.LoadImage replaces the 480x270 starting size with the image's own dimensions.
        /// </summary>
        Texture2D CreateTexture(string path)
        {
            //ファイルの存在確認
            if (!System.IO.File.Exists(path))
            {
                return null;
            }

            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader bin = new BinaryReader(fileStream);
            byte[] readBinary = bin.ReadBytes((int)bin.BaseStream.Length);
            bin.Close();

            Texture2D tex = new Texture2D(480, 270);
            tex.LoadImage(readBinary);
                return tex;
        }

        void PlayBGM(int data_index)
        {
            List<ConcertHallDataManager.ConcertHallData> data_list = data_manager.GetDataArray();

            // Set before RefreshTexture and SetCaption so the highlight and lyric caption follow
            // the new track. An out-of-range data_index throws on the list lookup below.
            playing_index_ = data_index;

            ConcertHallDataManager.ConcertHallData d = data_list[data_index];

            Label.BGM bgm = BGMLabel.GetLabel(d.bgm_file_name);
            SoundManager.Instance.PlayBGM(bgm,SoundManager.BGM_LAYER.FIELD_DEFAULT);
            // Applies the current repeat choice to the track just started.
            SoundManager.Instance.SetBGMLoopFlag(repeat_one_);

            GameObject.Find("PlayingBGMText").GetComponent<TextMeshProUGUI>().text = data_index.ToString("00") + ". " + d.disp_text[UserData.Instance.LanguageIndex];
            RefreshTexture();

            //Pauseボタンを切り替える
            Component menu = GameObject.Find("ButtonList").GetComponent<MenuItemTab>();
            Transform item = menu.transform.Find("Item2");
            Transform selected = menu.transform.Find("Item2").transform.Find("Selected");

            // Sprites 2/3 on Item2 show the playing state, and StopBGM switches them back to 0/1.
            item.GetComponent<Image>().sprite = item.GetComponent<SpriteHolder>().sprite_list[2];
            selected.GetComponent<Image>().sprite = item.GetComponent<SpriteHolder>().sprite_list[3];
            SetCaption();

            OnItemChanged();
        }

        IEnumerator DispLyricsCoroutine(string file_name)
        {
            string lang_tag = LanguageDataManager.Instance.GetLanguageTag(UserData.Instance.LanguageIndex);

            // The sprite is looked up in the bundle "lyrics_" plus the current language tag, under
            // the given file name.
            Sprite wall_sprite = MyAssetBundleManager.Instance.GetSpriteData("lyrics_" + lang_tag, file_name);

            //テクスチャを切替えて、フェードイン
            TweenDispControl image_tween = GameObject.Find("MainImage").GetComponent<TweenDispControl> ();
            image_tween.GetComponent<Image> ().sprite = wall_sprite;
            image_tween.disp ();

            //解説表示を出す前に少し間を開ける。
            yield return new WaitForSecondsRealtime(1f);

            //ボタン待ち
            while(!MyInput.GetButtonDown(MyInput.Label.Submit) && !MyInput.GetButtonDown(MyInput.Label.Cancel) && !Input.GetMouseButtonDown(0))
            {
                yield return 0;
            }

            //表示を消す
            image_tween.hide();

            yield return new WaitForSecondsRealtime(1f);

            yield return 0;
        }

        void StopBGM()
        {
            // Remembers the track so the play/stop button can resume it, then fades the BGM out
            // over 0.5s.
            last_played_index_ = playing_index_;
            playing_index_ = -1;
            SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT,0.5f);
            GameObject.Find("PlayingBGMText").GetComponent<TextMeshProUGUI>().text = "";
            RefreshTexture();

            //Playに切り替える
            Component buttonlist = GameObject.Find("ButtonList").GetComponent<MenuItemTab>();
            Transform item = buttonlist.transform.Find("Item2");
            Transform selected = buttonlist.transform.Find("Item2").transform.Find("Selected");

            item.GetComponent<Image>().sprite = item.GetComponent<SpriteHolder>().sprite_list[0];
            selected.GetComponent<Image>().sprite = item.GetComponent<SpriteHolder>().sprite_list[1];
        }

        Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
        {
            Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);

            Color [] rpixels = result.GetPixels(0);

            // Each factor simplifies to 1/target size, so pixel px samples u = (px %
            // targetWidth)/targetWidth and v = row/targetHeight. With width 4, px 6 samples u 0.5
            // on row 1.
            float incX = (1.0f / source.width) * ((float)source.width / targetWidth);
            float incY = (1.0f / source.height) * ((float)source.height / targetHeight);

            for(int px = 0; px < rpixels.Length; px++)
            {
                rpixels[px] = source.GetPixelBilinear(incX*((float)px%targetWidth),
                                                      incY*(Mathf.Floor(px/targetWidth)));
            }

            // Writes the pixels to mip level 0, then Apply uploads them, updating the other mip
            // levels from it.
            result.SetPixels(rpixels,0);
            result.Apply();

            return result;
        }
    }
}
