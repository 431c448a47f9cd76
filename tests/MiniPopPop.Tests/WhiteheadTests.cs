// The whitehead and scab pops, each run through the start (Play): the game boots with GDPR accepted, the intro
// done and the level saved in game_data; Start.Command runs the commands of example/scripts/pimple-*.txt,
// aimed at the live objects. A pop is read from the game's log: MPPGameManager.OnPimpleSuccess prints "Popped a debug
// <kind>" for a required pimple (its label is inverted) and the overlay prints "Show good/well done overlay!".
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class WhiteheadTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets fresh prefs and its own empty log.
    /// Dispose puts the real console back.
    /// </summary>
    readonly TextWriter m_stdout = Console.Out;
    readonly StringWriter m_log = new StringWriter();

    public WhiteheadTests()
    {
        NewPrefs();
        Console.SetOut(m_log);
    }

    public void Dispose()
    {
        Console.SetOut(m_stdout);
    }

    static void StartLevel(int p_level)
    {
        PlayerPrefs.SetString("game_data", "{\"currentLevel\":" + p_level + ",\"hairIndex\":-1,\"hasAccessory\":-1}");
        StartGame();
    }

    /// <summary>
    /// Pixels per world unit: an orthographic camera fits 2 × orthographicSize world units into the
    /// screen height, so a 1920-pixel screen with size 8 gives 120.
    /// </summary>
    static float Px => Screen.height / (2f * Camera.main.orthographicSize);

    static string Xy(Vector3 p_world)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(p_world);
        // Invariant formatting keeps a dot as the decimal separator, so the command text doesn't
        // depend on the machine's culture.
        return FormattableString.Invariant($"{s.x} {s.y}");
    }

    static string At(string p_verb, Vector3 p_world, string p_rest = "") => p_verb + " " + Xy(p_world) + " " + p_rest;

    /// <summary>Shows the view of the first pimple of exactly type p_type, taps it at the first and at the second zoom.</summary>
    static PimpleImpl Engage(Type p_type)
    {
        // GetType() == p_type matches only that exact class, so a pimple of a derived type is
        // never picked.
        PimpleImpl pimple = EngineHost.SceneObjects<PimpleImpl>().First(p => p.GetType() == p_type);
        MPPCameraViewController views = Camera.main.GetComponent<MPPCameraViewController>();
        // Clicks RightButton at most three times, stopping once the current view is the pimple's
        // parent. The 1.5-second wait lets each view slide in.
        for (int i = 0; i < 3 && views.CurrentView.gameObject != pimple.transform.parent.gameObject; i++) Run("click RightButton", "wait 1.5");
        // Two taps, one per zoom step, each aimed at the pimple's screen position recomputed after
        // the previous zoom.
        for (int i = 0; i < 2; i++) Run(Tap(pimple.transform.position), "wait 1");
        return pimple;
    }

    static T Engage<T>() where T : PimpleImpl => (T)Engage(typeof(T));

    /// <summary>p_times pinches around p_center (fingers 0.12 -> 0.045 world units from it in 0.1 s), a second apart.</summary>
    static void Pinch(Transform p_center, int p_times)
    {
        // Finger distances are given in world units and turned into pixels by Px. With Px at 120,
        // the fingers go from 14.4 to 5.4 pixels from the centre.
        for (int i = 0; i < p_times; i++) Run(At("pinch", p_center.position, FormattableString.Invariant($"{0.12f * Px} {0.045f * Px} 0.1")), "wait 1");
    }

    /// <summary>Two fingers held p_radius world units either side of p_center for p_seconds.</summary>
    static void Hold(Transform p_center, float p_radius, float p_seconds)
    {
        Vector3 r = Vector3.right * p_radius;
        Run(At("down 0", p_center.position - r), At("down 1", p_center.position + r), FormattableString.Invariant($"wait {p_seconds}"), "up 0", "up 1");
    }

    /// <summary>Five taps on p_spot hurt the engaged pimple until it fails; then the fail overlay's RetryButton resets it.</summary>
    static void FailAndRetry(Vector3 p_spot)
    {
        for (int i = 0; i < 5; i++) Run(Tap(p_spot), "wait 1");
        Run("wait 5", "click RetryButton", "wait 1");
    }

    /// <summary>
    /// Empty when no one-shot has played, so EndsWith works without a null check.
    /// </summary>
    static string Sfx => MonoSingleton<MPPAudioManager>.instance.gameObject.GetComponents<AudioSource>()[1].lastOneShot?.name ?? "";

    void AssertPopped(Pimple p_kind)
    {
        Run("wait 1.5");
        // Carriage returns are dropped so the \n matches on any platform. The \n keeps Whitehead
        // from also matching Whitehead_NuttyCenter and the other kinds whose names start with it.
        Assert.Contains("Popped a debug " + p_kind + "\n", m_log.ToString().Replace("\r", ""));
        Assert.Contains("Show good overlay!", m_log.ToString());
    }

    [Fact]
    public void WhiteheadPopsAfterThreePinches()
    {
        StartLevel(0);
        MPPWhitehead whitehead = Engage<MPPWhitehead>();
        Pinch(whitehead.transform, 3);
        Assert.True(whitehead.transform.Find("WhiteHead4").gameObject.activeSelf);
        AssertPopped(Pimple.Whitehead);
    }

    [Fact]
    public void WhiteheadsLastPinchPlaysTheOutSound_AndStartsTheSuccessAtOnce()
    {
        StartLevel(0);
        MPPWhitehead whitehead = Engage<MPPWhitehead>();
        Pinch(whitehead.transform, 2);
        // The third pinch has no wait after it, so the sound and the disabled ZoomOutButton are
        // checked at the moment of the pop.
        Run(At("pinch", whitehead.transform.position, FormattableString.Invariant($"{0.12f * Px} {0.045f * Px} 0.1")));
        Assert.EndsWith("WhiteheadOut", Sfx);
        Assert.False(Named<UnityEngine.UI.Button>("ZoomOutButton").interactable);
        AssertPopped(Pimple.Whitehead);
    }

    [Fact]
    public void NuttyCenterPopsItsKernel_WhichIsDragged()
    {
        StartLevel(2);
        MPPNuttyCenterWH nutty = Engage<MPPNuttyCenterWH>();
        Draggable kernel = nutty.GetComponentInChildren<Draggable>();
        // The kernel can't be dragged until the pop enables its Draggable.
        Assert.False(kernel.enabled);
        Pinch(nutty.transform, 6);
        AssertPopped(Pimple.Whitehead_NuttyCenter);
        Assert.True(kernel.enabled);
        Run(At("drag", kernel.transform.position, "540 1900 0.3"), "wait 0.1");
        // Unity's == treats a destroyed object as null, so this holds once the kernel dragged
        // toward 540 1900 has been destroyed.
        Assert.True(kernel == null);
    }

    [Fact]
    public void EasyCheesePopsAfterPinchesAndAHeldSqueeze()
    {
        StartLevel(4);
        MPPEasyCheeseWH cheese = Engage<MPPEasyCheeseWH>();
        Pinch(cheese.transform, 4);
        // Both fingers are held 0.037 world units out for seven seconds, during which the
        // LineRenderer must pass 100 points.
        Hold(cheese.transform, 0.037f, 7f);
        Assert.True(cheese.GetComponentInChildren<LineRenderer>().positionCount > 100);
        AssertPopped(Pimple.Whitehead_EasyCheese);
    }

    [Fact]
    public void ConjoinedTwinsPopSmallFirstThenBig()
    {
        StartLevel(3);
        MPPConjoinedTwinsWH twins = Engage<MPPConjoinedTwinsWH>();
        Transform big = twins.transform.Find("BigTwinBase/BigInner"), small = twins.transform.Find("SmallTwinBase/SmallInner");
        Pinch(big, 1);
        Assert.True(Named<UnityEngine.UI.Image>("SqueezeSmallFirstOverlay").gameObject.activeSelf);
        // Two pinches on the small twin unlock the big one, which then takes five.
        Pinch(small, 2);
        Pinch(big, 5);
        AssertPopped(Pimple.Whitehead_ConjoinedTwins);
        Assert.True(twins.GetComponentInChildren<Draggable>().enabled);
    }

    [Fact]
    public void ConjoinedTwinsRetry_RestoresTheSmallTwinsStageScales()
    {
        StartLevel(3);
        MPPConjoinedTwinsWH twins = Engage<MPPConjoinedTwinsWH>();
        Transform big = twins.transform.Find("BigTwinBase/BigInner"), small = twins.transform.Find("SmallTwinBase/SmallInner");
        Pinch(small, 2);
        // Two pinches scale the small twin's second stage to 1.33, and retry must put it and the
        // third stage back to 1.
        Assert.Equal(1.33f, twins.transform.Find("SmallTwinBase/SmallTwin2").localScale.x);
        FailAndRetry(big.position);
        Assert.Equal(1f, twins.transform.Find("SmallTwinBase/SmallTwin2").localScale.x);
        Assert.Equal(1f, twins.transform.Find("SmallTwinBase/SmallTwin3").localScale.x);
    }

    [Fact]
    public void ScabRetry_ForgetsThePeeledSpots()
    {
        StartLevel(1);
        MPPScab scab = (MPPScab)Engage(typeof(MPPRegularScab));
        // A 0.03 local-up offset turned into a world vector, so it follows the scab's rotation and
        // scale.
        Vector3 up = scab.transform.TransformPoint(Vector3.up * 0.03f) - scab.transform.position;
        // The first CircleCollider2D found is skipped, and the rest are the peel spots.
        Vector3[] peels = scab.GetComponentsInChildren<CircleCollider2D>().Skip(1).Select(c => c.transform.position).ToArray();
        // Only the first two spots are peeled, each by a 0.2-second drag from above the spot to
        // below it.
        for (int i = 0; i < 2; i++) Run(At("drag", peels[i] + up, Xy(peels[i] - up) + " 0.2"), "wait 0.5");
        // Tapping the already peeled first spot five times fails the scab.
        FailAndRetry(peels[0]);
        // If retry had kept the second spot as peeled, this tap would raise HurtOverlay.
        Run(Tap(peels[1]));
        Assert.False(Named<UnityEngine.UI.Image>("HurtOverlay").gameObject.activeSelf);
    }

    [Theory]
    [InlineData(typeof(MPPRegularScab), 1, Pimple.Scab_Regular)]
    [InlineData(typeof(MPPToastedScab), 3, Pimple.Scab_Toasted)]
    [InlineData(typeof(MPPIrregularScab), 4, Pimple.Scab_Irregular)]
    public void ScabPeelsOneStageASwipe(Type p_type, int p_level, Pimple p_kind)
    {
        StartLevel(p_level);
        MPPScab scab = (MPPScab)Engage(p_type);
        Vector3 up = scab.transform.TransformPoint(Vector3.up * 0.03f) - scab.transform.position; // SideR is mirrored
        // One swipe across each spot in turn must be enough for the pop.
        foreach (CircleCollider2D peel in scab.GetComponentsInChildren<CircleCollider2D>().Skip(1))
        {
            Run(At("drag", peel.transform.position + up, Xy(peel.transform.position - up) + " 0.2"), "wait 0.5");
        }
        AssertPopped(p_kind);
    }
}
