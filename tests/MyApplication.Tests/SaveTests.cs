using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MyApplication;
using MyApplication.Label;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MyApplication.Tests
{
	public class SaveTests
	{
		// A short script: state set before the label *one (image, BGM, character, variable), changed after it.
		const string Script =
			"*start\n" +
			"[title name=Chapter@One]\n" +
			"[image storage=bg_room layer=base page=fore]\n" +
			"[playbgm storage=Twilight]\n" +
			"[eval exp=\"f.route=1\"]\n" +
			"[alice storage=\"a01 f01\" posx=center]\n" +
			"*one\n" +
			"Route [emb exp=\"f.route\"], first page.[p][cm]\n" +
			"[eval exp=\"f.route=2\"]\n" +
			"[image storage=bg_street layer=base page=fore]\n" +
			"[playbgm storage=SCM1]\n" +
			"[char_erase name=alice]\n" +
			"*two\n" +
			"Route [emb exp=\"f.route\"], second page.[p][cm]\n" +
			"[s]\n";

		// Autosaves: at [title] and at a choice while the options are on, not while [unityautosave enabled=false].
		const string AutoScript =
			"*start\n" +
			"First page.[p][cm]\n" +
			"[title name=Chapter@Two]\n" +
			"Second page.[p][cm]\n" +
			"[unityautosave enabled=false]\n" +
			"[title name=Chapter@Three]\n" +
			"Third page.[p][cm]\n" +
			"[unityautosave enabled=true]\n" +
			"[choice]\n" +
			"Left[r]\n" +
			"Right\n" +
			"[button target=*left]\n" +
			"[button target=*left]\n" +
			"[choice_exec]\n" +
			"*left\n" +
			"Last page.[p][cm]\n" +
			"[s]\n";

		string home;
		Player.Session session;
		StringWriter seen;

		// Rewinds: 35 pages, each after a jump.
		static string RewindScript()
		{
			string pages = "*start\n[eval exp=\"f.n=1\"]\n";
			for (int i = 1; i <= 35; i++) pages += "*p" + i + "\nPage [emb exp=\"f.n\"].[p][cm]\n[eval exp=\"f.n=f.n+1\"]\n[jump target=*p" + (i + 1) + "]\n";
			return pages + "[s]\n";
		}

		// Saves in a fresh HOME, and a copy of the Resources whose start script PlayScript sets (alice is
		// registered in the shipped sprite macros, as characters must be before a save is loaded).
		void Fresh()
		{
			home = Directory.CreateTempSubdirectory("saves").FullName;
			Environment.SetEnvironmentVariable("HOME", home);
			StandIn.Engine.ResourcesFolder = Copy(StandIn.Engine.ResourcesFolder, "Resources");
			NewRun();
		}

		// What a new run of the program starts from: an engine as fresh as the scripts' static state.
		void NewRun()
		{
			if (StandIn.Engine.FrameCount > 0)
			{
				StandIn.Engine.Reset();
				StandIn.Engine.ResourcesFolder = Path.Combine(home, "Resources");
			}
			typeof(SaveMenu).GetField("page_index_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
			NovelSceneMain.is_quick_saving_or_loading = false;
		}

		string Copy(string from, string name)
		{
			string dir = Path.Combine(home, name);
			foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			{
				string to = Path.Combine(dir, Path.GetRelativePath(from, f));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
			return dir;
		}

		// Boots through the splash into the script, then presses the keys.
		void Play(params string[] keys)
		{
			PlayScript(Script, keys);
		}

		// Boots with the script as the start script, through the language menu and the title's Start.
		void PlayScript(string script, params string[] keys)
		{
			File.WriteAllText(Path.Combine(home, "Resources/data/scenarioFD/ks_en/seventh_scenario.txt"), script);
			seen = new StringWriter();
			session = MenuScreenBuilder.StartGame(seen);
			Keys(keys);
		}

		void Keys(params string[] keys)
		{
			foreach (string k in keys) session.Key(k);
		}

		string Seen { get { return seen.ToString(); } }

		static string SavePath(string file)
		{
			return NovelSceneMain.GetSaveDirName() + "/" + file;
		}

		// The pause menu's Save (0) or Load (1) item: the save menu it opens.
		SaveMenu OpenSaveMenu(int item)
		{
			Keys("s", "down");	// the first arrow selects the first item
			for (int i = 0; i < item; i++) Keys("down");
			Keys("");
			StandIn.Engine.Frames(120);
			return UnityEngine.Object.FindObjectOfType<SaveMenu>();
		}

		static MyButton SlotButton(int slot)
		{
			return GameObject.Find("saveslot" + slot.ToString("00")).transform.Find("Button").GetComponent<MyButton>();
		}

		// A click on a slot, and the frames until its dialog waits.
		static void Click(SaveMenu menu, int slot)
		{
			menu.OnClick(SlotButton(slot));
			StandIn.Engine.Frames(30);
		}

		// The CommonDialog's message while it is shown, else null.
		static string Dialog()
		{
			GameObject dialog = GameObject.Find("CommonDialog");
			return dialog.GetComponent<TweenDispControl>().is_disp() ? TransformExtensions.FindChildObjectRecursive(dialog, "text").GetComponent<TextMeshProUGUI>().text : null;
		}

		static string Text(string name)
		{
			return GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
		}

		[Fact]
		public void Boot_FirstRunWritesSystemData_NextRunLoadsIt()
		{
			StandIn.Engine.Reset();
			Fresh();
			Play();
			Assert.Contains("Creating system data", Seen);
			Assert.True(File.Exists(SavePath("master.sav")));
			UserData user = UserData.Instance;
			user.SetFlag(UserData.Flags.ENABLE_AUTO_SAVE_TITLE, true);
			user.SetFlag(UserData.Flags.FIRST_BOOT_END, true);
			user.SetNovelFlag("sf.seen", 1);
			user.AddReadTextTag("*somewhere");
			user.TextPutDelay = 7;
			user.BgmVolume = 0.25f;
			user.voice_info_list[2].voice_id = (VOICE)5;
			user.voice_info_list[2].message = "hello";
			user.voice_info_list[2].speaker = "Mell";
			SoundManager.Instance.master_volume.SE = 0.5f;
			user.SaveSystemData();
			StandIn.Engine.Frames(5);

			NewRun();
			Play();
			Assert.DoesNotContain("Creating system data", Seen);
			Assert.Contains("TitleMenuSeventhIndependent", StandIn.Engine.LoadedScenes);
			user = UserData.Instance;
			Assert.True(user.GetFlag(UserData.Flags.ENABLE_AUTO_SAVE_TITLE));
			Assert.True(user.GetNovelFlag("sf.seen"));
			Assert.True(user.IsAlreadyRead("*somewhere"));
			Assert.True(user.IsAlreadyRead("*start"));
			Assert.Equal(7, user.TextPutDelay);
			Assert.Equal(0.25f, user.BgmVolume);
			Assert.Equal((VOICE)5, user.voice_info_list[2].voice_id);
			Assert.Equal("hello", user.voice_info_list[2].message);
			Assert.Equal("Mell", user.voice_info_list[2].speaker);
			Assert.Equal(0.5f, SoundManager.Instance.master_volume.SE);
		}

		[Fact]
		public void QuickSave_ThenQuickLoad_RestoresLabelVariablesImagesCharactersAndBgm()
		{
			StandIn.Engine.Reset();
			Fresh();
			Play("space", "");
			Assert.Contains("Quick save complete.", Seen);
			Assert.True(File.Exists(SavePath("page6.sav")));
			Assert.Contains("Route 2, second page.", Seen);
			Assert.Equal(BGM.SCM1, SoundManager.Instance.GetPlayingBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT));

			int shown = seen.ToString().Length;
			Keys("ctrl", "left", "");	// Yes
			StandIn.Engine.Frames(300);
			string after = Seen.Substring(shown);
			Assert.Contains("Route 1, first page.", after);
			Assert.Contains("bg_room, alice_a01, alice_f01", after);
			Assert.Equal("*one", GameObject.Find("EventScriptParser").GetComponent<MyApplication.Event.EventScriptParser>().CurrentTag);
			Assert.Equal(BGM.TWILIGHT, SoundManager.Instance.GetPlayingBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT));
		}

		[Fact]
		public void SaveMenu_SavesASlot_ShowsItsInfoAndImage_AndLoadsIt()
		{
			StandIn.Engine.Reset();
			Fresh();
			Play();
			SaveMenu menu = OpenSaveMenu(0);
			Assert.Contains("[save menu]", Seen);
			menu.OnClick(SlotButton(3));
			Keys("left", "", "");	// Yes
			Assert.True(File.Exists(SavePath("page0.sav")));

			menu.OnButtonSelected(SlotButton(3));
			Assert.Equal("003. Chapter One", Text("Info_Title"));
			Assert.Equal("Route 1, first page.", Text("Info_Message"));
			Assert.Equal(DateTime.Now.ToString("yyyy / MM / dd"), Text("Info_Datetime").Substring(0, 14));
			Image thumb = GameObject.Find("saveslot03").transform.Find("Image").GetComponent<Image>();
			Assert.True(thumb.enabled);
			Assert.Equal(320, thumb.sprite.texture.width);
			Assert.Equal(180, thumb.sprite.texture.height);

			UserData.Instance.LanguageIndex = 0;
			menu.OnButtonSelected(SlotButton(3));
			Assert.Equal("003. ", Text("Info_Title"));
			Assert.Equal(" ", Text("Info_Message"));
			UserData.Instance.LanguageIndex = 1;

			Keys("escape", "escape", "");	// close the menus, next page
			Assert.Contains("Route 2, second page.", Seen);
			menu = OpenSaveMenu(1);
			Assert.Contains("[save menu closed]", Seen);
			Assert.Contains("[load menu]", Seen);
			menu.OnClick(SlotButton(3));
			StandIn.Engine.Frames(300);
			Assert.Equal("Route 1, first page.", GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().get_text());
			Assert.Equal(BGM.TWILIGHT, SoundManager.Instance.GetPlayingBGM(SoundManager.BGM_LAYER.FIELD_DEFAULT));

			// The next run: the title's Load, the arrows to the slot (its info shown), Enter resumes the game.
			NewRun();
			seen = new StringWriter();
			session = new Player.Session(seen);
			session.Boot();
			Keys("down", "down", "down", "", "right", "right", "right", "right");
			Assert.Contains("[load menu]\n  [slot 00] (empty)\n  [slot 01] (empty)\n  [slot 02] (empty)\n  [slot 03] 003. Chapter One  " + DateTime.Now.ToString("yyyy / MM / dd"), Seen.Replace("\r", ""));
			Keys("");
			Assert.EndsWith("[scene] NovelScene\n[bgm] Twilight\n[images] bg_room, alice_a01, alice_f01\nRoute 1, first page.\n", Seen.Replace("\r", ""));
		}

		[Fact]
		public void SaveMenu_PageFlipsDestroyTheThumbnailsTheyReplace()
		{
			StandIn.Engine.Reset();
			Fresh();
			Play();
			SaveMenu menu = OpenSaveMenu(0);
			menu.OnClick(SlotButton(3));
			Keys("left", "", "");	// Yes
			Image thumb = GameObject.Find("saveslot03").transform.Find("Image").GetComponent<Image>();
			Sprite saved = thumb.sprite;
			Texture2D texture = saved.texture;

			foreach (string page in new[] { "t", "y" })	// the next page and back
			{
				Keys(page);
				StandIn.Engine.Frames(120);
			}
			Assert.True(thumb.enabled);
			Assert.Equal(320, thumb.sprite.texture.width);
			Assert.True(saved == null);
			Assert.True(texture == null);
		}

		[Fact]
		public void SaveMenu_RefusesTheQuickAndAutoPages()
		{
			StandIn.Engine.Reset();
			Fresh();
			Play();
			SaveMenu menu = OpenSaveMenu(0);
			Keys("y");	// L1 from the first page: the auto page
			Click(menu, 0);
			Assert.Equal("You cannot save on this page.", Dialog());
			Keys("", "y");	// the quick page
			Assert.Null(Dialog());
			Click(menu, 0);
			Assert.Equal("You cannot save on this page.", Dialog());
			Keys("");
			Assert.False(File.Exists(SavePath("page6.sav")));
			Assert.False(File.Exists(SavePath("page7.sav")));
		}

		[Fact]
		public void SaveMenu_ReportsACorruptPage_AndClearsIt()
		{
			StandIn.Engine.Reset();
			Fresh();
			Directory.CreateDirectory(NovelSceneMain.GetSaveDirName());
			File.WriteAllBytes(SavePath("page0.sav"), new byte[] { 10, 115, 97, 118, 101, 69, 110, 116, 114, 121, 48, 255, 255, 255, 127, 1 });
			Play();
			OpenSaveMenu(0);
			Assert.Contains("The data on Page 1 is damaged and will be cleared.", Seen);
			Keys("right", "");	// the arrow selects the dialog's one button
			Assert.Contains("The save page was cleared.", Seen);
			Assert.False(File.Exists(SavePath("page0.sav")));
		}

		[Fact]
		public void QuickSave_OverACorruptQuickPage_WarnsClearsAndSaves()
		{
			StandIn.Engine.Reset();
			Fresh();
			Directory.CreateDirectory(NovelSceneMain.GetSaveDirName());
			File.WriteAllBytes(SavePath("page6.sav"), new byte[] { 1, 2, 3 });
			Play("space");
			Assert.Contains("The quick save page is damaged and will be cleared.", Seen);
			Keys("right", "");
			Assert.Contains("The save page was cleared.", Seen);
			Keys("right", "");
			Assert.Contains("Quick save complete.", Seen);
			ConsoleSaveManager.LoadLiveSavePageData(6);
			StandIn.Engine.Frames(30);
			Assert.True(ConsoleSaveManager.SlotExistsInCurrentPage(0));
		}

		[Fact]
		public void Autosave_AtTitleAndChoice_WhenOn_NotWhileDisabledByScript()
		{
			StandIn.Engine.Reset();
			Fresh();
			PlayScript(AutoScript);
			UserData.Instance.SetFlag(UserData.Flags.ENABLE_AUTO_SAVE_TITLE, true);
			UserData.Instance.SetFlag(UserData.Flags.ENABLE_AUTO_SAVE_SELECT, true);
			Keys("", "", "");
			StandIn.Engine.Frames(180);
			Assert.Equal(1, UserData.Instance.LastAutoSavedIndex);
			ConsoleSaveManager.LoadLiveSavePageData(7);
			StandIn.Engine.Frames(30);
			Assert.True(ConsoleSaveManager.SlotExistsInCurrentPage(0));
			Assert.True(ConsoleSaveManager.SlotExistsInCurrentPage(1));
			Assert.False(ConsoleSaveManager.SlotExistsInCurrentPage(2));
			var info = new BinarySerializer();
			Assert.True(info.BeginLoad(NovelSceneMain.GetInfoFileName(SaveMenu.GetSaveDataIndex(7, 0))));
			Assert.Equal("Chapter Two", NovelSceneMain.SerializeInfo(info).title);
		}

		[Fact]
		public void Rewind_KeepsAtMost30Snapshots_AndBackSkipRestoresAnEarlierCheckpoint()
		{
			StandIn.Engine.Reset();
			Fresh();
			PlayScript(RewindScript(), Enumerable.Repeat("", 34).ToArray());
			Assert.Contains("Page 35.", Seen);
			Assert.Equal(30, TransitionManager.Instance.back_target_stack_.Count);	// one snapshot per jump, the oldest dropped

			// right after a jump the back skip passes over the jump's own snapshot to the one before
			Keys("up");	// the playback bar; its back skip has no key, the player clicks it
			Assert.False(session.Key("click ButtonNowhere"));
			Assert.True(session.Key("click ButtonBackSkip"));
			Assert.Equal("Page 33.", GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().get_text());
			Assert.Equal("*p33", GameObject.Find("EventScriptParser").GetComponent<MyApplication.Event.EventScriptParser>().CurrentTag);
			Assert.Equal(28, TransitionManager.Instance.back_target_stack_.Count);
		}

		[Fact]
		public void PageFile_RoundTrip_KeepsEverySlotOfThePage()
		{
			StandIn.Engine.Reset();
			Fresh();
			Play();
			byte[] png = new Texture2D(320, 180, TextureFormat.RGB24, false).EncodeToPNG();
			foreach (int slot in new[] { 3, 19 })	// the second save reads the page back from its file first
			{
				int index = SaveMenu.GetSaveDataIndex(2, slot);
				SaveRequestManager.RequestHandle h = SaveRequestManager.Instance.RequestGameSave(
					NovelSceneMain.GetImageFileName(index), png, NovelSceneMain.GetFileName(index), new byte[] { 1, 2, (byte)slot },
					NovelSceneMain.GetInfoFileName(index), new byte[] { 9, (byte)slot }, 2);
				StandIn.Engine.Frames(60);
				Assert.True(h.is_finished && !h.is_failed);
			}

			NewRun();
			Player.Boot.Register();
			Player.Boot.CreateManagers();
			StandIn.Engine.Frame();
			SaveRequestManager.RequestHandle load = SaveRequestManager.Instance.RequestLoadLiveSavePageData(2);
			StandIn.Engine.Frames(60);
			Assert.True(load.is_finished);
			Assert.False(ConsoleSaveManager.SlotExistsInCurrentPage(4));
			foreach (int slot in new[] { 3, 19 })
			{
				int index = SaveMenu.GetSaveDataIndex(2, slot);
				byte[] read = null;
				Assert.True(ConsoleSaveManager.GetVirtualFileData(NovelSceneMain.GetFileName(index), ref read));
				Assert.Equal(new byte[] { 1, 2, (byte)slot }, read);
				Assert.True(ConsoleSaveManager.GetVirtualFileData(NovelSceneMain.GetInfoFileName(index), ref read));
				Assert.Equal(new byte[] { 9, (byte)slot }, read);
				Assert.True(ConsoleSaveManager.GetVirtualFileData(NovelSceneMain.GetImageFileName(index), ref read));
				var image = new Texture2D(2, 2);
				Assert.True(image.LoadImage(read));
				Assert.Equal(320, image.width);
				Assert.Equal(180, image.height);
			}
		}

		[Fact]
		public void QuickLoad_WithTheQuickPageGone_SaysThereIsNone()
		{
			StandIn.Engine.Reset();
			Fresh();
			Play("space");
			int index = SaveMenu.GetSaveDataIndex(0, 3);
			SaveRequestManager.Instance.RequestGameSave(NovelSceneMain.GetImageFileName(index), new byte[] { 1, 2 },
				NovelSceneMain.GetFileName(index), new byte[] { 1, 2 }, NovelSceneMain.GetInfoFileName(index), new byte[] { 1, 2 }, 0);
			StandIn.Engine.Frames(60);
			Assert.True(File.Exists(SavePath("page0.sav")));
			File.Delete(SavePath("page6.sav"));

			NewRun();
			Play();
			OpenSaveMenu(0);	// reads page 0, which is there
			Assert.True(ConsoleSaveManager.loadWasDataFound);
			Keys("escape", "escape", "ctrl", "left", "");
			StandIn.Engine.Frames(120);
			Assert.Equal("There is no quick save.", Dialog());
			Assert.Equal("Route 1, first page.", GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().get_text());
		}

		// ---- ConsoleSaveManager ----

		[Fact]
		public void EraseSaveSlot_DeletesThatPagesFile_NotTheLivePages()
		{
			StandIn.Engine.Reset();
			Fresh();
			Directory.CreateDirectory(NovelSceneMain.GetSaveDirName());
			ConsoleSaveManager.LoadLiveSavePageData(3);	// no file: page 3 is live and empty
			File.WriteAllBytes(SavePath("page2.sav"), new byte[] { 1 });
			File.WriteAllBytes(SavePath("page3.sav"), new byte[] { 1 });
			ConsoleSaveManager.EraseSaveSlot(2);
			Assert.False(File.Exists(SavePath("page2.sav")));
			Assert.True(File.Exists(SavePath("page3.sav")));
		}
	}
}
