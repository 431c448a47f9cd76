// Playing through levels, each job run through the start: Start.Setup() boots with GDPR accepted and the
// intro done, Start.Command runs the commands of example/scripts/level-*.txt (taps, pinches, held fingers, clicks).
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    public LevelTests()
    {
        // xUnit makes a new instance for each fact, so every test starts from fresh prefs at level
        // index 0.
        Play.NewPrefs();
    }

    static void Run(params string[] p_lines) => Play.Run(p_lines);
    static MPPCameraViewController Views => Camera.main.GetComponent<MPPCameraViewController>();
    static T Named<T>(string p_name) where T : Component => Play.Named<T>(p_name);
    static bool Shown(string p_name) => Named<RectTransform>(p_name).gameObject.activeSelf;
    /// <summary>
    /// Fill is the meter image's fillAmount; on level 1 each popped whitehead adds 0.25, as
    /// asserted below.
    /// </summary>
    static float Fill => Named<MegaMeterController>("MegaMeter").transform.Find("Fill").GetComponent<Image>().fillAmount;
    static string Music => MonoSingleton<MPPAudioManager>.instance.gameObject.GetComponents<AudioSource>()[0].clip.name;
    static TextMeshProUGUI Notice => Named<AchievementNotification>("AchievementNotification").GetComponentInChildren<TextMeshProUGUI>(true);
    /// <summary>
    /// Only poppable pimples of type T on the shown face are listed, so pimples that have been
    /// popped drop out of the list.
    /// </summary>
    static T[] OnView<T>() where T : PimpleImpl => Views.CurrentView.GetComponentsInChildren<T>().Where(p => p.IsPoppable()).ToArray();

    /// <summary>A command at a world point: "pinch X Y R1 R2 0.1" or "down ID X Y".</summary>
    static string At(string p_command, Vector3 p_world, float p_dx, string p_rest)
    {
        // The world point is turned into screen pixels; a "down" command shifts x by p_dx and
        // drops p_rest, and any other command appends p_rest after the point.
        Vector3 s = Camera.main.WorldToScreenPoint(p_world);
        return p_command.Contains("down") ? FormattableString.Invariant($"{p_command} {s.x + p_dx} {s.y}")
            : FormattableString.Invariant($"{p_command} {s.x} {s.y} {p_rest}");
    }

    /// <summary>Zooms onto p_pimple and engages it (two taps), then p_pinches pinches (radii in pixels, as the start takes them).</summary>
    static void Squeeze(PimpleImpl p_pimple, int p_pinches, string p_radii, bool p_zoomOut = true)
    {
        // A blackhead gets three taps before the pinches and any other pimple gets two.
        Engage(p_pimple, p_pimple is Blackhead ? 3 : 2);
        // Each pinch is centred on the pimple's current screen point and runs between the two
        // radii in 0.1 s, followed by a one-second wait.
        for (int i = 0; i < p_pinches; i++) Run(At("pinch", p_pimple.transform.position, 0f, p_radii + " 0.1"), "wait 1");
        // The 3 s wait lets the pop play out before the optional zoom-out; with p_zoomOut false
        // the camera stays where it is.
        Run("wait 3");
        if (p_zoomOut) Run("click ZoomOutButton", "wait 1");
    }

    /// <summary>p_taps taps on p_pimple, a second apart: the first zooms onto it, the second engages it.</summary>
    static void Engage(PimpleImpl p_pimple, int p_taps = 2)
    {
        for (int i = 0; i < p_taps; i++) Run(Play.Tap(p_pimple.transform.position), "wait 1");
    }

    static void Pop(PimpleImpl p_pimple, bool p_zoomOut = true)
    {
        // Blackheads are pinched from 178 to 112 px and others from 130 to 37 px, three times
        // each.
        if (p_pimple is Blackhead) Squeeze(p_pimple, 3, "178 112", p_zoomOut);
        else Squeeze(p_pimple, 3, "130 37", p_zoomOut);
    }

    /// <summary>The first required pimple on the shown view, turning the head (LeftButton) until one shows; null when none is left.</summary>
    static PimpleImpl NextPimple()
    {
        // At most four views are checked; the loop's step clicks Left only after a view turns out
        // empty, so a hit on the shown face costs no turn.
        for (int i = 0; i < 4; i++, Run("click LeftButton", "wait 1"))
        {
            if (OnView<PimpleImpl>().Length > 0) return OnView<PimpleImpl>()[0];
        }
        return null;
    }

    /// <summary>Pops the four front whiteheads; the fourth fills the meter and brings the mega. Returns the fills seen.</summary>
    static float[] PopFourWhiteheads()
    {
        // The first three pops zoom out (i < 3) and the fourth skips it; each entry is the fill
        // read right after its pop.
        return Enumerable.Range(0, 4).Select(i => { Pop(OnView<MPPWhitehead>()[0], i < 3); return Fill; }).ToArray();
    }

    /// <summary>Engages the mega whitehead and holds the pinch so its meter stays in the sweet spot until it pops.</summary>
    static void PopMega(MPPGameManager p_game, MPPMegaWhiteHead p_mega)
    {
        Vector3 at = p_mega.transform.position;
        Engage(p_mega);
        Run("wait 0.5");
        // Fingers 0 and 1 go down 52 px either side of the mega's screen point, which is computed
        // after engaging so it uses the zoomed camera.
        string[] hold = { At("down 0", at, -52f, null), At("down 1", at, 52f, null) };
        // Up to seven stages run, and each stage first checks the flag so the loop stops once the
        // mega is gone.
        for (int stage = 0; stage < 7 && p_game.HasActiveMega; stage++)
        {
            // Each stage is one 3.5 s hold followed by seven short holds of 0.27 s with 0.57 s
            // gaps.
            Run(hold[0], hold[1], "wait 3.5", "up 0", "up 1");
            for (int i = 0; i < 7; i++) Run(hold[0], hold[1], "wait 0.27", "up 0", "up 1", "wait 0.57");
        }
        Run("wait 3");
    }

    /// <summary>Steps frames for up to p_seconds until p_condition holds; whether it did.</summary>
    static bool Within(float p_seconds, Func<bool> p_condition)
    {
        // One frame is stepped at a time; the condition is checked once more after the loop, so a
        // change in the very last frame still counts.
        for (float t = 0f; t < p_seconds; t += EngineHost.FrameTime)
        {
            if (p_condition()) return true;
            EngineHost.Step();
        }
        return p_condition();
    }

    [Fact]
    public void PopsFillTheMeter_FullMeterBringsTheMegaAndLocksTheView_MegaPopCountsAndUnlocks()
    {
        MPPGameManager game = Play.StartGame();
        // The first three pops give 0.25, 0.5 and 0.75; the fourth's reading is left out, and the
        // meter shows 1 once the mega is up.
        Assert.Equal(new[] { 0.25f, 0.5f, 0.75f }, PopFourWhiteheads().Take(3));
        Assert.Equal(FaceMood.Neutral, Views.GetMood());
        // The mega overlay appears within 6 s of the fourth pop, and 6 s after that the mega is
        // active and the view is locked.
        Assert.True(Within(6f, () => Named<Image>("MegaOverlay").gameObject.activeSelf));
        Run("wait 6");
        Assert.Equal(1f, Fill);
        Assert.True(game.HasActiveMega && Views.IsViewLocked && !Named<CanvasGroup>("ViewChanger").interactable);
        Assert.Equal(ZoomLevel.First, Camera.main.GetComponent<MPPCameraManager>().CurrentZoom);
        Assert.True(Named<SpriteRenderer>("MegaActive").gameObject.activeSelf && !Named<SpriteRenderer>("MegaInactive").gameObject.activeSelf);
        Assert.Equal(-35f, Named<TextMeshProUGUI>("FindMegaText").transform.localPosition.y, 3);
        Assert.EndsWith("Mega", Music);
        MPPMegaWhiteHead mega = Views.CurrentView.GetComponentInChildren<MPPMegaWhiteHead>();
        Assert.Equal(HeadView.Front, Views.CurrentHeadView);

        PopMega(game, mega);
        // The Whitehead_Mega pref reads 1 after this single mega pop.
        Assert.Equal(1, PlayerPrefs.GetInt("Whitehead_Mega"));
        Assert.False(game.HasActiveMega || Views.IsViewLocked);
        Assert.EndsWith("Level1", Music);
        Assert.Equal("X0", Named<TextMeshProUGUI>("MegaText").text);
        // The mega pop sets the meter back to zero and the multiplier text to "X0".
        Assert.Equal(0f, Fill);
        Assert.True(Named<SpriteRenderer>("MegaInactive").gameObject.activeSelf);
        Run("click ZoomOutButton", "wait 1");
        Pop(NextPimple());
        // The next ordinary pop fills a quarter again, so the meter counts up from zero once more.
        Assert.Equal(0.25f, Fill);
    }

    [Fact]
    public void PoppingEveryRequiredPimpleCompletesTheLevel_NextSetsUpLevel2_SkipGoesOnAtOnce()
    {
        MPPGameManager game = Play.StartGame();
        PopFourWhiteheads();
        Run("wait 6");
        PopMega(game, Views.CurrentView.GetComponentInChildren<MPPMegaWhiteHead>());
        Run("click ZoomOutButton", "wait 1");
        // Pops go on while any poppable pimple is left on any face, with NextPimple turning the
        // head to find each one.
        while (EngineHost.SceneObjects<PimpleImpl>().Any(p => p.IsPoppable()))
        {
            Pop(NextPimple());
        }
        Assert.Equal(HeadView.Front, Views.CurrentHeadView);
        Assert.True(Named<ParticleSystem>("CleanFaceParticles").isPlaying);
        Assert.Equal(ZoomLevel.First, Camera.main.GetComponent<MPPCameraManager>().CurrentZoom);
        // CurrentLevel is still 0 when the post-level overlay comes up, but the save already holds
        // index 1.
        Assert.Equal(0, game.CurrentLevel);
        Assert.True(Within(3f, () => Shown("PostLevelOverlay")));
        Run("wait 2");
        Assert.False(Named<Canvas>("EndScreenOverlay").gameObject.activeSelf);
        Assert.Contains("\"currentLevel\":1", PlayerPrefs.GetString("game_data"));

        Run("click NextLevelButton", "wait 3");
        Assert.False(Shown("PostLevelOverlay"));
        Assert.Equal(1, game.CurrentLevel);
        Assert.Equal("LVL\n2", Named<TextMeshProUGUI>("LevelText").text);
        Assert.Equal(4, EngineHost.SceneObjects<FaceController>().Count);
        // Level index 1 is shown as "LVL\n2" and again has four faces and eight poppable pimples.
        Assert.Equal(8, EngineHost.SceneObjects<PimpleImpl>().Count(p => p.IsPoppable()));

        Run("click SkipLevelButton");
        // SkipLevelButton writes index 2 to the save at once, before any wait; the screen shows
        // "LVL\n3" 3 s later.
        Assert.Contains("\"currentLevel\":2", PlayerPrefs.GetString("game_data"));
        Run("wait 3");
        Assert.Equal("LVL\n3", Named<TextMeshProUGUI>("LevelText").text);
        Assert.Equal(4, EngineHost.SceneObjects<FaceController>().Count);
    }

    [Fact]
    public void FiveHurtsShowBadAndTheFailOverlay_RetryHidesItAndResetsThePimple()
    {
        MPPGameManager game = Play.StartGame();
        MPPWhitehead whitehead = OnView<MPPWhitehead>()[0];
        // The first tap zooms and the second engages; taps three to six are the first four hurts,
        // and the tap that follows is the fifth.
        Engage(whitehead, 6);
        Assert.False(Shown("FailOverlay"));
        Run(Play.Tap(whitehead.transform.position));
        Assert.True(Within(3f, () => Named<Image>("BadOverlay").gameObject.activeSelf));
        Assert.True(Within(5f, () => Shown("FailOverlay")));
        Run("wait 2", "click RetryButton", "wait 1");
        Assert.False(Shown("FailOverlay"));
        Assert.Equal(Pimple.Whitehead, game.GetCurrentPimpleType());
        // Retry leaves the same whitehead engaged, so three pinches pop it with no new taps, and
        // the meter counts it.
        for (int i = 0; i < 3; i++) Run(At("pinch", whitehead.transform.position, 0f, "130 37 0.1"), "wait 1");
        Run("wait 3");
        Assert.Equal(0.25f, Fill);
    }

    [Fact]
    public void HomeReturnsToTheMenuWithOneOfEachSingleton_ResetReloadsTheSameLevel()
    {
        MPPGameManager game = Play.StartGame();
        Pop(OnView<MPPWhitehead>()[0]);
        Assert.Equal(0.25f, Fill);
        Run("click ResetLevelButton", "wait 3");
        // ResetLevelButton reloads the scene: the old manager is destroyed, so == null is true,
        // and exactly one new manager is found.
        Assert.True(game == null);
        game = EngineHost.SceneObjects<MPPGameManager>().Single();
        Assert.Equal(0, game.CurrentLevel);
        Assert.Equal(0f, Fill);
        Assert.Equal(8, EngineHost.SceneObjects<PimpleImpl>().Count(p => p.IsPoppable()));

        Run("click OptionsButton", "wait 1", "click OptionsHomeButton", "wait 3");
        Assert.Equal("TitleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Empty(EngineHost.SceneObjects<MPPGameManager>());
        Assert.True(Named<MainMenuScreen>("MainMenuScreen").gameObject.activeInHierarchy);
        // Back at the title, each of these managers exists exactly once, so coming home does not
        // duplicate them.
        Assert.Single(EngineHost.SceneObjects<MPPAudioManager>());
        Assert.Single(EngineHost.SceneObjects<MPPAchievementsTracker>());
        Assert.Single(EngineHost.SceneObjects<MPPScreenManager>());
        Assert.Single(EngineHost.SceneObjects<MPPGameLoopManager>());
        Run("click StartButton", "wait 2");
        Assert.Equal(0, EngineHost.SceneObjects<MPPGameManager>().Single().CurrentLevel);
    }

    [Fact]
    public void PopsAndMegaUnlocksSlideTheNotificationInAndOut_TheListShowsTheCounts()
    {
        MPPGameManager game = Play.StartGame();
        PopFourWhiteheads();
        // POP_Whitehead's stored progress counts all four pops.
        Assert.Equal(4, JsonUtility.FromJson<AchievementProgress>(PlayerPrefs.GetString("POP_Whitehead")).currentCount);
        Run("wait 6");
        RectTransform popup = Named<CanvasGroup>("Popup").GetComponent<RectTransform>();
        Assert.False(popup.gameObject.activeSelf);
        MPPMegaWhiteHead mega = Views.CurrentView.GetComponentInChildren<MPPMegaWhiteHead>();
        Engage(mega, 1);
        // Engage with one tap only zooms onto the mega; this second tap engages it and brings the
        // discovery notice.
        Run(Play.Tap(mega.transform.position));
        Assert.True(Within(2f, () => popup.gameObject.activeSelf));
        Assert.Equal("Discover the Mega Whitehead", Notice.text);
        Run("wait 0.3");
        // The popup rests at y −180 while shown, and 3.3 s later it is hidden at y 160.
        Assert.Equal(-180f, popup.anchoredPosition.y, 1);
        Assert.True(JsonUtility.FromJson<AchievementProgress>(PlayerPrefs.GetString("UNLOCK_Whitehead_Mega")).isDone);
        Run("wait 3.3");
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(160f, popup.anchoredPosition.y, 1);

        Run("click ZoomOutButton", "wait 1");
        PopMega(game, mega);
        Assert.Equal("Pop 1 Mega Whiteheads", Notice.text);
        Run("click OptionsButton", "wait 1", "click OptionsHomeButton", "wait 3", "click AchievementsButton", "wait 1");
        // Each active achievement item gives "description count", for example "Pop 10 Whiteheads 4
        // / 10" after the four pops.
        string[] shown = EngineHost.SceneObjects<UiAchievementItem>().Where(i => i.gameObject.activeInHierarchy)
            .Select(i => i.transform.Find("Description").GetComponent<TextMeshProUGUI>().text + " " + i.transform.Find("Bar/Count").GetComponent<TextMeshProUGUI>().text).ToArray();
        Assert.Contains("Pop 10 Whiteheads 4 / 10", shown);
        Assert.Contains("Pop 5 Mega Whiteheads 0 / 5", shown);
    }

    [Fact]
    public void MenuShowsAndHidesItsButtons_OptionsAndShareOverlays_EndScreenAfterLevel5Shares()
    {
        // Index 4 is level 5, whose completion brings up the end screen.
        PlayerPrefs.SetString("game_data", "{\"currentLevel\":4,\"hairIndex\":-1,\"hasAccessory\":-1}");
        MPPGameManager game = Play.StartGame();
        ShareImageManager share = Named<ShareImageManager>("ShareImageManager");
        Run("click MenuButton", "wait 1");
        Transform menu = Named<GameMenuController>("GameMenu").transform;
        // The first MenuButton click shrinks the menu items to scale zero, and the second brings
        // them back to one.
        Assert.Equal(Vector3.zero, menu.Find("OptionsButton").localScale);
        Run("click MenuButton", "wait 1");
        Assert.Equal(Vector3.one, menu.Find("HelpButton").localScale);

        Run("click OptionsButton", "wait 1");
        Assert.True(Named<SettingsScreen>("OptionsOverlay").gameObject.activeSelf);
        Run("toggle OptionsBGMToggle");
        // Toggling background music off writes bgmIsOn = 0.
        Assert.Equal(0, PlayerPrefs.GetInt("bgmIsOn"));
        Run("click OptionsCloseButton", "wait 1");
        Assert.False(Named<SettingsScreen>("OptionsOverlay").gameObject.activeSelf);

        Run("click ScreenshotButton", "wait 0.5");
        Assert.True(Named<Canvas>("ShareOverlay").gameObject.activeSelf);
        Assert.NotNull(Named<Image>("ShareTexture").overrideSprite);
        // The image shown is the very texture object ShareImageManager last produced.
        Assert.Same(share.LastImage, Named<Image>("ShareTexture").overrideSprite.texture);
        Run("click ShareButton", "click ShareCloseButton", "wait 1");
        Assert.Equal(1, share.ShareCount);
        Assert.False(Named<Canvas>("ShareOverlay").gameObject.activeSelf);

        // Level 5's pops, through the game's own success path, end the fifth level: the end screen shows with the post-level overlay.
        for (int i = 0; i < 9; i++)
        {
            // Nine successes are fed straight into OnPimpleSuccess, the fifth as the blackhead
            // cluster mega, each given 5 s to play out.
            game.StartCoroutine(game.OnPimpleSuccess(i == 4 ? Pimple.Mega_BlackheadCluster : Pimple.Blackhead, true));
            Run("wait 5");
        }
        Assert.True(Within(5f, () => Named<Canvas>("EndScreenOverlay").gameObject.activeSelf && Shown("PostLevelOverlay")));
        Run("click EndShareButton", "click EndCloseButton", "wait 1");
        Assert.Equal(2, share.ShareCount);
        Assert.False(Named<Canvas>("EndScreenOverlay").gameObject.activeSelf);
        // Once the end screen closes, CurrentLevel is 5, the index after level 5's index of 4.
        Assert.Equal(5, game.CurrentLevel);
    }

    [Fact]
    public void InterstitialAtLevelStartAndEvery240s_60sMoreWhileAMegaIsEngaged()
    {
        MPPGameManager game = Play.StartGame();
        AdsManager ads = MonoSingleton<AdsManager>.instance;
        Assert.True(ads.IsBannerShown);
        Assert.Equal(1, ads.InterstitialsShown);
        // A banner and one interstitial come with the level start; the second interstitial arrives
        // within 241 s, that is the 240 s interval plus a second.
        Assert.True(Within(241f, () => ads.InterstitialsShown == 2));
        float shown = Time.time;
        PopFourWhiteheads();
        Run("wait 6");
        MPPMegaWhiteHead mega = Views.CurrentView.GetComponentInChildren<MPPMegaWhiteHead>();
        Engage(mega);
        Assert.Equal(Pimple.Whitehead_Mega, game.GetCurrentPimpleType());
        // The wait runs up to 250 s after the second interstitial; with the mega engaged, none
        // comes at the 240 s mark.
        Run("wait " + (shown + 250f - Time.time).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Assert.Equal(2, ads.InterstitialsShown);
        Run("click ZoomOutButton");
        Assert.True(Within(60f, () => ads.InterstitialsShown == 3));
        // Once the zoom-out releases the mega, the third interstitial comes 300 s after the
        // second, which is 60 s past the usual 240.
        Assert.Equal(300f, Time.time - shown, 0);
    }
}
