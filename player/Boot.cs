// The engine's part of starting the game: the prefabs GlobalObjectCreator instantiates, the other
// managers the scripts reach through Instance, the menus the screens load (see Prefabs) and the scene
// builders (see Scenes).
using System.IO;
using GarviRia.Event;
using MyApplication;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
	public static class Boot
	{
		/// <summary>Registers the prefabs GlobalObjectCreator loads, the menus the screens load (Prefabs) and the builders of the scenes this build loads (Scenes).</summary>
		public static void Register()
		{
			Engine.RegisterPrefab("Prefabs/SoundManager", g => { g.AddComponent<SoundManager>(); g.AddComponent<SoundLoader>(); });
			Engine.RegisterPrefab("Prefabs/CharaYOffsetDataManager", g => g.AddComponent<CharaYOffsetDataManager>().csv_files = Tables("yoffset_data"));
			Engine.RegisterPrefab("Prefabs/MessWinDataManager", g => g.AddComponent<MessWinDataManager>().csv_files = Tables("mess_win_data", "yoffset_data"));
			Engine.RegisterPrefab("Prefabs/UserDataManager", g => {
				g.AddComponent<UserData>();
				g.AddComponent<MaterialManager>().material_list.AddRange(new[] {
					(Material)BlankAssets.Create(typeof(Material), "SpriteGamma"),
					(Material)BlankAssets.Create(typeof(Material), "SpriteGammaGrayScale"),
				});
			});
			Engine.RegisterPrefab("Prefabs/FadeManager", g => {
				g.AddComponent<FadeManager>();
				Child(g, "FadeCanvas");
			});
			Engine.RegisterPrefab("Prefabs/TransitionManager", g => g.AddComponent<TransitionManager>());
			Engine.RegisterPrefab("Prefabs/QuakeControlManager", g => g.AddComponent<QuakeControlManager>());
			Engine.RegisterPrefab("Prefabs/ConsoleSaveManager", g => { g.AddComponent<ConsoleSaveManager>(); g.AddComponent<SaveRequestManager>(); });
			Engine.RegisterPrefab("Prefabs/ruby_text", g => { g.AddComponent<TMPro.TextMeshProUGUI>(); g.AddComponent<TextUpdater>(); });
			Engine.RegisterPrefab("SaveMenu", Prefabs.BuildSaveMenu);
			Engine.RegisterPrefab("VoiceSaveMenu", Prefabs.BuildVoiceSaveMenu);
			Engine.RegisterPrefab("OptionMenuRoot", Prefabs.BuildOptionMenuRoot);
			Engine.RegisterScene("SplashScene", Scenes.BuildSplashScene);
			Engine.RegisterScene("FirstLangSelect", Scenes.BuildFirstLangSelect);
			Engine.RegisterScene("TitleMenuSeventhIndependent", Scenes.BuildTitleMenuSeventhIndependent);
			Engine.RegisterScene("OptionMenuScene", Scenes.BuildOptionMenuScene);
			Engine.RegisterScene("ExtraMenuSeventh", Scenes.BuildExtraMenuSeventh);
			Engine.RegisterScene("ConcertHallScene", Scenes.BuildConcertHallScene);
			Engine.RegisterScene("NovelScene", Scenes.BuildNovelScene);
		}

		/// <summary>
		/// Makes every manager, each kept across scenes: "Managers" (input, the data tables' managers, novel
		/// strings, macros, asset bundles), "EventSystem" (with its input module), and a GlobalObjectCreator,
		/// which instantiates the registered prefabs (SoundManager, …, ConsoleSaveManager). Their Start runs
		/// on the next frame.
		/// </summary>
		public static GameObject CreateManagers()
		{
			var m = new GameObject("Managers");
			m.SetActive(false);
			m.AddComponent<MyInput>();
			m.AddComponent<SystemMessageDataManager>().csv_files = Tables("SystemMessageData");
			m.AddComponent<LanguageDataManager>().csv_files = Tables("LanguageData");
			m.AddComponent<MesWinSettingDataManager>().csv_files = Tables("MesWinFontData", "NameTagFontData");
			m.AddComponent<FgImageDataManager>().csv_files = Tables("fgimage_size_info", "bgimage_size_info");
			m.AddComponent<MenuFontDataManager>().csv_files = Tables("MenuFontData");
			m.AddComponent<NovelStringManager>().csv_files = Tables("NovelStringData");
			m.AddComponent<MacroCommonManager>().macro_common_text = Resources.Load<TextAsset>("data/scenario/ks_jp/macro");
			m.AddComponent<MyAssetBundleManager>();
			Object.DontDestroyOnLoad(m);
			m.SetActive(true);
			var events = new GameObject("EventSystem");
			events.SetActive(false);
			events.AddComponent<EventSystem>();
			events.AddComponent<PS4InputModule>();
			Object.DontDestroyOnLoad(events);
			events.SetActive(true);
			new GameObject("GlobalObjectCreator").AddComponent<GlobalObjectCreator>();
			return m;
		}

		/// <summary>The tables of src/Data as text assets named by file name.</summary>
		public static TextAsset[] Tables(params string[] names)
		{
			var tables = new TextAsset[names.Length];
			for (int i = 0; i < names.Length; i++)
				tables[i] = new TextAsset(File.ReadAllText(Path.Combine(Engine.DataFolder, names[i] + ".csv"))) { name = names[i] };
			return tables;
		}

		/// <summary>A type of the game's scripts that is internal to their assembly.</summary>
		public static System.Type Internal(string fullName)
		{
			return typeof(UserData).Assembly.GetType(fullName, true);
		}

		internal static GameObject Child(GameObject parent, string name)
		{
			var g = new GameObject(name);
			g.transform.SetParent(parent.transform, false);
			return g;
		}
	}
}
