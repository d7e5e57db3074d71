using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MyApplication.Event;
using MyApplication.Label;

namespace MyApplication
{
    public class NovelSceneMain : MonoBehaviour
    {
        public class SaveDataInfo
        {
            public string datetime = "";
            public string title = "";
            public string disp_message = "";
            public int language_index = 1;
        }

        private const int MAX_BACKJUMP_STACK_NUM = 30;

        BinarySerializer binary_serializer = new BinarySerializer();

        RenderTexture page00texture;
        RenderTexture page01texture;

        TextAsset main_script;
        TextAsset macro_script;
        TextAsset macro_script2;

        string playing_script_name;
        string macro_script_name;
        string macro_script_name2;

        string init_jump_target = "";
        ResourceRequest script_resource;
        ResourceRequest macro_script_resource;
        ResourceRequest macro_script_resource2;

        bool force_skip_flag = false;
        bool reserve_auto_for_meswin_hide = false;

        int last_saved_command_index;

        bool disable_input = false;

        bool playback_ui_open = false;
        float playback_ui_close_timer = 0;

        GameObject pause_button_;

        public static bool is_quick_saving_or_loading = false;

        GameObject page00Canvas;
        GameObject page01Canvas;

        enum State
        {
            INIT,
            LOADING,
            TITLE,
            RUNNING,
            PAUSE,
            SKIP,
            BACKSKIP,
            BACKLOG,
        }
        StateMachine<State> state_machine_;

        private static readonly int SAVEDATA_VERSION_LANG_CHANGE = 1;

        public bool ForceSkipFlag
        {
            get { return force_skip_flag; }
            set { force_skip_flag = value; }
        }

        bool is_saving_ = false;
        bool is_selection_active = false;

        void OnGUI()
        {
        }

        void Start()
        {
            state_machine_ = new StateMachine<State>(this);

            EventScriptParser event_parser = GameObject.Find("EventScriptParser").GetComponent<EventScriptParser>();


            pause_button_ = GameObject.Find("PauseButton");
            var pause_button = pause_button_.GetComponent<Button>();
            pause_button.onClick.AddListener(() => { MyInput.SetButtonDown(MyInput.Label.Square); });
            SystemMessageDataManager.SetMessage(pause_button_.transform.Find("Text").gameObject, SystemMessage.MENU_PAUSE);
            SystemMessageDataManager.SetMessage(pause_button_.transform.Find("Text2").gameObject, SystemMessage.MENU_PAUSE);

            if (TransitionManager.Instance.novelscene_init_data_.savedata_index >= 0)
            {
                // Script load & init from specified point

                // open file
                string path = GetFileName(TransitionManager.Instance.novelscene_init_data_.savedata_index);
                binary_serializer.BeginLoad(path);

                // read information
                binary_serializer.Serialize(ref playing_script_name);
                binary_serializer.Serialize(ref init_jump_target);

                NovelUtil.SerializeGlobalField(binary_serializer);
            }
            else if (TransitionManager.Instance.novelscene_init_data_.is_back_load)
            {
                if (TransitionManager.Instance.back_jump_saved_flag_ && TransitionManager.Instance.back_target_stack_.Count >= 2)
                {
                    TransitionManager.BinarySerializerStack back_serializer = TransitionManager.Instance.back_target_stack_[TransitionManager.Instance.back_target_stack_.Count - 2];
                    back_serializer.BeginLoadFromMemory();

                    // read information
                    back_serializer.Serialize(ref playing_script_name);
                    back_serializer.Serialize(ref init_jump_target);

                    NovelUtil.SerializeGlobalField(back_serializer);
                }
                else
                {
                    TransitionManager.BinarySerializerStack back_serializer = TransitionManager.Instance.back_target_stack_[TransitionManager.Instance.back_target_stack_.Count - 1];
                    back_serializer.BeginLoadFromMemory();

                    // read information
                    back_serializer.Serialize(ref playing_script_name);
                    back_serializer.Serialize(ref init_jump_target);

                    NovelUtil.SerializeGlobalField(back_serializer);
                }
            }
            else if (TransitionManager.Instance.novelscene_init_data_.script_name == "" || TransitionManager.Instance.novelscene_init_data_.script_name == null)
            {
                playing_script_name = "scenario8";
            }
            else
            {
                playing_script_name = TransitionManager.Instance.novelscene_init_data_.script_name;

                // jump target request
                if (TransitionManager.Instance.novelscene_init_data_.jump_target != "")
                {
                    init_jump_target = TransitionManager.Instance.novelscene_init_data_.jump_target;
                }
            }

            if (NovelUtil.script_root_path == "scenario_ss/" && playing_script_name == "title")
            {
                disable_input = true;
            }
            else
            {
                disable_input = false;
            }

            // マクロファイル2つ分のファイル名
            macro_script_name += "macro";
            macro_script_name2 += "macros_sprites";

            Debug.Log(playing_script_name);
            Debug.Log(macro_script_name);
            Debug.Log("start_tag:" + init_jump_target);

            string path_prefix = "data/" + NovelUtil.script_root_path + NovelUtil.get_language_path();
            string macro_path_prefix = "data/scenario/ks_jp/";

            script_resource = Resources.LoadAsync<TextAsset>(path_prefix + playing_script_name);
            macro_script_resource = Resources.LoadAsync<TextAsset>(macro_path_prefix + macro_script_name);
            macro_script_resource2 = Resources.LoadAsync<TextAsset>(macro_path_prefix + macro_script_name2);

            state_machine_.Add(State.INIT, Enter_Init);
            state_machine_.Add(State.RUNNING, Enter_Running, Update_Running);
            state_machine_.Add(State.LOADING, Enter_Loading);
            state_machine_.Add(State.TITLE, Enter_Title);
            state_machine_.Add(State.PAUSE, Enter_Pause);
            state_machine_.Add(State.SKIP, Enter_Skip);
            state_machine_.Add(State.BACKSKIP, Enter_BackSkip);
            state_machine_.Add(State.BACKLOG, Enter_Backlog);
            state_machine_.SetNextState(State.INIT);

            page00Canvas = GameObject.Find("Page00Canvas");
            page01Canvas = GameObject.Find("Page01Canvas");
            ResetRenderTexture();

            GameObject.Find("AutoPlayUI").GetComponent<AutoPlayUI>().SetEventScriptParser(event_parser);
        }


        /// <summary>
        /// パラメータ確定できた瞬間に実行するので、値を退避するタイミングとしては操作できる一瞬前を意味する
        /// </summary>
        /// <param name="reserved"></param>
        public void RequestBackSave(bool reserved)
        {
            // セーブデータ作成
            TransitionManager.BinarySerializerStack bin = new TransitionManager.BinarySerializerStack();
            bin.reserved_flag = reserved; // Turn On to make this serializer's position become BackJumpTarget.
            byte[] bytes = (byte[])binary_serializer.GetBytes().Clone();
            if (bytes.Length == 0)
            {
                return;
            }
            bin.SetBytes(bytes);
            if (TransitionManager.Instance.back_target_stack_.Count == MAX_BACKJUMP_STACK_NUM)
            {
                // 先頭を削除
                TransitionManager.Instance.back_target_stack_.RemoveAt(0);
            }

            // 記憶
            TransitionManager.Instance.back_target_stack_.Add(bin);
        }

        void Update()
        {
            var event_parser = GameObject.Find("EventScriptParser").GetComponent<MyApplication.Event.EventScriptParser>();
            event_parser.SetEnterInput(false);

            state_machine_.Update();

            if (Screen.width != page00texture.width)
            {
                ResetRenderTexture();
            }


            if (playback_ui_close_timer > 0)
            {
                playback_ui_close_timer -= Time.unscaledDeltaTime;
                if (playback_ui_close_timer <= 0)
                {
                    GameObject.Find("UI_Playback_Root").GetComponent<UI_Playback>().Close();
                    playback_ui_open = false;
                }
            }
        }

        public RenderTexture GetForePageTexture()
        {
            return (GetComponent<NovelPageManager>().Is00ForePage()) ? page00texture : page01texture;
        }

        public static SaveDataInfo SerializeInfo(BinarySerializer binary_serializer)
        {
            SaveDataInfo info = new SaveDataInfo();

            if (!binary_serializer.IsLoad)
            {
                System.DateTime dt = System.DateTime.Now;
                info.datetime = dt.ToString("yyyy / MM / dd    HH : mm : ss");

                EventScriptParser event_parser = GameObject.Find("EventScriptParser").GetComponent<EventScriptParser>();
                info.title = event_parser.Title;

                CommonMesWin mes_win = GameObject.Find("MessageWindow").GetComponent<CommonMesWin>();
                info.disp_message = mes_win.get_text();

                info.language_index = UserData.Instance.LanguageIndex;
            }

            if (binary_serializer.VersionCode >= 0)
            {
                binary_serializer.Serialize(ref info.datetime);
                binary_serializer.Serialize(ref info.title);
                binary_serializer.Serialize(ref info.disp_message);
            }

            if (binary_serializer.VersionCode >= SAVEDATA_VERSION_LANG_CHANGE)
            {
                binary_serializer.Serialize(ref info.language_index);
            }

            return info;
        }

        public bool RequestSerialize(string tag_name)
        {
            if (binary_serializer.IsLoad)
            {
                return false; // ロード処理中は新規にSerialize処理は読み込みデータで上書きしてはいけない
            }

            binary_serializer.BeginSave(EventScriptSaveData.CURRENT_VERSION);

            playing_script_name = TransitionManager.Instance.novelscene_init_data_.script_name;
            binary_serializer.Serialize(ref playing_script_name);
            binary_serializer.Serialize(ref tag_name);
            NovelUtil.SerializeGlobalField(binary_serializer);

            var event_parser = GameObject.Find("EventScriptParser").GetComponent<EventScriptParser>();
            event_parser.Serialize(binary_serializer);

            return true;
        }

        public void SaveExec(int page_index, int slot_index)
        {
            is_saving_ = true;

            StartCoroutine(SaveCoroutine(page_index, slot_index));
        }

        Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
        {
            Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
            Color[] rpixels = new Color[targetWidth * targetHeight];

            float ratio = (float)source.width / targetWidth;

            for (int y_ = 0; y_ < targetHeight; y_++)
            {
                int offset_rpixel = y_ * targetWidth;
                for (int x_ = 0; x_ < targetWidth; x_++)
                {
                    rpixels[offset_rpixel + x_] = source.GetPixel((int)(x_ * ratio), (int)(y_ * ratio));
                }
            }
            result.SetPixels(rpixels, 0);
            result.Apply();
            return result;
        }

        public bool IsSaving
        {
            get { return is_saving_; }
        }

        IEnumerator SaveCoroutine(int page_index, int slot_index)
        {
            // 次のフレーム終わりまで待つ
            yield return new WaitForEndOfFrame();

            EventScriptParser event_parser = GameObject.Find("EventScriptParser").GetComponent<EventScriptParser>();

            var fore_page_texture = GetForePageTexture();
            byte[] png_bytes = null;
            Texture2D tex = new Texture2D(fore_page_texture.width, (int)(fore_page_texture.width / NovelUtil.aspect_16_9), TextureFormat.RGB24, false);
            RenderTexture.active = fore_page_texture;
            tex.ReadPixels(new Rect(0, 0, fore_page_texture.width, (int)(fore_page_texture.width / NovelUtil.aspect_16_9)), 0, 0);
            tex.Apply();
            Texture2D thumb = ScaleTexture(tex, 320, 180);
            png_bytes = thumb.EncodeToPNG();
            Destroy(thumb);
            Destroy(tex);

            BinarySerializer save_info_serializer = new BinarySerializer();

            save_info_serializer.BeginSave(SAVEDATA_VERSION_LANG_CHANGE);
            SerializeInfo(save_info_serializer);
            byte[] savedata_info_bytes = null;
            save_info_serializer.EndSave(out savedata_info_bytes);

            SaveRequestManager.RequestHandle req_handle = SaveRequestManager.Instance.RequestGameSave
            (   
                  GetImageFileName(SaveMenu.GetSaveDataIndex(page_index, slot_index)),
                  png_bytes,
                  GetFileName(SaveMenu.GetSaveDataIndex(page_index, slot_index)),
                  GetSaveDataBytes(),
                  GetInfoFileName(SaveMenu.GetSaveDataIndex(page_index, slot_index)),
                  savedata_info_bytes,
                  page_index
            );
            
            // set flags if current save is a forced save from quicksave, or from autosave
            if (page_index == SaveMenu.QUICK_PAGE_INDEX)
            {
                req_handle.is_quicksave = true;
            }
            else if (page_index == SaveMenu.AUTO_PAGE_INDEX)
            {
                req_handle.is_async_save = true;
            }

            while(!req_handle.is_finished)
            {
                yield return null;
            }

            if (!req_handle.is_failed)
            {
                UserData user_data = SingletonMonoBehaviour<UserData>.Instance;
                user_data.LastSavedIndex = SaveMenu.GetSaveDataIndex(page_index, slot_index);
                if (page_index != SaveMenu.QUICK_PAGE_INDEX && page_index != SaveMenu.AUTO_PAGE_INDEX)
                {
                    user_data.LastManualSavedIndex = SaveMenu.GetSaveDataIndex(page_index, slot_index);
                }
                user_data.SaveSystemData();
            }
            is_saving_ = false;
            yield return null;
        }

        public byte[] GetSaveDataBytes()
        {
            byte[] point_save_bytes = null;
            binary_serializer.EndSave(out point_save_bytes);

            return point_save_bytes;
        }

        IEnumerator Enter_Init()
        {
            while (true)
            {
                if (script_resource.isDone && macro_script_resource.isDone && macro_script_resource2.isDone)
                {
                    main_script = (TextAsset)script_resource.asset;
                    macro_script = (TextAsset)macro_script_resource.asset;
                    macro_script2 = (TextAsset)macro_script_resource2.asset;

                    var event_parser = GameObject.Find("EventScriptParser").GetComponent<EventScriptParser>();
                    event_parser.StartEvent(main_script, macro_script, macro_script2, init_jump_target);

                    if (TransitionManager.Instance.novelscene_init_data_.is_back_load)
                    {
                        if (TransitionManager.Instance.back_jump_saved_flag_ && TransitionManager.Instance.back_target_stack_.Count >= 2)
                        {
                            TransitionManager.BinarySerializerStack back_serializer = TransitionManager.Instance.back_target_stack_[TransitionManager.Instance.back_target_stack_.Count - 2];
                            event_parser.Serialize(back_serializer);

                            // Jumpで移動したパラメータは復帰しちゃいけないので記録から抹消
                            TransitionManager.Instance.back_target_stack_.RemoveAt(TransitionManager.Instance.back_target_stack_.Count - 1);
                            
                            if (!TransitionManager.Instance.back_target_stack_[TransitionManager.Instance.back_target_stack_.Count - 1].reserved_flag)
                            {
                                // 復帰した記録も抹消
                                TransitionManager.Instance.back_target_stack_.RemoveAt(TransitionManager.Instance.back_target_stack_.Count - 1);
                                TransitionManager.Instance.back_jump_saved_flag_ = false;
                            }
                            else
                            {
                                // リザーブ中は抹消しちゃいけないので…
                                TransitionManager.Instance.back_jump_saved_flag_ = true;
                            }
                        }
                        else
                        {
                            TransitionManager.BinarySerializerStack back_serializer = TransitionManager.Instance.back_target_stack_[TransitionManager.Instance.back_target_stack_.Count - 1];

                            event_parser.Serialize(back_serializer);

                            if (!TransitionManager.Instance.back_target_stack_[TransitionManager.Instance.back_target_stack_.Count - 1].reserved_flag)
                            {
                                // 復帰した記録も抹消
                                TransitionManager.Instance.back_target_stack_.RemoveAt(TransitionManager.Instance.back_target_stack_.Count - 1);
                                TransitionManager.Instance.back_jump_saved_flag_ = false;
                            }
                            else
                            {
                                // リザーブ中は抹消しちゃいけないので…
                                TransitionManager.Instance.back_jump_saved_flag_ = true;
                            }
                        }
                    }
                    else if (binary_serializer.IsLoad)
                    {
                        TransitionManager.Instance.back_target_stack_.Clear();
                        event_parser.Serialize(binary_serializer);
                        binary_serializer.EndLoad();
                    }
                    else
                    {
                        TransitionManager.Instance.back_target_stack_.Clear();
                    }

                    state_machine_.SetNextState(State.RUNNING);
                    break;
                }
                yield return null;
            }

            // メッセージウィンドウ表示
            var mess_layer = GameObject.Find("MessageLayerCanvas").GetComponent<TweenDispControl>();
            mess_layer.disp();

            // フェードアウト開始
            FadeManager.Instance.RequestFadeOut(0.5f);

            yield return null;
        }

        public static string GetSaveDirName()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.DoNotVerify) + "/SavedGames/SeventhLair";
        }

        public static string GetFileName(int savedata_index)
        {
            return GetSaveDirName() + "/save" + savedata_index;
        }

        public static string GetInfoFileName(int savedata_index)
        {
            return GetSaveDirName() + "/saveInfo" + savedata_index;
        }

        public static string GetImageFileName(int savedata_index)
        {
            return GetSaveDirName() + "/saveImage" + savedata_index;
        }

        IEnumerator Enter_Loading()
        {
            OnEnterPause();
            yield return CommonDialog.StartYesNoDialog(SystemMessageDataManager.GetMessage(SystemMessage.MENU_QUICKLOAD_OK));

            if (CommonDialog.GetIsYes() == false)
            {
                OnExitPause();
                GameObject.Find("UI_Playback_Root").GetComponent<UI_Playback>().TempActivate();
                state_machine_.SetNextState(State.RUNNING);
                yield return null;
                yield break;
            }

            // Wait for CommonDialog to close
            yield return new WaitForSecondsRealtime(0.5f);

            FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);
            // Waiting Fade-in complete.
            while (FadeManager.Instance.isChanging())
            {
                yield return null;
            }

            bool didLoadSave = false;

            while (SaveRequestManager.Instance.IsSaving)
            {
                yield return null;
            }
            ConsoleSaveManager.LoadLiveSavePageData(SaveMenu.QUICK_PAGE_INDEX, false);
            while (!ConsoleSaveManager.pageLoadComplete && !ConsoleSaveManager.loadCorrupt)
            {
                yield return null;
            }

            if (!ConsoleSaveManager.loadWasDataFound)
            {
                OnExitPause();
                GameObject.Find("UI_Playback_Root").GetComponent<UI_Playback>().TempActivate();
                state_machine_.SetNextState(State.RUNNING);
                FadeManager.Instance.RequestFadeOut(0.5f);
                while (FadeManager.Instance.isChanging())
                {
                    yield return null;
                }
                yield return CommonDialog.StartConfirmDialog(SystemMessageDataManager.GetMessage(SystemMessage.MENU_QUICKLOAD_NOT_FOUND), "");
                yield break;
            }

            if (ConsoleSaveManager.loadCorrupt)
            {
                FadeManager.Instance.RequestFadeOut(0.5f);
                // not using the custom save messages since data is corrupted and unusable
                yield return StartCoroutine(CommonDialog.StartConfirmDialog(SystemMessageDataManager.GetMessage(SystemMessage.MENU_QUICKLOAD_CORRUPT), ""));
                ConsoleSaveManager.EraseSaveSlot(SaveMenu.QUICK_PAGE_INDEX);
                while (!ConsoleSaveManager.fileDeletionComplete)
                {
                    yield return null;
                }
            }
            else
            {
                didLoadSave = true;
            }

            SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT, 0.5f);
            SoundManager.Instance.StopSE();

            SoundManager.Instance.PlaySE(SE.金貨の音, 0, 1, -1, false);

            if (didLoadSave == true)
            {
                // Change NovelScene.
                TransitionManager.Instance.RequestNovelScene("", SaveMenu.GetSaveDataIndex(SaveMenu.QUICK_PAGE_INDEX, UserData.Instance.LastQuickSavedIndex), "", false);
                // Waiting Fade-in complete.
                while (FadeManager.Instance.isChanging())
                {
                    yield return null;
                }
            }
            else
            {
                Resources.UnloadUnusedAssets();
                UserData.Instance.SaveSystemData();

                TransitionManager.LoadScene("TitleMenuScene");
            }
            yield return null;
        }
        
        IEnumerator Enter_Title()
        {
            SoundManager.Instance.StopBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT, 0.5f);
            SoundManager.Instance.StopSE();
            SoundManager.Instance.StopVoice();

            SoundManager.Instance.PlaySE(SE.LOCKED_DOWN_02, 0, 1, -1, false);

            FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);

            Resources.UnloadUnusedAssets();

            // Waiting Fade-in complete.
            while (FadeManager.Instance.isChanging())
            {
                yield return null;
            }

            UserData.Instance.SaveSystemData();

            TransitionManager.LoadScene("TitleMenuScene");

            yield return null;
        }


        IEnumerator Enter_Running()
        {
            yield return null;
        }

        void Update_Running()
        {
            if (is_quick_saving_or_loading)
            {
                return;
            }

            var event_parser = GameObject.Find("EventScriptParser").GetComponent<MyApplication.Event.EventScriptParser>();
            var tween_disp_control = GameObject.Find("MessageLayerCanvas").GetComponent<TweenDispControl>();
            if (tween_disp_control.is_disp() == false)
            {
                if (MyInput.GetButtonDown(MyInput.Label.Cancel) ||
                    MyInput.GetButtonDown(MyInput.Label.Submit) ||
                    Input.GetMouseButtonDown(0))
                {
                    tween_disp_control.disp();
                    if (reserve_auto_for_meswin_hide)
                    {
                        SwitchAutoMode();
                    }
                }
                return;
            }

            if (disable_input || event_parser.IsInputDisabled)
            {
                if (MyInput.GetButtonDown(MyInput.Label.Submit) ||
                    MyInput.GetButtonDown(MyInput.Label.Right) ||
                    Input.GetMouseButtonDown(0))
                {
                    event_parser.SetEnterInput(true);
                }
                pause_button_.GetComponent<TweenDispControl>().hide();
                return;
            }

            var playback_ui = GameObject.Find("UI_Playback_Root").GetComponent<UI_Playback>();
            if (ProcessPlayBackUIInput(playback_ui))
            {
                return;
            }

            if (event_parser.PlayingLoopVideo != "")
            {
                if (MyInput.GetButtonDown(MyInput.Label.Submit) ||
                    MyInput.GetButtonDown(MyInput.Label.Right) ||
                    Input.GetMouseButtonDown(0))
                {
                    event_parser.SetEnterInput(true);
                }

                if (playback_ui.IsActive())
                {
                    playback_ui.Close();
                    playback_ui_open = false;
                }

                if (MyInput.GetButtonDown(MyInput.Label.L1))
                {
                    SwitchAutoMode();
                }

                ProcessTouchInput(event_parser);

                force_skip_flag = false;

                // skipしないビデオ再生中はpause buttonは常に非表示のまま
                pause_button_.GetComponent<TweenDispControl>().hide();

                return;
            }

            if (playback_ui.IsActive())
            {
                if (MyInput.GetButtonDown(MyInput.Label.Cancel) || MyInput.GetButtonDown(MyInput.Label.Down) || Input.GetMouseButtonDown(1))
                {
                    playback_ui_open = false;
                }

                // ウィンドウ操作を後勝ちにするため片方で消える方が良く、先に手動引っ込め設定
                if (!playback_ui_open && !MouseOverChecker.IsMouseNearTop())
                {
                    playback_ui.Close();
                }
                return;
            }
            else
            {
                if (!event_parser.Selecting)
                {
                    if (MyInput.GetButtonDown(MyInput.Label.Up))
                    {
                        playback_ui_open = true;
                    }

                    if (playback_ui_open)
                    {
                        playback_ui.Open(false);
                        return;
                    }
                    else
                    {
                        if (MouseOverChecker.IsMouseNearTop())
                        {
                            playback_ui.Open(true);
                            return;
                        }
                    }
                }

                // Pause Ui, if it to displayed
                if (pause_button_)
                {
                    if (MouseOverChecker.IsMouseNearRight() && !FadeManager.Instance.isChanging())
                    {
                        pause_button_.GetComponent<TweenDispControl>().disp();
                    }
                    else
                    {
                        pause_button_.GetComponent<TweenDispControl>().hide();
                    }
                }
            }

            if (MyInput.GetButtonDown(MyInput.Label.R1))
            {
                force_skip_flag = !force_skip_flag;
            }
            else
            {
                if (MyInput.GetButtonDown(MyInput.Label.Start))
                {
                    is_quick_saving_or_loading = true;
                    StartCoroutine(NovelUtil.RequestQuickSaveAsync());
                }
                else if (MyInput.GetButtonDown(MyInput.Label.Select))
                {
                    if (UserData.Instance.LastQuickSavedIndex >= 0)
                    {
                        state_machine_.SetNextState(State.LOADING);
                    }
                }
                else if (MyInput.GetButtonDown(MyInput.Label.Square) && !event_parser.IsSkipMode && !force_skip_flag)
                {
                    SoundManager.Instance.PlaySE(SE.BELL);
                    event_parser.PauseFlag = true;
                    Time.timeScale = 0.0f;
                    state_machine_.SetNextState(State.PAUSE);
                    pause_button_.GetComponent<TweenDispControl>().hide();
                }
                else if ((MyInput.GetButtonDown(MyInput.Label.Triangle) || Input.GetAxis("Mouse ScrollWheel") > 0) && !event_parser.IsSkipMode && !force_skip_flag)
                {
                    if (MyInput.GetButtonDown(MyInput.Label.Triangle))
                    {
                        SoundManager.Instance.PlaySE(SE.CLICK);
                    }
                    event_parser.PauseFlag = true;
                    Time.timeScale = 0.0f;
                    state_machine_.SetNextState(State.BACKLOG);
                }
                else if (MyInput.GetButtonDown(MyInput.Label.L1))
                {
                    SwitchAutoMode();
                }
                else
                {
                    if (MyInput.GetButtonDown(MyInput.Label.Cancel))
                    {
                        if (force_skip_flag)
                        {
                            force_skip_flag = !force_skip_flag;
                        }
                        else
                        {
                            if (tween_disp_control.is_disp() && !event_parser.Selecting)
                            {
                                if (event_parser.IsAutoMode)
                                {
                                    SwitchAutoMode();
                                    reserve_auto_for_meswin_hide = true;
                                }
                                else
                                {
                                    reserve_auto_for_meswin_hide = false;
                                }
                                tween_disp_control.hide();
                            }
                        }
                    }
                    else if (MyInput.GetButtonDown(MyInput.Label.Submit) ||
                             MyInput.GetButtonDown(MyInput.Label.Right) || Input.GetAxis("Mouse ScrollWheel") < 0)
                    {
                        event_parser.SetEnterInput(true);
                    }
                    else if (Input.GetMouseButtonDown(0))
                    {
                        // on Pause button, don't move forward
                        var current_focusd = GameObject.Find("EventSystem").GetComponent<PS4InputModule>().CurrentFocusd();
                        if ((current_focusd && current_focusd.name != "PauseButton" && current_focusd.transform.parent && current_focusd.transform.parent.name != "PauseButton") || !current_focusd)
                        {
                            event_parser.SetEnterInput(true);
                        }
                    }
                    else
                    {
                        ProcessTouchInput(event_parser);
                    }
                }
            }
        }

        void ProcessTouchInput(EventScriptParser event_parser)
        {
            //   スマフォ操作としてタッチイベントなら、これでも動くかラゲバラ
            //   UnityのGetKeyDown にタッチイベントを割り当てる方法と、 ゲーム内のGetKeyDown に割り当てる方法とで悩みどころ

            bool flg1stTouch = false;
            bool flg2ndTouch = false;

            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch curTouch = Input.GetTouch(i);

                if (curTouch.phase == TouchPhase.Canceled ||
                    curTouch.phase == TouchPhase.Ended)
                {
                    if (flg1stTouch)
                    {
                        flg2ndTouch = true;
                    }
                    flg1stTouch = true;
                }
            }

            if (flg1stTouch)
            {
                event_parser.SetEnterInput(true);
            }
            if (flg2ndTouch)
            {
                force_skip_flag = !force_skip_flag;
            }
        }

        void SwitchAutoMode()
        {
            var event_parser = GameObject.Find("EventScriptParser").GetComponent<EventScriptParser>();
            SoundManager.Instance.PlaySE(SE.CLICK);
            event_parser.IsAutoMode = !event_parser.IsAutoMode;
            GameObject.Find("UI_Playback_Root").GetComponent<UI_Playback>().SetAutoMode(event_parser.IsAutoMode);

            // Hide Playback UI for better view
            if (event_parser.IsAutoMode && playback_ui_open)
            {
                playback_ui_close_timer = 0.5f;
            }
        }

        bool ProcessPlayBackUIInput(UI_Playback playback_ui)
        {
            var event_parser = GameObject.Find("EventScriptParser").GetComponent<EventScriptParser>();

            if ((playback_ui.IsFastButtonPressing() || force_skip_flag))
            {
                if (event_parser.CanSkip)
                {
                    if (UserData.Instance.IsAlreadyRead(event_parser.CurrentTag) || UserData.Instance.GetFlag(UserData.Flags.SKIP_DISPITE_READ_OR_NOT))
                    {
                        event_parser.IsSkipMode = true;
                        Time.timeScale = Mathf.Max(event_parser.time_scale, 10.0f);
                    }
                    else
                    {
                        event_parser.IsSkipMode = false;
                        Time.timeScale = event_parser.time_scale;
                    }
                }
                else
                {
                    event_parser.IsSkipMode = false;
                    Time.timeScale = event_parser.time_scale;
                }
            }
            else
            {
                event_parser.IsSkipMode = false;
                Time.timeScale = event_parser.time_scale;
            }

            // クリックされたボタン取得
            GameObject clicked_object = playback_ui.GetClickedObject();
            if (!clicked_object)
            {
                return false;
            }
            switch (clicked_object.name)
            {
                case "ButtonBackSkip":
                    if (TransitionManager.Instance.back_target_stack_.Count > 0)
                    {
                        state_machine_.SetNextState(State.BACKSKIP);
                    }
                    break;
                case "ButtonAutoPlay":
                    SwitchAutoMode();
                    break;
                case "ButtonSkip":
                    state_machine_.SetNextState(State.SKIP);
                    break;
                case "ButtonQuickSave":
                    {
                        playback_ui.TempDeactivate();
                        playback_ui.ClearClicked();
                        is_quick_saving_or_loading = true;
                        StartCoroutine(NovelUtil.RequestQuickSaveAsync());
                        break;
                    }
                case "ButtonQuickLoad":
                    playback_ui.TempDeactivate();
                    state_machine_.SetNextState(State.LOADING);
                    break;

                case "ButtonVoice":
                    event_parser.ReplayLastVoice();
                    break;
                default:
                    break;
            }
            return true;
        }

        IEnumerator Enter_Pause()
        {
            OnEnterPause();

            SubMenuBase pause_menu = GameObject.Find("PauseMenu").GetComponent<SubMenuBase>();

            Animator pause_menu_animator = pause_menu.GetComponent<Animator>();
            pause_menu_animator.Play("DispIn", 0);

            bool is_open_reincarnation = (UserData.Instance.GetNovelFlag("sf.scenarioFD", true) ? 0 : 0) == 1;
            if (is_open_reincarnation)
            {
                pause_menu.disp(7);
                pause_menu.settext(0, SystemMessageDataManager.GetMessage(SystemMessage.MENU_SAVE));
                pause_menu.settext(1, SystemMessageDataManager.GetMessage(SystemMessage.MENU_LOAD));
                pause_menu.settext(2, SystemMessageDataManager.GetMessage(SystemMessage.MENU_CONFIG));
                pause_menu.settext(3, SystemMessageDataManager.GetMessage(SystemMessage.MENU_VOICE_COLLECTION));
                pause_menu.settext(4, SystemMessageDataManager.GetMessage(SystemMessage.MENU_BACKLOG));
                pause_menu.settext(5, SystemMessageDataManager.GetMessage(SystemMessage.MENU_TITLE));
                pause_menu.settext(6, SystemMessageDataManager.GetMessage(SystemMessage.MENU_CLOSE));
            }
            else
            {
                pause_menu.disp(6);
                pause_menu.settext(0, SystemMessageDataManager.GetMessage(SystemMessage.MENU_SAVE));
                pause_menu.settext(1, SystemMessageDataManager.GetMessage(SystemMessage.MENU_LOAD));
                pause_menu.settext(2, SystemMessageDataManager.GetMessage(SystemMessage.MENU_CONFIG));
                pause_menu.settext(3, SystemMessageDataManager.GetMessage(SystemMessage.MENU_BACKLOG));
                pause_menu.settext(4, SystemMessageDataManager.GetMessage(SystemMessage.MENU_TITLE));
                pause_menu.settext(5, SystemMessageDataManager.GetMessage(SystemMessage.MENU_CLOSE));
            }

            yield return new WaitForSecondsRealtime(0.5f);

            while (true)
            {
                bool is_cancel = false;
                if (Input.GetKeyDown(KeyCode.P) || pause_menu.IsCanceled())
                {
                    is_cancel = true;
                }
                else if (pause_menu.IsDecided())
                {
                    int menu_voice_index = 3;
                    int menu_backlog_index = 4;
                    int menu_title_index = 5;
                    int menu_cancel_index = 6;

                    if (!is_open_reincarnation)
                    {
                        menu_voice_index = -1;
                        menu_backlog_index = 3;
                        menu_title_index = 4;
                        menu_cancel_index = 5;
                    }

                    if (pause_menu.LastSelected == 0 || pause_menu.LastSelected == 1)
                    {                        
                        // 効果音止める
                        SoundManager.Instance.StopVoice();

                        // メニューは隠す
                        pause_menu.Deactivate();

                        // Fade-out Start.
                        FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);

                        // Waiting Fade-in complete.
                        while (FadeManager.Instance.isChanging() || is_saving_)
                        {
                            yield return null;
                        }

                        // セーブメニュー
                        GameObject menu_prefab = Resources.Load<GameObject>("SaveMenu");
                        GameObject menu_obj = GameObject.Instantiate<GameObject>(menu_prefab);
                        SaveMenu save_menu = menu_obj.GetComponentInChildren<SaveMenu>();
                        if (pause_menu.LastSelected == 1)
                        {
                            save_menu.SetLoadMode();
                        }
                        while (!save_menu.IsFinished)
                        {
                            yield return null;
                        }

                        GameObject.Destroy(menu_obj);

                        // Fade-in Start.
                        FadeManager.Instance.RequestFadeOut(0.5f);
                        pause_menu.Activate();
                        pause_menu.ClearInputState();
                    }
                    else if (pause_menu.LastSelected == 2)
                    {
                        // 効果音止める
                        SoundManager.Instance.StopVoice();

                        // メニューは隠す
                        pause_menu.Deactivate();

                        // Fade-out Start.
                        FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);

                        // Waiting Fade-in complete.
                        while (FadeManager.Instance.isChanging())
                        {
                            yield return null;
                        }

                        GameObject menu_prefab = Resources.Load<GameObject>("OptionMenuRoot");
                        GameObject menu_obj = GameObject.Instantiate<GameObject>(menu_prefab);
                        OptionMenuRoot option_menu = menu_obj.GetComponentInChildren<OptionMenuRoot>();

                        option_menu.SetAdditiveModeFlag();

                        while (!option_menu.IsFinished)
                        {
                            yield return null;
                        }

                        GameObject.Destroy(menu_obj);

                        // Fade-in Start.
                        FadeManager.Instance.RequestFadeOut(0.5f);
                        pause_menu.Activate();
                        pause_menu.ClearInputState();
                    }
                    else if (pause_menu.LastSelected == menu_voice_index)
                    {
                        // メニューは隠す
                        pause_menu.Deactivate();

                        // Fade-out Start.
                        FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);

                        // Waiting Fade-in complete.
                        while (FadeManager.Instance.isChanging())
                        {
                            yield return null;
                        }

#if UNITY_EDITOR
                        SoundManager.Instance.StartGettingVoices();
#endif
                        GameObject menu_prefab = Resources.Load<GameObject>("VoiceSaveMenu");
                        GameObject menu_obj = GameObject.Instantiate<GameObject>(menu_prefab);
                        VoiceSave voice_save_menu = menu_obj.GetComponentInChildren<VoiceSave>();

                        voice_save_menu.disp();

                        while (!voice_save_menu.IsFinished)
                        {
                            yield return null;
                        }

                        // Fade-in Start.
                        FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);

                        // Waiting Fade-in complete.
                        while (FadeManager.Instance.isChanging())
                        {
                            yield return null;
                        }

                        GameObject.Destroy(menu_obj);

#if UNITY_EDITOR
                        SoundManager.Instance.StopGettingVoices();
#endif
                        // Fade-in Start.
                        FadeManager.Instance.RequestFadeOut(0.5f);
                        pause_menu.Activate();
                        pause_menu.ClearInputState();
                    }
                    else if (pause_menu.LastSelected == menu_backlog_index)
                    {
                        Time.timeScale = 0.0f;
                        pause_menu.Deactivate();
                        yield return new WaitForSecondsRealtime(0.2f);

                        BackLog backlog_menu = GameObject.Find("BackLog").GetComponent<BackLog>();
                        backlog_menu.disp();
                        TweenDispControl messageLayerCanvas = GameObject.Find("MessageLayerCanvas").GetComponent<TweenDispControl>();
                        bool disp_mess_layer = false;
                        if (messageLayerCanvas.is_disp())
                        {
                            disp_mess_layer = true;
                            messageLayerCanvas.hide();
                        }

                        yield return new WaitForSecondsRealtime(0.5f);

                        while (true)
                        {
                            bool is_close = false;
                            if (MyInput.GetButtonDown(MyInput.Label.Triangle))
                            {
                                is_close = true;
                            }
                            else if (MyInput.GetButtonDown(MyInput.Label.Cancel))
                            {
                                is_close = true;
                            }

                            if (is_close)
                            {
                                SoundManager.Instance.PlaySE(SE.CLICK);

                                // ペラペラは戻るリアクションを表現しましょ
                                backlog_menu.hide();
                                break;
                            }
                            yield return null;
                        }

                        if (disp_mess_layer)
                        {
                            messageLayerCanvas.disp();
                        }
                        // wait tween completion
                        while (backlog_menu.GetComponent<TweenDispControl>().is_moving())
                        {
                            yield return null;
                        }

                        pause_menu.Activate();
                        pause_menu.ClearInputState();
                    }
                    else if (pause_menu.LastSelected == menu_title_index)
                    {
                        state_machine_.SetNextState(State.TITLE);
                    }
                    else if (pause_menu.LastSelected == menu_cancel_index)
                    {
                        is_cancel = true;
                    }
                }

                if (is_cancel)
                {
                    state_machine_.SetNextState(State.RUNNING);
                    pause_menu_animator.Play("DispOut", 0);
                    pause_menu.hide();
                    break;
                }

                yield return null;
            }

            OnExitPause();

            // Wait for MenuShrink
            yield return new WaitForSecondsRealtime(0.5f);

            yield return null;
        }


        IEnumerator Enter_Skip()
        {

            // Fade-out Start.
            FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);

            UI_Playback playback_ui = GameObject.Find("UI_Playback_Root").GetComponent<UI_Playback>();
            playback_ui.TempDeactivate();
            // Waiting Fade-in complete.
            while (FadeManager.Instance.isChanging())
            {
                yield return null;
            }
            playback_ui.Close();


            EventScriptParser event_parser = GameObject.Find("EventScriptParser").GetComponent<EventScriptParser>();
            if (!event_parser.Selecting)
            {
                event_parser.RequestChapterSkip();

                while (event_parser.chapter_skip_flag_)
                {
                    yield return null;
                }
            }

            // Fade-in Start.
            FadeManager.Instance.RequestFadeOut(0.5f);

            // Waiting Fade-in complete.
            while (FadeManager.Instance.isChanging())
            {
                yield return null;
            }

            playback_ui.TempActivate();

            state_machine_.SetNextState(State.RUNNING);
            yield return null;
        }

        IEnumerator Enter_BackSkip()
        {
            UI_Playback playback_ui = GameObject.Find("UI_Playback_Root").GetComponent<UI_Playback>();
            playback_ui.TempDeactivate();

            // Fade-out Start.
            FadeManager.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f);

            // Waiting Fade-in complete.
            while (FadeManager.Instance.isChanging())
            {
                yield return null;
            }

            // 効果音止める
            SoundManager.Instance.StopSE();

            playback_ui.TempActivate();

            TransitionManager.Instance.RequestNovelScene("", -1, "", true);
            yield return null;
        }

        IEnumerator Enter_Backlog()
        {
            OnEnterPause();

            BackLog backlog_menu = GameObject.Find("BackLog").GetComponent<BackLog>();
            TweenDispControl messageLayerCanvas = GameObject.Find("MessageLayerCanvas").GetComponent<TweenDispControl>();
            bool disp_mess_layer = false;
            if (messageLayerCanvas.is_disp())
            {
                disp_mess_layer = true;
                messageLayerCanvas.hide();
            }

            yield return new WaitForSecondsRealtime(0.2f);

            backlog_menu.disp();

            yield return new WaitForSecondsRealtime(0.5f);

            while (true)
            {
                if (backlog_menu.is_controllable())
                {
                    bool is_close = false;
                    if (MyInput.GetButtonDown(MyInput.Label.Triangle))
                    {
                        is_close = true;
                    }
                    else if (MyInput.GetButtonDown(MyInput.Label.Cancel))
                    {
                        is_close = true;
                    }
                    else if (backlog_menu.IsScrollBottom)
                    {
                        // BackLogの現在位置がもう後ろの方が無い時、MouseWheelが下になったら、戻る。
                        if (Input.GetAxis("Mouse ScrollWheel") < 0)
                        {
                            is_close = true;
                        }
                    }


                    if (is_close)
                    {
                        if (MyInput.GetButtonDown(MyInput.Label.Triangle) ||
                            MyInput.GetButtonDown(MyInput.Label.Cancel))
                        {
                            SoundManager.Instance.PlaySE(SE.CLICK);
                        }

                        backlog_menu.hide();
                        break;
                    }
                }
                yield return null;
            }
            if (disp_mess_layer)
            {
                messageLayerCanvas.disp();
            }

            yield return null;

            yield return new WaitForSecondsRealtime(0.5f);

            {
                // ペラぺらめくられて戻るリアクションを表現しましょ
                while (backlog_menu.GetComponent<TweenDispControl>().is_moving())
                {
                    yield return null;
                }
            }

            OnExitPause();

            state_machine_.SetNextState(State.RUNNING);

            yield return null;
        }

        // ポーズ機能と効果音機能はセットでここに追記
        void OnEnterPause()
        {
            EventScriptParser event_parser = GameObject.Find("EventScriptParser").GetComponent<MyApplication.Event.EventScriptParser>();

            // ムービー処理停止
            GameObject video = GameObject.Find("Video Player");
            VideoPlayerControl video_ctl = video.GetComponent<VideoPlayerControl>();
            video_ctl.PauseMovie();

            {
                SubMenuBase selection_menu = GameObject.Find("SelectionMenu").GetComponent<SubMenuBase>();
                is_selection_active = selection_menu.IsActive();
                if (is_selection_active)
                {
                    selection_menu.Deactivate(false);
                }
            }
            {
                pause_button_.GetComponent<TweenDispControl>().hide();
            }

            Time.timeScale = 0.0f;
            event_parser.PauseFlag = true;
        }

        void OnExitPause()
        {
            EventScriptParser event_parser = GameObject.Find("EventScriptParser").GetComponent<MyApplication.Event.EventScriptParser>();

            // ムービー処理再開
            GameObject video = GameObject.Find("Video Player");
            VideoPlayerControl video_ctl = video.GetComponent<VideoPlayerControl>();
            video_ctl.ResumeMovie();

            {
                SubMenuBase selection_menu = GameObject.Find("SelectionMenu").GetComponent<SubMenuBase>();
                if (is_selection_active)
                {
                    selection_menu.Activate();
                }
            }

            Time.timeScale = 1.0f;
            event_parser.PauseFlag = false;
        }

        public void QuickSaveComplete(bool quickSaveSuccess)
        {
            is_quick_saving_or_loading = false;

            if (quickSaveSuccess)
            {
                CommonDialog.DispMessageDialog(SystemMessageDataManager.GetMessage(SystemMessage.MENU_QUICKSAVE_COMP), 0.75f);
                SoundManager.Instance.PlaySE(SE.施錠);
            }

            UI_Playback playback_ui = FindObjectOfType<UI_Playback>();
            if (playback_ui != null && playback_ui.GetComponent<TweenDispControl>().is_disp())
            {
                playback_ui.Activate(false);
            }
        }

        void ResetRenderTexture()
        {
            if (page00texture != null)
            {
                page00texture.Release();
                Destroy(page00texture);
            }
            if (page01texture != null)
            {
                page01texture.Release();
                Destroy(page01texture);
            }

            float x = NovelUtil.resolution_x;
            float y = NovelUtil.resolution_y;

            int w = Screen.width;
            int h = w * NovelUtil.resolution_y / NovelUtil.resolution_x;

            page00texture = new RenderTexture(w, h, 16, RenderTextureFormat.ARGB32);
            page01texture = new RenderTexture(w, h, 16, RenderTextureFormat.ARGB32);

            GameObject.Find("Page00Camera").GetComponent<Camera>().targetTexture = page00texture;
            GameObject.Find("Page01Camera").GetComponent<Camera>().targetTexture = page01texture;

            GameObject.Find("RawImage00").GetComponent<RectTransform>().sizeDelta = new Vector2(x, y);
            GameObject.Find("RawImage01").GetComponent<RectTransform>().sizeDelta = new Vector2(x, y);

            page00Canvas.GetComponent<CanvasScaler>().scaleFactor = w / x;
            page01Canvas.GetComponent<CanvasScaler>().scaleFactor = w / x;

            GameObject.Find("RawImage00").GetComponent<RectTransform>().anchorMin.Set(0, 0);
            GameObject.Find("RawImage00").GetComponent<RectTransform>().anchorMax.Set(0, 0);
            GameObject.Find("RawImage01").GetComponent<RectTransform>().anchorMin.Set(0, 0);
            GameObject.Find("RawImage01").GetComponent<RectTransform>().anchorMax.Set(0, 0);

            GameObject.Find("RawImage00").GetComponent<RawImage>().texture = page00texture;
            GameObject.Find("RawImage01").GetComponent<RawImage>().texture = page01texture;

            GameObject.Find("MainRenderCanvas").GetComponent<CanvasScaler>().referenceResolution = new Vector2(x, y);

            Vector3 pos = new Vector3(0f, (NovelUtil.script_root_path != "scenario_append/") ? -y / 2f : -540f, 0f);

            GameObject.Find("RawImage00").GetComponent<RectTransform>().anchoredPosition = pos;
            GameObject.Find("RawImage01").GetComponent<RectTransform>().anchoredPosition = pos;
        }
    }
}
