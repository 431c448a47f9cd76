// The start's MainScene, built in code as Unity would deserialize it (blank placeholders for art), and the prefabs
// the game loads (GamePrefabs). The camera (tagged MainCamera) looks at the head centred on (20.48, 20.48).
// Names for `click NAME` / `toggle NAME`:
//   view buttons:  LeftButton (SwitchToPrevView), RightButton (SwitchToNextView), FrontButton (SwitchView(2)),
//                  ZoomOutButton (MPPCameraManager.ZoomOut(true))
//   game menu:     MenuButton, OptionsButton, ScreenshotButton, HelpButton
//   options:       OptionsBGMToggle, OptionsSFXToggle, OptionsCloseButton, OptionsRetryButton, OptionsHomeButton,
//                  OptionsScreenshotButton (OnScreenshotBtnPressed)
//   debug bottom:  SkipLevelButton (OnSkipLevelBtnClicked), ResetLevelButton (OnResetLevelPressed); the debug and
//                  test tools' buttons and objects: see example/DebugTools.cs
//   fail / post-level / share / end: RetryButton, FailHomeButton, NextLevelButton, PostLevelHomeButton,
//                  ShareButton, ShareCloseButton, EndShareButton, EndCloseButton
//   onboarding:    SkipCancelButton, SkipConfirmButton, PrevHintButton, NextHintButton, HintCloseButton
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds MainScene and registers the face prefabs. Build links each component to its parts through
/// SceneKit.Set, which sets fields by their string names, so every "m_..." string below must match
/// a serialized field on the target component.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// The x and y match the head centre and the background's position. A z of -10 puts the camera
    /// in front of sprites at z 0 and the background at z 10, since a Unity camera looks along +z
    /// by default.
    /// </summary>
    public static readonly Vector3 CAMERA_POS = new Vector3(20.48f, 20.48f, -10f);

    public static void Register()
    {
        // Build is handed over as a delegate, not called here, so the scene's objects exist only
        // once the engine builds MainScene.
        EngineHost.RegisterScene("MainScene", Build);
        GamePrefabs.Register();
    }

    static void Build()
    {
        GameObject cameraObj = SceneKit.Obj("Main Camera");
        cameraObj.tag = "MainCamera";
        cameraObj.transform.position = CAMERA_POS;
        Camera camera = cameraObj.AddComponent<Camera>();
        camera.orthographic = true;
        // The orthographic size equals the first of m_cameraZoomValues, so the camera starts at
        // that zoom. A half-height of 25.6 shows 51.2 units vertically, from y 0 to 40.96 around
        // the 20.48 centre.
        camera.orthographicSize = 25.6f;
        MPPCameraManager cameraManager = cameraObj.AddComponent<MPPCameraManager>();
        MPPCameraViewController views = cameraObj.AddComponent<MPPCameraViewController>();
        GameObject bg = SceneKit.Add<SpriteRenderer>("Background").gameObject;
        bg.transform.position = new Vector3(20.48f, 20.48f, 10f);
        // Each later zoom value is a closer view: 25.6 / 8.192 = 3.125 times and 25.6 / 1.024 = 25
        // times the starting magnification.
        SceneKit.Set(cameraManager, "m_camera", camera, "m_viewController", views, "m_bg", bg, "m_cameraZoomValues", new[] { 25.6f, 8.192f, 1.024f });

        MPPGameManager game = SceneKit.Add<MPPGameManager>("GameManager");
        ShareImageManager share = SceneKit.Add<ShareImageManager>("ShareImageManager");
        SceneKit.Add<EventSystem>("EventSystem");

        Canvas canvas = SceneKit.Ui<Canvas>("MainCanvas", null);
        canvas.tag = "MainCanvas";
        Transform ui = canvas.transform;
        ((RectTransform)ui).sizeDelta = new Vector2(Screen.width, Screen.height);

        RectTransform bottom = SceneKit.Ui<RectTransform>("BottomCanvas", ui);
        // Only the left and right buttons sit under this CanvasGroup. Start's click command checks
        // the nearest parent CanvasGroup's interactable flag, so that flag gates these two buttons
        // but not Front or ZoomOut, which hang directly off BottomCanvas.
        CanvasGroup changer = SceneKit.Ui<CanvasGroup>("ViewChanger", bottom);
        Button left = SceneKit.Wire("LeftButton", changer.transform, views.SwitchToPrevView);
        Button right = SceneKit.Wire("RightButton", changer.transform, views.SwitchToNextView);
        Button front = SceneKit.Wire("FrontButton", bottom, () => views.SwitchView(2));
        Button zoomOut = SceneKit.Wire("ZoomOutButton", bottom, () => cameraManager.ZoomOut(true));
        // ZoomOut starts inactive. Start's click only finds active objects, so "click
        // ZoomOutButton" reports no button until something activates it.
        zoomOut.gameObject.SetActive(false);
        // The particle system is parented to the camera object, so it follows the camera as it
        // moves.
        SceneKit.Set(views, "m_viewChangerButtons", changer, "m_leftButton", left, "m_frontButton", front, "m_rightButton", right,
            "m_zoomOutButton", zoomOut, "m_cleanFaceParticles", SceneKit.Add<ParticleSystem>("CleanFaceParticles", cameraObj.transform));

        MegaMeterController meter = SceneKit.Ui<MegaMeterController>("MegaMeter", ui);
        Transform m = meter.transform;
        SceneKit.Set(meter, "m_meterFill", SceneKit.Ui<Image>("Fill", m), "m_megaCounter", SceneKit.Ui<Image>("MegaCounter", m),
            "m_findMegaText", SceneKit.Ui<TextMeshProUGUI>("FindMegaText", m), "m_levelText", SceneKit.Ui<TextMeshProUGUI>("LevelText", m),
            "m_megaText", SceneKit.Ui<TextMeshProUGUI>("MegaText", m), "m_megaSprActive", SceneKit.Add<SpriteRenderer>("MegaActive", m, false),
            "m_megaSprInactive", SceneKit.Add<SpriteRenderer>("MegaInactive", m));
        // The Mega whitehead meter and its marker, which has Green and Red images, start hidden.
        MPPMegaWHMeterController whMeter = SceneKit.Ui<MPPMegaWHMeterController>("MegaWHMeter", ui, false);
        RectTransform marker = SceneKit.Ui<RectTransform>("Marker", whMeter.transform);
        SceneKit.Ui<Image>("Green", marker);
        SceneKit.Ui<Image>("Red", marker);
        SceneKit.Set(whMeter, "m_meterMarker", marker.gameObject);

        GameMenuController menu = SceneKit.Ui<GameMenuController>("GameMenu", ui);
        Transform g = menu.transform;
        // The help button is kept in a local because the overlay manager also receives it further
        // down, as m_helpButton.
        Button help = SceneKit.Wire("HelpButton", g, menu.OnHelpPressed);
        SceneKit.Set(menu, "m_menuBtn", SceneKit.Wire("MenuButton", g, menu.OnMenuPressed), "m_settingsBtn", SceneKit.Wire("OptionsButton", g, menu.OnOptionsPressed),
            "m_shareBtn", SceneKit.Wire("ScreenshotButton", g, menu.OnScreenshotPressed), "m_helpBtn", help,
            "m_menuIcon", SceneKit.Ui<Image>("MenuIcon", g), "m_xIcon", SceneKit.Ui<Image>("XIcon", g), "m_eqIcon", SceneKit.Ui<Image>("EqIcon", g));

        MPPOverlayManager overlays = SceneKit.Ui<MPPOverlayManager>("Overlays", ui);
        Transform o = overlays.transform;
        Image dim = SceneKit.Ui<Image>("DimOverlay", o, false);
        dim.color = new Color(0f, 0f, 0f, 0.6f);
        // Each name yields both the field and the object name. For example, "ohNo" sets
        // m_ohNoOverlay to a new inactive object named OhNoOverlay.
        foreach (string name in new[] { "hurt", "bad", "ohNo", "good", "wellDone", "squeezeMore", "notMega", "keepPulling", "mega",
            "squeezeSmallFirst", "notThisSide", "squeezeThenPull", "pullToPry" })
        {
            SceneKit.Set(overlays, "m_" + name + "Overlay", SceneKit.Ui<Image>(char.ToUpper(name[0]) + name.Substring(1) + "Overlay", o, false));
        }
        // The fail, post-level, share and end-screen panels start inactive. Their buttons call
        // MPPGameManager and MPPOverlayManager handlers directly.
        RectTransform fail = SceneKit.Ui<RectTransform>("FailOverlay", o, false);
        SceneKit.Wire("RetryButton", fail, game.OnRetryPressed);
        SceneKit.Wire("FailHomeButton", fail, game.OnHomeBtnClicked);
        RectTransform postLevel = SceneKit.Ui<RectTransform>("PostLevelOverlay", o, false);
        SceneKit.Wire("NextLevelButton", postLevel, game.OnNextLevelBtnClicked);
        SceneKit.Wire("PostLevelHomeButton", postLevel, game.OnHomeBtnClicked);
        Canvas shareOverlay = SceneKit.Ui<Canvas>("ShareOverlay", o, false);
        Image shareTexture = SceneKit.Ui<Image>("ShareTexture", shareOverlay.transform);
        SceneKit.Wire("ShareButton", shareOverlay.transform, game.OnShareBtnPressed);
        SceneKit.Wire("ShareCloseButton", shareOverlay.transform, overlays.HideShareOverlay);
        Canvas endScreen = SceneKit.Ui<Canvas>("EndScreenOverlay", o, false);
        SceneKit.Wire("EndShareButton", endScreen.transform, game.OnEndScreenShareBtnPressed);
        SceneKit.Wire("EndCloseButton", endScreen.transform, overlays.HideEndScreenOverlay);

        // The options overlay starts inactive. Both toggles are set on before their listeners are
        // added, so that initial value does not fire OnToggleBGMSwitch or OnToggleSFXSwitch.
        SettingsScreen options = SceneKit.Ui<SettingsScreen>("OptionsOverlay", o, false);
        Transform s = options.transform;
        SceneKit.Set(options, "m_canvasGroup", s.gameObject.AddComponent<CanvasGroup>(), "m_root", SceneKit.Ui<Canvas>("Canvas", s),
            "m_bgmToggle", SceneKit.Wire("OptionsBGMToggle", s, options.OnToggleBGMSwitch, true),
            "m_sfxToggle", SceneKit.Wire("OptionsSFXToggle", s, options.OnToggleSFXSwitch, true));
        SceneKit.Wire("OptionsCloseButton", s, overlays.HideOptionsOverlay);
        // RetryCurrentLevel is a coroutine, so the button starts it on the game manager; calling
        // it alone would only create the iterator.
        SceneKit.Wire("OptionsRetryButton", s, () => game.StartCoroutine(game.RetryCurrentLevel()));
        SceneKit.Wire("OptionsHomeButton", s, game.OnHomeBtnClicked);
        SceneKit.Wire("OptionsScreenshotButton", s, game.OnScreenshotBtnPressed);

        OnboardingDialogOverlay dialog = SceneKit.Ui<OnboardingDialogOverlay>("OnboardingDialog", o, false);
        Transform d = dialog.transform;
        // Prev and Next are created active, so SceneKit.Wire can attach their listeners, and are
        // then hidden.
        Button prev = SceneKit.Wire("PrevHintButton", d, game.OnPrevHintPressed), next = SceneKit.Wire("NextHintButton", d, game.OnNextHintPressed);
        prev.gameObject.SetActive(false);
        next.gameObject.SetActive(false);
        // The dialog receives the left, right and zoom-out buttons' transforms, so those buttons
        // must be built before this call.
        SceneKit.Set(dialog, "m_window", SceneKit.Ui<RectTransform>("Window", d), "m_text", SceneKit.Ui<TextMeshProUGUI>("Text", d),
            "m_minBoxSize", new Vector2(400f, 200f), "m_tapIcon", SceneKit.Ui<Image>("TapIcon", d).gameObject,
            "m_dragIcon", SceneKit.Ui<Image>("DragIcon", d).gameObject, "m_squeezeIcon", SceneKit.Ui<Image>("SqueezeIcon", d, false).gameObject,
            "m_leftViewChangerPos", left.transform, "m_rightViewChangerPos", right.transform, "m_zoomButton", zoomOut.transform,
            "m_skipCancelBtn", SceneKit.Wire("SkipCancelButton", d, game.OnSkipCancelled), "m_skipConfirmBtn", SceneKit.Wire("SkipConfirmButton", d, game.OnSkipConfirmed),
            "m_prevBtn", prev, "m_nextBtn", next,
            "m_closeBtn", SceneKit.Wire("HintCloseButton", d, game.OnHintClosePressed));

        // The overlay manager is linked last, once every overlay piece it references exists.
        SceneKit.Set(overlays, "m_failOverlay", fail, "m_postLevelOverlay", postLevel, "m_dimOverlay", dim, "m_helpButton", help.gameObject,
            "m_onboardingDialog", dialog, "m_settingsOverlay", options, "m_shareOverlay", shareOverlay, "m_endScreenOverlay", endScreen,
            "m_shareTexture", shareTexture);

        AchievementNotification notification = SceneKit.Ui<AchievementNotification>("AchievementNotification", ui);
        SceneKit.Set(notification, "m_popup", SceneKit.Ui<CanvasGroup>("Popup", notification.transform),
            "m_textDesc", SceneKit.Ui<TextMeshProUGUI>("Description", notification.transform));

        RectTransform debugBottom = SceneKit.Ui<RectTransform>("DebugBottomCanvas", ui);
        SceneKit.Wire("SkipLevelButton", debugBottom, game.OnSkipLevelBtnClicked);
        SceneKit.Wire("ResetLevelButton", debugBottom, game.OnResetLevelPressed);
        // The game manager receives the view controller, meters, overlays, camera manager, menu
        // and both bottom canvases, so this runs after all of them are built.
        SceneKit.Set(game, "m_viewController", views, "m_meterController", meter, "m_overlayManager", overlays, "m_cameraManager", cameraManager,
            "m_menuController", menu, "m_bottomCanvasRect", bottom, "m_debugBotCanvasRect", debugBottom,
            "m_shareImageManager", share);
        // The debug tools are built last, under the same canvas, and are given the fully linked
        // game manager.
        DebugTools.Build(ui, game);
    }
}
