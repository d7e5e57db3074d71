/*
 * Runs bracket-tag event scripts for a Unity novel scene. StartEvent launches MainCoroutine, which
 * parses the two common macro assets and indexes every line starting with '*' as a jump label. It
 * then has ScriptReader parse the active script about 50 commands ahead into command_list_ and
 * runs them one at a time as nested coroutines. ParseLine splits each line into message text and
 * [tag] commands, and ParseCommand maps the capitalized tag name to a CommandBase subclass, a
 * character command or a macro call. The commands share the parser's state: flags, if-nesting,
 * choice buffers, backlog, reserved BGM and background. Jumps store a line index that the main
 * loop consumes by rereading the script from the top.
 */
using System;
using System.IO;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using MyApplication;
using MyApplication.Label;

namespace MyApplication.Event
{
	/// <summary>
	/// MonoBehaviour that owns one running event script. StartEvent is its entry point, and Update
	/// must keep being called for character layer animation to advance. All nested command classes
	/// reach back into its private fields through the script argument they receive.
	/// </summary>
	public class EventScriptParser : MonoBehaviour
	{
		const string FLAG_PREFIX = "f.";
		/// <summary>
		/// Seconds that Wait, Wt and Waitvideo ignore enter input for, so that a press meant for
		/// the previous page does not also skip the new wait.
		/// </summary>
		const float INPUT_STOP_DELAY = 0.6f;

		/// <summary>
		/// Commands parsed but not yet run. ScriptReader refills it ahead of execution, and every
		/// jump or script change clears it so that stale look-ahead commands from the old position
		/// are never run.
		/// </summary>
		Queue<CommandBase> command_list_ = new Queue<CommandBase>();
		/// <summary>
		/// Holds the execution read position in the active script. CallCommand reads
		/// reading_line_number from it at parse time to know where a later Return should resume.
		/// </summary>
		ScriptReader script_reader_ = new ScriptReader();

		/// <summary>
		/// Script whose text the main loop reads. JumpScript replaces it when jumping to another
		/// storage, and the jump code rereads its text from the start.
		/// </summary>
		TextAsset active_event_script = null;
		public TextAsset common_macro_script = null;
		public TextAsset common_macro_script_2 = null;

		CommandBase current_command_ = null;

		/// <summary>
		/// Incremental line reader over the active script. MainCoroutine and ChapterSkipExec call
		/// ParseCommand on it repeatedly instead of parsing the whole file at once.
		/// </summary>
		class ScriptReader
		{
			public StringReader string_reader;
			public int reading_line_number;
			private bool iscript_comment_flag = false;
			/// <summary>
			/// Reads whole lines until the text ends or the queue holds max_command_num commands,
			/// where -1 means no limit. The limit is only checked between lines, so one line with
			/// several tags can overshoot it: with 49 queued and a line holding three tags, the
			/// queue ends at 52. preload_exec is passed through so that skipping can avoid starting
			/// asset loads.
			/// </summary>
			public void ParseCommand( EventScriptParser script, ref Queue<CommandBase> command_list, int max_command_num, bool preload_exec = true )
			{
				while ( ( string_reader.Peek() > -1 )
				        && ( ( command_list.Count < max_command_num ) || max_command_num == -1 ) ) {
					string line = string_reader.ReadLine();

					script.ParseLine( line, ref command_list, ref iscript_comment_flag, reading_line_number, preload_exec );
					// Incremented after the line is parsed, so while a line's commands are being
					// built this holds that line's zero-based index. CallCommand relies on this to
					// compute its return line.
					reading_line_number++;
				}
			}
		}
		/// <summary>
		/// Look-ahead size for the main loop. Commands parsed this far ahead can start their asset
		/// preloads before they run.
		/// </summary>
		private const int PRELOAD_COMMAND_NUM = 50;

		/// <summary>
		/// Nesting depth of the if block whose branch choice is in force. Elsif, Else and Endif
		/// only act on the branch state when IfNestDepth equals this value; at other depths they
		/// only adjust the depth count.
		/// </summary>
		int current_executing_if_nest_depth = 0;

		/// <summary>
		/// Macro name to body text. While a macro is being defined, text runs are appended as they
		/// are and tags are re-wrapped in brackets, so the body can be fed back through ParseLine
		/// when the macro is called.
		/// </summary>
		Dictionary<string, string> macro_list_ = new Dictionary<string, string>();
		string making_macro_name = "";

		/// <summary>
		/// Backlog lines. Each entry starts with a colour tag and may contain rich-text tags and
		/// voice markers; at most MAX_LOG_LINE entries are kept.
		/// </summary>
		List<string> message_log_ = new List<string>();
		const int MAX_LOG_LINE = 200;

		/// <summary>
		/// One text line of a pending choice. LineBreakCommand adds a new entry while choice mode
		/// is on, and MessageCommand appends text to the last one.
		/// </summary>
		private class SelectionMsgData
		{
			public int line = 0;
			public string message = "";
		}
		/// <summary>
		/// One choice button. orig_y is the Locate y in effect when its Button tag ran, and
		/// target_storage, when not empty, names another script to jump into.
		/// </summary>
		private class SelectionButtonData
		{
			public int orig_y = 0;
			public string target = "";
			public string target_storage = "";
		}
		/// <summary>
		/// Optional choice timeout set by Addchoicetimer. time is in seconds, and an empty target
		/// means no timeout.
		/// </summary>
		private class TimerData
		{
			public float time = 0.0f;
			public string target = "";
		}

		/// <summary>
		/// Script variables evaluated by If, Eval and Emb. Keys starting with "sf." are mirrored
		/// into UserData, and keys starting with "mp." are rebuilt on every macro expansion.
		/// </summary>
		Dictionary<string, int> value_list = new Dictionary<string, int>();

		/// <summary>
		/// Return line indices pushed by Call and popped by Return. The last element is the top of
		/// the stack.
		/// </summary>
		List<int> jump_return_target_stack = new List<int>();

		/// <summary>
		/// Label line text, including its leading '*', mapped to its zero-based line index. When a
		/// label occurs twice, the first occurrence is kept.
		/// </summary>
		Dictionary<string, int> jump_target_list = new Dictionary<string, int>();
		/// <summary>
		/// Line index of a pending jump. MainCoroutine consumes any value above zero before reading
		/// the next command and then resets it to zero.
		/// </summary>
		public int jump_reserved_line_index = 0;

		int if_nest_depth = 0;

		CharacterLayersManager chara_layers = new CharacterLayersManager();

		float auto_wait_time = 0.3f;
		string speaker_name = "";
		/// <summary>
		/// Colour reapplied at the start of every new backlog line, so a colour set mid-paragraph
		/// carries across log line breaks.
		/// </summary>
		Color last_font_color = new Color(1.0f, 1.0f, 1.0f);

		public bool IsSkipMode{set{ is_skip_mode = value;} get{ return is_skip_mode;}}
		public bool IsAutoMode{set{ is_auto_mode = value;} get{ return is_auto_mode;}}
		public float AutoWaitTime{set{ auto_wait_time = value;} get{ return auto_wait_time;}}

		public int IfNestDepth{ set{ if_nest_depth = value;} get{ return if_nest_depth;}}

		/// <summary>
		/// Set by Unityautosave. While true, the automatic saves at Choice_exec and Title are
		/// skipped, and it is stored with the save data from GAMEDATA_VER_DEV_05 on.
		/// </summary>
		bool autosave_disabled = false;

		/// <summary>
		/// reserved_back_save records a back save requested before any checkpoint save existed.
		/// savedata_created records that such a save exists, so that CheckPointCommand can perform
		/// the deferred back save.
		/// </summary>
		bool reserved_back_save = false;
		bool savedata_created = false;

		/// <summary>
		/// True between a Macro tag and its endmacro. In this state ParseCommand records everything
		/// it receives into the macro body instead of queuing commands.
		/// </summary>
		bool is_macro_mode = false;
		bool is_skip_mode = false;
		bool is_auto_mode = false;
		/// <summary>
		/// One-shot request to write the speaker header into the backlog before the next logged
		/// text. SetSpeaker sets it and AddSpeakerNameLog clears it.
		/// </summary>
		bool speaker_name_log_reserve_flag = false;

		string meswin_frame_ = "";
		/// <summary>
		/// When false, message, centred message, line break, page and font commands stop writing to
		/// the backlog. Hisout, Hisname, Hr and Voice still write to it.
		/// </summary>
		bool his_output_ = true;

		/// <summary>
		/// True from Choice until Choice_exec finishes. While it is on, message text and R tags
		/// fill selection_msg_data instead of the message window.
		/// </summary>
		bool is_choice_mode = false;
		bool is_text_centoring = false;

		VOICE last_play_voice = VOICE.INVALID;
		bool is_enter_input = false;

		/// <summary>
		/// Scratch map handed to the hyphenation formatter. It is cleared before every use, so it
		/// never carries data between calls.
		/// </summary>
		Dictionary<int,int> inserted_linebreak_info = new Dictionary<int,int>();

		List<SelectionMsgData> selection_msg_data = new List<SelectionMsgData>();
		List<SelectionButtonData> selection_button_data = new List<SelectionButtonData>();
		int selection_msg_line = 0;
		/// <summary>
		/// y value from the most recent Locate tag. Each following Button tag takes it as its
		/// orig_y.
		/// </summary>
		int selection_button_locate_y = 0;

		TimerData timer_data = new TimerData();

		/// <summary>
		/// Margin and frame are saved with the game and reapplied on load. meswin_fadetime_ is in
		/// milliseconds and becomes the frame texture fade duration in seconds.
		/// </summary>
		int meswin_margint_ = 0;
		int meswin_fadetime_ = 0;

		/// <summary>
		/// Raised to 100 by Wait and to 10 by Wt while the player skips them, and set back to 1
		/// when they finish.
		/// </summary>
		internal float time_scale = 1.0f;

		bool canskip_flag = true;
		/// <summary>
		/// chapter_skip_flag_ makes the main loop or a running macro enter ChapterSkipExec before
		/// the next command. chapter_back_flag_ makes that routine only clear the screen without
		/// fast-forwarding.
		/// </summary>
		public bool chapter_skip_flag_ = false;
		public bool chapter_back_flag_ = false;
		/// <summary>
		/// Last BGM and background image seen while fast-forwarding. ChapterSkipExec applies them
		/// after skipping, because the skipped commands only record them and do not play or show
		/// anything.
		/// </summary>
		private MyApplication.Label.BGM reserved_bgm = MyApplication.Label.BGM.INVALID;
		private string reserved_bg_image = "";

		/// <summary>
		/// Requests a back-jump save from NovelSceneMain. It does nothing when back skip is
		/// disabled or a back save already happened for this point, and it is deferred until a
		/// checkpoint save exists.
		/// </summary>
		void BackSave()
		{
			if( !defs.ENABLE_BACK_SKIP ) {
				return;
			}

			if( SingletonMonoBehaviour<TransitionManager>.Instance.back_jump_saved_flag_ ) {
				return;
			}

			// Without a checkpoint save there is nothing to go back to yet. The request is
			// remembered, and CheckPointCommand performs it after its save completes.
			if( savedata_created == false ) {
				reserved_back_save = true;
				return;
			}

			reserved_back_save = false;
			GameObject.Find("NovelSceneRoot").GetComponent<NovelSceneMain>().RequestBackSave(false);
		}

		/// <summary>
		/// Returns the live list rather than a copy, so later log writes show up in any reference
		/// the caller keeps.
		/// </summary>
		internal List<string> GetLogText()
		{
			return message_log_;
		}


		/// <summary>
		/// Applies the colour both to the message window and to the backlog. The log tag uses two
		/// hex digits per channel after truncation, so (1, 0.5, 0) becomes "&lt;color=#ff7f00&gt;"
		/// because 255 × 0.5 = 127.5 truncates to 127. Unlike the per-line tag written by
		/// AddLogTextNewline, this tag carries no alpha.
		/// </summary>
		private void SetFontColor( Color color )
		{
			last_font_color = color;
			GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().addColorTag(color);
			AddLogText("<color=#" + ((int)( 255*color.r)).ToString("x2") +((int)( 255*color.g)).ToString("x2") +((int)( 255*color.b)).ToString("x2")+">");
		}

		/// <summary>
		/// Replays the voice kept by VoiceCommand. PageCommand resets it to INVALID, so after a
		/// page break there is nothing to replay.
		/// </summary>
		internal void ReplayLastVoice()
		{
			if( last_play_voice == VOICE.INVALID ) {
				return;
			}
			SoundManager.Instance.StopVoice();
			SoundManager.Instance.PlayVoice( last_play_voice );
		}

		/// <summary>
		/// Appends text to the last backlog line and re-wraps that line with the LogText
		/// hyphenation formatter. Text containing '\n' is first split and logged piece by piece. If
		/// the formatter's output contains line breaks, the line is redistributed over new entries.
		/// The white parameter has no effect here.
		/// </summary>
		void AddLogText( string mes, bool white = false )
		{
			// Each piece is logged and followed by a new line, so "a\nb" yields an entry holding
			// "a", then an entry holding "b", then a fresh empty-text entry.
			if( mes.IndexOf("\n") != -1 ) {
				foreach( string add_str in mes.Split(new char[]{'\n'})) {
					AddLogText( add_str );
					AddLogTextNewline();
				}
				return;
			}
			// 初回
			if( message_log_.Count == 0 ) {
				// Creates the first entry so that the index Count-1 used below is valid on an
				// empty log.
				AddLogTextNewline();
			}


			inserted_linebreak_info.Clear();

			message_log_[message_log_.Count-1] += mes;

			// The whole accumulated line is reformatted, not only the new text, so that wrap
			// points are recomputed as the line grows.
			message_log_[message_log_.Count-1] = GameObject.Find("LogText").GetComponent<HyphenationJpnTMPro>().GetFormatedText( message_log_[message_log_.Count-1], ref inserted_linebreak_info);

			// 改行対応
			if( message_log_[message_log_.Count-1].IndexOf('\n') != -1 ) {
				// The formatted line is replaced by one entry per wrapped piece. Each piece goes
				// through AddLogTextNewline, which opens it with the current colour tag, and then
				// back through AddLogText, which ends the recursion because the piece no longer
				// contains '\n'.
				string[] lines = message_log_[message_log_.Count-1].Split( new char[]{'\n'});
				message_log_.RemoveAt( message_log_.Count-1 );
				foreach( var elem in lines ) {
					AddLogTextNewline();
					AddLogText( elem );
				}
				return;
			}
		}

		/// <summary>
		/// Starts a new backlog line that opens with a colour tag: the last font colour including
		/// alpha, or opaque white when white is true, as for speaker headers. At the MAX_LOG_LINE
		/// cap the oldest entry is dropped first.
		/// </summary>
		void AddLogTextNewline( bool white = false )
		{
			if( message_log_.Count >= MAX_LOG_LINE ) {
				// An oldest entry ending in a full-width or ASCII hyphen, as the headers written
				// by AddSpeakerNameLog do, is removed together with the entry after it.
				bool is_rubi = false;
				//　ルビ行の場合は2行消す
				if( message_log_[0].LastIndexOf("－") == message_log_[0].Length -1 || message_log_[0].LastIndexOf("-") == message_log_[0].Length -1){
					is_rubi = true;
				}
				message_log_.RemoveAt( 0 );
				if( is_rubi ) {
					message_log_.RemoveAt( 0 );
				}
			}

			message_log_.Add("");

			// The colour tag goes through AddLogText, so it is also run through the formatter.
			// With white font colour the tag is "<color=#ffffffff>".
			if( white == false ) {
				AddLogText("<color=#"+ ((int)( 255*last_font_color.r)).ToString("x2") +((int)( 255*last_font_color.g)).ToString("x2") +((int)( 255*last_font_color.b)).ToString("x2") +((int)( 255*last_font_color.a)).ToString("x2") +">");
			}
			else {
				AddLogText("<color=#ffffffff>");
			}
		}

		/// <summary>
		/// is_skipped_by_if is true while inside an if branch that is not taken.
		/// is_current_if_nest_executed records whether some branch of the current if has already
		/// run, so that later Elsif and Else branches are skipped.
		/// </summary>
		bool is_skipped_by_if = false;
		bool is_current_if_nest_executed = false;
		public bool IsSkippedByIf{ get{ return is_skipped_by_if;} set{ is_skipped_by_if = value;}}

		/// <summary>
		/// selecting_flag is true while Choice_exec shows the menu. pause_flag holds MessageCommand
		/// before it displays text. input_disabled is set during video waits and scene loads.
		/// </summary>
		bool selecting_flag = false;
		bool iscript_comment = false;
		bool pause_flag = false;
		bool input_disabled = false;
		public bool Selecting{get{ return selecting_flag;}}
		public bool CanSkip{get{ return canskip_flag;}}
		public bool PauseFlag
		{
			set
			{
				pause_flag = value;
			}
			get
			{
				return pause_flag;
			}
		}

		/// <summary>
		/// Label of the most recent checkpoint. It is the save tag and the read-marking key, and on
		/// load it is the place execution resumes from.
		/// </summary>
		string current_tag = "";
		public string CurrentTag{ get{return current_tag;}}

		string title = "";
		public string Title{get{ return title; } set{ title = value;} }

		public bool IsInputDisabled{ get{ return input_disabled;}}

		/// <summary>
		/// Name of the looping video started by Playvideo, cleared by Stopvideo.
		/// </summary>
		string playing_video_ = "";
		public string PlayingLoopVideo{ get{ return playing_video_;} set{ playing_video_ = value;}}

		/// <summary>
		/// Returns the value of name=value inside a tag string, or "" if no token has that name.
		/// Given "image storage=\"a b\" layer=1", the quoted part loses its spaces and the value is
		/// "ab". With clear_space false the spaces become '@' in getParamArray and are turned back
		/// into spaces here, so the value is "a b". Any literal '@' in such a value also comes back
		/// as a space. Names are case-sensitive, the first match wins, and a value keeps everything
		/// after the first '='.
		/// </summary>
		private static string getParam( string str, string param_name, bool clear_space = true )
		{
			foreach( var param in getParamArray( str, clear_space )) {
				if( param.IndexOf('=') != -1 ) {
					string name = param.Substring(0, param.IndexOf('='));
					string value = param.Substring( param.IndexOf('=') + 1,param.Length - param.IndexOf('=') -1);
					if( param_name == name ) {
						if( clear_space == false ) {
							value = value.Replace("@"," ");
						}
						return value;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// True only when a token of the form name=... exists. A bare token such as "nowait"
		/// without '=' does not count.
		/// </summary>
		private static bool isExistParam( string str, string param_name, bool clear_space = true )
		{
			foreach( var param in getParamArray( str, clear_space )) {
				if( param.IndexOf('=') != -1 ) {
					string name = param.Substring(0, param.IndexOf('='));
					if( param_name == name ) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Splits a tag string into space-separated tokens. Quote characters are removed, and
		/// spaces inside quoted parts are either stripped or turned into '@', so a quoted value
		/// stays one token. An empty quoted part becomes two spaces, which leaves x="" as the token
		/// "x=" and so an empty value.
		/// </summary>
		private static string [] getParamArray( string str, bool clear_space = true )
		{
			if( str.IndexOf("\"") != -1 ) {
				string[] parts = str.Split( '\"' );
				str = "";
				for( int i=0; i < parts.Length; ++i ) {
					if( ( i % 2 ) == 1 ) {
						if( clear_space == false ) {
							parts[i] = parts[i].Replace(" ", "@");
						}
						else {
							parts[i] = parts[i].Replace(" ", "");
						}
					}
					if( parts[i] == "" ) {
						str += "  ";
					}
					else {
						str += parts[i];
					}
				}
			}
			// One space on each side of '=' is removed, so "a = b" becomes the single token "a=b".
			str = str.Replace(" =", "=" );
			str = str.Replace("= ", "=" );

			return str.Split(' ');
		}


		internal void OnGUI()
		{
		}

		/// <summary>
		/// Advances character layer animation every frame. Motions and alignment moves that
		/// commands wait on depend on this being called.
		/// </summary>
		internal void Update()
		{
			chara_layers.Update();
		}

		/// <summary>
		/// Reads or writes the parser state in one fixed order, so both directions must change
		/// together. Fields added later are gated on serializer.VersionCode, so older saves load
		/// without them. On load it also resumes the scene: it reserves a jump back to the saved
		/// checkpoint, restarts the saved BGM and reapplies the message window setting.
		/// </summary>
		internal void Serialize( BinarySerializer serializer )
		{
			NovelUtil.Serialize(serializer,true);
			NovelUtil.Serialize(serializer,false);

			// Only the count is written here. The key and value pairs follow later, after the
			// version-gated fields, and loading reads them at the same place.
			var key_count = value_list.Count;
			serializer.Serialize(ref key_count);

			serializer.Serialize(ref his_output_);

			if( EventScriptSaveData.GAMEDATA_VER_DEV_02 <= serializer.VersionCode ) {
				serializer.Serialize(ref current_tag);
			}
			if( serializer.VersionCode >= EventScriptSaveData.GAMEDATA_VER_DEV_01 ) {
				serializer.Serialize(ref title);
			}

			if( serializer.VersionCode >= EventScriptSaveData.GAMEDATA_VER_DEV_03 ) {
				serializer.Serialize(ref current_executing_if_nest_depth);
				serializer.Serialize(ref if_nest_depth);
				serializer.Serialize(ref is_skipped_by_if);
				serializer.Serialize(ref is_current_if_nest_executed);
			}
			if( serializer.IsLoad ) {
				// An empty script name only clears the command queue and reserves the line of the
				// saved label, so the main loop restarts at that checkpoint with the current
				// script.
				JumpScript("",current_tag, true);
				for( int i=0; i< key_count; ++i ) {
					string key = "";
					int value = 0;
					serializer.Serialize(ref key );
					serializer.Serialize(ref value );
					// Saved flags are merged into value_list. Keys not in the save keep their
					// current values instead of being removed.
					if( value_list.ContainsKey(key) == false ) {
						value_list.Add( key, value );
					}
					else {
						value_list[key] = value;
					}
				}
			}
			else {
				foreach( KeyValuePair<string,int> pair in value_list ) {
					string key = pair.Key;
					int value = pair.Value;
					serializer.Serialize(ref key );
					serializer.Serialize(ref value );
				}
			}
			chara_layers.Serialize( serializer );
			{
				int storage_id = 0;
				if( serializer.IsLoad ) {
					serializer.Serialize(ref storage_id);
					// A stored -1 stops the field BGM; any other value is cast back to BGM and
					// played at full volume without a fade.
					if( storage_id != -1 ) {
						SoundManager.Instance.PlayBGM( (MyApplication.Label.BGM) storage_id, SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f, false, 0.0f, 1.0f );
					}
					else {
						SoundManager.Instance.StopBGM( SoundManager.BGM_LAYER.FIELD_DEFAULT, 0.5f );
					}
				}
				else {
					storage_id = (int)SoundManager.Instance.GetPlayingBGM( SoundManager.BGM_LAYER.FIELD_DEFAULT );
					serializer.Serialize(ref storage_id);
				}
			}
			if( serializer.VersionCode >= EventScriptSaveData.GAMEDATA_VER_DEV_00 ) {
				serializer.Serialize(ref meswin_frame_);
				serializer.Serialize(ref meswin_margint_);
				if( serializer.IsLoad ) {
					// Loading reapplies the frame and margin at once, so the restored window
					// matches the save without waiting for a Position command.
					SetMesWinSetting( meswin_frame_, meswin_margint_ );
				}
			}
			if( serializer.VersionCode >= EventScriptSaveData.GAMEDATA_VER_DEV_05 ) {
				serializer.Serialize(ref autosave_disabled);
			}
			if( serializer.VersionCode >= EventScriptSaveData.GAMEDATA_VER_DEV_06 ) {
				serializer.Serialize(ref meswin_fadetime_);
			}
		}

		/// <summary>
		/// Copies every "sf." flag from value_list into UserData and writes system data once at the
		/// end. Other flags stay local to this parser.
		/// </summary>
		public void SyncSystemFlags()
		{
			foreach( KeyValuePair<string,int> pair in value_list ) {
				if( pair.Key.IndexOf("sf.") == 0 ) {
					SingletonMonoBehaviour<UserData>.Instance.SetNovelFlag(pair.Key, pair.Value);
				}
			}
			SingletonMonoBehaviour<UserData>.Instance.SaveSystemData();
		}

		/// <summary>
		/// Only raises the flag. MainCoroutine checks it before each command and MacroCommand
		/// checks it after each inner command, and either then runs ChapterSkipExec.
		/// </summary>
		public void RequestChapterSkip()
		{
			chapter_skip_flag_ = true;
		}
		/// <summary>
		/// Fast-forwards to the next command that stops skipping. It clears characters, stills, the
		/// message window, the face image and petal effect. It then runs exec_on_skip over queued
		/// commands without waiting, restores the reserved BGM and background, and saves if it
		/// stopped right after a checkpoint. When chapter_back_flag_ is set only the clearing and
		/// the save step run.
		/// </summary>
		IEnumerator ChapterSkipExec()
		{
			// Captures the playing BGM, so that if none of the skipped commands changes
			// reserved_bgm, the same track is restarted afterwards.
			reserved_bgm = SoundManager.Instance.GetPlayingBGM( SoundManager.BGM_LAYER.FIELD_DEFAULT );

			// During a pending choice a forward skip does not fast-forward past it. It only
			// restores the BGM, requests a 0.5 s fade-out and clears the request.
			if( is_choice_mode && chapter_back_flag_ == false ) {
				if( reserved_bgm == MyApplication.Label.BGM.INVALID ) {
					SoundManager.Instance.StopBGM( SoundManager.BGM_LAYER.FIELD_DEFAULT, 0.5f );
				}
				else {
					SoundManager.Instance.PlayBGM( reserved_bgm, SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f, false, 0.0f, 1.0f );
				}
				SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut( 0.5f );
				chapter_skip_flag_ = false;
				yield break;
			}

			chara_layers.CharaEraseAll(true);
			chara_layers.CharaEraseAll(false);

			NovelUtil.StillHideAll();

			NovelUtil.MessageWindowClear();

			NovelUtil.MessageWindowHide();
			GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().clear_temp_save();

			yield return null;

			FaceImageControl face_image = GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().GetFaceImageCtrl();
			if( face_image.IsDisp() ) {
				face_image.Hide();
			}
			GameObject petal = GameObject.Find("PetalEffectClone");
			if( petal ) {
				petal.GetComponent<EffectAlpha>().RequestFadeOut(true);
			}

			// Real-time wait, so it lasts 0.5 s even while time_scale or Time.timeScale is
			// changed.
			yield return new WaitForSecondsRealtime( 0.5f );

			SoundManager.Instance.StopSE( 0.5f, -1 );


			bool is_last_checkpoint = false;
			// A chapter back leaves the script position alone; the back jump itself is driven by
			// the back-save data, so only the clearing above applies.
			if( chapter_back_flag_ == false ) {
				while( true ) {
					//ファイルのreadが遅いとがくつくので、先に速度を上げて読み込みを行う
					script_reader_.ParseCommand(this, ref command_list_, PRELOAD_COMMAND_NUM, false );
					// Batches are parsed with preload false, so no assets start loading for
					// commands that are only skipped. An empty queue after parsing means the
					// script ended.
					if( command_list_.Count == 0 ) {
						break;
					}
					CommandBase command = command_list_.Peek();

					// The stopping command is only peeked, not dequeued, so it stays at the head
					// of the queue and MainCoroutine runs it normally. The base exec_on_skip does
					// nothing, so only commands that override it change state while skipping.
					if( IsSkippedByIf == false ) {
						// スキップ停止なら終了
						if( command.SkipStopCommand() ) {
							break;
						}

						command.exec_on_skip( this );
					}
					else {
						// Inside an untaken if branch only If, Elsif, Else and Endif run, which
						// keeps IfNestDepth balanced.
						if( command.IsIfControlCommand() ) {
							command.exec_on_skip( this );
						}
					}
					// True only if the last consumed command was a '*' label line. In that case
					// the skip stopped at a checkpoint and a save is taken for it below.
					is_last_checkpoint = command is CheckPointCommand;

					command_list_.Dequeue();
				}

				if( reserved_bgm == MyApplication.Label.BGM.INVALID ) {
					SoundManager.Instance.StopBGM( SoundManager.BGM_LAYER.FIELD_DEFAULT, 0.5f );
				}
				else {
					SoundManager.Instance.PlayBGM( reserved_bgm, SoundManager.BGM_LAYER.FIELD_DEFAULT, 1.0f, false, 0.0f, 1.0f );
				}
				// The background is shown on both the fore and back pages, so a later transition
				// does not fade from an outdated back page.
				if( reserved_bg_image != "" ) {
					NovelUtil.StillDisp( reserved_bg_image, 0, "fore", Vector2.zero);
					NovelUtil.StillDisp( reserved_bg_image, 0, "back", Vector2.zero);
				}
			}
			SingletonMonoBehaviour<TransitionManager>.Instance.back_jump_saved_flag_ = false;
			// RequestSerialize is retried once per frame until it accepts, then the back save is
			// made and marked done so that BackSave does not repeat it.
			if( is_last_checkpoint ) {
				savedata_created = true;
				while( true ) {
					// セーブ要求
					if( GameObject.Find("NovelSceneRoot").GetComponent<NovelSceneMain>().RequestSerialize(current_tag) ) {
						BackSave();
						SingletonMonoBehaviour<TransitionManager>.Instance.back_jump_saved_flag_ = true;
						break;
					}
					yield return null;
				}
			}
			else {
				savedata_created = false;
			}

			chapter_skip_flag_ = false;
			chapter_back_flag_ = false;
		}

		public void RequestChapterBack()
		{
			chapter_skip_flag_ = true;
			chapter_back_flag_ = true;
		}


		void JumpScript( string script_name, string jump_target, bool hide_meswin, int jump_target_line_index = -1 )
		{
			if( script_name != SingletonMonoBehaviour<TransitionManager>.Instance.novelscene_init_data_.script_name && script_name != "" ) {
				jump_target_list.Clear();

				current_executing_if_nest_depth = 0;
				if_nest_depth = 0;

				var text = Resources.Load<TextAsset>("data/" + NovelUtil.script_root_path+ NovelUtil.get_language_path()+ script_name);

				SingletonMonoBehaviour<TransitionManager>.Instance.novelscene_init_data_.script_name = script_name;
				active_event_script = text;
				OnChangeScript( active_event_script );
			}
			else {
				// Same-script jumps keep the reader where it is; the cleared queue and the
				// reserved line make MainCoroutine reopen the text and seek.
				command_list_.Clear();
			}

			if( hide_meswin ) {
				NovelUtil.MessageWindowHide();
			}

			if( jump_target_list.ContainsKey(jump_target) ) {
				jump_reserved_line_index = jump_target_list[jump_target];
			}
			// An explicit line index overrides any label, which is how ReturnCommand resumes at a
			// stored line with an empty target.
			if( jump_target_line_index != -1 ) {
				jump_reserved_line_index = jump_target_line_index;
			}

			Resources.UnloadUnusedAssets();
		}


		internal void SetEnterInput( bool is_enter )
		{
			is_enter_input = is_enter;
		}

		internal bool GetEnterInput()
		{
			return is_enter_input;
		}

		/// <summary>
		/// Stores the frame and margin for saving and applies them. The frame texture changes only
		/// for a non-empty name, fading over meswin_fadetime_ milliseconds, so 300 becomes 0.3 s. A
		/// margin of 280 or less also clears the speaker name.
		/// </summary>
		private void SetMesWinSetting( string frame, int margint = 420 )
		{
			meswin_frame_ = frame;
			meswin_margint_ = margint;
			GameObject win = GameObject.Find("MessageWindow");

			if( frame != "" ) {
				win.GetComponent<CommonMesWin>().SetTexture(frame, meswin_fadetime_ /1000f );
			}
			MessWinSetting.MessageWindowSetSize( margint );

			if( margint <= 280 ) {
				//非表示に
				SetSpeaker("");
				NovelUtil.MessageWindowSetSpeaker("");
			}
		}

		/// <summary>
		/// Appends text to the current choice line and records its index. It needs at least one
		/// entry, which ChoiceCommand adds when choice mode starts.
		/// </summary>
		private void AddChoiceMsg( string message )
		{
			selection_msg_data[selection_msg_data.Count-1].message += message;
			selection_msg_data[selection_msg_data.Count-1].line = selection_msg_data.Count-1;
		}

		private void AddChoiceJumpTarget( int button_y, string jump_target, string storage )
		{
			SelectionButtonData data = new SelectionButtonData();
			data.orig_y = button_y;
			data.target = jump_target;
			data.target_storage = storage;
			selection_button_data.Add( data );
		}

		/// <summary>
		/// Returns the text before the first space or tab: "image storage=a" gives "image". A
		/// string starting with a space gives "", which is why ParseCommand strips one leading
		/// space first.
		/// </summary>
		private static string GetCommandName( string str )
		{
			str = str.Replace('\t',' ');
			if( str.IndexOf(" ") != -1 ) {
				return str.Substring(0, str.IndexOf(" "));
			}
			return str;
		}

		void ParseLine( string line, ref Queue<CommandBase> list, ref bool iscript_comment_flag, int line_index, bool preload_exec )
		{
			// Both the @iscript line and the matching @endscript line are skipped, along with
			// everything between them.
			if( line.IndexOf("@iscript") == 0 ) {
				iscript_comment_flag = true;
			}
			if( iscript_comment_flag ) {
				if( line.IndexOf("@endscript") == 0 ) {
					iscript_comment_flag = false;
				}
				return;
			}
			if(  line.IndexOf("//") != -1 ) {
				line = line.Substring(0, line.IndexOf("//"));
			}
			if(  line.IndexOf("[del]") != -1 ) {
				line = line.Substring(0, line.IndexOf("[del]"));
			}
			// The line is emptied only when nothing, or a single tab, comes before the ';'; a ';'
			// later in text is kept.
			if(  line.IndexOf(";") != -1 ) {
				string str = line.Substring(0, line.IndexOf(";"));
				if( str == "" || str == "\t" ) {
					line = line.Substring(0, line.IndexOf(";"));
				}
			}
			// Substring(0, 0) leaves an empty line, so any line starting with '@' produces no
			// commands.
			if( line.IndexOf("@") == 0 ) {
				line = line.Substring(0, line.IndexOf("@"));
			}
			// The label command keeps the whole line after comment stripping as its tag name, so
			// it becomes current_tag when run.
			if( line.IndexOf("*") == 0 ) {
				list.Enqueue( new CheckPointCommand(line) );
				return;
			}
			StringBuilder builder = new StringBuilder("");
			bool in_command = false;
			bool in_ques = false;
			for( int i=0; i< line.Length; ++i ) {
				char moji = line[i];

				// Inside a quoted tag value, ']' and '[' are plain characters. Only the closing
				// quote changes state, and it stays in the tag text for getParamArray.
				if( in_ques ) {
					if( moji == '\"' ) {
						in_ques = false;
					}
					builder.Append( moji );
				}
				else if( in_command ) {
					if( moji == '\"' ) {
						in_ques = true;
						builder.Append( moji );
					}
					else if( moji == ']' ) {
						in_command = false;
						ParseCommand( builder.ToString(), true, ref list, line_index, preload_exec );
						builder.Length = 0;
					}
					else {
						builder.Append( moji );
					}
				}
				else {
					// '[' flushes the text gathered so far as a message. Flushing empty text is
					// harmless because ParseCommand ignores empty strings.
					if( moji == '[' ) {
						in_command = true;
						ParseCommand( builder.ToString(), false, ref list, line_index, preload_exec );
						builder.Length = 0;
					}
					else {
						builder.Append( moji );
					}
					// Text after the last tag is flushed at the end of the line. A tag left open
					// without ']' at the end of the line produces no command.
					if( i == line.Length-1 ) {
						ParseCommand( builder.ToString(), false, ref list, line_index, preload_exec );
					}
				}
			}
		}

		/// <summary>
		/// Builds a command from one text run (is_command false) or one tag body. Tabs become
		/// spaces in tags and are removed from text. While a macro is being defined everything is
		/// recorded instead. Tag names are matched after lower-casing and capitalizing the first
		/// letter, so "playBGM" and "PLAYBGM" both become "Playbgm", and "/HC" becomes "/hc".
		/// </summary>
		void ParseCommand( string command, bool is_command, ref Queue<CommandBase> list, int line_index, bool preload_exec )
		{
			if( command == "" ) {
				return;
			}
			// マクロ登録中
			if( is_command ) {
				command = command.Replace("\t"," ");
			}
			else {
				command = command.Replace("\t","");
			}
			// This check comes before the Macro tag test, so a Macro tag met while a definition is
			// open is recorded into the body as a tag.
			if( is_macro_mode ) {
				if( is_command == false ) {
					macro_list_[making_macro_name] += command;
				}
				else {
					if( GetCommandName(command) =="endmacro" ) {
						is_macro_mode = false;
						return;
					}
					macro_list_[making_macro_name] += "[" + command +"]";
				}
				return;
			}

			// Text runs become messages directly, without any name lookup.
			if( is_command == false ) {
				if( command != "" ) {
					list.Enqueue( new MessageCommand( command ) );
				}
				return;
			}
			//マクロ完了

			CommandBase normal_link = null;

			if( command.IndexOf( " " ) == 0 ) {
				command = command.Remove(0, 1);
			}

			TextInfo ti = CultureInfo.CurrentCulture.TextInfo;
			string com_name = GetCommandName( command );
			string comname_capitalized = ti.ToLower(com_name);
			comname_capitalized = comname_capitalized.Substring(0, 1).ToUpper() + comname_capitalized.Substring(1);

			// Starts recording a macro. A repeated name restarts its body as empty instead of
			// appending to the older definition.
			if( comname_capitalized == "Macro" ) {
				is_macro_mode = true;
				making_macro_name = getParam( command, "name" );

				if( macro_list_.ContainsKey( making_macro_name ) == false ) {
					macro_list_.Add( making_macro_name, "");
				}
				else {
					macro_list_[making_macro_name] = "";
				}
				return;
			}

			switch( comname_capitalized ) {
				case MessageCenterCommand.tag:
					normal_link = new MessageCenterCommand( command );
					break;
				case HcBeginCommand.tag:
					normal_link = new HcBeginCommand( command );
					break;
				case HcEndCommand.tag:
					normal_link = new HcEndCommand( command );
					break;
				case StyleCommand.tag:
					normal_link = new StyleCommand( command );
					break;
				case ChoiceCommand.tag:
					normal_link = new ChoiceCommand( command );
					break;
				case ButtonCommand.tag:
					normal_link = new ButtonCommand( command );
					break;
				case LocateCommand.tag:
					normal_link = new LocateCommand( command );
					break;
				case PositionCommand.tag:
					normal_link = new PositionCommand( command );
					break;
				case AddChoiceTimerCommand.tag:
					normal_link = new AddChoiceTimerCommand( command );
					break;
				case ChoiceExecCommand.tag:
					normal_link = new ChoiceExecCommand( command );
					break;
				case Motion_DefineCommand.tag:
					normal_link = new Motion_DefineCommand( command, this );
					break;
				case Char_motion_startCommand.tag:
					normal_link = new Char_motion_startCommand( command, this );
					break;
				case Char_motion_stopCommand.tag:
					normal_link = new Char_motion_stopCommand( command, this );
					break;
				case Motion_stopCommand.tag:
					normal_link = new Motion_stopCommand( command, this );
					break;
				case Char_alignCommand.tag:
					normal_link = new Char_alignCommand( command, this);
					break;
				case Char_PopdownCommand.tag:
					normal_link = new Char_PopdownCommand( command );
					break;
				case Char_SetOptCommand.tag:
					normal_link = new Char_SetOptCommand( command, this );
					break;
				case Char_RegCommand.tag:
					normal_link = new Char_RegCommand( command, this );
					break;
				case Char_EraseCommand.tag:
					normal_link = new Char_EraseCommand(command);
					break;
				case Char_TransCommand.tag:
					normal_link = new Char_TransCommand( command );
					break;
				case BackLayCommand.tag:
					normal_link = new BackLayCommand( command );
					break;
				case IfCommand.tag:
					normal_link = new IfCommand( command );
					break;
				case ElifCommand.tag:
					normal_link = new ElifCommand( command );
					break;
				case ElseCommand.tag:
					normal_link = new ElseCommand( command );
					break;
				case EndifCommand.tag:
					normal_link = new EndifCommand( command );
					break;
				case EvalCommand.tag:
					normal_link = new EvalCommand( command );
					break;
				case PageCommand.tag:
					normal_link = new PageCommand( command );
					break;
				case HideMessageCommand.tag:
					normal_link = new HideMessageCommand( command );
					break;
				case LayoptCommand.tag:
					normal_link = new LayoptCommand( command );
					break;
				case RubyCommand.tag:
					normal_link = new RubyCommand( command );
					break;
				case CmCommand.tag:
				// "Er" is a second name for the same clear command.
				case "Er":
					normal_link = new CmCommand( command );
					break;
				case WaitCommand.tag:
					normal_link = new WaitCommand( command );
					break;
				case DelayCommand.tag:
					normal_link = new DelayCommand( command );
					break;
				case WCCommand.tag:
					normal_link = new WCCommand( command );
					break;
				case WaitClickCommand.tag:
					normal_link = new WaitClickCommand( command );
					break;
				case LineBreakCommand.tag:
					normal_link = new LineBreakCommand( command );
					break;
				case EmbCommand.tag:
					normal_link = new EmbCommand( command );
					break;
				case JumpCommand.tag:
					normal_link = new JumpCommand( command );
					break;
				case CallCommand.tag:
					normal_link = new CallCommand( command, this );
					break;
				case ReturnCommand.tag:
					normal_link = new ReturnCommand( command );
					break;
				case ImageCommand.tag:
					normal_link = new ImageCommand( command );
					break;
				case FreeImageCommand.tag:
					normal_link = new FreeImageCommand( command );
					break;
				case TransCommand.tag:
					normal_link = new TransCommand( command );
					break;
				case TransWaitCommand.tag:
					normal_link = new TransWaitCommand( command );
					break;
				case FontCommand.tag:
					normal_link = new FontCommand( command );
					break;
				case ResetFontCommand.tag:
					normal_link = new ResetFontCommand( command );
					break;
				case PlayBGMCommand.tag:
					normal_link = new PlayBGMCommand( command );
					break;
				case FadeinBGMCommand.tag:
					normal_link = new FadeinBGMCommand( command );
					break;
				case XchgBGMCommand.tag:
					normal_link = new XchgBGMCommand( command );
					break;
				case FadeBGMCommand.tag:
					normal_link = new FadeBGMCommand( command );
					break;
				case FadeOutBGMCommand.tag:
					normal_link = new FadeOutBGMCommand( command );
					break;
				case PauseBGMCommand.tag:
					normal_link = new PauseBGMCommand( command );
					break;
				case ResumeBGMCommand.tag:
					normal_link = new ResumeBGMCommand( command );
					break;
				case StopBGMCommand.tag:
					normal_link = new StopBGMCommand( command );
					break;
				case VoiceCommand.tag:
					normal_link = new VoiceCommand( command );
					break;
				case PlaySECommand.tag:
					normal_link = new PlaySECommand( command );
					break;
				case FadeinSECommand.tag:
					normal_link = new FadeinSECommand( command );
					break;
				case StopSECommand.tag:
					normal_link = new StopSECommand( command );
					break;
				case FadeoutSECommand.tag:
					normal_link = new FadeoutSECommand( command );
					break;
				case SEFadeCommand.tag:
					normal_link = new SEFadeCommand( command );
					break;
				case SetSpeakerCommand.tag:
					normal_link = new SetSpeakerCommand( command );
					break;
				case MsgCommand.tag:
					normal_link = new MsgCommand( command );
					break;
				case PlayVideoCommand.tag:
					normal_link = new PlayVideoCommand( command );
					break;
				case StopVideoCommand.tag:
					normal_link = new StopVideoCommand( command );
					break;
				case WaitVideoCommand.tag:
					normal_link = new WaitVideoCommand( command );
					break;
				case LeafInitCommand.tag:
					normal_link = new LeafInitCommand( command );
					break;
				case LeafUnInitCommand.tag:
					normal_link = new LeafUnInitCommand( command );
					break;
				case TitleCommand.tag:
					normal_link = new TitleCommand( command );
					break;
				case UnityAutoSaveCommand.tag:
					normal_link = new UnityAutoSaveCommand( command );
					break;
				case LoadSceneCommand.tag:
					normal_link = new LoadSceneCommand( command );
					break;
				case MesWinFaceCommand.tag:
					normal_link = new MesWinFaceCommand( command );
					break;
				case QuakeCommand.tag:
					normal_link = new QuakeCommand( command );
					break;
				case BGMOptCommand.tag:
					normal_link = new BGMOptCommand( command );
					break;
				case HisoutCommand.tag:
					normal_link = new HisoutCommand( command );
					break;
				case HisnameCommand.tag:
					normal_link = new HisnameCommand( command );
					break;
				case HrCommand.tag:
					normal_link = new HrCommand( command );
					break;
				case HistoryCommand.tag:
					normal_link = new HistoryCommand( command );
					break;
				case VibrateCommand.tag:
					normal_link = new VibrateCommand( command );
					break;
				case LightbarCommand.tag:
					normal_link = new LightbarCommand( command );
					break;
				case ResetLightbarCommand.tag:
					normal_link = new ResetLightbarCommand( );
					break;
				case MesWinFadeTimeCommand.tag:
					normal_link = new MesWinFadeTimeCommand(command);
					break;
				case TempSaveCommand.tag:
					normal_link = new TempSaveCommand(command);
					break;
				case AchievementCommand.tag:
					normal_link = new AchievementCommand(command);
					break;

				// "Ch" becomes a message with its text parameter, read with spaces inside quotes
				// removed.
				case "Ch":
					normal_link = new MessageCommand( getParam(command, "text" ));
					break;
				default:
					break;
			}

			// キャラコマンド
			if( normal_link == null ) {
				if( chara_layers.IsContainsChar( com_name) ) {
					normal_link = new CharacterDispCommand( com_name, command );
				}
				else if( macro_list_.ContainsKey(com_name) ) {
					normal_link = new MacroCommand( com_name, command );
				}
			}
			if( normal_link != null ) {
				// Preloading at parse time lets assets load while earlier queued commands are
				// still running.
				if( preload_exec ) {
					normal_link.preload(this);
				}
				list.Enqueue( normal_link );
			}
		}

		/// <summary>
		/// Entry point. It records the script name for the transition manager, sets the common
		/// macro assets, resets the message window layout and starts the main coroutine at
		/// jump_target, or at the top when that label is unknown.
		/// </summary>
		public void StartEvent(TextAsset text, TextAsset macro_common, TextAsset macro_common2, string jump_target)
		{
			SingletonMonoBehaviour<TransitionManager>.Instance.novelscene_init_data_.script_name = text.name;
			active_event_script = text;
			common_macro_script = macro_common;
			common_macro_script_2 = macro_common2;

			MessWinSetting.MessageWindowSetSize(420);
			SetMesWinSetting("", 420);
			StartCoroutine( MainCoroutine( jump_target ) );
		}

		protected void OnChangeScript( TextAsset text )
		{
			command_list_.Clear();
			StringReader reader = new StringReader( text.text );
			script_reader_.string_reader = new StringReader( text.text );
			script_reader_.reading_line_number = 0;

			int line_index = 0;
			while (reader .Peek () > -1) {
				var	line = (reader.ReadLine());


				if( line.IndexOf("*") == 0 ) {
					if( !jump_target_list.ContainsKey( line ) )
					{
						jump_target_list.Add( line, line_index );
					}
				}

				line_index++;
			}
		}

		/// <summary>
		/// Parses a whole macro asset so that its Macro definitions fill macro_list_. Other
		/// commands it queues are discarded, because the next ParseMacro or OnChangeScript clears
		/// the queue. Tags whose constructors register data, Char_reg and Motion_define, still take
		/// effect.
		/// </summary>
		protected void ParseMacro( TextAsset text )
		{
			command_list_.Clear( );
			StringReader reader = new StringReader( text.text );

			bool	iscript_comment_flag = false;

			int line_index = 1;
			while (reader .Peek () > -1) {
				var	line = (reader.ReadLine());

				ParseLine( line, ref command_list_, ref iscript_comment_flag, line_index, false );
				line_index++;
			}
		}

		/// <summary>
		/// Drives the script. After setup it loops: it applies a reserved jump by reopening the
		/// text and skipping lines, handles a chapter skip request, refills the queue and runs one
		/// command. Skipped if-branches only run if-control commands, and every command is released
		/// after it runs. The loop ends when no command can be parsed.
		/// </summary>
		protected IEnumerator MainCoroutine( string jump_target, bool parse_macro = true )
		{
			if( parse_macro ) {
				ParseMacro( common_macro_script );
				ParseMacro( common_macro_script_2 );
			}

			{
				// Labels have to be indexed before the jump to jump_target below can find them.
				OnChangeScript( active_event_script );
			}
			// メッセージウィンドウを最初はかくしておく
			NovelUtil.MessageWindowHide();

			//フラグをコピー
			SingletonMonoBehaviour<UserData>.Instance.CopyNovelFlag( ref value_list );

			if( jump_target_list.ContainsKey( jump_target ) ) {
				JumpScript( "", jump_target, true);
			}

			yield return null;

			{
				// Requests a save of the starting state with an empty tag. Its result is not
				// checked, unlike the retry loops in CheckPointCommand.
				GameObject.Find("NovelSceneRoot" ).GetComponent<NovelSceneMain>().RequestSerialize("");
				if( SingletonMonoBehaviour<TransitionManager>.Instance.back_target_stack_.Count == 0 ) {
					//そのシーンの最初に来た場合
					BackSave();
				}
			}


			while( true ) {
				if( jump_reserved_line_index > 0 ) {
					// ジャンプ要求
					script_reader_.reading_line_number = 0;
					script_reader_.string_reader = new StringReader( active_event_script.text );
					command_list_.Clear( );

					for( int i=0; i < jump_reserved_line_index; ++i ) {
						script_reader_.string_reader.ReadLine();
						script_reader_.reading_line_number++;
					}
					jump_reserved_line_index = 0;
				}


				if( chapter_skip_flag_ ) {
					yield return ChapterSkipExec();
					yield return null;
				}

				{
					// Refills up to PRELOAD_COMMAND_NUM with preloading on. An empty queue after
					// that means the end of the script and ends the coroutine.
					script_reader_.ParseCommand( this, ref command_list_, PRELOAD_COMMAND_NUM, true);
					if( command_list_.Count == 0 ) {
						break;
					}
				}

				CommandBase command = command_list_.Dequeue();
				current_command_ = command;

				if( IsSkippedByIf == false ) {
					// Commands that stop skipping also mark back-jump points when back skip is
					// enabled.
					if( command.SkipStopCommand() ) {
						if( defs.ENABLE_BACK_SKIP  ) {
							BackSave();
							SingletonMonoBehaviour<TransitionManager>.Instance.back_jump_saved_flag_ = true;
						}
					}

					// A nested IEnumerator runs to completion before the loop continues. Commands
					// whose exec returns null just cost one frame.
					yield return command.exec( this );
				}
				else {
					if( command.IsIfControlCommand() ) {
						command.exec_on_skip(this);
					}
				}
				// Release runs whether or not the command executed, dropping preload handles such
				// as asset requests.
				command.release(this);
				current_command_ = null;
			}

			yield return null;
		}

		/// <summary>
		/// The speaker header is not written here. It is reserved and written by AddSpeakerNameLog
		/// just before the next logged text, so a speaker change with no text logs nothing.
		/// </summary>
		void SetSpeaker( string name )
		{
			speaker_name = name;
			speaker_name_log_reserve_flag = true;
		}

		void MessageWindowAdd( string str )
		{
		}

		/// <summary>
		/// Writes the reserved speaker header at most once per SetSpeaker. It puts "－ name －" on a
		/// white line for Japanese and "- name -" otherwise, then opens a new line in the font
		/// colour. An empty name only opens the new line.
		/// </summary>
		void AddSpeakerNameLog()
		{
			if( speaker_name_log_reserve_flag ) {
				speaker_name_log_reserve_flag = false;
				if( speaker_name != "" ) {
					AddLogTextNewline(true);
					if(  SingletonMonoBehaviour<UserData>.Instance.LanguageIndex == (int)defs.LangIndex.JP ) {
						AddLogText("－ "+speaker_name+" －");
					}
					else {
						AddLogText("- "+speaker_name+" -");
					}
				}
				AddLogTextNewline();
			}
		}


		/// <summary>
		/// Base of all script commands. The constructor parses the tag string at parse time,
		/// preload may start loads, and exec runs as a coroutine in normal play. exec_on_skip runs
		/// during chapter skip, and release follows either. Commands returning true from
		/// SkipStopCommand end a chapter skip; IsIfControlCommand ones still run inside untaken if
		/// branches.
		/// </summary>
		class CommandBase
		{
			public virtual IEnumerator exec( EventScriptParser script )
			{
				yield break;
			}

			public virtual void preload( EventScriptParser script ){}
			public virtual void release( EventScriptParser script ){}

			public virtual bool IsIfControlCommand() { return false; }
			public virtual void exec_on_skip( EventScriptParser script ) {}

			public virtual string GetTypeStr(){ return "Base";}
			public virtual bool SkipStopCommand(){ return false; }


			public string getParam( string str, string param_name, bool replace_space = true )
			{
				return EventScriptParser.getParam(str, param_name, replace_space );
			}
			public string getCommandName( string str )
			{
				return EventScriptParser.GetCommandName( str );
			}
			/// <summary>
			/// "false" in any case sets false, and any other non-empty value, even "0", sets true.
			/// A missing parameter leaves out_data at its default.
			/// </summary>
			public void getParamBool( ref bool out_data, string str, string param_name )
			{
				string str_data = getParam(str, param_name);
				if( str_data.ToLower() == "false" ) {
					out_data = false;
				}
				else if( str_data != "" ) {
					out_data = true;
				}
			}
			/// <summary>
			/// int.TryParse writes 0 on failure, so the previous value is restored. A missing or
			/// unparsable parameter therefore keeps the field's default.
			/// </summary>
			public void getParamInt( ref int out_data, string str, string param_name )
			{
				string str_data = getParam(str, param_name).Replace("\"", "");
				int backup = out_data;
				if( !(int.TryParse(str_data, out out_data )) ) {
					out_data = backup;
				}
			}
			/// <summary>
			/// Parses with the invariant culture so "1.5" reads the same in any locale. Empty
			/// values skip parsing and keep the default.
			/// </summary>
			public void getParamFloat( ref float out_data, string str, string param_name )
			{
				string str_data = getParam(str, param_name).Replace("\"", "");
				float backup = out_data;

				if( str_data != "" && !(float.TryParse(str_data, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out out_data)) ) {
					out_data = backup;
				}
			}
			/// <summary>
			/// Reads comma-separated components into x and y. A component that fails to parse
			/// leaves that axis unchanged, so "100,abc" sets only x to 100, and a missing parameter
			/// changes nothing.
			/// </summary>
			public void getParamVector2( ref Vector2 out_data, string str, string param_name )
			{
				var components = getParam(str, param_name).Replace("\"","").Split(',');
				int count = 0;
				foreach( var component in components ) {
					float result = 0.0f;
					if( float.TryParse( component, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result ) ) {
						out_data[count] = result;
					}
					count++;
				}
			}
			/// <summary>
			/// Same as getParamVector2, filling components in x, y, z, w order.
			/// </summary>
			public void getParamVector4( ref Vector4 out_data, string str, string param_name )
			{
				var components = getParam(str, param_name).Replace("\"","").Split(',');
				int count = 0;
				foreach( var component in components ) {
					float result = 0.0f;
					if( float.TryParse( component, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result ) ) {
						out_data[count] = result;
					}
					count++;
				}
			}
		}

		/// <summary>
		/// Runs for a '*' label line. It marks the previous checkpoint as read, makes this label
		/// current and retries the checkpoint save each frame until NovelSceneMain accepts it. It
		/// then performs any back save that BackSave deferred.
		/// </summary>
		class CheckPointCommand : CommandBase
		{
			public string tag_name;

			public CheckPointCommand( string str )
			{
				tag_name = str;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				{
					// セーブ要求
					SingletonMonoBehaviour<UserData>.Instance.AddReadTextTag(script.current_tag);
					script.current_tag = tag_name;
					while( true ) {
						if( GameObject.Find("NovelSceneRoot").GetComponent<NovelSceneMain>().RequestSerialize(tag_name) ) {
							// セーブが完了するまで待機
							break;
						}
						yield return null;
					}
				}
				script.savedata_created = true;
				if( script.reserved_back_save ) {
					script.reserved_back_save = false;
					GameObject.Find("NovelSceneRoot").GetComponent<NovelSceneMain>().RequestBackSave( true );
					SingletonMonoBehaviour<TransitionManager>.Instance.back_jump_saved_flag_ = true;
				}
			}
			/// <summary>
			/// While skipping, only the current tag is updated, without saving or read marking.
			/// </summary>
			public override void exec_on_skip( EventScriptParser script )
			{
				script.current_tag = tag_name;
			}
		}

		/// <summary>
		/// Shows a plain text run. In choice mode it becomes choice text instead. Otherwise it
		/// waits while PauseFlag is set, logs the text with any pending speaker header when history
		/// output is on, and adds it to the window.
		/// </summary>
		class MessageCommand : CommandBase
		{
			public string disp_text;

			public MessageCommand( string str )
			{
				disp_text = str;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				if( script.is_choice_mode ) {
					script.AddChoiceMsg( disp_text );
					yield break;
				}
				while( script.PauseFlag ) {
					yield return null;
				}

				if( script.his_output_ ) {
					script.AddSpeakerNameLog();
					script.AddLogText(disp_text);
				}
				NovelUtil.MessageWindowSetSpeaker( script.speaker_name );
				NovelUtil.MessageWindowAdd(disp_text);
			}
		}

		/// <summary>
		/// Shows its text parameter centred, with spaces kept. Text made only of '…' gets a
		/// trailing space, so "……" is shown and logged as "…… ". The text is wrapped in centre
		/// align tags in the window but logged without them.
		/// </summary>
		class MessageCenterCommand : CommandBase
		{
			public string disp_text;

			public const string tag = "C";
			public MessageCenterCommand( string str )
			{
				disp_text = getParam(str, "text", false);
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				if( disp_text.StartsWith("…")) {
					bool all_moji = true;
					foreach( var moji in disp_text ) {
						if( moji != '…') {
							all_moji = false;
							break;
						}
					}
					if( all_moji ) {
						disp_text += " ";
					}
				}
				NovelUtil.MessageWindowSetSpeaker( script.speaker_name );
				NovelUtil.MessageWindowAdd("<align=\"center\">"+ disp_text +"</align>");
				if( script.his_output_ ) {
					script.AddSpeakerNameLog();
					script.AddLogText(disp_text);
				}
				yield return null;
			}
		}

		/// <summary>
		/// Opens a centre-align span in the window that stays open until /hc adds the closing tag.
		/// </summary>
		class HcBeginCommand : CommandBase
		{
			public string disp_text;

			public const string tag = "Hc";
			public HcBeginCommand( string str )
			{
				disp_text = getParam(str, "text", false);
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				NovelUtil.MessageWindowAdd("<align=\"center\">");
				yield break;
			}
		}

		class HcEndCommand : CommandBase
		{
			public string disp_text;

			public const string tag = "/hc";
			public HcEndCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				NovelUtil.MessageWindowAdd("</align>");
				yield break;
			}
		}

		/// <summary>
		/// Any align value other than "center", including a missing one, turns centring off.
		/// PageCommand turns it off as well.
		/// </summary>
		class StyleCommand : CommandBase
		{
			public string align;
			public const string tag = "Style";
			public StyleCommand( string str )
			{
				align = getParam(str, "align", true);
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				Debug.Log(align );
				if( align == "center" ) {
					script.is_text_centoring = true;
				}
				else {
					script.is_text_centoring = false;
				}
				yield return null;
			}
		}

		/// <summary>
		/// Starts collecting a choice. It clears both buffers and adds one empty text line for
		/// AddChoiceMsg to fill. Returning true from SkipStopCommand ends a chapter skip here.
		/// </summary>
		class ChoiceCommand : CommandBase
		{
			public const string tag = "Choice";
			public ChoiceCommand( string str )
			{
			}
			public override string GetTypeStr()
			{
				return tag;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.is_choice_mode = true;
				script.selection_msg_data.Clear();
				script.selection_button_data.Clear();
				var data = new SelectionMsgData();
				script.selection_msg_data.Add(data);
				yield break;
			}
			public override bool SkipStopCommand()
			{
				return true;
			}
		}
		/// <summary>
		/// Changes the message window frame and margin. Frame defaults to "toumei" when absent, and
		/// margint to 0, which is 280 or less and so also clears the speaker. nowait is only read
		/// when given, and it only drops the wait for the fade-out.
		/// </summary>
		class PositionCommand : CommandBase
		{
			string layer;
			string frame;
			int height;
			int width;
			int margint;
			bool nowait;
			public const string tag = "Position";
			public PositionCommand( string str )
			{
				layer = getParam(str, "layer", true);
				if( isExistParam(str, "frame", true) ) {
					frame = getParam(str, "frame", true);
				}
				else {
					frame = "toumei";
				}
				getParamInt(ref height, str, "height" );
				getParamInt(ref width, str, "width" );
				getParamInt(ref margint, str, "margint" );
				if( getParam(str, "nowait", true) != "" ) {
					getParamBool(ref nowait, str, "nowait" );
				}
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				//ウィンドウの白さコマンドの後はトランジションが始まっていない可能性があるので、もう2フレームほど風景のセピアが終わるまで待機しないとなんともいえない状況になるので。
				yield return null;
				yield return null;

				// 表情初期化
				var face_image = GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().GetFaceImageCtrl();
				// If a face image is shown it is hidden first, under a 0.3 s cross-fade unless
				// skip mode is on, and the code waits for that before resizing.
				if( face_image.IsDisp() ) {
					if( script.IsSkipMode == false ) {
						SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn( FadeManager.FadeTypeEnum.FADE_CROSS, 0.3f );
					}
					face_image.Hide();

					while( face_image.IsMoving() ) {
						yield return null;
					}

					if( script.IsSkipMode == false ) {
						SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut( 0.3f );
						while( SingletonMonoBehaviour<FadeManager>.Instance.isChanging() && nowait == false) {
							yield return null;
						}
					}
				}
				while( GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().is_moving() ) {
					yield return null;
				}

				script.SetMesWinSetting( frame, margint );
			}

			/// <summary>
			/// When skipping, the frame and margin apply at once without the fades and waits.
			/// </summary>
			public override void exec_on_skip( EventScriptParser script )
			{
				script.SetMesWinSetting( frame, margint );
			}
		}
		/// <summary>
		/// Sets the y value that the following Button tags record for matching choice text lines.
		/// </summary>
		class LocateCommand : CommandBase
		{
			int y;
			public const string tag = "Locate";
			public LocateCommand( string str )
			{
				getParamInt(ref y, str, "y" );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.selection_button_locate_y = y;
				yield return null;
			}
		}
		/// <summary>
		/// Buttons are indexed in the order their tags run. That index is what menu.LastSelected
		/// refers to in Choice_exec.
		/// </summary>
		class ButtonCommand : CommandBase
		{
			string jump_target;
			string jump_storage;
			public const string tag = "Button";
			public ButtonCommand( string str )
			{
				jump_target = getParam(str, "target", true);
				jump_storage = getParam(str, "storage", true);
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.AddChoiceJumpTarget( script.selection_button_locate_y, jump_target, jump_storage );
				yield return null;
			}
		}
		/// <summary>
		/// time is given in milliseconds and stored in seconds, so time=5000 becomes a 5.0 s
		/// timeout.
		/// </summary>
		class AddChoiceTimerCommand : CommandBase
		{
			float time;
			string jump_target;
			public const string tag = "Addchoicetimer";
			public AddChoiceTimerCommand( string str )
			{
				jump_target = getParam(str, "target", true);
				int time_ms = 0;
				getParamInt(ref time_ms, str, "time" );
				time = time_ms / 1000f;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.timer_data.target = jump_target;
				script.timer_data.time = time;
				yield return null;
			}
		}
		/// <summary>
		/// Runs the collected choice. It may autosave, shows one button per Button tag and fills in
		/// their texts, then waits for a pick or the timeout. It jumps to the picked target, then
		/// clears the choice state and waits for the menu to fade out.
		/// </summary>
		class ChoiceExecCommand :CommandBase
		{
			public const string tag = "Choice_exec";
			public ChoiceExecCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.selecting_flag = true;

				var playback_game_object = GameObject.Find("UI_Playback_Root");
				var playback = playback_game_object.GetComponent<UI_Playback>();
				if( playback.IsActive() ) {
					playback.Close();
				}

				//オートセーブ
				if( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.ENABLE_AUTO_SAVE_SELECT) && script.autosave_disabled == false ) {
					yield return NovelUtil.RequestAutoSaveAsync();
				}

				GameObject obj = GameObject.Find("SelectionMenu");

				var	menu = obj.GetComponent<SelectionMenu>();

				int select_num = 0;
				// Only non-empty text lines count. When their number equals the button count,
				// texts are assigned one per button in order.
				foreach( var data in script.selection_msg_data ) {
					if( data.message != "" ) {
						select_num ++;
					}
				}
				menu.disp(script.selection_button_data.Count);
				// One specific checkpoint label gets a different vertical offset for the menu;
				// every other label uses 0.
				switch( script.CurrentTag ) {
					case "*scenario9_AF46AF30_DF6D_40C1_916F_9E072CA7F000|":
						menu.centering( 100, -70 );
						break;
					default:
						menu.centering( 100, 0 );
						break;
				}
				if( select_num == script.selection_button_data.Count ) {
					int count = 0;
					foreach( var data in script.selection_msg_data ) {
						if( data.message != "" ) {
							menu.settext( count, data.message );
							count++;
						}
					}
				}
				else {
					int count = 0;
					for( int i=0; i < script.selection_button_data.Count; ++i ) {
						string msg = "";
						int orig_y = (script.selection_button_data[i].orig_y-8)/32;
						Debug.Log( orig_y );
						bool is_two_line = false;
						for( ; count <= orig_y; ++count ) {
							if( msg != "" ) {
								msg += "\n";
								is_two_line = true;
							}
							msg += script.selection_msg_data[count].message;
						}
						if( is_two_line ) {
							menu.SetTextureForTwoLine(i);
							menu.centering( 140, 0 );
						}
						menu.settext( i, msg );
					}
				}
				// With this option set, choosing ends skip mode both here and in NovelSceneMain.
				if( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.END_SKIP_ON_SELECTION) ) {
					script.is_skip_mode = false;
					GameObject.Find("NovelSceneRoot" ).GetComponent<NovelSceneMain>().ForceSkipFlag   = false;
				}

				menu.Deactivate(false);

				yield return null;
				while( menu.is_fade_moving() ) {
					menu.GetComponent<uTools.uTweenAlpha>();
					// Enter skips the menu fade-in. Input is only polled once per frame while the
					// fade runs.
					if( NovelUtil.GetEnterInput(script) ) {
						menu.skip_fade();
					}
					yield return null;
				}


				menu.Activate(true);

				float timer = 0.0f;
				string jump_target = "";
				string jump_target_storage = "";
				while( true ) {
					if( menu.IsDecided() ) {
						jump_target = script.selection_button_data[menu.LastSelected].target;
						jump_target_storage = script.selection_button_data[menu.LastSelected].target_storage;

						break;
					}
					// Unscaled time is used, so the timeout is not shortened by time scale
					// changes. The timeout target carries no storage, so it always jumps within
					// the current script.
					if( script.timer_data.target != "" && timer > script.timer_data.time ) {
						jump_target = script.timer_data.target;
						break;
					}
					timer += Time.unscaledDeltaTime;
					yield return null;
				}

				// The storage name loses its ".ks" extension before loading. A same-script target
				// that is not a known label causes no jump, and execution continues after
				// Choice_exec.
				if( jump_target_storage != "" ) {
					script.JumpScript( jump_target_storage.Replace(".ks",""), jump_target, true );
				}
				else {
					if( script.jump_target_list.ContainsKey( jump_target ) ) {
						script.JumpScript( "", jump_target, true );
					}
				}

				script.timer_data.target = "";

				script.selection_msg_data.Clear();
				script.selection_button_data.Clear();
				script.is_choice_mode = false;

				menu.hide();

				yield return null;
				while( menu.is_fade_moving() ) {
					if( NovelUtil.GetEnterInput(script) ) {
						menu.skip_fade_out();
					}
					yield return null;
				}
				script.selecting_flag = false;
			}
		}
		/// <summary>
		/// Registers the motion in its constructor, so it exists as soon as the tag is parsed, even
		/// in a macro file or during a skip. exec does nothing. Loop values default to -1 when
		/// absent.
		/// </summary>
		class Motion_DefineCommand :CommandBase
		{
			string name;
			int loop = -1;
			int loopx = -1;
			int loopy = -1;
			string locatey;
			string locatex;
			public const string tag = "Motion_define";
			public Motion_DefineCommand( string str, EventScriptParser script )
			{
				name = getParam(str, "name");
				locatey = getParam(str, "locatey");
				locatex = getParam(str, "locatex");

				getParamInt(ref loop, str, "loop");
				getParamInt(ref loopx, str, "loopx");
				getParamInt(ref loopy, str, "loopy");

				script.chara_layers.AddMotionData( name, locatex, locatey, loop, loopx, loopy );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				yield break;
			}
		}
		/// <summary>
		/// Starts a character motion. Only with wait=true does it block until the character stops
		/// moving.
		/// </summary>
		class Char_motion_startCommand :CommandBase
		{
			string name;
			string motion;
			string page;
			bool   wait;
			public const string tag = "Char_motion_start";
			public Char_motion_startCommand( string str, EventScriptParser script )
			{
				name = getParam( str, "name", true );
				motion = getParam( str, "motion", true );
				page = getParam( str, "page", true );
				getParamBool( ref wait, str, "wait");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.chara_layers.PlayMotion( name, motion, page, wait);

				// アニメ終了まで待機
				if( wait ) {
					while( script.chara_layers.IsMovingAlign( name ) ) {
						yield return null;
					}
				}
			}
		}
		class Char_motion_stopCommand :CommandBase
		{
			string name;
			string page;
			public const string tag = "Char_motion_stop";
			public Char_motion_stopCommand( string str, EventScriptParser script )
			{
				name = getParam( str, "name", true );
				page = getParam( str, "page", true );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.chara_layers.StopMotion( name, page );
				yield break;
			}
		}
		class Motion_stopCommand :CommandBase
		{
			string page;
			bool   lastpos;
			public const string tag = "Motion_stop";
			public Motion_stopCommand( string str, EventScriptParser script )
			{
				page = getParam( str, "page", true );
				getParamBool( ref lastpos, str, "lastpos");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.chara_layers.StopMotionAll( page, lastpos );
				yield break;
			}
		}
		/// <summary>
		/// Moves a character relative to its position and always waits for the move to finish.
		/// </summary>
		class Char_alignCommand :CommandBase
		{
			string name;
			int time;
			int relx;
			public const string tag = "Char_align";
			public Char_alignCommand( string str, EventScriptParser script)
			{
				name = getParam( str, "name", true );
				getParamInt( ref time, str, "time" );
				getParamInt( ref relx, str, "relx" );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.chara_layers.SetRelPos( name, time, relx );

				while( script.chara_layers.IsMovingAlign( name ) ) {
					yield return null;
				}
			}
		}
		/// <summary>
		/// Pops one character down, runs the character transition and waits for the page transition
		/// to end.
		/// </summary>
		class Char_PopdownCommand :CommandBase
		{
			string name;
			public const string tag = "Char_popdown_one";
			public Char_PopdownCommand( string str )
			{
				name = getParam( str, "name", true );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.chara_layers.PopDown( name );
				NovelPageManager page_manager = GameObject.Find("NovelSceneRoot" ).GetComponent<NovelPageManager>();

				script.chara_layers.CharaTrans();
				while( page_manager.IsTransitionState() ) {
					yield return null;
				}
			}
		}
		/// <summary>
		/// Missing values keep the defaults: 300 for both times and -2 for alignaccel.
		/// </summary>
		class Char_SetOptCommand :CommandBase
		{
			string dispalign;
			int transtime = 300;
			int aligntime = 300;
			int alignaccel = -2;
			public const string tag = "Char_setopt";
			public Char_SetOptCommand( string str, EventScriptParser script )
			{
				dispalign = getParam(str, "dispalign", true );
				getParamInt(ref transtime, str, "transtime" );
				getParamInt(ref aligntime, str, "aligntime" );
				getParamInt(ref alignaccel, str, "alignaccel" );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.chara_layers.char_setopt( dispalign, transtime, aligntime, alignaccel );
				yield break;
			}
		}
		/// <summary>
		/// Registers the character in its constructor. That makes IsContainsChar true for later
		/// parsed tags named after it, so those tags become CharacterDispCommand. exec does
		/// nothing.
		/// </summary>
		class Char_RegCommand :CommandBase
		{
			public string name;
			public Vector2 initpos;
			public Vector4 coordinate;

			public const string tag = "Char_reg";
			public Char_RegCommand( string str, EventScriptParser script )
			{
				name = getParam( str, "name", true );
				getParamVector2( ref initpos, str, "initpos" );
				getParamVector4( ref coordinate, str, "coordinate" );

				script.chara_layers.char_reg( name, initpos, coordinate, "base", false );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				yield break;
			}
		}
		class Char_TransCommand :CommandBase
		{
			public const string tag = "Char_trans";
			public Char_TransCommand( string str)
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				NovelPageManager page_manager = GameObject.Find("NovelSceneRoot" ).GetComponent<NovelPageManager>();

				script.chara_layers.PopUpAll();
				script.chara_layers.DispAlign(false,false,true);
				script.chara_layers.CharaTrans();

				while( page_manager.IsTransitionState() ) {
					yield return null;
				}
			}
		}
		/// <summary>
		/// Runs for a tag named after a registered character. It optionally prepares a transition,
		/// then changes which characters are popped up, shows or updates the character with
		/// position, opacity, flip, tint and gamma, and waits for transition and movement as
		/// described below.
		/// </summary>
		class CharacterDispCommand : CommandBase
		{
			public bool trans = true;
			public string name;
			public string from = "";
			public string storage;
			public string posx;
			public int opacity = 255;
			public float bgamma = 1.0f;
			public float ggamma = 1.0f;
			public float rgamma = 1.0f;
			public int bceil = 255;
			public int gceil = 255;
			public int rceil = 255;
			public string popupchars;
			public string motion;

			public Vector2 initpos;
			public bool is_exist_initpos = false;
			public bool use_initpos_y = false;
			public bool fliplr;
			public bool pinned;

			AssetBundleRequest res;

			public CharacterDispCommand( string command_name , string str )
			{
				name = command_name;
				storage = getParam( str, "storage" , false);
				popupchars = getParam( str, "popupchars", false );
				motion = getParam( str, "motion", false );

				if( "" != getParam( str, "initpos", false ) ) {
					is_exist_initpos = true;
					getParamVector2( ref initpos, str, "initpos" );
				}
				getParamBool(ref use_initpos_y, str, "use_initpos_y" );

				posx = getParam( str, "posx", false );
				from = getParam( str, "from", false );

				getParamBool(ref trans, str, "trans" );
				getParamBool(ref fliplr, str, "fliplr" );
				getParamBool(ref pinned, str, "pinned" );
				getParamInt( ref opacity, str, "opacity" );
				getParamInt( ref bceil, str, "bceil" );
				getParamInt( ref gceil, str, "gceil" );
				getParamInt( ref rceil, str, "rceil" );

				getParamFloat( ref bgamma, str, "bgamma" );
				getParamFloat( ref ggamma, str, "ggamma" );
				getParamFloat( ref rgamma, str, "rgamma" );
			}
			/// <summary>
			/// The asset request only keeps a handle so loading starts early. It is dropped in
			/// release or at the end of exec.
			/// </summary>
			public override void preload( EventScriptParser script )
			{
				res = SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetDataAsync("fgimage_pack", name);
			}

			public override void release( EventScriptParser script )
			{
				res = null;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				NovelPageManager page_manager = GameObject.Find("NovelSceneRoot" ).GetComponent<NovelPageManager>();


				// With trans on, the page is backlaid and one frame is waited before drawing, so
				// the change appears through a transition.
				if( trans ) {
					page_manager.Backlay();
					yield return null;
				}

				script.chara_layers.PopDownAll();

				// popupchars is read with spaces kept, so popupchars="a b" pops up characters "a"
				// and "b". Every other character is popped down first.
				foreach( string name in popupchars.Split(' ')) {
					if( name != "" ) {
						script.chara_layers.PopUp( name );
					}
				}
				bool is_disp = script.chara_layers.IsDisp( name );
				bool use_trans_from = false;
				if( from != "") {
					use_trans_from = true;
				}

                Color blendColor = Color.white;
                // Ceilings are 0–255 values; rceil=128 gives a red factor of about 0.502. White is
                // passed when all three are 255.
                if (rceil != 255 || gceil != 255 || bceil != 255)
                {
                    blendColor = new Color(rceil / 255f, gceil / 255f, bceil / 255f);
                }

                Vector3 customRatio = new Vector3(rgamma, ggamma, bgamma);

                // A character not yet shown always starts the motion, even an empty one, and waits
                // for transition and movement. One already shown only starts a named motion and
                // only waits when trans is on.
                if (is_disp == false)
                {
                	script.chara_layers.CharaDisp( name, storage, posx, opacity, use_trans_from, is_exist_initpos, initpos, trans, fliplr, from, blendColor, customRatio );
                	script.chara_layers.SetPinnedFlag( name, pinned );

                    script.chara_layers.PlayMotion(name, motion, "fore", false);

                    while ( page_manager.IsTransitionState() || script.chara_layers.IsMovingAlign( name ) ) {
                        yield return null;
                    }
                }
                else {
                	script.chara_layers.CharaDisp( name, storage, posx, opacity, use_trans_from, is_exist_initpos, initpos, trans, fliplr, from, blendColor, customRatio );
                	script.chara_layers.SetPinnedFlag( name, pinned );
                	if( motion != "" ) {
                   		script.chara_layers.PlayMotion(name, motion, "fore", false);
                	}
                	if( trans ) {
	                    while (page_manager.IsTransitionState()|| script.chara_layers.IsMovingAlign( name ) ) {
	                        yield return null;
	                    }
	                }
                }
                res = null;
			}
		}
		/// <summary>
		/// Erases one character, or all of them when name is empty. With a to value they first move
		/// out in that direction, and the code waits until nothing is moving, then waits for the
		/// page transition.
		/// </summary>
		class Char_EraseCommand : CommandBase
		{
			public string name;
			public string to;
			public const string tag =  "Char_erase";
			public Char_EraseCommand( string str )
			{
				name = getParam( str, "name", false );
				to = getParam( str, "to", false );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				NovelPageManager page_manager = GameObject.Find("NovelSceneRoot" ).GetComponent<NovelPageManager>();

				page_manager.Backlay();
				yield return null;

				if( to != "" ) {
					if( name != "" ) {
						script.chara_layers.CharaEraseMove( name, to );
					}
					else {
						script.chara_layers.CharaEraseMoveAll( to );
					}
					while( script.chara_layers.IsMovingAlign("") ) {
						yield return null;
					}
				}
				if( name == "" ) {
					script.chara_layers.CharaEraseAll(false);
				}
				else {
					script.chara_layers.CharaErase( name, false );
				}
				yield return null;

				while ( page_manager.IsTransitionState() ) {
					yield return null;
				}
			}
		}
		class BackLayCommand : CommandBase
		{
			public const string tag = "Backlay";
			public BackLayCommand( string str)
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				NovelPageManager page_manager = GameObject.Find("NovelSceneRoot" ).GetComponent<NovelPageManager>();
				page_manager.Backlay();
				yield break;
			}
		}

		/// <summary>
		/// Expands a macro call. The body has %param references substituted from the call's
		/// parameters, and the result is parsed into its own queue. The inner commands run in order
		/// with the same if-skip rules as the main loop. Expansion happens in preload, or lazily in
		/// exec or exec_on_skip when parsing ran without preloading.
		/// </summary>
		class MacroCommand : CommandBase
		{
			string name;
			string orig_str;
			Queue<CommandBase> command_list = new Queue<CommandBase>();

			public MacroCommand( string command_name, string str )
			{
				name = command_name;
				orig_str = str;
			}
			public override void preload( EventScriptParser script )
			{
				//マクロ実行
				string script_text;
				// An undefined macro leaves the inner queue empty, so the call does nothing.
				if( script.macro_list_.ContainsKey(name) ) {
					script_text = script.macro_list_[name];
				}
				else {
					return;
				}
				var template = EventScriptParser.getParamArray( orig_str );

				// All earlier "mp." flags are removed, then each bare token of the call is set to
				// 1. That includes the macro name itself: [mymacro fast name=x] sets mp.mymacro
				// and mp.fast.
				var mp_delete_key = new List<string>();
				foreach( var pair in script.value_list ) {
					if( pair.Key.IndexOf("mp.") == 0 ) {
						mp_delete_key.Add( pair.Key );
					}
				}
				foreach( var key in mp_delete_key ) {
					script.value_list.Remove(key);
				}

				foreach( var name in template ) {
					if( name.IndexOf("=") == -1 ) {
						if( script.value_list.ContainsKey( "mp."+name ) ) {
							script.value_list[ "mp."+name ] = 1;
						}
						else {
							script.value_list.Add( "mp."+name, 1);
						}
					}
				}
				var split_text = script_text.Split( new char[]{'\n'} );
				bool iscript_comment_flag = false;
				foreach( var line in split_text ) {
					var newline =  line;
					int param_pos = newline.IndexOf("%");
					int count = 0;
					// Each %name takes its value from the call, read with spaces stripped. In the
					// %name|default form a given value drops "|default", and a missing one drops
					// "%name|" to leave the default. So [wait time=%t|500] becomes time=200 for
					// t=200 and time=500 without t. A missing value with no default logs a warning
					// and stops substitution for that line. The 10000 count bounds the loop.
					while( param_pos != -1 ) {
						count++;
						if( count > 10000 ) {
							break;
						}
						int def_param_pos = newline.IndexOf( "|" , param_pos);
						int param_end_pos = newline.IndexOfAny(new char[]{' ',']','|'}, param_pos) -1;
						string param_name = newline.Substring( param_pos+1, param_end_pos-param_pos);

						string param = getParam( orig_str, param_name , true);
						if( param != "" ) {
							if( def_param_pos == param_end_pos+1) {
								int param_def_end = newline.IndexOfAny(new char[]{' ',']'}, def_param_pos );
								newline = newline.Remove( def_param_pos, param_def_end - def_param_pos);
							}
							newline = newline.Replace("%"+param_name, param);
						}
						else {
							if( def_param_pos == param_end_pos+1 ) {
								newline = newline.Replace("%"+param_name+"|","");
							}
							else {
								Debug.LogWarning( "Error:arg["+param_name + "] is empty.");
								break;
							}
						}
						param_pos = newline.IndexOf("%");
					}
					// Inner lines are parsed with preload on, so their assets start loading when
					// the call is expanded.
					script.ParseLine( newline, ref command_list, ref iscript_comment_flag, 0, true );
				}
			}

			public override void release( EventScriptParser script )
			{
				foreach( var command in command_list.ToArray() ) {
					command.release(script);
				}
			}
			/// <summary>
			/// Runs the inner commands from an array snapshot. In an untaken if branch only
			/// if-control commands run, through exec. A chapter skip request raised during the
			/// macro is handled here, and the rest of the macro is abandoned.
			/// </summary>
			public override IEnumerator exec( EventScriptParser script )
			{
				if( command_list.Count == 0 ) {
					preload(script);
				}
				var command_array = command_list.ToArray();
				for( int i=0; i< command_array.Length; ++i ) {
					var command = command_array[i];
					if( script.IsSkippedByIf == false ) {
						yield return command.exec(script);
					}
					else {
						if( command.IsIfControlCommand() ) {
							yield return command.exec(script);
						}
					}
					command.release(script);
					if( script.chapter_skip_flag_ ) {
						yield return script.ChapterSkipExec();
						yield break;
					}
				}
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				if( command_list.Count == 0 ) {
					preload(script);
				}
				foreach( var command in command_list.ToArray() ) {
					if( script.IsSkippedByIf == false ) {
						command.exec_on_skip(script);
					}
					else {
						if( command.IsIfControlCommand() ) {
							command.exec_on_skip(script);
						}
					}
					command.release(script);
				}
			}
		}
		/// <summary>
		/// Shows a string from NovelStringManager by file and row. exec is not an iterator, so it
		/// runs when called and the main loop then waits one frame on the null it returns. Only the
		/// speaker header is logged here, and only when the window text is empty.
		/// </summary>
		class MsgCommand : CommandBase
		{
			string file;
			int row;

			public const string tag = "Msg";
			public MsgCommand( string str )
			{
				file = getParam( str, "file" );
				getParamInt( ref row, str, "row");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				string message = SingletonMonoBehaviour<NovelStringManager>.Instance.GetString( file, row );
				GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().set_centering(false);

				NovelUtil.MessageWindowSetSpeaker( script.speaker_name );
				if( GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().is_empty_text() ) {
					// 空メッセージのときは新規に発言者を入れる
					script.AddSpeakerNameLog();
				}

				NovelUtil.MessageWindowAdd( message );

				return null;
			}
		}
		/// <summary>
		/// Sets the speaker for the window and for the next log header, showing the message window
		/// if it is hidden.
		/// </summary>
		class SetSpeakerCommand : CommandBase
		{
			string name;
			public const string tag =  "Setspeaker";
			public SetSpeakerCommand( string str )
			{
				name = getParam( str, "name", false );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.SetSpeaker( name );

				if( GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().is_disp ()  == false ) {
					GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().disp();
				}

				NovelUtil.MessageWindowSetSpeaker( script.speaker_name );

				return null;
			}
		}

		/// <summary>
		/// Opens an if block. The depth always goes up. A branch decision is only made when not
		/// already skipping, so an if inside an untaken branch is just counted. For [if a] with a
		/// false, an inner if/endif pair and then [else] and [endif]: the outer if sets depth and
		/// current to 1 and skips; the inner pair moves depth 2 and back to 1; else runs its
		/// branch; endif leaves depth 0.
		/// </summary>
		class IfCommand : CommandBase
		{
			public string exp;

			public const string tag =  "If";
			public IfCommand( string str )
			{
				exp = getParam( str, "exp", true );
			}
			public override bool IsIfControlCommand()
			{
				return true;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				exec_on_skip(script);
				yield return null;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				script.IfNestDepth++;
				if( script.IsSkippedByIf == false ) {
					if( EvalFunction.EvalBoolean( exp, ref script.value_list ) ) {
						script.current_executing_if_nest_depth = script.IfNestDepth;
						script.is_current_if_nest_executed = true;
						script.IsSkippedByIf = false;
					}
					else {
						script.current_executing_if_nest_depth = script.IfNestDepth;
						script.is_current_if_nest_executed = false;
						script.IsSkippedByIf = true;
					}
				}
			}
		}
		/// <summary>
		/// The tag name is "Elsif". At the current if's depth it runs its branch only when no
		/// earlier branch ran and its expression is true; otherwise it skips.
		/// </summary>
		class ElifCommand : CommandBase
		{
			public string exp;

			public const string tag =  "Elsif";
			public ElifCommand( string str )
			{
				exp = getParam( str, "exp", true );
			}
			public override bool IsIfControlCommand()
			{
				return true;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				exec_on_skip(script);
				yield return null;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				if( script.current_executing_if_nest_depth == script.IfNestDepth ) {
					if( script.is_current_if_nest_executed || EvalFunction.EvalBoolean( exp, ref script.value_list ) == false ) {
						script.IsSkippedByIf = true;
					}
					else {
						script.is_current_if_nest_executed = true;
						script.IsSkippedByIf = false;
					}
				}
			}
		}
		/// <summary>
		/// At the current if's depth it runs its branch only when no earlier branch of the if ran.
		/// </summary>
		class ElseCommand : CommandBase
		{
			public const string tag =  "Else";
			public ElseCommand( string str )
			{
			}
			public override bool IsIfControlCommand()
			{
				return true;
			}

			public override IEnumerator exec( EventScriptParser script )
			{
				exec_on_skip(script);
				yield return null;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				if( script.current_executing_if_nest_depth == script.IfNestDepth ) {
					if( script.is_current_if_nest_executed ) {
						script.IsSkippedByIf = true;
					}
					else {
						script.is_current_if_nest_executed = true;
						script.IsSkippedByIf = false;
					}
				}
			}
		}
		/// <summary>
		/// Closing the current if makes the enclosing depth current again, with its branch marked
		/// as executed and skipping off. Endifs of ifs inside an untaken branch only lower the
		/// depth.
		/// </summary>
		class EndifCommand : CommandBase
		{
			public const string tag =  "Endif";
			public EndifCommand( string str )
			{
			}
			public override bool IsIfControlCommand()
			{
				return true;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				exec_on_skip(script);
				yield return null;
			}
			public override void exec_on_skip( EventScriptParser script  )
			{
				if( script.current_executing_if_nest_depth == script.IfNestDepth ) {
					script.IfNestDepth --;
					script.current_executing_if_nest_depth = script.IfNestDepth;
					script.IsSkippedByIf = false;
					script.is_current_if_nest_executed = true;
				}
				else {
					script.IfNestDepth --;
				}
			}
		}
		/// <summary>
		/// Evaluates an assignment expression into value_list. Any "sf." variable it writes is also
		/// stored in UserData and saved immediately.
		/// </summary>
		class EvalCommand :CommandBase
		{
			public string exp;

			public const string tag =  "Eval";
			public EvalCommand( string str )
			{
				exp = getParam( str, "exp", true );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				exec_on_skip(script);
				yield return null;
			}
			public override void exec_on_skip( EventScriptParser script  )
			{
				EvalFunction.EvalSubstitute( exp, ref script.value_list, (string name, int value) => {
					if( name.IndexOf("sf.") == 0 ) {
						SingletonMonoBehaviour<UserData>.Instance.SetNovelFlag(name, value);
						SingletonMonoBehaviour<UserData>.Instance.SaveSystemData();
					}
				});
			}
		}

		/// <summary>
		/// Waits for the page to end through MessageWindowWaitEnd, then resets centring, opens a
		/// new log line when logging is on and stops the voice. It also clears last_play_voice, so
		/// replay does nothing after a page break.
		/// </summary>
		class PageCommand : CommandBase
		{
			public const string tag = "P";
			public PageCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				yield return NovelUtil.MessageWindowWaitEnd(script);
				script.is_text_centoring = false;
				if( script.his_output_ ) {
					script.AddLogTextNewline();
				}
				SoundManager.Instance.StopVoice();
				script.last_play_voice = VOICE.INVALID;
				yield return null;
			}
		}
		class RubyCommand : CommandBase
		{
			string text;
			public const string tag = "Ruby";
			public RubyCommand( string str )
			{
				text = getParam( str, "text", false );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().AddRubyText( text );
				yield return null;
			}
		}

		/// <summary>
		/// Clears the window text and resets its colour to white. A non-empty speaker name becomes
		/// a single space rather than empty before the delayed speaker update.
		/// </summary>
		class CmCommand : CommandBase
		{
			public const string tag = "Cm";
			public CmCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				NovelUtil.MessageWindowClear();
				GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().set_text_color(new Color(1.0f,1.0f,1.0f));

				if( script.speaker_name != "" ) {
					script.speaker_name = " ";
				}

				NovelUtil.MessageWindowSetSpeakerDelayed();
				yield break;
			}
		}
		class HideMessageCommand : CommandBase
		{
			public const string tag = "Hidemessage";
			public HideMessageCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				NovelUtil.MessageWindowHide();

				yield return null;
			}
		}
		/// <summary>
		/// Only layer message0 with visible=false has an effect, hiding the message window; any
		/// other combination does nothing.
		/// </summary>
		class LayoptCommand : CommandBase
		{
			string layer;
			string page;
			string visible;
			public const string tag = "Layopt";
			public LayoptCommand( string str )
			{
				layer = getParam( str, "layer", true );
				page = getParam( str, "page", true );
				visible = getParam( str, "visible", true );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				if( layer == "message0" && visible == "false") {
					// message0が非表示のときはメッセージウィンドウを消す
					NovelUtil.MessageWindowHide();
				}
				yield return null;
			}
		}

		/// <summary>
		/// speed=nowait turns on no-wait text output; any other value, including none, turns it
		/// off.
		/// </summary>
		class DelayCommand : CommandBase
		{
			string speed;
			public const string tag = "Delay";
			public DelayCommand( string str )
			{
				speed = getParam( str, "speed", true );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				bool is_nowait = speed == "nowait";
				GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().set_nowait_flag( is_nowait );
				yield break;
			}
		}
		/// <summary>
		/// Adds a text output delay of time × TextPut.PUT_INTERVAL, with time defaulting to 8 when
		/// absent or unparsable.
		/// </summary>
		class WCCommand : CommandBase
		{
			public const string tag = "Wc";

			int time = 8;

			public WCCommand( string str )
			{
				getParamInt( ref time, str, "time" );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				NovelUtil.MessageWindowAddDelay( time * TextPut.PUT_INTERVAL );

				GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().notify_adding_text();

				yield break;
			}
		}
		/// <summary>
		/// Waits until the window finishes outputting text and then for time milliseconds. With
		/// canskip, enter after INPUT_STOP_DELAY adds 100 s to the timer and sets time_scale to
		/// 100, which ends the wait. For time=3000 and a press at 1.0 s, the timer becomes 101 and
		/// the wait ends. An unparsable time gives 0.
		/// </summary>
		class WaitCommand : CommandBase
		{
			int time;
			public const string tag = "Wait";

			bool canskip = true;


			public WaitCommand( string str )
			{
				int.TryParse(getParam(str, "time", true), out time);
				getParamBool( ref canskip, str, "canskip");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				var mes_win = GameObject.Find("MessageWindow").GetComponent<CommonMesWin>();
				script.canskip_flag = canskip;
				while( true ) {
					if( mes_win.is_textput_end() ) {
						break;
					}
					yield return null;
				}

				float timer = 0.0f;

				while( time/1000f > timer ) {
					if( NovelUtil.GetEnterInput(script) && canskip && timer > INPUT_STOP_DELAY ) {
						script.time_scale = 100.0f;
						timer += 100.0f;
					}
					timer += Time.deltaTime;
					yield return null;
				}
				script.time_scale = 1.0f;
				script.canskip_flag = true;
			}
		}

		class WaitClickCommand : CommandBase
		{
			public const string tag = "L";
			public WaitClickCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				yield return NovelUtil.MessageWindowWaitEnd( script );

				yield return null;
			}
		}
		/// <summary>
		/// In choice mode it starts a new choice text line instead of breaking a line in the
		/// window.
		/// </summary>
		class LineBreakCommand : CommandBase
		{
			public const string tag = "R";
			public LineBreakCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				if( script.is_choice_mode ) {
					var data = new SelectionMsgData();
					script.selection_msg_data.Add(data);
					yield break;
				}

				NovelUtil.MessageWindowAdd("\n");
				if( script.his_output_ ) {
					script.AddSpeakerNameLog();
					script.AddLogTextNewline();
				}

				yield return null;
			}
		}

		/// <summary>
		/// Shows the integer value of an expression over value_list in the message window. Nothing
		/// is logged.
		/// </summary>
		class EmbCommand : CommandBase
		{
			string exp;

			public const string tag =  "Emb";
			public EmbCommand( string str )
			{
				exp = getParam( str, "exp", true );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				NovelUtil.MessageWindowAdd(EvalFunction.EvalInt( exp, ref script.value_list ).ToString());
				yield return null;
			}
		}
		/// <summary>
		/// Jumps to a label, in another script when storage is given (".ks" removed). The window is
		/// hidden unless mes is given as true. A same-script jump to an unknown label is ignored.
		/// </summary>
		class JumpCommand : CommandBase
		{
			string target;
			string storage;
			bool mes_cont;

			public const string tag = "Jump";
			public override string GetTypeStr()
			{
				return tag;
			}
			public JumpCommand( string str )
			{
				target = getParam( str, "target", true );
				storage = getParam( str, "storage", true );
				if( getParam( str, "mes", true ) != "" ) {
					getParamBool(ref mes_cont, str, "mes" );
				}
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				if( storage != "" ) {
					script.JumpScript( storage.Replace(".ks",""), target, !mes_cont);
				}
				else {
					if( script.jump_target_list.ContainsKey( target ) ) {
						script.JumpScript( "", target, !mes_cont);
					}
				}
				yield break;
			}
			public override bool SkipStopCommand()
			{
				return true;
			}
		}
		/// <summary>
		/// Saves the line after the call for Return, then jumps to a label in the current script.
		/// The return line is fixed at parse time from the reader position, so tags after [call] on
		/// the same line are not run on return.
		/// </summary>
		class CallCommand : CommandBase
		{
			string target;
			int line_number;
			public const string tag =  "Call";
			public CallCommand( string str, EventScriptParser script )
			{
				target = getParam( str, "target", true );
				line_number = script.script_reader_.reading_line_number + 1;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				// The return line is pushed only when the label exists, so an unknown target
				// leaves the stack unchanged and execution simply continues.
				if( script.jump_target_list.ContainsKey( target ) ) {
					script.jump_return_target_stack.Add(line_number);
					script.JumpScript( "", target, true );
				}
				return null;
			}
			public override bool SkipStopCommand()
			{
				return true;
			}
		}
		class ReturnCommand : CommandBase
		{
			public const string tag = "Return";
			public ReturnCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				if( script.jump_return_target_stack.Count > 0 ) {
					int last_index = script.jump_return_target_stack.Count - 1;

					//一番後から積んだところに変えす
					script.JumpScript( "", "", true, script.jump_return_target_stack[last_index]);
					script.jump_return_target_stack.RemoveAt(last_index);
				}
				return null;
			}
			public override bool SkipStopCommand()
			{
				return true;
			}
		}

		/// <summary>
		/// Shows or hides a still image on a layer and page. layer "base" maps to -1, and an
		/// unparsable layer gives 0. The image is tinted by ceilings, gamma and grayscale, and its
		/// name is recorded for chapter skip.
		/// </summary>
		class ImageCommand : CommandBase
		{
			string storage;
			int layer;
			int x;
			int y;
			string page;
			bool visible = true;
			bool grayscale = false;

			float bgamma = 1.0f;
			float ggamma = 1.0f;
			float rgamma = 1.0f;

			int bceil = 255;
			int gceil = 255;
			int rceil = 255;

			AssetBundleRequest res1;
			AssetBundleRequest res2;
			AssetBundleRequest res3;

			public const string tag = "Image";
			public ImageCommand( string str )
			{
				storage = getParam( str, "storage", true );
				if( getParam( str, "layer", true ) == "base" ) {
					layer = -1;
				}
				else {
					int.TryParse(getParam( str, "layer", true ), out layer);
				}
				page = getParam( str, "page", true );
				if( getParam( str, "visible", true ) != "" ) {
					getParamBool(ref visible, str, "visible");
				}
				getParamInt( ref x, str, "x" );
				getParamInt( ref y, str, "y" );

				getParamInt( ref bceil, str, "bceil" );
				getParamInt( ref gceil, str, "gceil" );
				getParamInt( ref rceil, str, "rceil" );


				getParamFloat( ref bgamma, str, "bgamma" );
				getParamFloat( ref ggamma, str, "ggamma" );
				getParamFloat( ref rgamma, str, "rgamma" );

				if( getParam( str, "grayscale", true ) != "" ) {
					getParamBool(ref grayscale, str, "grayscale" );
				}
			}

			/// <summary>
			/// The language-specific bundle "bgimage_" + language tag is tried first. The shared
			/// "bgimage" bundle is only requested when that returns null.
			/// </summary>
			public override void preload( EventScriptParser script )
			{
				res2 = SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetDataAsync("bgimage_"+ SingletonMonoBehaviour<LanguageDataManager>.Instance.GetLanguageTag(SingletonMonoBehaviour<UserData>.Instance.LanguageIndex), storage);
				if( res2 == null ) {
					res1 = SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetDataAsync("bgimage", storage);
				}
			}
			public override void release( EventScriptParser script )
			{
				res1 = null;
				res2 = null;
				res3 = null;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				if( visible ) {
					Vector3 ratio = new Vector3( rgamma, ggamma, bgamma );
					Vector3? draw_ratio = null;

					// Gamma counts as custom only when it differs from (1,1,1) by more than 0.01
					// in distance, so (1.005,1,1) is treated as none.
					if( Vector3.Distance(ratio, Vector3.one) > 0.01f ) {
						draw_ratio = ratio;
					}

					Color? color = null;
					if( rceil != 255 || gceil != 255 || bceil != 255 ) {
						color = new Color( rceil /255f, gceil /255f, bceil /255f );
					}

					NovelUtil.StillDisp(storage, layer, page, new Vector2(x, y) );


					// StillSetColor is called in both cases, so an image without custom settings
					// is reset to plain white. Tinting from an earlier image on the layer does not
					// carry over.
					if( color != null || draw_ratio != null || grayscale ) {
						NovelUtil.StillSetColor( layer.ToString(), page, "ScriptImage", false, color, draw_ratio, grayscale );
					}
					else {
						NovelUtil.StillSetColor( layer.ToString(), page, "ScriptImage", false, Color.white, null, false );
					}

					script.reserved_bg_image = storage;
				}
				else {
					NovelUtil.StillHide( layer, page );
					script.reserved_bg_image = "";
				}

				yield break;
			}
			/// <summary>
			/// During skipping only the storage name is recorded, for ChapterSkipExec to show on
			/// both pages afterwards.
			/// </summary>
			public override void exec_on_skip( EventScriptParser script )
			{
				script.reserved_bg_image = storage;
			}

		}
		/// <summary>
		/// Hides a still layer, with page defaulting to "fore". It behaves the same whether
		/// executed or skipped.
		/// </summary>
		class FreeImageCommand : CommandBase
		{
			int layer;
			string page;

			public const string tag = "Freeimage";
			public FreeImageCommand( string str )
			{
				if( getParam( str, "layer", true ) == "base" ) {
					layer = -1;
				}
				else {
					int.TryParse(getParam( str, "layer", true ), out layer);
				}
				page = getParam( str, "page", true );
				if( page == "" ) {
					page = "fore";
				}
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				exec_on_skip(script);
				yield break;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				NovelUtil.StillHide( layer, page );
			}
		}
		/// <summary>
		/// Starts a page transition without waiting; Wt waits for it. universal uses a rule texture
		/// from "ui_images" with vague scaled by /256/2, so 500 becomes about 0.977. crossfade and
		/// scroll use time in seconds, and any other method does nothing.
		/// </summary>
		class TransCommand : CommandBase
		{
			string method;
			int     time = 3000;
			int    vague = 500;
			string from;
			string rule;

			public const string tag = "Trans";
			public TransCommand( string str )
			{
				method = getParam( str, "method", true );
				getParamInt( ref time, str, "time" );
				getParamInt( ref vague, str, "vague" );
				from = getParam( str, "from", true );
				rule = getParam( str, "rule", true );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				if( method == "universal") {
					Texture ruleTexture = (Texture) SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetData("ui_images", rule);

					NovelPageManager page_manager = GameObject.Find("NovelSceneRoot" ).GetComponent<NovelPageManager>();
					page_manager.RequestUniversalTransition( ruleTexture, time/1000f, vague/256f /2 );
				}
				else if( method == "crossfade") {
					NovelPageManager page_manager = GameObject.Find("NovelSceneRoot" ).GetComponent<NovelPageManager>();
					page_manager.RequestCrossFadeTransition(time/1000f );
				}
				else if( method == "scroll") { // 背景上書き用
					NovelPageManager page_manager = GameObject.Find("NovelSceneRoot" ).GetComponent<NovelPageManager>();
					page_manager.RequestScrollTransition(time/1000f, from );
				}
				yield break;
			}
		}
		/// <summary>
		/// Waits for the page transition to end. With canskip, enter after INPUT_STOP_DELAY sets
		/// time_scale to 10 and asks the page manager to skip the transition. CanSkip reports
		/// canskip while this runs and is set back to true afterwards.
		/// </summary>
		class TransWaitCommand : CommandBase
		{
			public const string tag = "Wt";

			bool canskip = true;

			public TransWaitCommand( string str )
			{
				getParamBool( ref canskip, str, "canskip");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.canskip_flag = canskip;

				NovelPageManager page_manager = GameObject.Find("NovelSceneRoot" ).GetComponent<NovelPageManager>();
				float input_delay = INPUT_STOP_DELAY;
				while( page_manager.IsTransitionState() ) {
					if( canskip && NovelUtil.GetEnterInput(script) && input_delay < 0.0f) {
						script.time_scale = 10.0f;
						page_manager.SkipTrans();
					}
					input_delay -= Time.deltaTime;

					yield return null;
				}

				script.time_scale = 1.0f;
				yield return null;

				script.canskip_flag = true;
				yield break;
			}
		}
		/// <summary>
		/// Changes text colour, italics, size and ruby size. The colour is hex with an optional
		/// "0x", so "0xff8000" gives r=1, g≈0.502, b=0 at full alpha. size "default" uses the
		/// current default font size. A rubysize of -1 from a missing parameter is still applied.
		/// </summary>
		class FontCommand : CommandBase
		{
			bool set_color = false;
			Color color;
			int size = -1;
			string italic;
			int rubysize = -1;

			public const string tag = "Font";

			public FontCommand( string str )
			{
				string color_str = getParam( str, "color" );
				if( color_str != "" ) {
					color_str = color_str.Replace("\"", "");
					color_str = color_str.Replace("0x", "");
					try {
						int result = Convert.ToInt32( color_str, 16);
						color.r =((result >> 16) & 0xff)/255.0f;
						color.g =((result >>  8) & 0xff)/255.0f;
						color.b =((result) & 0xff)/255.0f;
						color.a = 1.0f;
					}
					catch(FormatException) {
						Debug.Log("parse error : "+color_str);
					}
					set_color = true;
				}
				italic = getParam( str, "italic" );
				if( getParam( str, "size" ) == "default" ) {
					size = MessWinSetting.GetCurrentDefaultFontSize();
				}
				else {
					getParamInt( ref size, str, "size" );
				}
				getParamInt( ref rubysize, str, "rubysize" );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				CommonMesWin mes_win = GameObject.Find("MessageWindow").GetComponent<CommonMesWin>();

				if( set_color ) {
					script.SetFontColor( color );
				}

				if( italic != "" ) {
					if( italic == "true" ) {
						if( script.his_output_ ) {
							script.AddSpeakerNameLog();
							script.AddLogText("<I>");
						}
						mes_win.addItalicTag(true);
					}
					else {
						if( script.his_output_ ) {
							script.AddSpeakerNameLog();
							script.AddLogText("</I>");
						}
						mes_win.addItalicTag(false);
					}
				}
				// Sizes scale linearly so that 18 maps to CommonMesWin.BASE_FONT_SIZE, rounded to
				// the nearest integer; size 36 gives twice the base size.
				if( size > 0 ) {
					mes_win.addSizeTag((int)(size /18f * CommonMesWin.BASE_FONT_SIZE +0.5f));
				}
				mes_win.RubyFontSize = rubysize;

				yield break;
			}
		}
		/// <summary>
		/// Sets white through SetFontColor, which also logs it, then adds one more colour tag to
		/// the window.
		/// </summary>
		class ResetFontCommand : CommandBase
		{
			public const string tag = "Resetfont";
			public ResetFontCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.SetFontColor( Color.white );
				GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().addColorTag(script.last_font_color);

				yield break;
			}
		}
		/// <summary>
		/// Plays a BGM label at volume/100 with no fade; an INVALID label plays nothing. When
		/// skipping it only records the label for ChapterSkipExec.
		/// </summary>
		class PlayBGMCommand : CommandBase
		{
			BGM storage;
			int volume = 100;
			public const string tag = "Playbgm";
			public PlayBGMCommand( string str )
			{
				storage = BGMLabel.GetLabel(getParam(str,"storage", false));
				getParamInt(ref volume, str, "volume");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				if( storage != BGM.INVALID ) {
					SoundManager.Instance.PlayBGM(storage, SoundManager.BGM_LAYER.FIELD_DEFAULT, volume / 100f, false, 0.0f, 1.0f );
				}
				Resources.UnloadUnusedAssets();
				return null;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				script.reserved_bgm = storage;
			}
		}
		/// <summary>
		/// Plays with a fade-in of time milliseconds converted to seconds.
		/// </summary>
		class FadeinBGMCommand : CommandBase
		{
			BGM storage;
			int volume = 100;
			int time = 1000;

			public const string tag = "Fadeinbgm";
			public FadeinBGMCommand( string str )
			{
				storage = BGMLabel.GetLabel(getParam(str, "storage", true));
				getParamInt( ref time, str, "time" );
				getParamInt( ref volume, str, "volume" );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SoundManager.Instance.PlayBGM( storage, SoundManager.BGM_LAYER.FIELD_DEFAULT, volume / 100f, true, time / 1000f, 0.0f );
				return null;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				script.reserved_bgm = storage;
			}
		}
		/// <summary>
		/// Crossfades to a new BGM. The overlap is clamped to time and passed as a fraction, so
		/// time=2000 with overlap=1000 gives 0.5.
		/// </summary>
		class XchgBGMCommand : CommandBase
		{
			BGM storage;
			int time = 1000;
			int overlap = 1000;
			int volume = 100;
			public const string tag = "Xchgbgm";
			public XchgBGMCommand( string str )
			{
				storage = BGMLabel.GetLabel(getParam(str, "storage", true));
				getParamInt( ref time, str, "time" );
				getParamInt( ref volume, str, "volume" );
				getParamInt( ref overlap, str, "overlap" );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				if( overlap > time ) {
					overlap = time;
				}
				SoundManager.Instance.PlayBGM( storage, SoundManager.BGM_LAYER.FIELD_DEFAULT, volume / 100f, true, time / 1000f, (float)overlap/(float)time);
				return null;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				script.reserved_bgm = storage;
			}
		}
		/// <summary>
		/// Changes the BGM volume to volume/100 over time/1000 seconds.
		/// </summary>
		class FadeBGMCommand : CommandBase
		{
			int time = 1000;
			int volume = 100;

			public const string tag = "Fadebgm";
			public FadeBGMCommand( string str )
			{
				getParamInt( ref time, str, "time" );
				getParamInt( ref volume, str, "volume" );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SoundManager.Instance.ChangeBGMVolume( volume / 100f, time / 1000f );
				return null;
			}
		}
		/// <summary>
		/// Fades the BGM out. When skipping it records that no BGM should be restored after the
		/// skip.
		/// </summary>
		class FadeOutBGMCommand : CommandBase
		{
			int time = 1000;

			public const string tag = "Fadeoutbgm";
			public FadeOutBGMCommand( string str )
			{
				getParamInt( ref time, str, "time" );
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SoundManager.Instance.StopBGM( SoundManager.BGM_LAYER.FIELD_DEFAULT, time / 1000f);
				return null;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				script.reserved_bgm = BGM.INVALID;
			}
		}
		class PauseBGMCommand : CommandBase
		{
			public const string tag = "Pausebgm";
			public PauseBGMCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SoundManager.Instance.PauseBGM();
				return null;
			}

		}
		class ResumeBGMCommand : CommandBase
		{
			public const string tag = "Resumebgm";
			public ResumeBGMCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SoundManager.Instance.UnpauseBGM();
				return null;
			}

		}
		class StopBGMCommand : CommandBase
		{
			public const string tag = "Stopbgm";
			public StopBGMCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SoundManager.Instance.StopBGM( SoundManager.BGM_LAYER.FIELD_DEFAULT, 0.5f );
				return null;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				script.reserved_bgm = BGM.INVALID;
			}
		}
		/// <summary>
		/// Plays a voice unless muted. The file name is checked for the codes A000 to A009 in
		/// order, and the first one found selects which UserData mute flag applies; A000 needs two
		/// flags both set, and names with no code use MUTE_OTHER. An unmuted voice is kept for
		/// replay even in skip mode, though it only plays outside skip mode. The log always gets a
		/// "&lt;V:n&gt;" marker with the label's integer value.
		/// </summary>
		class VoiceCommand : CommandBase
		{
			VOICE file;
			public const string tag = "Voice";

			public VoiceCommand( string str )
			{
				file = VOICELabel.GetLabel(getParam(str, "file", false));
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				bool is_mute = true;
				// 音声ムート処理を追加。
				{
					var file_id = VOICELabel.GetFileName(file);
					if( file_id.IndexOf("A000")!= -1 ) {
						is_mute = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_MORGANA) && SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_JACOPO);
					}
					else if( file_id.IndexOf("A001")!= -1 ) {
						is_mute = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_MORGANA);
					}
					else if( file_id.IndexOf("A002")!= -1 ) {
						is_mute = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_JACOPO);
					}
					else if( file_id.IndexOf("A003")!= -1 ) {
						is_mute = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_MICHEL);
					}
					else if( file_id.IndexOf("A004")!= -1 ) {
						is_mute = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_GISELLE);
					}
					else if( file_id.IndexOf("A005")!= -1 ) {
						is_mute = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_MELL);
					}
					else if( file_id.IndexOf("A006")!= -1 ) {
						is_mute = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_NELLIE);
					}
					else if( file_id.IndexOf("A007")!= -1 ) {
						is_mute = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_YUKIMASA);
					}
					else if( file_id.IndexOf("A008")!= -1 ) {
						is_mute = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_PAULINE);
					}
					else if( file_id.IndexOf("A009")!= -1 ) {
						is_mute = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_MARIA);
					}
					else {
						is_mute = SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.MUTE_OTHER);
					}
				}

				if( is_mute == false ) {
					if( script.IsSkipMode == false ) {
						SoundManager.Instance.PlayVoice(file);
					}
					//バックログ用に再生電を保持
					script.last_play_voice = file;
				}

				script.AddSpeakerNameLog();
				script.AddLogText("<V:"+((int)file)+">");
				return null;
			}
		}
		/// <summary>
		/// Plays a sound effect with no fade. buf defaults to -1 and volume is given in percent.
		/// </summary>
		class PlaySECommand : CommandBase
		{
			SE storage;
			int buf = -1;
			int volume = 100;
			bool loop = false;
			public const string tag = "Playse";
			public PlaySECommand( string str )
			{
				storage = SELabel.GetLabel(getParam(str, "storage", false));
				getParamInt(ref buf, str, "buf");
				getParamInt(ref volume, str, "volume");
				getParamBool(ref loop, str, "loop");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SoundManager.Instance.PlaySE( storage, 0.0f, volume / 100f, buf, loop);
				return null;
			}
		}
		class FadeinSECommand : CommandBase
		{
			SE storage;
			int buf = -1;
			int volume = 100;
			int time = 1000;

			bool loop = false;
			public const string tag = "Fadeinse";
			public FadeinSECommand( string str )
			{
				storage = SELabel.GetLabel(getParam(str, "storage", true));
				getParamInt(ref buf, str, "buf");
				getParamInt(ref volume, str, "volume");
				getParamInt(ref time, str, "time");
				getParamBool(ref loop, str, "loop");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SoundManager.Instance.PlaySE( storage, time/1000f, volume / 100f, buf, loop );
				return null;
			}
		}
		class StopSECommand : CommandBase
		{
			public const string tag = "Stopse";
			int buf = -1;
			public StopSECommand( string str )
			{
				getParamInt(ref buf, str, "buf");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SoundManager.Instance.StopSE( 0.0f, buf);
				return null;
			}
		}
		class FadeoutSECommand : CommandBase
		{
			public const string tag = "Fadeoutse";
			int buf = -1;
			int time = 1000;
			public FadeoutSECommand( string str )
			{
				getParamInt(ref buf, str, "buf");
				getParamInt(ref time, str, "time");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SoundManager.Instance.StopSE( time/1000f, buf);
				return null;
			}
		}
		/// <summary>
		/// Changes a sound effect's volume; the time in seconds is passed before the volume here,
		/// unlike the BGM calls.
		/// </summary>
		class SEFadeCommand : CommandBase
		{
			public const string tag = "Sefade";
			int buf = -1;
			int time = 1000;
			int volume = 100;
			public SEFadeCommand( string str )
			{
				getParamInt(ref buf, str, "buf");
				getParamInt(ref time, str, "time");
				getParamInt(ref volume, str, "volume");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SoundManager.Instance.ChangeSEVolume( time/1000f, volume / 100f, buf);
				return null;
			}
		}
		/// <summary>
		/// Starts a video with a fade-in of fade_time milliseconds. A fade-out duration is only set
		/// when non-zero. Looping videos are recorded in PlayingLoopVideo.
		/// </summary>
		class PlayVideoCommand : CommandBase
		{
			string storage;
			bool is_loop;
			int fade_time;
			int fadeout_time;
			public const string tag = "Playvideo";
			public PlayVideoCommand( string str )
			{
				storage = getParam(str, "storage", true);
				getParamBool(ref is_loop, str, "loop");
				getParamInt(ref fade_time, str, "fade_time");
				getParamInt(ref fadeout_time, str, "fadeout_time");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				var video = GameObject.Find("Video Player").GetComponent<VideoPlayerControl>();
				video.PlayMovie( storage, is_loop, fade_time/1000f, 1.0f, true );

				if( fadeout_time != 0 ) {
					video.SetFadeoutDuration( fadeout_time / 1000f );
				}

				if( is_loop ) {
					script.PlayingLoopVideo = storage;
				}

				yield break;
			}
		}
		/// <summary>
		/// Waits for the video to finish with input disabled, closing the playback UI. The video
		/// stops early on a chapter skip request. It also stops on enter after INPUT_STOP_DELAY,
		/// but only when skippable and the current tag has already been read.
		/// </summary>
		class WaitVideoCommand : CommandBase
		{
			public const string tag = "Waitvideo";

			bool skippable = true;

			public WaitVideoCommand( string str )
			{
				if( getParam(str, "skippable", true) != "" ) {
					getParamBool(ref skippable, str, "skippable");
				}
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				//動画がスキップ操作で止まるのがおかしいのでちょっと待て。。
				yield return null;

				VideoPlayerControl video_player = GameObject.Find("Video Player").GetComponent<VideoPlayerControl>();
				float input_delay = INPUT_STOP_DELAY;
				script.input_disabled = true;
				UI_Playback playback_ctrl = GameObject.Find("UI_Playback_Root").GetComponent<UI_Playback>();
				if( playback_ctrl.IsActive() ) {
					playback_ctrl.Close();
				}

				while( video_player.IsPlaying() ) {
					if( (skippable && SingletonMonoBehaviour<UserData>.Instance.IsAlreadyRead(script.CurrentTag) ) && NovelUtil.GetEnterInput(script) && input_delay < 0.0f || script.chapter_skip_flag_ ) {
						video_player.StopMovie(0.0f);
						break;
					}
					input_delay -= Time.deltaTime;
					yield return null;
				}

				script.input_disabled = false;

				script.canskip_flag = true;
			}
		}
		/// <summary>
		/// Stops the video with a fade of fade_time milliseconds, or at once when skipping, and
		/// clears the loop video record.
		/// </summary>
		class StopVideoCommand : CommandBase
		{
			int fade_time;
			public const string tag = "Stopvideo";
			public StopVideoCommand( string str )
			{
				getParamInt(ref fade_time, str, "fade_time");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				GameObject.Find("Video Player").GetComponent<VideoPlayerControl>().StopMovie( fade_time / 1000f );
				script.input_disabled = false;
				script.PlayingLoopVideo = "";
				yield break;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				GameObject.Find("Video Player").GetComponent<VideoPlayerControl>().StopMovie( 0.0f );
				script.input_disabled = false;
				script.PlayingLoopVideo = "";
			}
		}
		/// <summary>
		/// Clones the "PetalEffect" object under the same parent and names the clone
		/// "PetalEffectClone", the name LeafUnInit and ChapterSkipExec look for.
		/// </summary>
		class LeafInitCommand : CommandBase
		{
			public const string tag = "Leafinit";
			public LeafInitCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				var petal_src = GameObject.Find("PetalEffect");
				var petal = GameObject.Instantiate( petal_src );

				petal.transform.parent = petal_src.transform.parent;
				petal.transform.localPosition = petal_src.transform.localPosition;
				petal.transform.localScale =petal_src.transform.localScale;
				petal.name = "PetalEffectClone";
				petal.transform.Find("Petal").GetComponent<ParticleSystem>().Play(true);
				yield break;
			}
		}
		class LeafUnInitCommand : CommandBase
		{
			public const string tag = "Leafuninit";
			public LeafUnInitCommand( string str )
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				var petal = GameObject.Find("PetalEffectClone");
				if( petal ) {
					petal.GetComponent<EffectAlpha>().RequestFadeOut(false);
				}
				yield break;
			}
		}
		/// <summary>
		/// Sets the title shown with saves. When title autosave is enabled and not disabled by
		/// script, it waits for any running save and then autosaves. It also ends a chapter skip.
		/// </summary>
		class TitleCommand : CommandBase
		{
			string name;
			public const string tag = "Title";
			public TitleCommand( string str )
			{
				name = getParam(str, "name", false);
			}
			public override string GetTypeStr()
			{
				return tag;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.Title = name;

				if( SingletonMonoBehaviour<UserData>.Instance.GetFlag(UserData.Flags.ENABLE_AUTO_SAVE_TITLE) && script.autosave_disabled == false ) {
					var novel_scene_main = GameObject.Find("NovelSceneRoot").GetComponent<NovelSceneMain>();
					while( novel_scene_main.IsSaving ) {
						yield return null;
					}

					yield return NovelUtil.RequestAutoSaveAsync();
				}

				Resources.UnloadUnusedAssets();
			}
			public override bool SkipStopCommand()
			{
				return true;
			}
		}
		/// <summary>
		/// Logs the text, after any pending speaker header, without showing it in the window.
		/// </summary>
		class HisoutCommand : CommandBase
		{
			string txt;

			public const string tag = "Hisout";
			public HisoutCommand( string str )
			{
				txt = getParam(str, "txt", false);
			}
			public override string GetTypeStr()
			{
				return tag;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.AddSpeakerNameLog();
				script.AddLogText(txt);
				yield break;
			}
		}
		/// <summary>
		/// Logs a speaker header without changing the speaker. A pending header is written first.
		/// The given name is then written unless it equals the current speaker, and an empty name
		/// writes the current speaker again.
		/// </summary>
		class HisnameCommand : CommandBase
		{
			string name;

			public const string tag = "Hisname";
			public HisnameCommand( string str )
			{
				name = getParam( str, "name", false);
			}
			public override string GetTypeStr()
			{
				return tag;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				string _name = script.speaker_name;
				script.AddSpeakerNameLog();

				if( name != "" ) {
					if( name == _name ) {
						yield break;
					}
					_name = name;
				}
				if(  SingletonMonoBehaviour<UserData>.Instance.LanguageIndex == (int)defs.LangIndex.JP ) {
					script.AddLogText("－ "+_name+" －");
				}
				else {
					script.AddLogText("- "+_name+" -");
				}
				yield break;
			}
		}
		class HrCommand : CommandBase
		{
			string txt;
			public const string tag = "Hr";
			public HrCommand( string str )
			{
			}
			public override string GetTypeStr()
			{
				return tag;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.AddSpeakerNameLog();
				script.AddLogTextNewline();
				yield break;
			}
		}
		/// <summary>
		/// Turns backlog output on or off; the tag without an output parameter changes nothing. It
		/// acts the same during skipping.
		/// </summary>
		class HistoryCommand : CommandBase
		{
			bool is_exist_output;
			bool output;
			public const string tag = "History";
			public HistoryCommand( string str )
			{
				if( getParam(str, "output", true) != "" ) {
					is_exist_output = true;
					getParamBool(ref output, str, "output");
				}
			}
			public override string GetTypeStr()
			{
				return tag;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				exec_on_skip( script );
				yield break;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				if( is_exist_output ) {
					script.his_output_ = output;
				}
			}
		}
		/// <summary>
		/// enabled=false disables script autosaves and enabled=true enables them; a tag without the
		/// parameter changes nothing.
		/// </summary>
		class UnityAutoSaveCommand : CommandBase
		{
			bool is_exist_enabled;
			bool enabled;
			public const string tag = "Unityautosave";
			public UnityAutoSaveCommand( string str )
			{
				if( getParam(str, "enabled", true) != "" ) {
					is_exist_enabled = true;
					getParamBool(ref enabled, str, "enabled");
				}
			}
			public override string GetTypeStr()
			{
				return tag;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				exec_on_skip( script );
				yield break;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				if( is_exist_enabled ) {
					script.autosave_disabled = !enabled;
				}
			}
		}
		/// <summary>
		/// Loads another Unity scene. It disables input, stops the BGM unless stop_bgm is false,
		/// fades to black or cross-fades and waits for the fade. It then saves system data, waits
		/// 0.5 s, stops sound effects and records the script name before loading. The skip version
		/// does the same without waiting.
		/// </summary>
		class LoadSceneCommand : CommandBase
		{
			string name;
			bool   is_crossfade;
			bool   stop_bgm = true;

			public const string tag = "Loadscene";
			public LoadSceneCommand( string str )
			{
				name = getParam(str, "name", true);
				getParamBool(ref is_crossfade, str, "is_crossfade");
				getParamBool(ref stop_bgm, str, "stop_bgm");
			}
			public override string GetTypeStr()
			{
				return tag;
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.input_disabled = true;

				if( stop_bgm ) {
					SoundManager.Instance.StopBGM( SoundManager.BGM_LAYER.FIELD_DEFAULT, 0.5f );
				}

				if( is_crossfade ) {
					SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn( FadeManager.FadeTypeEnum.FADE_CROSS, 0.5f );
				}
				else {
					SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn( FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f );
				}
				while( SingletonMonoBehaviour<FadeManager>.Instance.isChanging() ) {
					yield return null;
				}
				SingletonMonoBehaviour<UserData>.Instance.SaveSystemData();
				yield return new WaitForSecondsRealtime( 0.5f );
				SoundManager.Instance.StopSE( 0.5f, -1 );
				SingletonMonoBehaviour<TransitionManager>.Instance.novelscene_init_data_.script_name = script.active_event_script.name;
				TransitionManager.LoadScene(name);
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				//シーン移行処理
				SoundManager.Instance.StopSE( 0.5f, -1 );
				if( stop_bgm ) {
					SoundManager.Instance.StopBGM( SoundManager.BGM_LAYER.FIELD_DEFAULT, 0.5f );
					script.reserved_bgm = BGM.INVALID;
				}
				if( is_crossfade ) {
					SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn( FadeManager.FadeTypeEnum.FADE_CROSS, 0.5f );
				}
				else {
					SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn( FadeManager.FadeTypeEnum.FADE_BLACK, 0.5f );
				}
				SingletonMonoBehaviour<TransitionManager>.Instance.novelscene_init_data_.script_name = script.active_event_script.name;
				SingletonMonoBehaviour<UserData>.Instance.SaveSystemData();
				TransitionManager.LoadScene(name);
			}
		}

		/// <summary>
		/// Shows a face image in the message window. The preload asset name is the frame up to its
		/// first '_', so "abc_01" loads "abc". Outside skip mode the change happens under a 0.1 s
		/// cross-fade that is waited for.
		/// </summary>
		class MesWinFaceCommand : CommandBase
		{
			public const string tag = "Meswinface";
			string frame;
			AssetBundleRequest res;

			public override void preload( EventScriptParser script )
			{
				res = SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetDataAsync("fgimage_pack", frame.Substring(0, frame.IndexOf("_")));
			}
			public override void release( EventScriptParser script )
			{
				res = null;
			}
			public MesWinFaceCommand( string str )
			{
				frame = getParam(str, "frame");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				//ウィンドウの白さコマンドの後はトランジションが始まっていない可能性があるので、もう2フレームほど風景のセピアが終わるまで待機しないとなんともいえない状況になるので。
				yield return null;
				yield return null;

				bool is_fade = false;
				if( script.IsSkipMode == false ) {
					is_fade = true;
					SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeIn( FadeManager.FadeTypeEnum.FADE_CROSS, 0.1f );
				}

				yield return null;

				GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().GetFaceImageCtrl().Disp( frame );

				while (true) {
					if( GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().GetFaceImageCtrl().IsMoving() == false ) {
						break;
					}
					yield return null;
				}

				if( is_fade ) {
					SingletonMonoBehaviour<FadeManager>.Instance.RequestFadeOut( 0.1f );
					while( SingletonMonoBehaviour<FadeManager>.Instance.isChanging() ) {
						yield return null;
					}
				}
			}
		}
		/// <summary>
		/// Shakes the screen for time milliseconds. Amplitudes are multiplied by
		/// NovelUtil.target_image_scale, and vmax is passed before hmax.
		/// </summary>
		class QuakeCommand : CommandBase
		{
			int hmax;
			int vmax;

			public const string tag = "Quake";
			int time = 1000;
			public QuakeCommand( string str )
			{
				getParamInt(ref time, str, "time");
				getParamInt(ref hmax, str, "hmax");
				getParamInt(ref vmax, str, "vmax");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SingletonMonoBehaviour<QuakeControlManager>.Instance.Play( time / 1000f, vmax * NovelUtil.target_image_scale , hmax * NovelUtil.target_image_scale);
				yield break;
			}
		}
		/// <summary>
		/// Changes the BGM volume to volume/100 over a fixed 2 seconds.
		/// </summary>
		class BGMOptCommand : CommandBase
		{
			int volume = 100;
			public const string tag = "Bgmopt";
			public BGMOptCommand( string str )
			{
				getParamInt(ref volume, str, "volume");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SoundManager.Instance.ChangeBGMVolume( (volume) / 100.0f, 2.0f );
				yield break;
			}
		}
		class VibrateCommand : CommandBase
		{
			int largeMotor;
			int smallMotor;
			float duration;

			public const string tag = "Vibrate";
			public VibrateCommand( string str )
			{
				getParamInt(ref largeMotor, str, "largeMotor");
				getParamInt(ref smallMotor, str, "smallMotor");
				getParamFloat(ref duration, str, "duration");
			}
			public override IEnumerator exec( EventScriptParser script )
			{

				yield break;
			}
		}
		class LightbarCommand : CommandBase
		{
			int r;
			int g;
			int b;

			public const string tag = "Lightbar";
			public LightbarCommand( string str )
			{
				getParamInt(ref r, str, "r");
				getParamInt(ref g, str, "g");
				getParamInt(ref b, str, "b");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				yield break;
			}
		}
		class ResetLightbarCommand : CommandBase
		{
			public const string tag = "Resetlightbar";
			public ResetLightbarCommand()
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				yield break;
			}
		}
		/// <summary>
		/// Stores the frame fade time in milliseconds, used by later frame changes and saved with
		/// the game from GAMEDATA_VER_DEV_06 on.
		/// </summary>
		class MesWinFadeTimeCommand : CommandBase
		{
			int time;
			public const string tag = "Meswinfadetime";
			public MesWinFadeTimeCommand(string str)
			{
				getParamInt(ref time, str, "time");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				script.meswin_fadetime_ = time;
				yield break;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				script.meswin_fadetime_ = time;
			}
		}
		/// <summary>
		/// Tells the message window to take its temporary save; nothing happens when skipping.
		/// </summary>
		class TempSaveCommand : CommandBase
		{
			public const string tag = "Tempsave";
			public TempSaveCommand(string str)
			{
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				GameObject.Find("MessageWindow").GetComponent<CommonMesWin>().tempsave();
				yield break;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
			}
		}
		/// <summary>
		/// Unlocks an achievement by name, both in normal play and while skipping, so skipping past
		/// it still grants it.
		/// </summary>
		class AchievementCommand : CommandBase
		{
			string name;
			public const string tag = "Set_achievement";

			public AchievementCommand( string str)
			{
				name = getParam( str, "name");
			}
			public override IEnumerator exec( EventScriptParser script )
			{
				SingletonMonoBehaviour<UserData>.Instance.SetAchievement(name);
				yield break;
			}
			public override void exec_on_skip( EventScriptParser script )
			{
				SingletonMonoBehaviour<UserData>.Instance.SetAchievement(name);
			}
		}
	}
}
