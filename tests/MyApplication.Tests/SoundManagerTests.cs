using System;
using System.IO;
using MyApplication;
using MyApplication.Label;
using UnityEngine;
using Xunit;

namespace MyApplication.Tests
{
	public class SoundManagerTests
	{
		const SoundManager.BGM_LAYER Layer = SoundManager.BGM_LAYER.FIELD_DEFAULT;

		static SoundManager Build()
		{
			StandIn.Engine.Reset();
			Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("sound").FullName);
			// the save data of an earlier test is cleared as a new run would have it
			new GameObject("ConsoleSaveManager").AddComponent<ConsoleSaveManager>();
			new GameObject("UserData").AddComponent<UserData>();
			var sm = new GameObject("SoundManager").AddComponent<SoundManager>();
			StandIn.Engine.Frame();
			return sm;
		}

		// The source playing the clip of that file name, or null.
		static AudioSource Source(SoundManager sm, string file)
		{
			foreach (AudioSource s in sm.GetComponents<AudioSource>())
				if (s && s.clip != null && s.clip.name == file) return s;
			return null;
		}

		[Fact]
		public void Bgm_FadesIn_ExchangesWithOverlap_AndFadesOut()
		{
			SoundManager sm = Build();
			string m6 = BGMLabel.GetFileName(BGM.M_6), desolate = BGMLabel.GetFileName(BGM.DESOLATE);

			sm.PlayBGM(BGM.M_6, Layer, 0.8f, true, 1.0f, 0.0f);
			StandIn.Engine.Frames(30);
			Assert.Equal(BGM.M_6, sm.GetPlayingBGM(Layer));
			Assert.Equal(0.4f, Source(sm, m6).volume, 2);
			StandIn.Engine.Frames(40);
			Assert.Equal(0.8f, Source(sm, m6).volume, 2);

			// exchange over 1 s, overlapping half: the new one starts after 0.5 s
			sm.PlayBGM(BGM.DESOLATE, Layer, 1.0f, true, 1.0f, 0.5f);
			Assert.Equal(BGM.DESOLATE, sm.GetPlayingBGM(Layer));
			StandIn.Engine.Frames(15);
			Assert.Equal(0.6f, Source(sm, m6).volume, 2);
			Assert.False(Source(sm, desolate).isPlaying);
			StandIn.Engine.Frames(30);
			Assert.Equal(0.2f, Source(sm, m6).volume, 2);
			Assert.True(Source(sm, desolate).isPlaying);
			Assert.InRange(Source(sm, desolate).volume, 0.2f, 0.3f);	// fading in since 0.5 s
			StandIn.Engine.Frames(20);
			Assert.Null(Source(sm, m6));

			sm.StopBGM(Layer, 0.5f);
			Assert.Equal(BGM.INVALID, sm.GetPlayingBGM(Layer));
			Assert.False(sm.IsBGMPlaying());
			StandIn.Engine.Frames(15);
			Assert.True(Source(sm, desolate).isPlaying);
			StandIn.Engine.Frames(20);
			Assert.Null(Source(sm, desolate));
		}

		[Fact]
		public void Bgm_PauseHoldsTheFade_AndUnloopedTrackEnds()
		{
			SoundManager sm = Build();
			string m6 = BGMLabel.GetFileName(BGM.M_6);
			sm.PlayBGM(BGM.M_6, Layer);
			sm.ChangeBGMVolume(0.0f, 1.0f);
			StandIn.Engine.Frames(30);
			sm.PauseBGM();
			StandIn.Engine.Frames(30);
			Assert.False(Source(sm, m6).isPlaying);
			Assert.Equal(0.5f, Source(sm, m6).volume, 2);
			Assert.Equal(BGM.M_6, sm.GetPlayingBGM(Layer));
			sm.UnpauseBGM();
			sm.ChangeBGMVolume(1.0f, 0.0f);
			StandIn.Engine.Frame();
			Assert.True(Source(sm, m6).isPlaying);

			// the concert hall turns repeat off: the 1 s blank clip ends and the next may start
			sm.SetBGMLoopFlag(false);
			StandIn.Engine.Frames(70);
			Assert.False(sm.IsBGMPlaying());
			Assert.Equal(BGM.INVALID, sm.GetPlayingBGM(Layer));
			sm.ResetBGMLoopFlag();
			sm.PlayBGM(BGM.M_6, Layer);
			StandIn.Engine.Frames(70);
			Assert.True(sm.IsBGMPlaying());
		}

		[Fact]
		public void Volumes_FollowMasterVolume_SeKeepsTheLevelItStartedWith()
		{
			SoundManager sm = Build();
			// the BGM slider at 0.5 sets both master_volume.BGM and UserData's BgmVolume: half the BGM's own level
			UserData.Instance.BgmVolume = 0.5f;
			sm.master_volume.BGM = 0.5f;
			sm.PlayBGM(BGM.M_6, Layer, 0.8f);
			StandIn.Engine.Frame();
			Assert.Equal(0.4f, Source(sm, BGMLabel.GetFileName(BGM.M_6)).volume, 3);
			sm.master_volume.BGM = 1.0f;
			StandIn.Engine.Frame();
			Assert.Equal(0.8f, Source(sm, BGMLabel.GetFileName(BGM.M_6)).volume, 3);

			// ButtonGroup silences the select sound by zeroing master SE around the call
			sm.master_volume.SE = 0;
			sm.PlaySE(SE.BUTTON);
			sm.master_volume.SE = 1;
			StandIn.Engine.Frames(2);
			Assert.Equal(0.0f, Source(sm, SELabel.GetFileName(SE.BUTTON)).volume);
		}

		[Fact]
		public void Se_Buffers_ReplaceStopAndFadeOneOrAll()
		{
			SoundManager sm = Build();
			string bell = SELabel.GetFileName(SE.BELL), click = SELabel.GetFileName(SE.CLICK);
			string button = SELabel.GetFileName(SE.BUTTON), lockSe = SELabel.GetFileName(SE.施錠);
			sm.PlaySE(SE.BELL, 0, 1, 0, true);
			sm.PlaySE(SE.CLICK, 0, 1, 1, true);
			sm.PlaySE(SE.BUTTON, 0, 1, -1, true);
			sm.PlaySE(SE.施錠, 0.5f, 1, 0, true);	// replaces buffer 0, fading in
			StandIn.Engine.Frames(15);
			Assert.Null(Source(sm, bell));
			Assert.Equal(0.5f, Source(sm, lockSe).volume, 2);

			sm.ChangeSEVolume(1.0f, 0.5f, 1);
			sm.StopSE(0.5f, 0);
			StandIn.Engine.Frames(30);
			Assert.Equal(0.75f, Source(sm, click).volume, 2);
			Assert.Equal(1.0f, Source(sm, button).volume, 2);
			StandIn.Engine.Frames(5);
			Assert.Null(Source(sm, lockSe));

			sm.StopSE();
			StandIn.Engine.Frame();
			Assert.Empty(sm.GetComponents<AudioSource>());
		}

		[Fact]
		public void Voice_IsMutedByItsCharactersFlag_AndEndsWithItsClip()
		{
			SoundManager sm = Build();
			UserData.Instance.SetFlag(UserData.Flags.MUTE_OTHER, true);	// "1_click" names no character
			sm.PlayVoice(VOICE._1_CLICK);
			Assert.False(sm.IsPlayingVoice());

			UserData.Instance.SetFlag(UserData.Flags.MUTE_OTHER, false);
			sm.master_volume.Voice = 0.5f;
			sm.PlayVoice(VOICE._1_CLICK);
			StandIn.Engine.Frame();
			Assert.True(sm.IsPlayingVoice());
			Assert.Equal(0.5f, Source(sm, VOICELabel.GetFileName(VOICE._1_CLICK)).volume, 3);
			StandIn.Engine.Frames(70);
			Assert.False(sm.IsPlayingVoice());
		}

		[Fact]
		public void MasterVolume_RoundTripsThroughBinarySerializer()
		{
			SoundManager sm = Build();
			sm.master_volume.BGM = 0.25f;
			sm.master_volume.SE = 0.5f;
			sm.master_volume.Voice = 0.75f;
			var save = new BinarySerializer();
			save.BeginSave(8);
			sm.master_volume.Serialize(save);
			byte[] bytes;
			save.EndSave(out bytes);

			sm.master_volume.Init();
			Assert.Equal(1.0f, sm.master_volume.SE);
			var load = new BinarySerializer();
			Assert.True(load.BeginLoad(ref bytes));
			sm.master_volume.Serialize(load);
			Assert.Equal(new[] { 0.25f, 0.5f, 0.75f }, new[] { sm.master_volume.BGM, sm.master_volume.SE, sm.master_volume.Voice });
		}
	}
}
