/*
 * Lays out the scene's message window and speaker name tag using layout data chosen by the user's
 * language and a window type. MessageWindowSetSize maps a margin value to a MesWinType and stores
 * it in the static current_type. It then applies that layout's font, sizes, positions and spacing
 * to the objects named "MessageWindow" and "SpeakerWindow" and their "Text", "Ruby" and "Image"
 * children. GetCurrentDefaultFontSize and SetFaceDispMode read current_type, so they use the type
 * from the last successful MessageWindowSetSize call, or Default before any call.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MyApplication.Event
{
    public class MessWinSetting
    {
        public enum MesWinType
        {
            Lookback = 0,
            Default = 1,
            Letter = 2,
            Full = 3,
            SS = 4
        }
        /// <summary>
        /// This is shared by all static methods, and only MessageWindowSetSize changes it.
        /// </summary>
        private static MesWinType current_type = MesWinType.Default;

        /// <summary>
        /// 現在の文字設定のデフォルトフォントサイズを返す
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentDefaultFontSize() {
            return SingletonMonoBehaviour<MesWinSettingDataManager>.Instance.GetMesWinData(
            SingletonMonoBehaviour<UserData>.Instance.LanguageIndex
            , current_type).font_size;
        }

        public static void MessageWindowSetSize(int margint = 420)
        {
            GameObject message_window = GameObject.Find("MessageWindow");
            RectTransform window_rect = message_window.GetComponent<RectTransform>();
            TextMeshProUGUI text      = message_window.transform.Find("Text").GetComponent<TextMeshProUGUI>();//mesForCalc
            RectTransform text_rect = text.GetComponent<RectTransform>();
            RectTransform ruby_text_rect = message_window.transform.Find("Ruby").GetComponent<RectTransform>();
            RectTransform image_rect = message_window.transform.Find("Image").GetComponent<Image>().GetComponent<RectTransform>();

            GameObject speaker_window = GameObject.Find("SpeakerWindow");
            TextMeshProUGUI name_tag_text = speaker_window.transform.Find("Text").GetComponent<TextMeshProUGUI>();//mesForCalc
            RectTransform name_tag_text_rect = name_tag_text.GetComponent<RectTransform>();
            RectTransform name_tag_image_rect = speaker_window.transform.Find("Image").GetComponent<Image>().GetComponent<RectTransform>();


            // The exact values are tested before the general "< 280" branch, so 70, 120 and 180
            // are never classed as Full. For example, 200 gives Full and 280 gives SS. Any value
            // above 280 not listed, such as 300, returns early with no layout change and
            // current_type unchanged.
            if (margint == 70 || margint == 120)
            {
                current_type = MesWinType.Lookback;
            }
            else if (margint == 420 || margint == 424 || margint == 395)
            {
                current_type = MesWinType.Default;
                
            }
            else if (margint == 180)
            {
                current_type = MesWinType.Letter;
            }
            else if (margint < 280)
            {
                current_type =  MesWinType.Full;
            }
            else if (margint == 280)
            {
                current_type = MesWinType.SS;
            }
            else
            {
                return;
            }

            MesWinSettingDataManager.MesWinData data = SingletonMonoBehaviour<MesWinSettingDataManager>.Instance.GetMesWinData(
                SingletonMonoBehaviour<UserData>.Instance.LanguageIndex
                , current_type);

            //フォント設定
            if (text.font.name != data.font_name)
            {
                // The font is reloaded from Resources/Font only when its name differs, which
                // avoids a Resources.Load on every resize.
                text.font = (TMP_FontAsset)Resources.Load("Font/"+ data.font_name);
            }

            //メッセージウインドウ設定
            window_rect.sizeDelta = new Vector2(data.width, data.height);
            window_rect.SetLocalPositionY(data.pos_y);

            //メッセージ設定
            text_rect.sizeDelta = new Vector2(data.text_width, data.text_height);
            text_rect.SetLocalPositionY(data.text_pos_y);
            text_rect.SetLocalPositionX(0);

            // The ruby layer gets the same Y as the main text so the two stay vertically aligned.
            // Its size and X are not touched.
            ruby_text_rect.SetLocalPositionY(data.text_pos_y);

            text.GetComponent<TextMeshProUGUI>().lineSpacing = data.line_spacing;
            text.GetComponent<TextMeshProUGUI>().characterSpacing = data.letter_spacing;
            text.GetComponent<TextMeshProUGUI>().fontSize = data.font_size;

            //キャラエントリー
            MesWinSettingDataManager.NameTagData name_tag_data = SingletonMonoBehaviour<MesWinSettingDataManager>.Instance.GetNameTagData(
                SingletonMonoBehaviour<UserData>.Instance.LanguageIndex
                , current_type);


            // When no name-tag data exists for this language and type, the speaker window keeps
            // its current settings.
            if (name_tag_data != null)
            {
                name_tag_text.GetComponent<TextMeshProUGUI>().fontSize = name_tag_data.font_size;
                name_tag_text.GetComponent<TextMeshProUGUI>().characterSpacing = name_tag_data.letter_spacing;

                if (name_tag_text.font.name != name_tag_data.font_name)
                {
                    name_tag_text.font = (TMP_FontAsset)Resources.Load("Font/" + name_tag_data.font_name);
                }

                name_tag_text_rect.SetLocalPositionY(name_tag_data.text_pos_y);
                name_tag_text_rect.sizeDelta = new Vector2(name_tag_data.text_width, 200 );

            }
            // Only the Default layout takes the face image into account. Reapplying it here keeps
            // the narrowed text area after the text rect was reset above to full width at X 0.
            if (current_type == MesWinType.Default) {
                SetFaceDispMode(GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().GetFaceImageCtrl().IsDisp());
            }

            // The background image is matched to the window after all resizing, so it follows any
            // size or position change made above.
            image_rect.sizeDelta = window_rect.sizeDelta;
            image_rect.position = window_rect.position;

        }

        /// <summary>
        /// When a face is shown, the text area loses 200 units of width and shifts 100 left,
        /// keeping its right edge in place. For example, a text_width of 1200 becomes 1000 at local
        /// X -100, and hiding the face restores 1200 at X 0. The height and Y position come from
        /// the layout data unchanged.
        /// </summary>
        public static void SetFaceDispMode( bool is_face_on ) {
            GameObject message_window = GameObject.Find("MessageWindow");
            RectTransform window_rect = message_window.GetComponent<RectTransform>();
            MesWinSettingDataManager.MesWinData data = SingletonMonoBehaviour<MesWinSettingDataManager>.Instance.GetMesWinData(
                SingletonMonoBehaviour<UserData>.Instance.LanguageIndex
                , current_type);

            RectTransform image_rect = message_window.transform.Find("Image").GetComponent<Image>().GetComponent<RectTransform>();
            RectTransform text_rect = message_window.transform.Find("Text").GetComponent<TextMeshProUGUI>().GetComponent<RectTransform>();
            text_rect.sizeDelta = new Vector2( is_face_on ? data.text_width-200: data.text_width , data.text_height);

            text_rect.SetLocalPositionX(is_face_on? -100 : 0);

            image_rect.sizeDelta = window_rect.sizeDelta;
            image_rect.position = window_rect.position;
        }

    }
}
