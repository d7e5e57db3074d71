using System.IO;
using System.Linq;
using MyApplication;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Xunit;
using static MyApplication.Tests.MenuScreenBuilder;
using static Player.Prefabs;
using static Player.Scenes;
using static Player.Session;

namespace MyApplication.Tests
{
	public class TitleAndOptionsTests
	{
		static string[] Scenes()
		{
			return StandIn.Engine.LoadedScenes.ToArray();
		}

		static string Text(string obj, string label = "Text")
		{
			return GameObject.Find(obj).transform.Find(label).GetComponent<TextMeshProUGUI>().text;
		}

		//----------------------------------------------------------------------
		// First language select
		//----------------------------------------------------------------------

		[Fact]
		public void FirstLangSelect_PickLanguageDecideSavesAndGoesToTitle()
		{
			StandIn.Engine.Reset();
			Boot();
			Load("FirstLangSelect");
			Assert.Equal("English", Text("LanguageSelect"));
			Assert.Equal("Decide", Text("DecideButton"));

			EventSystem.current.SetSelectedGameObject(GameObject.Find("LanguageSelect"));
			Key("rightArrow", "rightArrow", "rightArrow");
			Assert.Equal((int)defs.LangIndex.FR, UserData.Instance.LanguageIndex);
			Assert.Equal("French", Text("LanguageSelect"));
			Choose(GameObject.Find("DecideButton"));
			StandIn.Engine.Frames(40);

			Assert.Equal(new[] { "TitleMenuSeventhIndependent" }, Scenes());
			ReloadSavedSystemData();
			Assert.True(UserData.Instance.GetFlag(UserData.Flags.FIRST_BOOT_END));
			Assert.Equal((int)defs.LangIndex.FR, UserData.Instance.LanguageIndex);
			NoErrors();
		}

		//----------------------------------------------------------------------
		// Titles
		//----------------------------------------------------------------------

		/// <summary>A title screen of another build, as the player builds its own.</summary>
		static GameObject BuildTitle<T>(params string[] buttons) where T : ButtonGroup
		{
			GameObject menu = Title<T>(buttons);
			Wake(null);
			return menu;
		}

		/// <summary>This build's title, loaded as the game loads it.</summary>
		static GameObject BuildSeventhIndependent()
		{
			Load("TitleMenuScene");
			return GameObject.Find("TitleMenu");
		}

		static void SetFlags(string flags)
		{
			foreach (string flag in (flags ?? "").Split(' ', System.StringSplitOptions.RemoveEmptyEntries)) UserData.Instance.SetNovelFlag(flag, 1);
		}

		/// <summary>What a button reached: "none", "quit", "url U", "load" (the save menu in load mode),
		/// "script S ROOT" (the novel scene with script S from folder ROOT) or the scene loaded.</summary>
		static void AssertOutcome(string outcome)
		{
			string[] o = outcome.Split(' ');
			switch (o[0])
			{
				case "none":
					Assert.Empty(Scenes());
					Assert.False(StandIn.Engine.QuitRequested);
					Assert.Empty(StandIn.Engine.OpenedUrls);
					Assert.Equal("", Script());
					break;
				case "quit":
					Assert.True(StandIn.Engine.QuitRequested);
					break;
				case "url":
					Assert.Equal(new[] { o[1] }, StandIn.Engine.OpenedUrls.ToArray());
					break;
				case "load":
					SaveMenu menu = Object.FindObjectOfType<SaveMenu>();
					Assert.True(menu.transform.Find("LoadModeBG").gameObject.activeSelf);
					Assert.False(menu.transform.Find("SaveModeBG").gameObject.activeSelf);
					break;
				case "script":
					Assert.Equal(new[] { "NovelScene" }, Scenes());
					Assert.Equal(o[1], Script());
					Assert.Equal(o[2], ScriptRoot());
					Assert.Equal(MyApplication.Label.BGM.INVALID, PlayingBGM());
					break;
				default:
					Assert.Equal(new[] { o[0] }, Scenes());
					break;
			}
		}

		static void Press(string button)
		{
			Choose(GameObject.Find(button));
			StandIn.Engine.Frames(70);
		}

		[Fact]
		public void SeventhIndependent_WebLinkFollowsTheLanguage()
		{
			StandIn.Engine.Reset();
			Boot();
			BuildSeventhIndependent();

			foreach (defs.LangIndex lang in new[] { defs.LangIndex.JP, defs.LangIndex.EN, defs.LangIndex.CH_SC, defs.LangIndex.CH_TC, defs.LangIndex.FR })
			{
				UserData.Instance.LanguageIndex = (int)lang;
				Click(GameObject.Find("Royaume"));
			}

			Assert.Equal(new[] {
				"http://studio.example/royaume.html",
				"https://studio.example/royaume_en/royaume.html",
				"https://studio.example/royaume_sc/royaume.html",
				"https://studio.example/royaume_tc/royaume.html",
				"https://studio.example/royaume_fr/royaume.html",
			}, StandIn.Engine.OpenedUrls.ToArray());
			Assert.Empty(Scenes());
		}

		[Fact]
		public void SeventhIndependent_LoadComesBackFromTheSaveMenu()
		{
			StandIn.Engine.Reset();
			Boot();
			var title = BuildSeventhIndependent().GetComponent<TitleMenuSeventhIndependent>();
			Press("Load");
			Assert.False(title.IsActive());

			Key("escape");
			StandIn.Engine.Frames(60);

			Assert.Null(Object.FindObjectOfType<SaveMenu>());
			Assert.True(title.IsActive());
			Assert.Empty(Scenes());
			NoErrors();
		}

		[Fact]
		public void SeventhIndependent_ClearFlagsChangeMusicImageAndShowExtrasAfterTheFirstVisit()
		{
			StandIn.Engine.Reset();
			Boot();
			GameObject menu = BuildSeventhIndependent();
			Assert.Equal(MyApplication.Label.BGM.SACKJO22___NON_MI_RICORDO, PlayingBGM());
			Assert.False(menu.transform.Find("Extras").gameObject.activeSelf);

			// the first visit after the ending: Extras appear once the reveal has played
			SetFlags("sf.sevenend");
			menu = BuildSeventhIndependent();
			Assert.Equal(MyApplication.Label.BGM._5_7_DAYS_IN_SUNSHINE__CORNFIELD_LOVE_, PlayingBGM());
			Assert.True(UserData.Instance.GetNovelFlag("sf.sevenend_title"));
			Assert.False(menu.transform.Find("Extras").gameObject.activeSelf);
			StandIn.Engine.Frames(300);
			Assert.True(menu.transform.Find("Extras").gameObject.activeSelf);
			Assert.Equal("title_cleared", GameObject.Find("MainBGImage").GetComponent<Image>().sprite.name);
			Assert.True(menu.GetComponent<TitleMenuSeventhIndependent>().IsActive());
			NoErrors();
		}

		[Theory]
		[InlineData("MainTitle", null, "MainTitle")]
		[InlineData("AnotherTitle", null, "none")]
		[InlineData("AnotherTitle", "sf.fataend", "AnotherTitle")]
		[InlineData("ReinTitle", "sf.scenarioFD", "ReinTitle")]
		[InlineData("ShortStories", null, "none")]
		[InlineData("ShortStories", "sf.scenarioFD", "script title scenario_ss/")]
		[InlineData("LoadGame", null, "load")]
		[InlineData("Chapter", "sf.mainprologue", "ChapterMenu")]
		[InlineData("Config", null, "OptionMenuScene")]
		[InlineData("Extra", null, "none")]
		[InlineData("Extra", "sf.appendEND", "ExtraMenuSeventh")]
		[InlineData("Password", null, "QuizMenu")]
		[InlineData("Main", null, "script scenario scenario/")]
		[InlineData("Another", null, "script scenarioFD scenarioFD/")]
		[InlineData("Rein", null, "script scenario_append/append_00 scenario_append/")]
		[InlineData("ConcertHall", null, "ConcertHallScene")]
		[InlineData("ArtGallery", null, "ArtGalleryScene")]
		[InlineData("Omake", null, "script scenariobutaiura scenarioFD/")]
		[InlineData("SeventhCoat", null, "SeventhCoatTitle")]
		[InlineData("Erasmus", null, "ErasmusTitle")]
		[InlineData("ToTitle", null, "TitleMenuSeventhIndependent")]
		[InlineData("Quit", null, "quit")]
		public void TitleMenuRoot_EachButtonsSceneOrScriptByItsFlag(string button, string flags, string outcome)
		{
			StandIn.Engine.Reset();
			Boot();
			SetFlags(flags);
			// nine items named by the default layout (the tenth is hidden), and the buttons of the other layouts
			GameObject menu = BuildTitle<TitleMenuRoot>(Enumerable.Range(0, 10).Select(i => "TitleItem" + i).Concat(new[] {
				"Main", "Another", "Rein", "ToTitle", "ConcertHall", "ArtGallery", "Omake", "SeventhCoat", "Erasmus", "Quit" }).ToArray());
			Assert.Equal(MyApplication.Label.BGM.REENCARNACAO__INST, PlayingBGM());
			Assert.Equal("Main Story", menu.transform.Find("MainTitle/Text").GetComponent<TextMeshProUGUI>().text);
			Assert.False(menu.transform.Find("TitleItem9").gameObject.activeSelf);

			Press(button);

			AssertOutcome(outcome);
			NoErrors();
		}

		[Theory]
		[InlineData("TitleMenuSeventh", "Main", null, "script seventh_scenario scenarioFD/")]
		[InlineData("TitleMenuSeventh", "Fragment", null, "url https://studio.example/royaume_en/royaume.html")]
		[InlineData("TitleMenuSeventh", "ToTitle", null, "TitleMenuSeventhIndependent")]
		[InlineData("TitleMenuHonpen", "Main", null, "script scenario scenario/")]
		[InlineData("TitleMenuHonpen", "Prologue", null, "none")]
		[InlineData("TitleMenuHonpen", "Prologue", "sf.fataend sf.fataend_title_enter", "script prologue scenario/")]
		[InlineData("TitleMenuHonpen", "ToTitle", null, "TitleMenuSeventhIndependent")]
		[InlineData("TitleMenuAnother", "Main", null, "script scenarioFD scenarioFD/")]
		[InlineData("TitleMenuAnother", "Assent", null, "script scenarioAssento scenarioFD/")]
		[InlineData("TitleMenuAnother", "AfterHappyEnd", null, "script scenarioHappy scenarioFD/")]
		[InlineData("TitleMenuAnother", "Fragment", null, "none")]
		[InlineData("TitleMenuAnother", "Fragment", "sf.scenarioFD sf.scenarioAssento sf.scenarioHappy sf.fragment_opened", "script scenariobonus scenarioFD/")]
		[InlineData("TitleMenuAnother", "ToTitle", null, "TitleMenuSeventhIndependent")]
		[InlineData("TitleMenuAppend", "Main", null, "script append_00 scenario_append/")]
		[InlineData("TitleMenuAppend", "ToTitle", null, "TitleMenuSeventhIndependent")]
		[InlineData("TitleMenuErasmus", "Main", null, "script erasmus_scenario scenarioFD/")]
		[InlineData("TitleMenuErasmus", "Fragment", null, "none")]
		[InlineData("TitleMenuErasmus", "Fragment", "sf.erasmusend sf.era_truth_opened", "script erasmus_side scenarioFD/")]
		[InlineData("TitleMenuErasmus", "ToTitle", null, "TitleMenuSeventhIndependent")]
		public void OtherTitles_EachButtonsScriptOrSceneByItsFlag(string title, string button, string flags, string outcome)
		{
			StandIn.Engine.Reset();
			Boot();
			SetFlags(flags);
			BuildOtherTitle(title);
			Assert.NotEqual(MyApplication.Label.BGM.INVALID, PlayingBGM());

			Press(button);

			AssertOutcome(outcome);
			NoErrors();
		}

		static GameObject BuildOtherTitle(string title)
		{
			switch (title)
			{
				case "TitleMenuSeventh": return BuildTitle<TitleMenuSeventh>("Main", "Fragment", "ToTitle");
				case "TitleMenuHonpen": return BuildTitle<TitleMenuHonpen>("Main", "Prologue", "EndingList", "Omake", "ToTitle");
				case "TitleMenuAnother": return BuildTitle<TitleMenuAnother>("Main", "Assent", "AfterHappyEnd", "Fragment", "Omake", "ToTitle");
				case "TitleMenuAppend": return BuildTitle<TitleMenuAppend>("Main", "ToTitle");
				default: return BuildTitle<TitleMenuErasmus>("Main", "Fragment", "ToTitle");
			}
		}

		[Theory]
		[InlineData("TitleMenuSeventh", "sf.sevenend", "sf.sevenend_title", "url https://studio.example/royaume_en/royaume.html")]
		[InlineData("TitleMenuAnother", "sf.scenarioFD sf.scenarioAssento sf.scenarioHappy", "sf.fragment_opened", "script scenariobonus scenarioFD/")]
		[InlineData("TitleMenuErasmus", "sf.erasmusend", "sf.era_truth_opened", "script erasmus_side scenarioFD/")]
		public void OtherTitles_FirstVisitAfterTheUnlockSetsItsFlagThenOpensTheFragment(string title, string flags, string seen_flag, string outcome)
		{
			StandIn.Engine.Reset();
			Boot();
			SetFlags(flags);
			GameObject menu = BuildOtherTitle(title);
			Assert.True(UserData.Instance.GetNovelFlag(seen_flag));
			Assert.False(menu.GetComponent<ButtonGroup>().IsActive());	// the reveal plays first

			StandIn.Engine.Frames(300);
			Press("Fragment");

			AssertOutcome(outcome);
			NoErrors();
		}

		[Fact]
		public void TitleMenuSeventh_FragmentStaysLockedBeforeTheRouteIsCleared()
		{
			StandIn.Engine.Reset();
			Boot();
			GameObject menu = Title<TitleMenuSeventh>("Main", "Fragment", "ToTitle");
			Transform fragment = menu.transform.Find("Fragment");
			fragment.Find("Text").GetComponent<TextMeshProUGUI>().text = "????";	// locked, as the scene has it
			fragment.GetComponent<MyButton>().SetUnselectableFlag(true);
			Wake(null);
			Assert.Equal("????", fragment.Find("Text").GetComponent<TextMeshProUGUI>().text);

			Press("Fragment");

			AssertOutcome("none");
			NoErrors();
		}

		[Fact]
		public void Honpen_FirstVisitAfterTheEndingOpensThePrologueAndTheListShowsEndingsByFlag()
		{
			StandIn.Engine.Reset();
			Boot();
			SetFlags("sf.fataend sf.badend2");
			GameObject menu = BuildTitle<TitleMenuHonpen>("Main", "Prologue", "EndingList", "Omake", "ToTitle");
			Assert.Equal(MyApplication.Label.BGM.GISELLE, PlayingBGM());
			Assert.Equal("????", menu.transform.Find("Prologue/Text").GetComponent<TextMeshProUGUI>().text);
			StandIn.Engine.Frames(300);
			Assert.Equal("Prologue", menu.transform.Find("Prologue/Text").GetComponent<TextMeshProUGUI>().text);
			ReloadSavedSystemData();
			Assert.True(UserData.Instance.GetNovelFlag("sf.fataend_title_enter"));

			Press("EndingList");
			Assert.True(GameObject.Find("EndingListUI").GetComponent<TweenDispControl>().is_disp());
			Assert.Equal("1. ????", Text("EndingTexts", "EndingText1"));
			Assert.Equal("2. Ending 2", Text("EndingTexts", "EndingText2"));
			Assert.Equal("8. Ending 8", Text("EndingTexts", "EndingText8"));
			Assert.Equal(MyApplication.Label.BGM.INVALID, PlayingBGM());
			Key("escape");
			StandIn.Engine.Frames(90);
			Assert.False(GameObject.Find("EndingListUI").GetComponent<TweenDispControl>().is_disp());
			Assert.Equal(MyApplication.Label.BGM.GISELLE, PlayingBGM());
			Assert.True(menu.GetComponent<TitleMenuHonpen>().IsActive());
			NoErrors();
		}

		[Theory]
		[InlineData(null, "Button3", "script ss4 scenario_ss/")]
		[InlineData("t", "Button2", "script ss13 scenario_ss/")]
		[InlineData("RButton LButton LButton", "Button7", "script ss18 scenario_ss/")]
		[InlineData(null, null, "TitleMenuSeventhIndependent")]
		public void SSTitleMenu_PagesAndEachStorysScript(string pages, string button, string outcome)
		{
			StandIn.Engine.Reset();
			Boot();
			GameObject root = Root("SSTitleMenu");
			Picture(Obj(root, "RootCanvas"), "TitleImage");
			Obj(root, "ButtonCaption", typeof(ButtonCaptionUI));
			Tab(root, "PageTab", 2);
			Button(root, "LButton");
			Button(root, "RButton");
			for (int i = 0; i < 10; i++)
			{
				GameObject b = Button(root, "Button" + i);
				Picture(b, "Image");
				Picture(b, "Image (1)");
			}
			Video(root);
			root.AddComponent<SSTitleMenu>();
			Wake(root, 160);
			Assert.Equal(MyApplication.Label.BGM.DESOLATE, PlayingBGM());
			Assert.Equal("Short Story 1", Text("Button0"));

			foreach (string page in (pages ?? "").Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
			{
				if (page.Length == 1) Key(page); else Click(GameObject.Find(page));
			}
			if (pages == "t")
			{
				Assert.Equal("Short Story 11", Text("Button0"));
				Assert.Equal("", Text("Button8"));
			}
			if (button != null) Press(button); else { Key("escape"); StandIn.Engine.Frames(70); }

			AssertOutcome(outcome);
			NoErrors();
		}

		[Theory]
		[InlineData("leftArrow leftArrow rightArrow leftArrow", true)]
		[InlineData("leftArrow leftArrow leftArrow", false)]
		[InlineData("rightArrow", false)]
		public void Quiz_ThreeRightAnswersUnlockAndSave(string answers, bool unlocked)
		{
			StandIn.Engine.Reset();
			Boot();
			TrophyManager.allowTrophyAwarding = false;
			CommonDialog();
			GameObject root = Root("QuizMenu");
			Picture(Obj(root, "RootCanvas"), "TitleImage");
			root.AddComponent<TitleMenuQuiz>();
			Wake(root, 90);
			Assert.Equal(MyApplication.Label.BGM.M_6, PlayingBGM());

			foreach (string answer in answers.Split(' '))
			{
				Key(answer, "enter");
				StandIn.Engine.Frames(30);
			}
			Key("enter");	// the closing message
			StandIn.Engine.Frames(90);

			Assert.Equal(new[] { "TitleMenuSeventhIndependent" }, Scenes());
			Assert.Equal(unlocked, TrophyManager.allowTrophyAwarding);
			if (unlocked) ReloadSavedSystemData();
			foreach (string flag in new[] { "sf.fataend", "sf.scenarioFD", "sf.append", "sf.mainprologue" })
				Assert.Equal(unlocked, UserData.Instance.GetNovelFlag(flag));
			NoErrors();
		}

		//----------------------------------------------------------------------
		// Options
		//----------------------------------------------------------------------

		static void BuildOptions()
		{
			Load("OptionMenuScene", 60);
		}

		/// <summary>Selects a setting and presses keys on it.</summary>
		static void Set(string setting, params string[] keys)
		{
			EventSystem.current.SetSelectedGameObject(GameObject.Find(setting));
			Key(keys);
		}

		/// <summary>The next tab (R1), as many times as asked.</summary>
		static void NextTab(int times)
		{
			for (int i = 0; i < times; i++)
			{
				Key("t");
				StandIn.Engine.Frames(90);
			}
		}

		[Fact]
		public void Options_SoundAndTextSettingsChangeUserData()
		{
			StandIn.Engine.Reset();
			Boot();
			BuildOptions();
			Assert.Equal(MyApplication.Label.BGM.YASASHII09_090923_YORUTOKOORINOMURA_WAV, PlayingBGM());
			Assert.Null(GameObject.Find("VoiceVolume"));	// no voice volume on this platform

			Set("BGMVolume", "leftArrow");
			Set("SEVolume", "leftArrow", "leftArrow");
			Assert.Equal(0.9f, SoundManager.Instance.master_volume.BGM, 3);
			Assert.Equal(0.9f, UserData.Instance.BgmVolume, 3);
			Assert.Equal(0.8f, SoundManager.Instance.master_volume.SE, 3);
			Assert.Equal(0.8f, UserData.Instance.SeVolume, 3);

			NextTab(1);	// the voice tab is closed on this platform: text settings come next
			Assert.False(GameObject.Find("Menu").transform.Find("MenuGroups/SoundOptionGroup").gameObject.activeSelf);
			Assert.Null(GameObject.Find("GiselleButton"));
			Set("TextDispSpeed", "rightArrow");
			Set("TextAutoSpeed", "rightArrow");
			Set("WindowAlpha", "rightArrow");
			Assert.Equal("Message window opacity.", Text("Footer", "FooterText"));
			Set("SkipMode", "rightArrow", "enter");
			Set("StopSkipOnSelect", "rightArrow", "enter");

			Assert.Equal(24, UserData.Instance.TextPutDelay);
			Assert.Equal(1800, UserData.Instance.TextPageDelay);
			Assert.Equal(90, UserData.Instance.WindowOpacity);
			Assert.True(UserData.Instance.GetFlag(UserData.Flags.SKIP_DISPITE_READ_OR_NOT));
			Assert.True(UserData.Instance.GetFlag(UserData.Flags.END_SKIP_ON_SELECTION));
			NoErrors();
		}

		[Fact]
		public void Options_SystemSettingsChangeUserDataAndApplyOnSaveAndExit()
		{
			StandIn.Engine.Reset();
			Boot();
			BuildOptions();
			NextTab(2);

			Set("LanguageSelect", "rightArrow");
			Set("Resolution", "rightArrow");
			Set("FullScreen", "rightArrow");
			Set("AutoSave", "enter", "rightArrow", "enter");
			Assert.Equal((int)defs.LangIndex.CH_SC, UserData.Instance.LanguageIndex);
			Assert.Equal("Simplified Chinese", Text("LanguageSelect"));
			Assert.Equal(0, UserData.Instance.Resolution);
			Assert.Equal("1280 x 720", Text("Resolution"));
			Assert.True(UserData.Instance.IsFullScreen);
			Assert.True(UserData.Instance.GetFlag(UserData.Flags.ENABLE_AUTO_SAVE_SELECT));
			Assert.True(UserData.Instance.GetFlag(UserData.Flags.ENABLE_AUTO_SAVE_TITLE));
			Assert.True(GameObject.Find("AutoSave").transform.Find("Item1/Text_toggle").GetComponent<TextMeshProUGUI>().enabled);
			// the decide-button layout is a gamepad's: with none attached it can't be changed
			Assert.False(GameObject.Find("DecideButtonSwap").GetComponent<MenuItemSelect>().interactable);

			Key("escape");
			StandIn.Engine.Frames(60);

			Assert.Equal(new[] { "TitleMenuSeventhIndependent" }, Scenes());
			Assert.Equal(1280, Screen.width);
			Assert.True(Screen.fullScreen);
			ReloadSavedSystemData();
			Assert.Equal((int)defs.LangIndex.CH_SC, UserData.Instance.LanguageIndex);
			Assert.Equal(0, UserData.Instance.Resolution);
			Assert.True(UserData.Instance.GetFlag(UserData.Flags.ENABLE_AUTO_SAVE_TITLE));
			NoErrors();
		}

		[Theory]
		[InlineData("leftArrow", true)]
		[InlineData("rightArrow", false)]
		public void Options_ResetToDefaultsAfterYes(string answer, bool reset)
		{
			StandIn.Engine.Reset();
			Boot();
			BuildOptions();
			Set("BGMVolume", "leftArrow");

			Key("b");
			StandIn.Engine.Frames(10);
			Key(answer, "enter");
			StandIn.Engine.Frames(30);

			float volume = reset ? 1.0f : 0.9f;
			Assert.Equal(volume, UserData.Instance.BgmVolume, 3);
			Assert.Equal(volume, SoundManager.Instance.master_volume.BGM, 3);
			Assert.Equal(volume, GameObject.Find("BGMVolume").GetComponent<MenuItemSlider>().value, 3);
			Assert.True(GameObject.Find("OptionMenuRoot").GetComponent<OptionMenuRoot>().IsActive());
			NoErrors();
		}

		[Fact]
		public void Options_FromThePauseMenuSavesAndFinishesWithoutLeavingTheScene()
		{
			StandIn.Engine.Reset();
			Boot();
			CommonDialog();
			WakeRoots();
			SoundManager.Instance.PlayBGM(MyApplication.Label.BGM.TWILIGHT, SoundManager.BGM_LAYER.FIELD_DEFAULT);
			// as the pause menu opens it
			GameObject obj = Object.Instantiate(Resources.Load<GameObject>("OptionMenuRoot"));
			OptionMenuRoot menu = obj.GetComponentInChildren<OptionMenuRoot>();
			menu.SetAdditiveModeFlag();
			StandIn.Engine.Frames(60);
			Assert.Equal(MyApplication.Label.BGM.TWILIGHT, PlayingBGM());
			NextTab(2);
			Assert.False(GameObject.Find("LanguageSelect").GetComponent<MenuItemSelect>().interactable);
			Set("AutoSave", "enter");

			Click(GameObject.Find("Title"));
			StandIn.Engine.Frames(60);

			Assert.True(menu.IsFinished);
			Assert.Empty(Scenes());
			ReloadSavedSystemData();
			Assert.True(UserData.Instance.GetFlag(UserData.Flags.ENABLE_AUTO_SAVE_SELECT));
			NoErrors();
		}
	}
}
