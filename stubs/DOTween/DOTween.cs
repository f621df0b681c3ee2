// Stand-in for the DOTween plug-in (DG.Tweening): tweens, their settings, kill/query by target or id.
using System;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// Has two of DOTween's four modes, which also include FastBeyond360 and WorldAxisAdd.
	/// </summary>
	public enum RotateMode { Fast, LocalAxisAdd }

	public class Tween : TweenBase
	{
		public object id;
		internal bool Matches(object o) { return ReferenceEquals(target, o) || (id != null && id.Equals(o)); }
	}

	public class Tweener : Tween
	{
		internal Tweener(object target, float duration, Action capture, Action<float> apply)
		{
			this.target = target;
			this.duration = duration;
			this.capture = capture;
			this.apply = apply;
			easeFn = f => EaseMath.Apply(Ease.OutQuad, f);
			Register();
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeFn = f => EaseMath.Apply(ease, f); return t; }
		public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.easeFn = curve.Evaluate; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action == null ? null : new Action(action); return t; }
	}

	public static class DOTween
	{
		/// <summary>Kills every tween with this target or id; with complete, each first jumps to its end and calls OnComplete.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			var hits = TweenBase.Running.OfType<Tween>().Where(t => t.Matches(targetOrId)).ToList();
			foreach (var t in hits)
			{
				if (complete) t.Complete(); else t.Kill();
			}
			return hits.Count;
		}

		public static bool IsTweening(object targetOrId)
		{
			return TweenBase.Running.OfType<Tween>().Any(t => !t.TargetGone && t.Matches(targetOrId));
		}
	}
}
