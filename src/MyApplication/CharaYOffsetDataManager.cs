/*
 * Builds per-character vertical offset tables from the TextAsset named yoffset_data when Start
 * runs, and FindData then picks one row for a character and body. Start must have run before
 * FindData is called, because data_array stays null until then.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyApplication
{
/// <summary>
/// キャラYオフセット情報管理データ
/// </summary>
public class CharaYOffsetDataManager : SingletonMonoBehaviour<CharaYOffsetDataManager> {

	/// <summary>
	/// One CSV row: the body name comes from column 1 (an empty name marks the character's default
	/// row), the offset from column 2, the flag from column 3 and the default initial y from column
	/// 4.
	/// </summary>
	public class YOffsetData {
		public int yoffset;
		public bool use_initpos_y;
		public int default_initpos_y;
		public string pose_name = "";
	}

	Dictionary<string, CsvParser> csv_array = new Dictionary<string, CsvParser>();

	public TextAsset[] csv_files;

	Dictionary<string, List<YOffsetData>> data_array;


	// Use this for initialization
	void Start () {
		foreach (TextAsset t in csv_files){
			csv_array.Add(t.name, new CsvParser(t));
		}	

		data_array = new Dictionary<string, List<YOffsetData>>();
		// Each row is keyed by column 0, and rows that share a key are appended to one list in
		// file order. Without an asset named yoffset_data, this lookup throws.
		for (int i=0; i<csv_array["yoffset_data"].getRowNum(); ++i){
			string key = csv_array["yoffset_data"].getValue(i,0);
			string pose_name = csv_array["yoffset_data"].getValue(i,1);
			YOffsetData work = new YOffsetData();
			work.yoffset = csv_array["yoffset_data"].getValueAsInt(i,2);
			work.use_initpos_y = csv_array["yoffset_data"].getValueAsBool(i,3);
			work.default_initpos_y = csv_array["yoffset_data"].getValueAsInt(i,4);
			work.pose_name = pose_name;
			if (!data_array.ContainsKey(key)){
				data_array.Add( key, new List<YOffsetData>() );
			}	
			data_array[key].Add(work);	
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	public YOffsetData FindData(string chara_name, string body){

		if (!data_array.ContainsKey(chara_name)){
			return null;
		}

		YOffsetData work = null;
		// The first row with an empty body becomes the fallback, and any row whose pose_name
		// equals body replaces it. For rows ("", 10) and ("run", 20), body "run" returns the 20
		// row and body "walk" returns the 10 row; null means the character is unknown.
		foreach(var tmp in data_array[chara_name]){
			if ( tmp.pose_name == "" && work == null ){
				work = tmp;
				continue;
			}
			if ( tmp.pose_name == body){
				work = tmp;
			}	
		}	
		return work;
	}
}
}
