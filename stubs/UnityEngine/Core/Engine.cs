// The stand-in engine's own control (no engine API): runs frames, holds keys, keeps the
// registered prefabs and scene builders and the data folders. The player and the tests call it;
// nothing in src/ does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
	public static class Engine
	{
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<UnityEngine.Object, float>> toDestroy = new List<KeyValuePair<UnityEngine.Object, float>>();
		static readonly HashSet<string> held = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static readonly HashSet<string> pressedOnce = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static HashSet<string> keysNow = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static HashSet<string> keysBefore = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingScene;

		/// <summary>Called by Reset so that the stand-ins clear their own static state.</summary>
		public static event Action Resetting;

		public static int FrameCount { get { return Time.frameCount; } }
		public static string ActiveScene { get; private set; } = "";
		public static List<string> LoadedScenes { get; } = new List<string>();
		public static List<string> OpenedUrls { get; } = new List<string>();
		public static List<string> Log { get; } = new List<string>();
		public static bool QuitRequested { get; set; }
		public static UnityEngine.SystemLanguage SystemLanguage { get; set; } = UnityEngine.SystemLanguage.English;
		public static string ResourcesFolder { get; set; }
		public static string StreamingAssetsFolder { get; set; }
		public static string DataFolder { get; set; }
		/// <summary>Raised after a scene was loaded and its builder ran.</summary>
		public static event Action<string> SceneLoaded;
		internal static bool BuildingAsset { get; set; }

		static Engine() { SetDefaultFolders(); }

		/// <summary>The repository's folder: the first above this program that holds Game.sln.</summary>
		public static string RepositoryFolder {
			get {
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, Path.GetDirectoryName(SourceFile()) })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
						if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
				return Directory.GetCurrentDirectory();
			}
		}

		/// <summary>Where this file was compiled from: found again when the program runs from another folder.</summary>
		static string SourceFile([System.Runtime.CompilerServices.CallerFilePath] string path = "") { return path; }

		static void SetDefaultFolders()
		{
			string src = Path.Combine(RepositoryFolder, "src");
			ResourcesFolder = Path.Combine(src, "Resources");
			StreamingAssetsFolder = Path.Combine(src, "StreamingAssets");
			DataFolder = Path.Combine(src, "Data");
		}

		/// <summary>A fresh engine: every object gone, time at 0, no keys, prefabs or scenes.</summary>
		public static void Reset()
		{
			foreach (GameObject g in roots.ToList()) MarkDestroyed(g);
			foreach (GameObject g in prefabs.Values) MarkDestroyed(g);
			roots.Clear();
			prefabs.Clear();
			scenes.Clear();
			toDestroy.Clear();
			held.Clear();
			pressedOnce.Clear();
			keysNow.Clear();
			keysBefore.Clear();
			pendingScene = null;
			ActiveScene = "";
			LoadedScenes.Clear();
			OpenedUrls.Clear();
			Log.Clear();
			QuitRequested = false;
			SystemLanguage = UnityEngine.SystemLanguage.English;
			SceneLoaded = null;
			SetDefaultFolders();
			Scheduler.Clear();
			UnityEngine.Time.Reset();
			UnityEngine.Resources.Reset();
			Resetting?.Invoke();
		}

		static void MarkDestroyed(GameObject g)
		{
			foreach (GameObject d in g.SelfAndDescendants(true).ToList()) {
				d.destroyed = true;
				foreach (Component c in d.components) c.destroyed = true;
			}
		}

		// ---- keys ----
		/// <summary>Holds a key during the next frame only.</summary>
		public static void Press(string key) { pressedOnce.Add(key); }
		public static void SetKey(string key, bool isHeld) { if (isHeld) held.Add(key); else held.Remove(key); }
		public static bool IsKeyHeld(string key) { return keysNow.Contains(key); }
		public static bool IsKeyDown(string key) { return keysNow.Contains(key) && !keysBefore.Contains(key); }

		// ---- registration ----
		/// <summary>Registers a prefab for Resources.Load: built by the action, it stays outside the scene, inert.</summary>
		public static GameObject RegisterPrefab(string path, Action<GameObject> build)
		{
			bool was = BuildingAsset;
			BuildingAsset = true;
			try {
				var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
				build(go);
				prefabs[path] = go;
				return go;
			} finally {
				BuildingAsset = was;
			}
		}
		/// <summary>Registers an object already made as a prefab: it leaves the scene.</summary>
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			if (prefab.transform.parent == null) roots.Remove(prefab);
			SetAsset(prefab, true);
			prefabs[path] = prefab;
		}
		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }
		internal static GameObject Prefab(string path)
		{
			GameObject g;
			return prefabs.TryGetValue(path, out g) ? g : null;
		}

		// ---- frames ----
		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static void Frame()
		{
			keysBefore = keysNow;
			keysNow = new HashSet<string>(held.Concat(pressedOnce), StringComparer.OrdinalIgnoreCase);
			pressedOnce.Clear();
			UnityEngine.Time.Advance();

			List<Behaviour> all = LiveBehaviours().ToList();
			foreach (Behaviour b in all)
				if (!b.started && Live(b)) {
					b.started = true;
					Call(b, "Start");
				}
			foreach (Behaviour b in all) if (b.started && Live(b)) Call(b, "Update");
			Scheduler.Run(false);
			foreach (Behaviour b in LiveBehaviours().ToList()) if (b.started && Live(b)) Call(b, "LateUpdate");
			Scheduler.Run(true);

			foreach (var d in toDestroy.ToList())
				if (d.Value <= UnityEngine.Time.time) {
					toDestroy.Remove(d);
					DestroyNow(d.Key);
				}
			if (pendingScene != null) LoadPendingScene();
		}

		static bool Live(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		static IEnumerable<Behaviour> LiveBehaviours()
		{
			foreach (GameObject root in roots.ToList())
				foreach (GameObject g in root.SelfAndDescendants(false))
					foreach (Component c in g.components.ToList())
						if (c is Behaviour b && b.awoken && Live(b)) yield return b;
		}

		// ---- scenes ----
		internal static void RequestScene(string name) { pendingScene = name; }

		static void LoadPendingScene()
		{
			string name = pendingScene;
			pendingScene = null;
			foreach (GameObject g in roots.ToList()) if (!g.dontDestroyOnLoad) DestroyNow(g);
			ActiveScene = name;
			LoadedScenes.Add(name);
			UnityEngine.Time.levelLoadTime = UnityEngine.Time.time;
			Action builder;
			if (scenes.TryGetValue(name, out builder)) builder();
			SceneLoaded?.Invoke(name);
		}

		// ---- the object tree ----
		internal static IEnumerable<GameObject> Roots() { return roots.ToList(); }
		internal static void AddRoot(GameObject g) { if (!roots.Contains(g)) roots.Add(g); }
		internal static void RemoveRoot(GameObject g) { roots.Remove(g); }
		internal static int RootIndex(GameObject g) { return roots.IndexOf(g); }

		internal static void SetAsset(GameObject g, bool asset)
		{
			foreach (GameObject d in g.SelfAndDescendants(true)) d.isAsset = asset;
		}

		internal static IEnumerable<Component> SceneComponents(Type type)
		{
			foreach (GameObject root in roots.ToList())
				foreach (GameObject g in root.SelfAndDescendants(false))
					foreach (Component c in g.components.ToList())
						if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
		}

		/// <summary>Awake, then OnEnable when enabled; a component wakes once.</summary>
		internal static void Wake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			if (!(c is Behaviour)) return;
			Call(c, "Awake");
			if (c is Behaviour b && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}

		/// <summary>The object's part of the tree became active or inactive.</summary>
		internal static void HierarchyActiveChanged(GameObject g, bool active)
		{
			foreach (Component c in g.components.ToList()) {
				if (c.destroyed) continue;
				if (active) {
					if (!c.awoken) Wake(c);
					else if (c is Behaviour b && b.enabled) Call(b, "OnEnable");
				} else if (c is Behaviour b && c.awoken) {
					if (b.enabled) Call(b, "OnDisable");
					if (b is MonoBehaviour m) Scheduler.StopAll(m);
				}
				if (g.activeInHierarchy != active) return;
			}
			foreach (Transform child in g.transform.children.ToList())
				if (child.gameObject.activeSelfFlag) HierarchyActiveChanged(child.gameObject, active);
		}

		internal static void ScheduleDestroy(UnityEngine.Object obj, float t)
		{
			if (obj.destroyPending) return;
			obj.destroyPending = true;
			toDestroy.Add(new KeyValuePair<UnityEngine.Object, float>(obj, UnityEngine.Time.time + t));
		}

		internal static void DestroyNow(UnityEngine.Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject g) {
				bool active = g.activeInHierarchy;
				foreach (GameObject d in g.SelfAndDescendants(true).ToList())
					foreach (Component c in d.components.ToList()) EndComponent(c, active && d.activeInHierarchy);
				foreach (GameObject d in g.SelfAndDescendants(true).ToList()) d.destroyed = true;
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				roots.Remove(g);
			} else if (obj is Component c) {
				if (c is Transform) return;
				EndComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject.components.Remove(c);
			} else {
				obj.destroyed = true;
			}
		}

		static void EndComponent(Component c, bool active)
		{
			if (c.destroyed) return;
			if (c is Behaviour b && c.awoken) {
				if (active && b.enabled) Call(b, "OnDisable");
				Call(b, "OnDestroy");
				if (b is MonoBehaviour m) Scheduler.StopAll(m);
			}
			c.destroyed = true;
		}

		// ---- messages ----
		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			methods[key] = m;
			return m;
		}

		/// <summary>Calls a parameterless method by name, as the engine sends its messages.</summary>
		internal static void Call(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return;
			try {
				object r = m.Invoke(c, null);
				if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
			} catch (TargetInvocationException e) {
				ReportException(e.InnerException);
			}
		}

		internal static void AddLog(string level, object message)
		{
			string line = level + ": " + message;
			Log.Add(line);
			if (Environment.GetEnvironmentVariable("STANDIN_LOG") == "1") Console.Error.WriteLine(line);
		}

		/// <summary>An exception in a script is logged and the frame goes on, as in the engine.</summary>
		internal static void ReportException(Exception e)
		{
			Log.Add("Exception: " + e);
			Console.Error.WriteLine("Exception: " + e);
		}
	}
}
