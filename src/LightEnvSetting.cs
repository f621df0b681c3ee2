using UnityEngine;

public class LightEnvSetting : MonoBehaviour
{
    public void SetCameraSetting()
    {
        throw new System.NotImplementedException();
    }
}
