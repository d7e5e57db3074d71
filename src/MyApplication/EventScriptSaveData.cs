/*
 * Save data for the event script, built on BinarySerializer. A numbered slot is mapped to a file
 * path under Application.dataPath for loading, and saving passes the current format version to the
 * base class.
 */
using UnityEngine;

namespace MyApplication {
	/// <summary>
	/// セーブデータ
	/// </summary>
	public class EventScriptSaveData : BinarySerializer {

		public static int GAMEDATA_VER_DEV_00 = 0;
		public static int GAMEDATA_VER_DEV_01 = 1;
		public static int GAMEDATA_VER_DEV_02 = 2;
		public static int GAMEDATA_VER_DEV_03 = 3;
		public static int GAMEDATA_VER_DEV_04 = 4;
		public static int GAMEDATA_VER_DEV_05 = 5;
		public static int GAMEDATA_VER_DEV_06 = 6;

		/// <summary>
		/// The version passed on save is the newest dev constant, 6.
		/// </summary>
		public static int CURRENT_VERSION = GAMEDATA_VER_DEV_06;

		/// <summary>
		/// ファイル名取得
		/// </summary>
		/// <param name="savedata_index"></param>
		/// <returns></returns>
		string GetFileName(int savedata_index) {
			// Slot 3 gives dataPath + "/save3", with no file extension.
			return Application.dataPath + "/save" + savedata_index;
		}

		/// <summary>
		/// データを読み込む
		/// </summary>
		/// <param name="savedata_index"></param>
		public void BeginLoad(int savedata_index) {
			// Turns the slot number into its path and hands it to the base loader.
			BeginLoad(GetFileName(savedata_index));
		}

		/// <summary>
		/// データをセーブ
		/// </summary>
		/// <param name="savedata_index"></param>
		public void BeginSave(int savedata_index) {

			// バージョンを設定する
			base.BeginSave( CURRENT_VERSION );
		}
	}
}
