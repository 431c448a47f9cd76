/*
 * Splash screen. On load it starts ad SDK initialization, runs a one-second fade in, a one-second
 * pause and a one-second fade out, and loads achievements. When the fade sequence finishes, it
 * asks the screen manager for the main menu.
 */
using System.Collections;
using UnityEngine;

public class SplashScreen : ABasicUIScreen
{
    [SerializeField]
    protected CanvasGroup m_canvasGroup;
    [SerializeField]
    protected Canvas m_root;

    protected override IEnumerator FadeObjectInOut(CanvasGroup p_canvasGroup, float p_duration = 3f, float p_inBetweenPause = 1.5F)
    {
        yield return base.FadeObjectInOut(p_canvasGroup, p_duration, p_inBetweenPause);
        // This line runs only after the whole base sequence has finished, which takes about 3
        // seconds with the values that Display passes in.
        screenManager.LoadScreen("MainMenuScreen");
    }

    public override void Load()
    {
        gameObject.SetActive(true);
        if (m_root == null)
        {
            m_root = GetComponentInChildren<Canvas>();
        }
        if (m_canvasGroup == null)
        {
            m_canvasGroup = GetComponentInChildren<CanvasGroup>();
        }
        m_canvasGroup.alpha = 0;

        MonoSingleton<AdsManager>.instance.InitializeSDKs();

        Display();

        // StartCoroutine has only started the fade at this point, so achievements load while the
        // fade is running, not after it.
        MonoSingleton<MPPAchievementsTracker>.instance.LoadAchievements();
    }

    public override void Display()
    {
        StartCoroutine(FadeObjectInOut(m_canvasGroup, 1f, 1f));
    }

    public override void Unload()
    {
        gameObject.SetActive(false);
    }

    public override string GetName()
    {
        return "SplashScreen";
    }
}
