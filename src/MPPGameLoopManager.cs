/*
 * Drives the top-level game flow as a persistent singleton: Awake picks the first state from a
 * stored GDPR flag, and ChangeState maps each state to a screen name and a scene name. LoadState
 * runs as a coroutine that waits for the scene to load before asking MPPScreenManager to show the
 * screen, and for the menu and gameplay states it also hides the loading overlay shown by
 * ChangeState.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MPPGameLoopManager : MonoBehaviour
{
    private static MPPGameLoopManager m_instance;

    private GameState m_currentState = GameState.GS_NONE;

    /// <summary>
    /// Lazily finds an existing manager in the scene, or creates a new GameObject carrying one when
    /// none exists.
    /// </summary>
    public static MPPGameLoopManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = FindObjectOfType<MPPGameLoopManager>();
                if (m_instance == null)
                {
                    GameObject obj = new GameObject("MPPGameLoopManager");
                    m_instance = obj.AddComponent<MPPGameLoopManager>();
                }
            }
            return m_instance;
        }
    }

    public void Awake()
    {
        // A stored value of 1 means consent was already given, so the GDPR screen is skipped and
        // the splash screen shown.
        if (PlayerPrefs.GetInt("AcceptGPDR", 0) == 1)
        {
            ChangeState(GameState.GS_SPLASH_SCREEN);
        }
        else
        {
            ChangeState(GameState.GS_GDPR);
        }

        // Keeps this manager alive through the scene loads that LoadState starts.
        DontDestroyOnLoad(this);
    }

    public void ChangeState(GameState p_state)
    {
        // States without a case here, such as GS_NONE, do nothing.
        switch (p_state)
        {
            case GameState.GS_GDPR:
                {
                    StartCoroutine(LoadState("GDPRScreen", "TitleScene"));
                }
                break;
            case GameState.GS_SPLASH_SCREEN:
                {
                    StartCoroutine(LoadState("SplashScreen", "TitleScene"));
                }
                break;
            case GameState.GS_MAIN_MENU:
                {
                    // The loading overlay stays up until LoadState has loaded the new screen and
                    // hides it.
                    MonoSingleton<MPPScreenManager>.instance.ShowLoading();
                    StartCoroutine(LoadState("MainMenuScreen", "TitleScene", true));
                } 
                break;
            case GameState.GS_GAMEPLAY:
                {
                    MonoSingleton<MPPScreenManager>.instance.ShowLoading();
                    StartCoroutine(LoadState("GameScreen", "MainScene", true));
                } 
                break;
        }
    }

    public IEnumerator LoadState(string p_screenName, string p_sceneName = "", bool p_bWillShowLoading = false)
    {
        if (!p_sceneName.Equals(string.Empty) || !SceneManager.GetActiveScene().name.Equals(p_sceneName))
        {
            // Waiting on the async load lets LoadScreen run only once the new scene is active.
            yield return SceneManager.LoadSceneAsync(p_sceneName);
        }
        else
        {
            yield return 0;
        }

        MonoSingleton<MPPScreenManager>.instance.LoadScreen(p_screenName);

        if (p_bWillShowLoading)
        {
            MonoSingleton<MPPScreenManager>.instance.HideLoading();
        }
    }
}
