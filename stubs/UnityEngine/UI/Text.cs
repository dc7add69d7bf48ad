// Stand-in for Unity's UnityEngine.UI.Text and the text layout enums (not Unity's code). Sizes are estimated from
// the characters: a glyph is about half the font size wide, a line 1.15 font sizes high; wrapping follows the rect.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public enum FontStyle
	{
		Normal,
		Bold,
		Italic,
		BoldAndItalic
	}

	public enum HorizontalWrapMode
	{
		Wrap,
		Overflow
	}

	public enum VerticalWrapMode
	{
		Truncate,
		Overflow
	}
}

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic, ILayoutElement
	{
		private static readonly Regex s_tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);
		private const float GlyphWidth = 0.5f;
		private const float LineHeight = 1.15f;

		private string _text = string.Empty;
		private Font _font;
		private int _fontSize = 14;

		public virtual string text
		{
			get { return _text; }
			set
			{
				// A null value is stored as empty, as in Unity, but nothing is marked dirty here.
				// Unity's setter schedules a vertex and layout rebuild.
				string v = value ?? string.Empty;
				_text = v;
			}
		}

		// A scene's Text always names a font; a blank one stands in for it.
		public Font font
		{
			get
			{
				if (_font == null)
				{
					_font = (Font)Assets.Blank(typeof(Font), "Arial");
				}
				return _font;
			}
			set { _font = value; }
		}

		public int fontSize
		{
			get { return _fontSize; }
			set { _fontSize = value; }
		}

		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool alignByGeometry { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;
		public HorizontalWrapMode horizontalOverflow { get; set; }
		public VerticalWrapMode verticalOverflow { get; set; }
		/// <summary>
		/// This stub always gives 1, unlike Unity, which derives it from the canvas scale factor
		/// and the font.
		/// </summary>
		public float pixelsPerUnit { get { return 1f; } }

		/// <summary>
		/// This stub always gives null, whereas Unity returns the font material's texture.
		/// </summary>
		public override Texture mainTexture { get { return null; } }

		private string PlainText
		{
			get { return supportRichText ? s_tags.Replace(_text, string.Empty) : _text; }
		}

		// Lines as laid out at the given font size; width <= 0 means no wrapping.
		private List<string> Lines(int size, float width)
		{
			List<string> lines = new List<string>();
			float glyph = size * GlyphWidth;
			foreach (string paragraph in PlainText.Replace("\r", string.Empty).Split('\n'))
			{
				if (width <= 0f || paragraph.Length * glyph <= width)
				{
					lines.Add(paragraph);
					continue;
				}
				int perLine = Math.Max(1, (int)(width / glyph));
				StringBuilder line = new StringBuilder();
				foreach (string word in paragraph.Split(' '))
				{
					string w = word;
					if (line.Length > 0 && line.Length + 1 + w.Length > perLine)
					{
						lines.Add(line.ToString());
						line.Clear();
					}
					while (w.Length > perLine)
					{
						if (line.Length > 0)
						{
							lines.Add(line.ToString());
							line.Clear();
						}
						lines.Add(w.Substring(0, perLine));
						w = w.Substring(perLine);
					}
					if (line.Length > 0)
					{
						line.Append(' ');
					}
					line.Append(w);
				}
				lines.Add(line.ToString());
			}
			return lines;
		}

		private float WidthOf(List<string> lines, int size)
		{
			int longest = 0;
			foreach (string l in lines)
			{
				longest = Math.Max(longest, l.Length);
			}
			return longest * size * GlyphWidth;
		}

		private float HeightOf(List<string> lines, int size)
		{
			return lines.Count == 0 ? 0f : size * LineHeight * (1f + (lines.Count - 1) * lineSpacing);
		}

		private float WrapWidth
		{
			get
			{
				RectTransform rt = rectTransform;
				return horizontalOverflow == HorizontalWrapMode.Wrap && rt != null ? rt.rect.width : 0f;
			}
		}

		public virtual float preferredWidth
		{
			get { return WidthOf(Lines(_fontSize, 0f), _fontSize); }
		}

		public virtual float preferredHeight
		{
			get { return HeightOf(Lines(_fontSize, WrapWidth), _fontSize); }
		}

		public virtual float minWidth { get { return 0f; } }
		public virtual float minHeight { get { return 0f; } }
		public virtual float flexibleWidth { get { return -1f; } }
		public virtual float flexibleHeight { get { return -1f; } }
		public virtual int layoutPriority { get { return 0; } }

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public override void SetNativeSize()
		{
			RectTransform rt = rectTransform;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(preferredWidth, preferredHeight);
		}

		/// <summary>
		/// This stub has an empty body, unlike Unity, which rebuilds the text mesh when the font
		/// atlas changes.
		/// </summary>
		public void FontTextureChanged()
		{
		}
	}
}
