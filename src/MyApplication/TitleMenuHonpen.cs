/*
 * Builds the title menu shown in the main story: it picks the BGM and background from whether the
 * "sf.fataend" flag is set, fills the eight ending-list lines, lays out and enables the menu
 * buttons, and routes button clicks to scene changes or the ending-list overlay. Start reads two
 * flags into is_cleared and is_cleared_now, and every later step depends on them: PlayBGM,
 * SetButtonPosition and OnClick all check is_cleared. On the first visit after the flag is set,
 * the prologue button starts hidden and OpenPrologueCoroutine reveals it behind a cross-fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace MyApplication
{
    public class TitleMenuHonpen : ButtonGroup
    {
        /// <summary>
        /// Button objects are looked up by name in Start, and SetButtonPosition and the coroutines
        /// rely on them. GameObject.Find returns only active objects, so these buttons must be
        /// active when the scene starts.
        /// </summary>
        GameObject main;
        GameObject prologue;
        GameObject totitle;
        GameObject omake;

        GameObject endinglist;

        /// <summary>
        /// is_cleared mirrors the "sf.fataend" flag. is_cleared_now is true only on the first title
        /// visit after that flag is set.
        /// </summary>
        bool is_cleared;
        bool is_cleared_now;

        /// <summary>
        /// Each entry pairs the caption shown for an ending with the novel flag that unlocks it.
        /// The order matches EndingText1..EndingText8, which Start fills by index i-1.
        /// </summary>
        static readonly List<EndingListData> ending_list_data = new List<EndingListData>()
        {
            new EndingListData(Label.SystemMessage.ENDING_01,"sf.badend1"),
            new EndingListData(Label.SystemMessage.ENDING_02,"sf.badend2"),
            new EndingListData(Label.SystemMessage.ENDING_03,"sf.badend3"),
            new EndingListData(Label.SystemMessage.ENDING_04,"sf.badend4"),
            new EndingListData(Label.SystemMessage.ENDING_05,"sf.badend5"),
            new EndingListData(Label.SystemMessage.ENDING_06,"sf.badend6"),
            new EndingListData(Label.SystemMessage.ENDING_07,"sf.badend7"),
            new EndingListData(Label.SystemMessage.ENDING_08,"sf.fataend"),
        };

        public override void Start()
        {
            base.Start();

            is_cleared = UserData.Instance.GetNovelFlag("sf.fataend", true);

            // "sf.fataend_title_enter" is a one-shot marker. Once it is set and saved below,
            // is_cleared_now stays false on later visits, so the prologue reveal plays only once.
            is_cleared_now = is_cleared && (UserData.Instance.GetNovelFlag("sf.fataend_title_enter", false) == false);

            if (is_cleared_now)
            {
                UserData.Instance.SetNovelFlag("sf.fataend_title_enter",1);
                // The system data is saved right away, so the reveal is not repeated even if the
                // player leaves the scene during it.
                UserData.Instance.SaveSystemData();
            }

            FadeManager.Instance.RequestFadeOut();

            PlayBGM();

            if (is_cleared)
            {
                // The cleared state swaps the background to the first sprite in the SpriteHolder
                // on the same object.
                GameObject.Find("MainBGImage").GetComponent<Image>().sprite = GameObject.Find("MainBGImage").GetComponent<SpriteHolder>().sprite_list[0];
            }


            // The path is taken from the parent, because EndingListUI is a sibling of this menu
            // and not a child.
            LanguageDataManager.Instance.SwapLangTexture(this.transform.parent.Find("EndingListUI/Title"));

            main = GameObject.Find("Main");
            // Unity's overloaded comparison treats an unassigned or destroyed object as false, so
            // Find runs only when the field has no live object.
            if (prologue == false)
            {
                prologue = GameObject.Find("Prologue");
            }
            totitle = GameObject.Find("ToTitle");
            endinglist = GameObject.Find("EndingList");
            omake = GameObject.Find("Omake");

            GameObject.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().Clear();

            // The loop runs for i = 1..8 over the eight list entries. For example, if the flag for
            // entry 3 is set, the line reads "3. " plus its caption; otherwise it reads "3. ????".
            for(int i = 1 ; i <= 8 ; ++i)
            {
                string str = i.ToString() + ". ";

                if(UserData.Instance.GetNovelFlag( ending_list_data[i-1].flag, true ) == true)
                {
                    str += SystemMessageDataManager.GetMessage(ending_list_data[i-1].mes);
                }else
                {
                    str += "????";
                }

                GameObject.Find("EndingText" + i.ToString()).GetComponent<TextMeshProUGUI>().SetText(str);
                GameObject.Find("EndingText" + i.ToString()).GetComponent<TextMeshProUGUI>().color = new Color32(182,171,159,255);
            }


            // On the first cleared visit this passes false, so the prologue starts hidden until
            // OpenPrologueCoroutine calls SetButtonPosition(true, false). Later cleared visits
            // show it at once. Both calls pass false for is_enable_omake.
            SetButtonPosition(is_cleared && (is_cleared_now == false), false);

            // Button positions and selectability are set before Init and Activate, so the group is
            // initialised with the final layout.
            Init(true);
            Activate(true);


            if (is_cleared_now)
            {
                StartMenuCoroutine(OpenPrologueCoroutine());
            }
        }


        private void PlayBGM()
        {
            // The track depends only on is_cleared. EndingListCoroutine calls this method again to
            // restore the BGM after closing the list.
            if (is_cleared == false)
            {
                SoundManager.Instance.PlayBGM(Label.BGM.女中のテーマピアノソロ, SoundManager.BGM_LAYER.FIELD_DEFAULT);
            }else
            {
                SoundManager.Instance.PlayBGM(Label.BGM.GISELLE, SoundManager.BGM_LAYER.FIELD_DEFAULT);
            }
        }


        /// <summary>
        /// Buttons are stacked downward from -134 in steps of 83: Main -134, Prologue -217,
        /// EndingList -300, then ToTitle -383 without omake, or Omake -383 and ToTitle -466 with
        /// it. A disabled button keeps its slot but gets the hidden caption, grey colour and the
        /// unselectable flag.
        /// </summary>
        private void SetButtonPosition(bool is_enable_prologue, bool is_enable_omake)
        {
            //メインボタン(一番上のボタン)のY座標
            float main_button_pos_y = -134;
            //ボタンの間隔
            float button_interval = 83f;


            // Both the message_id on SystemMessageSetter and the displayed text are set in each
            // branch, so the caption stays the same if the setter re-applies it.
            main.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y);
            prologue.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y - button_interval);

            endinglist.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y - (button_interval * 2));
            if(is_enable_omake)
            {
                omake.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y - (button_interval * 3));
                totitle.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y - (button_interval * 4));

                //プロローグが未解禁状態の場合、おまけボタンを隠し状態にする
                if (is_enable_prologue == false)
                {
                    omake.GetComponent<MyButton>().SetNormalstate();
                    omake.GetComponent<MyButton>().SetUnselectableFlag(true);

                    GameObject Text = omake.transform.Find("Text").gameObject;
                    GameObject Text2 = omake.transform.Find("Text2").gameObject;


                    Text.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.FATA_TITLE_PROLOGUE_HIDDEN);
                    Text.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.FATA_TITLE_PROLOGUE_HIDDEN;

                    Text2.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.FATA_TITLE_PROLOGUE_HIDDEN);
                    Text2.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.FATA_TITLE_PROLOGUE_HIDDEN;

                    Text.GetComponent<TextMeshProUGUI>().color = new Color(0.5f,0.5f,0.5f);
                    Text2.GetComponent<TextMeshProUGUI>().color = new Color(0.5f,0.5f,0.5f);
                }else
                {
                    omake.GetComponent<MyButton>().SetNormalstate();
                    omake.GetComponent<MyButton>().SetUnselectableFlag(false);

                    GameObject Text = omake.transform.Find("Text").gameObject;
                    GameObject Text2 = omake.transform.Find("Text2").gameObject;
                    
                    Text.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.TITLE_OMAKE);
                    Text.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.TITLE_OMAKE;

                    Text2.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.TITLE_OMAKE);
                    Text2.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.TITLE_OMAKE;

                    Text.GetComponent<TextMeshProUGUI>().color = new Color(0.80784315f,0.80784315f,0.80784315f);
                    Text2.GetComponent<TextMeshProUGUI>().color = new Color(0.80784315f,0.80784315f,0.80784315f);
                }
            }else
            {
                // The offset -134 - 8300 = -8434 parks the omake button far below the visible
                // menu, and ToTitle moves up into its slot at -383.
                omake.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y - (button_interval * 100));
                totitle.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y - (button_interval * 3));
            
                omake.GetComponent<MyButton>().SetNormalstate();
                omake.GetComponent<MyButton>().SetUnselectableFlag(true);
            }



            // Unlike omake, the prologue button stays in its slot when disabled. It is only
            // greyed, captioned as hidden, and made unselectable.
            if (is_enable_prologue == false)
            {
                prologue.GetComponent<MyButton>().SetNormalstate();

                GameObject Text = prologue.transform.Find("Text").gameObject;
                Text.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.FATA_TITLE_PROLOGUE_HIDDEN);
                Text.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.FATA_TITLE_PROLOGUE_HIDDEN;


                GameObject Text2 = prologue.transform.Find("Text2").gameObject;
                Text2.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.FATA_TITLE_PROLOGUE_HIDDEN);
                Text2.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.FATA_TITLE_PROLOGUE_HIDDEN;

                prologue.GetComponent<MyButton>().SetUnselectableFlag(true);


                Text.GetComponent<TextMeshProUGUI>().color = new Color(0.5f,0.5f,0.5f);
                Text2.GetComponent<TextMeshProUGUI>().color = new Color(0.5f,0.5f,0.5f);
            }
            else
            {
                GameObject Text = prologue.transform.Find("Text").gameObject;

                Text.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.FATA_TITLE_PROLOGUE;
                Text.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.FATA_TITLE_PROLOGUE);


                GameObject Text2 = prologue.transform.Find("Text2").gameObject;
                Text2.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.FATA_TITLE_PROLOGUE);
                Text2.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.FATA_TITLE_PROLOGUE;

                prologue.GetComponent<MyButton>().SetUnselectableFlag(false);
                

                Text.GetComponent<TextMeshProUGUI>().color = new Color(0.80784315f,0.80784315f,0.80784315f);
                Text2.GetComponent<TextMeshProUGUI>().color = new Color(0.80784315f,0.80784315f,0.80784315f);

            }
        }




        /// <summary>
        /// Dispatch is by the clicked object's name, so the GameObject names in the scene must
        /// match these strings. Each handled button stops the field BGM and plays the click sound.
        /// </summary>
        public override void OnClick(SelectableInterface button)
        {
            GameObject button_object = button.GetObject();

            if (button_object.name == "Main")
            {
                Event.NovelUtil.set_param(800f, 600f, "scenario/");
                // The novel scene is requested right after set_param fixes the 800x600 size and
                // the "scenario/" root. The prologue and omake branches repeat the same order.
                TransitionManager.Instance.RequestNovelScene(defs.START_SCENARIO_MAIN, -1, defs.START_TAG_MAIN);

                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }

            // The is_cleared check ignores clicks on the prologue button before the ending flag is
            // set, even if it somehow gets selected.
            if (button_object.name == "Prologue" && is_cleared)
            {
                Event.NovelUtil.set_param(800f, 600f, "scenario/");
                TransitionManager.Instance.RequestNovelScene("prologue", -1, "");

                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }

            if (button_object.name == "ToTitle")
            {
                StartMenuCoroutine(ToOtherScene("TitleMenuScene"));

                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }

            if (button_object.name == "Omake")
            {
                Event.NovelUtil.set_param(800f, 600f, "scenario/");
                TransitionManager.Instance.RequestNovelScene("omake", -1, "");

                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }

            if (button_object.name == "EndingList")
            {
                StartMenuCoroutine( EndingListCoroutine() );

                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }
        }


        /// <summary>
        /// Fades to black and waits until the fade finishes before loading the scene, so the load
        /// happens behind a fully black screen.
        /// </summary>
        private IEnumerator ToOtherScene(string scene_name)
        {
            FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK);

            while (FadeManager.Instance.isChanging())
            {
                yield return null;
            }
            TransitionManager.LoadScene(scene_name);

            yield return null;
        }


        private IEnumerator EndingListCoroutine()
        {

            // The ending texts are hidden instantly, before the panel slides in, so they do not
            // show during the panel tween. They are shown again only after the tween stops.
            GameObject.Find("EndingTexts").GetComponent<TweenDispControl>().hide();
            GameObject.Find("EndingTexts").GetComponent<TweenDispControl>().change_immediate();
            SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);

            GameObject ending_list = GameObject.Find("EndingListUI");

            ending_list.GetComponent<TweenDispControl>().disp();
            while (ending_list.GetComponent<TweenDispControl>().is_moving())
            {
                yield return null;
            }

            GameObject.Find("EndingTexts").GetComponent<TweenDispControl>().disp();

            // The list stays open until the Cancel input or either mouse button is pressed in a
            // frame.
            while (MyInput.GetButtonDown(MyInput.Label.Cancel) == false && Input.GetMouseButtonDown(0) == false && Input.GetMouseButtonDown(1) == false)
            {
                yield return null;
            }
            ending_list.GetComponent<TweenDispControl>().hide();
            // The BGM restarts as the panel begins to hide, and the coroutine then waits for the
            // hide tween to finish before it ends.
            PlayBGM();

            while (ending_list.GetComponent<TweenDispControl>().is_moving())
            {
                yield return null;
            }

            yield return null;
        }


        /// <summary>
        /// Waits two seconds after the scene opens. It then cross-fades, rebuilds the buttons with
        /// the prologue enabled one frame later, and fades back in over two seconds.
        /// </summary>
        private IEnumerator OpenPrologueCoroutine()
        {
            yield return new WaitForSeconds(2);

            GameObject ending_list = GameObject.Find("EndingListUI");//エンディング一覧
            FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_CROSS);
            yield return null;
            SetButtonPosition(true,false);

            FadeManager.Instance.RequestFadeOut(2f);

            while (FadeManager.Instance.isChanging())
            {
                yield return null;
            }

            yield return null;
        }

        private class EndingListData
        {
            public Label.SystemMessage mes;
            public string flag;
            
            public EndingListData(Label.SystemMessage mes, string flag)
            {
                this.mes = mes;
                this.flag = flag;
            }
        }

    }
}
