// The code's debug and test tools, each run through the start as example/scripts/debug-*.txt: Start.Setup()
// builds MainScene with its debug part (example/DebugTools.cs), Start.Command runs the same commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugToolTests
{
    public DebugToolTests()
    {
        Play.NewPrefs();
    }

    static void Run(params string[] p_lines) => Play.Run(p_lines);
    static T Named<T>(string p_name) where T : Component => Play.Named<T>(p_name);
    /// <summary>
    /// Pimples whose IsPoppable() is false; the spawn test finds what the panel placed with it,
    /// empty before the spawns and two entries after.
    /// </summary>
    static PimpleImpl[] NotRequired => EngineHost.SceneObjects<PimpleImpl>().Where(p => !p.IsPoppable()).ToArray();
    static MPPCameraViewController Views => Camera.main.GetComponent<MPPCameraViewController>();

    [Fact]
    public void SpawnPanel_ClickSpawnsOnCurrentView_ItsPopShowsGoodUncounted()
    {
        MPPGameManager game = Play.StartGame();
        GameObject panel = Named<RectTransform>("DebugSpawnPanel").gameObject;

        Run("click DebugSpawnButton", "click BlackheadPrefab");
        Assert.False(panel.activeSelf);
        Assert.Empty(NotRequired);
        // Left view, whitehead, right back to the front, blackhead; the expected parents show each
        // spawn lands on the view showing at its click.
        Run("click DebugSpawnButton", "click LeftButton", "wait 1", "click WhiteheadPrefab", "click RightButton", "wait 1", "click BlackheadPrefab");
        Assert.Equal(new[] { "WhiteheadPrefab(Clone) on SideL(Clone)", "BlackheadPrefab(Clone) on Front(Clone)" },
            NotRequired.Select(p => p.name + " on " + p.transform.parent.name));

        // Index 1 is the blackhead on the front view, per the order asserted just above.
        PimpleImpl blackhead = NotRequired[1];
        Run(Play.Tap(blackhead.transform.position), "wait 1");
        Run(Play.Tap(blackhead.transform.position), "wait 1");
        Assert.Equal(Pimple.Blackhead, game.GetCurrentPimpleType());
        // Four debug squeezes pop the engaged blackhead; the good overlay shows while the mega
        // meter's fill stays at 0, so this pop is not counted.
        Run("click DebugSqueezeButton", "click DebugSqueezeButton", "click DebugSqueezeButton", "click DebugSqueezeButton", "wait 1");
        Assert.True(Named<Image>("GoodOverlay").gameObject.activeSelf);
        Assert.Equal(0f, Named<MegaMeterController>("MegaMeter").transform.Find("Fill").GetComponent<Image>().fillAmount);
    }

    [Fact]
    public void DebugSqueezeAdvancesEngagedPimple_CycleHairStepsTheShownFace_ResetOnboardingBringsBackGdprAndTutorial()
    {
        MPPGameManager game = Play.StartGame();
        PimpleImpl pimple = Views.CurrentView.GetComponentsInChildren<PimpleImpl>().First();
        Run(Play.Tap(pimple.transform.position), "wait 1");
        Run(Play.Tap(pimple.transform.position), "wait 1");
        Assert.Equal(0, game.GetCurrentPimpleProgress());
        Run("click DebugSqueezeButton");
        // One DebugSqueezeButton click adds one to the engaged pimple's progress, here from 0 to
        // 1.
        Assert.Equal(1, game.GetCurrentPimpleProgress());

        Color[] colors = Resources.Load<LevelData>("LevelData/Level1").HairColorSet.Colors;
        SpriteRenderer[] hairs = EngineHost.SceneObjects<FaceController>().Select(f => f.GetComponentsInChildren<SpriteRenderer>(true).First(r => r.name == "HairTop")).ToArray();
        Color[] before = hairs.Select(h => h.color).ToArray();
        for (int i = 0; i < 2; i++)
        {
            Run("click CycleHairButton");
            // After click i only the shown face's top hair takes colors[i]; hairs of hidden faces
            // keep the colour they had before the clicks.
            Assert.All(Enumerable.Range(0, hairs.Length), k => Assert.Equal(hairs[k].gameObject.activeInHierarchy ? colors[i] : before[k], hairs[k].color));
        }
        Assert.Single(hairs, h => h.gameObject.activeInHierarchy);

        Run("click ResetOnboardingButton", "quit");
        // Reset discards the whole engine world and Setup rebuilds it, which is why the game
        // manager is looked up again below; the cleared onboarding must bring back GDPR and the
        // first run.
        EngineHost.Reset();
        Start.Setup();
        Run("wait 1");
        Assert.True(EngineHost.SceneObjects<GDPRScreen>().Single().gameObject.activeInHierarchy);
        Run("click AcceptButton", "wait 3.5", "click StartButton");
        game = EngineHost.SceneObjects<MPPGameManager>().Single();
        Assert.True(game.GetComponent<OnboardingService>() != null && game.IsFirstRun());
    }

    [Fact]
    public void ColorPickLogs_TexturePickScattersOnOpaquePixels_MegaAnimPlays_RotatorTurns_PusGrowsAndFades()
    {
        Play.StartGame();
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Capture only around the two taps, so the log holds just the colour picks' lines.
        Console.SetOut(log);
        try
        {
            // Two world points 2 units apart: the first must log red, the second blue.
            Run(Play.Tap(new Vector3(7.5f, 43.5f)), "wait 0.1", Play.Tap(new Vector3(9.5f, 43.5f)));
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal(new[] { "COLOR: " + Color.red, "COLOR: " + Color.blue }, log.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries));

        Run("click TexturePickButton", "click MegaAnimButton");
        Image[] anim = Named<MegaAnimTest>("MegaAnimTest").GetComponentsInChildren<Image>();
        Assert.All(anim, i => Assert.True(i.color.a < 0.1f));
        Transform pick = Named<TestTexturePick>("TexturePick").transform;
        Vector2[] dots = pick.GetComponentsInChildren<Transform>().Where(t => t != pick).Select(t => (Vector2)t.position).ToArray();
        Assert.True(dots.Length >= 10);
        // Dot positions × 100, rounded, are the pixel coordinates Opaque checks: a dot at (0.123,
        // 0.456) tests pixel (12, 46).
        Assert.All(dots, d => Assert.True(DebugTools.Opaque(Mathf.RoundToInt(d.x * 100f), Mathf.RoundToInt(d.y * 100f))));
        // Each dot finds only itself within 0.2 units, so no two dots lie closer than that.
        Assert.All(dots, d => Assert.True(dots.Count(e => Vector2.Distance(d, e) < 0.2f) == 1));

        Transform rotator = Named<Rotator>("DebugRotator").transform;
        float angle = rotator.eulerAngles.z;
        Run("gui Activate Pus", "wait 1");
        // The expected turn is 61 × 90 / 60 = 91.5 degrees, wrapped at 360: from 300 the rotator
        // should read 31.5, compared to one decimal place.
        Assert.Equal((angle + 61 * 90f / 60f) % 360f, rotator.eulerAngles.z, 1);
        LineRenderer pus = Named<LineRenderer>("DebugPus");
        Assert.True(pus.enabled && pus.positionCount == 15);
        Run("click FadePusButton", "wait 1");
        // Fading brings both ends of the pus line to zero alpha within the second.
        Assert.Equal(0f, pus.startColor.a);
        Assert.Equal(0f, pus.endColor.a);

        // A further 1.5 s lets the mega animation finish: its images, almost transparent after the
        // click, end fully opaque, the titles at scale 1 and the mega images near 0.54.
        Run("wait 1.5");

        Assert.All(anim, i => Assert.Equal(1f, i.color.a));
        Assert.All(new[] { "Title0", "Title1" }, t => Assert.Equal(Vector3.one, Named<Image>(t).transform.localScale));
        Assert.All(new[] { "Mega0", "Mega3" }, m => Assert.InRange(Named<Image>(m).transform.localScale.x, 0.52f, 0.56f));
    }
}
