/*
 * Runs a title menu whose buttons each start a novel scenario or return to the title scene. Start
 * reads save flags to decide whether the Fragment button is unlocked or cleared. From those flags
 * it picks the BGM and background, lays out the buttons, then calls Init and Activate. On the
 * first visit after the unlock condition is met, it stores and saves a flag and then starts a
 * coroutine. That coroutine waits, cross-fades, and relabels the button as open. OnClick
 * dispatches on the clicked object's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MyApplication.Event;

namespace MyApplication
{
    public class TitleMenuAnother : ButtonGroup
    {
        public override void Start()
        {
            // The base Start runs before the buttons are looked up and laid out.
            base.Start();

            //UIオブジェクトの取得
            main = GameObject.Find("Main");
            // Buttons are found by name. If one is missing, the GetComponent calls in
            // SetButtonPosition throw.
            Assent_obj = GameObject.Find("Assent");
            AfterHappyEnd_obj = GameObject.Find("AfterHappyEnd");
            Fragment_obj = GameObject.Find("Fragment");
            ToTitle_obj = GameObject.Find("ToTitle");
            omake_obj = GameObject.Find("Omake");

            //ラズモのフラグを見て描画するかを決める
            is_open_fragment =
                SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.scenarioFD", true) &&
                SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.scenarioAssento", true) &&
                SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.scenarioHappy", true) ||
                SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.scenariobonus", true);
            // Because && binds tighter than || in the expression above, the bonus flag alone makes
            // is_open_fragment true. So cleared always implies open, while the other path to open
            // needs the FD, Assento and Happy flags all set.
            is_cleared_fragment = SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.scenariobonus", true);
            //ラズモストーリーを開くイベントを再生するか
            is_open_fragment_now = is_open_fragment && !SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.fragment_opened", false);

            // The flag is set and saved before the event plays. A later Start therefore sees it
            // and sets is_open_fragment_now to false, so the unlock event plays only once.
            if (is_open_fragment_now)
            {
                //すでにフラグを立てておく
                SingletonMonoBehaviour<UserData>.Instance.SetNovelFlag("sf.fragment_opened", 1);
                SingletonMonoBehaviour<UserData>.Instance.SaveSystemData();
            }
            // フェードイン終了
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut();

            // BGMを再生
            if (is_cleared_fragment)
            {
                // The cleared bonus picks the arranged track. Otherwise the regular one plays.
                SoundManager.Instance.PlayBGM(Label.BGM.FD_ARRANGE_0808, SoundManager.BGM_LAYER.FIELD_DEFAULT);
            }
            else
            {
                SoundManager.Instance.PlayBGM(Label.BGM.FD_0530, SoundManager.BGM_LAYER.FIELD_DEFAULT);
            }

            // On the first unlock visit, the layout is first applied as locked, since the argument
            // below is false, and the coroutine switches it to open.
            SwapImage(is_cleared_fragment);
            //ボタン位置の設定
            SetButtonPosition(is_open_fragment && !is_open_fragment_now);

            // 初期化
            Init(true);
            Activate(true);

            //条件を満たしていた場合の処理
            if (is_open_fragment_now)
            {
                // The coroutine starts only after Init and Activate have run.
                StartMenuCoroutine(OpenPrologueCoroutine());
            }
        }

        /// <summary>
        /// When true, it takes sprite_list[0] from the SpriteHolder on MainBGImage. When false, the
        /// scene's sprite stays.
        /// </summary>
        private void SwapImage(bool is_cleared)
        {
            if (is_cleared)
            {
                GameObject.Find("MainBGImage").GetComponent<Image>().sprite = GameObject.Find("MainBGImage").GetComponent<SpriteHolder>().sprite_list[0];
            }
        }

        /// <summary>
        /// With start -134 and step 83, Main sits at -134, Assent at -217, AfterHappyEnd at -300,
        /// Fragment at -383 and ToTitle at -466. Omake goes to -134-8300 = -8434, far below the
        /// rest.
        /// </summary>
        private void SetButtonPosition(bool is_open_fragment)
        {
            //ボタンの場所指定
            float main_button_pos_y = -134.0f;

            //縦に並べる
            float button_interval = 83f;
            main.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y);
            Assent_obj.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y - button_interval);
            AfterHappyEnd_obj.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y - button_interval * 2f);
            Fragment_obj.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y - button_interval * 3f);
            omake_obj.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y - button_interval * 100f);
            //表示だけはしているが選べない状態にしておく
            omake_obj.GetComponent<MyButton>().SetUnselectableFlag(true);

            ToTitle_obj.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y - button_interval * 4f);

            // The message_id on each label's SystemMessageSetter is set along with the text, so a
            // later Replace call shows this message too.
            if (!is_open_fragment)
            {
                //テキスト描画を書き換える
                var fragment_text = Fragment_obj.transform.Find("Text");
                fragment_text.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.REQ_TITLE_FRAGMENT_HIDDEN);
                fragment_text.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.REQ_TITLE_FRAGMENT_HIDDEN;

                var fragment_text_2 = Fragment_obj.transform.Find("Text2");
                fragment_text_2.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.REQ_TITLE_FRAGMENT_HIDDEN);
                fragment_text_2.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.REQ_TITLE_FRAGMENT_HIDDEN;

                //開ける条件がそろっていないなら選べなくする
                Fragment_obj.GetComponent<MyButton>().SetUnselectableFlag(true);

                // Locked labels are drawn at half gray.
                fragment_text.GetComponent<TextMeshProUGUI>().color = new Color(0.5f, 0.5f, 0.5f);
                fragment_text_2.GetComponent<TextMeshProUGUI>().color = new Color(0.5f, 0.5f, 0.5f);
            }
            else
            {
                //テキスト描画を書き換える
                var fragment_text = Fragment_obj.transform.Find("Text");
                // The order of id and text differs from the locked branch, but the end state is
                // the same.
                fragment_text.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.REQ_TITLE_FRAGMENT;
                fragment_text.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.REQ_TITLE_FRAGMENT);

                var fragment_text_2 = Fragment_obj.transform.Find("Text2");
                fragment_text_2.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.REQ_TITLE_FRAGMENT);
                fragment_text_2.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.REQ_TITLE_FRAGMENT;

                //ボタンが有効であることを改めて伝える
                Fragment_obj.GetComponent<MyButton>().SetUnselectableFlag(false);

                //色が白くなるようにしておく
                fragment_text.GetComponent<TextMeshProUGUI>().color = new Color(1f-0.192156863f, 1f - 0.192156863f, 1f - 0.192156863f);
                // Each channel is 1-0.192156863 = 0.807843137, about 206/255.
                fragment_text_2.GetComponent<TextMeshProUGUI>().color = new Color(1f - 0.192156863f, 1f - 0.192156863f, 1f - 0.192156863f);
            }
        }

        /// クリック時のリスナー
        public override void OnClick(SelectableInterface button)
        {
            //ボタンオブジェクトの取得
            var button_obj = button.GetObject();
            // 通常gameやる
            if (button_obj.name == "Main")
            {
                // Every novel branch calls NovelUtil.set_param with these same arguments before
                // requesting its scenario.
                NovelUtil.set_param(800, 600, "scenarioFD/");
                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene(defs.START_SCENARIO_FD, -1, defs.START_TAG_FD);
                // Each branch stops the field BGM and plays the click sound after the request.
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }

            if (button_obj.name == "Assent")
            {
                NovelUtil.set_param(800, 600, "scenarioFD/");
                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("scenarioAssento", -1, "");
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }

            if (button_obj.name == "AfterHappyEnd")
            {
                NovelUtil.set_param(800, 600, "scenarioFD/");
                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("scenarioHappy", -1, "");
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }

            if (button_obj.name == "Fragment")
            {
                //開放条件が満たされていないと押されただけで終わる
                if (!is_open_fragment) return;

                NovelUtil.set_param(800, 600, "scenarioFD/");
                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("scenariobonus", -1, "");
                // When the bonus is already cleared, the field BGM is left playing as the bonus
                // scenario is requested.
                if (!is_cleared_fragment)
                {
                    SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                }
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }

            if(button_obj.name == "Omake")
            {
                NovelUtil.set_param(800, 600, "scenarioFD/");
                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("scenariobutaiura", -1, "");
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }

            if (button_obj.name == "ToTitle")
            {
                // The coroutine loads the title scene only after the fade, while BGM stop and the
                // click sound happen at once.
                StartMenuCoroutine(ToOtherScene("TitleMenuScene"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }
        }

        /// <summary>
        /// Requests a black fade-in and polls isChanging once per frame until it ends, then loads
        /// the scene.
        /// </summary>
        IEnumerator ToOtherScene(string scene_name)
        {
            // 準備が出来るまで待つ
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK);
            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
            {
                yield return null;
            }

            ///////////////                /TitleScene/TitleMenuScene//メインメニュー/ 
            TransitionManager.LoadScene(scene_name);

            yield return null;
        }

        /// <summary>
        /// Waits 2 seconds, requests a cross fade, and waits one frame. It then re-applies the
        /// layout as unlocked, fades out over 2 seconds, and waits for that to finish.
        /// </summary>
        IEnumerator OpenPrologueCoroutine()
        {
            yield return new WaitForSeconds(2f);

            //新規開放というアニメーションを見せる
            GameObject main_ui = GameObject.Find("EndingListUI");

            // フェードイン終了
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_CROSS);
            yield return null;

            // This is the step that turns the locked layout from Start into the unlocked one.
            SetButtonPosition(true);

            // フェードアウト開始
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(2f);
            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
            {
                yield return null;
            }
            yield return null;

        }

        /// <summary>
        /// True when the unlock condition holds, whether or not the event has been shown.
        /// </summary>
        private bool is_open_fragment;
        /// <summary>
        /// True only on the visit where the unlock event plays.
        /// </summary>
        private bool is_open_fragment_now;
        /// <summary>
        /// Mirrors the bonus flag. It picks BGM and background and whether Fragment stops the BGM.
        /// </summary>
        private bool is_cleared_fragment;

        /// <summary>
        /// Button objects cached in Start for SetButtonPosition.
        /// </summary>
        private GameObject main;
        private GameObject Assent_obj;
        private GameObject AfterHappyEnd_obj;
        private GameObject Fragment_obj;

        private GameObject ToTitle_obj;
        private GameObject omake_obj;
    };
};
