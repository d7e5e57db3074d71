/*
 * Runs a paged chapter-select screen where each page shows two chapter buttons, and every page
 * turn plays a transition movie before the buttons are refilled. Start starts the opening movie,
 * records the buttons' starting positions, and scans the chapter data manager's entries against
 * saved novel flags to find the last unlocked entry, which limits how far the page index can go.
 * Update (shoulder buttons) and OnClick (page-arrow buttons) move page_index_ by one and pass the
 * matching path from GetMovieFileName to PlayMovieCoroutine. After the movie ends, that coroutine
 * positions, labels and enables the buttons from entries page*2 and page*2+1. Choosing a chapter
 * button runs JumpScenarioCoroutine, which requests the novel scene for that entry, and cancel
 * returns to the title scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyApplication.Label;
using TMPro;

namespace MyApplication
{
    public class ChapterMenu : ButtonGroup
    {
        /// <summary>
        /// Horizontal shift in local units added per page to both chapter buttons; for example page
        /// 3 with 10.0 places each button 30 to the right of its recorded starting x.
        /// </summary>
        public float page_offset = 10.0f;
        /// <summary>
        /// Object names of the previous-page and next-page arrow buttons; OnClick compares clicked
        /// names against them and PlayMovieCoroutine finds the arrows by these names.
        /// </summary>
        private string LEFTPAGE = "VoiceCollection";
        private string RIGHTPAGE = "ArtGallery";

        private readonly Data[] Titles =
            {
                
                new Data("","Chapter/mov/MOV_chapter_2nd.mp4"),
                new Data("Chapter/mov_reverse/MOV_chapter_2nd_re.mp4", "Chapter/mov/MOV_chapter_3rd.mp4"),
            };

        /// <summary>
        /// Lower bound for page_index_; nothing in this class changes it from 0.
        /// </summary>
        int min_page_index_ = 0;
        /// <summary>
        /// Page that holds the last unlocked entry, set in Start; page_index_ never moves past it.
        /// </summary>
        int max_page_index_;
        /// <summary>
        /// Index of the last unlocked entry; PlayMovieCoroutine uses it to decide whether a page's
        /// right-hand entry is shown.
        /// </summary>
        int max_data_index_;

        /// <summary>
        /// Current page, starting at 0; page n shows entries 2n and 2n+1.
        /// </summary>
        int page_index_;

        class Data
        {
            private string next_movie;
            private string prev_movie;

            public Data(string next_movie, string prev_movie){this.next_movie = next_movie;this.prev_movie = prev_movie;}
        }

        public override void Start()
        {
            base.Start();

            GameObject.Find("ButtonLeft").GetComponent<MyButton>().SetFirstSelectFlag();
            Init(true);
            Activate(true);

            SoundManager.Instance.PlayBGM(Label.BGM.M_6, SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f);
            TransformExtensions.FindChildObjectRecursive(this.gameObject, "ButtonCaption").GetComponent<ButtonCaptionUI>().
                AddCaption(ButtonCaptionUI.ButtonType.CANCEL, SystemMessageDataManager.GetMessage(SystemMessage.CAPTION_BACK));

            // The opening movie starts before the starting positions and page limits below are
            // set; PlayMovieCoroutine reads them only after it has yielded, so they are in place
            // by then.
            StartMenuCoroutine(PlayMovieCoroutine("Chapter/mov/MOV_chapter_1st.mp4"));
            
            // Starting positions are recorded once so each page offsets from them instead of
            // adding shifts onto earlier ones.
            buttonleft_orig_posx = GameObject.Find("ButtonLeft").GetComponent<RectTransform>().localPosition.x;
			buttonright_orig_posx = GameObject.Find("ButtonRight").GetComponent<RectTransform>().localPosition.x;
			titleright_orig_posy = GameObject.Find("ButtonRight").transform.Find("TitleRight").GetComponent<RectTransform>().localPosition.y;

			max_page_index_ = 0;
            max_data_index_ = 0;
			ChapterMenuDataManager datamanager = GameObject.Find("ChapterMenuDataManager").GetComponent<ChapterMenuDataManager>();
            // Keeps the last index whose flag is set, so gaps do not matter: if entry 5 is
            // unlocked and entry 3 is not, max_data_index_ is still 5.
            for (int i = 0; i < datamanager.GetDataNum(); i++)
            {
                if (UserData.Instance.GetNovelFlag(datamanager.GetFlagName(i), true))
                {
                    // Two entries per page, so integer division maps entries 4 and 5 to page 2 and
                    // entry 3 to page 1.
                    max_page_index_= i / 2;
                    max_data_index_ = i;
                }
            }
        }

        public override void Update()
        {
            base.Update();

            // Input is ignored while the group is inactive, for example while a coroutine has
            // deactivated the menu.
            if(!IsActive())
            {
                return;
            }

            // Cancel is checked first and returns, so no page turn happens in the same frame.
            if (MyInput.GetButtonDown(MyInput.Label.Cancel))
            {
                StartMenuCoroutine(ExitMenuCoroutine());
                return;
            }
            if (MyInput.GetButtonDown(MyInput.Label.L1))
            {
                // When going back, the movie is picked from the page being left, before the
                // decrement: from page 2 it plays the 4th_re movie and then becomes page 1.
                if(page_index_ > min_page_index_)
                {
                    StartMenuCoroutine(PlayMovieCoroutine(GetMovieFileName(true, page_index_)));

                    page_index_ -= 1;

                    SoundManager.Instance.PlaySE(Label.SE.CLICK);
                    // Returning here stops R1 from also being handled in the same frame.
                    return;
                }
            }
            if (MyInput.GetButtonDown(MyInput.Label.R1))
            {
                if (page_index_ < max_page_index_)
                {
                    // When going forward, the index is raised first and the movie is picked from
                    // the page being entered: from page 1 to page 2 it plays the 4th movie. Case n
                    // of GetMovieFileName therefore covers the step between pages n-1 and n in
                    // both directions.
                    page_index_ += 1;
                    
                    StartMenuCoroutine(PlayMovieCoroutine(GetMovieFileName(false, page_index_)));
                    SoundManager.Instance.PlaySE(Label.SE.CLICK);
                }
            }

           
        }

        /// <summary>
        /// Maps a page number to a transition movie path: the path under mov when is_rev is false,
        /// and the path under mov_reverse with the _re suffix otherwise. Pages above 11 give an
        /// empty string, as does the reverse case for page 0, which the callers never request
        /// because they go back only from pages above min_page_index_.
        /// </summary>
        private string GetMovieFileName(bool is_rev, int page_num)
        {
            switch (page_num)
            {
                case 0:
                    {
                        if (!is_rev)
                        {
                            return "Chapter/mov/MOV_chapter_3rd.mp4";
                        }
                        else
                        {
                            return "";
                        }
                    }
                case 1:
                    {
                        if (!is_rev)
                        {
                            return "Chapter/mov/MOV_chapter_3rd.mp4";
                        }
                        else
                        {
                           return "Chapter/mov_reverse/MOV_chapter_3rd_re.mp4";
                        }
                    }
                case 2:
                    {
                        if (!is_rev)
                        {
                            return "Chapter/mov/MOV_chapter_4th.mp4";
                        }
                        else
                        {
                            return "Chapter/mov_reverse/MOV_chapter_4th_re.mp4";
                        }
                    }
                case 3:
                    {
                        if (!is_rev)
                        {
                            return "Chapter/mov/MOV_chapter_6th.mp4";
                        }
                        else
                        {
                            return "Chapter/mov_reverse/MOV_chapter_6th_re.mp4";
                        }
                    }
                case 4:
                    {
                        if (!is_rev)
                        {
                            return "Chapter/mov/MOV_chapter_7th.mp4";
                        }
                        else
                        {
                            return "Chapter/mov_reverse/MOV_chapter_7th_re.mp4";
                        }
                    }
                case 5:
                    {
                        if (!is_rev)
                        {
                            return "Chapter/mov/MOV_chapter_9th.mp4";
                        }
                        else
                        {
                            return "Chapter/mov_reverse/MOV_chapter_9th_re.mp4";
                        }
                    }
                case 6:
                    {
                        if (!is_rev)
                        {
                            return "Chapter/mov/MOV_chapter_Req.mp4";
                        }
                        else
                        {
                            return "Chapter/mov_reverse/MOV_chapter_Req_re.mp4";
                        }
                    }
                case 7:
                    {
                        if (!is_rev)
                        {
                            return "Chapter/mov/MOV_chapter_Req3.mp4";
                        }
                        else
                        {
                            return "Chapter/mov_reverse/MOV_chapter_Req3_re.mp4";
                        }
                    }
                case 8:
                    {
                        if (!is_rev)
                        {
                            return "Chapter/mov/MOV_chapter_assento.mp4";
                        }
                        else
                        {
                            return "Chapter/mov_reverse/MOV_chapter_assento_re.mp4";
                        }
                    }
                case 9:
                    {
                        if (!is_rev)
                        {
                            return "Chapter/mov/MOV_chapter_happy.mp4";
                        }
                        else
                        {
                            return "Chapter/mov_reverse/MOV_chapter_happy_re.mp4";
                        }
                    }
                case 10:
                    {
                        if (!is_rev)
                        {
                            return "Chapter/mov/MOV_chapter_fragment.mp4";
                        }
                        else
                        {
                            return "Chapter/mov_reverse/MOV_chapter_fragment_re.mp4";
                        }
                    }
                case 11:
                    {
                        if (!is_rev)
                        {
                            return "Chapter/mov/MOV_chapter_rein.mp4";
                        }
                        else
                        {
                            return "Chapter/mov_reverse/MOV_chapter_rein_re.mp4";
                        }
                    }

				default:
                    {
                        return "";
                    }

            }
        }

        

        /// <summary>
        /// The arrow buttons repeat the L1/R1 page logic, without the click sound, and the two
        /// chapter buttons start the jump for their own side. Each name is tested in its own if.
        /// </summary>
        public override void OnClick(SelectableInterface button)
        {
            GameObject obj = button.GetObject();

            if (obj.name == RIGHTPAGE)
            {
                if (page_index_ < max_page_index_)
                {
                    page_index_ += 1;
                    StartMenuCoroutine(PlayMovieCoroutine(GetMovieFileName(false, page_index_)));
                }
            }
            if (obj.name == LEFTPAGE)
            {
                if (page_index_ > min_page_index_)
                {
                    StartMenuCoroutine(PlayMovieCoroutine(GetMovieFileName(true, page_index_)));
                    page_index_ -= 1;
                }
            }

            if(obj.name == "ButtonLeft")
            {
                StartMenuCoroutine(JumpScenarioCoroutine(true));
            }
            if(obj.name == "ButtonRight")
            {
                StartMenuCoroutine(JumpScenarioCoroutine(false));
            }

        }

        /// <summary>
        /// Requests a black fade over 0.5 seconds, polls each frame until the fade finishes, then
        /// loads the named scene.
        /// </summary>
        IEnumerator ToOtherScene(string scene_name)
        {
            FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);

            while (FadeManager.Instance.isChanging())
            {
                yield return null;
            }

            TransitionManager.LoadScene(scene_name);
            yield return null;
        }

        /// <summary>
        /// Hides both chapter buttons and both arrows, waits one frame, then plays the movie on the
        /// VideoPlayerSub child with the given path.
        /// </summary>
        IEnumerator PlayMovieCoroutine(string movie_name)
        {
            GameObject.Find("ButtonLeft").GetComponent<TweenDispControl>().hide();
            GameObject.Find("ButtonRight").GetComponent<TweenDispControl>().hide();

            GameObject.Find(RIGHTPAGE).GetComponent<TweenDispControl>().hide();
            GameObject.Find(LEFTPAGE).GetComponent<TweenDispControl>().hide();

            yield return null;

            VideoPlayerControl video_player = this.transform.Find("VideoPlayerSub").GetComponent<VideoPlayerControl>();
            video_player.PlayMovie(movie_name, false, 0.0f, 1.0f, false);

            // Waits until the player has finished preparing and reports that it is displayed.
            while (video_player.IsPreparing() || !video_player.IsDisp())
            {
                yield return null;
            }

            // The fade is lifted only while one still covers the screen, so after scene entry the
            // screen is revealed once the movie is showing rather than before it is ready.
            if (FadeManager.Instance.IsFadeInState())
            {
                FadeManager.Instance.RequestFadeOut(0.5f);
            }

            // Buttons are rebuilt only after playback ends, so page_index_ as changed by the
            // caller is what gets laid out.
            while(video_player.IsPlaying())
            {
                yield return null;
            }

            ChapterMenuDataManager datamanager = GameObject.Find("ChapterMenuDataManager").GetComponent<ChapterMenuDataManager>();

            GameObject leftbutton = GameObject.Find("ButtonLeft");
            GameObject rightbutton = GameObject.Find("ButtonRight");

            // For example, page 2 with page_offset 10 places each button 20 to the right of its
            // starting x.
            leftbutton.GetComponent<RectTransform>().SetLocalPositionX(buttonleft_orig_posx + page_offset* page_index_);
            rightbutton.GetComponent<RectTransform>().SetLocalPositionX(buttonright_orig_posx + page_offset * page_index_);

            leftbutton.GetComponent<TweenDispControl>().disp();
            rightbutton.GetComponent<TweenDispControl>().disp();

            int lang_index = UserData.Instance.LanguageIndex;

            // The left button always shows entry page*2, with the same text in Text and Text2, in
            // the saved language.
            leftbutton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = datamanager.GetMessage(page_index_ *2, lang_index);
            leftbutton.transform.Find("Text2").GetComponent<TextMeshProUGUI>().text = datamanager.GetMessage(page_index_ * 2, lang_index);
            leftbutton.transform.Find("TitleLeft").GetComponent<TextMeshProUGUI>().text = datamanager.GetTitleMessage(page_index_ * 2, lang_index);

            // An empty message, for example an entry with no text for this language, makes the
            // left button unselectable.
            if(leftbutton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text == "")
            {
                leftbutton.GetComponent<MyButton>().SetUnselectableFlag(true);
            }
            else
            {
                leftbutton.GetComponent<MyButton>().SetUnselectableFlag(false);
            }

            // The right entry is filled only when it is unlocked: with max_data_index_ 4 on page
            // 2, index 5 is above 4, so the right button is blanked and then made unselectable
            // below.
            if(max_data_index_ >= (page_index_ * 2 + 1))
            {
                rightbutton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = datamanager.GetMessage(page_index_ * 2 + 1, lang_index);
                rightbutton.transform.Find("Text2").GetComponent<TextMeshProUGUI>().text = datamanager.GetMessage(page_index_ * 2 + 1, lang_index);
                rightbutton.transform.Find("TitleRight").GetComponent<TextMeshProUGUI>().text = datamanager.GetTitleMessage(page_index_ * 2 + 1, lang_index);
            }
            else
            {
                rightbutton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "";
                rightbutton.transform.Find("Text2").GetComponent<TextMeshProUGUI>().text = "";
                rightbutton.transform.Find("TitleRight").GetComponent<TextMeshProUGUI>().text = "";
            }

			// The right title moves down 2.5 per page from its starting y; on page 4 it sits 10
			// below it.
			GameObject.Find("ButtonRight").transform.Find("TitleRight").GetComponent<RectTransform>().
				SetLocalPositionY(titleright_orig_posy- page_index_* 2.5f);

			if (rightbutton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text == "")
			{
				rightbutton.GetComponent<MyButton>().SetUnselectableFlag(true);
			}
			else
			{
				rightbutton.GetComponent<MyButton>().SetUnselectableFlag(false);
			}

            // Both arrows become unselectable first and are re-enabled only where a page exists in
            // that direction; an arrow hidden at the top of the coroutine stays hidden otherwise.
            GameObject.Find(LEFTPAGE).GetComponent<MyButton>().SetUnselectableFlag(true);
            GameObject.Find(RIGHTPAGE).GetComponent<MyButton>().SetUnselectableFlag(true);
            if (page_index_ > min_page_index_)
            {
                GameObject.Find(LEFTPAGE).GetComponent<TweenDispControl>().disp();
                GameObject.Find(LEFTPAGE).GetComponent<MyButton>().SetUnselectableFlag(false);
            }
            if ( max_page_index_ > page_index_)
            {
                GameObject.Find(RIGHTPAGE).GetComponent<TweenDispControl>().disp();
                GameObject.Find(RIGHTPAGE).GetComponent<MyButton>().SetUnselectableFlag(false);
            }
            yield return null;
        }


        /// <summary>
        /// Starting local positions captured in Start; page layout is always computed from these.
        /// </summary>
        float buttonleft_orig_posx;
        float buttonright_orig_posx;
		float titleright_orig_posy;

		// 指定されたシーンへジャンプ
		IEnumerator JumpScenarioCoroutine(bool is_left_page)
        {
            // Left selects entry page*2 and right selects page*2+1; for example, right on page 1
            // reads entry 3.
            ChapterMenuDataManager datamanager = GameObject.Find("ChapterMenuDataManager").GetComponent<ChapterMenuDataManager>();

            string root = datamanager.GetScenarioRoot(is_left_page ? page_index_ * 2 : page_index_ * 2 + 1);
            string file = datamanager.GetScenarioFilename(is_left_page ? page_index_ * 2 : page_index_ * 2 + 1);
            string tag = datamanager.GetScenarioTagName(is_left_page ? page_index_ * 2 : page_index_ * 2 + 1);

			// A scenario_append root is set up with its own parameters, and any other root gets
			// 800 by 600; in both cases the root is passed with a trailing slash.
			if (root == "scenario_append")
			{
				MyApplication.Event.NovelUtil.set_param(960, 544, root + "/");
			}
			else
			{
				MyApplication.Event.NovelUtil.set_param(800, 600, root + "/");
			}

			// Requests a white fade, waits until it ends, fades out the background music over 1
			// second, and waits 2 seconds of real time so timeScale does not stretch the pause.
			FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_WHITE, 1.0f);

            while (FadeManager.Instance.isChanging())
            {
                yield return null;
            }
            SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f);
            yield return new WaitForSecondsRealtime(2.0f);
            // The tag is passed with a leading asterisk, so a tag "start" becomes "*start".
            TransitionManager.Instance.RequestNovelScene(file, -1, "*" + tag, false);

        }

        /// <summary>
        /// Requests a white fade over 1 second, waits until it finishes, pauses 1 real-time second,
        /// then loads TitleMenuScene.
        /// </summary>
        IEnumerator ExitMenuCoroutine()
        {
            FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_WHITE, 1.0f);
            while (FadeManager.Instance.isChanging())
            {
                yield return null;
            }

            yield return new WaitForSecondsRealtime(1.0f);
            TransitionManager.LoadScene("TitleMenuScene");
            yield return null;
        }
    }
}
