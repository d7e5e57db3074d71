/*
 * Answers lookups against CSV TextAssets that Start indexes by asset name: window and name-plate
 * file names come from mess_win_data by scenario and speaker, and a vertical offset comes from
 * yoffset_data. Each lookup scans rows in file order. Start must have run and the named assets
 * must exist.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyApplication
{
	/// <summary>
	/// メッセージウィンドウ制御データ
	/// </summary>
	public class MessWinDataManager : SingletonMonoBehaviour<MessWinDataManager> {

		Dictionary<string, CsvParser> csv_array = new Dictionary<string, CsvParser>();
		
		public TextAsset[] csv_files;

		// Use this for initialization
		void Start () {
			foreach(TextAsset t in csv_files){
				csv_array.Add(t.name, new CsvParser(t));
			}	
		}
		
		// Update is called once per frame
		void Update () {
		}

		public string GetWindowFilename( string orig_name, string scenario ){


			// The first row wins if column 0 equals scenario and column 1 is orig_name or "*", so
			// a "*" row placed before a specific row overrides that row. The method returns column
			// 4, or orig_name unchanged if no row matches.
			for(int i=0; i<csv_array["mess_win_data"].getRowNum(); ++i){
				if (csv_array["mess_win_data"].getValue(i,0) == scenario){
					if (csv_array["mess_win_data"].getValue(i,1) == orig_name || csv_array["mess_win_data"].getValue(i,1) == "*"){
						return csv_array["mess_win_data"].getValue(i,4);
					
					}
				}
			}

			return orig_name;
		}

		public string GetNameFilename( string orig_name, string scenario ){

			// Uses the same first-match rule but returns column 5, and an empty string if no row
			// matches.
			for(int i=0; i<csv_array["mess_win_data"].getRowNum(); ++i){
				if (csv_array["mess_win_data"].getValue(i,0) == scenario){
					if (csv_array["mess_win_data"].getValue(i,1) == orig_name || csv_array["mess_win_data"].getValue(i,1) == "*"){
						return csv_array["mess_win_data"].getValue(i,5);
					
					}
				}
			}

			return "";
		}

		//string archor_chara_name, string body
		public float GetOffset(string chara_name, string body) {
			// Returns 0 when no row names chara_name.
			int offset = 0;
			bool found = false;
			// The first empty-body row for the character sets the default, and every later row
			// whose body matches overrides it. For rows (A, "", 5) and (A, "sit", 8), body "sit"
			// gives 8 and any other body gives 5.
			for(int i=0; i<csv_array["yoffset_data"].getRowNum(); ++i){
				//キャラ名なし、bodyも
				if ( !found && csv_array["yoffset_data"].getValue(i,0) == chara_name  && csv_array["yoffset_data"].getValue(i,1) == ""){
					offset = csv_array["yoffset_data"].getValueAsInt(i,2);
					found = true;
				}
				//キャラ名AND、bodyAND
				else if( csv_array["yoffset_data"].getValue(i,0) == chara_name  && csv_array["yoffset_data"].getValue(i,1) == body) {
					offset = csv_array["yoffset_data"].getValueAsInt(i,2);
					found = true;
				}
			}
			return offset;
		}
	}
}
