// The game scene's jobs (level setup, head views, zoom and pan), each run through the start: Start.Setup() builds
// and boots the game with GDPR accepted and the intro done, Start.Command runs the commands of example/scripts/game-*.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class GameSceneTests
{
    public GameSceneTests()
    {
        Play.NewPrefs();
    }

    /// <summary>
    /// Run passes each string to Play.Run as one command line, so a single call can mix clicks,
    /// taps and waits that then run in order.
    /// </summary>
    static void Run(params string[] p_lines) => Play.Run(p_lines);
    static MPPGameManager StartGame(params string[] p_then) => Play.StartGame(p_then);
    /// <summary>
    /// Both camera components are looked up again on every read, so after EngineHost.Reset and a
    /// new start they come from the new scene's main camera.
    /// </summary>
    static MPPCameraViewController Views => Camera.main.GetComponent<MPPCameraViewController>();
    static MPPCameraManager Zoom => Camera.main.GetComponent<MPPCameraManager>();
    static T Named<T>(string p_name) where T : Component => Play.Named<T>(p_name);
    /// <summary>
    /// Faces lists every FaceController in the scene, active or not; the tests filter on activeSelf
    /// to find the one being shown.
    /// </summary>
    static FaceController[] Faces => EngineHost.SceneObjects<FaceController>().ToArray();
    /// <summary>
    /// Tap only builds a command line for a world point and does not run it, so it can sit in a Run
    /// call between waits.
    /// </summary>
    static string Tap(Vector3 p_world) => Play.Tap(p_world);

    [Fact]
    public void StartSetsUpLevel1_Level6KeepsItsDrawnAccessoryAndHair()
    {
        // Half a second in, the level is set but the view changer is not yet interactable; the
        // next 1.5 s wait brings the four faces and unlocks it.
        MPPGameManager game = StartGame("wait 0.5");
        // CurrentLevel is zero-based: index 0 is shown to the player as "LVL\n1" further down.
        Assert.Equal(0, game.CurrentLevel);
        Assert.False(Named<CanvasGroup>("ViewChanger").interactable);
        Run("wait 1.5");
        Assert.Equal(4, Faces.Length);
        Assert.Equal(new[] { "Front(Clone)" }, Faces.Where(f => f.gameObject.activeSelf).Select(f => f.name));
        Assert.Equal(HeadView.Front, Views.CurrentHeadView);
        // The front view sits at world x 20.48, the same x the zoom test taps to hit the face.
        Assert.Equal(20.48f, Views.CurrentView.transform.position.x, 3);
        Assert.True(Named<CanvasGroup>("ViewChanger").interactable);
        // Eight pimples exist across all views; the front view alone holds at least four of them,
        // counting inactive children.
        Assert.Equal(8, EngineHost.SceneObjects<PimpleImpl>().Count);
        Assert.True(Views.CurrentView.GetComponentsInChildren<PimpleImpl>(true).Length >= 4);
        Assert.NotEmpty(EngineHost.SceneObjects<LinkedPimpleGuide>());
        // Linked guides exist here, but none of them is parented to the front face.
        Assert.All(EngineHost.SceneObjects<LinkedPimpleGuide>(), l => Assert.NotEqual("Front(Clone)", l.transform.parent.name));
        Assert.Equal("LVL\n1", Named<TextMeshProUGUI>("LevelText").text);
        Assert.Equal("X1", Named<TextMeshProUGUI>("MegaText").text);
        Assert.Equal(0f, Named<MegaMeterController>("MegaMeter").transform.Find("Fill").GetComponent<UnityEngine.UI.Image>().fillAmount);
        AudioSource music = MonoSingleton<MPPAudioManager>.instance.gameObject.GetComponents<AudioSource>()[0];
        Assert.True(music.isPlaying && music.clip.name.EndsWith("Level1"));
        // On level 1 both hairIndex and hasAccessory stay at -1 in the save, while level 6 below
        // replaces them with values of 0 or more.
        Assert.Equal("{\"currentLevel\":0,\"hairIndex\":-1,\"hasAccessory\":-1}", PlayerPrefs.GetString("game_data"));

        // Level 6 (index 5) draws an accessory and a hair colour once; the next run of the level keeps both.
        PlayerPrefs.SetString("game_data", "{\"currentLevel\":5,\"hairIndex\":-1,\"hasAccessory\":-1}");
        // drawn, face and hair carry the first run's save, view name and hair colour into the
        // second run so the two can be compared.
        string drawn = null, face = null;
        Color hair = default;
        for (int run = 0; run < 2; run++)
        {
            // Reset tears the scene down between runs, but the save written by the first run stays
            // in PlayerPrefs and is what the second start reads.
            EngineHost.Reset();
            // Each run gets a different seed, so a second run that drew again instead of reusing
            // the save would be unlikely to repeat the first run's values.
            UnityEngine.Random.InitState(run * 7919);
            StartGame();
            GameData data = JsonUtility.FromJson<GameData>(PlayerPrefs.GetString("game_data"));
            Assert.True(data.currentLevel == 5 && data.hairIndex >= 0 && data.hasAccessory >= 0);
            // hasAccessory 1 goes with a face whose name contains "Glasses", and 0 with one whose
            // name does not.
            Assert.Equal(data.hasAccessory == 1, Views.CurrentView.name.Contains("Glasses"));
            Color color = Views.CurrentView.GetComponentsInChildren<SpriteRenderer>().First(r => r.name == "HairTop").color;
            // hairIndex indexes the HairColors set, and the HairTop sprite on the shown face is
            // tinted with that entry.
            Assert.Equal(Resources.Load<ColorSet>("ColorSets/HairColors").Colors[data.hairIndex], color);
            // Only the second run compares, because the first has nothing stored yet to compare
            // against.
            if (run == 1) Assert.True(drawn == PlayerPrefs.GetString("game_data") && face == Views.CurrentView.name && hair == color);
            drawn = PlayerPrefs.GetString("game_data");
            face = Views.CurrentView.name;
            hair = color;
        }
    }

    [Fact]
    public void Level6DrawsEachPimpleByTheSpawnChanceThresholds()
    {
        // Level 6 spawns its 10 pimples by percentage thresholds, here whiteheads below 50 and blackheads up to 100.
        PlayerPrefs.SetString("game_data", "{\"currentLevel\":5,\"hairIndex\":-1,\"hasAccessory\":0}");
        // Setup only boots to the title, so the thresholds set on the level data below are in
        // place before StartButton starts the level.
        Start.Setup();
        // The thresholds are written on the LevelData asset object that the level reads, here the
        // Level1 asset's batch.
        PimpleData[] pimples = Resources.Load<LevelData>("LevelData/Level1").Batch.PimpleData;
        pimples[0].SpawnChance = 50;
        pimples[1].SpawnChance = 100;
        Run("wait 3.5", "click StartButton", "wait 2");
        Pimple[] types = EngineHost.SceneObjects<PimpleImpl>().Select(p => p.m_pimpleType).ToArray();
        // All ten spawned pimples are counted, and each of the two types has to appear at least
        // once among them.
        Assert.Equal(10, types.Length);
        Assert.Contains(Pimple.Whitehead, types);
        Assert.Contains(Pimple.Blackhead, types);
    }

    [Fact]
    public void ViewButtonsSwitchTheShownFace_LockedWhileMegaIsActive()
    {
        MPPGameManager game = StartGame();
        // After each click exactly one face must be active, and the click is logged as "view=face
        // name"; the expected list traces Left from Front to SideL to Back, Right back through
        // SideL and Front to SideR, and FrontButton back to Front.
        string[] shown = new[] { "LeftButton", "LeftButton", "RightButton", "RightButton", "RightButton", "FrontButton" }.Select(b =>
        {
            Run("click " + b);
            Assert.Single(Faces, f => f.gameObject.activeSelf);
            return Views.CurrentHeadView + "=" + Faces.Single(f => f.gameObject.activeSelf).name;
        }).ToArray();
        Assert.Equal(new[] { "SideL=SideL(Clone)", "Back=Back(Clone)", "SideL=SideL(Clone)", "Front=Front(Clone)", "SideR=SideR(Clone)", "Front=Front(Clone)" }, shown);

        // With the mega flag set, a LeftButton click leaves the view at Front.
        game.HasActiveMega = true;
        Run("click LeftButton");
        // EnableButtons is called by hand to show that it keeps the changer locked while the flag
        // is set; once the flag is cleared, the same call unlocks it and Left turns the head
        // again.
        Views.EnableButtons();
        Assert.False(Named<CanvasGroup>("ViewChanger").interactable);
        Assert.Equal(HeadView.Front, Views.CurrentHeadView);
        game.HasActiveMega = false;
        Views.EnableButtons();
        Run("click LeftButton");
        Assert.Equal(HeadView.SideL, Views.CurrentHeadView);
    }

    [Fact]
    public void TapZoomsTowardsFace_DragPans_TapOnPimpleEngagesIt_ZoomOutReturns()
    {
        MPPGameManager game = StartGame();
        // The start position and size are kept so the test can check that zooming out from the
        // third level lands exactly on them.
        Vector3 start = Camera.main.transform.position;
        float firstSize = Camera.main.orthographicSize;
        // A tap on the front face goes to the second zoom: orthographic size 8.192 with the camera
        // centred at (20.48, 0).
        Run(Tap(new Vector3(20.48f, -1f)), "wait 1");
        Assert.Equal(ZoomLevel.Second, Zoom.CurrentZoom);
        Assert.Equal(8.192f, Camera.main.orthographicSize, 3);
        Assert.Equal(new Vector3(20.48f, 0f, -10f), Camera.main.transform.position);
        Run("drag 540 960 100 660 0.5");
        // At size 8.192 the view is 16.384 world units high over 1920 pixels; dragging 440 px left
        // moves the camera 440 × 16.384 / 1920 ≈ 3.754 right, to about 24.23, and dragging 300 px
        // down raises it about 2.56.
        Assert.Equal(20.48f + 440 * 16.384f / 1920, Camera.main.transform.position.x, 2);
        Assert.Equal(300 * 16.384f / 1920, Camera.main.transform.position.y, 2);
        Run("drag 1060 960 0 1500 0.5");
        // The raw move would be about 1060 px right and 540 px up, that is x ≈ 33.28 and y ≈
        // −2.05, but the camera stops at x 32.768 and y 0.
        Assert.Equal(new Vector3(32.768f, 0f, -10f), Camera.main.transform.position);

        Run("click ZoomOutButton", "wait 1");
        Assert.Equal(ZoomLevel.First, Zoom.CurrentZoom);
        PimpleImpl pimple = Views.CurrentView.GetComponentsInChildren<PimpleImpl>().First();
        // The first tap zooms towards the pimple and the second engages it, taking the camera to
        // the third zoom at size 1.024.
        Run(Tap(pimple.transform.position), "wait 1");
        Run(Tap(pimple.transform.position), "wait 1");
        Assert.Equal(ZoomLevel.Third, Zoom.CurrentZoom);
        Assert.Equal(pimple.m_pimpleType, game.GetCurrentPimpleType());
        Assert.Equal(1.024f, Camera.main.orthographicSize, 3);

        Run("click ZoomOutButton", "wait 1");
        // Zooming out from the third level goes straight to the first, drops the engaged pimple
        // and restores the stored position and size.
        Assert.Equal(ZoomLevel.First, Zoom.CurrentZoom);
        Assert.False(game.HasActivePimple());
        Assert.Equal(start, Camera.main.transform.position);
        Assert.Equal(firstSize, Camera.main.orthographicSize, 3);

        // Left shows the SideL face and the tap zooms in there; tapping a linked guide on that
        // face then brings up NotThisSideOverlay and moves FrontButton's scale away from one.
        Run("click LeftButton", Tap(new Vector3(20.48f, 20.48f)), "wait 1");
        LinkedPimpleGuide linked = Views.CurrentView.GetComponentsInChildren<LinkedPimpleGuide>().First();
        Run(Tap(linked.transform.position), "wait 0.2");
        Assert.True(Named<UnityEngine.UI.Image>("NotThisSideOverlay").gameObject.activeSelf);
        Assert.NotEqual(Vector3.one, Named<UnityEngine.UI.Button>("FrontButton").transform.localScale);

        game.HasActiveMega = true;
        // With the mega flag set, a tap on an ordinary pimple at the second zoom shows
        // NotMegaOverlay and leaves the zoom at Second.
        Run("click FrontButton", "wait 1", Tap(new Vector3(20.48f, 20.48f)), "wait 1", Tap(pimple.transform.position), "wait 0.2");
        Assert.True(Named<UnityEngine.UI.Image>("NotMegaOverlay").gameObject.activeSelf);
        Assert.Equal(ZoomLevel.Second, Zoom.CurrentZoom);
    }

    [Fact]
    public void TouchLiftedOverUIOrCancelledIsReleased_NextTapOnPimpleEngagesIt()
    {
        StartGame();
        PimpleImpl pimple = Views.CurrentView.GetComponentsInChildren<PimpleImpl>().First();
        // Zoomed towards the pimple, a finger on the face slides onto a button and is lifted there.
        Run(Tap(pimple.transform.position), "wait 1", "down 0 300 600");
        // Pointer 0 is marked as over UI just for the lift, so the finger is released over a
        // button; the flag is cleared again afterwards.
        EngineHost.PointerOverUI(0, true);
        Run("up 0");
        EngineHost.PointerOverUI(0, false);
        Run("wait 0.1", Tap(pimple.transform.position), "wait 1");
        // The next tap still reaches the third zoom, so the finger lifted over UI did not stay
        // held.
        Assert.Equal(ZoomLevel.Third, Zoom.CurrentZoom);

        // The system cancels the finger's touch (a call comes in).
        Run("click ZoomOutButton", "wait 1", Tap(pimple.transform.position), "wait 1", "down 0 300 600");
        // FingerCancel ends finger 0's touch without an "up"; the following tap must still engage
        // the pimple.
        EngineHost.FingerCancel(0);
        Run("wait 0.1", Tap(pimple.transform.position), "wait 1");
        Assert.Equal(ZoomLevel.Third, Zoom.CurrentZoom);
    }

    /// <summary>Notes what the input manager dispatches of the mouse's touch (ID -1).</summary>
    class MouseTouches : ITouchReceiver
    {
        public string Log = "";
        public bool OnTouchesBegan(List<TouchEvent> p_touches) { Note("began", p_touches); return true; }
        public void OnTouchesHeld(List<TouchEvent> p_touches) => Note("held", p_touches);
        public void OnTouchesReleased(List<TouchEvent> p_touches) => Note("released", p_touches);
        /// <summary>
        /// Only batches that contain touch ID -1 are logged, so finger touches dispatched in the
        /// same batch leave no trace.
        /// </summary>
        void Note(string p_what, List<TouchEvent> p_touches) { if (p_touches.Exists(t => t.TouchID == -1)) Log += p_what + " "; }
    }

    [Fact]
    public void MouseOverUIIsIgnored_PressLiftedOverUIIsReleased()
    {
        StartGame();
        MPPInputManager input = MonoSingleton<MPPInputManager>.instance;
        // A separate MouseInputHandler on the same input manager is stepped by hand in frame after
        // each command.
        MouseInputHandler mouse = new MouseInputHandler(input);
        MouseTouches seen = new MouseTouches();
        input.AddReceiver(seen);
        // The mouse follows the only finger, finger 1 (so, as with a mouse, there is no pointer 0); the handler
        // updates after each command, as the input manager would.
        Action<string, bool> frame = (p_line, p_overUI) =>
        {
            // The finger and the mouse pointer get the same over-UI flag, so the handler sees the
            // mouse over UI exactly when the finger command runs over UI.
            EngineHost.PointerOverUI(1, p_overUI);
            EngineHost.PointerOverUI(-1, p_overUI);
            Run(p_line);
            mouse.OnUpdate();
        };
        frame("down 1 300 600", true);
        frame("up 1", true);
        // A press that starts over UI gives no "began" at all, and so no "held" or "released"
        // either.
        Assert.Equal("", seen.Log);

        frame("wait 0.1", false);
        frame("down 1 300 600", false);
        frame("up 1", true);
        frame("wait 0.1", false);
        frame("wait 0.1", false);
        // A press that starts off UI still gets its "released" even though it is lifted over UI;
        // the two frames after the lift keep stepping the handler.
        Assert.Equal("began held released ", seen.Log);
    }
}
