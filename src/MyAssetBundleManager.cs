/*
 * A singleton that opens the base bundles and one bundle per language in Start, and keeps them
 * open in a dictionary keyed by bundle name. Lookups take a bundle name and an asset name and
 * return null when either is missing. The async lookup always requests a Sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// AssetBundleから動的にファイルを読み込む時にはこのクラスを経由する。
/// 初期化時にAssetBundleを読み込み、Dictionary化する。
/// </summary>
public class MyAssetBundleManager : SingletonMonoBehaviour<MyAssetBundleManager>
{
	// アセットバンドルのファイル名リスト
	private static readonly string[] ASSETBUNDLE_NAMES = new string[] {
		"bgimage",
		"ui_images",
		"fgimage_pack",
	};
	// アセットバンドルのファイル名リスト(言語依存)
	private static readonly string[] ASSETBUNDLE_LANG_NAMES = new string[] {
		"bgimage_",
		"lyrics_",
	};

	// スタンドアロンビルドの書き出し先のOSに依存する
	private string PlatformPath = "Windows64";

	//AssetBundleを保持するDictionary
	Dictionary<string, AssetBundle> asset_bundle_list = new Dictionary<string, AssetBundle> ();
  
	/* 初期化.*/
	private void Start() {
		// ベースファイル
		foreach (string name in ASSETBUNDLE_NAMES)
		{
			LoadAssetBundle(name);
		}

		// 言語依存ファイル
		foreach (string name_prefix in ASSETBUNDLE_LANG_NAMES)
		{
			for (int i = 0; i < MyApplication.LanguageDataManager.Instance.GetLanguageNum(); i++)
			{
				// A language bundle name is its prefix plus the language tag, for example
				// "lyrics_" followed by each tag that LanguageDataManager reports.
				string name = name_prefix + MyApplication.LanguageDataManager.Instance.GetLanguageTag(i);
				LoadAssetBundle(name);
			}
		}
	}

	/* AssetBundleのロード.*/
	private void LoadAssetBundle(string name)
	{
	//	bgimage_jpは不要です、なぜなら解像度切り替え対応以前のアセットであり
	//	bgimage.cpkのbgimage_jpにすでに統合されているため
	// bgimage_jpが無いのはリポジトリサイズを抑えるためであるが
	// あってもゲーム動作に不利益はない
	// なんかVRAM食わえるからね…
		if ("bgimage_jp" == name) {
			// Returning here leaves no entry under this name, so any lookup with it returns null.
			return;
		}

		// FileMode.Open throws when the file is missing, so the loading loop stops and the later
		// bundles are never loaded.
		FileStream asset_bundle_file = new FileStream(Path.Combine(Application.streamingAssetsPath, "AssetBundles/" + PlatformPath + "/" + name), FileMode.Open);
		AssetBundle asset_bundle = AssetBundle.LoadFromStream(asset_bundle_file);
		// A stream that yields no bundle is closed, skipped and never registered.
		if (asset_bundle == null) {
			asset_bundle_file.Close();
			return;
		}
		// Add throws if a name repeats, which happens when two language tags are the same.
		asset_bundle_list.Add(name, asset_bundle);
	}

	/// <summary>
	/// ロードが完了したか
	/// </summary>
	/// <returns></returns>
	public bool IsLoaded() {
		// Start loads everything in one synchronous call, so once other scripts see a non-zero
		// count, loading has finished unless it threw part way.
		return asset_bundle_list.Count != 0;
	}

	/// <summary>
	/// 画像を取ってくるやつ。assetbundleの名前を第一引数に入れてください
	/// </summary>
	/// <param name="path">assetbundleの名前</param>
	/// <param name="name">ファイルの中に書かれているパス</param>
	/// <returns></returns>
	public Sprite GetSpriteData(string path, string name)
	{
		if (!asset_bundle_list.ContainsKey(path))
		{
			return null;
		}

		// The name is checked before loading, so a missing asset gives null instead of a load
		// attempt.
		if (!asset_bundle_list[path].Contains(name))
		{
			return null;
		}

		return asset_bundle_list[path].LoadAsset<Sprite>(name);
	}

	/// <summary>
	/// ::2014 7/10 アセットファイル読み込み
	/// </summary>
	/// <param name="path">Assetbandleの名前</param>
	/// <param name="name">アセットファイルパス</param>
	/// <returns>読み込んだアセット</returns>
	public UnityEngine.Object GetData(string path, string name)
	{
		if (!asset_bundle_list.ContainsKey(path))
		{
			return null;
		}

		if (!asset_bundle_list[path].Contains(name))
		{
			return null;
		}

		return asset_bundle_list[path].LoadAsset(name);
	}

	/// <summary>
	/// ::2015 1 アセットファイル読み込み
	/// </summary>
	/// <param name="path"></param>
	/// <param name="name"></param>
	/// <returns></returns>
	public AssetBundleRequest GetDataAsync(string path, string name) {
		if (!asset_bundle_list.ContainsKey(path)) {
			return null;
		}

		if (!asset_bundle_list[path].Contains(name)) {
			return null;
		}

		// The caller polls the returned request for completion and the Sprite.
		return asset_bundle_list[path].LoadAssetAsync<Sprite>(name);
	}
}
