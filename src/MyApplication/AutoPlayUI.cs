/*
 * Each frame this shows or hides the Fast and Auto indicators, and spins or hides the Rotary icon,
 * using the parser's skip and auto state, the scene's force-skip flag and the playback fast
 * button. Start finds these objects by name. Update does nothing until SetEventScriptParser
 * supplies a parser.
 */
using UnityEngine;
using GarviRia;

namespace MyApplication
{
	public class AutoPlayUI : MonoBehaviour
	{
		private TweenDispControl fast_;
		private TweenDispControl rotary_;
		private TweenDispControl auto_;
		Event.EventScriptParser event_script;
		NovelSceneMain novelscene_main;
		UI_Playback playback_ui;
	
		// Use this for initialization
		void Start ()
		{
			fast_ = transform.Find( "Fast" ).GetComponent<TweenDispControl>();
			rotary_ = transform.Find( "Rotary" ).GetComponent<TweenDispControl>();
			auto_ = transform.Find( "Auto" ).GetComponent<TweenDispControl>();
			
			playback_ui = GameObject.Find("UI_Playback_Root").GetComponent<UI_Playback>();
			
			novelscene_main = GameObject.Find("NovelSceneRoot").GetComponent<NovelSceneMain>();
		}
	
		// Update is called once per frame
		void Update ()
		{
			// Without a parser the indicators keep whatever state they last had.
			if( !event_script )
			{
				return;
			}
			
			bool fast_btn = (novelscene_main.ForceSkipFlag || event_script.IsSkipMode || playback_ui.IsFastButtonPressing() ) && !event_script.IsInputDisabled;
			bool auto_btn = event_script.IsAutoMode && event_script.CanSkip && !event_script.IsInputDisabled;
			
			// disp or hide is called only when the wanted state differs from the current one, not
			// on every frame.
			if( auto_btn != auto_.is_disp() )
			{
				if( auto_btn )
				{
					auto_.disp();
				}
				else
				{
					auto_.hide();
				}
			}
			
			if( fast_btn != fast_.is_disp() )
			{
				if( fast_btn )
				{
					fast_.disp();
				}
				else
				{
					fast_.hide();
				}
			}
			
			if( fast_btn )
			{
				// Fast takes priority over auto. At deltaTime 0.1666 the icon turns by -2 per
				// frame, -20 in skip mode, and by -3 for auto.
				rotary_.GetComponent<RectTransform>().AddLocalEulerAngleZ( -2.0f * Time.deltaTime / 0.1666f * (event_script.IsSkipMode ? 10f : 1f) );
				rotary_.disp();
			}else
			if( auto_btn )
			{
				rotary_.GetComponent<RectTransform>().AddLocalEulerAngleZ( -3.0f * Time.deltaTime / 0.1666f );
				rotary_.disp();
			}
			else
			{
				rotary_.hide();
			}			
		}
		
		public void SetEventScriptParser(Event.EventScriptParser event_script)
		{
			this.event_script = event_script;
		}
	}
}
