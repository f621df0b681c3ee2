using UnityEngine.UI;

/// <summary>
/// Button whose Animator plays the press; the tutorial fires its "Pulse" trigger.
/// </summary>
public class AnimatedButton : Button
{
}
