/*
 * Plays BGM on layers, SE on buffers and one voice, each on an AudioSource of its own object.
 * A source plays at its own level (faded over unscaled time in Update) x master_volume, the level the
 * options set for its kind and the system data keeps.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MyApplication
{
	// BGM(レイヤー毎)、SE(バッファ毎)、ボイスの再生を管理する。
	public class SoundManager : SingletonMonoBehaviour<SoundManager>
	{
		public enum BGM_LAYER
		{
			FIELD_DEFAULT,
		}

		// オプションで設定する音量。システムデータに保存される。
		[System.Serializable]
		public class MasterVolume
		{
			public float BGM = 1.0f;
			public float SE = 1.0f;
			public float Voice = 1.0f;

			public void Init()
			{
				BGM = 1.0f;
				SE = 1.0f;
				Voice = 1.0f;
			}

			public void Serialize(BinarySerializer serializer)
			{
				serializer.Serialize(ref BGM);
				serializer.Serialize(ref SE);
				serializer.Serialize(ref Voice);
			}
		}

		public MasterVolume master_volume = new MasterVolume();

		enum Kind { BGM, SE, VOICE }

		// 鳴っている音ひとつ分
		class Track
		{
			public Kind kind;
			public int slot;		// BGMレイヤー / SEバッファ(-1は空きバッファ)
			public int label;
			public AudioSource source;
			public float volume;	// 自身の音量(フェード込み)
			public float master;	// 種類毎の音量
			public float fade_from, fade_to, fade_time, fade_timer;
			public float delay;		// 再生開始までの待ち(BGMの入れ替え用)
			public bool stopping;	// フェードアウト後に停止する
			public bool paused;
		}

		List<Track> tracks_ = new List<Track>();
		bool bgm_loop_ = true;
		Dictionary<Label.VOICE, AudioClip> got_voices_;

		// ボイスのファイル名に含まれるキャラ番号と、そのミュートフラグ(A000は二人の掛け合い)
		static readonly string[] voice_chara_ids = { "A001", "A002", "A003", "A004", "A005", "A006", "A007", "A008", "A009" };
		static readonly UserData.Flags[] voice_mute_flags = {
			UserData.Flags.MUTE_MORGANA, UserData.Flags.MUTE_JACOPO, UserData.Flags.MUTE_MICHEL,
			UserData.Flags.MUTE_GISELLE, UserData.Flags.MUTE_MELL, UserData.Flags.MUTE_NELLIE,
			UserData.Flags.MUTE_YUKIMASA, UserData.Flags.MUTE_PAULINE, UserData.Flags.MUTE_MARIA,
		};

		void Update()
		{
			float dt = Time.unscaledDeltaTime;	// ポーズ中(timeScale=0)もフェードは進める
			for( int i = tracks_.Count - 1; i >= 0; --i ) {
				Track t = tracks_[i];
				if( t.paused ) {
					continue;
				}
				if( t.delay > 0 ) {
					t.delay -= dt;
					if( t.delay > 0 ) {
						continue;
					}
					t.source.Play();
				}
				if( t.fade_time > 0 ) {
					t.fade_timer += dt;
					float rate = Mathf.Clamp(t.fade_timer / t.fade_time, 0.0f, 1.0f);
					t.volume = Mathf.Lerp(t.fade_from, t.fade_to, rate);
					if( rate >= 1.0f ) {
						t.fade_time = 0;
						if( t.stopping ) {
							t.source.Stop();
						}
					}
				}
				if( !t.source.isPlaying ) {
					Remove(t);
					continue;
				}
				Apply(t);
			}
		}

		//--------------------------------------------------------------------------
		// BGM
		//--------------------------------------------------------------------------

		// fade時は旧曲をfadeTimeでフェードアウトし、新曲はfadeTime*(1-overlap)後からfadeTimeでフェードインする。
		public void PlayBGM(Label.BGM bgm, BGM_LAYER layer, float volume = 1.0f, bool fade = false, float fadeTime = 0.0f, float overlap = 1.0f)
		{
			if( bgm == Label.BGM.INVALID ) {
				StopBGM(layer, fade ? fadeTime : 0.0f);
				return;
			}
			fade = fade && fadeTime > 0;
			float delay = 0;
			Track old = Find(Kind.BGM, (int)layer);
			if( old != null ) {
				if( fade ) {
					FadeOut(old, fadeTime);
					delay = fadeTime * (1.0f - Mathf.Clamp(overlap, 0.0f, 1.0f));
				}
				else {
					Remove(old);
				}
			}
			Track t = Begin(Kind.BGM, (int)layer, (int)bgm, LoadClip("Sound/BGM/" + BGMLabel.GetFileName(bgm)), bgm_loop_, fade ? 0.0f : volume, delay);
			if( fade ) {
				Fade(t, volume, fadeTime);
			}
		}

		public void StopBGM(BGM_LAYER layer, float fadeTime = 0.0f)
		{
			Track t = Find(Kind.BGM, (int)layer);
			if( t != null ) {
				FadeOut(t, fadeTime);
			}
		}

		public Label.BGM GetPlayingBGM(BGM_LAYER layer)
		{
			Track t = Find(Kind.BGM, (int)layer);
			return IsAlive(t) ? (Label.BGM)t.label : Label.BGM.INVALID;
		}

		public bool IsBGMPlaying()
		{
			foreach( Track t in tracks_ ) {
				if( t.kind == Kind.BGM && !t.stopping && IsAlive(t) ) {
					return true;
				}
			}
			return false;
		}

		public void PauseBGM()
		{
			foreach( Track t in tracks_ ) {
				if( t.kind == Kind.BGM && !t.paused ) {
					t.paused = true;
					t.source.Pause();
				}
			}
		}

		public void UnpauseBGM()
		{
			foreach( Track t in tracks_ ) {
				if( t.kind == Kind.BGM && t.paused ) {
					t.paused = false;
					if( t.delay <= 0 ) {
						t.source.UnPause();
					}
				}
			}
		}

		public void ChangeBGMVolume(float volume, float time)
		{
			foreach( Track t in tracks_ ) {
				if( t.kind == Kind.BGM && !t.stopping ) {
					Fade(t, volume, time);
				}
			}
		}

		// 鳴っている曲とこれから鳴らす曲のループ指定(コンサートホールの1曲リピート)
		public void SetBGMLoopFlag(bool loop)
		{
			bgm_loop_ = loop;
			foreach( Track t in tracks_ ) {
				if( t.kind == Kind.BGM ) {
					t.source.loop = loop;
				}
			}
		}

		public void ResetBGMLoopFlag()
		{
			SetBGMLoopFlag(true);
		}

		//--------------------------------------------------------------------------
		// SE
		//--------------------------------------------------------------------------

		// buf>=0 はそのバッファの音を差し替える。buf=-1 は空きバッファで鳴らす。
		public void PlaySE(Label.SE se, float fadeTime = 0.0f, float volume = 1.0f, int buf = -1, bool loop = false)
		{
			if( se == Label.SE.INVALID ) {
				return;
			}
			if( buf >= 0 ) {
				Track old = Find(Kind.SE, buf);
				if( old != null ) {
					Remove(old);
				}
			}
			Track t = Begin(Kind.SE, buf, (int)se, LoadClip("Sound/SE/" + SELabel.GetFileName(se)), loop, fadeTime > 0 ? 0.0f : volume, 0);
			if( fadeTime > 0 ) {
				Fade(t, volume, fadeTime);
			}
		}

		// buf=-1 で全てのSEを止める
		public void StopSE(float fadeTime = 0.0f, int buf = -1)
		{
			foreach( Track t in tracks_.ToArray() ) {
				if( t.kind == Kind.SE && !t.stopping && (buf < 0 || t.slot == buf) ) {
					FadeOut(t, fadeTime);
				}
			}
		}

		public void ChangeSEVolume(float time, float volume, int buf)
		{
			foreach( Track t in tracks_ ) {
				if( t.kind == Kind.SE && !t.stopping && (buf < 0 || t.slot == buf) ) {
					Fade(t, volume, time);
				}
			}
		}

		//--------------------------------------------------------------------------
		// ボイス
		//--------------------------------------------------------------------------

		public void PlayVoice(Label.VOICE voice)
		{
			StopVoice();
			if( voice == Label.VOICE.INVALID ) {
				return;
			}
			string file = VOICELabel.GetFileName(voice);
			if( IsMuteVoice(file) ) {
				return;
			}
			AudioClip clip;
			if( got_voices_ == null || !got_voices_.TryGetValue(voice, out clip) ) {
				clip = LoadClip("Sound/Voice/" + file);
			}
			Begin(Kind.VOICE, 0, (int)voice, clip, false, 1.0f, 0);
		}

		public void StopVoice()
		{
			foreach( Track t in tracks_.ToArray() ) {
				if( t.kind == Kind.VOICE ) {
					Remove(t);
				}
			}
		}

		public bool IsPlayingVoice()
		{
			foreach( Track t in tracks_ ) {
				if( t.kind == Kind.VOICE && t.source.isPlaying ) {
					return true;
				}
			}
			return false;
		}

		// キャラ毎のボイスミュート(オプションのMUTE_フラグ)
		bool IsMuteVoice(string file)
		{
			UserData user = SingletonMonoBehaviour<UserData>.Instance;
			if( user == null ) {
				return false;
			}
			if( file.IndexOf("A000") != -1 ) {
				return user.GetFlag(UserData.Flags.MUTE_MORGANA) && user.GetFlag(UserData.Flags.MUTE_JACOPO);
			}
			for( int i = 0; i < voice_chara_ids.Length; ++i ) {
				if( file.IndexOf(voice_chara_ids[i]) != -1 ) {
					return user.GetFlag(voice_mute_flags[i]);
				}
			}
			return user.GetFlag(UserData.Flags.MUTE_OTHER);
		}

		// エディタ用: ボイス保存メニューを開いている間、保存済みのボイスを読み込んでおく
		public void StartGettingVoices()
		{
			got_voices_ = new Dictionary<Label.VOICE, AudioClip>();
			foreach( UserData.VoiceInfo info in SingletonMonoBehaviour<UserData>.Instance.voice_info_list ) {
				if( info.voice_id != Label.VOICE.INVALID && !got_voices_.ContainsKey(info.voice_id) ) {
					got_voices_.Add(info.voice_id, LoadClip("Sound/Voice/" + VOICELabel.GetFileName(info.voice_id)));
				}
			}
		}

		public void StopGettingVoices()
		{
			got_voices_ = null;
		}

		//--------------------------------------------------------------------------

		AudioClip LoadClip(string path)
		{
			AudioClip clip = Resources.Load<AudioClip>(path);
			if( clip == null ) {
				Debug.LogWarning("SoundManager: no clip " + path);
			}
			return clip;
		}

		Track Begin(Kind kind, int slot, int label, AudioClip clip, bool loop, float volume, float delay)
		{
			Track t = new Track();
			t.kind = kind;
			t.slot = slot;
			t.label = label;
			t.volume = volume;
			t.delay = delay;
			t.master = KindVolume(kind);
			t.source = gameObject.AddComponent<AudioSource>();
			t.source.clip = clip;
			t.source.loop = loop;
			Apply(t);
			if( delay <= 0 ) {
				t.source.Play();
			}
			tracks_.Add(t);
			return t;
		}

		// 止める途中でない、その種類・スロットの音
		Track Find(Kind kind, int slot)
		{
			foreach( Track t in tracks_ ) {
				if( t.kind == kind && t.slot == slot && !t.stopping ) {
					return t;
				}
			}
			return null;
		}

		bool IsAlive(Track t)
		{
			return t != null && (t.source.isPlaying || t.paused || t.delay > 0);
		}

		void Fade(Track t, float volume, float time)
		{
			if( time <= 0 ) {
				t.volume = volume;
				t.fade_time = 0;
				Apply(t);
				return;
			}
			t.fade_from = t.volume;
			t.fade_to = volume;
			t.fade_time = time;
			t.fade_timer = 0;
		}

		void FadeOut(Track t, float time)
		{
			if( time <= 0 || t.delay > 0 || t.paused ) {
				Remove(t);
				return;
			}
			t.stopping = true;
			Fade(t, 0.0f, time);
		}

		void Remove(Track t)
		{
			t.source.Stop();
			Destroy(t.source);
			tracks_.Remove(t);
		}

		float KindVolume(Kind kind)
		{
			switch( kind ) {
			case Kind.BGM:	return master_volume.BGM;
			case Kind.SE:	return master_volume.SE;
			default:		return master_volume.Voice;
			}
		}

		void Apply(Track t)
		{
			// SEは鳴らした時の音量のまま(ButtonGroupはmaster_volume.SEを一時的に0にして選択音を消す)
			if( t.kind != Kind.SE ) {
				t.master = KindVolume(t.kind);
			}
			t.source.volume = t.volume * t.master;
		}
	}
}
