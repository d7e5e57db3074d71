// The scenes the player builds: the objects the scripts look up by name (GameObject.Find,
// transform.Find), with the components they get, the inspector data they read (labels' message
// ids, tables, the arrows' navigation) and no layout values but the few positions the engine's
// automatic navigation goes by. Each root is built inactive and woken at the end, as a
// scene's objects wake together when it loads. The title and extras screens of other builds, which
// this one never loads, are built by their tests through Title and Extras.
using System;
using System.Collections;
using System.Collections.Generic;
using MyApplication;
using MyApplication.Event;
using MyApplication.Label;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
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
			var items = new List<Selectable>();
			for (int i = 0; i < 7; i++) items.Add(Item(pause, "Button" + i));
			Column(items.ToArray());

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

		/// <summary>FirstLangSelect: the language choice, its Decide button and the title image.</summary>
		public static void BuildFirstLangSelect()
		{
			GameObject root = Root("FirstLangSelectMenu");
			GameObject language = Labelled(Prefabs.Select(root, "LanguageSelect"), SystemMessage.CONFIG_LANG_SEL);
			GameObject decide = Button(root, "DecideButton");
			Column(language.GetComponent<Selectable>(), decide.GetComponent<Selectable>());
			Prefabs.Picture(root, "TitleImage");
			root.AddComponent<FirstLangSelectMenu>();
			SelectFirst(decide);
			WakeRoots();
		}

		/// <summary>TitleMenuSeventhIndependent, where TitleMenuScene leads in this build: its six buttons with their labels.</summary>
		public static void BuildTitleMenuSeventhIndependent()
		{
			GameObject menu = Title<TitleMenuSeventhIndependent>("Start", "Royaume", "Config", "Load", "Extras", "Quit");
			SystemMessage[] labels = { SystemMessage.SEV_TITLE_START, SystemMessage.SEV_TITLE_HEAVEN, SystemMessage.TITLE_CONFIG,
				SystemMessage.TITLE_LOAD, SystemMessage.TITLE_EXTRA, SystemMessage.TITLE_QUIT };
			for (int i = 0; i < labels.Length; i++) Labelled(menu.transform.GetChild(i).gameObject, SystemMessage.INVALID, labels[i]);
			SelectFirst(menu.transform.Find("Start").gameObject);
			CommonDialog();	// the save menu's, opened by Load
			WakeRoots();
		}

		/// <summary>
		/// A title screen: the menu of buttons (under "Canvas") with the background image it swaps, the
		/// background images it shows per button, the caption bar and the ending list. Returns the menu;
		/// the roots wake with WakeRoots.
		/// </summary>
		public static GameObject Title<T>(params string[] buttons) where T : ButtonGroup
		{
			GameObject canvas = Root("Canvas");
			GameObject menu = Obj(canvas, "TitleMenu");
			foreach (string name in buttons) Button(menu, name);
			Prefabs.Picture(canvas, "MainBGImage", typeof(SpriteHolder)).GetComponent<SpriteHolder>().sprite_list =
				new[] { (Sprite)StandIn.BlankAssets.Create(typeof(Sprite), "title_cleared") };
			GameObject images = Obj(canvas, "BGImages");
			Panel(images, "Default");
			Panel(images, "MainTitle");
			Obj(canvas, "ButtonCaption", typeof(ButtonCaptionUI));
			GameObject list = Panel(canvas, "EndingListUI");
			Prefabs.Picture(list, "Title");
			GameObject texts = Panel(list, "EndingTexts");
			for (int i = 1; i <= 8; i++) TextLabel(texts, "EndingText" + i);
			menu.AddComponent<T>();
			return menu;
		}

		/// <summary>OptionMenuScene: the OptionMenuRoot prefab's parts as the scene's root, and the CommonDialog its Defaults asks in.</summary>
		public static void BuildOptionMenuScene()
		{
			CommonDialog();
			Prefabs.BuildOptionMenuRoot(Root("OptionMenuRoot"));
			WakeRoots();
		}

		/// <summary>ExtraMenuSeventh, where ExtraMenu leads in this build.</summary>
		public static void BuildExtraMenuSeventh()
		{
			Extras<ExtraMenuSeventh>();
			WakeRoots();
		}

		/// <summary>
		/// An extras screen: the caption bar, the title image, the Concert Hall and Art Gallery buttons
		/// (ExtraMenuRoot adds Main, ToTitle and VoiceCollection) and the background movie. The roots
		/// wake with WakeRoots.
		/// </summary>
		public static GameObject Extras<T>() where T : ButtonGroup
		{
			GameObject root = Root("ExtraMenu");
			At(Obj(root, "ButtonCaption", typeof(ButtonCaptionUI)), 0, -1000);	// below the buttons, which the screen sets apart
			Prefabs.Picture(Obj(root, "RootCanvas"), "TitleImage");
			Button(root, "ConcertHall");
			Button(root, "ArtGallery");
			if (typeof(T) == typeof(ExtraMenuRoot)) {
				Button(root, "Main");
				Button(root, "ToTitle");
				Button(root, "VoiceCollection");
			}
			Prefabs.Video(root);
			root.AddComponent<T>();
			return root;
		}

		/// <summary>ConcertHallScene: the songs' table (ConcertHallDataManager) and ConcertHallMenu with its 18 song buttons, page tab, player buttons and lyric image.</summary>
		public static void BuildConcertHallScene()
		{
			DataManager<ConcertHallDataManager>("ConcertHallData_Seventh");
			GameObject root = Root("ConcertHallMenu");
			Obj(root, "ButtonCaption", typeof(ButtonCaptionUI));
			Prefabs.Picture(root, "TitleImage");
			Obj(root, "PlayingBGMText", typeof(TextMeshProUGUI));
			Panel(root, "MainImage", typeof(Image));
			Prefabs.Tab(root, "PageTab", 9);
			GameObject buttons = Prefabs.Tab(root, "ButtonList", 4);
			string[] names = { "Repeat", "Previous", "Play/Stop", "Next" };	// icons in the game; named here as they are selected
			foreach (Transform item in buttons.transform) {
				item.Find("Text").GetComponent<TextMeshProUGUI>().text = names[item.GetSiblingIndex()];
				item.gameObject.AddComponent<Image>();
				item.gameObject.AddComponent<SpriteHolder>().sprite_list = new Sprite[4];	// play, its shine, stop, its shine
			}
			var column = new List<Selectable> { buttons.GetComponent<Selectable>() };
			for (int i = 0; i < 18; i++) {
				GameObject b = Button(root, "ConcertHallTextButton (" + i + ")");
				Obj(b, "TextNo", typeof(TextMeshProUGUI));
				Obj(b, "TextNo2", typeof(TextMeshProUGUI));
				Obj(b, "Image_lyric", typeof(Image));
				Obj(b, "Image_note", typeof(Image));
				column.Add(b.GetComponent<Selectable>());
			}
			Column(column.ToArray());	// the player's buttons above the songs
			Prefabs.Video(root);
			root.AddComponent<ConcertHallMenu>();
			WakeRoots();
		}

		/// <summary>A scene's data manager, on an object named after its class, with its table from src/Data.</summary>
		public static T DataManager<T>(string table) where T : Component
		{
			T manager = Root(typeof(T).Name).AddComponent<T>();
			typeof(T).GetField("csv_files").SetValue(manager, Player.Boot.Tables(table));
			return manager;
		}

		/// <summary>The "CommonDialog" every scene has: a SubMenuBase with a "text" label and the No and Yes buttons.</summary>
		public static void CommonDialog()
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

		/// <summary>A MyButton with its two labels "Text" and "Text2".</summary>
		public static GameObject Button(GameObject parent, string name)
		{
			GameObject b = Obj(parent, name, typeof(Image), typeof(MyButton));
			TextLabel(b, "Text");
			TextLabel(b, "Text2");
			return b;
		}

		/// <summary>A label: a TextMeshProUGUI with the SystemMessageSetter the screens retarget.</summary>
		public static GameObject TextLabel(GameObject parent, string name)
		{
			return Obj(parent, name, typeof(TextMeshProUGUI), typeof(SystemMessageSetter));
		}

		/// <summary>
		/// The message ids of a setting's or button's labels, as the inspector sets them: the row's
		/// "LabelText" (made when missing; INVALID for none), then each item's "Text" and "Text2" (a
		/// button's own, or those of a tab's "Item0".. in order).
		/// </summary>
		public static GameObject Labelled(GameObject row, SystemMessage label, params SystemMessage[] items)
		{
			if (label != SystemMessage.INVALID) {
				Transform text = row.transform.Find("LabelText");
				(text != null ? text.gameObject : Prefabs.Text(row, "LabelText")).AddComponent<SystemMessageSetter>().message_id = label;
			}
			for (int i = 0; i < items.Length; i++) {
				Transform item = row.transform.Find("Item" + i) ?? row.transform;
				foreach (string text in new[] { "Text", "Text2" }) {
					GameObject obj = item.Find(text).gameObject;
					(obj.GetComponent<SystemMessageSetter>() ?? obj.AddComponent<SystemMessageSetter>()).message_id = items[i];
				}
			}
			return row;
		}

		/// <summary>A panel shown and hidden by TweenDispControl (its alpha tween and CanvasGroup).</summary>
		public static GameObject Panel(GameObject parent, string name, params Type[] components)
		{
			GameObject p = Tweened(parent == null ? Root(name) : Obj(parent, name));
			p.AddComponent<TweenDispControl>();
			foreach (Type t in components) p.AddComponent(t);
			return p;
		}

		/// <summary>Items one under another: Up and Down go to the neighbour (the inspector's explicit navigation).</summary>
		public static void Column(params Selectable[] items)
		{
			Grid(1, items);
		}

		/// <summary>Items in rows of so many columns: the arrows go to the neighbour (the inspector's explicit navigation).</summary>
		public static void Grid(int columns, params Selectable[] items)
		{
			for (int i = 0; i < items.Length; i++) {
				Navigation nav = new Navigation { mode = Navigation.Mode.Explicit };
				nav.selectOnUp = i >= columns ? items[i - columns] : null;
				nav.selectOnDown = i + columns < items.Length ? items[i + columns] : null;
				nav.selectOnLeft = i % columns > 0 ? items[i - 1] : null;
				nav.selectOnRight = i % columns < columns - 1 && i + 1 < items.Length ? items[i + 1] : null;
				items[i].navigation = nav;
			}
		}

		/// <summary>Places an object where the engine's automatic navigation (the arrows) finds it.</summary>
		public static GameObject At(GameObject g, float x, float y)
		{
			g.transform.localPosition = new Vector3(x, y, 0);
			return g;
		}

		/// <summary>The scene's first selected object, as its EventSystem's inspector names it: selected once the scene's screens have started.</summary>
		class FirstSelected : MonoBehaviour
		{
			public GameObject target;

			IEnumerator Start()
			{
				yield return null;
				EventSystem.current.SetSelectedGameObject(target);
			}
		}

		static void SelectFirst(GameObject target)
		{
			Root("FirstSelected").AddComponent<FirstSelected>().target = target;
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

		/// <summary>Wakes the roots built since the last call, together.</summary>
		public static void WakeRoots()
		{
			foreach (GameObject g in roots) g.SetActive(true);
			roots.Clear();
		}
	}
}
