/*
 * Reads the "MenuFontData" CSV at startup into a list of per-row menu font settings, each holding
 * a font name and a material name for every language index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyApplication
{
    public class MenuFontDataManager : SingletonMonoBehaviour<MenuFontDataManager>
    {

        public TextAsset[] csv_files;
        private Dictionary<string, CsvParser> csv_array
            = new Dictionary<string, CsvParser>();

        public List<MenuFontData> menu_font_list
            = new List<MenuFontData>();

        public class MenuFontData
        {
            /// <summary>
            /// Indexed by language index and sized by defs.LangIndex.NUM.
            /// </summary>
            public string[] font_name = new string[(int)defs.LangIndex.NUM];
            public string[] mat_name = new string[(int)defs.LangIndex.NUM];
        }

        protected override void Awake()
        {
            base.Awake();

            foreach (TextAsset csv_file in csv_files)
            {
                csv_array.Add(csv_file.name, new CsvParser(csv_file));
            }

            menu_font_list.Clear();

            // Row 0 is skipped as a header. Language i reads its font from column 2i and its
            // material from column 2i + 1.
            for (int row = 1; row < csv_array["MenuFontData"].getRowNum(); ++row)
            {
                MenuFontData menu_font_data = new MenuFontData();

                for (int i = 0; i< (int)defs.LangIndex.NUM; ++i)
                {
                    // Stops when the sheet lacks the material column for language i, leaving that
                    // slot and all later ones null; with four columns, only languages 0 and 1 are
                    // filled.
                    if(csv_array["MenuFontData"].getColNum() <= i*2+1)
                    {
                        break;
                    }

                    menu_font_data.font_name[i]   = csv_array["MenuFontData"].getValue(row, i*2);
                    menu_font_data.mat_name[i]    = csv_array["MenuFontData"].getValue(row, i*2 + 1);
                }

                menu_font_list.Add(menu_font_data);

            }
        }
    }
}
