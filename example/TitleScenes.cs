// The start's TitleScene, built in code as Unity would deserialize it (blank placeholders for art).
// Names for `click NAME` / `toggle NAME`:
//   GDPRScreen:         TermsButton (OnClickTermsOfService), PrivacyButton (OnClickPrivacyPolicy), AcceptButton (OnAcceptTermsAndConditions)
//   MainMenuScreen:     StartButton, AchievementsButton, OptionsButton, FacebookButton, TwitterButton, InstagramButton
//   SettingsScreen:     BGMToggle (OnToggleBGMSwitch), SFXToggle (OnToggleSFXSwitch), CloseButton (OnCloseSettingsPressed)
//   AchievementsScreen: BackButton (OnClickBack)
// The screens and the loading overlay (Canvas + Animator) sit under the ScreenManager object, all screens inactive
// until the screen manager loads one; the achievement item template is the list's first item (AchievementScreen
// clones it beside itself). The singletons share one Managers object: the MonoSingletons keep it through scene loads
// (a reloaded TitleScene's copy destroys itself), so the AdsManager stand-in, no MonoSingleton, stays one too.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class TitleScenes
{
    public static void Register()
    {
        EngineHost.RegisterScene("TitleScene", BuildTitle);
    }

    static void BuildTitle()
    {
        MPPScreenManager manager = SceneKit.Add<MPPScreenManager>("ScreenManager");
        Transform root = manager.transform, c;

        GDPRScreen gdpr = Screen<GDPRScreen>("GDPRScreen", root, out c);
        SceneKit.Wire("TermsButton", c, gdpr.OnClickTermsOfService);
        SceneKit.Wire("PrivacyButton", c, gdpr.OnClickPrivacyPolicy);
        SceneKit.Wire("AcceptButton", c, gdpr.OnAcceptTermsAndConditions);

        SplashScreen splash = Screen<SplashScreen>("SplashScreen", root, out c);
        SceneKit.Ui<Image>("Logo", c);

        MainMenuScreen menu = Screen<MainMenuScreen>("MainMenuScreen", root, out c);
        SceneKit.Wire("StartButton", c, menu.OnStartButtonPressed);
        SceneKit.Wire("AchievementsButton", c, menu.OnAchievementsButtonPressed);
        SceneKit.Wire("OptionsButton", c, menu.OnOptionsButtonPressed);
        SceneKit.Wire("FacebookButton", c, menu.OnFacebookButtonPressed);
        SceneKit.Wire("TwitterButton", c, menu.OnTwitterButtonPressed);
        SceneKit.Wire("InstagramButton", c, menu.OnInstagramButtonPressed);

        SettingsScreen settings = Screen<SettingsScreen>("SettingsScreen", root, out c);
        SceneKit.Set(settings, "m_bgmToggle", SceneKit.Wire("BGMToggle", c, settings.OnToggleBGMSwitch, true),
            "m_sfxToggle", SceneKit.Wire("SFXToggle", c, settings.OnToggleSFXSwitch, true));
        SceneKit.Wire("CloseButton", c, settings.OnCloseSettingsPressed);

        AchievementScreen achievements = Screen<AchievementScreen>("AchievementsScreen", root, out c);
        RectTransform panel = SceneKit.Ui<RectTransform>("Panel", c);
        UiAchievementItem item = SceneKit.Ui<UiAchievementItem>("AchievementItem", SceneKit.Ui<RectTransform>("List", panel));
        Transform t = item.transform;
        GameObject bar = SceneKit.Ui<RectTransform>("Bar", t).gameObject;
        SceneKit.Set(item, "m_imgBg", SceneKit.Ui<Image>("Box", t), "m_imgEmblem", SceneKit.Ui<Image>("Emblem", t),
            "m_txtDesc", SceneKit.Ui<TextMeshProUGUI>("Description", t), "m_bar", bar,
            "m_imgFill", SceneKit.Ui<Image>("Fill", bar.transform), "m_txtFill", SceneKit.Ui<TextMeshProUGUI>("Count", bar.transform));
        SceneKit.Wire("BackButton", c, achievements.OnClickBack);
        SceneKit.Set(achievements, "m_achItemTemplate", item, "m_achievementsPanel", panel,
            "m_tierInactive", Tier("Inactive"), "m_tierBronze", Tier("Bronze"), "m_tierSilver", Tier("Silver"),
            "m_tierGold", Tier("Gold"), "m_tierPlatinum", Tier("Platinum"));

        GameScreen game = SceneKit.Add<GameScreen>("GameScreen", root, false);
        Canvas overlay = SceneKit.Ui<Canvas>("LoadingOverlay", root, false);
        overlay.gameObject.AddComponent<Animator>();
        SceneKit.Set(manager, "m_screens", new APlayableScreen[] { gdpr, splash, menu, settings, achievements, game },
            "m_loadingOverlay", overlay);

        GameObject managers = SceneKit.Obj("Managers");
        managers.AddComponent<MPPInputManager>();
        managers.AddComponent<MPPAudioManager>();
        managers.AddComponent<AdsManager>();
        managers.AddComponent<GlobalVars>();
        managers.AddComponent<MPPAchievementsTracker>();
        SceneKit.Add<EventSystem>("EventSystem");
    }

    /// <summary>An inactive screen with its Canvas + CanvasGroup child (p_canvas: where its widgets go).</summary>
    static T Screen<T>(string p_name, Transform p_parent, out Transform p_canvas) where T : ABasicUIScreen
    {
        T screen = SceneKit.Ui<T>(p_name, p_parent, false);
        Canvas canvas = SceneKit.Ui<Canvas>("Canvas", screen.transform);
        SceneKit.Set(screen, "m_canvasGroup", canvas.gameObject.AddComponent<CanvasGroup>(), "m_root", canvas);
        p_canvas = canvas.transform;
        return screen;
    }

    static UiAchievementTier Tier(string p_name)
    {
        UiAchievementTier tier = new UiAchievementTier();
        tier.m_sprBox = SceneKit.Blank("Box" + p_name);
        tier.m_sprEmblem = SceneKit.Blank("Emblem" + p_name);
        tier.m_sprFill = SceneKit.Blank("Fill" + p_name);
        return tier;
    }
}
