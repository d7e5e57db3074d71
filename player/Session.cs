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
		static readonly FieldInfo nextScene = typeof(TransitionManager).GetField("nextScene_", BindingFlags.Instance | BindingFlags.NonPublic);

		readonly View view;

		public Session(TextWriter output)
		{
			view = new View(output);
		}

		/// <summary>What is printed, as the person saw it.</summary>
		public View View { get { return view; } }

		/// <summary>The game has quit (the title's Quit).</summary>
		public bool Quit { get { return Engine.QuitRequested; } }

		/// <summary>
		/// Boots as the engine does: registrations, the managers and GlobalObjectCreator, then SplashScene
		/// (system data loaded, or written on a first run), which goes on to the first-language menu or the
		/// title by itself. Each scene loaded is printed. Runs until the screen waits.
		/// </summary>
		public void Boot()
		{
			Engine.SceneLoaded += view.Scene;
			Player.Boot.Register();
			Player.Boot.CreateManagers();
			SceneManager.LoadScene("SplashScene");
			Run();
		}

		/// <summary>
		/// A line of input: empty is Enter, "click NAME" clicks the object of that name on screen,
		/// otherwise a key's name. False when it names no key or no object on screen.
		/// </summary>
		public bool Key(string line)
		{
			string key = line.Trim();
			string name;
			if (key.StartsWith("click ")) {
				GameObject obj = GameObject.Find(key.Substring(6).Trim());
				if (obj == null) return false;
				Click(obj);
			} else {
				if (keyNames.TryGetValue(key, out name)) key = name;
				else if (!(key.Length == 1 && char.IsLetterOrDigit(key[0])) && !keyNames.ContainsValue(key)) return false;
				Engine.Press(key);
			}
			Run();
			return true;
		}

		/// <summary>A mouse click on an object: its pointer-click handlers, then a frame.</summary>
		public static void Click(GameObject obj)
		{
			foreach (UnityEngine.EventSystems.IPointerClickHandler h in obj.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>())
				h.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
			Engine.Frame();
		}

		/// <summary>Runs frames until the screen waits for the player (or MaxFrames), or the game quits.</summary>
		public void Run()
		{
			int quiet = 0;
			for (int i = 0; i < MaxFrames && !Quit; i++) {
				Engine.Frame();
				bool changed = view.Observe();
				quiet = changed || Busy() || Loading() ? 0 : quiet + 1;
				if (quiet >= QuietFrames) return;
			}
		}

		/// <summary>
		/// The splash is on, a quick save, a save or a page load is running (unless a dialog's buttons ask
		/// the player on its way), the novel scene is asked for and not yet there, or the screen is fading.
		/// </summary>
		static bool Loading()
		{
			if (Engine.ActiveScene == "SplashScene") return true;
			if (!Asking() && (NovelSceneMain.is_quick_saving_or_loading || (SaveRequestManager.Instance != null && SaveRequestManager.Instance.IsSaving))) return true;
			if (TransitionManager.Instance != null && nextScene.GetValue(TransitionManager.Instance).ToString() != "SCENE_INVALID") return true;
			// Before its first fade the manager counts as changing: only a fade on its way counts.
			FadeManager fade = FadeManager.Instance;
			if (fade == null) return false;
			object machine = fadeMachine.GetValue(fade);
			return machine != null && machine.GetType().GetMethod("GetCurrentState").Invoke(machine, null).ToString() != "NONE" && fade.isChanging();
		}

		/// <summary>
		/// A menu screen is changing (a tab turning, the title's first reveal, a way out): it is not active,
		/// and no dialog, menu opened over it or the concert hall's lyrics wait for the player instead.
		/// </summary>
		static bool Changing()
		{
			ButtonGroup menu = UnityEngine.Object.FindObjectOfType<OptionMenuRoot>();
			if (menu == null) menu = View.SceneMenu(out _);
			if (menu == null || menu.IsActive() || Asking()) return false;
			if (UnityEngine.Object.FindObjectOfType<SaveMenu>() != null || UnityEngine.Object.FindObjectOfType<VoiceSave>() != null) return false;
			GameObject lyrics = GameObject.Find("MainImage");
			return lyrics == null || !lyrics.GetComponent<TweenDispControl>().is_disp();
		}

		/// <summary>The CommonDialog's buttons wait for the player's answer.</summary>
		static bool Asking()
		{
			GameObject g = GameObject.Find("CommonDialog");
			CommonDialog dialog = g != null ? g.GetComponent<CommonDialog>() : null;
			return dialog != null && dialog.IsActive() && !dialog.IsFinished;
		}

		/// <summary>
		/// The game is on its way without the player: a panel still fading in or out, a menu screen changing, or the novel scene's
		/// script running a command that isn't a wait for a click or a choice, still putting text, or
		/// turning the pages in auto or skip mode.
		/// </summary>
		static bool Busy()
		{
			foreach (uTools.uTweener tween in UnityEngine.Object.FindObjectsOfType<uTools.uTweener>())
				if (tween.enabled) return true;
			if (Changing()) return true;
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
