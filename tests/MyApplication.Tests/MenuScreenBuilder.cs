// Builds what the menu screens look up by name (the scene objects, which are not written here; the
// player's Prefabs give the menu prefabs and their parts) on the managers the player makes, and drives
// them with keys and clicks. Shared by the menu tests.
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
		/// <summary>The managers as the player makes them (with its menu prefabs), saves in a fresh HOME; the
		/// novel scene loads empty.</summary>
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

		/// <summary>Wakes the root and runs frames until its screen has started and faded in.</summary>
		public static GameObject Wake(GameObject root, int frames = 40)
		{
			root.SetActive(true);
			StandIn.Engine.Frames(frames);
			return root;
		}

		public static GameObject Obj(GameObject parent, string name, params Type[] components)
		{
			return Player.Scenes.Obj(parent, name, components);
		}

		/// <summary>A label: a TextMeshProUGUI with the SystemMessageSetter the screens retarget.</summary>
		public static GameObject TextLabel(GameObject parent, string name)
		{
			return Obj(parent, name, typeof(TextMeshProUGUI), typeof(SystemMessageSetter));
		}

		/// <summary>A MyButton with its two labels "Text" and "Text2".</summary>
		public static GameObject Button(GameObject parent, string name)
		{
			GameObject b = Obj(parent, name, typeof(Image), typeof(MyButton));
			TextLabel(b, "Text");
			TextLabel(b, "Text2");
			return b;
		}

		/// <summary>A panel shown and hidden by TweenDispControl (its alpha tween and CanvasGroup).</summary>
		public static GameObject Panel(GameObject parent, string name, params Type[] components)
		{
			GameObject p = parent == null ? Root(name) : Obj(parent, name);
			p.AddComponent<CanvasGroup>();
			p.AddComponent<uTools.uTweenAlpha>();
			p.AddComponent<TweenDispControl>();
			foreach (Type t in components) p.AddComponent(t);
			return p;
		}

		/// <summary>The scene's "CommonDialog": the "text" label and the No and Yes buttons.</summary>
		public static GameObject Dialog()
		{
			GameObject dialog = Panel(null, "CommonDialog", typeof(CommonDialog));
			Obj(dialog, "text", typeof(TextMeshProUGUI));
			Button(dialog, "ButtonNo");
			Button(dialog, "ButtonYes");
			dialog.SetActive(true);
			return dialog;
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

		/// <summary>A mouse click on a button.</summary>
		public static void Click(GameObject button)
		{
			foreach (IPointerClickHandler h in button.GetComponents<IPointerClickHandler>())
				h.OnPointerClick(new PointerEventData(EventSystem.current));
			StandIn.Engine.Frame();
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
