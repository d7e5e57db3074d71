// Boots the managers as the player makes them, builds the screens this build never loads (the scenes
// the player loads and the prefabs and parts it builds come from player/), starts the game through
// the player, and drives the screens with keys and clicks. Shared by the tests.
using System;
using System.IO;
using MyApplication;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace MyApplication.Tests
{
	public static class MenuScreenBuilder
	{
		/// <summary>The managers as the player makes them (with its scenes and menu prefabs), saves in a fresh
		/// HOME; the novel scene loads empty.</summary>
		public static void Boot()
		{
			Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("menus").FullName);
			Player.Boot.Register();
			StandIn.Engine.RegisterScene("NovelScene", () => { });
			Player.Boot.CreateManagers();
			StandIn.Engine.Frame();
			MyApplication.Event.NovelUtil.script_root_path = "";	// static: forget the last test's
		}

		/// <summary>A scene root, inactive until Wake (a scene's objects wake together).</summary>
		public static GameObject Root(string name, params Type[] components)
		{
			var obj = new GameObject(name);
			obj.SetActive(false);
			foreach (Type t in components) obj.AddComponent(t);
			return obj;
		}

		/// <summary>Wakes the root (or the roots the player's builders made) and runs frames until its screen has started and faded in.</summary>
		public static GameObject Wake(GameObject root, int frames = 40)
		{
			if (root != null) root.SetActive(true);
			Player.Scenes.WakeRoots();
			StandIn.Engine.Frames(frames);
			return root;
		}

		/// <summary>Loads a scene as the game does (TransitionManager.LoadScene, built by the player) and runs frames
		/// until its screen has started; the scenes loaded from then on are those it leads to.</summary>
		public static void Load(string scene, int frames = 40)
		{
			TransitionManager.LoadScene(scene);
			StandIn.Engine.Frames(frames);
			StandIn.Engine.LoadedScenes.Clear();
		}

		/// <summary>
		/// Boots the player, Decides on the first-language menu when it shows and presses the title's Start,
		/// which plays the start script.
		/// </summary>
		public static Player.Session StartGame(TextWriter output)
		{
			var session = new Player.Session(output);
			session.Boot();
			if (StandIn.Engine.ActiveScene == "FirstLangSelect") session.Key("");
			session.Key("");
			return session;
		}

		/// <summary>A fresh engine and HOME whose start script is the text given, played as StartGame does.</summary>
		public static Player.Session PlayScript(string script, TextWriter output)
		{
			StandIn.Engine.Reset();
			Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("script").FullName);
			StartScript(script);
			MyApplication.NovelSceneMain.is_quick_saving_or_loading = false;	// static: forget the last test's
			return StartGame(output);
		}

		/// <summary>A copy of the Resources whose start script is the text given (the macro files kept); made the engine's.</summary>
		public static string StartScript(string text)
		{
			string resources = Directory.CreateTempSubdirectory("resources").FullName;
			string macros = Path.Combine(StandIn.Engine.ResourcesFolder, "data/scenario/ks_jp");
			Directory.CreateDirectory(Path.Combine(resources, "data/scenario/ks_jp"));
			Directory.CreateDirectory(Path.Combine(resources, "data/scenarioFD/ks_en"));
			foreach (string f in Directory.GetFiles(macros))
				File.Copy(f, Path.Combine(resources, "data/scenario/ks_jp", Path.GetFileName(f)));
			File.WriteAllText(Path.Combine(resources, "data/scenarioFD/ks_en/seventh_scenario.txt"), text);
			return StandIn.Engine.ResourcesFolder = resources;
		}

		/// <summary>Holds a key for one frame and lets the screens react.</summary>
		public static void Key(params string[] keys)
		{
			foreach (string key in keys)
			{
				StandIn.Engine.Press(key);
				StandIn.Engine.Frames(2);
			}
		}

		/// <summary>Selects the object (the EventSystem's selection) and presses Enter on it.</summary>
		public static void Choose(GameObject obj)
		{
			EventSystem.current.SetSelectedGameObject(obj);
			Key("enter");
		}

		public static bool RunUntil(Func<bool> done, int frames = 600)
		{
			for (int i = 0; i < frames && !done(); i++) StandIn.Engine.Frame();
			return done();
		}

		/// <summary>The system data file as saved, read back into UserData.</summary>
		public static void ReloadSavedSystemData()
		{
			byte[] bytes = File.ReadAllBytes(NovelSceneMain.GetSaveDirName() + "/master.sav");
			UserData.Instance.SetToDefaultConfig();
			UserData.Instance.LoadSystemData(ref bytes);
		}

		public static string ScriptRoot()
		{
			return MyApplication.Event.NovelUtil.script_root_path;
		}

		public static string Script()
		{
			return TransitionManager.Instance.novelscene_init_data_.script_name;
		}

		public static MyApplication.Label.BGM PlayingBGM()
		{
			return SoundManager.Instance.GetPlayingBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
		}

		/// <summary>No script threw or logged an error on the way.</summary>
		public static void NoErrors()
		{
			string error = StandIn.Engine.Log.Find(l => l.StartsWith("Exception") || l.StartsWith("Error"));
			Xunit.Assert.True(error == null, error);
		}
	}
}
