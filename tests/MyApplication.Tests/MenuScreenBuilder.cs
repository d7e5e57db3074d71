// Builds what the menu screens look up by name (the scene and prefab objects, which are not written here)
// on the managers the player makes, and drives them with keys and clicks. Shared by the menu tests.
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
		/// <summary>The managers as the player makes them, saves in a fresh HOME; the novel scene loads empty.
		/// Messages ("id,text") the tables lack are added to a copy of them.</summary>
		public static void Boot(params string[] messages)
		{
			string home = Directory.CreateTempSubdirectory("menus").FullName;
			Environment.SetEnvironmentVariable("HOME", home);
			if (messages.Length > 0) AddMessages(home, messages);
			Player.Boot.Register();
			StandIn.Engine.RegisterScene("NovelScene", () => { });
			Player.Boot.CreateManagers();
			StandIn.Engine.Frame();
			MyApplication.Event.NovelUtil.script_root_path = "";	// static: forget the last test's
		}

		static void AddMessages(string home, string[] messages)
		{
			string data = Path.Combine(home, "Data");
			Directory.CreateDirectory(data);
			foreach (string f in Directory.GetFiles(StandIn.Engine.DataFolder)) File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
			string table = Path.Combine(data, "SystemMessageData.csv");
			string text = File.ReadAllText(table);
			foreach (string row in messages)
			{
				string id = row.Substring(0, row.IndexOf(','));
				if (text.Contains("\n" + id + ",")) continue;
				string message = row.Substring(id.Length);
				File.AppendAllText(table, id + message + message + message + message + message + "\n");
			}
			StandIn.Engine.DataFolder = data;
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
			var obj = new GameObject(name);
			obj.transform.SetParent(parent.transform, false);
			foreach (Type t in components) obj.AddComponent(t);
			return obj;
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

		/// <summary>An Image showing a blank sprite of the object's name.</summary>
		public static GameObject Picture(GameObject parent, string name, params Type[] components)
		{
			GameObject obj = Obj(parent, name, components);
			obj.AddComponent<Image>().sprite = (Sprite)StandIn.BlankAssets.Create(typeof(Sprite), name);
			return obj;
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

		/// <summary>A MenuItemSelect: its arrows with their shine, "LabelText", "Text" and "Text2".</summary>
		public static GameObject Select(GameObject parent, string name)
		{
			GameObject s = Obj(parent, name, typeof(Image), typeof(Animator));
			Obj(Obj(s, "RightArrow", typeof(Image)), "RightArrowShine", typeof(Image));
			Obj(Obj(s, "LeftArrow", typeof(Image)), "LeftArrowShine", typeof(Image));
			TextLabel(s, "LabelText");
			TextLabel(s, "Text");
			TextLabel(s, "Text2");
			s.AddComponent<MenuItemSelect>();
			return s;
		}

		/// <summary>A MenuItemTab with items "Item0".. (each "Text", "Text2" and its "Selected" image).</summary>
		public static GameObject Tab(GameObject parent, string name, int items)
		{
			GameObject tab = Obj(parent, name, typeof(Image));
			for (int i = 0; i < items; i++)
			{
				GameObject item = Obj(tab, "Item" + i);
				TextLabel(item, "Text");
				TextLabel(item, "Text2");
				Obj(item, "Selected", typeof(Image));
			}
			tab.AddComponent<MenuItemTab>();	// it lists its items when it wakes
			return tab;
		}

		/// <summary>A MenuItemSlider with its "Value_Text".</summary>
		public static GameObject Slider(GameObject parent, string name)
		{
			GameObject s = Obj(parent, name, typeof(Image), typeof(MenuItemSlider));
			TextLabel(s, "Value_Text");
			return s;
		}

		/// <summary>The menus' looping background movie: "VideoPlayerSub" beside its "MovieImage".</summary>
		public static void Video(GameObject parent)
		{
			Obj(parent, "MovieImage", typeof(RawImage));
			Obj(parent, "VideoPlayerSub", typeof(VideoPlayerControl));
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

		/// <summary>The save menu's messages the tables lack (pass them to Boot).</summary>
		public static readonly string[] SaveMenuMessages = { "2293757,Quick", "6946635,Auto" };

		/// <summary>The "SaveMenu" prefab as SaveMenu finds it: 20 slots, the page tab, the info texts, the mode
		/// backgrounds and titles, the caption bar and the background movie.</summary>
		public static void SaveMenuPrefab(GameObject g)
		{
			g.AddComponent<SpriteHolder>().sprite_list = new[] { (Sprite)StandIn.BlankAssets.Create(typeof(Sprite), "slot_bg") };
			g.AddComponent<Animator>();
			var spinners = new Image[SaveMenu.PAGE_IMAGE_NUM];
			for (int i = 0; i < SaveMenu.PAGE_IMAGE_NUM; i++)
			{
				GameObject slot = Obj(g, "saveslot" + i.ToString("00"), typeof(CanvasGroup));
				TextLabel(Obj(slot, "Button", typeof(MyButton)), "Text");
				foreach (string part in new[] { "Image", "NoData", "New", "Shine" }) Picture(slot, part);
				spinners[i] = Picture(slot, "Spinner").GetComponent<Image>();
			}
			Tab(g, "PageTab", 8);
			foreach (string info in new[] { "Info_Title", "Info_Datetime", "Info_Message" }) TextLabel(g, info);
			foreach (string part in new[] { "LoadModeBG", "LoadModeTitle", "SaveModeBG", "SaveModeTitle" }) Picture(g, part);
			Obj(g, "ButtonCaption", typeof(ButtonCaptionUI));
			Video(g);
			g.AddComponent<SaveMenu>().spinners = spinners;
		}

		/// <summary>The options screen ("OptionMenuRoot": the scene's root or the prefab the pause menu opens):
		/// the five tab groups under "Menu/MenuGroups" with their settings, the main tab, the footer, the
		/// clickable "Title", the caption bar and the background movie.</summary>
		public static void OptionMenuPrefab(GameObject g)
		{
			g.AddComponent<Animator>();
			Picture(g, "Title", typeof(MyButton));
			Video(g);
			Obj(g, "ButtonCaption", typeof(ButtonCaptionUI));
			TextLabel(Panel(g, "Footer"), "FooterText");
			Tab(g, "MainTab", 5);
			GameObject groups = Obj(Obj(g, "Menu"), "MenuGroups");

			GameObject sound = Obj(groups, "SoundOptionGroup");
			foreach (string name in new[] { "BGMVolume", "VoiceVolume", "SEVolume" }) Slider(sound, name);
			Tab(sound, "BGMAutoControll", 2);

			GameObject voice = Obj(groups, "VoiceOptionGroup");
			foreach (string chara in new[] { "Giselle", "Michel", "Nellie", "Mell", "Jacopo", "Morgana", "Yukimasa", "Pauline", "Maria", "Other" })
			{
				Obj(voice, chara + "Button", typeof(Image), typeof(MenuItemToggle));
				GameObject name = Obj(voice, chara + "Name");
				TextLabel(name, "Text");
				TextLabel(name, "TextLight");
			}

			GameObject text = Obj(groups, "TextOptionGroup");
			foreach (string name in new[] { "TextDispSpeed", "TextAutoSpeed", "WindowAlpha" }) Slider(text, name);
			Tab(text, "SkipMode", 2);
			Tab(text, "StopSkipOnSelect", 2);

			GameObject system = Obj(groups, "SystemOptionGroup");
			foreach (string name in new[] { "LanguageSelect", "DecideButtonSwap", "Resolution", "FullScreen" }) Select(system, name);
			GameObject auto_save = Tab(system, "AutoSave", 2);
			for (int i = 0; i < 2; i++) TextLabel(auto_save.transform.Find("Item" + i).gameObject, "Text_toggle");

			GameObject guide = Obj(groups, "GuideOptionGroup");
			Picture(guide, "BG");
			Picture(guide, "BG_PC");
			foreach (string name in new[] { "ButtonImageOnly", "ButtonImageOnlyPS4", "ButtonImageOnlyXB" })
			{
				GameObject buttons = Obj(guide, name);
				Obj(buttons, "Button_for_JP");
				Obj(buttons, "Button_for_WW");
			}
			g.AddComponent<OptionMenuRoot>();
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
