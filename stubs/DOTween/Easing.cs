// Stand-in for the tween plug-ins' easing curves (DOTween, LeanTween, iTween, NGUI tweens): shared ease math.
using System;

namespace DG.Tweening
{
	/// <summary>
	/// Holds fewer values than DOTween's Ease, which also has sine, cubic and other curves, so the
	/// numeric values differ as well.
	/// </summary>
	public enum Ease { Unset, Linear, InQuad, OutQuad, OutQuart, OutQuint, InExpo, OutExpo, OutCirc, OutElastic, InBack, OutBack, OutBounce }

	internal static class EaseMath
	{
		public static float Apply(Ease e, float t)
		{
			switch (e)
			{
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.Unset:
				case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
				case Ease.OutQuart: return 1f - (float)Math.Pow(1f - t, 4);
				case Ease.OutQuint: return 1f - (float)Math.Pow(1f - t, 5);
				case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
				case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
				case Ease.OutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
				case Ease.OutElastic: return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
				case Ease.InBack: return 2.70158f * t * t * t - 1.70158f * t * t;
				case Ease.OutBack: { float u = t - 1f; return 1f + 2.70158f * u * u * u + 1.70158f * u * u; }
				case Ease.OutBounce:
					if (t < 1f / 2.75f) return 7.5625f * t * t;
					if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
			}
			return t;
		}
	}
}
