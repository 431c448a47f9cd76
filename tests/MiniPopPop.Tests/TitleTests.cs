// The title screens' jobs (first run, links, settings, achievements, start), each run through the start:
// Start.Setup() builds and boots the game, Start.Command runs the same commands as example/scripts/*.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own PlayerPrefs file with
    /// GDPR not accepted and the intro not done, and the game is already booted.
    /// </summary>
    public TitleTests()
    {
        Play.NewPrefs(false);
        Start.Setup();
    }

    /// <summary>
    /// Reboots on the same PlayerPrefs file, because unlike Play.NewPrefs it leaves the file and
    /// its environment variable alone. A second run therefore sees what the first one saved.
    /// </summary>
    static void NewRun()
    {
        EngineHost.Reset();
        Start.Setup();
    }

    static void Run(params string[] p_lines) => Play.Run(p_lines);

    /// <summary>
    /// A screen counts as shown only while some instance is active in the hierarchy, so a screen
    /// under an inactive parent is not shown.
    /// </summary>
    static bool Shown<T>() where T : APlayableScreen => EngineHost.SceneObjects<T>().Any(s => s.gameObject.activeInHierarchy);

    /// <summary>
    /// The audio manager's first AudioSource carries the music, and the tests read the second one
    /// for sound effects.
    /// </summary>
    static AudioSource Music => MonoSingleton<MPPAudioManager>.instance.gameObject.GetComponents<AudioSource>()[0];

    [Fact]
    public void FirstRunAcceptsGdprThenSplashThenMenu_SecondRunGoesStraightToSplash()
    {
        // The GDPR screen comes up only because the constructor left AcceptGPDR unset.
        Run("wait 1");
        Assert.True(Shown<GDPRScreen>());
        Run("click AcceptButton");
        Assert.Equal(1, PlayerPrefs.GetInt("AcceptGPDR"));
        Assert.True(Shown<SplashScreen>() && !Shown<GDPRScreen>());
        Assert.True(MonoSingleton<AdsManager>.instance.IsInitialized);
        Assert.NotEmpty(MonoSingleton<MPPAchievementsTracker>.instance.GetAchievementsForDisplay());
        // 3.5 seconds is enough for the splash to hand over to the menu, while the theory below
        // waits 1.5 seconds to catch the splash itself.
        Run("wait 3.5");
        Assert.True(Shown<MainMenuScreen>() && !Shown<SplashScreen>());
        Assert.True(Music.isPlaying && Music.clip.name == "Audio/BGM/Title");
        Assert.True(MonoSingleton<AdsManager>.instance.IsBannerShown);

        // quit followed by NewRun closes and reopens the game on the same prefs. The saved
        // AcceptGPDR then makes the second run skip GDPR.
        Run("quit");
        NewRun();
        Run("wait 0.5");
        Assert.True(Shown<SplashScreen>() && !Shown<GDPRScreen>());
    }

    [Fact]
    public void LinksOpenTheirAddresses()
    {
        // Opened links are read from the console, so stdout is captured. The finally block
        // restores it even when a command throws, so later tests don't keep writing into this
        // buffer.
        StringWriter output = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(output);
        try
        {
            Run("wait 1", "click TermsButton", "click PrivacyButton", "click AcceptButton", "wait 3.5",
                "click FacebookButton", "click TwitterButton", "click InstagramButton");
        }
        finally
        {
            Console.SetOut(stdout);
        }
        foreach (string url in new[] { "http://studio.example/terms_of_service.html", "http://studio.example/privacy.html",
            "https://www.facebook.com/exampleapp/", "https://twitter.com/exampleapp", "https://www.instagram.com/exampleapp/" })
        {
            Assert.Contains(url, output.ToString());
        }
    }

    [Fact]
    public void SettingsTogglesSaveAndSwitchAudio_ANewRunKeepsThem()
    {
        Run("wait 1", "click AcceptButton", "wait 3.5", "click OptionsButton", "wait 1");
        Assert.True(Shown<SettingsScreen>() && !Shown<MainMenuScreen>());
        Assert.True(Music.isPlaying);
        // Music was playing just before, so turning BGM off must stop it at once as well as save
        // the setting.
        Run("toggle BGMToggle", "toggle SFXToggle");
        Assert.Equal(0, PlayerPrefs.GetInt("bgmIsOn"));
        Assert.Equal(0, PlayerPrefs.GetInt("sfxIsOn"));
        Assert.False(Music.isPlaying);
        Run("click CloseButton");
        Assert.True(Shown<MainMenuScreen>() && !Shown<SettingsScreen>());
        // NewPrefs(false) left Intro unset, and setting it here lets StartButton go straight into
        // the game.
        PlayerPrefs.SetInt("Intro", 1);
        Run("click StartButton", "wait 2", "tap 439 1070");   // an eye poke: its voice is an SFX
        // The trigger shows the tap hit the eye, so the empty one-shot below comes from SFX being
        // off and not from a missed tap.
        Assert.Equal("OnEyePoked", Camera.main.GetComponent<MPPCameraViewController>().CurrentView.GetComponent<Animator>().lastTrigger);
        Assert.Null(MonoSingleton<MPPAudioManager>.instance.gameObject.GetComponents<AudioSource>()[1].lastOneShot);

        Run("quit");
        NewRun();
        Run("wait 3.5");
        Assert.True(Shown<MainMenuScreen>());
        Assert.False(Music.isPlaying);
        Run("click OptionsButton");
        Assert.False(EngineHost.SceneObjects<Toggle>().Single(t => t.name == "BGMToggle").isOn);
        Assert.False(EngineHost.SceneObjects<Toggle>().Single(t => t.name == "SFXToggle").isOn);
    }

    [Theory]
    [InlineData("GDPRScreen", new[] { "wait 1" })]
    [InlineData("SplashScreen", new[] { "wait 1", "click AcceptButton", "wait 1.5" })]
    [InlineData("MainMenuScreen", new[] { "wait 1", "click AcceptButton", "wait 3.5" })]
    [InlineData("SettingsScreen", new[] { "wait 1", "click AcceptButton", "wait 3.5", "click OptionsButton", "wait 1" })]
    [InlineData("AchievementsScreen", new[] { "wait 1", "click AcceptButton", "wait 3.5", "click AchievementsButton", "wait 1" })]
    public void AScreenWithNoCanvasGroupAssignedFindsItsOwnAndFadesIn(string p_screen, string[] p_commands)
    {
        // BuildTitle is private, so it is fetched by reflection. It is registered as the scene
        // builder together with a step that clears the target screen's m_canvasGroup before any
        // command runs.
        Action build = (Action)typeof(TitleScenes).GetMethod("BuildTitle", BindingFlags.NonPublic | BindingFlags.Static).CreateDelegate(typeof(Action));
        EngineHost.RegisterScene("TitleScene", () => { build(); SceneKit.Set(Play.Named<ABasicUIScreen>(p_screen), "m_canvasGroup", null); });
        Run(p_commands);
        ABasicUIScreen screen = Play.Named<ABasicUIScreen>(p_screen);
        Assert.True(screen.gameObject.activeInHierarchy);
        // The screen must have found a CanvasGroup among its children and faded it fully in, to
        // alpha 1.
        Assert.Equal(1f, screen.GetComponentInChildren<CanvasGroup>().alpha);
    }

    [Fact]
    public void AchievementsListsOneItemPerAchievement_BackReturnsToMenu()
    {
        Run("wait 1", "click AcceptButton", "wait 3.5", "click AchievementsButton");
        Assert.True(Shown<AchievementScreen>());
        List<AchievementDisplay> displays = MonoSingleton<MPPAchievementsTracker>.instance.GetAchievementsForDisplay();
        List<UiAchievementItem> items = EngineHost.SceneObjects<UiAchievementItem>().Where(i => i.gameObject.activeInHierarchy).ToList();
        Assert.Equal(displays.Count, items.Count);
        // At least one achievement has no counter (currentCount -1), so the hidden-bar branch
        // below is exercised.
        Assert.Contains(displays, d => d.currentCount == -1);
        // Items and displays are matched by index, so this relies on the scene listing items in
        // the tracker's order.
        for (int i = 0; i < items.Count; i++)
        {
            Transform item = items[i].transform;
            // Nothing is unlocked on this fresh prefs file, so every emblem shows the inactive
            // sprite.
            Assert.Equal("EmblemInactive", item.Find("Emblem").GetComponent<Image>().overrideSprite.name);
            Assert.Equal(displays[i].description, item.Find("Description").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(displays[i].currentCount >= 0, item.Find("Bar").gameObject.activeSelf);
            if (displays[i].currentCount >= 0)
            {
                Assert.Equal(displays[i].currentCount + " / " + displays[i].goal, item.Find("Bar").Find("Count").GetComponent<TextMeshProUGUI>().text);
            }
        }
        Run("click BackButton");
        Assert.True(Shown<MainMenuScreen>() && !Shown<AchievementScreen>());
    }

    [Fact]
    public void StartShowsLoadingThenMainSceneWithGameScreen()
    {
        Run("wait 1", "click AcceptButton", "wait 3.5", "click StartButton");
        GameObject overlay = EngineHost.SceneObjects<Canvas>().Single(c => c.name == "LoadingOverlay").gameObject;
        Assert.True(overlay.activeSelf);
        Run("wait 1");
        // One second covers the load: by then MainScene is active and the overlay object read
        // before the load is inactive again.
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.True(Shown<GameScreen>() && !Shown<MainMenuScreen>());
        Assert.False(overlay.activeSelf);
    }
}
