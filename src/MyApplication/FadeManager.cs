/*
 * Fades the screen with a full-screen RawImage overlay placed under the object named "FadeCanvas",
 * driven by a three-state machine: FADEIN, FADEOUT and NONE. RequestFadeIn and RequestFadeOut
 * store the duration, pick the next state and call the state machine's Update right away. The
 * per-frame Update then keeps driving the Update_ handlers on unscaled time. Black and white fades
 * move alpha 0→1 on fade-in and 1→0 on fade-out. A cross fade shows a capture of the
 * MainCamera-tagged cameras and fades it out. Start must run before RequestFadeIn, which uses
 * stateMachine_ without a null check.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
namespace MyApplication{

	/*
	使い方：

		FadeManager.Instance.RequestFadeIn( FadeManager.FadeTypeEnum.FADE_BLACK );
	
	*/

	
	//フェードマネージャ
	//ステートマシンでフェードの状態を管理する。
	public class FadeManager : SingletonMonoBehaviour<FadeManager>	{
		
		public enum FadeTypeEnum
		{
			FADE_BLACK = 0,
			FADE_WHITE,
			FADE_CROSS,
		}
		
		enum StateEnum
		{
			FADEIN = 0,
			FADEOUT,
			NONE,
		}
		
		/// <summary>
		/// Duration in seconds, overwritten by each request. Both requests clamp it to at least
		/// 0.001 so the Lerp divisions below never divide by zero.
		/// </summary>
		float fadetime_ = 0.5f;	//フェード時にユーザが指定できる、かかる時間
		
		private StateMachine<StateEnum> stateMachine_; 		//StateMachineで状態遷移を管理
		/// <summary>
		/// Compared in RequestFadeIn to decide whether the overlay must be reset before a new
		/// fade-in.
		/// </summary>
		private FadeTypeEnum fadeType_;
		
		//クロスフェード用
		private RenderTexture m_render_texture;
		
		/// <summary>
		/// Created once, then shown and hidden with SetActive rather than being destroyed and
		/// recreated for each fade.
		/// </summary>
		private GameObject m_fade_obj;
		/// <summary>
		/// Elapsed seconds of the current fade. It is reset on entering either fade state.
		/// </summary>
		private float fadecurrenttime_;
		
		//フェードアウトディレイ用
		private int fadeout_delay_frame_ = 0;
		
		// Use this for initialization
		void Start () {

			//ステートマシンにフェードの状態を登録する
			stateMachine_ = new StateMachine<StateEnum>( this );
			stateMachine_.Add( StateEnum.FADEIN, OnEnter_FadeIn, Update_FadeIn );
			stateMachine_.Add( StateEnum.FADEOUT, OnEnter_FadeOut, Update_FadeOut );
			// NONE is registered with no handlers, so it is the idle state.
			stateMachine_.Add( StateEnum.NONE );
			stateMachine_.SetNextState(StateEnum.NONE);
			
			// Starting at FADE_BLACK means a first RequestFadeIn(FADE_BLACK) skips the reset
			// branch.
			fadeType_ = FadeTypeEnum.FADE_BLACK;
		}
		
		// Update is called once per frame
		void Update () {
			if( stateMachine_ != null ) stateMachine_.Update();
			
			//画面リサイズ時に、キャプチャを取りなおす
			if( m_render_texture && Screen.width != m_render_texture.width){
				// Only the width is compared, so a change of height alone does not rebuild the
				// capture.
				OnResized();
				
			}
			
		}
		
		//ラムダ式にすると、IEnumeratorで動かなくなるのでこのように対処
		private IEnumerator OnEnter_FadeIn () {
			
			fadecurrenttime_ = 0.0f;
			
			switch (fadeType_)
			{
			case FadeTypeEnum.FADE_BLACK:
				
				SetFadeObject(); //必要なオブジェクトを生成
				m_fade_obj.GetComponent<RawImage>().color = new Color(0.0f,0.0f,0.0f,0.0f);
				
				break;
			case FadeTypeEnum.FADE_WHITE:
				
				SetFadeObject(); //必要なオブジェクトを生成
				m_fade_obj.GetComponent<RawImage>().color = new Color(1.0f,1.0f,1.0f,0.0f);
				
				break;

			case FadeTypeEnum.FADE_CROSS:
				SetFadeObject(); //必要なオブジェクトを生成
				// The cross fade shows the captured frame fully opaque at once. Update_FadeIn has
				// no cross case, so it stays opaque until a fade-out.
				m_fade_obj.GetComponent<RawImage>().color = new Color(1.0f,1.0f,1.0f,1.0f);
				break;
			}
			yield return null;
		}

		/// <summary>
		/// True while elapsed time is below the duration, e.g. 0.3 of 0.5 seconds. During the
		/// fade-out frame delay the timer does not advance, so this stays true.
		/// </summary>
		internal bool isChanging()
		{
			return ( fadecurrenttime_ < fadetime_ );
		}
		
		private void Update_FadeIn (){
			
			// Unscaled time keeps fades running when Time.timeScale is 0.
			fadecurrenttime_ += Time.unscaledDeltaTime;
			
			switch(fadeType_)
			{
			case FadeTypeEnum.FADE_BLACK:
			case FadeTypeEnum.FADE_WHITE:
				
				if(m_fade_obj)
				{
					// Keeps the tint and sets alpha by elapsed/duration, and Lerp clamps that
					// ratio to 0–1. With 0.25 of 0.5 seconds elapsed, alpha is 0.5. The state
					// stays FADEIN with the overlay opaque after it finishes.
					m_fade_obj.GetComponent<RawImage>().color = 
						new Color(
							m_fade_obj.GetComponent<RawImage>().color.r,
							m_fade_obj.GetComponent<RawImage>().color.g,
							m_fade_obj.GetComponent<RawImage>().color.b,
							Mathf.Lerp(0.0f,1.0f,fadecurrenttime_  / fadetime_ )
							);
				
				}
				
				break;
			}
			
			
		
		}
		
		//ラムダ式にすると、IEnumeratorで動かなくなるのでこのように対処
		private IEnumerator OnEnter_FadeOut () {
			
			fadecurrenttime_ = 0.0f;
			
			switch (fadeType_)
			{
			case FadeTypeEnum.FADE_BLACK:
				
				SetFadeObject(); //必要なオブジェクトを生成
				// Fade-out always starts from full opacity, whatever alpha the overlay had before.
				m_fade_obj.GetComponent<RawImage>().color = new Color(0.0f,0.0f,0.0f,1.0f);
				
				break;
			case FadeTypeEnum.FADE_WHITE:
				
				SetFadeObject(); //必要なオブジェクトを生成
				m_fade_obj.GetComponent<RawImage>().color = new Color(1.0f,1.0f,1.0f,1.0f);
				
				break;
			case FadeTypeEnum.FADE_CROSS:
			
				SetFadeObject(); //必要なオブジェクトを生成
				m_fade_obj.GetComponent<RawImage>().color = new Color(1.0f,1.0f,1.0f,1.0f);
				break;
			}
			
			// Holds full opacity for three frames: the delay is decremented 2→1→0→-1, and time
			// advances only from the fourth frame, when the value is below zero.
			fadeout_delay_frame_ = 2;
			
			yield return null;
		}
		
		private void Update_FadeOut(){
			
			switch(fadeType_)
			{
			case FadeTypeEnum.FADE_BLACK:
			case FadeTypeEnum.FADE_WHITE:			
				
				m_fade_obj.GetComponent<RawImage>().color = 
						new Color(
							m_fade_obj.GetComponent<RawImage>().color.r,
							m_fade_obj.GetComponent<RawImage>().color.g,
							m_fade_obj.GetComponent<RawImage>().color.b,
							Mathf.Lerp(1.0f,0.0f,fadecurrenttime_  / fadetime_ )
							);
				break;
				
			// A white tint leaves the captured texture's colours unchanged while only alpha falls.
			case FadeTypeEnum.FADE_CROSS:
				m_fade_obj.GetComponent<RawImage>().color = 
						new Color(
							1.0f,
							1.0f,
							1.0f,
							Mathf.Lerp(1.0f,0.0f,fadecurrenttime_  / fadetime_ )
							);
				break;
			}
			
			
			//ディレイ期間中は時間を進めない
			if( fadeout_delay_frame_ < 0 ){
				fadecurrenttime_ += Time.unscaledDeltaTime;
			}else{
				fadeout_delay_frame_--;
			}
			
			//最大値に達したらノンステートへ移行する。
			if( fadecurrenttime_ > fadetime_ )
			{
				DestroyFadeObject();
				stateMachine_.SetNextState(StateEnum.NONE);
			}
		
		}
		
		public bool IsFadeInState(){
			
			if( stateMachine_.GetCurrentState() == StateEnum.FADEIN )
				return true;
			
			return false;
			
		}
		
		/// <summary>
		/// If the fade type changes, the overlay is hidden and the state forced to NONE first. That
		/// makes the FADEIN enter step run again and rebuild the overlay for the new type. A
		/// repeated request of the same type while already in FADEIN returns early, though
		/// fadetime_ has already been overwritten.
		/// </summary>
		public void RequestFadeIn( FadeTypeEnum fadetype, float fadetime = 0.5f ){
			
			fadetime_ = fadetime;
			if( fadetime_ < 0.001f ) fadetime_ = 0.001f;
			
			if( fadeType_ != fadetype ){
				//フェードの種類が異なる場合、フェードオブジェクトが生成されていないので、一度戻す。
				//燃え残りに対して、同じ指令が有効にはならないので一手間かける
				DestroyFadeObject();
				stateMachine_.SetNextState(StateEnum.NONE);
				stateMachine_.Update();
			} else {
				//同じフェードが仮にFADEINだったとして、またリクエストを受け取るのは、FADEOUTの延長と立ち上げの待ち時間に起こりえるので、無視して問題ない。
				if( stateMachine_.GetCurrentState() == StateEnum.FADEIN) return;
			}
			
			// Must be set before entering FADEIN, because OnEnter_FadeIn chooses its colour by
			// fadeType_.
			fadeType_ = fadetype;
			
			stateMachine_.SetNextState(StateEnum.FADEIN);
			stateMachine_.Update();
			
		}
		
		public void RequestFadeOut( float fadetime = 0.5f ){
			
			fadetime_ = fadetime;
			if( fadetime_ < 0.001f ) fadetime_ = 0.001f;

			//フェードアウト中にフェードした場合いきなり消したいので、
			//特にFADEOUT中であるかどうかは調べない
			//フェードアウトしてしまえ
			if(stateMachine_ != null){
				// No check for an existing fade-out, so calling this during one restarts it from
				// full opacity.
				stateMachine_.SetNextState(StateEnum.FADEOUT);
				stateMachine_.Update();
			}
		}
		
		/// <summary>
		/// Returns early when the overlay already exists and is active, leaving its rect and
		/// texture as they are; a cross fade then takes no new capture. A new overlay is parented
		/// to "FadeCanvas", found by name. Its raycastTarget is turned off so it does not block
		/// clicks.
		/// </summary>
		private void SetFadeObject(){
			
			//オブジェクトが無い場合は作る
			if( m_fade_obj != null && m_fade_obj.activeInHierarchy ) return;
			
			if( !m_fade_obj ){
				
				//新規でオブジェクトを生成
				m_fade_obj = new GameObject ( "_BlackFader", typeof (RectTransform) );
				
				m_fade_obj.AddComponent<RawImage>();
				
				m_fade_obj.transform.SetParent(GameObject.Find("FadeCanvas").transform);
				if( m_fade_obj.GetComponent<RawImage>() ) m_fade_obj.GetComponent<RawImage>().raycastTarget = false;
				
			}
			
			m_fade_obj.SetActive(true);
			
			RectTransform rect = m_fade_obj.GetComponent<RectTransform>();
			// Anchors 0–1 with zero offsets stretch the overlay over its whole parent.
			rect.anchorMax = new Vector2(1,1);
			rect.anchorMin = new Vector2(0,0);
			rect.offsetMax = new Vector2(0,0);
			rect.offsetMin = new Vector2(0,0);
			rect.localScale = new Vector3(1,1,1);
			rect.anchoredPosition = new Vector2(0,0);
			
			if( fadeType_ == FadeTypeEnum.FADE_CROSS )
			{
				Capture();
				m_fade_obj.GetComponent<RawImage>().texture = m_render_texture;
			}else{
				m_fade_obj.GetComponent<RawImage>().texture = null;
			}
			
		}
		
		/// <summary>
		/// Only deactivates the overlay, so SetFadeObject can reuse it.
		/// </summary>
		private void DestroyFadeObject(){
			
			//オブジェクトがあるなら消してしまえ
			if(m_fade_obj){
				m_fade_obj.SetActive(false);
			
			}
		}
		
		/// <summary>
		/// The texture is allocated once at the current screen size. Each camera tagged MainCamera
		/// renders into it and then gets its own target back; with several such cameras, later ones
		/// draw over earlier ones.
		/// </summary>
		private void Capture( ){
			if (m_render_texture== null)
			{
				m_render_texture = new RenderTexture(Screen.width, Screen.height, 24);
			}
			
			int camnum = Camera.allCamerasCount;
			
			for (int i = 0; i < camnum; ++i){
			
				Camera cam = Camera.allCameras[i];
	
				if(cam.tag == "MainCamera"){
					
					RenderTexture backup = cam.targetTexture;
					
					cam.targetTexture = m_render_texture;
					cam.Render();
					cam.targetTexture = backup;
					
				}
			}
			
		}
		
		/// <summary>
		/// Scales the old capture into a texture of the new screen size with Blit, points the
		/// overlay at the new texture, then releases and destroys the old one.
		/// </summary>
		private void OnResized(){
			
			if (m_render_texture != null)
			{
				//キャプチャから大きさを変える。変えないと、FADEINのときがしんどい
				//古いレンダーテクスチャで新しいレンダーテクスチャを生成する
				RenderTexture new_texture= new RenderTexture(Screen.width, Screen.height, 24);
				RenderTexture render_texture_old = m_render_texture;
				Graphics.Blit(m_render_texture,new_texture);
				
				m_render_texture = new_texture;
				m_fade_obj.GetComponent<RawImage>().texture = m_render_texture;
				
				//元のを破棄する
				render_texture_old.Release();
				Destroy(render_texture_old);
			}
		}
		
	}
	
}
