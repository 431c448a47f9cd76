// The start: does the Unity player's part. Registers the scenes (boot, TitleScene, MainScene) and boots the
// game, then runs one command a line (README.md, "Start the game"), in screen pixels:
//   wait S                  run frames for S seconds
//   tap X Y                 finger 0 down, one frame, up, one frame
//   down ID X Y / move ID X Y / up ID      one finger, then one frame
//   drag X1 Y1 X2 Y2 S      finger 0 down at (X1,Y1), moved to (X2,Y2) over S seconds, up
//   pinch CX CY R1 R2 S     fingers 0 and 1 either side of (CX,CY), their distance from it going R1 -> R2 over S seconds, up
//   click NAME              a Button on the active object NAME (interactable): onClick, then one frame
//                           (else the active button whose label reads NAME, e.g. the debug spawn panel's)
//   toggle NAME             flips the Toggle on the active object NAME, then one frame
//   show                    prints each active pimple, eye and hair strand with its screen position
//   gui LABEL               presses the OnGUI button LABEL (GUILayout.Button), then one frame
//   debug [WHAT]            prints the state of the debug and test tools (example/DebugTools.cs)
//   quit                    quits as the player does (OnApplicationQuit, PlayerPrefs saved) and stops
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class Start
{
    public static void Setup()
    {
        EngineHost.RegisterScene("Boot", () => SceneKit.Add<MPPGameLoopManager>("GameLoopManager"));
        TitleScenes.Register();
        GameScene.Register();
        WhiteheadPrefabs.Register();
        BlackheadPrefabs.Register();
        EngineHost.Boot("Boot");
    }

    public static bool Command(string p_line)
    {
        string[] a = p_line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#"))
        {
            return true;
        }
        try
        {
            switch (a[0])
            {
                case "quit": EngineHost.Quit(); PlayerPrefs.Save(); return false;
                case "wait": EngineHost.Run(F(a, 1)); break;
                case "tap": Fingers(new[] { 0 }, new[] { P(a, 1) }, new[] { P(a, 1) }, 0f); break;
                case "down": EngineHost.FingerDown(int.Parse(a[1]), P(a, 2)); EngineHost.Step(); break;
                case "move": EngineHost.FingerMove(int.Parse(a[1]), P(a, 2)); EngineHost.Step(); break;
                case "up": EngineHost.FingerUp(int.Parse(a[1])); EngineHost.Step(); break;
                case "drag": Fingers(new[] { 0 }, new[] { P(a, 1) }, new[] { P(a, 3) }, F(a, 5)); break;
                case "pinch":
                    Vector2 c = P(a, 1), r1 = new Vector2(F(a, 3), 0f), r2 = new Vector2(F(a, 4), 0f);
                    Fingers(new[] { 0, 1 }, new[] { c - r1, c + r1 }, new[] { c - r2, c + r2 }, F(a, 5));
                    break;
                case "click":
                    Button button = Find<Button>(a[1]) ?? DebugTools.Labelled(a[1]);
                    if (button != null && button.interactable && (button.GetComponentInParent<CanvasGroup>() == null || button.GetComponentInParent<CanvasGroup>().interactable)) { button.onClick.Invoke(); EngineHost.Step(); }
                    else Console.WriteLine("click: no active, interactable button named " + a[1]);
                    break;
                case "toggle":
                    Toggle toggle = Find<Toggle>(a[1]);
                    if (toggle != null && toggle.interactable) { toggle.isOn = !toggle.isOn; EngineHost.Step(); }
                    else Console.WriteLine("toggle: no active, interactable toggle named " + a[1]);
                    break;
                case "show": Show(); break;
                case "gui":
                    EngineHost.PressedGUIButton = p_line.Trim().Substring(3).Trim();
                    EngineHost.Step();
                    if (EngineHost.PressedGUIButton != null) Console.WriteLine("gui: no OnGUI button labelled " + EngineHost.PressedGUIButton);
                    EngineHost.PressedGUIButton = null;
                    break;
                case "debug": DebugTools.Print(a.Length > 1 ? a[1] : ""); break;
                default: Console.WriteLine("unknown command: " + a[0]); break;
            }
        }
        catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException)
        {
            Console.WriteLine("bad command (see the list at the top of example/Start.cs): " + p_line.Trim());
        }
        return true;
    }

    /// <summary>Fingers go down at p_from, move to p_to over p_seconds (one move a frame), and go up.</summary>
    static void Fingers(int[] p_ids, Vector2[] p_from, Vector2[] p_to, float p_seconds)
    {
        for (int i = 0; i < p_ids.Length; i++) EngineHost.FingerDown(p_ids[i], p_from[i]);
        EngineHost.Step();
        int frames = Mathf.RoundToInt(p_seconds / EngineHost.FrameTime);
        for (int f = 1; f <= frames; f++)
        {
            for (int i = 0; i < p_ids.Length; i++) EngineHost.FingerMove(p_ids[i], Vector2.Lerp(p_from[i], p_to[i], (float)f / frames));
            EngineHost.Step();
        }
        for (int i = 0; i < p_ids.Length; i++) EngineHost.FingerUp(p_ids[i]);
        EngineHost.Step();
    }

    /// <summary>What the camera sees: each active pimple (with its rotation and its enabled child colliders), eye and
    /// hair strand on screen, at its screen position.</summary>
    static void Show()
    {
        if (Camera.main == null) return;
        foreach (Transform t in EngineHost.SceneObjects<Transform>())
        {
            GameObject go = t.gameObject;
            bool pimple = go.CompareTag("Pimple") || go.GetComponent<APimpleBase>() != null;
            if (!go.activeInHierarchy || (!pimple && !go.CompareTag("Eye") && !go.CompareTag("HairStrand")) || At(t) == null) continue;
            Console.WriteLine("show: " + go.name + " [" + go.tag + "] at " + At(t) + (pimple ? " rot " + Mathf.RoundToInt(t.eulerAngles.z) : ""));
            foreach (Collider2D c in pimple ? go.GetComponentsInChildren<Collider2D>() : new Collider2D[0])
            {
                if (c.gameObject != go && c.enabled) Console.WriteLine("show:   " + c.gameObject.name + " at " + At(c.transform));
            }
        }
    }

    /// <summary>p_transform's screen position as "x y", null when off screen.</summary>
    static string At(Transform p_transform)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(p_transform.position);
        return s.x < 0 || s.y < 0 || s.x > Screen.width || s.y > Screen.height ? null : Mathf.RoundToInt(s.x) + " " + Mathf.RoundToInt(s.y);
    }

    static T Find<T>(string p_name) where T : Component
    {
        foreach (T component in EngineHost.SceneObjects<T>())
        {
            if (component.gameObject.name == p_name && component.gameObject.activeInHierarchy) return component;
        }
        return null;
    }

    static float F(string[] p_args, int p_index)
    {
        return float.Parse(p_args[p_index], CultureInfo.InvariantCulture);
    }

    static Vector2 P(string[] p_args, int p_index)
    {
        return new Vector2(F(p_args, p_index), F(p_args, p_index + 1));
    }
}
