using System;
using System.IO;
using MyApplication;
using MyApplication.Label;
using UnityEngine;
using Xunit;

namespace MyApplication.Tests
{
	public class SaveTests
	{
		static string Home()
		{
			string home = Directory.CreateTempSubdirectory("saves").FullName;
			Environment.SetEnvironmentVariable("HOME", home);
			return home;
		}

		// The managers the save code reaches: user data, sound (master volume), the two save managers.
		static UserData Managers()
		{
			var g = new GameObject("Managers");
			g.AddComponent<SoundManager>();
			UserData user = g.AddComponent<UserData>();
			g.AddComponent<ConsoleSaveManager>();
			g.AddComponent<SaveRequestManager>();
			StandIn.Engine.Frame();
			return user;
		}

		[Fact]
		public void SystemData_RoundTrip()
		{
			StandIn.Engine.Reset();
			string home = Home();
			UserData user = Managers();
			user.SetFlag(UserData.Flags.ENABLE_AUTO_SAVE_TITLE, true);
			user.AddReadTextTag("*label_12");
			user.TextPutDelay = 7;
			user.BgmVolume = 0.25f;
			user.LastQuickSavedIndex = 3;
			user.voice_info_list[2].voice_id = (VOICE)5;
			user.voice_info_list[2].message = "hello";
			user.voice_info_list[2].speaker = "Mell";
			SoundManager.Instance.master_volume.SE = 0.5f;
			SaveRequestManager.RequestHandle h = user.SaveSystemData();
			StandIn.Engine.Frames(5);
			Assert.True(h.is_finished);
			Assert.True(File.Exists(NovelSceneMain.GetSaveDirName() + "/master.sav"));

			StandIn.Engine.Reset();
			user = Managers();
			ConsoleSaveManager.LoadSystemData();
			byte[] bytes;
			ConsoleSaveManager.GetLoadedGame(out bytes);
			user.LoadSystemData(ref bytes);
			Assert.True(user.GetFlag(UserData.Flags.ENABLE_AUTO_SAVE_TITLE));
			Assert.True(user.IsAlreadyRead("*label_12"));
			Assert.Equal(7, user.TextPutDelay);
			Assert.Equal(0.25f, user.BgmVolume);
			Assert.Equal(3, user.LastQuickSavedIndex);
			Assert.Equal((VOICE)5, user.voice_info_list[2].voice_id);
			Assert.Equal("hello", user.voice_info_list[2].message);
			Assert.Equal("Mell", user.voice_info_list[2].speaker);
			Assert.Equal(0.5f, SoundManager.Instance.master_volume.SE);
		}
			[Fact]
		public void GameSave_PageFile_RoundTrip()
		{
			StandIn.Engine.Reset();
			Home();
			Managers();
			int index = SaveMenu.GetSaveDataIndex(1, 5);
			byte[] png = new Texture2D(320, 180, TextureFormat.RGB24, false).EncodeToPNG();
			byte[] data = new byte[] { 1, 2, 3, 4 };
			byte[] info = new byte[] { 9, 8, 7 };
			SaveRequestManager.RequestHandle h = SaveRequestManager.Instance.RequestGameSave(
				NovelSceneMain.GetImageFileName(index), png, NovelSceneMain.GetFileName(index), data,
				NovelSceneMain.GetInfoFileName(index), info, 1);
			StandIn.Engine.Frames(60);
			Assert.True(h.is_finished);
			Assert.False(h.is_failed);
			Assert.True(File.Exists(NovelSceneMain.GetSaveDirName() + "/page1.sav"));

			StandIn.Engine.Reset();
			Managers();
			h = SaveRequestManager.Instance.RequestLoadLiveSavePageData(1);
			StandIn.Engine.Frames(60);
			Assert.True(h.is_finished);
			Assert.True(ConsoleSaveManager.SlotExistsInCurrentPage(5));
			Assert.False(ConsoleSaveManager.SlotExistsInCurrentPage(4));
			byte[] read = null;
			Assert.True(ConsoleSaveManager.GetVirtualFileData(NovelSceneMain.GetFileName(index), ref read));
			Assert.Equal(data, read);
			Assert.True(ConsoleSaveManager.GetVirtualFileData(NovelSceneMain.GetInfoFileName(index), ref read));
			Assert.Equal(info, read);
			Assert.True(ConsoleSaveManager.GetVirtualFileData(NovelSceneMain.GetImageFileName(index), ref read));
			var tex = new Texture2D(2, 2);
			Assert.True(tex.LoadImage(read));
			Assert.Equal(320, tex.width);
			Assert.Equal(180, tex.height);
		}
	}
}
