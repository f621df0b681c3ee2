// Stand-in for Unity's UnityEngine.UI controls and layout (Toggle, InputField, CanvasScaler, HorizontalLayoutGroup): state only.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : UIBehaviour
	{
		public bool isOn { get; set; } = true;
	}

	public class InputField : UIBehaviour
	{
		string _text = "";
		Graphic _placeholder;
		public int characterLimit { get; set; }
		public string text
		{
			get { return _text; }
			set { _text = value ?? ""; if (characterLimit > 0 && _text.Length > characterLimit) _text = _text.Substring(0, characterLimit); }
		}
		/// <summary>The hint shown while empty: a Text child, as the engine's default input field has.</summary>
		public Graphic placeholder
		{
			get
			{
				if (_placeholder == null)
				{
					var go = new GameObject("Placeholder");
					go.transform.SetParent(transform, false);
					_placeholder = go.AddComponent<Text>();
				}
				return _placeholder;
			}
			set { _placeholder = value; }
		}
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
		public float matchWidthOrHeight { get; set; }
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public TextAnchor childAlignment { get; set; }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
