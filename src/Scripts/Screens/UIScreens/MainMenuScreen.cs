/*
 * Main menu screen. On load it resolves its Canvas and CanvasGroup, and then Display starts the
 * title music, fades the group in over half a second and shows a banner ad through the audio and
 * ads singletons. Each button handler does one of three things: it switches the game loop to the
 * gameplay state, it asks the screen manager for the achievements or settings screen, or it opens
 * a social page link.
 */
using UnityEngine;

public class MainMenuScreen : ABasicUIScreen
{
    [SerializeField]
    protected CanvasGroup m_canvasGroup;
    [SerializeField]
    protected Canvas m_root;

    private const string FACEBOOK_LINK = "https://www.facebook.com/exampleapp/";
    private const string TWITTER_LINK = "https://twitter.com/exampleapp";
    private const string INSTAGRAM_LINK = "https://www.instagram.com/exampleapp/";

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
        // Unload only deactivates the object and leaves alpha at 1, so it is reset here; that way
        // each return to the menu fades in from zero.
        m_canvasGroup.alpha = 0;
        Display();
    }

    public override void Display()
    {
        MonoSingleton<MPPAudioManager>.instance.PlayBGM(BGM.Title);
        StartCoroutine(FadeObjectIn(m_canvasGroup, 0.5f));
        MonoSingleton<AdsManager>.instance.ShowBanner(true);
    }

    public override void Unload()
    {
        gameObject.SetActive(false);
    }

    public override string GetName()
    {
        return "MainMenuScreen";
    }

    public void OnStartButtonPressed()
    {
        // This handler changes the game loop state and does not call LoadScreen itself.
        MPPGameLoopManager.Instance.ChangeState(GameState.GS_GAMEPLAY);
    }

    public void OnAchievementsButtonPressed()
    {
        // The name must match the string returned by the target screen's GetName, because that
        // string is the key in the manager's screen map.
        screenManager.LoadScreen("AchievementsScreen");
    }

    public void OnOptionsButtonPressed()
    {
        screenManager.LoadScreen("SettingsScreen");
    }

    public void OnFacebookButtonPressed()
    {
        Debug.Log("MainMenu: Opening Facebook link");
        Application.OpenURL(FACEBOOK_LINK);
    }

    public void OnTwitterButtonPressed()
    {
        Debug.Log("MainMenu: Opening Twitter link");
        Application.OpenURL(TWITTER_LINK);
    }

    public void OnInstagramButtonPressed()
    {
        Debug.Log("MainMenu: Opening Instagram link");
        Application.OpenURL(INSTAGRAM_LINK);
    }
}
