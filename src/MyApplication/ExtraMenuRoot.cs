/*
 * Runs the extras menu, whose buttons lead to an extra scenario, the title, the art gallery and
 * the concert hall. Start plays the menu music, sets the localized labels, places ArtGallery and
 * ConcertHall at x = 360 and x = -360, and deactivates VoiceCollection. InitCoroutine then waits
 * for the background movie, unless low-resolution mode is on, selects the first item and lifts the
 * fade. OnClick maps each button name to a scene change through ToOtherScene, and Cancel leads
 * back to the title.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

using MyApplication.Label;

namespace MyApplication
{
    public class ExtraMenuRoot : ButtonGroup
    {
        public override void Start()
        {
            base.Start();

            SoundManager.Instance.PlayBGM(Label.BGM.ルチオレ, SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f);
            TransformExtensions.FindChildObjectRecursive(this.gameObject, "ButtonCaption").GetComponent<ButtonCaptionUI>().
                AddCaption(ButtonCaptionUI.ButtonType.CANCEL, SystemMessageDataManager.GetMessage(SystemMessage.CAPTION_BACK));

            LanguageDataManager.Instance.SwapLangTexture(transform.Find("RootCanvas/TitleImage"));

            Init(true);
            Activate(true);
            // Labels are set on both Text and Text2 of each button, including VoiceCollection,
            // which is deactivated further down.
            SystemMessageDataManager.SetMessage(GameObject.Find("ConcertHall").transform.Find("Text").gameObject, Label.SystemMessage.TITLE_CONCERTHALL);
            SystemMessageDataManager.SetMessage(GameObject.Find("ConcertHall").transform.Find("Text2").gameObject, Label.SystemMessage.TITLE_CONCERTHALL);
            SystemMessageDataManager.SetMessage(GameObject.Find("ArtGallery").transform.Find("Text").gameObject, Label.SystemMessage.TITLE_ARTGALLERY);
            SystemMessageDataManager.SetMessage(GameObject.Find("ArtGallery").transform.Find("Text2").gameObject, Label.SystemMessage.TITLE_ARTGALLERY);
            SystemMessageDataManager.SetMessage(GameObject.Find("VoiceCollection").transform.Find("Text").gameObject, Label.SystemMessage.MENU_VOICE_COLLECTION);
            SystemMessageDataManager.SetMessage(GameObject.Find("VoiceCollection").transform.Find("Text2").gameObject, Label.SystemMessage.MENU_VOICE_COLLECTION);


            GameObject.Find("ConcertHall").GetComponent<MyButton>().SetFirstSelectFlag();

			// Only x is overwritten, so each button keeps its y and z.
			Vector3 art_gallery_pos = GameObject.Find("ArtGallery").GetComponent<RectTransform>().localPosition;
			art_gallery_pos.x = 360;
			GameObject.Find("ArtGallery").GetComponent<RectTransform>().localPosition = art_gallery_pos;

			Vector3 concert_hall_pos = GameObject.Find("ConcertHall").GetComponent<RectTransform>().localPosition;
			concert_hall_pos.x = -360;
			GameObject.Find("ConcertHall").GetComponent<RectTransform>().localPosition = concert_hall_pos;


			// This comes after the label and position code because GameObject.Find does not return
			// inactive objects.
			GameObject.Find("VoiceCollection").SetActive(false);


			StartCoroutine(InitCoroutine());
        }
        IEnumerator InitCoroutine()
        {
            // Waits one frame before looking up the video player.
            yield return null;

            VideoPlayerControl video_player = TransformExtensions.FindChildObjectRecursive(this.gameObject, "VideoPlayerSub").GetComponent<VideoPlayerControl>();
            // Low-resolution mode skips the background movie and its wait.
            if (!UserData.Instance.GetIsLowResolutionMode())
            {
                video_player.PlayMovie("MOV_config_effect.mp4", true, 0.0f, 1.0f, true);

                while (!video_player.IsDisp())
                {
                    yield return null;
                }
            }

            // Selection and the fade-out wait until the movie is displayed, so the screen is
            // revealed with the movie already on it.
            SelectFirstItem(true, false);

            FadeManager.Instance.RequestFadeOut(0.5f);
            yield return null;

        }

        public override void Update()
        {
            
			EventSystem es = GameObject.Find("EventSystem").GetComponent<EventSystem>();
			if (IsActive())
			{
				// When nothing is selected, or the selected control is inactive, Right picks item
				// 0 and Left picks item 1, so pad input can get focus back.
				if (!es.currentSelectedGameObject || !es.currentSelectedGameObject.GetComponent<Selectable>().IsActive())
				{
					if (MyInput.GetButtonDown(MyInput.Label.Right))
					{
						SelectItem(0,true);
					}
					else if (MyInput.GetButtonDown(MyInput.Label.Left))
					{
						SelectItem(1,true);
					}
				}
			}
            base.Update();
            // Cancel is checked after base.Update and outside the IsActive test.
            if (MyInput.GetButtonDown(MyInput.Label.Cancel))
            {
                StartMenuCoroutine(ExitMenuCoroutine());

            }
		}
        public override void OnClick(SelectableInterface button)
        {
            GameObject obj = button.GetObject();
            if (obj.name == "Main")
            {
                // Sets up the novel parameters with the scenarioFD root, requests that scenario
                // with an empty tag, and fades the music out over 1 second.
                MyApplication.Event.NovelUtil.set_param(800, 600, "scenarioFD/");
                TransitionManager.Instance.RequestNovelScene("scenarioFD", -1, "", false);
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }
            // Only the ToTitle branch stops the music; the gallery and hall branches leave it
            // playing into the scene change.
            if (obj.name == "ToTitle")
            {
                StartMenuCoroutine(ToOtherScene("TitleMenuScene"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }
            if (obj.name == "ArtGallery")
            {
                StartMenuCoroutine(ToOtherScene("ArtGalleryScene"));
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }
            if (obj.name == "ConcertHall")
            {
                StartMenuCoroutine(ToOtherScene("ConcertHallScene"));
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }
            if (obj.name == "VoiceCollection")
            {
                StartMenuCoroutine(ToOtherScene("VoiceCollectionScene"));
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }
        }
        /// <summary>
        /// Requests a black fade over 0.5 seconds, waits until it ends, pauses 0.2 real-time
        /// seconds, then loads the named scene.
        /// </summary>
        IEnumerator ToOtherScene(string scene_name)
        {
        //  先にFadeOut
        FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);

            while (FadeManager.Instance.isChanging())
            {
                yield return null;
            }

            yield return new WaitForSecondsRealtime(0.2f);
            TransitionManager.LoadScene(scene_name);

		yield return null;
        }
        /// <summary>
        /// Follows the same steps as ToOtherScene, with TitleMenuScene as the fixed target.
        /// </summary>
        IEnumerator ExitMenuCoroutine()
        {
            FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);
            while (FadeManager.Instance.isChanging())
            {
                yield return null;
            }

            yield return new WaitForSecondsRealtime(0.2f);

			TransitionManager.LoadScene("TitleMenuScene");
			yield return null;
        }
    }
}
