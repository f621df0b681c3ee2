using UnityEngine;

/// <summary>
/// The ease curves of gem destroy and drop tweens.
/// </summary>
public class GemAnimCurves : SceneSingleton<GemAnimCurves> {

	public AnimationCurve destroyCurve;
	public AnimationCurve dropCurve;
	public AnimationCurve dropCurve2;
	public AnimationCurve dropCurve3;
}
