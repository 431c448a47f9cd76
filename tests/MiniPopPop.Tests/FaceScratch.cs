using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class FaceScratch
{
    readonly ITestOutputHelper o;
    public FaceScratch(ITestOutputHelper p_o) { o = p_o; Play.NewPrefs(); }
    static FaceController Face => Camera.main.GetComponent<MPPCameraViewController>().CurrentView;
    static void Run(params string[] p_lines) => Play.Run(p_lines);
    static string Trigger => Face.GetComponent<Animator>().lastTrigger;
    static string Voice => MonoSingleton<MPPAudioManager>.instance.GetComponents<AudioSource>()[1].lastOneShot?.name ?? "";
    static Vector3 At(string p_path) => Face.transform.Find(p_path).position;
    static string Finger(string p_verb, Vector3 p_world)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(p_world);
        return FormattableString.Invariant($"{p_verb} 0 {s.x} {s.y}");
    }
    void S(string w) { o.WriteLine(w + ": zoom " + Camera.main.GetComponent<MPPCameraManager>().CurrentZoom + " voice " + Voice + " trig " + Trigger + " t " + Time.time + " pokes " + typeof(MPPGameManager).GetField("m_eyePokes", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(EngineHost.SceneObjects<MPPGameManager>()[0])); }

    [Fact]
    public void Strand()
    {
        Play.StartGame();
        MPPHairStrandController strand = Face.GetComponentInChildren<MPPHairStrandController>();
        Transform a = strand.transform.Find("StrandColliderA"), b = strand.transform.Find("StrandColliderB");
        o.WriteLine(Finger("down", a.position) + " " + a.position + " " + Physics2D.OverlapPoint(a.position)?.name);
        Play.Run(Finger("down", a.position), "wait 0.1", Finger("move", a.position + Vector3.right * 0.4f));
        S("held"); o.WriteLine(strand.CurrentStrandPos + " " + typeof(MPPCameraManager).GetField("m_hairIsEngaged", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(Camera.main.GetComponent<MPPCameraManager>()));
        Play.Run(Finger("move", a.position + Vector3.right * 1f));
        S("swiped"); o.WriteLine(strand.CurrentStrandPos + " " + a.gameObject.activeSelf + b.gameObject.activeSelf);
    }

    [Fact]
    public void Happy()
    {
        MPPGameManager game = Play.StartGame("wait 4.5");
        Play.Run(Play.Tap(new Vector3(4f, 20.48f, 0f)), "wait 0.5");
        o.WriteLine(Play.Tap(At("EyeL") + Vector3.down * 3f));
        Play.Run(Play.Tap(At("EyeL") + Vector3.down * 3f), "wait 1"); S("zoomed");
        game.StartCoroutine(game.OnPimpleSuccess(Pimple.Whitehead, false));
        for (int i = 0; i < 8; i++) { Play.Run("wait 0.5"); var z = EngineHost.SceneObjects<UnityEngine.UI.Button>().First(b => b.name == "ZoomOutButton"); S("w " + z.gameObject.activeInHierarchy + z.interactable); }
        Play.Run("click ZoomOutButton", "wait 1"); S("out");
        Transform pimple = Face.GetComponentsInChildren<PimpleImpl>().First(p => p.GetComponent<LinkedPimpleGuide>() == null).transform;
        Console.WriteLine("XX tap1"); Play.Run("wait 2", Play.Tap(pimple.position), "wait 1"); S("t1 " + pimple.name);
        Console.WriteLine("XX tap2"); Play.Run(Play.Tap(pimple.position), "wait 1"); S("t2");
        game.StartCoroutine(game.OnPimpleFail());
        Console.WriteLine("XX fail"); Play.Run("wait 6"); S("f");
        Console.WriteLine("XX retry"); Play.Run("click RetryButton"); S("r " + EngineHost.SceneObjects<UnityEngine.UI.Button>().First(b => b.name == "ZoomOutButton").interactable);
        Play.Run("click ZoomOutButton", "wait 1"); S("zo");
    }

    [Fact]
    public void Moles()
    {
        PlayerPrefs.SetString("game_data", "{\"currentLevel\":2,\"hairIndex\":-1,\"hasAccessory\":-1}");
        MPPGameManager game = Play.StartGame();
        for (int seed = 1; seed < 100; seed++)
        {
            UnityEngine.Random.InitState(seed);
            Play.Run("click OptionsButton", "wait 0.6", "click OptionsRetryButton", "wait 3");
            float[] cheeks = EngineHost.SceneObjects<SpriteRenderer>().Where(r => r.name.StartsWith("CheekFreckles")).Select(r => r.color.a).Distinct().ToArray();
            int spawned = EngineHost.SceneObjects<Transform>().Count(t => t.name == "Freckle(Clone)" || t.name == "Mole(Clone)");
            int moles = EngineHost.SceneObjects<Transform>().Count(t => t.name == "Mole(Clone)");
            o.WriteLine(seed + ": " + string.Join(",", cheeks) + " spawned " + spawned + " moles " + moles + " faces " + EngineHost.SceneObjects<FaceController>().Count);
        }
    }

    [Fact]
    public void T2_LooksAround_FollowsATouch_AndReactsToTheGame()
    {
        MPPGameManager game = Play.StartGame("wait 4.5");
        Assert.EndsWith("HumanSigh", Voice);
        Transform iris = Face.transform.Find("EyeL/Iris");
        float[] looks = Enumerable.Range(0, 8).Select(i => { Run("wait 1"); return iris.position.x - At("EyeL").x; }).ToArray();
        Assert.Contains(looks, x => Mathf.Abs(x) > 0.1f);
        Run(Play.Tap(new Vector3(4f, 20.48f, 0f)), "wait 0.5");
        Assert.True(iris.position.x < At("EyeL").x - 0.5f);

        Run(Play.Tap(At("EyeL") + Vector3.down * 3f), "wait 1");
        game.StartCoroutine(game.OnPimpleSuccess(Pimple.Whitehead, false));
        Run("wait 4", "click ZoomOutButton", "wait 1");
        Assert.Equal("OnHappy", Trigger);
        Transform pimple = Face.GetComponentsInChildren<PimpleImpl>().First(p => p.GetComponent<LinkedPimpleGuide>() == null).transform;
        S(pimple.name + pimple.position + Camera.main.transform.position + Camera.main.orthographicSize); Run("wait 2"); S("a" + pimple.position + Camera.main.transform.position+ Camera.main.orthographicSize); Run(Play.Tap(pimple.position), "wait 1"); S("b" + pimple.position + Camera.main.transform.position); Run(Play.Tap(pimple.position), "wait 1");
        S("before fail " + Physics2D.OverlapPoint(pimple.position)?.name + " cam " + Camera.main.transform.position + " " + Camera.main.WorldToScreenPoint(pimple.position) + " " + string.Join(";", EngineHost.SceneObjects<Collider2D>().Where(c => c.gameObject.activeInHierarchy && c.enabled && c.OverlapPoint(pimple.position)).Select(c => c.name + c.transform.position.z))); game.StartCoroutine(game.OnPimpleFail());
        Run("wait 6", "click RetryButton", "click ZoomOutButton", "wait 1");
        S("fail");
        Run("wait 2", Play.Tap(At("EyeL") + Vector3.down * 3f), "wait 1");
        game.StartCoroutine(game.OnLevelComplete());
        Run("wait 1");
        Assert.Equal("OnComplete", Trigger);
    }

    [Fact]
    public void Poke()
    {
        Play.StartGame();
        Play.Run(Play.Tap(At("EyeL"))); S("p1");
        Play.Run("wait 1", Play.Tap((At("EyeL") + At("EyeR")) / 2f), "wait 1"); S("z");
        o.WriteLine(Play.Tap(At("EyeL")) + " " + Play.Tap(At("EyeR")));
        Play.Run(Play.Tap(At("EyeL"))); S("p2");
        Play.Run(Play.Tap(At("EyeR"))); S("p3");
        Play.Run(Play.Tap(At("EyeL"))); S("p4");
    }
}
