// The face's jobs, each run through the start as example/scripts/face-*.txt: eye pokes, reactions, hair
// strands, hair colour, freckles and moles. Voices are read from the audio manager's SFX source, animations from the
// face Animator's last trigger.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class FaceTests
{
    public FaceTests()
    {
        Play.NewPrefs();
    }

    static void Run(params string[] p_lines) => Play.Run(p_lines);
    static FaceController Face => Camera.main.GetComponent<MPPCameraViewController>().CurrentView;
    static Animator Anim => Face.GetComponent<Animator>();
    static string Trigger => Anim.lastTrigger;
    /// <summary>
    /// The second AudioSource is read as the SFX source; lastOneShot is null until something plays,
    /// so the empty-string fallback keeps EndsWith checks off null.
    /// </summary>
    static string Voice => MonoSingleton<MPPAudioManager>.instance.gameObject.GetComponents<AudioSource>()[1].lastOneShot?.name ?? "";
    /// <summary>
    /// Finds a face part by child path on the face view current at call time and gives its world
    /// position then.
    /// </summary>
    static Vector3 At(string p_path) => Face.transform.Find(p_path).position;

    static string Finger(string p_verb, Vector3 p_world)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(p_world);
        // A finger-0 command of the given verb at the part's screen point.
        return FormattableString.Invariant($"{p_verb} 0 {s.x} {s.y}");
    }

    [Fact]
    public void EyePokesAnnoy_TheFourthWithinFiveSecondsMaddensAndZoomsOut()
    {
        Play.StartGame();
        Run(Play.Tap(At("EyeL")));
        Assert.True(Voice.EndsWith("HumanAnnoyed") && Trigger == "OnEyePoked");
        // A tap between the eyes is no poke; it zooms the camera in to the second level.
        Run("wait 1", Play.Tap((At("EyeL") + At("EyeR")) / 2f), "wait 1");
        MPPCameraManager camera = Camera.main.GetComponent<MPPCameraManager>();
        Assert.Equal(ZoomLevel.Second, camera.CurrentZoom);
        Run(Play.Tap(At("EyeL")), "wait 0.2", Play.Tap(At("EyeR")), "wait 0.2");
        Assert.True(Voice.EndsWith("HumanAnnoyed") && Trigger == "OnEyePoked");
        // Pokes two and three came about 2 s after the first, this fourth about 0.4 s later, all
        // within five seconds, so it turns annoyance into madness and zooms the camera back out.
        Run(Play.Tap(At("EyeL")));
        Assert.True(Voice.EndsWith("HumanBad") && Trigger == "OnEyePokedMad");
        float blink = Anim.GetFloat("WillBlink");
        Run("wait 1");
        Assert.Equal(ZoomLevel.First, camera.CurrentZoom);
        Assert.Equal(blink, Anim.GetFloat("WillBlink"));   // still mad: the cut-off pokes' clip events never fire
    }

    [Fact]
    public void FaceEmotesWithItsMood_LooksAround_FollowsATouch_AndReactsToTheGame()
    {
        MPPGameManager game = Play.StartGame("wait 4.5");
        Assert.EndsWith("HumanSigh", Voice);
        Transform iris = Face.transform.Find("EyeL/Iris");
        // Samples the iris's horizontal offset from its eye and WillBlink once a second for eight
        // seconds.
        var looks = Enumerable.Range(0, 8).Select(i => { Run("wait 1"); return (x: iris.position.x - At("EyeL").x, blink: Anim.GetFloat("WillBlink")); }).ToArray();
        // At least one sample must show the iris more than 0.1 off centre.
        Assert.Contains(looks, l => Mathf.Abs(l.x) > 0.1f);
        // At least one consecutive pair must show WillBlink rising, named reset here.
        Assert.Contains(looks.Zip(looks.Skip(1), (a, b) => b.blink > a.blink), reset => reset);
        Run(Play.Tap(new Vector3(4f, 20.48f, 0f)), "wait 0.5");
        // After the tap at (4, 20.48) the left iris must sit more than 0.5 left of its eye's
        // centre.
        Assert.True(iris.position.x < At("EyeL").x - 0.5f);

        Run(Play.Tap(At("EyeL") - Vector3.up * 3f), "wait 1");
        // The success is started by hand on the game manager after the tap below the eye, with no
        // real pop.
        game.StartCoroutine(game.OnPimpleSuccess(Pimple.Whitehead, false));
        Run("wait 4", "click ZoomOutButton", "wait 1");
        Assert.Equal("OnHappy", Trigger);
        // The pimple to engage is one with no LinkedPimpleGuide on it.
        Transform pimple = Face.GetComponentsInChildren<PimpleImpl>().First(p => p.GetComponent<LinkedPimpleGuide>() == null).transform;
        Run("wait 2", Play.Tap(pimple.position), "wait 1");
        Run(Play.Tap(pimple.position), "wait 1");
        game.StartCoroutine(game.OnPimpleFail());
        // After the hand-started failure, retry and zoom-out, the face must play its failed
        // reaction.
        Run("wait 6", "click RetryButton", "click ZoomOutButton", "wait 1");
        Assert.Equal("OnFailed", Trigger);
        Run("wait 2", Play.Tap(At("EyeL") - Vector3.up * 3f), "wait 1");
        game.StartCoroutine(game.OnLevelComplete());
        Run("wait 1");
        Assert.Equal("OnComplete", Trigger);
    }

    [Fact]
    public void HairStrandSwipesTowardsItsOtherAnchor_CameraStaysPut()
    {
        Play.StartGame();
        MPPHairStrandController strand = Face.GetComponentInChildren<MPPHairStrandController>();
        Transform a = strand.transform.Find("StrandColliderA"), b = strand.transform.Find("StrandColliderB");
        Vector3 camera = Camera.main.transform.position;
        float size = Camera.main.orthographicSize;
        // A 0.4 world-unit move is not yet a swipe, so the strand stays at position 0; the full
        // unit below moves it to its other anchor.
        Run(Finger("down", a.position), "wait 0.1", Finger("move", a.position + Vector3.right * 0.4f));
        Assert.Equal(0, strand.CurrentStrandPos);
        Run(Finger("move", a.position + Vector3.right * 1f));
        // Both colliders hide during the swipe; after 0.6 s only B, at the new end, is active
        // again.
        Assert.True(strand.CurrentStrandPos == 1 && Voice.EndsWith("HairSwipe") && !a.gameObject.activeSelf && !b.gameObject.activeSelf);
        Run("wait 0.6");
        Assert.True(b.gameObject.activeSelf);
        // Swipes back from B one unit left, which must restore position 0 with only A active.
        Run("up 0", "wait 0.1", Finger("down", b.position), "wait 0.1", Finger("move", b.position - Vector3.right * 1f), "up 0", "wait 0.6");
        Assert.True(strand.CurrentStrandPos == 0 && a.gameObject.activeSelf && !b.gameObject.activeSelf);
        // Exact equality: dragging on the strand must neither pan nor zoom the camera.
        Assert.True(Camera.main.transform.position == camera && Camera.main.orthographicSize == size);
    }

    [Fact]
    public void FromLevel6TheLevelsHairColourTintsStrandsAndBrows()
    {
        PlayerPrefs.SetString("game_data", "{\"currentLevel\":5,\"hairIndex\":-1,\"hasAccessory\":-1}");
        Play.StartGame();
        // hairIndex is read back after start: the -1 written above must have been replaced by a
        // valid index for this lookup not to throw.
        Color hair = Resources.Load<ColorSet>("ColorSets/HairColors").Colors[JsonUtility.FromJson<GameData>(PlayerPrefs.GetString("game_data")).hairIndex];
        // Four skinned hair meshes and four brow sprites must carry that colour.
        Assert.Equal(4, EngineHost.SceneObjects<Anima2D.SpriteMeshInstance>().Count(s => s.color == hair));
        Assert.Equal(4, EngineHost.SceneObjects<SpriteRenderer>().Count(r => r.name.StartsWith("Brow") && r.color == hair));
    }

    [Fact]
    public void OneRollPerLevelShowsCheekFrecklesAndSpawnsFreckles_MolesFromLevel3AtMostThree()
    {
        PlayerPrefs.SetString("game_data", "{\"currentLevel\":2,\"hairIndex\":-1,\"hasAccessory\":-1}");
        Play.StartGame();
        int moles = 0;
        // Tries seeds 1 to 99 until a roll places a mole; each seed retries the level through the
        // options menu, rolling freckles and moles again.
        for (int seed = 1; seed < 100 && moles == 0; seed++)
        {
            UnityEngine.Random.InitState(seed);
            Run("click OptionsButton", "click OptionsRetryButton", "wait 2.5");
            float[] cheeks = EngineHost.SceneObjects<SpriteRenderer>().Where(r => r.name.StartsWith("CheekFreckles")).Select(r => r.color.a).Distinct().ToArray();
            int spawned = EngineHost.SceneObjects<Transform>().Count(t => t.name == "Freckle(Clone)" || t.name == "Mole(Clone)");
            moles = EngineHost.SceneObjects<Transform>().Count(t => t.name == "Mole(Clone)");
            // The cheek freckle sprites share one alpha per roll: 0 means no freckle or mole was
            // spawned, otherwise it is at least 0.3, and there are never more than three moles.
            Assert.True(cheeks.Length == 1 && (cheeks[0] == 0f ? spawned == 0 : cheeks[0] >= 0.3f) && moles <= 3);
        }
        // Fails when no seed up to 99 produced a mole.
        Assert.InRange(moles, 1, 3);
    }
}
