using UnityEngine;

/// <summary>
/// One instance of T for the whole run: the scene's own, else a new GameObject carrying T.
/// A MonoSingleton survives scene loads; one woken while another lives (a reloaded scene's copy) destroys itself.
/// T may be any MonoBehaviour (e.g. the service stand-ins), then it only gets found or made.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;
    private bool m_isInitialized;

    public static T instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = FindObjectOfType<T>();
                if (m_instance == null)
                {
                    m_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(m_instance.gameObject);
                }
                MonoSingleton<T> singleton = (MonoBehaviour)m_instance as MonoSingleton<T>;
                if (singleton != null)
                {
                    singleton.InitOnce();
                }
            }
            return m_instance;
        }
    }

    protected virtual void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        m_instance = this as T;
        DontDestroyOnLoad(gameObject);
        InitOnce();
    }

    private void InitOnce()
    {
        if (!m_isInitialized)
        {
            m_isInitialized = true;
            Init();
        }
    }

    public virtual void Init()
    {
    }

    public virtual void OnApplicationQuit()
    {
        m_instance = null;
    }
}
