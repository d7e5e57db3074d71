/*
 * Runs a title menu with a main scenario button, an unlockable button found as "Fragment", and a
 * return-to-title button. Start reads the ending flag to decide whether that button is open. On
 * the first visit after it opens, Start sets a seen flag, and a coroutine later cross-fades to the
 * open layout and swaps the background. Before that coroutine, the layout and background stay
 * locked. OnClick dispatches on the clicked object's name to novel scenes or the title scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MyApplication.Event;

namespace MyApplication
{
    public class TitleMenuErasmus : ButtonGroup
    {
        public override void Start()
        {
            // The base Start runs before the buttons are looked up and laid out.
            base.Start();

            //UIオブジェクトの取得
            main = GameObject.Find("Main");
            // The unlockable button is the object named "Fragment". A missing object makes
            // SetButtonPosition throw.
            truth_obj = GameObject.Find("Fragment");
            ToTitle_obj = GameObject.Find("ToTitle");

            //ほんとうのしんじつを見て描画するかを決める
            is_open_truth = SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.erasmusend", true);
            //ほんとうの真実を開くイベントを再生するか
            is_open_truth_now = is_open_truth && !SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.era_truth_opened", false);

            // The seen flag is set here, but SaveSystemData is not called in this class.
            if (is_open_truth_now)
            {
                //すでにフラグを立てておく
                SingletonMonoBehaviour<UserData>.Instance.SetNovelFlag("sf.era_truth_opened", 1);
            }
            // フェードイン終了
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut();

            // BGMを再生
            if (is_open_truth)
            {
                // Both branches pass the same track, so the flag does not change the BGM.
                SoundManager.Instance.PlayBGM(Label.BGM._10_END_OF_STORY___ひとつの記憶__, SoundManager.BGM_LAYER.FIELD_DEFAULT);
            }
            else
            {
                SoundManager.Instance.PlayBGM(Label.BGM._10_END_OF_STORY___ひとつの記憶__, SoundManager.BGM_LAYER.FIELD_DEFAULT);
            }

            // Background and layout show the open state at once only if the unlock was already
            // seen. On the first unlock visit, both wait for the coroutine.
            SwapImage(is_open_truth && !is_open_truth_now);
            //ボタン位置の設定
            SetButtonPosition(is_open_truth && !is_open_truth_now);

            // 初期化
            Init(true);
            Activate(true);

            //条件を満たしていた場合の処理
            if (is_open_truth_now)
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
        /// With start -164 and step 83, Main sits at -164, the truth button at -247 and ToTitle at
        /// -330.
        /// </summary>
        private void SetButtonPosition(bool is_open_fragment)
        {
            //ボタンの場所指定
            float main_button_pos_y = -164.0f;

            //縦に並べる
            float button_interval = 83f;
            main.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y);
            truth_obj.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y - button_interval);
            ToTitle_obj.GetComponent<RectTransform>().SetLocalPositionY(main_button_pos_y - button_interval *2f);

            // The message_id on each label's SystemMessageSetter is set with the text, so a later
            // Replace call keeps this message.
            if (!is_open_fragment)
            {
                //テキスト描画を書き換える
                var fragment_text = truth_obj.transform.Find("Text");
                fragment_text.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.REQ_TITLE_FRAGMENT_HIDDEN);
                fragment_text.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.REQ_TITLE_FRAGMENT_HIDDEN;

                var fragment_text_2 = truth_obj.transform.Find("Text2");
                fragment_text_2.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.REQ_TITLE_FRAGMENT_HIDDEN);
                fragment_text_2.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.REQ_TITLE_FRAGMENT_HIDDEN;

                //開ける条件がそろっていないなら選べなくする
                truth_obj.GetComponent<MyButton>().SetUnselectableFlag(true);

                // Locked labels are drawn at half gray.
                fragment_text.GetComponent<TextMeshProUGUI>().color = new Color(0.5f, 0.5f, 0.5f);
                fragment_text_2.GetComponent<TextMeshProUGUI>().color = new Color(0.5f, 0.5f, 0.5f);
            }
            else
            {
                //テキスト描画を書き換える
                var fragment_text = truth_obj.transform.Find("Text");
                fragment_text.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.ERA_TITLE_TRUTH_;
                fragment_text.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.ERA_TITLE_TRUTH_);

                var fragment_text_2 = truth_obj.transform.Find("Text2");
                fragment_text_2.GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(Label.SystemMessage.ERA_TITLE_TRUTH_);
                fragment_text_2.GetComponent<SystemMessageSetter>().message_id = Label.SystemMessage.ERA_TITLE_TRUTH_;

                //ボタンが有効であることを改めて伝える
                truth_obj.GetComponent<MyButton>().SetUnselectableFlag(false);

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
                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene(defs.START_SCENARIO_ERASMUS, -1, defs.START_TAG_ERASMUS);
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }

            if (button_obj.name == "Fragment")
            {
                //開放条件が満たされていないと押されただけで終わる
                if (!is_open_truth) return;

                NovelUtil.set_param(800, 600, "scenarioFD/");
                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("erasmus_side", -1, "");
                // This branch stops the field BGM every time and plays the click sound.
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }

            if (button_obj.name == "ToTitle")
            {
                // The coroutine loads the title scene after the black fade, while BGM stop and the
                // click sound happen at once.
                StartMenuCoroutine(ToOtherScene("TitleMenuScene"));
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }
        }

        /// <summary>
        /// Requests a black fade-in and polls isChanging each frame until it ends, then loads the
        /// scene.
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
        /// Waits 2 seconds, requests a cross fade, and waits one frame. It then applies the open
        /// layout and background, fades out over 2 seconds, and waits for that to finish.
        /// </summary>
        IEnumerator OpenPrologueCoroutine()
        {
            yield return new WaitForSeconds(2f);

            //新規開放というアニメーションを見せる
            GameObject main_ui = GameObject.Find("EndingListUI");

            // フェードイン終了
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_CROSS);
            yield return null;

            SetButtonPosition(true);
            // The background swap happens in the same frame as the relabel, so both change under
            // the cross fade.
            SwapImage(is_open_truth);

            // フェードアウト開始
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(2f);
            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
            {
                yield return null;
            }
            yield return null;
        }

        /// <summary>
        /// True once the ending flag is set, whether or not the unlock event has been shown.
        /// </summary>
        private bool is_open_truth;
        /// <summary>
        /// True only on the visit where the unlock event plays.
        /// </summary>
        private bool is_open_truth_now;

        /// <summary>
        /// Button objects cached in Start for SetButtonPosition.
        /// </summary>
        private GameObject main;
        private GameObject truth_obj;

        private GameObject ToTitle_obj;

    };
};
