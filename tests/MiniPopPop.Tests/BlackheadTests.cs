// The blackhead-like pimples: each kind pops through the start (Start.Setup / Start.Command): spawned on the front view by
// the game manager's debug spawn (what DebugSpawnManager's buttons call), tapped twice to zoom onto it and engage it,
// then the kind's gestures, aimed at the objects' screen positions (the pimple sits at the screen centre once engaged).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BlackheadTests : IDisposable
{
    /// <summary>
    /// Collects everything the game writes to the console while a test runs; AssertPopped and the
    /// other checks search it for the game's log lines.
    /// </summary>
    readonly StringWriter m_log = new StringWriter();
    /// <summary>
    /// The writer in place before the test, put back by Dispose so later tests and the runner write
    /// to it again.
    /// </summary>
    readonly TextWriter m_stdout = Console.Out;

    public BlackheadTests()
    {
        Play.NewPrefs();
        // Console.Out is process-wide, which works here only because the assembly runs its tests
        // one at a time.
        Console.SetOut(m_log);
    }

    public void Dispose()
    {
        Console.SetOut(m_stdout);
    }

    /// <summary>Starts level 1, spawns p_prefab on the front view, zooms onto it and engages it.</summary>
    static T Engage<T>(string p_prefab) where T : PimpleImpl
    {
        MPPGameManager game = Play.StartGame("wait 2.5");
        T pimple = game.SpawnDebugPimple(p_prefab).GetComponent<T>();
        Play.Run("wait 0.5", Play.Tap(pimple.transform.position), "wait 1");
        // The engaging tap is built in its own Run, so Play.Tap is called only after the first
        // tap's zoom and wait have played out; arguments are evaluated before Run begins.
        Play.Run(Play.Tap(pimple.transform.position), "wait 1");
        return pimple;
    }

    /// <summary>World distance to screen pixels at the current zoom.</summary>
    static float Px(float p_world) => p_world * Screen.height * 0.5f / Camera.main.orthographicSize;

    static string At(Vector3 p_world)
    {
        // Formatted with the invariant culture so a comma-decimal machine cannot turn 12.5 into
        // 12,5 inside the space-separated command text.
        Vector3 s = Camera.main.WorldToScreenPoint(p_world);
        return FormattableString.Invariant($"{s.x} {s.y}");
    }

    /// <summary>A horizontal pinch around p_world, fingers from p_from to p_to world units off it, then a wait.</summary>
    static void Pinch(Vector3 p_world, float p_from, float p_to, float p_seconds, float p_wait)
    {
        // Px turns the finger offsets into pixels: an orthographic view spans 2 × orthographicSize
        // world units over Screen.height pixels, so at a height of 1920 and size 5 an offset of
        // 0.19 becomes 0.19 × 1920 × 0.5 / 5 = 36.48 px. A p_to smaller than p_from closes the
        // fingers; equal values hold them still.
        Play.Run(FormattableString.Invariant($"pinch {At(p_world)} {Px(p_from)} {Px(p_to)} {p_seconds}"), FormattableString.Invariant($"wait {p_wait}"));
    }

    /// <summary>
    /// Screen point for EngineHost's direct finger calls, which take a Vector2; the z of
    /// WorldToScreenPoint is dropped.
    /// </summary>
    static Vector2 Screen2(Vector3 p_world) => Camera.main.WorldToScreenPoint(p_world);

    void AssertPopped(Pimple p_kind)
    {
        Play.Run("wait 1");
        // Carriage returns are removed so either line ending matches, and the newline after the
        // kind pins it to the end of the line, so Blackhead does not also accept a line ending in
        // Blackhead_Cluster.
        Assert.Contains("MPPGameManager: Popped a non-debug " + p_kind + "\n", m_log.ToString().Replace("\r", ""));
    }

    [Fact]
    public void Blackhead_TapThenThreePinches_KernelFlungOffScreen()
    {
        Blackhead blackhead = Engage<Blackhead>("BlackheadPrefab");
        Play.Run(Play.Tap(blackhead.transform.position), "wait 0.5");
        // Three closing pinches, fingers going from 0.19 to 0.12 world units either side of the
        // blackhead in 0.1 s, each followed by 0.6 s.
        for (int i = 0; i < 3; i++) Pinch(blackhead.transform.position, 0.19f, 0.12f, 0.1f, 0.6f);
        AssertPopped(Pimple.Blackhead);
        Draggable kernel = blackhead.GetComponentInChildren<Draggable>();
        Assert.True(kernel.enabled);
        Vector3 s = Camera.main.WorldToScreenPoint(kernel.transform.position);
        // A 500 px upward drag in 0.1 s, a fast flick of the freed kernel.
        Play.Run(FormattableString.Invariant($"drag {s.x} {s.y} {s.x} {s.y + 500} 0.1"), "wait 1");
        // Uses == rather than Assert.Null: a destroyed Unity object equals null only through
        // UnityEngine.Object's overloaded operator, while the C# reference stays set.
        Assert.True(kernel == null);
    }

    [Fact]
    public void Blackhead_LastPinchLocksZoomOutWhileTheKernelComesUp()
    {
        Blackhead blackhead = Engage<Blackhead>("BlackheadPrefab");
        Play.Run(Play.Tap(blackhead.transform.position), "wait 0.5");
        for (int i = 0; i < 2; i++) Pinch(blackhead.transform.position, 0.19f, 0.12f, 0.1f, 0.6f);
        UnityEngine.UI.Button zoomOut = Play.Named<UnityEngine.UI.Button>("ZoomOutButton");
        Assert.True(zoomOut.interactable);
        // No wait after the third pinch, so the checks below see the moment right after it:
        // nothing has popped yet, but zoom-out is already locked.
        Pinch(blackhead.transform.position, 0.19f, 0.12f, 0.1f, 0f);
        Assert.DoesNotContain("Popped", m_log.ToString());
        Assert.False(zoomOut.interactable);
    }

    [Theory]
    [InlineData("BlackheadClusterPrefab", Pimple.Blackhead_Cluster, "good")]
    [InlineData("MegaBlackheadClusterPrefab", Pimple.Mega_BlackheadCluster, "well done")]
    public void BlackheadCluster_InnerFirstHurts_OuterNodesThenInnerPopIt_AMegaIsWellDone(string p_prefab, Pimple p_kind, string p_overlay)
    {
        BlackheadCluster cluster = Engage<BlackheadCluster>(p_prefab);
        BlackheadClusterNode[] nodes = cluster.GetComponentsInChildren<BlackheadClusterNode>();
        // The nodes that cannot be touched yet are the inner ones; pinching one first must raise
        // the overlay, and the 2 s wait passes before the outer nodes are worked.
        Pinch(nodes.First(n => !n.CanBeTouched).transform.position, 0.044f, 0.016f, 0.05f, 0.2f);
        Assert.True(Play.Named<UnityEngine.UI.Image>("SqueezeSmallFirstOverlay").gameObject.activeSelf);
        Play.Run("wait 2");
        // At most 30 pinches so a node that never pops ends the loop rather than hanging it; each
        // round takes the first unpopped node that can be touched, and First throws if none can.
        for (int i = 0; i < 30 && nodes.Any(n => !n.IsPopped); i++)
        {
            Pinch(nodes.First(n => !n.IsPopped && n.CanBeTouched).transform.position, 0.044f, 0.016f, 0.05f, 0.7f);
        }
        AssertPopped(p_kind);
        // The praise is read from the log: a plain cluster logs good, a mega cluster well done.
        Assert.Contains("Show " + p_overlay + " overlay!", m_log.ToString());
    }

    [Fact]
    public void MegaIceberg_TapThenPinchesShowTheKernel()
    {
        MegaIceberg iceberg = Engage<MegaIceberg>("MegaIcebergPrefab");
        Play.Run(Play.Tap(iceberg.transform.position), "wait 0.5");
        // The tap alone frees no Draggable; the eight pinches below must bring the kernel out as
        // one.
        Assert.Null(iceberg.GetComponentInChildren<Draggable>());
        for (int i = 0; i < 8; i++) Pinch(iceberg.transform.position, 0.28f, 0.18f, 0.1f, 0.6f);
        Assert.NotNull(iceberg.GetComponentInChildren<Draggable>());
        AssertPopped(Pimple.Mega_Iceberg);
    }

    [Fact]
    public void MegaTarToothpaste_SqueezeThenPullDownUntilLongEnough()
    {
        MPPMegaTarToothpaste tar = Engage<MPPMegaTarToothpaste>("MegaTarToothpastePrefab");
        Assert.True(Play.Named<UnityEngine.UI.Image>("SqueezeThenPullOverlay").gameObject.activeSelf);
        Vector3 c = tar.transform.position;
        for (int i = 0; i < 6; i++)
        {
            Pinch(c, 0.28f, 0.18f, 0.1f, 0.5f);
            // Each round squeezes, then drags from 0.25 to 0.6 world units below the centre in 0.2
            // s; six rounds must make the tar long enough to pop.
            Play.Run(FormattableString.Invariant($"drag {At(c - Vector3.up * 0.25f)} {At(c - Vector3.up * 0.6f)} 0.2"), "wait 1.2");
        }
        AssertPopped(Pimple.Mega_TarToothpaste);
    }

    [Fact]
    public void MegaTarToothpaste_SqueezeLiftOneFingerThenPullWithTheOther_ThePullCounts()
    {
        MPPMegaTarToothpaste tar = Engage<MPPMegaTarToothpaste>("MegaTarToothpastePrefab");
        Vector3 c = tar.transform.position;
        // Fingers are driven directly rather than through commands, so one can be lifted
        // mid-gesture while the other stays down.
        EngineHost.FingerDown(0, Screen2(c - Vector3.right * 0.28f));
        EngineHost.FingerDown(1, Screen2(c + Vector3.right * 0.28f));
        EngineHost.Step();
        // Closes both fingers 0.02 world units per Step: d runs 0.26, 0.24, 0.22, 0.20, 0.18 and
        // stops before 0.16, leaving finger 0 at 0.18 left of the centre.
        for (float d = 0.26f; d > 0.17f; d -= 0.02f)
        {
            EngineHost.FingerMove(0, Screen2(c - Vector3.right * d));
            EngineHost.FingerMove(1, Screen2(c + Vector3.right * d));
            EngineHost.Step();
        }
        // f is where finger 0 rests, so after finger 1 lifts, the same finger continues into a
        // downward pull of 0.35 world units.
        Vector3 f = c - Vector3.right * 0.18f;
        Play.Run("up 1", "wait 0.6", "move 0 " + At(f - Vector3.up * 0.2f), "move 0 " + At(f - Vector3.up * 0.35f), "up 0", "wait 1.2");
        Assert.Contains("MPPMegaTarToothpaste: progress is 1/", m_log.ToString());
    }

    [Fact]
    public void UltimateCrater_PryEveryEdgeThenSqueezeAndPullThreeKernels()
    {
        MPPMegaUltimateCrater crater = Engage<MPPMegaUltimateCrater>("MegaUltimateCraterPrefab");
        Assert.True(Play.Named<UnityEngine.UI.Image>("PullToPryOverlay").gameObject.activeSelf);
        Vector3 c = Pry(crater);
        for (int i = 0; i < 3; i++)
        {
            Pinch(c - Vector3.up * 0.15f, 0.28f, 0.18f, 0.05f, 0.5f);
            // First throws if the squeeze freed no pullable kernel.
            Vector3 k = crater.GetComponentsInChildren<MPPUltCraterKernel>().First(n => n.IsPullable).transform.position;
            // Pulls the kernel 0.3 world units up in two moves with a 0.3 s pause between them.
            Play.Run("down 0 " + At(k), "move 0 " + At(k + Vector3.up * 0.15f), "wait 0.3", "move 0 " + At(k + Vector3.up * 0.3f), "up 0", "wait 0.5");
        }
        AssertPopped(Pimple.Mega_UltimateCrater);
    }

    [Fact]
    public void UltimateCrater_TwoFingersHeldStillSqueezeNothing_APinchSqueezesAKernelOut()
    {
        MPPMegaUltimateCrater crater = Engage<MPPMegaUltimateCrater>("MegaUltimateCraterPrefab");
        Vector3 c = Pry(crater);
        // From and to both 0.28: two fingers held at one spread for 0.3 s, which must free no
        // kernel.
        Pinch(c - Vector3.up * 0.15f, 0.28f, 0.28f, 0.3f, 0.5f);
        Assert.DoesNotContain(crater.GetComponentsInChildren<MPPUltCraterKernel>(), k => k.IsPullable);
        Pinch(c - Vector3.up * 0.15f, 0.28f, 0.18f, 0.05f, 0.5f);
        Assert.Contains(crater.GetComponentsInChildren<MPPUltCraterKernel>(), k => k.IsPullable);
    }

    /// <summary>Pries each of the crater's edges open (one finger pulled away from the centre); returns the centre.</summary>
    static Vector3 Pry(MPPMegaUltimateCrater p_crater)
    {
        Vector3 c = p_crater.transform.position;
        // Enumerating a Transform walks its direct children, so each child of the edge controller
        // is taken as one edge.
        foreach (Transform edge in p_crater.GetComponentInChildren<MPPUltCraterEdgeController>().transform)
        {
            Vector3 e = edge.position;
            // Drags the edge 0.05 world units straight away from the centre, along (e −
            // c).normalized, in 0.05 s.
            Play.Run(FormattableString.Invariant($"drag {At(e)} {At(e + (e - c).normalized * 0.05f)} 0.05"), "wait 0.5");
        }
        return c;
    }

    [Fact]
    public void OldMegaTarToothpaste_FastPinchesPushTheTarOut()
    {
        MPPOldMegaTarToothpaste tar = Engage<MPPOldMegaTarToothpaste>("TarToothpastePrefab");
        for (int i = 0; i < 8; i++) Pinch(tar.transform.position, 0.19f, 0.12f, 0.1f, 0.7f);
        // The tar pushed out shows as a LineRenderer holding points.
        Assert.True(tar.GetComponentInChildren<LineRenderer>().positionCount > 0);
        AssertPopped(Pimple.TarToothpaste);
    }
}
