/*
 * Shows the scrollback log of event script text in a 14-line window, rebuilt from
 * EventScriptParser's log each time the scroll position changes, with a playback button cloned
 * beside each visible line carrying a "<V:...>" tag. Update reads arrow keys, mouse wheel,
 * scroller drags and focus from the PS4InputModule. Up and down presses either scroll by one line
 * or step the highlighted voice button, and Submit or a click replays that voice. Square hands the
 * highlighted voice to a VoiceSave menu inside a fade, and input is ignored until it ends. disp
 * must be called to open the log, since it resets scrolling and builds the first page; hide closes
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using MyApplication.Event;
using MyApplication;

namespace MyApplication
{
    public class BackLog : MonoBehaviour
    {
        /// <summary>
        /// Number of log lines scrolled back from the newest; 0 shows the latest lines at the
        /// bottom, and OnLineChanged clamps it to 0..max_scroll_.
        /// </summary>
        private int scroll_value_;
        /// <summary>
        /// Largest allowed scroll_value_, set by OnLineChanged to the total line count minus
        /// MAX_DISP_LINE, never below 0.
        /// </summary>
        private int max_scroll_;
        private float orig_y;
        private float orig_height;

        /// <summary>
        /// Rows shown at once; also sets the scroll bar proportion and the drag step size.
        /// </summary>
        private const int MAX_DISP_LINE = 14;

        /// <summary>
        /// True from the Square press until VoiceSaveCoroutine ends; Update ignores input while it
        /// is set.
        /// </summary>
        private bool voice_saving_flag = false;

        /// <summary>
        /// Stripped text of lines processed since the last voice button during a rebuild, prepended
        /// line by line; it becomes the context text of the next voice button.
        /// </summary>
        private string voice_text = "";

        /// <summary>
        /// Pairs a cloned playback button with the text and speaker handed to VoiceSave; the
        /// object's name holds the voice id that is parsed as Label.VOICE.
        /// </summary>
        private class VoiceInfo
        {
            public GameObject obj;
            public string voice_text;
            public string voice_speaker;

            public VoiceInfo(GameObject in_obj)
            {
                obj = in_obj;
            }
        }

        /// <summary>
        /// Buttons of the current page in creation order; since lines are inserted from the newest
        /// upward, index 0 is the lowest button on screen and higher indexes sit further up.
        /// </summary>
        private List<VoiceInfo> voice_buttons = new List<VoiceInfo>();
        private GameObject up_arrow;
        private GameObject down_arrow;
        private GameObject voice_button_orig;
        private GameObject last_current_focused_obj = null;
        private PS4InputModule inputModule;
        private float start_mouse_y = 0.0f;
        private int current_drag_scroll_y = 0;
        private bool is_dragging = false;
        /// <summary>
        /// Button drawn with voice_active_sprite; Submit, Square and the extra captions act on it,
        /// and it is null when no voice line is visible.
        /// </summary>
        private VoiceInfo active_voice_button = null;

        /// <summary>
        /// Voice button whose speaker is still unknown; the next line InsertLine receives fills it
        /// in.
        /// </summary>
        private VoiceInfo constructing_button = null;

        /// <summary>
        /// Net steps the highlight has moved from its default, positive meaning upward. While
        /// negative, Up moves the highlight instead of scrolling; while positive, Down does, so
        /// arrows first bring it back before the page scrolls.
        /// </summary>
        private int button_select_jump_num = 0;

        /// <summary>
        /// Becomes true only after scroll_value_ has stayed 0 for a few frames (see Update), and
        /// false on the first frame it is nonzero.
        /// </summary>
        public bool IsScrollBottom { get; private set; } 

        public Sprite voice_active_sprite;

        private void Start()
        {
            var backlog_disp = transform.Find("mask");
            var text = backlog_disp.transform.Find("LogText").GetComponent<TextMeshProUGUI>();
            orig_y = text.rectTransform.localPosition.y;
            orig_height = text.rectTransform.sizeDelta.y;
            up_arrow = transform.Find("UpArrow").gameObject;
            down_arrow = transform.Find("DownArrow").gameObject;
            voice_button_orig = backlog_disp.Find("VoicePlayBackObj").gameObject;
            // The template stays inactive; InsertLine activates each clone.
            voice_button_orig.SetActive(false);

            // Stored before SetCaption(true) so SetCaption sees no change and only the force flag
            // builds the captions; later calls rebuild only when the setting changes.
            swap_decide_button = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.SWAP_DECIDE_BUTTON_FOR_EN);

            SetCaption(true);

            text.lineSpacing = SingletonMonoBehaviour<LanguageDataManager>.Instance.GetBackLogLineSpacing();

            inputModule = GameObject.Find("EventSystem").GetComponent<PS4InputModule>();
        }

        private bool swap_decide_button;

        /// <summary>
        /// Rebuilds the captions only when forced or when the swap-decide-button setting differs
        /// from the stored value. Square (save) and Decide (playback) captions appear only while a
        /// voice button is highlighted; up/down and Cancel always appear, and Cancel's button is
        /// set to auto control.
        /// </summary>
        void SetCaption(bool force_flag = false)
        {
            bool change_flag = force_flag;
            if (swap_decide_button != SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.SWAP_DECIDE_BUTTON_FOR_EN))
            {
                swap_decide_button = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.SWAP_DECIDE_BUTTON_FOR_EN);
                change_flag = true;
            }

            if (change_flag == false)
                return;

            transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().Clear();
            transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.ARROW_UD, SystemMessageDataManager.GetMessage(Label.SystemMessage.CAPTION_LOG_UPDOWN));
            if (active_voice_button != null)
            {
                transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.SQUARE, SystemMessageDataManager.GetMessage(Label.SystemMessage.CAPTION_LOG_VOICESAVE));
                transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.DECIDE, SystemMessageDataManager.GetMessage(Label.SystemMessage.CAPTION_LOG_PLAYBACK));
            }
            transform.Find("ButtonCaption").GetComponent<ButtonCaptionUI>().AddCaption(ButtonCaptionUI.ButtonType.CANCEL, SystemMessageDataManager.GetMessage(Label.SystemMessage.CAPTION_BACK))
                .GetComponent<MyButton>().SetAutoControl();
        }

        // Update is called once per frame
        int scrollBottomDelay;
        /// <summary>
        /// Each frame updates IsScrollBottom, then, unless the save screen is pending or the panel
        /// is hidden, handles one of up, down, submit or square before focus and drag handling. The
        /// up and down branches return early whenever they do not scroll, skipping
        /// UpdateVoiceButton that frame.
        /// </summary>
        private void Update()
        {
            // Example: scroll_value_ drops from 3 to 0 with scrollBottomDelay at 1; the following
            // frames see 1, 0 and -1, so IsScrollBottom turns true on the third frame at zero.
            if (scroll_value_ == 0)
            {
                if(scrollBottomDelay < 0) IsScrollBottom = true;
                scrollBottomDelay--;
            }
            else
            {
                IsScrollBottom = false;
                scrollBottomDelay = 1;
            }

            //ボイス保存画面に遷移するときは、操作を受け付けない
            if (voice_saving_flag == true)
                return;

            if (GetComponent<TweenDispControl>().is_disp() == false)
                return;

            //前のページへ
            if (MyInput.GetButtonDownRepeat(MyInput.Label.Up) || Input.GetAxis("Mouse ScrollWheel") > 0)
            {
                // At the oldest line, or while the jump count is negative, Up moves the highlight
                // one button higher instead of scrolling.
                if (scroll_value_ >= max_scroll_ || button_select_jump_num < 0)
                {
                    if (active_voice_button != null)
                    {
                        int my_index = voice_buttons.IndexOf(active_voice_button);
                        // The last index is the topmost button, so the highlight stays there.
                        if (my_index != -1 && my_index < voice_buttons.Count - 1)
                        {
                            active_voice_button.obj.GetComponent<Image>().overrideSprite = null;
                            active_voice_button = voice_buttons[my_index + 1];
                            active_voice_button.obj.GetComponent<Image>().overrideSprite = voice_active_sprite;

                            ++button_select_jump_num;
                        }
                    }
                    return;
                }

                // Scrolls one line back; OnLineChanged rebuilds the page and resets the highlight
                // and jump count.
                ++scroll_value_;
                OnLineChanged();
            }
            //後ろのページへ
            else if (MyInput.GetButtonDownRepeat(MyInput.Label.Down) || Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                // Mirror of the Up case: at the newest line, or while the jump count is positive,
                // Down moves the highlight one button lower.
                if (scroll_value_ == 0 || button_select_jump_num > 0)
                {
                    if (active_voice_button != null)
                    {
                        int my_index = voice_buttons.IndexOf(active_voice_button);
                        if (my_index != -1 && my_index != 0)
                        {
                            active_voice_button.obj.GetComponent<Image>().overrideSprite = null;
                            active_voice_button = voice_buttons[my_index - 1];
                            active_voice_button.obj.GetComponent<Image>().overrideSprite = voice_active_sprite;

                            --button_select_jump_num;
                        }
                    }
                    return;
                }

                --scroll_value_;
                OnLineChanged();
            }
            //ボイス再生
            else if (MyInput.GetButtonDown(MyInput.Label.Submit))
            {
                if (active_voice_button != null)
                {
                    SoundManager.Instance.StopVoice();
                    // InsertLine set the object's name to the voice id text.
                    SoundManager.Instance.PlayVoice((Label.VOICE)int.Parse(active_voice_button.obj.name));
                }
            }
            //ボイスセーブ
            else if (MyInput.GetButtonDown(MyInput.Label.Square))
            {
                if (active_voice_button != null)
                {
                    StartCoroutine(VoiceSaveCoroutine());
                    voice_saving_flag = true;
                }
            }
            
            //矢印ボタンなのか死ぬほど回りくどく判定してる
            UpdateVoiceButton();
        }

        /// <summary>
        /// Syncs the highlight with the input module's focused object, replays the voice when the
        /// highlighted button is clicked, and turns vertical mouse drags that start on the Scroller
        /// into line scrolls.
        /// </summary>
        void UpdateVoiceButton()
        {
            foreach(var button in voice_buttons)
            {
                if (inputModule.CurrentFocusd() == button.obj)
                {
                    // Reacts only on the frame focus arrives at a different button, so keeping
                    // focus does not repeat the sound. The jump count grows by the index distance,
                    // e.g. focus moving from index 1 to 4 adds 3.
                    if (last_current_focused_obj != inputModule.CurrentFocusd() && active_voice_button != button)
                    {
                        SoundManager.Instance.PlaySE(Label.SE.BUTTON);
                        button_select_jump_num += voice_buttons.IndexOf(button) - voice_buttons.IndexOf(active_voice_button);
                        active_voice_button.obj.GetComponent<Image>().overrideSprite = null;
                        active_voice_button = button;
                        active_voice_button.obj.GetComponent<Image>().overrideSprite = voice_active_sprite;
                    }

                    //なんか詰まった感じがするのでちゃんとドラッグできるようにする

                    if (Input.GetMouseButtonDown(0) && active_voice_button != null && active_voice_button.obj == inputModule.CurrentFocusd())
                    {
                        SoundManager.Instance.StopVoice();
                        SoundManager.Instance.PlayVoice((Label.VOICE)int.Parse(active_voice_button.obj.name));
                    }
                }
            }

            // Kept for next frame's focus-change check.
            last_current_focused_obj = inputModule.CurrentFocusd();

            // A press on the scroll bar starts a drag measured from this mouse height.
            if(inputModule.CurrentFocusd() && inputModule.CurrentFocusd().name == "Scroller")
            {
                if(Input.GetMouseButtonDown(0))
                {
                    start_mouse_y = Input.mousePosition.y;
                    current_drag_scroll_y = 0;
                    is_dragging = true;
                }
            }

            if (is_dragging)
            {
                if (Input.GetMouseButton(0))
                {
                    var sizeDelta = transform.Find("Scroller").GetComponent<RectTransform>().sizeDelta;

                    // Scales pointer movement to a 1920-wide reference, e.g. 50 px on a 960-wide
                    // screen counts as 100.
                    float px_offset = (Input.mousePosition.y - start_mouse_y) * (1920.0f / Screen.width);

                    float one_box_offset = sizeDelta.y / MAX_DISP_LINE;
                    // Scrolls one line per half row slot: a 560-high bar gives 40 per slot, so a
                    // 100-unit upward drag yields 100 / 40 * 2 = 5 lines toward older text.
                    int scroll_cmd = (int)(px_offset / one_box_offset * (1.0f / 0.5f));

                    if (current_drag_scroll_y != scroll_cmd)
                    {
                        // Applies only the change since the last applied command, so a held drag
                        // does not re-add the whole offset each frame.
                        scroll_value_ += scroll_cmd - current_drag_scroll_y;
                        OnLineChanged();

                        current_drag_scroll_y = scroll_cmd;
                    }


                }
                else
                {
                    is_dragging = false;
                }
            }
        }

        /// <summary>
        /// Walks the highlight down to index 0, the lowest visible button, lowering the jump count
        /// once per step. disp calls it after a rebuild, so the log opens on the newest voice with
        /// a negative count and Up presses climb the buttons before scrolling.
        /// </summary>
        void SetActiveVoiceButtonFirst()
        {
            if(active_voice_button != null)
            {
                while (true)
                {
                    if (active_voice_button == null)
                        break;
                    int my_index = voice_buttons.IndexOf(active_voice_button);
                    if (my_index == -1 || my_index <= 0)
                        break;

                    active_voice_button.obj.GetComponent<Image>().overrideSprite = null;
                    active_voice_button = voice_buttons[my_index - 1];
                    active_voice_button.obj.GetComponent<Image>().overrideSprite = voice_active_sprite;
                    --button_select_jump_num;
                }
            }
        }

        /// <summary>
        /// Fades to black, opens the VoiceSaveMenu prefab for the highlighted voice, waits until it
        /// reports finished, fades to black again, destroys the menu, requests the fade out and
        /// clears voice_saving_flag so Update accepts input again. Each wait polls once per frame.
        /// </summary>
        IEnumerator VoiceSaveCoroutine()
        {
            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK,0.5f);

            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
            {
                yield return null;
            }

            var voice_menu_orig = Resources.Load<GameObject>("VoiceSaveMenu");
            var voice_menu_obj = Instantiate(voice_menu_orig);
            var voice_save_menu = voice_menu_obj.GetComponentInChildren<VoiceSave>();

            //セットアップ
            voice_save_menu.SetSaveMode(active_voice_button.voice_text, active_voice_button.voice_speaker, (Label.VOICE)int.Parse(active_voice_button.obj.name));

            voice_save_menu.disp();

            while (voice_save_menu.IsFinished == false)
            {
                yield return null;
            }

            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn(FadeManager.FadeTypeEnum.FADE_BLACK,0.5f);

            //fadeの表示を待つ
            while (SingletonMonoBehaviour<FadeManager>.Instance.isChanging())
            {
                yield return null;
            }

            //後片付け
            Destroy(voice_menu_obj);
            // The menu is destroyed one frame before the fade out is requested.
            yield return null;


            SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut(0.5f);
            voice_saving_flag = false;

            yield return null;
        }

        /// <summary>
        /// Rebuilds the page from EventScriptParser's log: clamps the scroll, updates the arrows,
        /// destroys and recreates all voice buttons, assembles the visible text and resizes the
        /// scroll bar. The jump count is reset and the highlight ends on the button InsertLine
        /// chose as nearest its target row.
        /// </summary>
        void OnLineChanged()
        {
            // Uses the limit from the previous rebuild; max_scroll_ is recomputed below once lines
            // are counted.
            scroll_value_ = Mathf.Clamp(scroll_value_, 0, max_scroll_);

            // The down arrow hides at the newest line and the up arrow at the oldest.
            if (scroll_value_ == 0)
                down_arrow.GetComponent<Image>().enabled = false;
            else
                down_arrow.GetComponent<Image>().enabled = true;

            if (scroll_value_ == max_scroll_)
                up_arrow.GetComponent<Image>().enabled = false;
            else
                up_arrow.GetComponent<Image>().enabled = true;


            foreach (var voice in voice_buttons)
            {
                Destroy(voice.obj);
            }
            voice_buttons.Clear();

            // Remembered so captions are forced to rebuild when the page gains or loses a
            // highlight, since the Square and Decide captions depend on one.
            bool before_active_button_exists = active_voice_button != null;
            active_voice_button = null;
            button_select_jump_num = 0;

            var backlog_disp = transform.Find("mask");
            var text = backlog_disp.transform.Find("LogText").GetComponent<TextMeshProUGUI>();
            var log_text = GameObject.Find("EventScriptParser").GetComponent<EventScriptParser>().GetLogText();
            string disp_text = "";
            int line_count = 0;
            int disp_line_count = 0;
            // Larger than any row distance, so the first voice button always becomes a candidate.
            int min_line_dist = 1000;
            // Walks entries from newest to oldest; InsertLine prepends each shown line, so the
            // newest ends up at the bottom.
            for (int log_index = log_text.Count - 1; log_index >= 0; log_index--)
            {
                var split_texts = log_text[log_index].Split('\n');
                foreach (var new_line_org in split_texts)
                {
                    InsertLine(ref disp_text, ref line_count, ref disp_line_count, ref min_line_dist, new_line_org, log_text.Count);
                }
            }

            if(active_voice_button != null)
            {
                active_voice_button.obj.GetComponent<Image>().overrideSprite = voice_active_sprite;
            }

            if (before_active_button_exists != (active_voice_button != null))
            {
                SetCaption(true);

            }
            else
            {
                SetCaption();

            }

            // Example: 30 lines in total allow 16 lines of scroll; 10 lines allow none.
            max_scroll_ = Mathf.Max(0, line_count - MAX_DISP_LINE);

            text.text = "";
            var lines = disp_text.Split('\n');
            bool isLastItalic = false;
            foreach (var line in lines)
            {
                // Tracks whether the last line with an italic tag leaves it open; if so a closing
                // tag is appended after the whole text.
                int italic_start = line.LastIndexOf("<I>");
                int italic_end = line.LastIndexOf("</I>");

                if (italic_start > italic_end)
                    isLastItalic = true;
                else if (italic_end >= 0)
                    isLastItalic = false;

                text.text += line + "\n";
            }
            if (isLastItalic)
                text.text += "</I>";

            //リセットでイタリックが最初できれてなかったら強制差し込み
            int start = disp_text.IndexOf("<I>");
            int end = disp_text.IndexOf("</I>");
            // Example: a top visible line "text</I>" with no "<I>" before it gets "<I>" added at
            // the very start.
            if (end >= 0 && (start == -1 || start > end))
            {
                text.text = "<I>" + text.text;
            }

            UpdateScrollBar(line_count, scroll_value_);
            // Clears per-rebuild state so the next rebuild starts with no context text or pending
            // speaker.
            voice_text = "";
            constructing_button = null;
        }

        /// <summary>
        /// Sizes the bar to the visible share of all lines inside a 1600-unit track centred at y
        /// -56, with scroll 0 at the bottom. Example: 56 lines scrolled 21 give a 400-high bar
        /// (14/56) and scroll_rate 21/42 = 0.5, which at scale 1 lands midway between -656 and 544,
        /// at -56.
        /// </summary>
        void UpdateScrollBar(int total_size, int scroll_size)
        {
            var scroll_transform = transform.Find("Scroller");

            float bar_rate = 1.0f;
            float scroll_rate = 0.0f;
            // With 14 lines or fewer the bar fills the track and sits at -56.
            if (total_size > MAX_DISP_LINE)
            {
                bar_rate = (float)(MAX_DISP_LINE) / total_size;
                scroll_rate = (float)scroll_size / (total_size - MAX_DISP_LINE);
            }

            var scroll_size_delta = scroll_transform.GetComponent<RectTransform>().sizeDelta;
            float full_bar_height = 1600.0f;
            scroll_size_delta.y = bar_rate * full_bar_height;

            float min_y_pos = -56 - (full_bar_height - scroll_size_delta.y) / 2 * scroll_transform.GetComponent<RectTransform>().localScale.y;
            float max_y_pos = -56 + (full_bar_height - scroll_size_delta.y) / 2 * scroll_transform.GetComponent<RectTransform>().localScale.y;

            scroll_transform.GetComponent<RectTransform>().sizeDelta = scroll_size_delta;

            var pos = scroll_transform.GetComponent<RectTransform>().anchoredPosition;
            //scroll_rate = 0で下.scroll_rateが大きいほど上に行くのでこれでOKのはず
            pos.Set(scroll_transform.GetComponent<RectTransform>().anchoredPosition.x, Mathf.Lerp(min_y_pos, max_y_pos, scroll_rate));
            scroll_transform.GetComponent<RectTransform>().anchoredPosition = pos;
        }
        /// <summary>
        /// Handles one log line during a rebuild. Every line adds to line_count; only lines from
        /// scroll_value_ onward, up to MAX_DISP_LINE of them, are prepended to disp_text, and
        /// visible lines with a "&lt;V:" tag get a positioned voice button.
        /// </summary>
        void InsertLine(ref string disp_text, ref int line_count, ref int disp_line_count, ref int min_line_dist, string new_line, int total_line_num)
        {
            //直前行が選択行だったらキャラ名がとれていないはずなので取得しておく
            //日本語版だと選択肢より先に表示されるのでまずはこっち
            if (constructing_button != null)
            {
                // Runs before the visibility check, so a speaker line just outside the window
                // still fills in the name.
                constructing_button.voice_speaker = Regex.Replace(new_line, "<.*?>", "");
                constructing_button = null;
            }

            if (line_count >= scroll_value_ && disp_line_count < MAX_DISP_LINE)
            {
                //音声がある場合
                int v_start_index = new_line.IndexOf("<V:");
                if (v_start_index != -1)
                {
                    // The text between "<V:" and the next '>' is the voice id, later parsed as an
                    // integer.
                    string voice_name = new_line.Substring(v_start_index + 3, new_line.IndexOf('>', v_start_index) - (v_start_index + 3));

                    voice_buttons.Add(new VoiceInfo(GameObject.Instantiate(voice_button_orig)));
                    var button = voice_buttons[voice_buttons.Count - 1];
                    button.obj.SetActive(true);
                    // Clones take the template's parent, position and scale so they sit beside the
                    // log text.
                    button.obj.transform.parent = voice_button_orig.transform.parent;
                    button.obj.transform.localPosition = voice_button_orig.transform.localPosition;
                    button.obj.transform.localScale = voice_button_orig.transform.localScale;

                    var anchored_pos = button.obj.GetComponent<RectTransform>().anchoredPosition;
                    // Example: the bottom visible row (disp_line_count 0) with 20 log entries
                    // gives offset 13, so y = 340 - 13 * line height; with 10 entries the offset
                    // drops to 9.
                    int offset = MAX_DISP_LINE - disp_line_count - 1 - Mathf.Max(0, MAX_DISP_LINE - total_line_num); //これだと3行までしかログがない場合にずれる
                    
                    float one_line_height = SingletonMonoBehaviour<LanguageDataManager>.Instance.GetBackLogOneLineHeight();
                    anchored_pos.y = 340 - offset * one_line_height;
                    button.obj.GetComponent<RectTransform>().anchoredPosition = anchored_pos;
                    button.obj.name = voice_name;

                    //なるべく下から探して下から6行目にある奴をデフォルトにする
                    int dist_from_6th = Mathf.Abs(6 + 1 - disp_line_count);
                    if (min_line_dist > dist_from_6th)
                    {
                        min_line_dist = dist_from_6th;
                        active_voice_button = button;
                    }

                    // The tag is removed from the shown line; the button text is this line
                    // followed by the collected context lines.
                    new_line = new_line.Replace("<V:" + voice_name + ">", "");
                    button.voice_text = Regex.Replace(new_line, "<.*?>", "") + "\n" + voice_text;
                    button.voice_speaker = "";
                    voice_text = "";
                    // The next line processed supplies this button's speaker.
                    constructing_button = button;
                }

                // Every angle-bracket tag is counted, and one "</color>" per tag, with at least
                // one, is appended before the line is prepended.
                int color_tag_total_num = Regex.Matches(new_line, "<.*?>").Count;

                //空文字列の場合は追加しない。「音声ボタンだけの行」の場合はボタンの一行上を取得してほしいので、voice_textも空に戻す
                string new_line_for_empty = Regex.Replace(new_line, "<.*?>", "");
                if (new_line_for_empty != "")
                {
                    string color_tag_exit = "</color>";
                    for (int i = 1; i < color_tag_total_num; ++i)
                    {
                        color_tag_exit += "</color>";
                    }

                    disp_text = new_line + color_tag_exit + "\n" + disp_text;

                    // Keeps the context short: once it holds more than two line breaks it
                    // restarts, so three stored lines are dropped before a fourth is added.
                    if (CountKeyWord(voice_text, '\n') > 2)
                        voice_text = "";
                    voice_text = Regex.Replace(new_line, "<.*?>", "") + "\n" + voice_text;
                }
                else
                {
                    voice_text = "";
                    // A line that is only tags still takes a row, keeping row numbers and button
                    // positions aligned.
                    disp_text = "\n" + disp_text;
                }
                disp_line_count++;
            }
            line_count++;
        }

        /// <summary>
        /// Counts occurrences by how much the string shrinks when they are removed, e.g. "a\nb\n"
        /// with '\n' gives 2.
        /// </summary>
        static int CountKeyWord(string str, char ch)
        {
            return str.Length - str.Replace(ch.ToString(), "").Length;
        }

        /// <summary>
        /// Opens the log at the newest line: shows the panel, resets scroll and jump count,
        /// rebuilds the page, moves the highlight to the lowest voice button and re-enables
        /// interaction and raycasts.
        /// </summary>
        public void disp()
        {
            SetCaption();

            GetComponent<TweenDispControl>().disp();

            scroll_value_ = 0;

            button_select_jump_num = 0;

            OnLineChanged();
            SetActiveVoiceButtonFirst();
            GetComponent<CanvasGroup>().interactable = true;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        /// <summary>
        /// Hides the panel and stops it from taking clicks or interaction.
        /// </summary>
        public void hide()
        {
            GetComponent<TweenDispControl>().hide();
            GetComponent<CanvasGroup>().interactable = false;
            GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        /// <summary>
        /// False from the Square press until VoiceSaveCoroutine finishes.
        /// </summary>
        internal bool is_controllable()
        {
            return voice_saving_flag == false;
        }
    }
}
