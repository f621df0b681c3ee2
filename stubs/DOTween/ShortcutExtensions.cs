// Stand-in for DOTween's shortcut extensions (DO* on Transform, RectTransform, UI graphics, SpriteRenderer, CanvasGroup).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static readonly System.Random rng = new System.Random();

		static Tweener To(object target, float d, Action capture, Action<float> apply) { return new Tweener(target, d, capture, apply); }
		static Vector3 L(Vector3 a, Vector3 b, float f) { return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f); }
		static float L(float a, float b, float f) { return a + (b - a) * f; }
		static Color L(Color a, Color b, float f) { return new Color(L(a.r, b.r, f), L(a.g, b.g, f), L(a.b, b.b, f), L(a.a, b.a, f)); }
		static Color Alpha(Color c, float a) { c.a = a; return c; }
		static Vector3 RandomDir() { return new Vector3((float)rng.NextDouble() * 2 - 1, (float)rng.NextDouble() * 2 - 1, (float)rng.NextDouble() * 2 - 1); }
		static float Shortest(float from, float to) { float d = (to - from) % 360f; if (d > 180f) d -= 360f; if (d < -180f) d += 360f; return d; }

		// Transform
		public static Tweener DOScale(this Transform t, Vector3 end, float d) { var s = Vector3.zero; return To(t, d, () => s = t.localScale, f => t.localScale = L(s, end, f)); }
		public static Tweener DOScale(this Transform t, float end, float d) { return t.DOScale(new Vector3(end, end, end), d); }
		public static Tweener DOMove(this Transform t, Vector3 end, float d) { var s = Vector3.zero; return To(t, d, () => s = t.position, f => t.position = L(s, end, f)); }
		public static Tweener DOMoveX(this Transform t, float end, float d) { float s = 0; return To(t, d, () => s = t.position.x, f => { var p = t.position; p.x = L(s, end, f); t.position = p; }); }
		public static Tweener DOMoveY(this Transform t, float end, float d) { float s = 0; return To(t, d, () => s = t.position.y, f => { var p = t.position; p.y = L(s, end, f); t.position = p; }); }
		public static Tweener DOLocalMove(this Transform t, Vector3 end, float d) { var s = Vector3.zero; return To(t, d, () => s = t.localPosition, f => t.localPosition = L(s, end, f)); }
		public static Tweener DOLocalMoveX(this Transform t, float end, float d) { float s = 0; return To(t, d, () => s = t.localPosition.x, f => { var p = t.localPosition; p.x = L(s, end, f); t.localPosition = p; }); }
		public static Tweener DOLocalMoveY(this Transform t, float end, float d) { float s = 0; return To(t, d, () => s = t.localPosition.y, f => { var p = t.localPosition; p.y = L(s, end, f); t.localPosition = p; }); }
		public static Tweener DOBlendableMoveBy(this Transform t, Vector3 by, float d) { float prev = 0; return To(t, d, null, f => { t.position += by * (f - prev); prev = f; }); }

		public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
		{
			var s = Vector3.zero; var q = Quaternion.identity; var delta = Vector3.zero;
			if (mode == RotateMode.LocalAxisAdd) return To(t, d, () => q = t.rotation, f => t.rotation = q * Quaternion.Euler(end * f));
			return To(t, d, () => { s = t.eulerAngles; delta = new Vector3(Shortest(s.x, end.x), Shortest(s.y, end.y), Shortest(s.z, end.z)); }, f => t.eulerAngles = s + delta * f);
		}

		public static Tweener DOLocalRotate(this Transform t, Vector3 end, float d)
		{
			var s = Vector3.zero; var delta = Vector3.zero;
			return To(t, d, () => { s = t.localEulerAngles; delta = new Vector3(Shortest(s.x, end.x), Shortest(s.y, end.y), Shortest(s.z, end.z)); }, f => t.localEulerAngles = s + delta * f);
		}

		/// <summary>Random offsets, a new one vibrato times over the run, shrinking when fadeOut; ends back at the start.</summary>
		static Tweener Shake(Transform t, float d, float strength, int vibrato, bool fadeOut, bool rotation)
		{
			var s = Vector3.zero; int step = -1; var off = Vector3.zero;
			var tw = To(t, d, () => s = rotation ? t.localEulerAngles : t.localPosition, f =>
			{
				int k = (int)(f * Math.Max(1, vibrato));
				if (k != step) { step = k; off = RandomDir() * strength; }
				var v = f >= 1f ? s : s + off * (fadeOut ? 1f - f : 1f);
				if (rotation) t.localEulerAngles = v; else t.localPosition = v;
			});
			return tw.SetEase(Ease.Linear);
		}
		/// <summary>
		/// randomness and snapping are ignored here: each offset takes a fresh random direction,
		/// while DOTween uses randomness to limit how far the direction changes and snapping to
		/// round positions to whole numbers.
		/// </summary>
		public static Tweener DOShakePosition(this Transform t, float d, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true) { return Shake(t, d, strength, vibrato, fadeOut, false); }
		/// <summary>
		/// randomness is ignored here, unlike DOTween, which uses it to limit how far each new
		/// direction turns from the last.
		/// </summary>
		public static Tweener DOShakeRotation(this Transform t, float d, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true) { return Shake(t, d, strength, vibrato, fadeOut, true); }

		// RectTransform
		public static Tweener DOAnchorPosX(this RectTransform t, float end, float d) { float s = 0; return To(t, d, () => s = t.anchoredPosition.x, f => t.anchoredPosition = new Vector2(L(s, end, f), t.anchoredPosition.y)); }
		/// <summary>
		/// snapping is ignored here, while DOTween rounds the value to whole numbers when it is
		/// true.
		/// </summary>
		public static Tweener DOAnchorPosY(this RectTransform t, float end, float d, bool snapping = false) { float s = 0; return To(t, d, () => s = t.anchoredPosition.y, f => t.anchoredPosition = new Vector2(t.anchoredPosition.x, L(s, end, f))); }
		public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float d) { var s = Vector2.zero; return To(t, d, () => s = t.sizeDelta, f => t.sizeDelta = new Vector2(L(s.x, end.x, f), L(s.y, end.y, f))); }

		// UI graphics (Image, Text, TextMeshProUGUI), SpriteRenderer, CanvasGroup
		public static Tweener DOFillAmount(this Image i, float end, float d) { float s = 0; return To(i, d, () => s = i.fillAmount, f => i.fillAmount = L(s, end, f)); }
		public static Tweener DOFade(this Graphic g, float end, float d) { float s = 0; return To(g, d, () => s = g.color.a, f => g.color = Alpha(g.color, L(s, end, f))); }
		public static Tweener DOColor(this Graphic g, Color end, float d) { var s = Color.white; return To(g, d, () => s = g.color, f => g.color = L(s, end, f)); }
		public static Tweener DOFade(this SpriteRenderer r, float end, float d) { float s = 0; return To(r, d, () => s = r.color.a, f => r.color = Alpha(r.color, L(s, end, f))); }
		public static Tweener DOFade(this CanvasGroup g, float end, float d) { float s = 0; return To(g, d, () => s = g.alpha, f => g.alpha = L(s, end, f)); }

		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
	}
}
