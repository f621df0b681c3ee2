using UnityEngine;

/// <summary>
/// One per scene: Instance is null until the scene's object wakes, and again once it is destroyed
/// with its scene.
/// </summary>
public class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;

    public static T Instance
    {
        get { return _instance; }
    }

    protected virtual void Awake()
    {
        _instance = this as T;
        OnInit();
    }

    protected virtual void OnDestroy()
    {
        if (ReferenceEquals(_instance, this))
            _instance = null;
        OnClose();
    }

    protected virtual void OnInit()
    {
    }

    protected virtual void OnClose()
    {
    }

    public virtual void Reload()
    {
    }
}
