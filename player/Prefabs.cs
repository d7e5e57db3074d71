// The menu prefabs the screens load by Resources.Load ("SaveMenu", "VoiceSaveMenu", "OptionMenuRoot") and
// the parts they are made of: the objects the scripts look up by name, with the components they get, the
// arrows' navigation and no layout values but the few positions the engine's automatic navigation goes by.
using System;
using System.Collections.Generic;
using MyApplication;
using MyApplication.Label;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static class Prefabs
	{
		/// <summary>
		/// The save/load menu (the pause menu's Save and Load, the title's Load): 20 slots in rows of four, the page tab, the
		/// info texts, the mode backgrounds and titles, the caption bar and the background movie.
		/// </summary>
		public static void BuildSaveMenu(GameObject g)
		{
			g.AddComponent<SpriteHolder>().sprite_list = new[] { (Sprite)BlankAssets.Create(typeof(Sprite), "slot_bg") };
			g.AddComponent<Animator>();
			var spinners = new Image[SaveMenu.PAGE_IMAGE_NUM];
			var slots = new Selectable[spinners.Length];
			for (int i = 0; i < spinners.Length; i++) {
				GameObject slot = Scenes.Obj(g, "saveslot" + i.ToString("00"), typeof(CanvasGroup));
				GameObject button = Scenes.Obj(slot, "Button", typeof(MyButton));
				Text(button, "Text");
				slots[i] = button.GetComponent<MyButton>();
				foreach (string part in new[] { "Image", "NoData", "New", "Shine" }) Picture(slot, part);
				spinners[i] = Picture(slot, "Spinner").GetComponent<Image>();
			}
			Scenes.Grid(4, slots);
			Tab(g, "PageTab", 8);
			foreach (string info in new[] { "Info_Title", "Info_Datetime", "Info_Message" }) Text(g, info);
			foreach (string part in new[] { "LoadModeBG", "LoadModeTitle", "SaveModeBG", "SaveModeTitle" }) Picture(g, part);
			Scenes.Obj(g, "ButtonCaption", typeof(ButtonCaptionUI));
			Video(g);
			g.AddComponent<SaveMenu>().spinners = spinners;
		}

		/// <summary>The voice save menu (the backlog's voice save, the extras' voice collection): six slots in its MenuItemList.</summary>
		public static void BuildVoiceSaveMenu(GameObject g)
		{
			Scenes.Tweened(g).AddComponent<TweenDispControl>();
			GameObject list = Scenes.Obj(g, "MenuItemList");
			for (int y = 0; y < 6; y++) {
				GameObject item = Scenes.Obj(list, "Item0_" + y);
				foreach (string text in new[] { "Text_", "Text2", "Text_speaker" }) Scenes.Obj(item, text, typeof(TextMeshProUGUI), typeof(FontReplacer));
				Text(item, "Text_num");
			}
			list.AddComponent<MenuItemList>();
			Picture(Scenes.Obj(g, "BG_Save"), "Title");
			Picture(Scenes.Obj(g, "BG_Play"), "Title");
			Scenes.Obj(g, "ButtonCaption", typeof(ButtonCaptionUI));
			Scenes.Obj(g, "Scroller");
			Video(g);
			g.AddComponent<VoiceSave>();
		}

		/// <summary>
		/// The options screen (the pause menu's Options, or the options scene's root): the five tab groups
		/// under "Menu/MenuGroups" with their settings and their labels' message ids, the main tab, the footer, the clickable "Title", the
		/// caption bar and the background movie.
		/// </summary>
		public static void BuildOptionMenuRoot(GameObject g)
		{
			g.AddComponent<Animator>();
			// Placed for the arrows: the main tab above the settings, the clickable title and the caption bar aside.
			Scenes.At(Picture(g, "Title", typeof(MyButton)), -800, 400);
			Video(g);
			Scenes.At(Scenes.Obj(g, "ButtonCaption", typeof(ButtonCaptionUI)), 0, -1000);
			Text(Scenes.Tweened(Scenes.Obj(g, "Footer", typeof(TweenDispControl))), "FooterText");
			Scenes.At(Tab(g, "MainTab", 5), 0, 100);
			GameObject groups = Scenes.Obj(Scenes.Obj(g, "Menu"), "MenuGroups");

			GameObject sound = Scenes.Obj(groups, "SoundOptionGroup");
			Scenes.Labelled(Slider(sound, "BGMVolume"), SystemMessage.CONFIG_BGM_VOL);
			Scenes.Labelled(Slider(sound, "VoiceVolume"), SystemMessage.CONFIG_VOICE_VOL);
			Scenes.Labelled(Slider(sound, "SEVolume"), SystemMessage.CONFIG_SE_VOL);
			Scenes.Labelled(Tab(sound, "BGMAutoControll", 2), SystemMessage.CONFIG_AUTO_BGM, SystemMessage.CONFIG_OFF, SystemMessage.CONFIG_ON);

			GameObject voice = Scenes.Obj(groups, "VoiceOptionGroup");
			foreach (string chara in new[] { "Giselle", "Michel", "Nellie", "Mell", "Jacopo", "Morgana", "Yukimasa", "Pauline", "Maria", "Other" }) {
				Scenes.Obj(voice, chara + "Button", typeof(Image), typeof(MenuItemToggle));
				GameObject name = Scenes.Obj(voice, chara + "Name");
				Text(name, "Text");
				Text(name, "TextLight");
			}

			GameObject text = Scenes.Obj(groups, "TextOptionGroup");
			Scenes.Labelled(Slider(text, "TextDispSpeed"), SystemMessage.CONFIG_TEXT_SPEED);
			Scenes.Labelled(Slider(text, "TextAutoSpeed"), SystemMessage.CONFIG_AUTO_TEXT_SPEED);
			Scenes.Labelled(Slider(text, "WindowAlpha"), SystemMessage.CONFIG_WIN_TRANSPA);
			Scenes.Labelled(Tab(text, "SkipMode", 2), SystemMessage.CONFIG_SKIP_MODE, SystemMessage.CONFIG_SKIP_MODE_ALL, SystemMessage.CONFIG_SKIP_MODE_READ);
			Scenes.Labelled(Tab(text, "StopSkipOnSelect", 2), SystemMessage.CONFIG_SKIP_AUTO_STOP, SystemMessage.CONFIG_ON, SystemMessage.CONFIG_OFF);

			GameObject system = Scenes.Obj(groups, "SystemOptionGroup");
			Scenes.Labelled(Select(system, "LanguageSelect"), SystemMessage.CONFIG_LANG_SEL);
			Scenes.Labelled(Select(system, "DecideButtonSwap"), SystemMessage.CONFIG_BUTTON_LAYOUT);
			Scenes.Labelled(Select(system, "Resolution"), SystemMessage.CONFIG_RESOLUTION);
			Scenes.Labelled(Select(system, "FullScreen"), SystemMessage.CONFIG_FULLSCREEN);
			GameObject auto_save = Scenes.Labelled(Tab(system, "AutoSave", 2), SystemMessage.CONFIG_AUTO_SAVE, SystemMessage.CONFIG_AUTO_SAVE_SEL, SystemMessage.CONFIG_AUTO_SAVE_CHAPTER);
			for (int i = 0; i < 2; i++) Text(auto_save.transform.Find("Item" + i).gameObject, "Text_toggle");

			GameObject guide = Scenes.Obj(groups, "GuideOptionGroup");
			Picture(guide, "BG");
			Picture(guide, "BG_PC");
			foreach (string name in new[] { "ButtonImageOnly", "ButtonImageOnlyPS4", "ButtonImageOnlyXB" }) {
				GameObject buttons = Scenes.Obj(guide, name);
				Scenes.Obj(buttons, "Button_for_JP");
				Scenes.Obj(buttons, "Button_for_WW");
			}
			// Each tab's settings one under another, Up from the first back to the main tab.
			foreach (Transform group in groups.transform) {
				var rows = new List<Selectable>();
				int y = 0;
				foreach (Transform row in group) {
					if (row.GetComponent<Selectable>() == null) continue;
					Scenes.At(row.gameObject, 0, y -= 100);
					if (row.name != "VoiceVolume" && row.name != "BGMAutoControll") rows.Add(row.GetComponent<Selectable>());	// those two are hidden on this platform
				}
				if (rows.Count == 0) continue;
				Scenes.Column(rows.ToArray());
				Navigation nav = rows[0].navigation;
				nav.selectOnUp = g.transform.Find("MainTab").GetComponent<Selectable>();
				rows[0].navigation = nav;
			}
			g.AddComponent<OptionMenuRoot>();
		}

		/// <summary>A text label.</summary>
		public static GameObject Text(GameObject parent, string name)
		{
			return Scenes.Obj(parent, name, typeof(TextMeshProUGUI));
		}

		/// <summary>An Image showing a blank sprite of the object's name.</summary>
		public static GameObject Picture(GameObject parent, string name, params Type[] components)
		{
			GameObject obj = Scenes.Obj(parent, name, components);
			obj.AddComponent<Image>().sprite = (Sprite)BlankAssets.Create(typeof(Sprite), name);
			return obj;
		}

		/// <summary>A MenuItemTab with items "Item0".. (each "Text", "Text2" and its "Selected" image).</summary>
		public static GameObject Tab(GameObject parent, string name, int items)
		{
			GameObject tab = Scenes.Obj(parent, name, typeof(Image));
			for (int i = 0; i < items; i++) {
				GameObject item = Scenes.Obj(tab, "Item" + i);
				Text(item, "Text");
				Text(item, "Text2");
				Scenes.Obj(item, "Selected", typeof(Image));
			}
			tab.AddComponent<MenuItemTab>();	// it lists its items when it wakes
			return tab;
		}

		/// <summary>A MenuItemSelect: its arrows with their shine, "LabelText", "Text" and "Text2".</summary>
		public static GameObject Select(GameObject parent, string name)
		{
			GameObject s = Scenes.Obj(parent, name, typeof(Image), typeof(Animator));
			Scenes.Obj(Scenes.Obj(s, "RightArrow", typeof(Image)), "RightArrowShine", typeof(Image));
			Scenes.Obj(Scenes.Obj(s, "LeftArrow", typeof(Image)), "LeftArrowShine", typeof(Image));
			Text(s, "LabelText");
			Text(s, "Text");
			Text(s, "Text2");
			s.AddComponent<MenuItemSelect>();
			return s;
		}

		/// <summary>A MenuItemSlider with its "Value_Text".</summary>
		public static GameObject Slider(GameObject parent, string name)
		{
			GameObject s = Scenes.Obj(parent, name, typeof(Image), typeof(MenuItemSlider));
			Text(s, "Value_Text");
			return s;
		}

		/// <summary>The menus' looping background movie: "VideoPlayerSub" beside its "MovieImage".</summary>
		public static void Video(GameObject parent)
		{
			Scenes.Obj(parent, "MovieImage", typeof(RawImage));
			Scenes.Obj(parent, "VideoPlayerSub", typeof(VideoPlayerControl));
		}
	}
}
