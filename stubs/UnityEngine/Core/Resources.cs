// Stand-in for UnityEngine.Resources and AssetBundle: prefabs registered in StandIn.Engine,
// text assets read from the Resources folder (src/Resources), and blank art of the asked name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void Reset() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			Object found;
			if (cache.TryGetValue(key, out found) && found) return found;
			found = Find(path, type);
			if (found != null) cache[key] = found;
			return found;
		}

		static Object Find(string path, Type type)
		{
			GameObject prefab = StandIn.Engine.Prefab(path);
			if (prefab != null) {
				if (type.IsAssignableFrom(typeof(GameObject))) return prefab;
				if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
			}
			if (type.IsAssignableFrom(typeof(TextAsset))) {
				string file = FindFile(path);
				if (file != null) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
			}
			if (type == typeof(Object)) return null;
			return StandIn.BlankAssets.Create(type, path.Substring(path.LastIndexOf('/') + 1));
		}

		/// <summary>The file at the path in the Resources folder, with any extension.</summary>
		internal static string FindFile(string path)
		{
			string full = Path.Combine(StandIn.Engine.ResourcesFolder, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string stem = Path.GetFileName(full);
			return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta"))
				.OrderBy(f => f).FirstOrDefault();
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>Opens the bundle file; its contents are blank assets of any asked name.</summary>
		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) {
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			return new AssetBundle { name = Path.GetFileName(path) };
		}
		public static AssetBundle LoadFromStream(Stream stream)
		{
			var fs = stream as FileStream;
			return new AssetBundle { name = fs != null ? Path.GetFileName(fs.Name) : "stream" };
		}

		public bool Contains(string assetName) { return true; }
		/// <summary>An untyped load gives what such a bundle packs: sprite atlases in a "_pack" bundle, else textures.</summary>
		public Object LoadAsset(string assetName)
		{
			return LoadAsset(assetName, name.EndsWith("_pack") ? typeof(UnityEngine.U2D.SpriteAtlas) : typeof(Texture2D));
		}
		public T LoadAsset<T>(string assetName) where T : Object { return LoadAsset(assetName, typeof(T)) as T; }
		public Object LoadAsset(string assetName, Type type)
		{
			string key = type.FullName + ":" + assetName;
			Object o;
			if (!loaded.TryGetValue(key, out o)) loaded[key] = o = StandIn.BlankAssets.Create(type, assetName);
			return o;
		}
		public AssetBundleRequest LoadAssetAsync<T>(string assetName) where T : Object { return LoadAssetAsync(assetName, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string assetName, Type type) { return new AssetBundleRequest { asset = LoadAsset(assetName, type) }; }
		public void Unload(bool unloadAllLoadedObjects) { loaded.Clear(); }
	}
}
