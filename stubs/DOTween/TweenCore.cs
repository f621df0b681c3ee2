// Stand-in for the tween plug-ins' update loop (DOTween and LeanTween): tweens advance on EngineLoop.OnFrame by Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum LoopType { Restart, Yoyo, Incremental }
}

namespace DG.Tweening.Core
{
	/// <summary>One running interpolation: waits its delay, captures start values, applies eased 0..1 each frame, then completes.</summary>
	public abstract class TweenBase
	{
		const float Eps = 1e-4f;
		static readonly List<TweenBase> running = new List<TweenBase>();

		internal object target;
		internal float duration, delay, elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal Func<float, float> easeFn;
		internal Action capture, onStart, onComplete;
		internal Action<float> apply;
		internal bool started, dead;

		internal static IEnumerable<TweenBase> Running { get { return running.FindAll(t => !t.dead); } }

		static TweenBase()
		{
			EngineLoop.OnFrame += Tick;
			EngineLoop.OnReset += running.Clear;
		}

		internal void Register() { running.Add(this); }

		static void Tick()
		{
			float dt = Time.deltaTime;
			foreach (var t in running.ToArray())
			{
				if (t.dead) continue;
				try { t.Step(dt); }
				catch (Exception e) { t.dead = true; Debug.LogError("Tween callback failed: " + e); }
			}
			running.RemoveAll(t => t.dead);
		}

		internal bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

		void Step(float dt)
		{
			if (TargetGone) { dead = true; return; }
			elapsed += dt;
			if (elapsed + Eps < delay) return;
			Begin();
			float t = elapsed - delay;
			if (duration <= 0f || (loops >= 0 && t + Eps >= duration * loops)) { Complete(); return; }
			int loop = (int)(t / duration);
			float f = t / duration - loop;
			// Incremental loops are treated like Restart in this stub, since only Yoyo changes f;
			// in DOTween, each Incremental loop goes on from the previous loop's end value.
			if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1f - f;
			apply(easeFn(f));
		}

		void Begin()
		{
			if (started) return;
			started = true;
			capture?.Invoke();
			onStart?.Invoke();
		}

		/// <summary>Jumps to the end value, stops, and runs the completion callback.</summary>
		internal void Complete()
		{
			if (dead) return;
			Begin();
			dead = true;
			apply(easeFn(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0f : 1f));
			onComplete?.Invoke();
		}

		internal void Kill() { dead = true; }
	}
}
