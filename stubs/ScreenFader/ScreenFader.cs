// Stand-in for the screen-fader plug-in (DefaultScreenFader, SquaredScreenFader): queued fade-in, level load and fade-out steps run in Update.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class ScreenFader : MonoBehaviour
{
	readonly Queue<Func<bool>> _steps = new Queue<Func<bool>>();
	/// <summary>Cover opacity: 0 clear, 1 fully faded.</summary>
	public float alpha { get; private set; }

	public ScreenFader FadeIn(float time) { return Fade(1f, time); }
	public ScreenFader FadeOut(float time) { return Fade(0f, time); }
	public ScreenFader LoadLevel(string sceneName) { _steps.Enqueue(() => { SceneManager.LoadScene(sceneName); return true; }); return this; }

	ScreenFader Fade(float to, float time)
	{
		float from = 0f, t = -1f;
		_steps.Enqueue(() =>
		{
			if (t < 0f) { t = 0f; from = alpha; }
			t += Time.deltaTime;
			alpha = Mathf.Lerp(from, to, time > 0f ? t / time : 1f);
			return t >= time;
		});
		return this;
	}

	void Update()
	{
		while (_steps.Count > 0 && _steps.Peek()()) _steps.Dequeue();
	}
}

public class DefaultScreenFader : ScreenFader { }

public class SquaredScreenFader : ScreenFader { }
