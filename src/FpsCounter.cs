using UnityEngine;

/// <summary>
/// Measures the frame rate.
/// </summary>
public class FpsCounter : MonoBehaviour
{
    public static float CurrentFPS
    {
        get { return Time.unscaledDeltaTime > 0f ? 1f / Time.unscaledDeltaTime : 0f; }
    }
}
