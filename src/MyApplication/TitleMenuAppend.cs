/*
 * Runs a title menu with two buttons: one starts the append scenario, the other returns to the
 * title scene. Start calls Init and Activate and requests the fade out. It then reads the append
 * ending flag, which picks the BGM and the background. ToOtherScene fades to black and loads the
 * named scene once the fade stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MyApplication.Event;

namespace MyApplication
{
    public class TitleMenuAppend : ButtonGroup
    {

        public override void Start()
        {
            base.Start();

            // 初期化
            Init(true);
            Activate(true);

            // フェードイン終了
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut();
            // BGM
            is_cleared = SingletonMonoBehaviour<UserData>.Instance.GetNovelFlag("sf.appendEND", true);
            // When the flag is set, system data is saved before the BGM starts.
            if (is_cleared)
            {
                SingletonMonoBehaviour<UserData>.Instance.SaveSystemData();
                SoundManager.Instance.PlayBGM(Label.BGM.TWILIGHT, SoundManager.BGM_LAYER.FIELD_DEFAULT);
            }
            else
            {
                SoundManager.Instance.PlayBGM(Label.BGM.TWILIGHT_INST, SoundManager.BGM_LAYER.FIELD_DEFAULT);
            }
            SwapImage(is_cleared);
        }

        //グッドエンド到達済みなら背景を差し替える
        private void SwapImage(bool is_cleared)
        {
            // When true, it takes sprite_list[0] from the SpriteHolder on MainBGImage. When false,
            // the scene's sprite stays.
            if (is_cleared)
            {
                GameObject.Find("MainBGImage").GetComponent<Image>().sprite = GameObject.Find("MainBGImage").GetComponent<SpriteHolder>().sprite_list[0];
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
                // This uses a different set_param than the other title menus: 960, 544 and
                // "scenario_append/".
                NovelUtil.set_param(960, 544, "scenario_append/");
                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene("append_00", -1, "");
                // Two requests are made in a row: "append_00" with no tag first, then the append
                // start scenario with its start tag.
                SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene(defs.START_SCENARIO_APPEND, -1, defs.START_TAG_APPEND);
                SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
                SoundManager.Instance.PlaySE(Label.SE.CLICK);
            }
            

            if (button_obj.name == "ToTitle")
            {
                // The coroutine loads the title scene only after the black fade, while BGM stop
                // and the click sound happen at once.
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
        /// Set from the append ending flag in Start and read only there.
        /// </summary>
        bool is_cleared;

    };
};
