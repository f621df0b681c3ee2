using UnityEngine;

/// <summary>
/// Manager that lives for the whole session: the first instance survives scene loads and any later
/// copy destroys itself. Instance finds the live one or creates it on a new GameObject.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;
    protected static bool _initialized = false;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                    new GameObject(typeof(T).ToString()).AddComponent<T>();
            }
            return _instance;
        }
    }

    public static bool Initialized
    {
        get { return _initialized; }
    }

    protected virtual void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this as T;
        DontDestroyOnLoad(gameObject);
        OnInit();
    }

    protected virtual void OnDestroy()
    {
        if (!ReferenceEquals(_instance, this))
            return;
        OnClose();
        _instance = null;
        _initialized = false;
    }

    protected virtual void OnInit()
    {
    }

    protected virtual void OnClose()
    {
    }
}
