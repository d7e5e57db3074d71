using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace MyApplication
{
    public class SSTitleMenu : ButtonGroup
    {
		#if true    //Constantファイルが肥大化しているので一時的にここに置かせてもらう
		const int PAGE_BUTTON_NUM = 10;
		#endif

        readonly static List<SSButtonData> ss_button_setting_all = new List<SSButtonData>{
            new SSButtonData(Label.SystemMessage.SS_01, "ss1"),
            new SSButtonData(Label.SystemMessage.SS_02, "ss2"),
            new SSButtonData(Label.SystemMessage.SS_03, "ss3"),
            new SSButtonData(Label.SystemMessage.SS_04, "ss4"),
            new SSButtonData(Label.SystemMessage.SS_05, "ss5"),
            new SSButtonData(Label.SystemMessage.SS_06, "ss6"),
            new SSButtonData(Label.SystemMessage.SS_07, "ss7"),
            new SSButtonData(Label.SystemMessage.SS_08, "ss8"),
            new SSButtonData(Label.SystemMessage.SS_09, "ss9"),
            new SSButtonData(Label.SystemMessage.SS_10_, "ss10"),
            new SSButtonData(Label.SystemMessage.SS_11_, "ss11"),
            new SSButtonData(Label.SystemMessage.SS_12_, "ss12"),
            new SSButtonData(Label.SystemMessage.SS_13_, "ss13"),
            new SSButtonData(Label.SystemMessage.SS_14_, "ss14"),
            new SSButtonData(Label.SystemMessage.SS_15_, "ss15"),
            new SSButtonData(Label.SystemMessage.SS_16_, "ss16"),
            new SSButtonData(Label.SystemMessage.SS_17_, "ss17"),
            new SSButtonData(Label.SystemMessage.SS_18_, "ss18"),
            };
        int page_index_ = 0;
        int max_page_num = 2;
        List<SSButtonData> ss_button_setting = new List<SSButtonData>();

        class SSButtonData
        {
            public Label.SystemMessage label;
            public string script_name;

            public SSButtonData(Label.SystemMessage label, string script_name)
            {
                this.label = label;
                this.script_name = script_name;
            }
        }

        public void Awake()
        {
            for (int i = 0; i < ss_button_setting_all.Count; i++)
            {
                ss_button_setting.Add(ss_button_setting_all[i]);
            }
            max_page_num = ss_button_setting.Count / PAGE_BUTTON_NUM + 1;
            UnityEngine.GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetOnChangedCallback(
                new MenuItemTab.OnChangedCallBack(
                (index) =>
                {
                    ChangePage(index);
                }
            ));
            if (ss_button_setting.Count < PAGE_BUTTON_NUM)
            {
                UnityEngine.GameObject.Find("PageTab").SetActive(false);
                UnityEngine.GameObject.Find("RButton").SetActive(false);
                UnityEngine.GameObject.Find("LButton").SetActive(false);
            }
        }


        public override void Start()
        {
            base.Start();
            Init(true);
            Activate(true);
            SingletonMonoBehaviour<LanguageDataManager>.Instance.SwapLangTexture(this.transform.Find("RootCanvas/TitleImage"));
            if (SoundManager.Instance.GetPlayingBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT) != Label.BGM.DESOLATE)
            {
                SoundManager.Instance.PlayBGM(Label.BGM.DESOLATE, SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f);
            }
            TransformExtensions.FindChildObjectRecursive(this.gameObject, "ButtonCaption").
                GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.CANCEL, SystemMessageDataManager.GetMessage(Label.SystemMessage.CAPTION_BACK));
            RefreshDisp();

            StartCoroutine(InitCoroutine());
        }

        IEnumerator InitCoroutine()
        {
            //中のリストのフォーカス指定はフレーム進行後じゃないと取れない。だから１Ｆ待機
            yield return null;

            //ゲートから戻ってきたとき、リストの中の、戻ってきたSSシナリオの項目を選択する
            int return_index = 0;
            for (int i = 0; i < ss_button_setting.Count; i++)
            {
                if (ss_button_setting[i].script_name == SingletonMonoBehaviour<TransitionManager>.Instance.novelscene_init_data_.script_name)
                {
                    return_index = i;
                    break;
                }
            }
            ChangePage(return_index / PAGE_BUTTON_NUM);
            GameObject.Find("Button" + (return_index % PAGE_BUTTON_NUM).ToString()).GetComponent<MyButton>().SetFirstSelectFlag();

            if (SingletonMonoBehaviour<UserData>.Instance.GetIsLowResolutionMode() == false)
            {
                var video_player = TransformExtensions.FindChildObjectRecursive(this.gameObject, "VideoPlayerSub").GetComponent<VideoPlayerControl>();
                video_player.PlayMovie("MOV_config_effect.mp4", true);
                while (video_player.IsDisp() == false)
                {
                    yield return null;
                }
            }

            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(2.0f);
            yield return null;
        }



        public override void Update()
        {
            base.Update();

            if (MyInput.GetButtonDown(MyInput.Label.Cancel))
            {
                StartMenuCoroutine(ExitMenuCoroutine());
            }
            else if (MyInput.GetButtonDown(MyInput.Label.L1) && max_page_num != 1)
            {
                if (page_index_ > 0)
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON, 0, 1.0f);
                    ChangePage(page_index_ - 1);
                }
                else
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON, 0, 1.0f);
                    ChangePage(max_page_num - 1);
                }
            }
            else if (MyInput.GetButtonDown(MyInput.Label.R1) && max_page_num != 1)
            {
                if (page_index_ < max_page_num - 1)
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON, 0, 1.0f);
                    ChangePage(page_index_ + 1);
                }
                else
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON, 0, 1.0f);
                    ChangePage(0);
                }
            }
        }



        public override void OnClick(SelectableInterface button)
        {
            var obj = button.GetObject();
            //選択したのがナンバリングされたボタン
            if (obj.name.IndexOf("Button") == 0)
            {
                var idx = int.Parse(obj.name.Replace("Button", ""));
                var select_index = page_index_ * PAGE_BUTTON_NUM + idx;

                StartMenuCoroutine(StartNovelScene(select_index));
            }
            //左ボタン押下時（ページ遷移）
            else if (obj.name.IndexOf("LButton") != -1)
            {
                if (page_index_ > 0)
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON, 0, 1.0f);
                    ChangePage(page_index_ - 1);
                }
                else
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON, 0, 1.0f);
                    ChangePage(max_page_num - 1);
                }
            }
            //右ボタン押下時（ページ遷移）
            else if (obj.name.IndexOf("RButton") != -1)
            {
                if (page_index_ < max_page_num - 1)
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON, 0, 1.0f);
                    ChangePage(page_index_ + 1);
                }
                else
                {
                    SoundManager.Instance.PlaySE(Label.SE.BUTTON, 0, 1.0f);
                    ChangePage(0);
                }
            }
        }


        /// <summary>
        /// NovelSceneへの遷移コルーチンだよっ
        /// </summary>
        IEnumerator StartNovelScene(int data_index)
        {
            var button_data = ss_button_setting[data_index];

            Event.NovelUtil.set_param(3840, 2160, "scenario_ss/");
            SingletonMonoBehaviour<TransitionManager>.Instance.RequestNovelScene(button_data.script_name);
            SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
            SoundManager.Instance.PlaySE(Label.SE.CLICK, 0, 1.0f);

            while (true)
            {
                yield return null;
            }
        }


        /// <summary>
        /// 他のシーンへの遷移コルーチンだよっ
        /// </summary>
        IEnumerator ToOtherScene(string scene_name)
        {
            //フェードアウト開始
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);
            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
            {
                yield return null;
            }
            yield return new WaitForSecondsRealtime(0.2f);
            TransitionManager.LoadScene(scene_name);
            yield return null;
        }




        /// <summary>
        /// 1つ前のメニュー（＝タイトルメニュー）への遷移コルーチンだよっ
        /// </summary>
        IEnumerator ExitMenuCoroutine()
        {
            //フェードアウト開始
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);

            SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT, 0.5f);
            SoundManager.Instance.StopSE(0);

            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging()) { yield return null; }
            yield return new WaitForSecondsRealtime(0.2f);
            TransitionManager.LoadScene("TitleMenuScene");
            yield return null;
        }



        /// <summary>
        /// ページ遷移はこちらで！
        /// </summary>
        void ChangePage(int page_index)
        {
            if (UnityEngine.GameObject.Find("PageTab"))
            {
                UnityEngine.GameObject.Find("PageTab").GetComponent<MenuItemTab>().SetSelectIndex(page_index);
            }
            page_index_ = page_index;
            RefreshDisp();
        }


        /// <summary>
        /// 描画処理
        /// </summary>
        void RefreshDisp()
        {
            int select_index = page_index_ * PAGE_BUTTON_NUM;
            int remain_button = ss_button_setting.Count - select_index;

            var event_system = GameObject.Find("EventSystem").GetComponent<EventSystem>();
            if (event_system.currentSelectedGameObject)
            {
                var object_name = event_system.currentSelectedGameObject.name;
                if (object_name.IndexOf("Button") == 0)
                {
                    var idx = int.Parse(object_name.Replace("Button", ""));
                    if (remain_button <= idx)
                    {
                        //選択中のボタンが空欄になる場合は、最後の有効なボタンへ選択を移す
                        var last_button = GameObject.Find("Button" + (remain_button - 1).ToString());
                        if (last_button && last_button.GetComponent<MyButton>())
                        {
                            last_button.GetComponent<MyButton>().SetSelectSEEnabled(false);
                            last_button.GetComponent<MyButton>().Select();
                            last_button.GetComponent<MyButton>().SetSelectSEEnabled(true);
                        }
                    }
                }
            }

            for (int i = 0; i < PAGE_BUTTON_NUM; i++)
            {
                int button_index = i + select_index;
                if (button_index < ss_button_setting.Count)
                {
                    var data = ss_button_setting[button_index];
                    var button_obj = UnityEngine.GameObject.Find("Button" + i.ToString());
                    button_obj.transform.Find("Text2").GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(data.label);
                    button_obj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = SystemMessageDataManager.GetMessage(data.label);
                    button_obj.GetComponent<MyButton>().enabled = true;
                    button_obj.GetComponent<MyButton>().SetUnselectableFlag(false);
                    button_obj.transform.Find("Image (1)").GetComponent<UnityEngine.UI.Image>().enabled = true;
                    button_obj.transform.Find("Image").GetComponent<UnityEngine.UI.Image>().enabled = true;
                }
                else
                {
                    var button_obj = UnityEngine.GameObject.Find("Button" + i.ToString());
                    button_obj.transform.Find("Text2").GetComponent<TextMeshProUGUI>().text = "";
                    button_obj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "";
                    button_obj.GetComponent<MyButton>().enabled = false;
                    button_obj.GetComponent<MyButton>().SetUnselectableFlag(true);
                    button_obj.transform.Find("Image (1)").GetComponent<UnityEngine.UI.Image>().enabled = false;
                    button_obj.transform.Find("Image").GetComponent<UnityEngine.UI.Image>().enabled = false;
                }
            }
        }
    }//class
}//MyApplication
