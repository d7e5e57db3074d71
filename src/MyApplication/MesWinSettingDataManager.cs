/*
 * Loads message-window and name-tag layout and font settings from two CSV sheets at startup and
 * serves them per language and window type. Each sheet row is stored in a two-level dictionary,
 * keyed first by the integer language id in column 0 and then by the window type string in column
 * 1. Lookups turn a MesWinType value into its enum name, so the type column must spell the enum
 * members exactly for a row to be found.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyApplication
{

    public class MesWinSettingDataManager : SingletonMonoBehaviour<MesWinSettingDataManager>
    {

        public TextAsset[] csv_files;
        private Dictionary<string, CsvParser> csv_array
            = new Dictionary<string, CsvParser>();

        /// <summary>
        /// The outer key is the language id and the inner key is the window type name.
        /// </summary>
        private Dictionary<int, Dictionary<string, MesWinData>> mes_win_data =
            new Dictionary<int, Dictionary<string, MesWinData>>();

        private Dictionary<int, Dictionary<string, NameTagData>> nametag_data =
            new Dictionary<int, Dictionary<string, NameTagData>>();


        public class MesWinData{
            public float width;
            public float height;
            public float text_width; 
            public float text_height; 
            public float pos_y;
            public float text_pos_y;
            public float line_spacing;
            public float letter_spacing;
            public string font_name;
            public int font_size;
        }

        public class NameTagData
        {
            public float text_width;
            public float text_pos_y;
            public float letter_spacing;
            public string font_name;
            public int font_size;
        }


        protected override void Awake()
        {
            base.Awake();

            foreach (TextAsset csv_file in csv_files)
            {
                csv_array.Add(csv_file.name, new CsvParser(csv_file));
            }


            mes_win_data.Clear();
            // Row 0 is skipped as a header. After id and type, the columns are width, height, text
            // width, text height, window y, text y, line spacing, letter spacing, font size and
            // font name, in that order, so font size comes before font name.
            for (int row = 1; row < csv_array["MesWinFontData"].getRowNum(); ++row)
            {
                int col = 0;

                int    lang_id     = int.Parse(csv_array["MesWinFontData"].getValue(row, col++));
                string mes_win_type = csv_array["MesWinFontData"].getValue(row, col++);

                MesWinData new_mes_win_data = new MesWinData();

                // The invariant culture means decimals need a dot regardless of locale.
                new_mes_win_data.width = float.Parse(csv_array["MesWinFontData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                new_mes_win_data.height = float.Parse(csv_array["MesWinFontData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                new_mes_win_data.text_width = float.Parse(csv_array["MesWinFontData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                new_mes_win_data.text_height = float.Parse(csv_array["MesWinFontData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                new_mes_win_data.pos_y = float.Parse(csv_array["MesWinFontData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                new_mes_win_data.text_pos_y = float.Parse(csv_array["MesWinFontData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                new_mes_win_data.line_spacing = float.Parse(csv_array["MesWinFontData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                new_mes_win_data.letter_spacing = float.Parse(csv_array["MesWinFontData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                new_mes_win_data.font_size = int.Parse(csv_array["MesWinFontData"].getValue(row, col++));
                new_mes_win_data.font_name = csv_array["MesWinFontData"].getValue(row, col++);

                // The inner dictionary is created on the first row seen for a language id.
                if (!mes_win_data.ContainsKey(lang_id))
                {
                    mes_win_data[lang_id] = new Dictionary<string, MesWinData>();
                }

                // Indexer assignment, so a later row with the same language and type replaces an
                // earlier one instead of throwing.
                mes_win_data[lang_id][mes_win_type] = new_mes_win_data;
            }

            nametag_data.Clear();
            // Same layout as the window sheet with fewer columns: text width, text y, letter
            // spacing, font size and font name.
            for (int row = 1; row < csv_array["NameTagFontData"].getRowNum(); ++row)
            {
                int col = 0;

                int lang_id = int.Parse(csv_array["NameTagFontData"].getValue(row, col++));
                string nametag_type =    csv_array["NameTagFontData"].getValue(row, col++);

                NameTagData new_nametag_data = new NameTagData();

                new_nametag_data.text_width = float.Parse(csv_array["NameTagFontData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                new_nametag_data.text_pos_y = float.Parse(csv_array["NameTagFontData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                new_nametag_data.letter_spacing = float.Parse(csv_array["NameTagFontData"].getValue(row, col++), System.Globalization.CultureInfo.InvariantCulture);
                new_nametag_data.font_size = int.Parse(csv_array["NameTagFontData"].getValue(row, col++));
                new_nametag_data.font_name = csv_array["NameTagFontData"].getValue(row, col++);

                if(!nametag_data.ContainsKey(lang_id)){
                    nametag_data[lang_id] = new Dictionary<string, NameTagData>();
                }

                nametag_data[lang_id][nametag_type] = new_nametag_data;
            }

        }

        /// <summary>
        /// Returns null for a window type with no row in that language, but throws
        /// KeyNotFoundException when the language id itself has no rows.
        /// </summary>
        public NameTagData GetNameTagData(int lang_index, MyApplication.Event.MessWinSetting.MesWinType mes_win_type)
        {
            string key = mes_win_type.ToString();
            if (!nametag_data[lang_index].ContainsKey(key))
            {
                return null;
            }
            else
            {
                return nametag_data[lang_index][key];
            }
        }

        /// <summary>
        /// Same lookup as GetNameTagData, made against the message-window table.
        /// </summary>
        public MesWinData GetMesWinData(int lang_index, MyApplication.Event.MessWinSetting.MesWinType mes_win_type)
        {
            string key = mes_win_type.ToString();
            if (!mes_win_data[lang_index].ContainsKey(key))
            {
                return null;
            }else
            {
                return mes_win_data[lang_index][key];
            }

        }
    }

}
