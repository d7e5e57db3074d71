using System;
using System.IO;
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
	public class ExtrasAndPauseTests
	{
		// The managers as the player makes them (MenuScreenBuilder.Boot) on a fresh engine.
		static void Boot()
		{
			StandIn.Engine.Reset();
			MenuScreenBuilder.Boot();
		}

		static bool NovelFlag(string key)
		{
			return UserData.Instance.GetNovelFlag(key);
		}

		// A screen's data manager as the player makes it, awake before the screen.
		static void Tables<T>(string table) where T : Component
		{
			DataManager<T>(table);
			WakeRoots();
		}

		//----------------------------------------------------------------------
		// Extras
		//----------------------------------------------------------------------

		// (The extras' Concert Hall and Back: PlayerTests' boot through the player.)
		[Fact]
		public void ExtraMenuSeventh_ArtGalleryPlaysTheSideStory()
		{
			Boot();
			Load("ExtraMenu", 10);
			Assert.Equal(Label.BGM.SMILING_CYNIC_IF_IT_WAS_NOW, PlayingBGM());

			EventSystem.current.SetSelectedGameObject(GameObject.Find("ArtGallery"));
			Key("enter");
			StandIn.Engine.Frames(60);

			// the art gallery button plays the ss19 script of the side stories
			Assert.Equal(new[] { "NovelScene" }, StandIn.Engine.LoadedScenes.ToArray());
			Assert.Equal("ss19", TransitionManager.Instance.novelscene_init_data_.script_name);
			Assert.Equal("scenario_ss/", ScriptRoot());
			Assert.Equal(Label.BGM.INVALID, PlayingBGM());
			NoErrors();
		}

		[Theory]
		[InlineData("ConcertHall", "ConcertHallScene")]
		[InlineData("ArtGallery", "ArtGalleryScene")]
		[InlineData("ToTitle", "TitleMenuSeventhIndependent")]
		[InlineData("Main", null)]
		public void ExtraMenuRoot_EachButtonReachesItsScreen(string button, string scene)
		{
			Boot();
			GameObject root = Wake(Extras<ExtraMenuRoot>(), 10);
			Assert.Equal(Label.BGM.ルチオレ, PlayingBGM());
			Assert.False(root.transform.Find("VoiceCollection").gameObject.activeSelf);

			Click(root.transform.Find(button).gameObject);
			StandIn.Engine.Frames(60);

			if (scene != null)
			{
				Assert.Equal(new[] { scene }, StandIn.Engine.LoadedScenes.ToArray());
			}
			else
			{
				Assert.Equal(new[] { "NovelScene" }, StandIn.Engine.LoadedScenes.ToArray());
				Assert.Equal("scenarioFD", TransitionManager.Instance.novelscene_init_data_.script_name);
				Assert.Equal("scenarioFD/", ScriptRoot());
			}
			NoErrors();
		}

		//----------------------------------------------------------------------
		// Concert hall
		//----------------------------------------------------------------------

		[Fact]
		public void ConcertHall_PickPlayStopNextPreviousLyricsAndBack()
		{
			Boot();
			Load("ConcertHallScene", 10);
			Assert.True(NovelFlag("sf.enterConcertHall"));

			// pick the first song
			EventSystem.current.SetSelectedGameObject(GameObject.Find("ConcertHallTextButton (0)"));
			Key("enter");
			Assert.Equal(Label.BGM.TWILIGHT, PlayingBGM());
			Assert.Equal("00. Twilight", GameObject.Find("PlayingBGMText").GetComponent<TextMeshProUGUI>().text);

			// its lyrics
			Key("b");
			var lyrics = GameObject.Find("MainImage");
			Assert.True(lyrics.GetComponent<TweenDispControl>().is_disp());
			Assert.Equal("lyric_twilight", lyrics.GetComponent<Image>().sprite.name);
			StandIn.Engine.Frames(70);
			Key("enter");
			Assert.False(lyrics.GetComponent<TweenDispControl>().is_disp());
			StandIn.Engine.Frames(70);

			// the buttons: stop, play again, next, previous
			EventSystem.current.SetSelectedGameObject(GameObject.Find("ButtonList"));
			Key("rightArrow", "rightArrow", "enter");
			Assert.Equal(Label.BGM.INVALID, PlayingBGM());
			Key("enter");
			Assert.Equal(Label.BGM.TWILIGHT, PlayingBGM());
			Key("rightArrow", "enter");
			Assert.Equal(Label.BGM.DESOLATE, PlayingBGM());
			Key("leftArrow", "leftArrow", "enter");
			Assert.Equal(Label.BGM.TWILIGHT, PlayingBGM());

			// repeat off: at the song's end the next one plays; on: the song loops
			Key("leftArrow", "enter");
			StandIn.Engine.Frames(90);
			Assert.Equal(Label.BGM.DESOLATE, PlayingBGM());
			Key("enter");
			StandIn.Engine.Frames(90);
			Assert.Equal(Label.BGM.DESOLATE, PlayingBGM());

			Key("escape");
			StandIn.Engine.Frames(60);
			Assert.Equal(new[] { "ExtraMenuSeventh" }, StandIn.Engine.LoadedScenes.ToArray());
			NoErrors();
		}

		//----------------------------------------------------------------------
		// Art gallery
		//----------------------------------------------------------------------

		static GameObject BuildArtGallery()
		{
			Tables<ArtGalleryDataManager>("ArtGalleryData");
			GameObject root = Root("ArtGalleryMenu", typeof(Animator));
			Obj(root, "ButtonCaption", typeof(ButtonCaptionUI));
			Picture(Obj(root, "SaveModeBG"), "Image");
			Obj(Panel(root, "ButtonCaptionRoot"), "ButtonCaptionImage", typeof(ButtonCaptionUI));
			Tab(root, "PageTab", 11);
			for (int i = 0; i < 12; i++)
			{
				GameObject slot = Obj(root, "saveslot" + i.ToString("00"), typeof(CanvasGroup));
				Obj(slot, "Shine", typeof(MyButton));
				foreach (string image in new[] { "Image", "NoData", "New" }) Obj(slot, image, typeof(Image));
			}
			Panel(root, "MainImage", typeof(Image));
			Panel(root, "MainImage2", typeof(Image));
			Obj(root, "WhiteImage", typeof(Image));
			Video(root);
			root.AddComponent<ArtGalleryMenu>();
			return Wake(root, 10);
		}

		static Image SlotImage(int slot)
		{
			return GameObject.Find("saveslot" + slot.ToString("00")).transform.Find("Image").GetComponent<Image>();
		}

		[Fact]
		public void ArtGallery_PagesImagesMoviesAndBack()
		{
			Boot();
			GameObject root = BuildArtGallery();
			Assert.True(NovelFlag("sf.enterArtGallery"));
			Assert.Equal("thumb_bg_room", SlotImage(0).sprite.name);
			Assert.Equal(0.0f, SlotImage(3).color.a);		// no fourth picture

			// R and L turn the pages
			Key("t");
			StandIn.Engine.Frames(120);
			Assert.Equal(0.0f, SlotImage(0).color.a);
			Key("y");
			StandIn.Engine.Frames(120);
			Assert.Equal(1.0f, SlotImage(0).color.a);

			// a picture of two images: Enter shows the second, Escape closes it
			var main_image = GameObject.Find("MainImage");
			EventSystem.current.SetSelectedGameObject(GameObject.Find("saveslot01").transform.Find("Shine").gameObject);
			Key("enter");
			StandIn.Engine.Frames(70);
			Assert.True(main_image.GetComponent<TweenDispControl>().is_disp());
			Assert.Equal("bg_street", main_image.GetComponent<Image>().sprite.name);
			Key("enter");
			StandIn.Engine.Frames(70);
			Assert.Equal("bg_street_night", main_image.GetComponent<Image>().sprite.name);
			Key("escape");
			StandIn.Engine.Frames(70);
			Assert.False(main_image.GetComponent<TweenDispControl>().is_disp());

			// a movie plays through the VideoPlayerControl until Escape
			var video = root.transform.Find("VideoPlayerSub").GetComponent<UnityEngine.Video.VideoPlayer>();
			EventSystem.current.SetSelectedGameObject(GameObject.Find("saveslot02").transform.Find("Shine").gameObject);
			Key("enter");
			StandIn.Engine.Frames(70);
			Assert.EndsWith("/MOV_opening.mp4", video.url);
			Assert.True(video.isPlaying);
			Assert.True(GameObject.Find("WhiteImage").GetComponent<Image>().enabled);
			Key("escape");
			StandIn.Engine.Frames(120);
			Assert.EndsWith("/MOV_config_effect.mp4", video.url);
			Assert.False(GameObject.Find("WhiteImage").GetComponent<Image>().enabled);

			Assert.True(RunUntil(() => root.GetComponent<ArtGalleryMenu>().IsActive()));
			Key("escape");
			StandIn.Engine.Frames(60);
			Assert.Equal(new[] { "ExtraMenuSeventh" }, StandIn.Engine.LoadedScenes.ToArray());
			NoErrors();
		}

		//----------------------------------------------------------------------
		// Chapter menu
		//----------------------------------------------------------------------

		static ChapterMenu BuildChapterMenu()
		{
			Tables<ChapterMenuDataManager>("ChapterMenuData");
			GameObject root = Root("ChapterMenu");
			Obj(root, "ButtonCaption", typeof(ButtonCaptionUI));
			foreach (string side in new[] { "Left", "Right" })
			{
				GameObject b = Panel(root, "Button" + side, typeof(MyButton));
				foreach (string text in new[] { "Text", "Text2", "Title" + side }) Obj(b, text, typeof(TextMeshProUGUI));
			}
			Panel(root, "VoiceCollection", typeof(MyButton));	// previous page
			Panel(root, "ArtGallery", typeof(MyButton));		// next page
			Video(root);
			var menu = root.AddComponent<ChapterMenu>();
			root.SetActive(true);
			Assert.True(RunUntil(() => menu.IsActive()));	// once the first page's movie has played to its end
			return menu;
		}

		static string Text(string obj, string child)
		{
			return GameObject.Find(obj).transform.Find(child).GetComponent<TextMeshProUGUI>().text;
		}

		[Fact]
		public void ChapterMenu_LockedChapterIsBlankAndFirstChapterJumpsToItsLabel()
		{
			Boot();
			BuildChapterMenu();
			Assert.Equal("Alice must choose a path.", Text("ButtonLeft", "Text"));
			Assert.Equal("", Text("ButtonRight", "Text"));
			Assert.False(GameObject.Find("ArtGallery").GetComponent<TweenDispControl>().is_disp());

			Click(GameObject.Find("ButtonLeft"));
			StandIn.Engine.Frames(200);
			Assert.Equal(new[] { "NovelScene" }, StandIn.Engine.LoadedScenes.ToArray());
			Assert.Equal("seventh_scenario", TransitionManager.Instance.novelscene_init_data_.script_name);
			Assert.Equal("*crossroads", TransitionManager.Instance.novelscene_init_data_.jump_target);
			Assert.Equal("scenarioFD/", ScriptRoot());
			NoErrors();
		}

		[Fact]
		public void ChapterMenu_UnlockedChaptersFillThePagesAndEscapeReturnsToTitle()
		{
			Boot();
			UserData.Instance.SetNovelFlag("sf.demo_river", 1);
			UserData.Instance.SetNovelFlag("sf.demo_hill", 1);
			ChapterMenu menu = BuildChapterMenu();
			Assert.Equal("Alice follows the river.", Text("ButtonRight", "Text"));
			Assert.True(GameObject.Find("ArtGallery").GetComponent<TweenDispControl>().is_disp());

			Key("t");
			Assert.True(RunUntil(() => menu.IsActive()));
			Assert.Equal("Alice climbs the hill.", Text("ButtonLeft", "Text"));
			Assert.Equal("", Text("ButtonRight", "Text"));

			Key("escape");
			StandIn.Engine.Frames(150);
			Assert.Equal(new[] { "TitleMenuSeventhIndependent" }, StandIn.Engine.LoadedScenes.ToArray());
			NoErrors();
		}

		//----------------------------------------------------------------------
		// The novel scene (the player's), voice save and the backlog's voice buttons
		//----------------------------------------------------------------------

		// Boots as the player does and plays the start script (the demo) up to its first message.
		static Player.Session StartDemo()
		{
			StandIn.Engine.Reset();
			Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("novel").FullName);
			return StartGame(TextWriter.Null);
		}

		static string SlotText(int y)
		{
			return GameObject.Find("MenuItemList").transform.Find("Item0_" + y + "/Text_").GetComponent<TextMeshProUGUI>().text;
		}

		[Fact]
		public void BackLog_VoiceButtonReplaysAndSavesTheVoiceToASlot()
		{
			StartDemo().Key("");		// Alice speaks with a voice
			StandIn.Engine.Frames(120);
			Assert.False(SoundManager.Instance.IsPlayingVoice());

			Key("b");
			StandIn.Engine.Frames(60);
			Key("enter");
			Assert.True(SoundManager.Instance.IsPlayingVoice());

			// Square: the voice save menu; Square again saves to the first slot
			Key("s");
			VoiceSave menu = null;
			Assert.True(RunUntil(() => (menu = UnityEngine.Object.FindObjectOfType<VoiceSave>()) != null && menu.IsActive()));
			Key("s");
			StandIn.Engine.Frames(120);
			Assert.StartsWith("Hello! I am Alice.", SlotText(0));
			Assert.Equal(Label.VOICE._1_CLICK, UserData.Instance.voice_info_list[0].voice_id);
			Assert.Contains("Alice", UserData.Instance.voice_info_list[0].speaker);

			// Escape: back to the backlog
			Key("escape");
			Assert.True(RunUntil(() => GameObject.Find("BackLog").GetComponent<BackLog>().is_controllable()));
			Assert.True(menu == null);

			ReloadSavedSystemData();
			Assert.Equal(Label.VOICE._1_CLICK, UserData.Instance.voice_info_list[0].voice_id);
			NoErrors();
		}

		[Fact]
		public void BackLog_VoiceSaveKeepsTheWordsBetweenTagsInTheTextAndTheSpeaker()
		{
			PlayScript("*start\n[setspeaker name=\"<color=#ff8000>Alice</color>\"]\n[voice file=1_click]\nHello! I am Alice.[r]\n" +
				"Words can be [font italic=true]slanted[font italic=false] or [font color=0xff8000]orange[resetfont] too.[p][cm]\n[narr]\nThe end.[p][cm]\n", TextWriter.Null).Key("");
			Key("b");
			StandIn.Engine.Frames(60);
			Key("s");
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<VoiceSave>() != null && UnityEngine.Object.FindObjectOfType<VoiceSave>().IsActive()));
			Key("s");
			StandIn.Engine.Frames(120);
			Assert.Contains("Hello! I am Alice.\nWords can be slanted or orange too.", UserData.Instance.voice_info_list[0].message);
			Assert.Equal("- Alice -", UserData.Instance.voice_info_list[0].speaker);
			NoErrors();
		}

		[Fact]
		public void VoiceCollection_SavedVoiceIsListedReplayedAndEscapeLeaves()
		{
			Boot();
			UserData.Instance.voice_info_list[0].voice_id = Label.VOICE._1_CLICK;
			UserData.Instance.voice_info_list[0].message = "Hello! I am Alice.";
			GameObject root = Root("VoiceSaveMenu");
			BuildVoiceSaveMenu(root);
			Wake(root, 10);
			Assert.Equal("Hello! I am Alice.", SlotText(0));

			Key("enter");
			Assert.True(SoundManager.Instance.IsPlayingVoice());

			Key("escape");
			StandIn.Engine.Frames(60);
			Assert.Equal(new[] { "ExtraMenuSeventh" }, StandIn.Engine.LoadedScenes.ToArray());
			NoErrors();
		}

		//----------------------------------------------------------------------
		// Pause menu
		//----------------------------------------------------------------------

		static GameObject PauseItem(int index)
		{
			return GameObject.Find("PauseMenu").transform.GetChild(index).gameObject;
		}

		static MyApplication.Event.EventScriptParser Parser()
		{
			return GameObject.Find("EventScriptParser").GetComponent<MyApplication.Event.EventScriptParser>();
		}

		// (Escape and Close: PlayerTests; Save and Load: SaveTests; the options screen itself: TitleAndOptionsTests.)
		[Fact]
		public void PauseMenu_BacklogShowsTheLogUntilEscapeThenTheMenuAgain()
		{
			Player.Session session = StartDemo();
			var pause = GameObject.Find("PauseMenu").GetComponent<SubMenuBase>();
			session.Key("s");
			Assert.True(pause.IsActive());
			Assert.Equal("Backlog", PauseItem(3).GetComponentInChildren<TextMeshProUGUI>().text);

			Choose(PauseItem(3));
			StandIn.Engine.Frames(60);
			var backlog = GameObject.Find("BackLog");
			Assert.True(backlog.GetComponent<TweenDispControl>().is_disp());
			Assert.False(pause.IsActive());
			Assert.Contains("Welcome to the demo.", backlog.transform.Find("mask/LogText").GetComponent<TextMeshProUGUI>().text);

			Key("escape");
			Assert.True(RunUntil(() => pause.IsActive()));
			Assert.False(backlog.GetComponent<TweenDispControl>().is_disp());
			Assert.False(pause.IsCanceled());
			NoErrors();
		}

		[Fact]
		public void PauseMenu_OptionsOpenOverTheSceneAndCloseBackToTheMenu()
		{
			Player.Session session = StartDemo();
			var pause = GameObject.Find("PauseMenu").GetComponent<SubMenuBase>();
			session.Key("s");
			Choose(PauseItem(2));
			OptionMenuRoot options = null;
			Assert.True(RunUntil(() => (options = UnityEngine.Object.FindObjectOfType<OptionMenuRoot>()) != null && options.IsActive()));
			Assert.False(pause.IsActive());

			Click(GameObject.Find("Title"));	// the options' way out
			Assert.True(RunUntil(() => pause.IsActive()));
			Assert.True(options == null);
			Assert.Equal("NovelScene", StandIn.Engine.LoadedScenes[StandIn.Engine.LoadedScenes.Count - 1]);
			NoErrors();
		}

		[Fact]
		public void PauseMenu_ReturnToTitleSavesSystemDataAndLoadsTheTitle()
		{
			Player.Session session = StartDemo();
			session.Key("s");
			Choose(PauseItem(4));
			StandIn.Engine.Frames(120);
			Assert.Equal("TitleMenuSeventhIndependent", StandIn.Engine.LoadedScenes[StandIn.Engine.LoadedScenes.Count - 1]);
			Assert.Equal(Label.BGM.SACKJO22___NON_MI_RICORDO, PlayingBGM());	// the title's own, the story's stopped
			ReloadSavedSystemData();
			Assert.True(UserData.Instance.GetNovelFlag("sf.demo_runs"));	// set by the script, saved on the way out
			NoErrors();
		}

		//----------------------------------------------------------------------
		// Playback bar (Up opens it)
		//----------------------------------------------------------------------

		// A click on a button of the bar, and the frames the scene takes to act on it.
		static void ClickBar(string button)
		{
			Click(GameObject.Find("UI_Playback_Root").transform.Find(button).gameObject);
			StandIn.Engine.Frames(3);
		}

		[Fact]
		public void PlaybackBar_AutoFastAndVoiceReplay()
		{
			Player.Session session = StartDemo();
			session.Key("");	// Alice's line with its voice
			StandIn.Engine.Frames(120);
			GameObject.Find("UI_Playback_Root").transform.Find("ButtonVoice").gameObject.SetActive(true);	// shown in the Reincarnation scenario
			session.Key("up");

			ClickBar("ButtonVoice");
			Assert.True(SoundManager.Instance.IsPlayingVoice());

			var glow = GameObject.Find("ButtonAutoPlay").transform.Find("Text2").GetComponent<TextMeshProUGUI>();
			ClickBar("ButtonAutoPlay");
			Assert.True(Parser().IsAutoMode);
			Assert.True(glow.enabled);
			Assert.True(GameObject.Find("AutoPlayUI").transform.Find("Auto").GetComponent<TweenDispControl>().is_disp());
			ClickBar("ButtonAutoPlay");
			Assert.False(Parser().IsAutoMode);
			Assert.False(glow.enabled);

			// Fast: held down (on the selected fast button) skips, here even unread text
			UserData.Instance.SetFlag(UserData.Flags.SKIP_DISPITE_READ_OR_NOT, true);
			EventSystem.current.SetSelectedGameObject(GameObject.Find("ButtonFast"));
			StandIn.Engine.SetKey("enter", true);
			StandIn.Engine.Frames(3);
			Assert.True(Parser().IsSkipMode);
			Assert.True(Time.timeScale >= 10.0f);
			StandIn.Engine.SetKey("enter", false);
			StandIn.Engine.Frames(3);
			Assert.False(Parser().IsSkipMode);
			NoErrors();
		}

		// (Back skip: SaveTests' rewind test clicks the bar's ButtonBackSkip.)
		[Fact]
		public void PlaybackBar_SkipRunsToTheChoice()
		{
			Player.Session session = StartDemo();
			session.Key("up");
			ClickBar("ButtonSkip");
			session.Run();
			Assert.True(GameObject.Find("SelectionMenu").GetComponent<SelectionMenu>().IsActive());
			Assert.Equal(Label.BGM.DESOLATE, PlayingBGM());
			NoErrors();
		}

		[Fact]
		public void PlaybackBar_QuickSaveThenQuickLoadIt()
		{
			Player.Session session = StartDemo();
			session.Key("");
			session.Key("up");
			ClickBar("ButtonQuickSave");
			session.Run();
			int index = SaveMenu.GetSaveDataIndex(6, 0);
			Assert.Equal(0, UserData.Instance.LastQuickSavedIndex);
			Assert.Equal(index, UserData.Instance.LastSavedIndex);
			Assert.Contains("[dialog] Quick save complete.", session.View.Lines);

			session.Key("up");
			ClickBar("ButtonQuickLoad");
			session.Run();
			Assert.Contains(session.View.Lines, l => l.StartsWith("[dialog] Load the quick save?"));
			Choose(GameObject.Find("ButtonYes"));
			session.Run();
			Assert.Equal(2, StandIn.Engine.LoadedScenes.FindAll(n => n == "NovelScene").Count);
			Assert.Equal(index, TransitionManager.Instance.novelscene_init_data_.savedata_index);
			Assert.Equal(Label.BGM.TWILIGHT, PlayingBGM());
			NoErrors();
		}
	}
}
