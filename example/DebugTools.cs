// The start's debug part of MainScene: the code's own debug and test tools, built as a scene file would hold
// them (blank placeholder art; textures made in code). Names for `click NAME` / `gui LABEL` (see example/Start.cs):
//   DebugSpawnButton (DebugSpawnManager.ToggleDebugSpawn: hides/shows DebugSpawnPanel, shown from the scene's load as the
//                  manager's Start labels its buttons through GetComponentInChildren), and in the panel one button per
//                  pimple prefab, clicked by its label (`click BlackheadPrefab`): a pimple of that kind on the current
//                  view, not required to pop
//   DebugSqueezeButton (MPPGameManager.OnDebugSqueezePressed), ResetOnboardingButton (ResetOnboarding),
//   CycleHairButton (CycleHairColors), `gui Activate Pus` (MPPWhiteHeadPus' OnGUI button), FadePusButton (FadeOutPus),
//   TexturePickButton and MegaAnimButton (GameObject.SetActive(true) on TexturePick / MegaAnimTest, as the inspector
//                  wires it: both wake on the click, so the game's random draws at the scene's load stay as they were)
// World objects, away from the head (level 1's first zoom sees x 3.33..37.63, y -10.01..50.97):
//   ColorPick (TestColorPick): an 8x8-pixel sprite at 2 pixels a unit from (6.5, 41.5): left half red, right half
//                  blue (there, a tap at screen 131 1685 is on a red pixel, at 194 1685 on a blue one)
//   TexturePick (TestTexturePick, inactive): a 128x128 texture opaque on a disc of radius 48 around (64, 64); its
//                  dots land at pixel * 0.01 in world units, as the code places them
//   DebugRotator (Rotator, 90 degrees a second about z) at (33, 44); DebugPus (MPPWhiteHeadPus, LineRenderer) at (33, 40)
//   MegaAnimTest (UI, inactive): four mega images and three title images, tweened from its Awake
// `debug [spawn|pimple|hair|tools]` prints the state of the tools, a line each.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class DebugTools
{
    /// <summary>
    /// Each name loads "Prefabs/Pimples/&lt;name&gt;Prefab". Names with no prefab are dropped, so
    /// the panel can have fewer than 15 buttons.
    /// </summary>
    static readonly string[] SPAWNABLES = { "Whitehead", "NuttyCenter", "EasyCheese", "ConjoinedTwins", "ScabRegular", "ScabToasted",
        "ScabIrregular", "Blackhead", "BlackheadCluster", "TarToothpaste", "MegaWhitehead", "MegaTarToothpaste", "MegaUltimateCrater",
        "MegaIceberg", "MegaBlackheadCluster" };

    /// <summary>Builds the debug part under MainScene's canvas p_ui (its DebugBottomCanvas) and in the world.</summary>
    public static void Build(Transform p_ui, MPPGameManager p_game)
    {
        Transform bottom = p_ui.Find("DebugBottomCanvas");
        DebugSpawnManager spawner = SceneKit.Ui<DebugSpawnManager>("DebugSpawnManager", bottom);
        RectTransform panel = SceneKit.Ui<RectTransform>("DebugSpawnPanel", bottom);
        // One button template for the manager's m_button. The Label child is there so
        // GetComponentInChildren finds the text the manager writes and Labelled matches.
        GameObject button = EngineHost.Prefab(() =>
        {
            GameObject b = SceneKit.Ui<Image>("DebugSpawnPimpleButton", null).gameObject;
            b.AddComponent<Button>();
            SceneKit.Ui<TextMeshProUGUI>("Label", b.transform);
            return b;
        });
        // Resources.Load gives null for a missing prefab. The Where keeps nulls out of
        // m_spawnables.
        GameObject[] spawnables = SPAWNABLES.Select(n => Resources.Load("Prefabs/Pimples/" + n + "Prefab") as GameObject).Where(p => p != null).ToArray();
        SceneKit.Set(spawner, "m_panel", panel.gameObject, "m_button", button, "m_spawnables", spawnables, "m_startSpawnPos", new Vector2(-80f, 0f));
        SceneKit.Wire("DebugSpawnButton", bottom, spawner.ToggleDebugSpawn);
        SceneKit.Wire("DebugSqueezeButton", bottom, p_game.OnDebugSqueezePressed);
        SceneKit.Wire("ResetOnboardingButton", bottom, p_game.ResetOnboarding);
        SceneKit.Wire("CycleHairButton", bottom, p_game.CycleHairColors);

        // Columns 0..3 are red and 4..7 blue. At 2 pixels a unit with a bottom-left pivot, the
        // sprite covers x 6.5..10.5 and y 41.5..45.5, so red is x 6.5..8.5 and blue is 8.5..10.5.
        Texture2D colors = new Texture2D(8, 8);
        for (int x = 0; x < 8; x++) for (int y = 0; y < 8; y++) colors.SetPixel(x, y, x < 4 ? Color.red : Color.blue);
        // Apply pushes the SetPixel changes to the texture the sprite draws.
        colors.Apply();
        SpriteRenderer pick = SceneKit.Add<SpriteRenderer>("ColorPick");
        pick.sprite = Sprite.Create(colors, new Rect(0, 0, 8, 8), Vector2.zero, 2f);
        pick.transform.position = new Vector3(6.5f, 41.5f, 1f);
        pick.gameObject.AddComponent<TestColorPick>();

        Texture2D disc = new Texture2D(128, 128);
        // Opaque is shared with Print, so `debug tools` checks dots against the same disc the
        // texture holds.
        for (int x = 0; x < 128; x++) for (int y = 0; y < 128; y++) disc.SetPixel(x, y, Opaque(x, y) ? Color.white : Color.clear);
        GameObject dot = EngineHost.Prefab(() => SceneKit.Add<SpriteRenderer>("PickDot").gameObject);
        // Built inactive, so TexturePick's own setup waits for TexturePickButton and leaves the
        // random draws at load as they were.
        TestTexturePick texturePick = SceneKit.Add<TestTexturePick>("TexturePick", null, false);
        SceneKit.Set(texturePick, "m_texture", disc, "m_spawnable", dot);
        SceneKit.Wire("TexturePickButton", bottom, () => texturePick.gameObject.SetActive(true));

        Rotator rotator = SceneKit.Add<Rotator>("DebugRotator");
        rotator.gameObject.AddComponent<SpriteRenderer>();
        rotator.transform.position = new Vector3(33f, 44f, 1f);
        // z 90 gives the 90 degrees a second about z named above.
        SceneKit.Set(rotator, "m_value", new Vector3(0f, 0f, 90f));

        LineRenderer line = SceneKit.Add<LineRenderer>("DebugPus");
        line.transform.position = new Vector3(33f, 40f, 1f);
        // The pus line starts hidden; `debug tools` reports shown or hidden from this flag.
        line.enabled = false;
        MPPWhiteHeadPus pus = line.gameObject.AddComponent<MPPWhiteHeadPus>();
        SceneKit.Wire("FadePusButton", bottom, pus.FadeOutPus);

        // Inactive until MegaAnimButton, so its images and titles are set below before its Awake
        // tweens them.
        MegaAnimTest anim = SceneKit.Ui<MegaAnimTest>("MegaAnimTest", bottom, false);
        SceneKit.Wire("MegaAnimButton", bottom, () => anim.gameObject.SetActive(true));
        SceneKit.Set(anim, "m_imagesMega", Enumerable.Range(0, 4).Select(i => SceneKit.Ui<Image>("Mega" + i, anim.transform)).ToArray(),
            "m_imagesTitle", Enumerable.Range(0, 3).Select(i => SceneKit.Ui<Image>("Title" + i, anim.transform)).ToArray());
    }

    /// <summary>`click NAME` on a button known by its label: the active button whose text is p_label.</summary>
    public static Button Labelled(string p_label)
    {
        // Only active buttons match, so buttons in a hidden panel can't be clicked by label.
        // Buttons with no text child are skipped. Returns null when nothing matches.
        return EngineHost.SceneObjects<Button>().FirstOrDefault(b => b.gameObject.activeInHierarchy
            && b.GetComponentInChildren<TextMeshProUGUI>() != null && b.GetComponentInChildren<TextMeshProUGUI>().text == p_label);
    }

    /// <summary>`debug [spawn|pimple|hair|tools]`: the state of the named tools (all when p_what is empty), a line each.</summary>
    public static void Print(string p_what)
    {
        // Without a game manager none of the named tools exist, so nothing more is printed.
        MPPGameManager game = EngineHost.SceneObjects<MPPGameManager>().FirstOrDefault();
        if (game == null)
        {
            Console.WriteLine("debug: no game scene");
            return;
        }
        List<string> lines = new List<string>();
        // An empty p_what prints every section. Any other unknown word prints nothing.
        if (p_what == "" || p_what == "spawn")
        {
            GameObject panel = Find<RectTransform>("DebugSpawnPanel").gameObject;
            List<Button> buttons = panel.GetComponentsInChildren<Button>(true).ToList();
            lines.Add("spawn panel " + (panel.activeSelf ? "shown" : "hidden") + ", " + buttons.Count + " buttons: "
                + string.Join(" ", buttons.Select(b => b.GetComponentInChildren<TextMeshProUGUI>(true).text)));
            // Screen positions are rounded so they can be fed straight back as tap coordinates.
            foreach (PimpleImpl p in EngineHost.SceneObjects<PimpleImpl>().Where(p => !p.IsPoppable() && p.gameObject.activeInHierarchy))
            {
                Vector3 s = Camera.main.WorldToScreenPoint(p.transform.position);
                lines.Add("not required to pop: " + p.name + " on " + p.transform.parent.name + " at " + Mathf.RoundToInt(s.x) + " " + Mathf.RoundToInt(s.y));
            }
        }
        if (p_what == "" || p_what == "pimple")
        {
            lines.Add("engaged " + game.GetCurrentPimpleType() + " progress " + game.GetCurrentPimpleProgress()
                + ", meter fill " + Find<MegaMeterController>("MegaMeter").transform.Find("Fill").GetComponent<Image>().fillAmount
                + ", Good shown " + Find<Image>("GoodOverlay").gameObject.activeSelf);
        }
        if (p_what == "" || p_what == "hair")
        {
            lines.Add("hair " + string.Join(", ", EngineHost.SceneObjects<FaceController>().Select(f =>
                f.name + " " + f.GetComponentsInChildren<SpriteRenderer>(true).First(r => r.name == "HairTop").color)));
        }
        if (p_what == "" || p_what == "tools")
        {
            lines.Add("colour pick " + Find<TestColorPick>("ColorPick").m_color);
            TestTexturePick texturePick = Find<TestTexturePick>("TexturePick");
            Transform[] dots = texturePick.GetComponentsInChildren<Transform>().Where(t => t != texturePick.transform).ToArray();
            // Dots are placed at pixel * 0.01, so * 100 maps them back. For example, a dot at
            // (0.64, 0.64) is pixel (64, 64), which is opaque. A dot at (0.10, 0.10) is pixel (10,
            // 10): 54² + 54² = 5832 > 2304, so not opaque.
            lines.Add(!texturePick.gameObject.activeSelf ? "texture pick not woken" : "texture pick " + dots.Length + " dots, " + dots.Count(t => Opaque(Mathf.RoundToInt(t.position.x * 100f), Mathf.RoundToInt(t.position.y * 100f))) + " on opaque pixels");
            lines.Add("rotator at " + Mathf.RoundToInt(Find<Rotator>("DebugRotator").transform.eulerAngles.z) + " degrees");
            Image mega = Find<Image>("Mega3"), title = Find<Image>("Title0");
            lines.Add(!Find<MegaAnimTest>("MegaAnimTest").gameObject.activeSelf ? "mega anim not woken" : "mega anim mega3 alpha " + mega.color.a.ToString("F2") + " scale " + mega.transform.localScale.x.ToString("F2")
                + ", title0 alpha " + title.color.a.ToString("F2") + " scale " + title.transform.localScale.x.ToString("F2") + ", title2 alpha " + Find<Image>("Title2").color.a.ToString("F2"));
            LineRenderer line = Find<LineRenderer>("DebugPus");
            lines.Add("pus " + (line.enabled ? "shown" : "hidden") + ", " + line.positionCount + " points, alpha " + line.startColor.a.ToString("F2"));
        }
        foreach (string line in lines)
        {
            Console.WriteLine("debug: " + line);
        }
    }

    /// <summary>TexturePick's texture is opaque on a disc of radius 48 around pixel (64, 64).</summary>
    public static bool Opaque(int p_x, int p_y)
    {
        // Squared distances avoid a root, and the edge counts as opaque. (112, 64) gives 48² =
        // 2304 and is opaque; (113, 64) is not.
        return (p_x - 64) * (p_x - 64) + (p_y - 64) * (p_y - 64) <= 48 * 48;
    }

    static T Find<T>(string p_name) where T : Component
    {
        // First throws when no object has the name. With duplicates, the first found wins.
        return EngineHost.SceneObjects<T>().First(c => c.name == p_name);
    }
}
