// Hints and the first-run tutorial, each run through the start (Play.StartGame / Start.Command) as in
// example/scripts/hints-*.txt. The dialog texts are read from the shipped data (OnboardingData/<set>.json) by key.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HintTests
{
    static void Run(params string[] p_lines) => Play.Run(p_lines);
    static T Named<T>(string p_name) where T : Component => Play.Named<T>(p_name);
    static MPPCameraManager Zoom => Camera.main.GetComponent<MPPCameraManager>();
    /// <summary>
    /// Dialog, Text and Shown look the dialog up by name on every call, so they follow whatever
    /// dialog the current scene holds.
    /// </summary>
    static Transform Dialog => Named<OnboardingDialogOverlay>("OnboardingDialog").transform;
    static string Text => Dialog.Find("Text").GetComponent<TextMeshProUGUI>().text;
    static bool Shown(string p_name) => Dialog.Find(p_name).gameObject.activeSelf;
    static bool Active(string p_name) => Named<Transform>(p_name).gameObject.activeInHierarchy;

    /// <summary>
    /// Hint reads the expected text from the shipped data: Single throws unless exactly one item
    /// has the key, and p_step picks the page.
    /// </summary>
    static string Hint(string p_set, string p_key, int p_step = 0) =>
        Resources.Load<OnboardingData>("OnboardingData/" + p_set).Items.Single(i => i.Key == p_key).Steps[p_step].Dialog;

    /// <summary>
    /// Only active instances of the whitehead prefab count; during the tutorial exactly one of them
    /// is active.
    /// </summary>
    static PimpleImpl[] ActiveWhiteheads => EngineHost.SceneObjects<PimpleImpl>()
        .Where(p => p.gameObject.activeInHierarchy && p.name == "WhiteheadPrefab(Clone)").ToArray();

    static MPPGameManager FirstRun()
    {
        // These prefs let the tutorial run, since Intro becomes 1 only once the tutorial ends, and
        // GDPR is accepted here so the consent step does not hold up the start.
        Play.NewPrefs(false);
        PlayerPrefs.SetInt("AcceptGPDR", 1);
        MPPGameManager game = Play.StartGame();
        // On a first run the game's HintService is the OnboardingService subclass, and the view,
        // front and zoom-out buttons are all hidden.
        Assert.IsType<OnboardingService>(game.GetComponent<HintService>());
        Assert.False(Active("ViewChanger") || Active("FrontButton") || Active("ZoomOutButton"));
        PimpleImpl tutorial = ActiveWhiteheads.Single();
        // The tutorial whitehead sits at screen centre (540, 960), which is where the
        // cancelled-skip test taps.
        Assert.Equal(new Vector2(540f, 960f), (Vector2)Camera.main.WorldToScreenPoint(tutorial.transform.position));
        Assert.Equal(Hint("Intro", "INTRO"), Text);
        Assert.True(Shown("SkipConfirmButton") && Shown("SkipCancelButton") && !Shown("HintCloseButton"));
        Assert.False(Shown("NextHintButton") || Shown("PrevHintButton"));
        return game;
    }

    static void AssertTutorialOver(MPPGameManager p_game)
    {
        // Exactly one HintService is left and it is the base type, so the onboarding service is
        // gone once the tutorial is over.
        Assert.Equal(typeof(HintService), p_game.gameObject.GetComponents<HintService>().Single().GetType());
        Assert.True(Active("ViewChanger") && Active("FrontButton") && Active("HelpButton"));
        Assert.False(Dialog.gameObject.activeSelf);
        // Intro = 1 is the saved mark that the second start below depends on to show no tutorial.
        Assert.Equal(1, PlayerPrefs.GetInt("Intro"));
    }

    [Fact]
    public void FirstRun_SkipConfirmed_EndsTheTutorial_SecondRunHasNone()
    {
        MPPGameManager game = FirstRun();
        PimpleImpl tutorial = ActiveWhiteheads.Single();
        Run("click SkipConfirmButton", "wait 1");
        Assert.Equal(Hint("Intro", OnboardingService.INTRO_YES), Text);
        Run("click HintCloseButton", "wait 1");
        // Closing the dialog destroys the tutorial whitehead; Unity's == null is true for
        // destroyed objects, and the level's own whiteheads show in its place.
        Assert.True(tutorial == null);
        Assert.NotEmpty(ActiveWhiteheads);
        AssertTutorialOver(game);
        // A tap on the face now reaches the second zoom, so normal input is back.
        Run("tap 713 929", "wait 1");
        Assert.Equal(ZoomLevel.Second, Zoom.CurrentZoom);

        Run("quit");
        EngineHost.Reset();
        // After quit and Reset the saved Intro flag carries over, and the new start comes up with
        // no tutorial.
        game = Play.StartGame();
        Assert.NotEmpty(ActiveWhiteheads);
        AssertTutorialOver(game);
    }

    [Fact]
    public void FirstRun_SkipCancelled_LeadsThroughTheSteps()
    {
        MPPGameManager game = FirstRun();
        Run("click SkipCancelButton", "wait 1");
        Assert.Equal(Hint("Intro", OnboardingService.INTRO_NO), Text);
        Run("tap 540 1500", "wait 1.5");
        Assert.Equal(ZoomLevel.Second, Zoom.CurrentZoom);
        Assert.Equal(Hint("Intro", "INTRO_TAP_PIMPLE"), Text);
        Run("tap 540 960", "wait 1.5");
        Assert.Equal(ZoomLevel.Third, Zoom.CurrentZoom);
        Assert.Equal(Hint("Intro", "INTRO_PINCH"), Text);
        Assert.True(Shown("SqueezeIcon"));
        // Each pinch closes from a 150 px to a 40 px radius in 0.2 s around the centred whitehead;
        // after three of them and a 3.5 s wait, the zoom-out step is shown.
        for (int i = 0; i < 3; i++) Run("pinch 540 960 150 40 0.2", "wait 1");
        Run("wait 3.5");
        Assert.Equal(Hint("Intro", "INTRO_ZOOMOUT"), Text);
        // The zoom-out button becomes active only at this step of the tutorial.
        Assert.True(Active("ZoomOutButton"));
        Run("click ZoomOutButton", "wait 1.5");
        Assert.Equal(ZoomLevel.First, Zoom.CurrentZoom);
        Assert.Equal(Hint("Intro", "INTRO_DONE"), Text);
        Run("click HintCloseButton", "wait 1");
        Assert.NotEmpty(ActiveWhiteheads);
        AssertTutorialOver(game);
    }

    [Fact]
    public void Help_ShowsTheHintForTheState_PagesAndCloses()
    {
        Play.NewPrefs();
        Play.StartGame();
        Run("click HelpButton", "wait 0.5");
        Assert.Equal(Hint("Basics", "ZOOMIN"), Text);
        // At the first zoom, Help opens the ZOOMIN item on page 0, with Next shown and Prev
        // hidden.
        Assert.True(Shown("TapIcon") && Shown("NextHintButton") && !Shown("PrevHintButton") && Shown("HintCloseButton"));
        Run("click NextHintButton", "wait 0.5", "click NextHintButton", "wait 0.5");
        Assert.Equal(Hint("Basics", "ZOOMIN", 2), Text);
        // On page 2, the last page, Next hides, Prev shows and the tap icon is gone.
        Assert.True(Shown("PrevHintButton") && !Shown("NextHintButton") && !Shown("TapIcon"));
        Run("click PrevHintButton", "wait 0.5");
        Assert.Equal(Hint("Basics", "ZOOMIN", 1), Text);
        Run("click HintCloseButton", "wait 1");
        Assert.False(Dialog.gameObject.activeSelf);

        // At the second zoom, Help opens FINDPIMPLE instead; its second page shows the drag icon.
        Run("tap 713 929", "wait 1", "click HelpButton", "wait 0.5", "click NextHintButton", "wait 0.5");
        Assert.Equal(Hint("Basics", "FINDPIMPLE", 1), Text);
        Assert.True(Shown("DragIcon"));
        Run("click HintCloseButton", "wait 1", "tap 540 960", "wait 1.5", "click HelpButton", "wait 0.5");
        Assert.Equal(ZoomLevel.Third, Zoom.CurrentZoom);
        // Once a whitehead is engaged at the third zoom, Help picks the WHITEHEAD item from the
        // Pimples set.
        Assert.Equal(Hint("Pimples", "WHITEHEAD"), Text);
        Assert.True(Shown("SqueezeIcon"));
    }
}
