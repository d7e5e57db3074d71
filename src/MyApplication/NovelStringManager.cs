/*
 * Text tables for the script's msg command. Each csv file (header row, then one row per message:
 * the row number, then one column per language in defs.LangIndex order) is kept by asset name, and
 * GetString reads a row in the player's language, falling back to English where that cell is empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyApplication
{
    public class NovelStringManager : SingletonMonoBehaviour<NovelStringManager>
    {
        //Csvデータ
        public TextAsset[] csv_files;

        private Dictionary<string, CsvParser> csv_array = new Dictionary<string, CsvParser>();

        protected override void Awake()
        {
            base.Awake();
            //複数のcsvデータを格納する
            foreach (TextAsset csv_file in csv_files)
            {
                csv_array.Add(csv_file.name, new CsvParser(csv_file));
            }
        }

        public string GetString(string file, int row)
        {
            CsvParser csv = csv_array[file];
            string message = csv.getValue(row, SingletonMonoBehaviour<UserData>.Instance.LanguageIndex + 1);
            if (message == "")
            {
                message = csv.getValue(row, (int)defs.LangIndex.EN + 1);
            }
            //カンマの置換
            message = message.Replace("[comma]", ",");
            //改行の置換
            return message.Replace("\\n", "\n");
        }
    };
};
