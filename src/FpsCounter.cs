using UnityEngine;

/// <summary>
/// Measures the frame rate.
/// </summary>
public class FpsCounter : MonoBehaviour
{
    public static float CurrentFPS
    {
        get { throw new System.NotImplementedException(); }
    }
}
