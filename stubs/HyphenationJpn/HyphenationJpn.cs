// Stand-in for the outside Japanese line-breaking components HyphenationJpn (for UI Text) and
// HyphenationJpnTMPro (for TextMeshProUGUI): a small working replacement written from the callers.
//
// GetFormatedText inserts a newline wherever the next character would run past the text width of
// the Text / TextMeshProUGUI on the same object. Width is the RectTransform's rect width; each
// character advances fontSize, ASCII characters half of it (no font metrics, <size> ignored).
// Rich-text tags (<...>) take no width and are kept; newlines already in the text are kept and
// start a new line. Rules kept:
//  - no line starts with closing punctuation, small kana, the long vowel mark, ASCII .,!?) or a
//    space: such characters hang on the end of the line and the break moves past them;
//  - no line ends with an opening bracket: the bracket moves to the next line;
//  - a run of ASCII letters and digits is not split unless it is longer than a line.
// Each inserted newline is recorded in `inserted`: key = index, counted in characters of the text
// with the tags left out, of the character the newline was put before; value = characters inserted
// (1). A width or font size of 0 or less inserts nothing.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HyphenationJpn : MonoBehaviour
{
	public string GetFormatedText(string msg, ref Dictionary<int, int> inserted)
	{
		Text text = GetComponent<Text>();
		return JpnLineBreaker.Format(msg, GetComponent<RectTransform>().rect.width, text != null ? text.fontSize : 0f, inserted);
	}
}

public class HyphenationJpnTMPro : MonoBehaviour
{
	public string GetFormatedText(string msg, ref Dictionary<int, int> inserted)
	{
		TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
		return JpnLineBreaker.Format(msg, GetComponent<RectTransform>().rect.width, text != null ? text.fontSize : 0f, inserted);
	}
}

internal static class JpnLineBreaker
{
	const string NotAtLineStart = "、。，．・：；？！゛゜ヽヾゝゞ々ー）］｝〕〉》」』】〙〗〟’”｠»"
		+ "ぁぃぅぇぉっゃゅょゎゕゖァィゥェォッャュョヮヵヶ…‥"
		+ ".,!?:;)]}' ";
	const string NotAtLineEnd = "（［｛〔〈《「『【〘〖〝‘“｟«([{";

	internal static string Format(string msg, float width, float fontSize, Dictionary<int, int> inserted)
	{
		if (string.IsNullOrEmpty(msg) || width <= 0f || fontSize <= 0f) {
			return msg;
		}

		// Visible characters: their place in msg (tags skipped).
		var pos = new List<int>();
		for (int i = 0; i < msg.Length; i++) {
			if (msg[i] == '<') {
				int close = msg.IndexOf('>', i);
				int nextOpen = msg.IndexOf('<', i + 1);
				int nextLine = msg.IndexOf('\n', i);
				if (close > i && (nextOpen < 0 || close < nextOpen) && (nextLine < 0 || close < nextLine)) {
					i = close;
					continue;
				}
			}
			pos.Add(i);
		}

		var breaks = new List<int>();
		int lineStart = 0;
		float lineWidth = 0f;
		for (int v = 0; v < pos.Count; v++) {
			char c = msg[pos[v]];
			if (c == '\n') {
				lineStart = v + 1;
				lineWidth = 0f;
				continue;
			}
			float w = Advance(c, fontSize);
			if (lineWidth + w <= width || v == lineStart || NotAtLineStart.IndexOf(c) >= 0) {
				lineWidth += w;
				continue;
			}
			int b = v;
			// Keep ASCII words whole and opening brackets with what follows them.
			while (b > lineStart + 1 && IsWordChar(msg[pos[b - 1]]) && IsWordChar(msg[pos[b]])) {
				b--;
			}
			if (b == lineStart + 1 && IsWordChar(msg[pos[b - 1]]) && IsWordChar(msg[pos[b]])) {
				b = v;
			}
			while (b > lineStart + 1 && NotAtLineEnd.IndexOf(msg[pos[b - 1]]) >= 0) {
				b--;
			}
			breaks.Add(b);
			lineStart = b;
			lineWidth = 0f;
			for (int k = b; k <= v; k++) {
				lineWidth += Advance(msg[pos[k]], fontSize);
			}
		}

		if (breaks.Count == 0) {
			return msg;
		}
		var sb = new StringBuilder(msg.Length + breaks.Count);
		int from = 0;
		foreach (int b in breaks) {
			sb.Append(msg, from, pos[b] - from);
			sb.Append('\n');
			from = pos[b];
			if (inserted.ContainsKey(b)) {
				inserted[b] += 1;
			} else {
				inserted.Add(b, 1);
			}
		}
		sb.Append(msg, from, msg.Length - from);
		return sb.ToString();
	}

	static float Advance(char c, float fontSize)
	{
		return c < 0x80 ? fontSize / 2f : fontSize;
	}

	static bool IsWordChar(char c)
	{
		return c < 0x80 && char.IsLetterOrDigit(c);
	}
}
