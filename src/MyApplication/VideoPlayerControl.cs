/*
 * Plays movies from StreamingAssets into a RenderTexture shown on a sibling RawImage named
 * "MovieImage", and fades that image's alpha itself. PlayMovie picks the file path, resets the
 * fade state and starts a coroutine that waits for preparation, then plays and enables the image.
 * Update fades the image in, detects the last frame of a non-looping movie, and on a stop request
 * fades the image out and hides it. is_preparing_ covers the time before the image is enabled, so
 * IsPlaying reports true while loading.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.Video;
using MyApplication.Event;
using UnityEngine.UI;

namespace MyApplication
{
/// <summary> Videoプレイヤーが再生終了しても２フレーム描画しないため、こちらで制御 </summary>
public class VideoPlayerControl : MonoBehaviour 
{
	VideoPlayer video_player;
	RenderTexture render_texture;

	RawImage movie_image;
	float fade_duration_; //指定したフェード時間
	float fadeout_duration_; //指定したフェードアウト時間

	/// <summary>
	/// Shared by fade-in and fade-out, and reset to zero on every play and stop request.
	/// </summary>
	float fade_timer_; //フェード計測用タイマ。保管色の割合が１になるまで計測する
	/// <summary>
	/// Fade-out scales down from this alpha rather than from 1, so a movie stopped halfway through
	/// its fade-in does not jump to opaque.
	/// </summary>
	float fadeout_start_alpha_; //フェードアウト時の前の色を保持しておく事で、エンドリーチが発生してもフェードアウトを適用できる。

	bool hide_request_flag_ = false; //描画非表示フラグ
	float disp_alpha_ = 1f; //最大表示アルファ
	
	/// <summary>
	/// When false, StopMovieImpl only stops the player and leaves the image on screen.
	/// </summary>
	bool auto_hide_ = true;
	
	bool is_preparing_ = false; //データを読み込み中かどうか
	
	// Use this for initialization
	void Start () 
	{

		// プレイヤー設定
		video_player = gameObject.AddComponent<UnityEngine.Video.VideoPlayer>();
		
		// The texture is sized to the target image resolution rather than the screen, and Stretch
		// fills it whatever the movie's aspect.
		int w = Mathf.RoundToInt(NovelUtil.target_image_resolution_x);
		int h = Mathf.RoundToInt(NovelUtil.target_image_resolution_y);
		render_texture = new RenderTexture(w, h, 0, RenderTextureFormat.ARGB32);
		render_texture.filterMode = FilterMode.Bilinear;
		
		video_player.targetTexture = render_texture;
		video_player.audioOutputMode = VideoAudioOutputMode.AudioSource;
		video_player.EnableAudioTrack(0, true);
		video_player.aspectRatio = UnityEngine.Video.VideoAspectRatio.Stretch;


		// レンダーテクスチャを貼り付けるイメージを取得
		
		var image_trans = transform.parent.Find("MovieImage");

		// Requires a sibling named "MovieImage" under the same parent. The image starts hidden
		// until the coroutine has begun playback.
		movie_image = image_trans.GetComponent<RawImage>();
		movie_image.texture = render_texture;
		
		movie_image.enabled = false;
		
		return;
		

	}

	// Update is called once per frame
	void Update ()
	{
		//視認できない状態であれば更新しない
		if ( !movie_image.enabled ) return;



		// ビデオが再生中でない場合
		if ( !video_player.isPlaying ) 
		{
			//ビデオ自体が描画できない場合
			
			if( movie_image.enabled && hide_request_flag_ ) {
				//OFFリクエストがあれば、フェードアウト処理を行う
				
				//前のフレームからのカウントを足しこむ
				this.fade_timer_ += Time.unscaledDeltaTime;
				
				// Carries on a fade-out after the player has stopped, for example once the end was
				// reached. With a start alpha of 0.8, a duration of 1 and a timer of 0.25, alpha
				// becomes 0.8 − 0.2 = 0.6.
				if(this.fade_timer_ > this.fadeout_duration_){
					movie_image.enabled = false;
				}else{

					// With a zero duration, alpha is left as it is and the image is hidden on the
					// next frame, once the timer exceeds 0.
					if(fadeout_duration_ > 0){
						Color a = movie_image.color;
						a.a = this.fadeout_start_alpha_ - Mathf.Max(0,this.fadeout_start_alpha_*( this.fade_timer_/this.fadeout_duration_ ));
						movie_image.color = a;
					}
					
					
				}

			}
			
			return;
		}
		
		//終了したら終了させる
		if( IsEndReached() )
		{
			// Stopping the player here moves later fade-out frames into the not-playing branch
			// above.
			StopMovieImpl(true);
			return;
		}
		else{
			
			fade_timer_ += Time.unscaledDeltaTime;
			
			if( !hide_request_flag_ ) { // フェード中の透過度 = フェード合計時間 * 経過時間 (0 -> 1)
				
				if(fade_duration_ > 0){
					Color a = movie_image.color;
					// With a fade-in of 2 seconds and a timer of 0.5, alpha is 0.25 × disp_alpha_.
					// It is capped at disp_alpha_ from 2 seconds on.
					a.a =  Mathf.Min(1.0f , (fade_timer_ / fade_duration_) ) * disp_alpha_;
					movie_image.color = a;
				}
		
			}else{
				
				//フェードアウトの時は終了時間を過ぎたら消す
				if(this.fade_timer_ > this.fadeout_duration_){
					
					// The fade-out finished while the movie was still playing, so the player stops
					// and the image is hidden at once.
					StopMovieImpl(false);
					return;
					
				}else{
					if(fadeout_duration_ > 0){
						Color a = movie_image.color;
						a.a = this.fadeout_start_alpha_ - Mathf.Max(0,this.fadeout_start_alpha_*( this.fade_timer_/this.fadeout_duration_ ));
						movie_image.color = a;
					}
					
				}
				
			}
		}

	}

	public void PlayMovie( string movie_id, bool loop_flag = false, float fade_duration = 0f, float disp_alpha = 1f, bool auto_hide = true ) 
	{
		if (defs.DISABLE_VIDEO) return;
		
		this.auto_hide_ = auto_hide;
		
		this.disp_alpha_ = disp_alpha;
		
		is_preparing_ = true; 
		
		// 動画パス補正
		string movie_path = "";
		
		//ビデオフォルダパスを取得
		var movie_folder = LanguageDataManager.Instance.GetMoviePath();
		
		//入力データパスを補正
		movie_path = Application.streamingAssetsPath + "/" + movie_folder + "/" + movie_id;
		// Tries the folder given by LanguageDataManager first and falls back to movie_fullHD when
		// that file is missing.
		if ( !File.Exists ( movie_path ) ) movie_path = "";
		
		if ( movie_path == "" ) {
			movie_path = Application.streamingAssetsPath + "/movie_fullHD/" + movie_id;
		}

		// HDビデオのデータがあれば切り替える
		if (UserData.Instance.resolutionInfos[UserData.Instance.Resolution].x <= 1280) {
			string oldMoviePath = movie_path;
			movie_path = movie_path.Replace("fullHD", "HD");
			if ( !File.Exists ( movie_path ) ) movie_path = oldMoviePath;
		}
		
		video_player.url = movie_path;

		// ループ再生
		video_player.isLooping = loop_flag;
		
		//サウンドコンポネントを出す
		var my_audio_source =  GetComponent<AudioSource>();
		
		// Routes audio track 0 to an AudioSource on this object when one is present.
		if ( my_audio_source ) {
			//サウンドコンポネントがあって読めた場合
			
			//サウンドを再生
			video_player.SetTargetAudioSource(0,my_audio_source);
			video_player.controlledAudioTrackCount = 1;
			
			video_player.url = movie_path;
		}

		
		//フェードインの有無
		
		fade_timer_ = 0f;
		
		//フェードもフェードアウトも0にしておく
		if(fade_duration == 0){
			
			// A zero fade shows the image at disp_alpha_ at once and also makes the default
			// fade-out instant.
			this.fade_duration_ = 0f;
			this.fadeout_duration_ = 0f; //フェードアウト時間
			
			Color a = movie_image.color;
			a.a = 1.0f* disp_alpha_;
			movie_image.color = a;
			
		}else{
			
			// The fade-out defaults to the fade-in length until SetFadeoutDuration or StopMovie
			// changes it.
			this.fade_duration_ = fade_duration;
			this.fadeout_duration_ = fade_duration; //フェードアウト時間
			
			Color a = movie_image.color;
			a.a = 0.0f;
			movie_image.color = a;
			
		}
		
		// Clears any stop request left over from the previous movie.
		hide_request_flag_ = false; //フェードアウトリクエスト
		
		//非表示じゃなくする
		StartCoroutine(PlayMovieCoroutine());

	}
	
	/// <summary>
	/// Polls once per frame until the player reports prepared. is_preparing_ is cleared only after
	/// Play has been called and the image enabled.
	/// </summary>
	IEnumerator PlayMovieCoroutine()
    {

		//呼び出し前のフレームでは、ビデオの情報が取れないことを利用する
		while(!video_player.isPrepared) yield return null;

		video_player.Play();



		//最後に表示ON
		movie_image.enabled = true;


		is_preparing_ = false;

        yield return null;
    }
	public void SetFadeoutDuration(float fade_duration)
	{
		this.fadeout_duration_ = fade_duration;
		
	}
	

	
	/// <summary>
	/// Does not stop the player itself; Update stops it once the timer passes the new duration.
	/// While the image is disabled, Update returns early and the request does nothing.
	/// </summary>
	public void StopMovie( float fade_duration = 0f ) {
		
		this.fadeout_duration_ = fade_duration;
		
		//フェードアウトの透過度
		this.fadeout_start_alpha_ = movie_image.color.a;
		
		hide_request_flag_ = true; //フェードアウトリクエスト
		
		fade_timer_ = 0f;
		
	}
	
	/// <summary>
	/// With is_fade true, a fade-out starts from the current alpha; with false, the image is hidden
	/// at once. The player is stopped in both cases.
	/// </summary>
	void StopMovieImpl(bool is_fade) {
		
		if(auto_hide_ == true){
			if ( is_fade ) {
				//フェードアウトの透過度
				
				this.fadeout_start_alpha_ = movie_image.color.a;
				
				hide_request_flag_ = true; //フェードアウトリクエスト
				
				fade_timer_ = 0f;
				
			} else {
				
				movie_image.enabled = false;
				
			}
		}
		
		video_player.Stop();
		
	}
	
	public void PauseMovie() {
		
		if( IsPlaying() ) video_player.Pause();
		
	}
	
	public void ResumeMovie() {
		
		if( IsPlaying() ) video_player.Play();
	}
	
	/// <summary> 再生に終わり（ループでない状態）に到達したかどうか </summary>
	
	public bool IsEndReached() {
		
		//ループじゃない場合の判定
		return video_player.isLooping == false ? (video_player.frame >= (long)video_player.frameCount - 1) : false;
		
	}
	
	/// <summary> 透過して見えていないだけで再生中なら true.ループ再生OFFで再生終了している状態の判定 </summary>
	internal bool IsPlaying ()
	{
		// True while preparing. Otherwise false when a non-looping movie is at its last frame
		// (frame 299 of 300) or a looping movie's image is hidden.
		bool is_end = IsEndReached();
		bool is_hidden_loop = video_player.isLooping && movie_image.enabled == false;
		
		return is_preparing_ || ! ( is_end || is_hidden_loop );
		
	}
	
	/// <summary> プレーヤーが動画の再生準備中フラグ </summary>
	internal bool IsPreparing ()
	{
		return is_preparing_;
	}
	

	void OnDestroy()
	{
		// Frees the texture created in Start.
		if ( render_texture != null ) {
			render_texture.Release();
			Destroy(render_texture);
		}
	}

	internal bool IsDisp()
	{

		// PlayMovie returns early when video is disabled, so this reports the movie as displayed
		// instead of reading the image.
		if(defs.DISABLE_VIDEO) return true;
		
		return movie_image.enabled;
		
	}
}
}
