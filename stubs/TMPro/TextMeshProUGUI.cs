// Stand-in for the TextMesh Pro plug-in (TMPro): UI text state; textInfo.characterCount counts the text without rich-text tags.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions { TopLeft = 257, Bottom = 1026 }

	public class TMP_TextInfo
	{
		public int characterCount;
		internal string laidOut;
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		static readonly Regex Tags = new Regex("<[^>]*>");
		string _text = "";
		readonly TMP_TextInfo _textInfo = new TMP_TextInfo();
		public float fontSize { get; set; } = 36f;
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
		public int maxVisibleCharacters { get; set; } = 99999;
		public float alpha { get { return color.a; } set { var c = color; c.a = value; color = c; } }
		public string text { get { return _text; } set { _text = value ?? ""; } }

		/// <summary>Lays the text out when it changed: a sprite tag counts as one character, other tags as none.</summary>
		public TMP_TextInfo textInfo
		{
			get
			{
				if (_textInfo.laidOut != _text)
				{
					_textInfo.laidOut = _text;
					_textInfo.characterCount = Tags.Replace(Regex.Replace(_text, "<sprite[^>]*>", "\u25A1"), "").Length;
				}
				return _textInfo;
			}
		}
	}

	public class TextMeshProUGUI : TMP_Text { }
}
