/*
 * Loads localized system messages from CSV text assets once, at Awake, and serves them by message
 * id and language. Each CSV is parsed and stored under its asset name. Only the table named
 * "SystemMessageData" fills the id-to-message dictionary, with one string per language for each
 * id. The instance GetMessage picks a language and falls back to EN. The static overloads use the
 * singleton Instance and the player's language, and SetMessage also switches a TextMeshPro label
 * to auto sizing.
 */
using System;
using UnityEngine;
using MyApplication;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Serialization;

namespace MyApplication
{
    //--------------------------------------------------------------------------- 
    public class SystemMessageDataManager : SingletonMonoBehaviour<SystemMessageDataManager>
    {

        /// <summary>
        /// Number of languages. It sizes every SystemMessageData array, so each language index has
        /// its own slot.
        /// </summary>
        private const int lang_num = (int)defs.LangIndex.NUM;

        //テキスト格納data用クラス
        public class SystemMessageData
        {
            public string[] message_array = new string[lang_num];
        };

        /// <summary>
        /// Parsers keyed by TextAsset name. Two assets with the same name make Dictionary.Add throw
        /// in Awake.
        /// </summary>
        private Dictionary<string, CsvParser> csv_array = new Dictionary<string, CsvParser>();
        private Dictionary<Label.SystemMessage, SystemMessageData> data_array = new Dictionary<Label.SystemMessage, SystemMessageData>();

        //Csvデータ
        public TextAsset[] csv_files;

        protected override void Awake()
        {
            // The base Awake runs before the CSVs are parsed.
            base.Awake();
            //複数のcsvデータを格納する
            foreach (TextAsset csv_file in csv_files)
            {
                csv_array.Add(csv_file.name,new CsvParser(csv_file));
            }

            //1行ずつテキストデータを配列に格納する
            int row_max = csv_array["SystemMessageData"].getRowNum();

            // Row 0 is skipped as a header. In every other row, column 0 holds the numeric id and
            // column j+1 holds the text for language index j. For example, the row "5,Hello,Hallo"
            // gives id 5 with message_array[0]="Hello" and message_array[1]="Hallo".
            for (int i = 1; i < row_max; i++)
            {
                SystemMessageData data = new SystemMessageData();
                for (int j = 0; j < data.message_array.Length; j++)
                {
                    // If the table has fewer columns than there are languages, the extra slots
                    // stay null.
                    if (csv_array["SystemMessageData"].getColNum() > j + 1)
                    {
                        data.message_array[j] = csv_array["SystemMessageData"].getValue(i, j + 1);
                        //カンマの置換
                        data.message_array[j] = data.message_array[j].Replace("[comma]", ",");
                        //改行の置換
                        data.message_array[j] = data.message_array[j].Replace("\\n", "\n");
                    }
                }
                // The id column is parsed as an int and cast to the enum. A duplicate id throws on
                // Add.
                data_array.Add((Label.SystemMessage)csv_array["SystemMessageData"].getValueAsInt(i, 0), data);
            }
        }

        void Update()
        {
        }

        public string GetMessage(Label.SystemMessage mes_id, int lang_index)
        {
            // An index at or past the array length returns the EN entry instead. An id absent from
            // the table throws KeyNotFoundException.
            if (data_array[mes_id].message_array.Length <= lang_index)
            {
                return data_array[mes_id].message_array[(int)defs.LangIndex.EN];
            }
            else
            {
                return data_array[mes_id].message_array[lang_index];
            }
        }
        
        static public string GetMessage(Label.SystemMessage mes_id)
        {
            // When no manager exists in the scene, this returns an empty string instead of looking
            // anything up.
            if (!SystemMessageDataManager.Instance)
            {
                return "";
            }
            return SystemMessageDataManager.Instance.GetMessage(mes_id,UserData.Instance.LanguageIndex);
        }

        /// <summary>
        /// Needs a TextMeshProUGUI on obj, or the property accesses below throw.
        /// </summary>
        static public void SetMessage(GameObject obj, Label.SystemMessage mes_id)
        {
            string text = GetMessage(mes_id);
            TextMeshProUGUI textMeshPro = obj.GetComponent<TextMeshProUGUI>();
            // The first call caps auto sizing at the current font size, so text can shrink to fit
            // but never grow past the size set before. Later calls find auto sizing already on and
            // leave the cap alone.
            if (!textMeshPro.enableAutoSizing)
            {
                textMeshPro.fontSizeMax = textMeshPro.fontSize;
                textMeshPro.enableAutoSizing = true;
            }
            textMeshPro.text = text;
        }

        //オブジェクトの階層パスを取得する
        //親を遡ってaaa/xxx/yyyのような絶対パスを返す
        private string GetHierarchyPath(Transform self)
        {
            string path = self.gameObject.name;

            // 親を遡りながらパスの先頭に親の名前を付け加える
            for (Transform parent = self.parent; parent != null; parent = parent.parent)
            {
                // For a self named "Label" under "Panel" under "Canvas", this yields
                // "Canvas/Panel/Label".
                path = parent.name + "/" + path;
            }

            return path;
        }
        public void ReplaceMessage(string obj_path, Label.SystemMessage mes_id)
        {
        }
    };
};
