// What a person would see, printed as lines: each frame Observe compares the screen with what was
// printed last and prints what changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using MyApplication;
using MyApplication.Event;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
	public class View
	{
		static readonly FieldInfo currentCommand = typeof(EventScriptParser).GetField("current_command_", BindingFlags.Instance | BindingFlags.NonPublic);

		readonly TextWriter output;
		readonly List<string> lines = new List<string>();
		bool printed;

		string page = "";
		string speaker = "";
		string bgm = "";
		string choices = "";
		string selected = "";
		string pauseMenu = "";
		string dialog = "";
		string screen = "";
		string screenTitle = "";
		List<KeyValuePair<GameObject, string>> screenItems = new List<KeyValuePair<GameObject, string>>();
		string slot = "";
		string playing = "";
		string lyrics = "";
		int urls;
		bool quit;
		bool backlog;
		bool windowShown = true;
		bool windowSeen;
		bool auto, skip, quake, petals;
		string images = "";
		readonly HashSet<string> achievements = new HashSet<string>();

		public View(TextWriter output)
		{
			this.output = output;
		}

		/// <summary>Every line printed so far.</summary>
		public IReadOnlyList<string> Lines { get { return lines; } }

		public void Print(string line)
		{
			lines.Add(line);
			output.WriteLine(line);
			printed = true;
		}

		/// <summary>A scene was loaded: printed, and all on screen is new.</summary>
		public void Scene(string name)
		{
			Print("[scene] " + name);
			page = speaker = choices = pauseMenu = images = screen = screenTitle = slot = playing = lyrics = "";
			screenItems.Clear();
			backlog = windowSeen = auto = skip = quake = petals = false;
			windowShown = true;
		}

		/// <summary>Prints what changed on screen since the last call; true when anything was printed.</summary>
		public bool Observe()
		{
			printed = false;
			ObserveBgm();
			ObserveDialog();
			ObserveNovel();
			ObserveScreens();
			ObserveSelected();
			for (; urls < StandIn.Engine.OpenedUrls.Count; urls++) Print("[url] " + StandIn.Engine.OpenedUrls[urls]);
			ObserveAchievements();
			if (StandIn.Engine.QuitRequested && !quit) Print("[quit]");
			quit = StandIn.Engine.QuitRequested;
			return printed;
		}

		void ObserveBgm()
		{
			if (SoundManager.Instance == null) return;
			MyApplication.Label.BGM playing = SoundManager.Instance.GetPlayingBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT);
			string name = playing == MyApplication.Label.BGM.INVALID ? "(none)" : BGMLabel.GetFileName(playing);
			if (name == bgm || (bgm == "" && name == "(none)")) return;
			bgm = name;
			Print("[bgm] " + name);
		}

		void ObserveDialog()
		{
			GameObject g = GameObject.Find("CommonDialog");
			string now = "";
			if (g != null && g.GetComponent<TweenDispControl>().is_disp()) {
				now = Plain(TransformExtensions.FindChildObjectRecursive(g, "text").GetComponent<TextMeshProUGUI>().text);
				string buttons = Items(g);
				if (buttons != "") now += "  " + buttons;
			}
			if (now == dialog) return;
			dialog = now;
			if (now != "") Print("[dialog] " + now);
		}

		void ObserveNovel()
		{
			GameObject root = GameObject.Find("NovelSceneRoot");
			if (root == null) return;

			ObserveImages(root.GetComponent<NovelPageManager>());

			GameObject layer = GameObject.Find("MessageLayerCanvas");
			bool shown = layer.GetComponent<TweenDispControl>().is_disp();
			if (shown != windowShown && windowSeen) Print(shown ? "(message window shown)" : "(message window hidden)");
			windowShown = shown;

			ObservePage();

			GameObject selection = GameObject.Find("SelectionMenu");
			string now = selection.GetComponent<SelectionMenu>().IsActive() ? Items(selection, true) : "";
			if (now != choices && now != "") {
				Print("[choice]");
				foreach (string item in now.Split('\n')) Print("  " + item);
			}
			choices = now;

			GameObject pause = GameObject.Find("PauseMenu");
			now = pause.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("DispIn") ? Items(pause) : "";
			if (now != pauseMenu) Print(now != "" ? "[pause menu] " + now : "[pause menu closed]");
			pauseMenu = now;

			bool log = GameObject.Find("BackLog").GetComponent<TweenDispControl>().is_disp();
			if (log && !backlog) {
				Print("[backlog]");
				string text = GameObject.Find("LogText").GetComponent<TextMeshProUGUI>().text;
				foreach (string line in Plain(text).Split('\n'))
					if (line.Trim() != "") Print("  " + line.Trim());
			} else if (!log && backlog) {
				Print("[backlog closed]");
			}
			backlog = log;

			GameObject marks = GameObject.Find("AutoPlayUI");
			bool a = marks.transform.Find("Auto").GetComponent<TweenDispControl>().is_disp();
			if (a != auto) Print(a ? "[auto]" : "[auto off]");
			auto = a;
			bool s = marks.transform.Find("Fast").GetComponent<TweenDispControl>().is_disp();
			if (s != skip) Print(s ? "[skip]" : "[skip off]");
			skip = s;

			bool q = QuakeControlManager.Instance != null && QuakeControlManager.Instance.time_ > 0;
			if (q && !quake) Print("[quake]");
			quake = q;
			bool p = GameObject.Find("PetalEffectClone") != null;
			if (p != petals) Print(p ? "[petals falling]" : "[petals gone]");
			petals = p;
		}

		/// <summary>
		/// The menu screens: those opened from prefabs over a scene (the save or load menu, the options,
		/// the voice save menu) and the scenes' own (the first-language menu, the title, the options scene,
		/// the extras, the concert hall). A screen is printed as it opens with its items in their order (the
		/// title's hidden buttons left out), the options with the shown tab's settings and their values, one
		/// a line; then a changed value alone, and the whole screen again when its items change. The save
		/// menu shows the selected slot's info, the concert hall the song playing and the lyrics.
		/// </summary>
		void ObserveScreens()
		{
			string now = "", title;
			bool oneLine = true;
			var items = new List<KeyValuePair<GameObject, string>>();
			SaveMenu save = UnityEngine.Object.FindObjectOfType<SaveMenu>();
			OptionMenuRoot options = UnityEngine.Object.FindObjectOfType<OptionMenuRoot>();
			ButtonGroup menu = null;
			if (save != null) now = save.transform.Find("SaveModeBG").gameObject.activeSelf ? "[save menu]" : "[load menu]";
			else if (options != null) now = "[options]";
			else if (UnityEngine.Object.FindObjectOfType<VoiceSave>() != null) now = "[voice save menu]";
			else menu = SceneMenu(out now);
			title = now;
			if (options != null && save == null) {
				oneLine = false;
				title += " " + TabValue(GameObject.Find("MainTab"));
				foreach (Transform group in options.transform.Find("Menu/MenuGroups"))
					if (group.gameObject.activeSelf) Rows(group.gameObject, items);
			} else if (menu != null) {
				oneLine = !(menu is ConcertHallMenu);
				Rows(menu.gameObject, items);
			}

			if (now != screen) {
				if (screen != "" && (now == "" || screen.Contains(" menu]"))) Print(screen.Replace("]", " closed]"));
				screen = now;
				screenTitle = "";
			}
			if (save != null) ObserveSlot();
			if (menu is ConcertHallMenu) {
				string now_playing = GameObject.Find("PlayingBGMText").GetComponent<TextMeshProUGUI>().text;
				if (now_playing != playing) Print(now_playing != "" ? "[playing] " + now_playing : "[stopped]");
				playing = now_playing;
				GameObject image = GameObject.Find("MainImage");
				string now_lyrics = image.GetComponent<TweenDispControl>().is_disp() ? image.GetComponent<Image>().sprite.name : "";
				if (now_lyrics != lyrics) Print(now_lyrics != "" ? "[lyrics] " + now_lyrics : "[lyrics closed]");
				lyrics = now_lyrics;
			}

			// A screen's items are read while it waits for the player: not before it has started, nor while it changes.
			ButtonGroup listed = menu != null ? menu : save == null ? options : null;
			if (now == "" || (listed != null && !listed.IsActive())) return;
			if (title != screenTitle || items.Count != screenItems.Count || items.Where((item, i) => item.Key != screenItems[i].Key).Any()) {
				if (oneLine) {
					Print(title + (items.Count > 0 ? " " + string.Join(" | ", items.Select(item => item.Value)) : ""));
				} else {
					Print(title);
					foreach (var item in items) Print("  " + item.Value);
				}
			} else {
				for (int i = 0; i < items.Count; i++)
					if (items[i].Value != screenItems[i].Value) Print("  " + items[i].Value);
			}
			screenTitle = title;
			screenItems = items;
		}

		static readonly (Type type, string name)[] sceneMenus = {
			(typeof(FirstLangSelectMenu), "[language select]"), (typeof(TitleMenuSeventhIndependent), "[title]"),
			(typeof(ExtraMenuSeventh), "[extras]"), (typeof(ConcertHallMenu), "[concert hall]"),
		};

		/// <summary>The scene's own menu screen, with the name it is printed by: the first-language menu, the title, the extras or the concert hall.</summary>
		internal static ButtonGroup SceneMenu(out string name)
		{
			foreach (ButtonGroup menu in UnityEngine.Object.FindObjectsOfType<ButtonGroup>())
				foreach (var m in sceneMenus)
					if (menu.GetType() == m.type) {
						name = m.name;
						return menu;
					}
			name = "";
			return null;
		}

		/// <summary>The save menu's selected slot: its info (title and date) or empty, printed as the selection moves.</summary>
		void ObserveSlot()
		{
			GameObject g = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
			string now = "";
			if (g != null && g.transform.parent != null && g.transform.parent.name.StartsWith("saveslot")) {
				string info = (Text(GameObject.Find("Info_Title").transform, "") + "  " + Text(GameObject.Find("Info_Datetime").transform, "")).Trim();
				now = "[" + g.transform.parent.name.Replace("saveslot", "slot ") + "] " + (info != "" ? info : "(empty)");
			}
			if (now != slot && now != "") Print("  " + now);
			slot = now;
		}

		/// <summary>The screen's settings and buttons in their order, each with its label and value; none of the caption bar's, none without text.</summary>
		static void Rows(GameObject root, List<KeyValuePair<GameObject, string>> rows)
		{
			foreach (Selectable s in root.GetComponentsInChildren<Selectable>()) {
				if (s.GetComponentInParent<ButtonCaptionUI>() != null) continue;
				string label = s.transform.Find("LabelText") != null ? Text(s.transform, "LabelText") : "";
				string value;
				if (s is MenuItemSlider) value = Mathf.RoundToInt(((MenuItemSlider)s).value * 100) + "%";
				else if (s is MenuItemSelect) value = Text(s.transform, "Text") + (s.interactable ? "" : " (locked)");
				else if (s is MenuItemTab) value = label != "" ? TabValue(s.gameObject) : "";	// the concert hall's player buttons: named only as they are selected
				else value = (Text(s.transform, "TextNo") + " " + Label(s.gameObject)).Trim();	// a song: its number and title
				if (value != "") rows.Add(new KeyValuePair<GameObject, string>(s.gameObject, label != "" ? label + ": " + value : value));
			}
		}

		/// <summary>A tab's value: its chosen item's label (an icon's: the cursor's), or each toggle's label with on or off.</summary>
		static string TabValue(GameObject tab)
		{
			var toggles = new List<string>();
			string chosen = "";
			for (int i = 0; tab.transform.Find("Item" + i) != null; i++) {
				Transform item = tab.transform.Find("Item" + i);
				Transform toggle = item.Find("Text_toggle");
				if (toggle != null) toggles.Add(Text(item, "Text") + (toggle.GetComponent<TextMeshProUGUI>().enabled ? " on" : " off"));
				else if (Text(item, "Text2") != "" ? item.Find("Text2").GetComponent<TextMeshProUGUI>().enabled
					: item.Find("Selected").GetComponent<Image>().color.a == 1) chosen = Text(item, "Text");	// icons (the concert hall's player buttons): the cursor's
			}
			return toggles.Count > 0 ? string.Join(", ", toggles) : chosen;
		}

		/// <summary>The plain text of a child's label ("" for the object's own), "" when it has none.</summary>
		static string Text(Transform parent, string child)
		{
			Transform t = child != "" ? parent.Find(child) : parent;
			TextMeshProUGUI text = t != null ? t.GetComponent<TextMeshProUGUI>() : null;
			return text != null ? Plain(text.text).Trim() : "";
		}

		/// <summary>The page of text once it is shown in full and the script waits on it.</summary>
		void ObservePage()
		{
			EventScriptParser parser = GameObject.Find("EventScriptParser").GetComponent<EventScriptParser>();
			object command = currentCommand.GetValue(parser);
			if (command == null) return;
			string type = command.GetType().Name;
			if (type != "WaitClickCommand" && type != "PageCommand" && type != "ChoiceExecCommand" && type != "WaitCommand") return;
			GameObject window = GameObject.Find("MessageWindow");
			if (!window.GetComponent<CommonMesWin>().is_disp() || !window.GetComponent<CommonMesWin>().is_textput_end()) return;
			string text = Shown(window.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
			if (text.Trim() == "") return;
			GameObject plate = GameObject.Find("SpeakerWindow");
			string name = plate.GetComponent<TweenDispControl>().is_disp() ? plate.transform.Find("Text").GetComponent<TextMeshProUGUI>().text.Trim() : "";
			if (text == page && name == speaker) return;
			windowSeen = true;
			if (name == speaker && page != "" && text.StartsWith(page)) {
				foreach (string line in text.Substring(page.Length).TrimStart('\n', ' ').Split('\n')) Print("  " + line);
			} else {
				string[] split = text.Split('\n');
				Print((name != "" ? name + ": " : "") + split[0]);
				for (int i = 1; i < split.Length; i++) Print("  " + split[i]);
			}
			foreach (TextMeshProUGUI ruby in window.transform.Find("Ruby").GetComponentsInChildren<TextMeshProUGUI>())
				Print("  (ruby: " + ruby.text + ")");
			page = text;
			speaker = name;
		}

		void ObserveSelected()
		{
			EventSystem events = EventSystem.current;
			GameObject g = events != null ? events.currentSelectedGameObject : null;
			string now = g != null ? Label(g) : "";
			if (now != selected && now != "") Print("> " + now);
			selected = now;
		}

		void ObserveImages(NovelPageManager pages)
		{
			GameObject fore = pages.GetForePage();
			if (fore == null) return;
			var names = new List<string>();
			foreach (Image image in fore.GetComponentsInChildren<Image>())
				if (image.sprite != null) names.Add(image.sprite.name.Replace("(Clone)", ""));
			string now = string.Join(", ", names);
			if (now == images) return;
			images = now;
			Print("[images] " + (now != "" ? now : "(none)"));
		}

		void ObserveAchievements()
		{
			foreach (string name in Steamworks.SteamUserStats.Achievements)
				if (achievements.Add(name)) Print("[achievement] " + name);
		}

		/// <summary>The labels of a menu's shown items: one a line when numbered, else joined by " | ".</summary>
		static string Items(GameObject menu, bool numbered = false)
		{
			if (menu == null) return "";
			var items = new List<string>();
			foreach (MyButton b in menu.GetComponentsInChildren<MyButton>())
				items.Add(numbered ? (items.Count + 1) + ". " + Label(b.gameObject) : Label(b.gameObject));
			return string.Join(numbered ? "\n" : " | ", items);
		}

		/// <summary>What names an item: its "LabelText", else a tab's chosen item, else its first text.</summary>
		static string Label(GameObject g)
		{
			Transform label = g.transform.Find("LabelText");
			if (label == null && g.GetComponent<MenuItemTab>() != null) return TabValue(g);
			TextMeshProUGUI text = label != null ? label.GetComponent<TextMeshProUGUI>() : g.GetComponentInChildren<TextMeshProUGUI>();
			return text != null ? Plain(text.text).Trim() : g.name;
		}

		/// <summary>
		/// Text as shown: centred lines centred in 60 columns; words in a colour other than white, slanted
		/// or in a size other than the window's are marked &lt;color=#rrggbb&gt;, &lt;i&gt;, &lt;size=n&gt;.
		/// </summary>
		static string Shown(string text)
		{
			var result = new List<string>();
			var colors = new List<string>();
			var sizes = new List<string>();
			int italic = 0;
			bool centred = false;
			foreach (string line in text.Split('\n')) {
				if (line.Contains("<align=\"center\">")) centred = true;
				var shown = new System.Text.StringBuilder();
				var open = new List<string>();
				int visible = 0;
				foreach (Match m in Regex.Matches(line, "<([^>]*)>|[^<]+")) {
					string tag = m.Groups[1].Success ? m.Groups[1].Value.ToLowerInvariant() : null;
					if (tag == null) {
						var want = new List<string>();
						string color = colors.Count > 0 ? colors[colors.Count - 1] : "ffffff";
						if (color != "ffffff") want.Add("color=#" + color);
						if (italic > 0) want.Add("i");
						string size = sizes.Count > 0 ? sizes[sizes.Count - 1] : CommonMesWin.BASE_FONT_SIZE.ToString();
						if (size != CommonMesWin.BASE_FONT_SIZE.ToString()) want.Add("size=" + size);
						if (!want.SequenceEqual(open)) {
							for (int i = open.Count - 1; i >= 0; i--) shown.Append("</" + open[i].Split('=')[0] + ">");
							foreach (string w in want) shown.Append("<" + w + ">");
							open = want;
						}
						shown.Append(m.Value);
						visible += m.Value.Length;
					} else if (tag.StartsWith("color=#")) {
						colors.Add(tag.Substring(7, Math.Min(6, tag.Length - 7)));
					} else if (tag == "/color") {
						if (colors.Count > 0) colors.RemoveAt(colors.Count - 1);
					} else if (tag == "i") {
						italic++;
					} else if (tag == "/i") {
						italic = Math.Max(0, italic - 1);
					} else if (tag.StartsWith("size=")) {
						sizes.Add(tag.Substring(5));
					} else if (tag == "/size") {
						if (sizes.Count > 0) sizes.RemoveAt(sizes.Count - 1);
					}
				}
				for (int i = open.Count - 1; i >= 0; i--) shown.Append("</" + open[i].Split('=')[0] + ">");
				result.Add((centred ? new string(' ', Math.Max(0, (60 - visible) / 2)) : "") + shown);
				if (line.Contains("</align>")) centred = false;
			}
			return string.Join("\n", result);
		}

		static string Plain(string text)
		{
			return Regex.Replace(text ?? "", "<[^>]*>", "");
		}
	}
}
