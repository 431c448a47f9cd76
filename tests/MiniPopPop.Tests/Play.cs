// Shared by the tests: a fresh PlayerPrefs file, then the game run through the start (Start.Setup / Start.Command).
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Play
{
    static string s_prefsFile;

    /// <summary>
    /// Deletes the last test's prefs file when the test process exits.
    /// </summary>
    static Play()
    {
        AppDomain.CurrentDomain.ProcessExit += (p_sender, p_args) => DeletePrefs();
    }

    static void DeletePrefs()
    {
        if (s_prefsFile != null) File.Delete(s_prefsFile);
    }

    /// <summary>A new run on a fresh PlayerPrefs file (the last test's file is deleted; the run's last one at exit);
    /// p_played: GDPR accepted and the intro done.</summary>
    public static void NewPrefs(bool p_played = true)
    {
        // The previous file goes first. Each call then gets its own GUID-named file, so tests
        // never share prefs.
        DeletePrefs();
        s_prefsFile = Path.Combine(Path.GetTempPath(), "mpp-test-" + Guid.NewGuid() + ".json");
        Environment.SetEnvironmentVariable("MPP_PLAYERPREFS", s_prefsFile);
        EngineHost.Reset();
        // With p_played false both keys stay unset, so the start shows GDPR and then the tutorial.
        if (!p_played) return;
        PlayerPrefs.SetInt("AcceptGPDR", 1);
        PlayerPrefs.SetInt("Intro", 1);
    }

    public static void Run(params string[] p_lines)
    {
        foreach (string line in p_lines) Start.Command(line);
    }

    /// <summary>Boots, goes from the menu into the game, then runs p_then (default: waits for the face to slide in).</summary>
    public static MPPGameManager StartGame(params string[] p_then)
    {
        Start.Setup();
        // 3.5 s takes the boot past the splash to the menu before StartButton is clicked.
        Run("wait 3.5", "click StartButton");
        Run(p_then.Length > 0 ? p_then : new[] { "wait 2" });
        // Single throws unless exactly one manager exists.
        return EngineHost.SceneObjects<MPPGameManager>().Single();
    }

    /// <summary>
    /// First throws when nothing has that name, and takes the first when several do.
    /// </summary>
    public static T Named<T>(string p_name) where T : Component => EngineHost.SceneObjects<T>().First(c => c.name == p_name);

    /// <summary>The start's tap command on a world point.</summary>
    public static string Tap(Vector3 p_world)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(p_world);
        return FormattableString.Invariant($"tap {s.x} {s.y}");
    }
}
