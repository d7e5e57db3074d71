// The scenes the player builds: the objects the scripts look up by name (GameObject.Find,
// transform.Find), with the components they get and no layout values. Each root is built inactive
// and woken at the end, as a scene's objects wake together when it loads.
using System;
using System.Collections.Generic;
using MyApplication;
using MyApplication.Event;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using uTools;

namespace Player
{
	public static class Scenes
	{
		static readonly List<GameObject> roots = new List<GameObject>();

		/// <summary>SplashScene: the SplashScreen script and the CommonDialog it shows its messages in.</summary>
		public static void BuildSplashScene()
		{
			Root("SplashScreen", typeof(global::SplashScreen));
			CommonDialog();
			WakeRoots();
		}

		/// <summary>NovelScene: the scene root, the parser, the pages, the message layer, menus and effects.</summary>
		public static void BuildNovelScene()
		{
			Root("NovelSceneRoot", typeof(NovelSceneMain), typeof(NovelPageManager));
			Root("EventScriptParser", typeof(EventScriptParser));

			// The two pages the scripts draw on, their cameras, and the render images that show them.
			Root("Page00Canvas", typeof(CanvasScaler));
			Root("Page01Canvas", typeof(CanvasScaler));
			Root("Page00Camera", typeof(Camera));
			Root("Page01Camera", typeof(Camera));
			GameObject render = Root("MainRenderCanvas", typeof(CanvasScaler));
			Obj(render, "RawImage00", typeof(RawImage), typeof(QuakeControl));
			Obj(render, "RawImage01", typeof(RawImage), typeof(QuakeControl));

			// The message layer: window, speaker plate, face image.
			GameObject layer = Tweened(Root("MessageLayerCanvas", typeof(TweenDispControl)));
			GameObject window = Tweened(Obj(layer, "MessageWindow", typeof(CommonMesWin)));
			Obj(window, "Image", typeof(Image));
			Obj(window, "Text", typeof(TextMeshProUGUI), typeof(TextPutTMPro), typeof(HyphenationJpnTMPro));
			Obj(window, "Ruby");
			GameObject speaker = Tweened(Obj(layer, "SpeakerWindow", typeof(TweenDispControl)));
			Obj(speaker, "Image", typeof(Image));
			Obj(speaker, "Text", typeof(TextMeshProUGUI));
			GameObject face = Obj(layer, "FaceImageControl", typeof(FaceImageControl));
			Tweened(Obj(face, "FaceImage00", typeof(Image), typeof(TweenDispControl)));
			Tweened(Obj(face, "FaceImage01", typeof(Image), typeof(TweenDispControl)));

			// Choices and the pause menu.
			GameObject selection = Root("SelectionMenu", typeof(SelectionMenu), typeof(CanvasGroup), typeof(uTweenAlpha));
			for (int i = 0; i < 5; i++) Item(selection, "Button" + i);
			GameObject pause = Root("PauseMenu", typeof(SubMenuBase), typeof(Animator));
			var items = new List<MyButton>();
			for (int i = 0; i < 7; i++) items.Add(Item(pause, "Button" + i));
			Column(items);

			// The mouse's way to the pause menu: not reached by the arrow keys.
			GameObject pause_button = Tweened(Root("PauseButton", typeof(Button), typeof(TweenDispControl)));
			pause_button.GetComponent<Button>().navigation = new Navigation { mode = Navigation.Mode.None };
			Obj(pause_button, "Text", typeof(TextMeshProUGUI));
			Obj(pause_button, "Text2", typeof(TextMeshProUGUI));

			// The playback bar (fast, auto, skip, quick save and load, back skip, voice) and the auto/skip marks.
			GameObject playback = Root("UI_Playback_Root", typeof(UI_Playback), typeof(TweenDispControl), typeof(uTweenValue), typeof(CanvasGroup));
			GameObject fast = Obj(playback, "ButtonFast", typeof(MyButtonLongPress));
			Obj(fast, "Image", typeof(Image));
			foreach (string name in new[] { "ButtonSkip", "ButtonBackSkip", "ButtonVoice" }) Obj(playback, name, typeof(MyButton));
			// These show labels: auto play lights its "Text2" while auto mode is on.
			foreach (string name in new[] { "ButtonAutoPlay", "ButtonQuickSave", "ButtonQuickLoad" }) {
				GameObject b = Obj(playback, name, typeof(MyButton));
				Obj(b, "Text", typeof(TextMeshProUGUI));
				Obj(b, "Text2", typeof(TextMeshProUGUI));
			}
			GameObject auto = Root("AutoPlayUI", typeof(AutoPlayUI));
			foreach (string name in new[] { "Fast", "Rotary", "Auto" }) Tweened(Obj(auto, name, typeof(TweenDispControl)));

			// The backlog.
			// Hidden at first, so not interactable (disp and hide switch it).
			GameObject backlog = Tweened(Root("BackLog", typeof(BackLog), typeof(TweenDispControl)));
			backlog.GetComponent<CanvasGroup>().interactable = false;
			GameObject mask = Obj(backlog, "mask");
			// No width is known for the log's lines: none (a width of 0) keeps them as the script wrote them.
			Obj(mask, "LogText", typeof(TextMeshProUGUI), typeof(HyphenationJpnTMPro)).GetComponent<RectTransform>().sizeDelta = Vector2.zero;
			Obj(mask, "VoicePlayBackObj", typeof(Image));
			Obj(backlog, "UpArrow", typeof(Image));
			Obj(backlog, "DownArrow", typeof(Image));
			Obj(backlog, "ButtonCaption", typeof(ButtonCaptionUI));
			Obj(backlog, "Scroller");

			// Video, petals and the dialog.
			GameObject movie = Root("MovieCanvas");
			Obj(movie, "Video Player", typeof(VideoPlayerControl), typeof(AudioSource));
			Obj(movie, "MovieImage", typeof(RawImage));
			GameObject petal = Root("PetalEffect", typeof(EffectAlpha));
			Obj(petal, "Petal", typeof(ParticleSystem));
			CommonDialog();
			WakeRoots();
		}

		/// <summary>The "CommonDialog" both scenes have: a SubMenuBase with a "text" label and the No and Yes buttons.</summary>
		static void CommonDialog()
		{
			GameObject dialog = Tweened(Root("CommonDialog", typeof(CommonDialog), typeof(TweenDispControl)));
			Obj(dialog, "text", typeof(TextMeshProUGUI));
			Item(dialog, "ButtonNo");
			Item(dialog, "ButtonYes");
		}

		/// <summary>A menu item: a MyButton with its label.</summary>
		static MyButton Item(GameObject parent, string name)
		{
			GameObject item = Obj(parent, name, typeof(MyButton));
			Obj(item, "Text", typeof(TextMeshProUGUI));
			return item.GetComponent<MyButton>();
		}

		/// <summary>Items one under another: Up and Down go to the neighbour (the inspector's explicit navigation).</summary>
		static void Column(List<MyButton> items)
		{
			for (int i = 0; i < items.Count; i++) {
				Navigation nav = new Navigation { mode = Navigation.Mode.Explicit };
				nav.selectOnUp = i > 0 ? items[i - 1] : null;
				nav.selectOnDown = i < items.Count - 1 ? items[i + 1] : null;
				items[i].navigation = nav;
			}
		}

		/// <summary>What TweenDispControl shows and hides through: an alpha tween and a CanvasGroup.</summary>
		internal static GameObject Tweened(GameObject g)
		{
			g.AddComponent<uTweenAlpha>();
			g.AddComponent<CanvasGroup>();
			return g;
		}

		static GameObject Root(string name, params Type[] components)
		{
			var g = new GameObject(name);
			g.SetActive(false);
			foreach (Type t in components) g.AddComponent(t);
			roots.Add(g);
			return g;
		}

		public static GameObject Obj(GameObject parent, string name, params Type[] components)
		{
			var g = new GameObject(name);
			g.transform.SetParent(parent.transform, false);
			foreach (Type t in components) g.AddComponent(t);
			return g;
		}

		static void WakeRoots()
		{
			foreach (GameObject g in roots) g.SetActive(true);
			roots.Clear();
		}
	}
}
