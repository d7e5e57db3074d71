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

		/// <summary>Prints what changed on screen since the last call; true when anything was printed.</summary>
		public bool Observe()
		{
			printed = false;
			ObserveBgm();
			ObserveDialog();
			ObserveNovel();
			ObserveScreens();
			ObserveAchievements();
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

			ObserveSelected();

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

		/// <summary>The menu screens opened from prefabs (Prefabs): the save or load menu, the options, the voice save menu.</summary>
		void ObserveScreens()
		{
			string now = "";
			SaveMenu save = UnityEngine.Object.FindObjectOfType<SaveMenu>();
			if (save != null) now = save.transform.Find("SaveModeBG").gameObject.activeSelf ? "[save menu]" : "[load menu]";
			else if (UnityEngine.Object.FindObjectOfType<OptionMenuRoot>() != null) now = "[options]";
			else if (UnityEngine.Object.FindObjectOfType<VoiceSave>() != null) now = "[voice save menu]";
			if (now == screen) return;
			Print(now != "" ? now : screen.Replace("]", " closed]"));
			screen = now;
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

		static string Label(GameObject g)
		{
			TextMeshProUGUI text = g.GetComponentInChildren<TextMeshProUGUI>();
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
