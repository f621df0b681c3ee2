using UnityEngine;

/// <summary>
/// The camera background that goes with one lobby background.
/// </summary>
public class LightEnvSetting : MonoBehaviour
{
    public Color backgroundColor = Color.black;

    public void SetCameraSetting()
    {
        Camera camera = Camera.main;
        if (camera != null)
            camera.backgroundColor = backgroundColor;
    }
}
