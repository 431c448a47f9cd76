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
    readonly StringWriter m_log = new StringWriter();
    readonly TextWriter m_stdout = Console.Out;

    public BlackheadTests()
    {
        Play.NewPrefs();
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
        Play.Run(Play.Tap(pimple.transform.position), "wait 1");
        return pimple;
    }

    /// <summary>World distance to screen pixels at the current zoom.</summary>
    static float Px(float p_world) => p_world * Screen.height * 0.5f / Camera.main.orthographicSize;

    static string At(Vector3 p_world)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(p_world);
        return FormattableString.Invariant($"{s.x} {s.y}");
    }

    /// <summary>A horizontal pinch around p_world, fingers from p_from to p_to world units off it, then a wait.</summary>
    static void Pinch(Vector3 p_world, float p_from, float p_to, float p_seconds, float p_wait)
    {
        Play.Run(FormattableString.Invariant($"pinch {At(p_world)} {Px(p_from)} {Px(p_to)} {p_seconds}"), FormattableString.Invariant($"wait {p_wait}"));
    }

    void AssertPopped(Pimple p_kind)
    {
        Play.Run("wait 1");
        Assert.Contains("MPPGameManager: Popped a non-debug " + p_kind + "\n", m_log.ToString().Replace("\r", ""));
    }

    [Fact]
    public void Blackhead_TapThenThreePinches_KernelFlungOffScreen()
    {
        Blackhead blackhead = Engage<Blackhead>("BlackheadPrefab");
        Play.Run(Play.Tap(blackhead.transform.position), "wait 0.5");
        for (int i = 0; i < 3; i++) Pinch(blackhead.transform.position, 0.19f, 0.12f, 0.1f, 0.6f);
        AssertPopped(Pimple.Blackhead);
        Draggable kernel = blackhead.GetComponentInChildren<Draggable>();
        Assert.True(kernel.enabled);
        Vector3 s = Camera.main.WorldToScreenPoint(kernel.transform.position);
        Play.Run(FormattableString.Invariant($"drag {s.x} {s.y} {s.x} {s.y + 500} 0.1"), "wait 1");
        Assert.True(kernel == null);
    }

    [Theory]
    [InlineData("BlackheadClusterPrefab", Pimple.Blackhead_Cluster, "good")]
    [InlineData("MegaBlackheadClusterPrefab", Pimple.Mega_BlackheadCluster, "well done")]
    public void BlackheadCluster_InnerFirstHurts_OuterNodesThenInnerPopIt_AMegaIsWellDone(string p_prefab, Pimple p_kind, string p_overlay)
    {
        BlackheadCluster cluster = Engage<BlackheadCluster>(p_prefab);
        BlackheadClusterNode[] nodes = cluster.GetComponentsInChildren<BlackheadClusterNode>();
        Pinch(nodes.First(n => !n.CanBeTouched).transform.position, 0.044f, 0.016f, 0.05f, 0.2f);
        Assert.True(Play.Named<UnityEngine.UI.Image>("SqueezeSmallFirstOverlay").gameObject.activeSelf);
        Play.Run("wait 2");
        for (int i = 0; i < 30 && nodes.Any(n => !n.IsPopped); i++)
        {
            Pinch(nodes.First(n => !n.IsPopped && n.CanBeTouched).transform.position, 0.044f, 0.016f, 0.05f, 0.7f);
        }
        AssertPopped(p_kind);
        Assert.Contains("Show " + p_overlay + " overlay!", m_log.ToString());
    }

    [Fact]
    public void MegaIceberg_TapThenPinchesShowTheKernel()
    {
        MegaIceberg iceberg = Engage<MegaIceberg>("MegaIcebergPrefab");
        Play.Run(Play.Tap(iceberg.transform.position), "wait 0.5");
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
            Play.Run(FormattableString.Invariant($"drag {At(c - Vector3.up * 0.25f)} {At(c - Vector3.up * 0.6f)} 0.2"), "wait 1.2");
        }
        AssertPopped(Pimple.Mega_TarToothpaste);
    }

    [Fact]
    public void UltimateCrater_PryEveryEdgeThenSqueezeAndPullThreeKernels()
    {
        MPPMegaUltimateCrater crater = Engage<MPPMegaUltimateCrater>("MegaUltimateCraterPrefab");
        Assert.True(Play.Named<UnityEngine.UI.Image>("PullToPryOverlay").gameObject.activeSelf);
        Vector3 c = crater.transform.position;
        foreach (Transform edge in crater.GetComponentInChildren<MPPUltCraterEdgeController>().transform)
        {
            Vector3 e = edge.position;
            Play.Run(FormattableString.Invariant($"drag {At(e)} {At(e + (e - c).normalized * 0.05f)} 0.05"), "wait 0.5");
        }
        for (int i = 0; i < 3; i++)
        {
            Pinch(c - Vector3.up * 0.15f, 0.28f, 0.27f, 0.05f, 0.5f);
            Vector3 k = crater.GetComponentsInChildren<MPPUltCraterKernel>().First(n => n.IsPullable).transform.position;
            Play.Run("down 0 " + At(k), "move 0 " + At(k + Vector3.up * 0.15f), "wait 0.3", "move 0 " + At(k + Vector3.up * 0.3f), "up 0", "wait 0.5");
        }
        AssertPopped(Pimple.Mega_UltimateCrater);
    }

    [Fact]
    public void OldMegaTarToothpaste_FastPinchesPushTheTarOut()
    {
        MPPOldMegaTarToothpaste tar = Engage<MPPOldMegaTarToothpaste>("TarToothpastePrefab");
        for (int i = 0; i < 8; i++) Pinch(tar.transform.position, 0.19f, 0.12f, 0.1f, 0.7f);
        Assert.True(tar.GetComponentInChildren<LineRenderer>().positionCount > 0);
        AssertPopped(Pimple.TarToothpaste);
    }
}
