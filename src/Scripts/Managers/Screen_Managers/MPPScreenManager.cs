/*
 * Keeps one active screen out of a serialized set of APlayableScreen components and switches
 * between them by name, and also shows or hides a loading overlay canvas. Init must run first: it
 * builds the name lookup, gives each screen a back-reference so screens can ask for their own
 * successor through LoadScreen, and keeps the screens alive across scene loads. LoadScreen unloads
 * the current screen before it loads the next one.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MPPScreenManager : MonoSingleton<MPPScreenManager>
{
    [SerializeField]
    protected APlayableScreen[] m_screens;
    protected APlayableScreen m_currentScreen;
    protected Dictionary<string, APlayableScreen> m_screenMap;
    [SerializeField]
    protected Canvas m_loadingOverlay;
    protected Animator m_loadingAnimator;
    const string m_isLoadingText = "IsLoading";

    public override void Init()
    {
        DOTween.Init(true, true, LogBehaviour.Default);
        m_loadingAnimator = m_loadingOverlay.GetComponent<Animator>();

        m_screenMap = new Dictionary<string, APlayableScreen>();
        for (short i = 0; i < m_screens.Length; ++i)
        {
            Debug.Log("Added " + m_screens[i].GetName() + " to screen map.");
            // Screens are keyed by GetName(), so two screens that return the same name leave only
            // the later one reachable.
            m_screenMap[m_screens[i].GetName()] = m_screens[i];
            m_screens[i].screenManager = this;
            DontDestroyOnLoad(m_screens[i]);
        }
    }

    public void LoadScreen(string p_screenName)
    {
        if (m_currentScreen != null)
        {
            Debug.Log("Unloading " + m_currentScreen.GetName());
            m_currentScreen.Unload();
        }
        // The Dictionary indexer throws KeyNotFoundException for a name that was never registered.
        m_currentScreen = m_screenMap[p_screenName];
        Debug.Log("Loading " + m_currentScreen.GetName());
        m_currentScreen.Load();
    }

    public void ShowLoading()
    {
        m_loadingOverlay.gameObject.SetActive(true);
        // The overlay may have no Animator; then only its active state changes.
        if (m_loadingAnimator)
        {
            m_loadingAnimator.SetBool(m_isLoadingText, true);
        }
    }

    public void HideLoading()
    {
        m_loadingOverlay.gameObject.SetActive(false);
        if (m_loadingAnimator)
        {
            m_loadingAnimator.SetBool(m_isLoadingText, false);
        }
    }
}
