// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text, VertexHelper): state only, nothing is drawn.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// VertexHelper can only be cleared, and OnPopulateMesh only clears it, unlike Unity, where
	/// Graphic fills a quad for its rect.
	/// </summary>
	public class VertexHelper
	{
		readonly List<Vector3> _positions = new List<Vector3>();
		public void Clear() { _positions.Clear(); }
	}

	public abstract class Graphic : UIBehaviour
	{
		Color _color = Color.white;
		public virtual Color color { get { return _color; } set { _color = value; } }
		public virtual Material material { get; set; }
		public bool raycastTarget { get; set; } = true;
		/// <summary>The renderer's tint that CrossFadeColor fades (apart from color, as in the engine).</summary>
		internal Color crossFadeTint = Color.white;
		CrossFade _crossFade;

		/// <summary>
		/// ignoreTimeScale is ignored here, unlike Unity.
		/// </summary>
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			if (!useAlpha) targetColor.a = crossFadeTint.a;
			_crossFade?.Kill();
			_crossFade = new CrossFade(this, duration, targetColor);
		}

		sealed class CrossFade : TweenBase
		{
			internal CrossFade(Graphic g, float d, Color to)
			{
				Color from = g.crossFadeTint;
				target = g;
				duration = d;
				easeFn = f => f;
				capture = () => from = g.crossFadeTint;
				apply = f => g.crossFadeTint = Color.Lerp(from, to, f);
				Register();
			}
		}

		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		Sprite _overrideSprite;
		float _fillAmount = 1f;
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get { return _overrideSprite != null ? _overrideSprite : sprite; } set { _overrideSprite = value; } }
		public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
	}
}
