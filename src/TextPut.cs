/*
 * Reveals a UI Text one character at a time. Text added through SetText and AddText, together with
 * colour, size, italic and delay marks stored at the current message length, is rebuilt by
 * GenerateNewText into rich text with tags and per-position delays. As a mesh modifier it sets
 * each character's vertex alpha from the timer, a fixed interval per character and the summed
 * delays. Update advances the timer up to GetMaxTime, marks the Text dirty so the mesh is redone
 * every frame, and applies any pending clear and rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TextPut : UIBehaviour, IMeshModifier {
	List<UIVertex> stream = new List<UIVertex>();

	/// <summary>
	/// Delays by position in the generated text, tags included; timer_delay_data_ext holds AddDelay
	/// values by position in the original message.
	/// </summary>
	private Dictionary<int, float> timer_delay_data = new Dictionary<int, float>();
	private Dictionary<int, float> timer_delay_data_ext = new Dictionary<int, float>();
	/// <summary>
	/// These style maps are keyed by the position in the original message where the style starts.
	/// </summary>
	private Dictionary<int, bool> italic_info = new Dictionary<int, bool>();
	private Dictionary<int, int> fontsize_info = new Dictionary<int, int>();
	private Dictionary<int, Color> color_info = new Dictionary<int, Color>();
	private Dictionary<int, SetPositionFunc> ruby_position_callback = new Dictionary<int, SetPositionFunc>();

	private string original_message = "";

	public float timer = 0.0f;
	/// <summary>
	/// Each character fades in over 5 intervals.
	/// </summary>
	private const float FADE_TEXT_NUM = 5.0f;
	private bool need_update = false;  // テキストの更新が必要
	private bool need_clear = false;  // 文字の初期化が必要
    public static float PUT_INTERVAL = 0.031f;

	public delegate void SetPositionFunc(Vector2 position, Color color);

	public void AddRubyPositionCallBack(int index, Text text)
	{
		if ( ruby_position_callback.ContainsKey(index) ) return;
		// Only the first callback for a position is kept.
		ruby_position_callback.Add(index, (position, color) =>
		{
			text.GetComponent<RectTransform>().localPosition = position;
			text.GetComponent<TextUpdater>().SetColor(color);
		});
	}

	protected override void Start()
	{
		base.Start();

		timer = 0.0f;
		GetComponent<Text>().text = "";
	}

	// Update is called once per frame
	public void Update ()
	{
		timer += Time.deltaTime;
		timer = Mathf.Min(GetMaxTime(), timer);

		// Dirtying the Text every frame makes ModifyMesh run again with the new timer value.
		GetComponent<Text>().SetAllDirty();

		
		// The clear runs before the rebuild, so style and delay marks recorded between SetText and
		// this Update are erased.
		if (need_clear)
		{
			OnSetText();
			need_clear = false;
		}

		if (need_update)
		{
			GenerateNewText();
			need_update = false;
		}
	}

	/// <summary>
	/// Resets the timer and all per-position data, but not the message or the ruby callbacks.
	/// </summary>
	private void OnSetText()
	{
		timer = 0.0f;
		timer_delay_data.Clear();
		timer_delay_data_ext.Clear();
		italic_info.Clear();
		fontsize_info.Clear();
		color_info.Clear();
	}

	public void SetText( string str )
	{
		ruby_position_callback.Clear();
		
		original_message = str;
		need_clear  = true;
		need_update = true;
	}

	public void AddText(string str)
	{
		// Existing style marks and delays are kept, so only the new text starts revealing.
		BeforeAddText();

		original_message += str;
		need_update = true;
	}

	public void ClearText()
	{
		ruby_position_callback.Clear();
		
		original_message = "";
		OnSetText();
	}

	public int GetOrigMessageLength()
	{
		return original_message.Length;
	}

    /// <summary>
    /// Finds the latest italic, size and colour starts before index, closes them, and, unless
    /// force_close is set, opens again those not replaced at index.
    /// </summary>
    private void AddCloseTag(int index, ref Dictionary<int, string> tag_list, bool force_close)
    {
        int italic_tag_last = -1;
		foreach( var pair in italic_info )
		{
			if ( pair.Key >= index ) continue;
			italic_tag_last = (pair.Value ? pair.Key : -1);
		}

		int fontsize_tag_last = -1;
		foreach( var pair in fontsize_info )
		{
			if ( pair.Key >= index ) continue;
			fontsize_tag_last = pair.Key;
		}

		int color_tag_last = -1;
		foreach( var pair in color_info )
		{
			if ( pair.Key >= index ) continue;
			color_tag_last = pair.Key;
		}

		if ( force_close && (tag_list.ContainsKey(index) == false))
		{
			tag_list[index] = "";
		}
		
		var close_tag_list = new Dictionary<int, string>();
		
		// タグを閉じる（閉じタグは正のキーで開始の遅い順、開き直しは負のキーで開始の早い順に並ぶ）
		if ( italic_tag_last >= 0 )
		{
			// Closing keys are (start+1)×100 + type and opening keys −((start+1)×10 + type). E.g.
			// colour at 2 and italic at 5, at index 8: </I> 602, </color> 300, <color> −30, <I>
			// −62; sorted descending this closes italic then colour and opens colour then italic,
			// so the tags nest.
			close_tag_list.Add((italic_tag_last+1) *   100 +   2, "</I>");
			if (force_close == false)
			{
				// Italic is opened again unless it is turned off at index.
				if ( (italic_info.ContainsKey(index) == false) || (italic_info[index] == true) )
				{
					close_tag_list.Add(-((italic_tag_last+1)*10+2), "<I>");
				}
			}
		}
		if ( fontsize_tag_last >= 0 )
		{
			close_tag_list.Add((fontsize_tag_last+1) * 100 +   1, "</size>");
			// Size and colour are opened again only when not redefined at index, as AddTag then
			// opens the new value.
			if ((fontsize_info.ContainsKey(index) == false) && (force_close == false))
			{
				close_tag_list.Add(-((fontsize_tag_last+1)*10+1), "<size="+fontsize_info[fontsize_tag_last].ToString()+">");
			}
		}
		if ( color_tag_last >= 0 )
		{
			close_tag_list.Add((color_tag_last+1) * 100 +   0, "</color>");
			if ((color_info.ContainsKey(index) == false) && (force_close == false))
			{
				var c = color_info[color_tag_last];
				close_tag_list.Add(-((color_tag_last+1)*10), "<color=#"+((int)(255*c.r)).ToString("x2")+((int)(255*c.g)).ToString("x2")+((int)(255*c.b)).ToString("x2")+((int)(255*c.a)).ToString("x2")+">");
			}
		}

		foreach( var kv in close_tag_list.OrderByDescending(pair => pair.Key))
		{
			tag_list[index] += kv.Value;
		}
	}

	private void AddTag(int index, ref Dictionary<int, string> tag_list)
	{
		// Only positions with a style mark get a tag entry.
		if ( italic_info.ContainsKey(index) || fontsize_info.ContainsKey(index) || color_info.ContainsKey(index) )
		{
			tag_list[index] = "";
		}
		else
		{
			return;
		}
		
		AddCloseTag(index, ref tag_list, false);

		if ( color_info.ContainsKey(index) )
		{
			var c = color_info[index];
			tag_list[index] += "<color=#"+((int)(255*c.r)).ToString("x2")+((int)(255*c.g)).ToString("x2")+((int)(255*c.b)).ToString("x2")+((int)(255*c.a)).ToString("x2")+">";
		}
		if ( fontsize_info.ContainsKey(index) )
		{
			tag_list[index] += "<size="+fontsize_info[index].ToString("")+">";
		}
		if ( italic_info.ContainsKey(index) && italic_info[index] )
		{
			tag_list[index] += "<I>";
		}
	}

	public void GenerateNewText()
	{
		timer_delay_data.Clear();
		
		string new_message = original_message;	// 200文字とかで怖いので文字列を置き換える方式でなんとかします
		var add_tag_list = new Dictionary<int, string>();
		for (int i = 0; i < original_message.Length; i++)
		{
			AddTag(i, ref add_tag_list);
		}
		// At the end every open tag is closed; force_close creates the entry if needed.
		AddCloseTag(original_message.Length, ref add_tag_list, true);
		var orderd_tag_list = add_tag_list.OrderBy(pair => pair.Key);
		
		int tag_added_num = 0;
        foreach (var kv in orderd_tag_list)
        {
			// Each insert shifts later positions, tracked by tag_added_num: "<I>" at 2, then
			// "</I>" at 5 goes to 5+3 = 8.
			new_message = new_message.Insert(kv.Key + tag_added_num, kv.Value);
			tag_added_num += kv.Value.Length;
		}

		var hyphenationIndexMap = new Dictionary<int, int>();

		


		if ( SingletonMonoBehaviour<MyApplication.UserData>.Instance.LanguageIndex != (int)defs.LangIndex.EN )
		{
			// Line breaking for non-English text can add characters, recorded in
			// hyphenationIndexMap for the delay shift below.
			new_message = GetComponent<HyphenationJpn>().GetFormatedText(new_message, ref hyphenationIndexMap);
		}


		// タグの文字数分ディレイが移動
		foreach ( var kv in timer_delay_data_ext )
		{
			// Maps an original position to the generated text by adding the lengths of tags at
			// earlier positions and the line-break shifts before it; tags at the same position are
			// not counted, so the delay sits at the start of those tags.
			int index = kv.Key;
			int index_orig = kv.Key;
			foreach( var kv2 in orderd_tag_list )
			{
				if ( kv2.Key >= index_orig ) break;
				index += kv2.Value.Length;
			}

			foreach( var kv3 in hyphenationIndexMap )
			{
				if ( kv3.Key < index_orig ) index += kv3.Value;
			}
			
			if ( timer_delay_data.ContainsKey(index) )
			{
				timer_delay_data[index] += kv.Value;
			}
			else
			{
				timer_delay_data.Add(index, kv.Value);
			}
		}


		// Each tag of length L takes off L intervals, cancelling the time its characters would
		// add: "<I>" gives −3 × 0.031 = −0.093 s.
		var tag_matches = new System.Text.RegularExpressions.Regex(@"<.*?>").Matches(new_message);
		for (var i = 0; i < tag_matches.Count; i++)
		{
			if (timer_delay_data.ContainsKey(tag_matches[i].Index))
				timer_delay_data[tag_matches[i].Index] -= tag_matches[i].Length * TextPut.PUT_INTERVAL;
			else
				timer_delay_data[tag_matches[i].Index] = -tag_matches[i].Length * TextPut.PUT_INTERVAL;
		}
		

		GetComponent<Text>().text = new_message;
	}

	public void AddDelay( float delay )
	{
		// The delay applies before the next character added; repeated calls at one position add
		// up.
		if (timer_delay_data_ext.ContainsKey(original_message.Length))
			timer_delay_data_ext[original_message.Length] += delay;
		else
			timer_delay_data_ext[original_message.Length] = delay;
	}

	public void SetColorInfo( Color color )
	{
		// A style mark applies from the next character added; a later call at the same position
		// replaces it.
		if (color_info.ContainsKey(original_message.Length))
			color_info[original_message.Length] = color;
		else
			color_info[original_message.Length] = color;
	}

	public void SetItalicInfo( bool is_on )
	{
		if (italic_info.ContainsKey(original_message.Length))
			italic_info[original_message.Length] = is_on;
		else
			italic_info[original_message.Length] = is_on;
	}

	public void SetSizeInfo( int size )
	{
		if (fontsize_info.ContainsKey(original_message.Length))
			fontsize_info[original_message.Length] = size;
		else
			fontsize_info[original_message.Length] = size;
	}
	
	public void BeforeAddText()
	{
		// Keeps the timer within the current total, so appended characters start from where the
		// current text ends.
		timer = Mathf.Min(timer, GetMaxTime());
	}

	public void SetTimerEnd()
	{
	timer = GetMaxTime();
	}

	/// <summary>
	/// Only delays inside the current text count: 20 characters and no delays give 0.031 × (20 + 5)
	/// = 0.775 s.
	/// </summary>
	public float GetMaxTime()
	{
		float additional_time = 0.0f;
		foreach( var kv in timer_delay_data )
		{
			if (kv.Key < GetComponent<Text>().text.Length)
			{
				additional_time += kv.Value;
			}
		}
		return PUT_INTERVAL * (GetComponent<Text>().text.Length + FADE_TEXT_NUM) + additional_time;
	}

	public bool IsTextPutEnd()
	{
		// The small tolerance absorbs float rounding.
		return timer >= (GetMaxTime() - 0.00001f);
	}

	public void ModifyMesh(Mesh mesh)
	{
		if(!this.IsActive())
			return;

		// Vertices are copied from the mesh, changed, then written back through a new
		// VertexHelper.
		using(VertexHelper verts = new VertexHelper(mesh))
		{
			verts.GetUIVertexStream(stream);
		}

		modify(ref stream);

		using(VertexHelper verts2 = new VertexHelper())
		{
			verts2.AddUIVertexTriangleStream(stream);
			verts2.FillMesh(mesh);
		}
    }

	public void ModifyMesh(VertexHelper verts)
	{
		if(!this.IsActive())
			return;

		verts.GetUIVertexStream(stream);
		modify(ref stream);
		verts.Clear();
		verts.AddUIVertexTriangleStream(stream);	// Groupとかじゃないので、全頂点を渡すこと
		
		// The shared list is emptied so the next call starts with no vertices.
		stream.Clear();
    }
	private void modify( ref List<UIVertex> stream )
	{
		float updated_additional_timer = 0.0f;
		for (var i = 0; i < stream.Count; i++)
		{
			var vertex = stream[i];
			// Six vertices per character, so i / 6 is the character index; a delay is added once
			// per character, at its first vertex, and shifts every later character too.
			int char_index = i / 6;

			if ( timer_delay_data.ContainsKey(char_index) && (i % 6 == 0) )	
			{
				updated_additional_timer += timer_delay_data[char_index];
			}
			

			// E.g. index 10, timer 0.4 and no delay: (0.4 − 0.31) / 0.155 ≈ 0.58, so alpha is 148.
			var a = ((timer - updated_additional_timer) - (PUT_INTERVAL * char_index)) / PUT_INTERVAL / FADE_TEXT_NUM;
			if (a >= 1.0)
				vertex.color.a = 255;
			else if (a > 0.0)
				vertex.color.a = (byte) (255*a);
			else
				vertex.color.a = 0;
			// Ruby goes 1.1 × font size above the midpoint of the fifth and sixth vertex and takes
			// the character's current alpha.
			if  (( i % 6 == 0 ) && ruby_position_callback.ContainsKey(char_index))
			{
				var font_size = this.GetComponent<Text>().fontSize * 1.1f;
				Vector3 position = (stream[i+3].position + stream[i+4].position) / 2;
				position.y += font_size;
				ruby_position_callback[char_index](position, vertex.color);
            }
            stream[i] = vertex;
		}

	}
	
	public int get_text_putted()
	{
		// Counts the intervals elapsed, ignoring delays and fade: a timer of 0.5 gives 16.
		return (int) (timer / TextPut.PUT_INTERVAL);
	}
}
