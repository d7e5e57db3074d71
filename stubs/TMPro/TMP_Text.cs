// Stand-in for TMPro.TMP_Text, TextMeshProUGUI and TMP_SubMeshUI (TextMesh Pro): keeps the text and its
// settings and builds textInfo from the text (rich-text tags removed; a plain left-to-right layout from the
// rect's top-left, half an em per narrow character, one em per wide one; vertex colours from the text colour
// and <color> tags). The build runs on ForceMeshUpdate, or when textInfo is read after a change, and then
// calls the dirty-vertices callbacks. Draws nothing.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : Graphic
	{
		static TMP_FontAsset s_DefaultFontAsset;

		string m_text = "";
		TMP_FontAsset m_fontAsset;
		Material m_sharedMaterial;
		float m_fontSize = 36f;
		float m_characterSpacing;
		float m_lineSpacing;
		bool m_havePropertiesChanged = true;
		TMP_TextInfo m_textInfo;
		readonly List<UnityAction> m_OnDirtyVertsCallbacks = new List<UnityAction>();

		public virtual string text
		{
			get { return m_text; }
			set
			{
				if (value == null) value = "";
				if (m_text == value) return;
				m_text = value;
				m_havePropertiesChanged = true;
			}
		}

		public void SetText(string sourceText)
		{
			text = sourceText;
		}

		/// <summary>The font asset; the default font when none is set.</summary>
		public TMP_FontAsset font
		{
			get
			{
				if (m_fontAsset != null) return m_fontAsset;
				if (s_DefaultFontAsset == null) s_DefaultFontAsset = new TMP_FontAsset { name = "LiberationSans SDF" };
				return s_DefaultFontAsset;
			}
			set
			{
				if (ReferenceEquals(m_fontAsset, value)) return;
				m_fontAsset = value;
				m_sharedMaterial = null;
				m_havePropertiesChanged = true;
			}
		}

		/// <summary>The material set, or the font's own material.</summary>
		public Material fontSharedMaterial
		{
			get { return m_sharedMaterial != null ? m_sharedMaterial : font.material; }
			set { m_sharedMaterial = value; }
		}

		public override Color color
		{
			get { return base.color; }
			set
			{
				if (base.color == value) return;
				base.color = value;
				m_havePropertiesChanged = true;
			}
		}

		public float fontSize
		{
			get { return m_fontSize; }
			set
			{
				if (m_fontSize == value) return;
				m_fontSize = value;
				m_havePropertiesChanged = true;
			}
		}

		public float fontSizeMax { get; set; } = 72f;
		public bool enableAutoSizing { get; set; }
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
		public bool enableWordWrapping { get; set; } = true;

		public float characterSpacing
		{
			get { return m_characterSpacing; }
			set
			{
				if (m_characterSpacing == value) return;
				m_characterSpacing = value;
				m_havePropertiesChanged = true;
			}
		}

		public float lineSpacing
		{
			get { return m_lineSpacing; }
			set
			{
				if (m_lineSpacing == value) return;
				m_lineSpacing = value;
				m_havePropertiesChanged = true;
			}
		}

		/// <summary>The last build, built afresh first when the text or its settings changed since.</summary>
		public TMP_TextInfo textInfo
		{
			get
			{
				if (m_havePropertiesChanged || m_textInfo == null || m_textInfo.textComponent != this) BuildMesh();
				return m_textInfo;
			}
		}

		public void ForceMeshUpdate()
		{
			BuildMesh();
		}

		/// <summary>Nothing is drawn: the changed vertex data stays in textInfo.</summary>
		public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
		{
		}

		public void RegisterDirtyVerticesCallback(UnityAction action)
		{
			if (action != null) m_OnDirtyVertsCallbacks.Add(action);
		}

		void BuildMesh()
		{
			m_havePropertiesChanged = false;
			m_textInfo = Layout();
			foreach (UnityAction callback in m_OnDirtyVertsCallbacks.ToArray()) callback();
		}

		TMP_TextInfo Layout()
		{
			var chars = new List<TMP_CharacterInfo>();
			var vertices = new List<Vector3>();
			var colors = new List<Color32>();
			Color32 fontColor = color;
			var colorStack = new List<Color32> { fontColor };
			var sizeStack = new List<float> { m_fontSize };

			Rect rect = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
			float lineHeight = m_fontSize * (1f + m_lineSpacing * 0.01f);
			float x = rect.x;
			float baseLine = rect.y + rect.height - m_fontSize * 0.8f;

			string s = m_text;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '<')
				{
					int close = s.IndexOf('>', i + 1);
					if (close > i)
					{
						string tag = s.Substring(i + 1, close - i - 1);
						bool lineBreak;
						if (ApplyTag(tag, colorStack, sizeStack, fontColor, out lineBreak))
						{
							i = close;
							if (!lineBreak) continue;
							c = '\n';
						}
					}
				}

				float size = sizeStack[sizeStack.Count - 1];
				float width = c == '\n' ? 0f : size * (IsWide(c) ? 1f : 0.5f);
				Color32 vertexColor = colorStack[colorStack.Count - 1];
				if (fontColor.a < vertexColor.a) vertexColor.a = fontColor.a;

				chars.Add(new TMP_CharacterInfo { character = c, vertexIndex = vertices.Count, materialReferenceIndex = 0, baseLine = baseLine });
				float bottom = baseLine - size * 0.2f, top = baseLine + size * 0.8f;
				vertices.Add(new Vector3(x, bottom, 0f));
				vertices.Add(new Vector3(x, top, 0f));
				vertices.Add(new Vector3(x + width, top, 0f));
				vertices.Add(new Vector3(x + width, bottom, 0f));
				for (int k = 0; k < 4; k++) colors.Add(vertexColor);

				if (c == '\n')
				{
					x = rect.x;
					baseLine -= lineHeight;
				}
				else
				{
					x += width + m_characterSpacing * size * 0.01f;
				}
			}

			var info = new TMP_TextInfo();
			info.textComponent = this;
			info.characterCount = chars.Count;
			info.characterInfo = chars.ToArray();
			info.meshInfo = new TMP_MeshInfo[] { new TMP_MeshInfo { vertices = vertices.ToArray(), colors32 = colors.ToArray() } };
			return info;
		}

		static bool IsWide(char c)
		{
			return c >= '\u1100';
		}

		/// <summary>Applies a rich-text tag (its text between the angle brackets); false when it is not one, so
		/// it is shown as written. lineBreak is set for a &lt;br&gt;, which stands for a new line.</summary>
		static bool ApplyTag(string tag, List<Color32> colorStack, List<float> sizeStack, Color32 fontColor, out bool lineBreak)
		{
			lineBreak = false;
			string t = tag.Trim();
			bool closing = t.StartsWith("/");
			if (closing) t = t.Substring(1);
			string name = t, value = null;
			int eq = t.IndexOf('=');
			if (eq >= 0)
			{
				name = t.Substring(0, eq);
				value = t.Substring(eq + 1).Trim().Trim('"', '\'');
			}
			name = name.Trim().ToLowerInvariant();

			if (name.StartsWith("#") && !closing)
			{
				Color32 hex;
				if (!ParseColor(name, fontColor, out hex)) return false;
				colorStack.Add(hex);
				return true;
			}
			switch (name)
			{
				case "color":
					if (closing)
					{
						if (colorStack.Count > 1) colorStack.RemoveAt(colorStack.Count - 1);
						return true;
					}
					Color32 parsed;
					if (value == null || !ParseColor(value.ToLowerInvariant(), fontColor, out parsed)) return false;
					colorStack.Add(parsed);
					return true;
				case "size":
					if (closing)
					{
						if (sizeStack.Count > 1) sizeStack.RemoveAt(sizeStack.Count - 1);
						return true;
					}
					float size;
					if (value == null || !ParseSize(value, sizeStack[0], out size)) return false;
					sizeStack.Add(size);
					return true;
				case "br":
					lineBreak = !closing;
					return true;
				case "b": case "i": case "u": case "s": case "align": case "font": case "material": case "alpha":
				case "mark": case "sup": case "sub": case "line-height": case "cspace": case "voffset": case "pos":
				case "space": case "indent": case "nobr": case "style": case "link": case "lowercase": case "uppercase":
				case "smallcaps": case "margin": case "mspace": case "width": case "rotate": case "gradient": case "sprite":
					return true;
				default:
					return false;
			}
		}

		static bool ParseColor(string value, Color32 fontColor, out Color32 result)
		{
			result = fontColor;
			switch (value)
			{
				case "white": result = new Color32(255, 255, 255, 255); return true;
				case "black": result = new Color32(0, 0, 0, 255); return true;
				case "red": result = new Color32(255, 0, 0, 255); return true;
				case "green": result = new Color32(0, 255, 0, 255); return true;
				case "blue": result = new Color32(0, 0, 255, 255); return true;
				case "yellow": result = new Color32(255, 255, 0, 255); return true;
				case "orange": result = new Color32(255, 128, 0, 255); return true;
				case "purple": result = new Color32(160, 32, 240, 255); return true;
			}
			if (!value.StartsWith("#")) return false;
			string hex = value.Substring(1);
			if (hex.Length == 3 || hex.Length == 4)
			{
				string longHex = "";
				foreach (char h in hex) longHex += new string(h, 2);
				hex = longHex;
			}
			if (hex.Length != 6 && hex.Length != 8) return false;
			byte[] channels = { 0, 0, 0, 255 };
			for (int k = 0; k < hex.Length / 2; k++)
			{
				if (!byte.TryParse(hex.Substring(k * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out channels[k])) return false;
			}
			result = new Color32(channels[0], channels[1], channels[2], channels[3]);
			return true;
		}

		/// <summary>A size in points, a percentage of the text's size, or a change of it (+n / -n).</summary>
		static bool ParseSize(string value, float baseSize, out float size)
		{
			size = baseSize;
			bool percent = value.EndsWith("%");
			string number = percent ? value.Substring(0, value.Length - 1) : value;
			bool relative = !percent && (number.StartsWith("+") || number.StartsWith("-"));
			float n;
			if (!float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out n)) return false;
			size = percent ? baseSize * n / 100f : relative ? baseSize + n : n;
			return true;
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TMP_SubMeshUI : Graphic
	{
	}
}
