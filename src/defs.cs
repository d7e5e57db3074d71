/*
 * Build-wide switches and starting points. Language switching, debug display, default language,
 * which editions are included, reincarnation and unlocking are compile-time constants, while
 * video, fast skip and the scenario names and tags for each edition can be changed at run time.
 */
using UnityEngine;

public class defs{
	public const bool DISABLE_LANG_CHANGE  = false; // 言語切替を無効
	public const bool DISABLE_DEBUG_DISP   = false; // デバッグ表示を無効
	public const bool DEFAULT_LANG_JP      = false; // 日本語で起動
	public const bool DEFAULT_LANG_CH      = false; // 中国語簡体で起動(DEFAULT_LANG_JP=falseの場合のみ有効)
	public const bool ENABLE_CONFIG_GUIDE  = true;  // 情報設定時にガイスト表示を有効
	public const bool VERSION_PC_MAIN_ONLY   = false; // 本編のみ
	public const bool VERSION_PC_FD_ONLY     = false; // 本編+FDのみ
	public const bool VERSION_PC_NOVE_COLLECTION = false; // ノベコレのみ
	public const bool VERSION_PC_SEVENTH_ONLY = true; // 本編+FD+ノベコレ+SEVENTHのみ
	public const bool DISABLE_REINCARNATION = true; // 輪廻を無効
	public const bool ALL_UNLOCK = false; // すべてのシーンを解放
	public static bool DISABLE_VIDEO          = false; // ビデオ再生を無効
	public static bool ENABLE_BACK_SKIP      = true;  // キーダウンで高速スキップ
	public static string START_SCENARIO_MAIN   = "scenario";
	public static string START_TAG_MAIN        = "";
	public static string START_SCENARIO_FD     = "scenarioFD";
	public static string START_TAG_FD          = "";
	public static string START_SCENARIO_APPEND = "append_00";
	public static string START_TAG_APPEND      = "";
	public static string START_SCENARIO_ERASMUS = "erasmus_scenario";
	public static string START_TAG_ERASMUS      = "";
	public static string START_SCENARIO_SEVENTH = "seventh_scenario";
	public static string START_TAG_SEVENTH      = "";

	/// <summary>
	/// The values count up from JP = 0; NUM is 8, which equals the number of entries, including the
	/// placeholder slots.
	/// </summary>
	public enum LangIndex {
		JP = 0,
		EN, // en
		CH_SC,
		CH_TC,
		FR,
		DUMMY06,
		DUMMY07,
		DUMMY08,
		NUM,
	}
}
