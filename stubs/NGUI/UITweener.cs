// Stand-in for the NGUI-style tweeners (TweenPosition, TweenScale) and NGUITools: components that play from/to over duration when told.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public float duration = 1f;
	public float delay;
	float _factor, _direction = 1f, _wait;
	bool _playing;

	public void PlayForward() { Play(1f); }
	public void PlayReverse() { Play(-1f); }

	void Play(float direction)
	{
		_direction = direction;
		_wait = delay;
		_playing = true;
		enabled = true;
	}

	/// <summary>Puts the target at the start of the current direction (from, or to when reversed).</summary>
	public void ResetToBeginning()
	{
		_playing = false;
		_factor = _direction < 0f ? 1f : 0f;
		Sample(_factor);
	}

	void Update()
	{
		if (!_playing) return;
		if (_wait > 0f) { _wait -= Time.deltaTime; return; }
		_factor = Mathf.Clamp01(_factor + _direction * (duration > 0f ? Time.deltaTime / duration : 1f));
		Sample(_factor);
		if ((_direction > 0f && _factor >= 1f) || (_direction < 0f && _factor <= 0f)) { _playing = false; enabled = false; }
	}

	void Sample(float factor) { OnUpdate(animationCurve.Evaluate(factor)); }

	protected abstract void OnUpdate(float value);
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float v) { transform.localPosition = from * (1f - v) + to * v; }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void OnUpdate(float v) { transform.localScale = from * (1f - v) + to * v; }
}

public static class NGUITools
{
	/// <summary>Sets the layer of every child below t, recursively (t itself is left).</summary>
	public static void SetChildLayer(Transform t, int layer)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			child.gameObject.layer = layer;
			SetChildLayer(child, layer);
		}
	}
}
