/*
 * Reads CSV text assets into parsers keyed by asset name during Awake, then builds one
 * ChapterMenuData record from each row of the "ChapterMenuData" parser, starting at row 1. Each
 * record holds a flag name, scenario location strings, and one title and one message per language.
 * The public getters index that list by page number, so they depend on Awake having run first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyApplication {
    public class ChapterMenuDataManager : SingletonMonoBehaviour<ChapterMenuDataManager>
    {
        /// <summary>
        /// Sets both the number of language columns read per row and the length of each record's
        /// title and message arrays. Columns 1-4 hold the fixed fields, titles come from columns
        /// 5-8 and messages from columns 9-12, and column 0 is never read.
        /// </summary>
        const int lang_num = 4;

            //CSVファイル
    public TextAsset[] csv_files;
        //CSVデータ辞書
    Dictionary<string, CsvParser> csv_array = new Dictionary<string, CsvParser>();
        //config情報リスト
    List<ChapterMenuData> data_array = new List<ChapterMenuData>();

        protected override void Awake()
        {
            base.Awake();

			foreach (TextAsset asset in csv_files)
			{
				// Dictionary.Add throws if two assets share a name, so every entry in csv_files
				// needs a distinct name.
				csv_array.Add(asset.name, new CsvParser(asset));
			}

            // Row 0 is skipped, so the record at page 0 comes from row 1. Looking up a missing
            // "ChapterMenuData" key throws KeyNotFoundException.
            for(int i = 1; i < csv_array["ChapterMenuData"].getRowNum(); ++i)
            {
                ChapterMenuData d = new ChapterMenuData();
                d.flag = csv_array["ChapterMenuData"].getValue(i, 1);
                d.scenario_root = (csv_array["ChapterMenuData"].getValue(i, 2));
                d.scenario_file = (csv_array["ChapterMenuData"].getValue(i, 3));
                d.scenario_tag = (csv_array["ChapterMenuData"].getValue(i, 4));
                for(int j = 0; j < d.title_name_array.Length; ++j)
                {
                    d.title_name_array[j] = csv_array["ChapterMenuData"].getValue(i, j + 5);
                    // "[comma]" stands in for a literal comma inside a cell, and the two
                    // characters backslash and n become a real line break.
                    d.title_name_array[j] = d.title_name_array[j].Replace("[comma]", ",");
                    d.title_name_array[j] = d.title_name_array[j].Replace("\\n", "\n");
                }
                for(int j = 0; j < d.message_array.Length; ++j)
                {
                    d.message_array[j] = csv_array["ChapterMenuData"].getValue(i, j + 5 + lang_num);
                    d.message_array[j] = d.message_array[j].Replace("[comma]", ",");
                    d.message_array[j] = d.message_array[j].Replace("\\n", "\n");
                }
                data_array.Add(d);
            }
        }

        void Update()
        {

        }

        public string GetMessage(int page, int lang_index)
        {
            // An out-of-range language index falls back to slot 1 instead of throwing. With
            // lang_num 4, lang_index 4 returns message_array[1]. A negative index or page is not
            // guarded and throws.
            if (data_array[page].message_array.Length <= lang_index) 
            {
                return data_array[page].message_array[1];
            }
            return data_array[page].message_array[lang_index];
        }
        public string GetTitleMessage(int page, int lang_index)
        {
            if (data_array[page].title_name_array.Length <= lang_index)
            {
                return data_array[page].title_name_array[1];
            }
            return data_array[page].title_name_array[lang_index];
        }
        public string GetScenarioRoot(int page)
        {
            return data_array[page].scenario_root;
        }

        public string GetFlagName(int page)
        {
            return data_array[page].flag;
        }

        public string GetScenarioFilename(int page)
        {
            return data_array[page].scenario_file;
        }

        public string GetScenarioTagName(int page)
        {
            return data_array[page].scenario_tag;
        }

        public int GetDataNum()
        {
            return data_array.Count;
        }

        /// <summary>
        /// Holds the data for one menu page, and both arrays are sized by lang_num when the object
        /// is created.
        /// </summary>
        public class ChapterMenuData
        {
            public string flag;
            public string scenario_root;
            public string scenario_file;
            public string scenario_tag;
            public string[] title_name_array = new string[lang_num];
            public string[] message_array = new string[lang_num];
        }
    }
}
