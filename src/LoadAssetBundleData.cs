/*
 * Static helpers for hashing text with MD5 and for loading bundles and assets from the Windows64
 * folder under StreamingAssets.
 */
using UnityEngine;
using System.IO;
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// ロードしてきたAssetBundleの中からファイル名でアセットを取得する.
/// </summary>
public class LoadAssetBundleData : MonoBehaviour {
	public static string calcMd5(string srcStr) {
		MD5 md5 = MD5.Create();
		byte[] srcBytes = Encoding.UTF8.GetBytes(srcStr);
		byte[] destBytes = md5.ComputeHash(srcBytes);

		StringBuilder stringBuilder = new StringBuilder();
		foreach (byte b in destBytes) {
			// Each byte becomes two lowercase hex digits, so the 16-byte digest becomes 32
			// characters.
			stringBuilder.Append(b.ToString("x2"));
		}
		return stringBuilder.ToString();
	}

	public static AssetBundle LoadAssetBundle(string path) {
		return AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, @"AssetBundles/Windows64/" + path));
	}

	/// <summary>
	/// アセットをファイル名で取ってくる
	/// 非推奨↓
	/// </summary>
	/// <returns>The asset.</returns>
	/// <param name="path">Path.</param>
	public static UnityEngine.Object LoadAsset(string path) {
		Debug.Log ("Loading:" + path);
		FileStream ab_file = new FileStream(Application.streamingAssetsPath + "/AssetBundles/Windows64/resources", FileMode.Open);
		AssetBundle asset_bundle = AssetBundle.LoadFromStream(ab_file);
		// Only the file name is used as the key, so "images/a.png" looks up "a.png".
		UnityEngine.Object ret = asset_bundle.LoadAsset(Path.GetFileName(path));
		// Unload(false) releases the bundle but keeps the loaded object usable. Each call opens
		// the bundle again.
		asset_bundle.Unload (false);
		ab_file.Close ();
		return ret;
	}

	public static Sprite LoadSprite(string path) {
		Debug.Log ("Loading:" + path);
		FileStream ab_file = new FileStream(Application.streamingAssetsPath + "/AssetBundles/Windows64/resources", FileMode.Open);
		AssetBundle asset_bundle = AssetBundle.LoadFromStream(ab_file);
		Sprite ret = asset_bundle.LoadAsset<Sprite>(Path.GetFileName(path));
		asset_bundle.Unload (false);
		ab_file.Close ();
		return ret;
	}
}
