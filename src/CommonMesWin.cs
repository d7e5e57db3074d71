/*
 * Drives the main message window. Text goes to a TextPutTMPro component on the "Text" child, which
 * types it out. This class buffers earlier text, spawns reading hints under the "Ruby" child,
 * shows or hides the sibling "SpeakerWindow", and swaps frame sprites. A clone of the frame image
 * sits on the frame as its child, so Update can cross-fade the old and new frames. Start must run
 * before the other calls, since it finds the text object and builds the clone.
 */
using MyApplication;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CommonMesWin : TweenDispControl
{
	private GameObject text;
	private float window_opacity;
	private Image MessWinImage;
	/// <summary>
	/// Copy of MessWinImage made in Start and parented to it; it holds the previous frame sprite
	/// while the new one fades in.
	/// </summary>
	private Image MessWinImage_Swapped; //swapped out image
	/// <summary>
	/// Seconds left in the current cross-fade; Update counts it down to zero.
	/// </summary>
	private float fade_timer;
	private float fade_duration = 0.5f;

	public int RubyFontSize { get; set;}

	public static int BASE_FONT_SIZE = 50;

	/// <summary>
	/// Earlier message captured by tempsave. The next disp or add shows it instantly before typing
	/// the new text, then empties it.
	/// </summary>
	private string tempsave_str = "";
	private bool disp_speaker_reserve; //name reserve ,wait till textput end.

	// Use this for initialization
	public override void Start()
	{
		base.Start();
		text = transform.Find("Text").gameObject;
		hide();

		GameObject speaker_win = transform.parent.Find("SpeakerWindow").gameObject;
		speaker_win.GetComponent<TweenDispControl>().hide();

		TextMeshProUGUI speaker_text = speaker_win.transform.Find("Text").gameObject.GetComponent<TextMeshProUGUI>();
		speaker_text.text = " ";

		text.GetComponent<TextPutTMPro>().ClearText();

		MessWinImage = GameObject.Find("MessageWindow").transform.Find("Image").GetComponent<UnityEngine.UI.Image>();
		// The clone copies position, anchored position and scale so it lines up exactly over the
		// original.
		MessWinImage_Swapped = Instantiate(MessWinImage);
		MessWinImage_Swapped.transform.parent = MessWinImage.transform;
		MessWinImage_Swapped.transform.localPosition = MessWinImage.transform.localPosition;
		MessWinImage_Swapped.GetComponent<RectTransform>().anchoredPosition = MessWinImage.GetComponent<RectTransform>().anchoredPosition;
		MessWinImage_Swapped.transform.localScale = MessWinImage.transform.localScale;
		// -1 means no override, so AddRubyText uses the language's ruby font size.
		RubyFontSize = -1;

	}

	private void SetColor(GameObject obj, float alpha)
	{
		obj.GetComponent<UnityEngine.UI.Image>().color = new Color(1,1,1, alpha);
	}


	public void Update()
	{
		base.Update();

		// Runs while a fade is in progress or when the user's opacity setting has changed. With
		// fade_timer at zero, percentage is 1 and the new opacity applies at once.
		if(window_opacity != SingletonMonoBehaviour<UserData>.Instance.WindowOpacity || fade_timer > 0)
		{
			fade_timer = Mathf.Clamp(fade_timer - Time.deltaTime,0f,fade_duration);

			float percentage = (1-fade_timer/fade_duration);

			window_opacity = SingletonMonoBehaviour<UserData>.Instance.WindowOpacity;
			float percent_in = window_opacity/100f;
			float percent_out = 1f-percent_in;


			// The new frame's alpha is percent_in*percentage and the old frame's is
			// 1-percent_out/alphaOut, which keeps their blended coverage at percent_in. Example at
			// opacity 80, halfway through: new 0.4, old 1-0.2/0.6=0.667, and 1-(0.6*0.333)=0.8. At
			// the end the old frame reaches 0.
			float alphaOut = 1f - percent_in * percentage;
			float alphaIn = 1;
			// alphaOut is zero only at opacity 100 once the fade is done. alphaIn then stays 1,
			// which leaves the old frame at alpha 0 and skips the division.
			if(alphaOut > 0)
			{
				alphaIn = percent_out/alphaOut;
			}
			SetColor(MessWinImage.gameObject, 1-alphaOut);
			SetColor(MessWinImage_Swapped.gameObject, 1-alphaIn);
		}

		base.Update();
	}

	private void OnChangeText()
	{
	}



	public void disp(string str)
	{
		base.disp();
		DeleteRubyText();

		// A buffered message is put back and its typing forced to finish, so only str is typed out
		// after it.
		if (tempsave_str.Length > 0)
		{
			text.GetComponent<TextPutTMPro>().SetText(tempsave_str);
			text.GetComponent<TextPutTMPro>().SetTimerEndForceSkip();
			text.GetComponent<TextPutTMPro>().AddText(str);
			tempsave_str = "";
		}
		else
		{
			text.GetComponent<TextPutTMPro>().SetText(str);
		}
	}
	/// <summary>
	/// Checks the full message, not only the part typed so far.
	/// </summary>
	public bool is_empty_text()
	{
		if(text.GetComponent<TextPutTMPro>().GetOrigMessageLength() != 0)
		{
			return false;
		}
		return true;
	}

	public void add(string str)
	{
		base.disp();

		// Same buffering as disp, but existing reading hints are not cleared, so they stay with
		// the kept text.
		if (tempsave_str.Length > 0)
		{
			//append bufferd text
			text.GetComponent<TextPutTMPro>().SetText(tempsave_str);
			text.GetComponent<TextPutTMPro>().SetTimerEndForceSkip();
			text.GetComponent<TextPutTMPro>().AddText(str);
			tempsave_str = "";
		}
		else
		{
			text.GetComponent<TextPutTMPro>().AddText(str);
		}
	}

	public void addColorTag(Color color)
	{
		text.GetComponent<TextPutTMPro>().SetColorInfo(color);
	}
	public void addItalicTag(bool is_on)
	{
		text.GetComponent<TextPutTMPro>().SetItalicInfo(is_on);
	}
	public void addSizeTag(int size)
	{
		text.GetComponent<TextPutTMPro>().SetSizeInfo(size);
	}
	public void set_centering(bool flag)
	{
		// Top centres lines horizontally and TopLeft left-aligns them; both anchor the text to the
		// top.
		if(flag)
		{
			text.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.Top;
		}
		else
		{
			text.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.TopLeft;
		}

	}


	public override void hide()
	{
		base.hide();
		text.GetComponent<TextPutTMPro>().ClearText();
		DeleteRubyText();
		transform.parent.Find("SpeakerWindow").gameObject.GetComponent<TweenDispControl>().hide();
	}

	public void set_text_color(Color rgba)
	{
		text.GetComponent<TextMeshProUGUI>().color = rgba;
	}

	public void textput_set_end()
	{
		text.GetComponent<TextPutTMPro>().SetTimerEnd();
	}

	public string get_text()
	{
		return text.GetComponent<TextPutTMPro>().OriginalMessage;
	}

	public bool is_textput_end()
	{
		return text.GetComponent<TextPutTMPro>().IsTextPutEnd();
	}

	public void tempsave()
	{
		tempsave_str = text.GetComponent<TextPutTMPro>().OriginalMessage;
	}

	public void clear_temp_save()
	{
		tempsave_str = "";
	}

	public void add_delay(float delay)
	{
		text.GetComponent<TextPutTMPro>().AddDelay(delay);
	}

	public void notify_adding_text()
	{
		text.GetComponent<TextPutTMPro>().NotifyAddingText();
	}

	public void set_nowait_flag(bool flag)
	{
		text.GetComponent<TextPutTMPro>().nowait_flag_ = flag;
	}

	public void clear_speaker_delay()
	{
		GameObject speaker_win = transform.parent.Find("SpeakerWindow").gameObject;

		if (speaker_win.GetComponent<TweenDispControl>().is_disp())
		{
			disp_speaker_reserve = true;
			// The name is a single space, not empty, so disp_speaker keeps the window shown with a
			// blank name instead of hiding it.
			StartCoroutine(disp_speaker_delay_coro(" "));
		}
	}

	/// <summary>
	/// Waits for two end-of-frame points. If disp_speaker ran in between, it cleared
	/// disp_speaker_reserve, and the delayed blank name is dropped.
	/// </summary>
	private IEnumerator disp_speaker_delay_coro(string name)
	{
		// wait 2 frames
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		if (disp_speaker_reserve)
		{
			disp_speaker(name);
		}

		yield return null;
	}

	public void disp_speaker(string name)
	{
		GameObject speaker_win = transform.parent.Find("SpeakerWindow").gameObject;

		// An empty name hides the window; any other string, even a space, shows it.
		if (name != "")
		{
			speaker_win.GetComponent<TweenDispControl>().disp();
			TextMeshProUGUI speaker_text = speaker_win.transform.Find("Text").gameObject.GetComponent<TextMeshProUGUI>();
			speaker_text.text = name;
		}
		else
		{
			speaker_win.GetComponent<TweenDispControl>().hide();
		}

		disp_speaker_reserve = false;
	}

	public void AddRubyText(string str)
	{
		// Uses the current message length as the anchor, so the hint attaches where the next
		// appended character will go.
		AddRubyText(str, text.GetComponent<TextPutTMPro>().GetOrigMessageLength());
	}

	public void AddRubyText(string str, int index)
	{
		GameObject rubyTopObj = TransformExtensions.FindChildObjectRecursive(gameObject, "Ruby");

		GameObject newRubyTextObj = Instantiate((GameObject)Resources.Load("Prefabs/ruby_text"));

		newRubyTextObj.transform.SetParent(rubyTopObj.transform);

		newRubyTextObj.transform.localScale = Vector3.one;

		Vector2 localPos = newRubyTextObj.transform.localPosition;

		TextMeshProUGUI textMeshPro = text.GetComponent<TextMeshProUGUI>();

		bool communal_flag = false;

		// Hints longer than one character are passed to TextPutTMPro's position callback with
		// communal_flag set.
		if(str.Length > 1)
		{
			communal_flag = true;
		}

		text.GetComponent<TextPutTMPro>().AddRubyPositionCallBack(index, newRubyTextObj.GetComponent<TextMeshProUGUI>(), communal_flag);
		//first, text 
		newRubyTextObj.GetComponent<TextMeshProUGUI>().text = str;
		//hide
		newRubyTextObj.GetComponent<TextMeshProUGUI>().color = new Color(1,1,1,0);
		//font size (last)
		var f_size = SingletonMonoBehaviour<LanguageDataManager>.Instance.GetRubyFontSize();
		// A positive RubyFontSize set by a caller takes priority over the language default.
		if(RubyFontSize > 0)
		{
			f_size = RubyFontSize;
		}
		newRubyTextObj.GetComponent<TextMeshProUGUI>().fontSize = f_size;
	}

	private void DeleteRubyText()
	{
		GameObject rubyTopObj = TransformExtensions.FindChildObjectRecursive(gameObject, "Ruby");

		// Removes every hint object under "Ruby". disp and hide both call this, so hints never
		// outlive their text.
		foreach(var ruby in rubyTopObj.transform.GetComponentsInChildren<TextMeshProUGUI>())
		{
			Destroy(ruby.gameObject);
		}

	}
	//背景テクスチャ差し替え
	internal void SetTexture(string frame, float fade_time)
	{
		string root_name = "HONPEN";

		// Picks the frame set from the current script root: FD, GENDAI, or HONPEN for any other
		// path.
		switch(MyApplication.Event.NovelUtil.script_root_path)
		{
			case "scenarioFD/":
			root_name="FD";
			break;

			case "scenario_append/":
			root_name="GENDAI";
			break;
		}

		string window_file_name = SingletonMonoBehaviour<MessWinDataManager>.Instance.GetWindowFilename(frame, root_name);
		string name_file_name = SingletonMonoBehaviour<MessWinDataManager>.Instance.GetNameFilename(frame, root_name);
		Sprite window_sprite = SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetSpriteData("ui_images", window_file_name);
		Sprite name_sprite = SingletonMonoBehaviour<MyAssetBundleManager>.Instance.GetSpriteData("ui_images", name_file_name);

		// The outgoing sprite moves to the clone and the incoming one goes on the main image,
		// which Update then fades in.
		MessWinImage_Swapped.sprite = MessWinImage.sprite; //base
		MessWinImage.sprite = window_sprite; //overlay


		transform.Find("Image").GetComponent<UnityEngine.UI.Image>().sprite = window_sprite;

		// A nonzero fade_time starts a fade of that length, with the new frame at 0 and the old
		// frame at the current opacity. A zero fade_time swaps the sprites at once and leaves
		// their alpha untouched.
		if(fade_time != 0f)
		{
			fade_duration = fade_time;
			fade_timer = fade_time;
			SetColor(MessWinImage.gameObject, 0);
			SetColor(MessWinImage_Swapped.gameObject, window_opacity/100f);
		}
		else
		{
			fade_timer = fade_time;
			fade_duration = 1f;
		}


		// The name plate takes the matching name-frame sprite from the same set.
		GameObject.Find ("SpeakerWindow").transform.Find("Image").GetComponent<UnityEngine.UI.Image>().sprite = name_sprite;
	}

	internal MyApplication.FaceImageControl GetFaceImageCtrl()
	{
		return GameObject.Find("FaceImageControl").GetComponent<MyApplication.FaceImageControl>();
	}
}
