// Stand-in for the LeanTween plug-in (global LeanTween + LTDescr): tweens on GameObjects, driven like DOTween's on EngineLoop.OnFrame.
using System;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

public class LTDescr : TweenBase
{
	static int lastId;
	public int id { get; private set; }

	internal LTDescr(GameObject go, float time, Action capture, Action<float> apply)
	{
		target = go;
		duration = time;
		this.capture = capture;
		this.apply = apply;
		easeFn = f => f;
		id = ++lastId;
		Register();
	}

	internal bool Live { get { return !dead && !TargetGone; } }

	public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setTime(float time) { duration = time; return this; }
	public LTDescr setEase(AnimationCurve curve) { easeFn = curve.Evaluate; return this; }
	LTDescr Ease(DG.Tweening.Ease e) { easeFn = f => EaseMath.Apply(e, f); return this; }
	public LTDescr setEaseOutQuad() { return Ease(DG.Tweening.Ease.OutQuad); }
	public LTDescr setEaseInQuad() { return Ease(DG.Tweening.Ease.InQuad); }
	public LTDescr setEaseOutQuart() { return Ease(DG.Tweening.Ease.OutQuart); }
	public LTDescr setEaseOutExpo() { return Ease(DG.Tweening.Ease.OutExpo); }
	public LTDescr setEaseOutElastic() { return Ease(DG.Tweening.Ease.OutElastic); }
}

public static class LeanTween
{
	static Vector3 L(Vector3 a, Vector3 b, float f) { return a + (b - a) * f; }
	static float L(float a, float b, float f) { return a + (b - a) * f; }

	public static LTDescr move(GameObject go, Vector3 to, float time) { var t = go.transform; var s = Vector3.zero; return new LTDescr(go, time, () => s = t.position, f => t.position = L(s, to, f)); }
	public static LTDescr moveLocal(GameObject go, Vector3 to, float time) { var t = go.transform; var s = Vector3.zero; return new LTDescr(go, time, () => s = t.localPosition, f => t.localPosition = L(s, to, f)); }
	public static LTDescr moveLocalX(GameObject go, float to, float time) { var t = go.transform; float s = 0; return new LTDescr(go, time, () => s = t.localPosition.x, f => { var p = t.localPosition; p.x = L(s, to, f); t.localPosition = p; }); }
	public static LTDescr moveLocalY(GameObject go, float to, float time) { var t = go.transform; float s = 0; return new LTDescr(go, time, () => s = t.localPosition.y, f => { var p = t.localPosition; p.y = L(s, to, f); t.localPosition = p; }); }
	public static LTDescr moveZ(GameObject go, float to, float time) { var t = go.transform; float s = 0; return new LTDescr(go, time, () => s = t.position.z, f => { var p = t.position; p.z = L(s, to, f); t.position = p; }); }
	public static LTDescr scale(GameObject go, Vector3 to, float time) { var t = go.transform; var s = Vector3.zero; return new LTDescr(go, time, () => s = t.localScale, f => t.localScale = L(s, to, f)); }
	public static LTDescr scaleX(GameObject go, float to, float time) { var t = go.transform; float s = 0; return new LTDescr(go, time, () => s = t.localScale.x, f => { var v = t.localScale; v.x = L(s, to, f); t.localScale = v; }); }

	/// <summary>Turns the object by degrees about a local axis.</summary>
	public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float degrees, float time)
	{
		var t = go.transform; var s = Quaternion.identity;
		return new LTDescr(go, time, () => s = t.localRotation, f => t.localRotation = s * Quaternion.AngleAxis(degrees * f, axis));
	}

	/// <summary>Moves along a Catmull-Rom spline through pts[1..n-2]; the first and last points only shape the ends.</summary>
	public static LTDescr moveSpline(GameObject go, Vector3[] pts, float time)
	{
		var t = go.transform;
		if (pts.Length < 4) Debug.LogError("LeanTween - When passing values for a spline path, you must pass four or more values!");
		return new LTDescr(go, time, null, f =>
		{
			if (pts.Length < 4) return;
			int segs = pts.Length - 3;
			// Time is split evenly over the segments, so a long segment is crossed faster than a
			// short one; LeanTween's own spline by default moves at a constant speed along the
			// length of the curve.
			float u = Mathf.Clamp01(f) * segs;
			int i = Math.Min((int)u, segs - 1);
			u -= i;
			Vector3 p0 = pts[i], p1 = pts[i + 1], p2 = pts[i + 2], p3 = pts[i + 3];
			t.position = 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
		});
	}

	public static bool isTweening(int id) { return id != 0 && TweenBase.Running.OfType<LTDescr>().Any(d => d.id == id && d.Live); }
	public static bool isTweening(GameObject go) { return TweenBase.Running.OfType<LTDescr>().Any(d => ReferenceEquals(d.target, go) && d.Live); }
	public static void cancel(int id) { foreach (var d in TweenBase.Running.OfType<LTDescr>().Where(d => d.id == id)) d.Kill(); }
}
