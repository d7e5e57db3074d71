/*
 * Loads per-language settings from the "LanguageData" CSV at startup and serves them for the
 * language the user has selected. Each data row becomes one LanguageData entry whose list position
 * is the language index, so UserData.LanguageIndex and the lang_index arguments index straight
 * into that list. It also swaps a UI Image to a language-specific sprite loaded from Resources and
 * resizes the image to fit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MyApplication
{

    public class LanguageDataManager : SingletonMonoBehaviour<LanguageDataManager>
    {

        public TextAsset[] csv_files;
        private Dictionary<string, CsvParser> csv_array
            = new Dictionary<string, CsvParser>();

        /// <summary>
        /// Entry i holds row i + 1 of the sheet, because row 0 is skipped as a header.
        /// </summary>
        private List<LanguageData> lang_data_list = new List<LanguageData>();

        private class LanguageData
        {
            public string name;

            public string language_tag;

            public string movie_dir_name;

            public float ruby_font_size;
            public float ruby_y_offset;
            public float backlog_line_spacing;
            public float backlog_oneline_height;
        }


        protected override void Awake()
        {
            base.Awake();

            foreach (TextAsset csv_file in csv_files)
            {
                csv_array.Add(csv_file.name, new CsvParser(csv_file));
            }

            lang_data_list.Clear();

            // The columns are, in order: name, language tag, movie folder, ruby font size, ruby y
            // offset, backlog line spacing and backlog single-line height. Numbers are parsed with
            // the invariant culture, so they need a dot as the decimal separator whatever the
            // system locale.
            for (int row = 1; row < csv_array["LanguageData"].getRowNum(); ++row)
            {
                LanguageData lang_data = new LanguageData();

                int col = 0;
                lang_data.name = csv_array["LanguageData"].getValue(row, col++);
                lang_data.language_tag = csv_array["LanguageData"].getValue(row, col++);
                lang_data.movie_dir_name = csv_array["LanguageData"].getValue(row, col++);
                lang_data.ruby_font_size = float.Parse(csv_array["LanguageData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                lang_data.ruby_y_offset = float.Parse(csv_array["LanguageData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                lang_data.backlog_line_spacing = float.Parse(csv_array["LanguageData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                lang_data.backlog_oneline_height = float.Parse(csv_array["LanguageData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);

                lang_data_list.Add(lang_data);

            }
        }

        /// <summary>
        /// Like the other getters without an index argument, this throws if the user's language
        /// index is outside the loaded rows.
        /// </summary>
        internal string GetMoviePath()
        {
            return lang_data_list[SingletonMonoBehaviour<UserData>.Instance.LanguageIndex].movie_dir_name;
        }


        /// <summary>
        /// Looks for a sprite with the same name under the current language's "menutex_&lt;tag&gt;"
        /// Resources folder and shows it as an override. If none exists, it clears the override and
        /// sizes from the base sprite. The width is then set to keep the sprite's aspect ratio at
        /// the current height, and the position is shifted so the left edge stays where it was.
        /// Example: x 0, width 200 and scale 1 give a left edge of -100; a 300 by 100 sprite at
        /// height 50 gets width 150, so x becomes -100 + 75 = -25.
        /// </summary>
        internal void SwapLangTexture(Transform transform)
        {
            Image img = transform.GetComponent<Image>();
            Sprite sprite = img.sprite;

            Sprite lang_sprite = Resources.Load<Sprite>("menutex_" + GetLanguageTag(SingletonMonoBehaviour<UserData>.Instance.LanguageIndex) + "/" + sprite.name);

            // Unity's implicit bool conversion on the loaded object is false when Resources.Load
            // found nothing.
            if (lang_sprite)
            {
                img.overrideSprite = lang_sprite;
            }
            else
            {
                img.overrideSprite = null;
                lang_sprite = img.sprite;
            }


            Vector3 position = img.rectTransform.localPosition;
            // The left edge is computed as the center minus half the scaled width, and is taken
            // before the width changes.
            float left_x = position.x - img.rectTransform.sizeDelta.x / 2f * img.rectTransform.localScale.x;

            Vector2 size = img.rectTransform.sizeDelta;
            size.x = (size.y * lang_sprite.rect.width / lang_sprite.rect.height);
            img.rectTransform.sizeDelta = size;

            position.x = left_x + img.rectTransform.sizeDelta.x / 2f * img.rectTransform.localScale.x;
            img.rectTransform.localPosition = position;
        }

        internal int GetLanguageNum()
        {
            return lang_data_list.Count;
        }

        /// <summary>
        /// Logs the tag on every call.
        /// </summary>
        internal string GetLanguageTag(int lang_index)
        {
            Debug.Log("lang_tag : " + lang_data_list[lang_index].language_tag);
            return lang_data_list[lang_index].language_tag;
        }

        internal string GetLanguageName(int lang_index)
        {
            return lang_data_list[lang_index].name;
        }

        internal float GetRubyFontSize()
        {
            return lang_data_list[SingletonMonoBehaviour<UserData>.Instance.LanguageIndex].ruby_font_size;
        }

        internal float GetRubyYOffset()
        {
            return lang_data_list[SingletonMonoBehaviour<UserData>.Instance.LanguageIndex].ruby_y_offset;
        }

        internal float GetBackLogLineSpacing()
        {
            return lang_data_list[SingletonMonoBehaviour<UserData>.Instance.LanguageIndex].backlog_line_spacing;
        }

        internal float GetBackLogOneLineHeight()
        {
            return lang_data_list[SingletonMonoBehaviour<UserData>.Instance.LanguageIndex].backlog_oneline_height;
        }
    }
}
