/*
 * Reveals a story message character by character, fading each glyph's vertex alpha in from a
 * running timer, with optional pauses and inline italic, size and colour changes. Callers queue
 * text with SetText or AddText and record style changes and pauses at the current message length,
 * and Update regenerates the TextMesh Pro string a couple of frames later. GenerateNewText turns
 * the recorded style positions into rich-text tags and inserts them. It then passes the result
 * through HyphenationJpnTMPro and shifts the pause positions past any line breaks that step
 * inserted. AnimateVertexColors runs every frame and whenever TextMesh Pro rebuilds vertices,
 * setting each glyph's alpha and moving registered reading-aid labels above their characters.
 */
using System.Collections.Generic;
using uTools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using MyApplication;

public class TextPutTMPro : UnityEngine.EventSystems.UIBehaviour
{
    /// <summary>
    /// Seconds since the current message started revealing; Update clamps it to GetMaxTime, so text
    /// added later carries on from the end of the earlier text.
    /// </summary>
    public float timer;
    /// <summary>
    /// Each glyph fades from transparent to opaque over this many put intervals, so about five
    /// characters are mid-fade at once.
    /// </summary>
    const float FADE_TEXT_NUM = 5.0f;
	public float PUT_INTERVAL_DEFAULT = 0.031f;
    /// <summary>
    /// Seconds between the start of consecutive characters, computed as (UserData.TextPutDelay + 1)
    /// / 1000; for example, a delay setting of 30 gives 0.031.
    /// </summary>
    private float put_interval = 0.031f;
    public bool nowait_flag_ = false;

    public delegate void SetPositionFunc(Vector2 position, Color color, float width);
    List<UIVertex> stream = new List<UIVertex>();

    /// <summary>
    /// Pause seconds keyed by glyph index in the final formatted text, rebuilt from
    /// timer_delay_data_ext by every GenerateNewText.
    /// </summary>
    private Dictionary<int, float> timer_delay_data = new Dictionary<int, float>();
    /// <summary>
    /// Pause seconds keyed by plain message position, as recorded by AddDelay before line breaks
    /// are inserted.
    /// </summary>
    private Dictionary<int, float> timer_delay_data_ext = new Dictionary<int, float>();
    private Dictionary<int, bool> italic_info = new Dictionary<int, bool>();
    private Dictionary<int, int> fontsize_info = new Dictionary<int, int>();
    private Dictionary<int, Color> color_info = new Dictionary<int, Color>();
    private Dictionary<int, SetPositionFunc> ruby_position_callback = new Dictionary<int, SetPositionFunc>();
    /// <summary>
    /// Position of each line break inserted by the hyphenation step, mapped to the value added to
    /// later indices when pauses are shifted.
    /// </summary>
    private Dictionary<int, int> inserted_linebreak_info = new Dictionary<int, int>();


    /// <summary>
    /// Frames left before a queued regeneration runs; SetText, AddText and NotifyAddingText reset
    /// it to 2, so several calls in quick succession build the mesh only once.
    /// </summary>
    private int update_message_delay;
    const int UPDATE_MESSAGE_DELAY_PARAM = 2;

    private TMP_Text _textMesh;
    private Color32 _textColor;
    private TMP_TextInfo _textInfo;
    private TMP_CharacterInfo[] _characterInfo;
    private Mesh _mesh;
    private Color32[] _vertexColors;

    string original_message = "";
    public string OriginalMessage { get { return original_message; } }
    /// <summary>
    /// Registers the only label for a character index; a later call for the same index is ignored.
    /// The left-aligned variant moves the label right by half its rect width minus half the glyph
    /// width, so a rect 100 wide over a glyph 20 wide moves 40. Both variants raise the label by
    /// half its rect height so its bottom-aligned text sits on the given point.
    /// </summary>
    public void AddRubyPositionCallBack(int index, TextMeshProUGUI text, bool left_align)
    {
        if ( ruby_position_callback.ContainsKey( index ) ) {
            return;
        }

        if (left_align) {
            ruby_position_callback.Add(index, (Vector2 position, Color color, float textwidth) => {
                text.alignment = TMPro.TextAlignmentOptions.BottomLeft;
                position.x += text.GetComponent<RectTransform>().rect.width / 2.0f - textwidth / 2.0f;
                position.y += text.GetComponent<RectTransform>().rect.height / 2.0f;
                text.GetComponent<RectTransform>().anchoredPosition = position;
                text.GetComponent<TextUpdater>().SetColor(color);
            });
        } else {
            ruby_position_callback.Add(index, (Vector2 position, Color color, float textwidth) => {
                text.alignment = TMPro.TextAlignmentOptions.Bottom;
                position.y += text.GetComponent<RectTransform>().rect.height / 2.0f;
                text.GetComponent<RectTransform>().localPosition = position;
                text.GetComponent<TextUpdater>().SetColor(color);
            });
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // CommonMesWin.Start clears this text, which may run before this Start.
        _textMesh = GetComponent<TextMeshProUGUI>();
        // Update reads the character count before the first SetText or ClearText caches it.
        _textInfo = _textMesh.textInfo;
    }

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        timer = 0;
        GetComponent<TextMeshProUGUI>().text = "";
        _textMesh = GetComponent<TextMeshProUGUI>();

        _textMesh.enableWordWrapping = false;
        // Reapplies the fade alpha whenever TextMesh Pro rebuilds vertices; without this, a
        // rebuilt mesh would briefly show every glyph at full opacity.
        _textMesh.RegisterDirtyVerticesCallback( () => { AnimateVertexColors(); }) ;

        put_interval = (SingletonMonoBehaviour<UserData>.Instance.TextPutDelay+1) / 1000.0f;
    }

    public void Update()
    {
        timer += Time.deltaTime;
        timer = Mathf.Min(GetMaxTime(), timer);

        if ( update_message_delay > 0 ) {
            update_message_delay--;
        } else {
            // Regeneration runs before the clear, and OnSetText sets need_update again, so after
            // SetText the text is generated on two consecutive frames.
            if ( need_update ) {
                GenerateNewText();
                need_update = false;
            }
            if ( need_clear ) {
                OnSetText();
                need_clear = false;
            }
        }

        AnimateVertexColors();
    }

    /// <summary>
    /// Restarts the reveal and caches the current text info, which GetMaxTime reads for the
    /// character count.
    /// </summary>
    void OnSetText()
    {
        timer = 0;

        _textInfo   = _textMesh.textInfo;
        _characterInfo = _textInfo.characterInfo;
        need_update = true;
    }

    bool need_update = false;
    bool need_clear  = false;

    private void ClearTagInfo()
    {
        timer_delay_data.Clear();
        timer_delay_data_ext.Clear();
        italic_info.Clear();
        fontsize_info.Clear();
        color_info.Clear();
    }

    /// <summary>
    /// Replaces the whole message and drops all style, pause-free tag state and label
    /// registrations; pauses in timer_delay_data_ext are cleared too. A wait-free setting makes
    /// characters appear almost at once.
    /// </summary>
    public void SetText( string str )
    {
        ClearTagInfo();
        put_interval = (SingletonMonoBehaviour<UserData>.Instance.TextPutDelay+1) / 1000.0f;

        if (nowait_flag_) {
            put_interval = 0.000001f;
        }

        ruby_position_callback.Clear();

        original_message = str;

        need_clear = true;
        need_update = true;

        update_message_delay = UPDATE_MESSAGE_DELAY_PARAM;
    }
    /// <summary>
    /// Appends text without resetting the timer, so characters already shown stay visible. Style
    /// and pause calls made just before this are keyed at the old length, which is where the new
    /// text begins.
    /// </summary>
    public void AddText( string str )
    {
        if (nowait_flag_) {
            put_interval = 0.000001f;
        }
        BeforeAddText();

        original_message += str;

        need_update = true;

        update_message_delay = UPDATE_MESSAGE_DELAY_PARAM;
    }

    public void NotifyAddingText()
    {
        update_message_delay = UPDATE_MESSAGE_DELAY_PARAM;
    }

    /// <summary>
    /// Because OnSetText sets need_update, the next Update regenerates the mesh as a single space.
    /// </summary>
    public void ClearText()
    {
        ruby_position_callback.Clear();
        original_message = "";

        OnSetText();
        ClearTagInfo();
    }

    public int GetOrigMessageLength()
    {
        return original_message.Length;
    }

    /// <summary>
    /// Finds, for each attribute, the last recorded change before index, and adds closing tags for
    /// it plus tags that reopen attributes that do not change at index. Italic counts as open only
    /// if its last change turned it on. The sort keys are (key+1)*100 plus 0, 1 or 2 for color,
    /// size and italic closes, and (key+1)*10 plus 5, 6 or 7 for italic, size and color reopens,
    /// so no reopen key equals a close key. For italic turned on at 3, the close key is 402 and the
    /// reopen key is 45. Tags are appended in ascending key order. When force_close is set, only
    /// closing tags are added, and an entry is created even if none existed.
    /// </summary>
    private void AddCloseTag( int index, ref Dictionary<int,string> tag_list, bool force_close=false )
    {
        int italic_key = -1;
        int fontsize_key = -1;
        int color_key = -1;

        foreach ( KeyValuePair<int, bool> pair in italic_info ) {
            if ( pair.Key < index ) {
                if ( pair.Value ) {
                    italic_key = pair.Key;
                } else {
                    italic_key = -1;
                }
            }
        }
        foreach ( KeyValuePair<int, int> pair in fontsize_info ) {
            if ( pair.Key < index ) {
                fontsize_key = pair.Key;
            }
        }
        foreach ( KeyValuePair<int, Color> pair in color_info ) {
            if ( pair.Key < index ) {
                color_key = pair.Key;
            }
        }

        if (force_close && ! tag_list.ContainsKey( index ) ) {
            tag_list[index] = "";
        }

        Dictionary<int, string> close_tag_list = new Dictionary<int, string>();
        if (italic_key >= 0) {
            close_tag_list.Add((italic_key+1)*100+2, "</I>");
            if ( ! force_close ) {
                if (! italic_info.ContainsKey( index ) || italic_info[index]) {
                    close_tag_list.Add((italic_key+1)*10+5, "<I>");
                }
            }
        }
        if (fontsize_key >= 0) {
            close_tag_list.Add((fontsize_key+1)*100+1, "</size>");
            if ( ! fontsize_info.ContainsKey( index ) && ! force_close) {
                close_tag_list.Add((fontsize_key+1)*10+6, "<size=" + fontsize_info[fontsize_key].ToString() + ">");
            }
        }
        if ( color_key >= 0 ) {
            close_tag_list.Add((color_key+1)*100+0, "</color>");
            if ( ! color_info.ContainsKey( index ) && ! force_close) {
                Color color = color_info[color_key];
                // Each channel is scaled from 0 to 1 to 0 to 255 and written as two hex digits in
                // RGBA order; for example, r = 0.5 gives 127, written as 7f.
                close_tag_list.Add((color_key+1)*10+7, "<color=#"
                    + ((int)(255.0f*color.r)).ToString("x2")
                    + ((int)(255.0f*color.g)).ToString("x2")
                    + ((int)(255.0f*color.b)).ToString("x2")
                    + ((int)(255.0f*color.a)).ToString("x2")
                    + ">");
            }
        }

        int max_index = 0;

        foreach( var pair in close_tag_list )
        {
            if ( pair.Key > max_index ) {
                max_index = pair.Key;
            }
        }
        for ( int i=0 ; i<=max_index ; i++ ) {

            foreach( var pair in close_tag_list )
            {
                if (pair.Key == i ) {
                    tag_list[index] += pair.Value;
                }
            }
        }

    }

    /// <summary>
    /// Adds a tag string only at positions where some attribute changes: first the open tags are
    /// closed or reopened, then the new color, size and italic state are emitted.
    /// </summary>
    void AddTag( int index , ref Dictionary<int,string> tag_list)
    {
        if ( ! italic_info.ContainsKey( index ) &&
             ! fontsize_info.ContainsKey( index ) &&
             ! color_info.ContainsKey( index ) ) {
            return;
        }
        tag_list[index] = "";

        AddCloseTag( index  , ref tag_list);
        if (color_info.ContainsKey(index)) {
            Color color;
            color = color_info[index];
            tag_list[index] +=
                "<color=#"
                + ((int)(255 * color.r)).ToString("x2")
                + ((int)(255 * color.g)).ToString("x2")
                + ((int)(255 * color.b)).ToString("x2")
                + ((int)(255 * color.a)).ToString("x2")
                + ">";
        }
        if ( fontsize_info.ContainsKey(index) ) {
            tag_list[index] += "<size=" + fontsize_info[index].ToString("") + ">";
        }
        if (italic_info.ContainsKey(index)) {
            if ( italic_info[index] ) {
                tag_list[index] += "<I>";
            } else {
                tag_list[index] += "</I>";
            }
        }
    }

    /// <summary>
    /// Rebuilds the displayed string from original_message, so it can be called repeatedly after
    /// appends without piling up tags.
    /// </summary>
    public void GenerateNewText()
    {
        timer_delay_data.Clear();
        string msg = original_message;

        Dictionary<int, string> tag_list = new Dictionary<int, string>();

        // <I>,<size>,<color>が付いている箇所を探して、付与用の<tag>を tag_list に登録
        for ( int i = 0; i < original_message.Length ; i++ ) {
            AddTag(i , ref tag_list);
        }
        // Closes whatever is still open at the end of the message, so the string passed to
        // TextMesh Pro ends with no tags left open.
        AddCloseTag( original_message.Length, ref tag_list, true );

        // 出力順序に合わせて<tag>を直列化する
        Dictionary<int, string> ordered_tag_list = new Dictionary<int, string>();
        int tag_num = 0;
        int max_index = 0;
        foreach( var pair in tag_list )
        {
            if ( max_index < pair.Key ) {
                max_index = pair.Key;
            }
        }

        for ( int i=0 ; i<=max_index ; i++ ) {
            foreach( var pair in tag_list )
            {
                if ( pair.Key == i ) {
                    ordered_tag_list.Add( pair.Key, pair.Value );
                }
            }
        }
        foreach( var pair in ordered_tag_list )
        {
            // Every earlier insertion shifts later positions by its length; for tags at 2 ("<I>")
            // and 5 ("</I>"), the second is inserted at 5 + 3 = 8.
            msg = msg.Insert( pair.Key + tag_num , pair.Value);
            tag_num += pair.Value.Length;
        }

        inserted_linebreak_info.Clear();
        msg = GetComponent<HyphenationJpnTMPro>().GetFormatedText(msg, ref inserted_linebreak_info);

        foreach( var pair in timer_delay_data_ext )
        {
            int new_index = pair.Key;
            int msg_index = pair.Key;
            // Moves each pause past the line breaks inserted before it. A pause at 10 with one
            // break recorded at 4 with value 1 lands on 11, and pauses that map to the same index
            // are summed.
            foreach( var linebreak_info in inserted_linebreak_info )
            {
                if (linebreak_info.Key < msg_index) {
                    new_index += linebreak_info.Value;
                }
            }
            if(timer_delay_data.ContainsKey(new_index)){
                timer_delay_data[new_index] += pair.Value;
            }else{
                timer_delay_data.Add( new_index , pair.Value );
            }
        }

        // どうやらe1x1を置換した文字列とわたすと
        // e1x1文字目で文字が消えるバグがあるようだ
        if ( msg == "" ) {
            msg = " ";
        }

        // Setting a single space and forcing a rebuild before the real text makes TextMesh Pro
        // regenerate the mesh from scratch.
        GetComponent<TextMeshProUGUI>().text = " ";
        GetComponent<TextMeshProUGUI>().ForceMeshUpdate();
        GetComponent<TextMeshProUGUI>().text = msg;

        GetComponent<TextMeshProUGUI>().ForceMeshUpdate();
    }

    /// <summary>
    /// Records a pause at the current plain-text length, ignoring center-align tags, so the pause
    /// takes effect before the next character added. Repeated calls at one position add up, and no
    /// pause is recorded in wait-free mode.
    /// </summary>
    public void AddDelay( float delay )
    {
        int char_count = original_message.Replace("<align=\"center\">", "").Replace("</align>", "").Length;
        if ( nowait_flag_ ) {
            return;
        }

        if (timer_delay_data_ext.ContainsKey( char_count )) {
            timer_delay_data_ext[char_count] += delay;
        } else {
            timer_delay_data_ext[char_count] = delay;
        }
    }

    /// <summary>
    /// Marks a color change at the position where the next appended text starts; a later call at
    /// the same position replaces the earlier one. The italic and size setters below work the same
    /// way.
    /// </summary>
    public void SetColorInfo( Color color )
    {
        if (color_info.ContainsKey(original_message.Length)) {
            color_info[original_message.Length] = color;
        } else {
            color_info[original_message.Length] = color;
        }
    }

    public void SetItalicInfo( bool is_on )
    {
        if (italic_info.ContainsKey(original_message.Length)) {
            italic_info[original_message.Length] = is_on;
        } else {
            italic_info[original_message.Length] = is_on;
        }
    }

    public void SetSizeInfo( int size )
    {
        if (fontsize_info.ContainsKey( original_message.Length )) {
            fontsize_info[original_message.Length] = size;
        } else {
            fontsize_info[original_message.Length] = size;
        }
    }

    public void BeforeAddText()
    {
        this.timer = Mathf.Min(this.timer, GetMaxTime());
    }

    public void SetTimerEnd()
    {
        timer = GetMaxTime();
    }

    /// <summary>
    /// Runs any pending regeneration immediately instead of waiting out the frame delay, then jumps
    /// the timer to the end so all text shows at once.
    /// </summary>
    public void SetTimerEndForceSkip()
    {
        GenerateNewText();
        need_update = false;
        OnSetText();
        need_clear = false;

        timer = GetMaxTime();
    }

    /// <summary>
    /// Total reveal time is put_interval × (character count + 5) plus the pauses that fall inside
    /// the current text. For example, 20 characters at 0.031 seconds with no pauses take 0.031 × 25
    /// = 0.775 seconds.
    /// </summary>
    public float GetMaxTime()
    {
        float delay = 0;
        foreach( var pair in timer_delay_data )
        {
            if ( pair.Key < GetComponent<TextMeshProUGUI>().text.Length ) {
                delay += pair.Value;
            }
        }

        return put_interval * ( _textInfo.characterCount + FADE_TEXT_NUM ) + delay;
    }

    // すべての文字の表示が終了し、タイマー演出の終了を否か
	public bool IsTextPutEnd() {
        if ( timer >= ( GetMaxTime() - 0.00001f ) && !need_update && !need_clear ) return true;
		return false;
	}

    /// <summary>
    /// The alpha of glyph i is (timer − pauses up to i − put_interval × i) / (put_interval × 5),
    /// clamped to 0 to 1. With an interval of 0.031, i = 2 and a timer of 0.1, this gives (0.1 −
    /// 0.062) / 0.155 ≈ 0.245, which is alpha 62.
    /// </summary>
    void AnimateVertexColors()
    {
        _textInfo   = _textMesh.textInfo;
        _characterInfo = _textInfo.characterInfo;

        int char_count = _textInfo.characterCount;

        Color32[] vertexColors;
        float total_delay_time = 0;
        int linebreak_num = 0;

        for (int i = 0; i < char_count; i++)
        {
            int vertexIndex  = _characterInfo[i].vertexIndex;
            int materialReferenceIndex = _characterInfo[i].materialReferenceIndex;

            if ( _textInfo.meshInfo.Length <= materialReferenceIndex ) {
                continue;
            }
            vertexColors = _textInfo.meshInfo[materialReferenceIndex].colors32;
            if ( vertexColors == null ) {
                // Stops processing the remaining glyphs if a mesh has no color array yet, for
                // example before the first mesh build.
                return;
            }

            if( vertexColors.Length <= vertexIndex ) {
                continue;
            }

            Color32 color0 = vertexColors[vertexIndex];

            if ( inserted_linebreak_info.ContainsKey(i) ) {
                linebreak_num++;
            }

            if ( timer_delay_data.ContainsKey(i) ){
                total_delay_time += timer_delay_data[i];
            }

            // Spaces, newlines and ideographic spaces have no visible quad, so their vertices are
            // left untouched.
            if ( _characterInfo[i].character != ' ' && _characterInfo[i].character != '\n' && _characterInfo[i].character != '\u3000' )
            {
                // 5文字程度の猶予
                float a = ((timer - total_delay_time - put_interval * i) / put_interval / FADE_TEXT_NUM);
                if (a >= 1.0f) {
                    color0.a = 255;
                } else if (a > 0.0f) {
                    color0.a = (byte) (255 * a);
                } else {
                    color0.a = 0;
                }

                // Labels are registered by position in the text before line breaks were inserted,
                // so the count of inserted breaks seen so far is subtracted from i.
                if ( ruby_position_callback.ContainsKey( i - linebreak_num ) ) {
                    Vector3[] vertices = _textInfo.meshInfo[materialReferenceIndex].vertices;
                    float offsety_rate = SingletonMonoBehaviour<LanguageDataManager>.Instance.GetRubyYOffset();
                    float offsety_size = GetComponent<TextMeshProUGUI>().fontSize * offsety_rate;

                    // TextMesh Pro orders quad vertices bottom-left, top-left, top-right,
                    // bottom-right, so this point is the middle of the glyph's bottom edge. Vertex
                    // 3's x minus vertex 0's x gives the glyph width.
                    Vector3 pos = (vertices[vertexIndex] + vertices[vertexIndex+3]) / 2.0f;
                    pos.y = _characterInfo[i].baseLine + offsety_size;
                    ruby_position_callback[i-linebreak_num].Invoke(pos, color0, vertices[vertexIndex+3].x-vertices[vertexIndex].x);
                }

                vertexColors[vertexIndex + 0] = color0;
                vertexColors[vertexIndex + 1] = color0;
                vertexColors[vertexIndex + 2] = color0;
                vertexColors[vertexIndex + 3] = color0;
            }
        }

        _textMesh.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
    }

    /// <summary>
    /// Approximate count of characters whose reveal has started, for example 0.1 / 0.031 → 3;
    /// pauses are not subtracted.
    /// </summary>
    public int get_text_putted()
    {
        return (int)(timer / put_interval);
    }
}
