// A play session: boots the game, holds the keys a person presses (one a line) and runs frames until
// the screen waits for the player again, printing what a person would see (View).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MyApplication;
using MyApplication.Event;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public class Session
	{
		/// <summary>Frames without anything new on screen and nothing on its way after which the game waits.</summary>
		public const int QuietFrames = 40;
		/// <summary>The most frames run for one key.</summary>
		public const int MaxFrames = 60 * 120;

		static readonly Dictionary<string, string> keyNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
			{ "", "enter" }, { "enter", "enter" }, { "return", "enter" },
			{ "up", "upArrow" }, { "down", "downArrow" }, { "left", "leftArrow" }, { "right", "rightArrow" },
			{ "esc", "escape" }, { "escape", "escape" }, { "space", "space" },
			{ "ctrl", "leftCtrl" }, { "leftctrl", "leftCtrl" },
		};
		static readonly FieldInfo fadeMachine = typeof(FadeManager).GetField("stateMachine_", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly FieldInfo currentCommand = typeof(EventScriptParser).GetField("current_command_", BindingFlags.Instance | BindingFlags.NonPublic);

		readonly View view;
		readonly string script;
		bool started;

		public Session(TextWriter output, string script)
		{
			view = new View(output);
			this.script = script;
		}

		/// <summary>What is printed, as the person saw it.</summary>
		public View View { get { return view; } }

		/// <summary>
		/// Boots as the engine does: registrations, the managers and GlobalObjectCreator, then SplashScene
		/// (system data loaded, or written on a first run). A scene asked for that isn't built (the
		/// first-language or the title scene) is printed; the first one starts the script as the title's
		/// start button does. Runs until the screen waits.
		/// </summary>
		public void Boot()
		{
			Engine.SceneLoaded += OnSceneLoaded;
			Player.Boot.Register();
			Player.Boot.CreateManagers();
			SceneManager.LoadScene("SplashScene");
			Run();
		}

		void OnSceneLoaded(string name)
		{
			view.Print("[scene] " + name);
			if (name == "SplashScene" || name == "NovelScene" || started) return;
			started = true;
			Player.Boot.Start(script);
		}

		/// <summary>A key as a line of input: empty is Enter, otherwise a key's name. False when it names no key.</summary>
		public bool Key(string line)
		{
			string key = line.Trim();
			string name;
			if (keyNames.TryGetValue(key, out name)) key = name;
			else if (!(key.Length == 1 && char.IsLetterOrDigit(key[0])) && !keyNames.ContainsValue(key)) return false;
			Engine.Press(key);
			Run();
			return true;
		}

		/// <summary>Runs frames until the screen waits for the player (or MaxFrames).</summary>
		public void Run()
		{
			int quiet = 0;
			for (int i = 0; i < MaxFrames; i++) {
				Engine.Frame();
				bool changed = view.Observe();
				quiet = changed || Busy() || Loading() ? 0 : quiet + 1;
				if (quiet >= QuietFrames) return;
			}
		}

		/// <summary>
		/// The splash is on, the script is asked for and not yet there, a quick save, a save or a page load
		/// is running (unless a dialog's buttons ask the player on its way), a scene change is on its way,
		/// or the screen is fading.
		/// </summary>
		bool Loading()
		{
			if (Engine.ActiveScene == "SplashScene" || (started && !Engine.LoadedScenes.Contains("NovelScene"))) return true;
			if (!Asking() && (NovelSceneMain.is_quick_saving_or_loading || (SaveRequestManager.Instance != null && SaveRequestManager.Instance.IsSaving))) return true;
			if (TransitionManager.Instance != null && TransitionManager.Instance.IsChanging()) return true;
			// Before its first fade the manager counts as changing: only a fade on its way counts.
			FadeManager fade = FadeManager.Instance;
			if (fade == null) return false;
			object machine = fadeMachine.GetValue(fade);
			return machine != null && machine.GetType().GetMethod("GetCurrentState").Invoke(machine, null).ToString() != "NONE" && fade.isChanging();
		}

		/// <summary>The CommonDialog's buttons wait for the player's answer.</summary>
		static bool Asking()
		{
			GameObject g = GameObject.Find("CommonDialog");
			CommonDialog dialog = g != null ? g.GetComponent<CommonDialog>() : null;
			return dialog != null && dialog.IsActive() && !dialog.IsFinished;
		}

		/// <summary>
		/// The game is on its way without the player: a panel still fading in or out, or the novel scene's
		/// script running a command that isn't a wait for a click or a choice, still putting text, or
		/// turning the pages in auto or skip mode.
		/// </summary>
		static bool Busy()
		{
			foreach (uTools.uTweener tween in UnityEngine.Object.FindObjectsOfType<uTools.uTweener>())
				if (tween.enabled) return true;
			GameObject p = GameObject.Find("EventScriptParser");
			EventScriptParser parser = p != null ? p.GetComponent<EventScriptParser>() : null;
			if (parser == null || parser.PauseFlag) return false;
			object command = currentCommand.GetValue(parser);
			if (command == null) return false;
			string type = command.GetType().Name;
			if (type != "WaitClickCommand" && type != "PageCommand" && type != "ChoiceExecCommand") return true;
			if (type == "ChoiceExecCommand") return !GameObject.Find("SelectionMenu").GetComponent<SelectionMenu>().IsActive();
			return parser.IsAutoMode || parser.IsSkipMode
				|| !GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().is_textput_end();
		}
	}
}
