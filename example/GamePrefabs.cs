// The prefabs MainScene's game loads, built in code (blank placeholders for art) and registered under the paths the
// level data names: the four faces (Prefabs/Faces/SideL|Front|SideR|Back, and the _Glasses/_Moustache variants of
// all but Back) and the pimples (Prefabs/Pimples/<Name>Prefab, as OnboardingService asks for "WhiteheadPrefab").
// A face is centred on its own origin: outline (edge collider, layer Face) at x -7..7 on every view, so a linecast
// that meets another face's outline still finds the same profile, with the neck below -13.5, eyes at y 3.5, a hair strand
// at the top; SideR is SideL mirrored (scale x -1), its profile on the left of SideL's frame.
using System;
using System.Reflection;
using Anima2D;
using UnityEngine;

public static class GamePrefabs
{
    const int FACE_LAYER = 8;

    public static void Register()
    {
        GameObject freckle = EngineHost.Prefab(() => Art("Freckle", null));
        GameObject mole = EngineHost.Prefab(() => Art("Mole", null));
        foreach (HeadView view in new[] { HeadView.SideL, HeadView.Front, HeadView.SideR, HeadView.Back })
        {
            foreach (string accessory in new[] { "", "Glasses", "Moustache" })
            {
                if (view == HeadView.Back && accessory != "")
                {
                    continue;
                }
                string name = view + (accessory == "" ? "" : "_" + accessory);
                EngineHost.RegisterPrefab("Prefabs/Faces/" + name, EngineHost.Prefab(() => Face(name, view, accessory, freckle, mole)));
            }
        }

        GameObject linked = EngineHost.Prefab(() => PimpleRoot("LinkedPimple", 0.3f));
        GameObject node = EngineHost.Prefab(() => BuildPimple<BlackheadClusterNode>("BlackheadClusterNode", Pimple.Blackhead_Cluster, 0.1f, null, "Untagged"));
        PimplePrefab<MPPWhitehead>("Whitehead", Pimple.Whitehead, 0.8f, linked);
        PimplePrefab<Blackhead>("Blackhead", Pimple.Blackhead, 0.8f, linked);
        SceneKit.Set(PimplePrefab<BlackheadCluster>("BlackheadCluster", Pimple.Blackhead_Cluster, 1f, linked), "m_blackheadNodePrefab", node, "m_innerSpawnRadius", 0.15f);
        PimplePrefab<MPPRegularScab>("ScabRegular", Pimple.Scab_Regular, 1f, linked);
        PimplePrefab<MPPNuttyCenterWH>("NuttyCenter", Pimple.Whitehead_NuttyCenter, 0.8f, linked);
        PimplePrefab<MPPConjoinedTwinsWH>("ConjoinedTwins", Pimple.Whitehead_ConjoinedTwins, 1f, linked);
        PimplePrefab<MPPToastedScab>("ScabToasted", Pimple.Scab_Toasted, 1f, linked);
        PimplePrefab<MPPOldMegaTarToothpaste>("TarToothpaste", Pimple.TarToothpaste, 1f, linked);
        PimplePrefab<MPPIrregularScab>("ScabIrregular", Pimple.Scab_Irregular, 1f, linked);
        PimplePrefab<MPPEasyCheeseWH>("EasyCheese", Pimple.Whitehead_EasyCheese, 0.8f, linked);
        PimplePrefab<MPPMegaWhiteHead>("MegaWhitehead", Pimple.Whitehead_Mega, 2f, linked);
        PimplePrefab<MPPMegaTarToothpaste>("MegaTarToothpaste", Pimple.Mega_TarToothpaste, 2f, linked);
        PimplePrefab<MPPMegaUltimateCrater>("MegaUltimateCrater", Pimple.Mega_UltimateCrater, 2f, linked);
        PimplePrefab<MegaIceberg>("MegaIceberg", Pimple.Mega_Iceberg, 2f, linked);
        SceneKit.Set(PimplePrefab<MPPMegaBlackheadCluster>("MegaBlackheadCluster", Pimple.Mega_BlackheadCluster, 2f, linked), "m_blackheadNodePrefab", node, "m_innerSpawnRadius", 0.3f);
    }

    /// <summary>A pimple prefab of class T registered as Prefabs/Pimples/<p_name>Prefab; its component returned.</summary>
    static T PimplePrefab<T>(string p_name, Pimple p_kind, float p_allowableDistance, GameObject p_linked) where T : PimpleImpl
    {
        GameObject prefab = EngineHost.Prefab(() => BuildPimple<T>(p_name, p_kind, p_allowableDistance, p_linked, "Pimple"));
        EngineHost.RegisterPrefab("Prefabs/Pimples/" + p_name + "Prefab", prefab);
        return prefab.GetComponent<T>();
    }

    /// <summary>Root sprite and collider tagged p_tag, the class with its kind, allowable distance and linked prefab;
    /// every other serialized art or collider reference the class holds gets a blank child (the first of an array shown).</summary>
    static GameObject BuildPimple<T>(string p_name, Pimple p_kind, float p_allowableDistance, GameObject p_linked, string p_tag) where T : PimpleImpl
    {
        GameObject root = PimpleRoot(p_name, 0.25f);
        root.tag = p_tag;
        T pimple = root.AddComponent<T>();
        pimple.m_pimpleType = p_kind;
        pimple.m_allowableDistance = p_allowableDistance;
        SceneKit.Set(pimple, "m_linkedPimplePrefab", p_linked);
        for (Type t = typeof(T); t != typeof(PimpleImpl); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type e = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                bool art = e == typeof(GameObject) || e == typeof(Transform) || e == typeof(SpriteRenderer) || e == typeof(CircleCollider2D);
                if (!art || f.GetValue(pimple) != null || (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.Name.EndsWith("Prefab"))
                {
                    continue;
                }
                if (e == typeof(CircleCollider2D) && !f.FieldType.IsArray && (f.Name.Contains("outer") || f.Name.Contains("primary") || f.Name.Contains("cluster")))
                {
                    f.SetValue(pimple, root.GetComponent<CircleCollider2D>());
                    continue;
                }
                Array items = Array.CreateInstance(e, f.FieldType.IsArray ? 8 : 1);
                for (int i = 0; i < items.Length; i++)
                {
                    GameObject child = Art(f.Name.Substring(2) + i, root.transform);
                    child.transform.localPosition = new Vector3(0f, 0f, 0.01f);
                    if (e == typeof(CircleCollider2D))
                    {
                        child.AddComponent<CircleCollider2D>().radius = 0.1f;
                    }
                    child.SetActive(i == 0 && e != typeof(CircleCollider2D));
                    items.SetValue(e == typeof(GameObject) ? child : e == typeof(Transform) ? child.transform : (object)child.GetComponent(e), i);
                }
                f.SetValue(pimple, f.FieldType.IsArray ? items : items.GetValue(0));
            }
        }
        return root;
    }

    static GameObject PimpleRoot(string p_name, float p_radius)
    {
        GameObject root = Art(p_name, null);
        root.tag = "Pimple";
        root.AddComponent<CircleCollider2D>().radius = p_radius;
        return root;
    }

    static GameObject Art(string p_name, Transform p_parent, float p_x = 0f, float p_y = 0f)
    {
        GameObject go = SceneKit.Obj(p_name, p_parent);
        go.transform.localPosition = new Vector3(p_x, p_y, 0f);
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>One head view: root box collider, its FaceController kind and Animator, the outline (edge collider on
    /// layer Face), eyes, hair (colorer, one strand), distractions, and the accessory.</summary>
    static GameObject Face(string p_name, HeadView p_view, string p_accessory, GameObject p_freckle, GameObject p_mole)
    {
        bool side = p_view == HeadView.SideL || p_view == HeadView.SideR, back = p_view == HeadView.Back;
        GameObject root = Art(p_name, null);
        BoxCollider2D box = root.AddComponent<BoxCollider2D>();
        box.size = new Vector2(18f, 36f);
        box.offset = new Vector2(0f, -4f);
        Animator animator = root.AddComponent<Animator>();
        // The emote clips end with the event OnAnimationDone; the idle emote is entered when EmoteTimer falls below 0.
        foreach ((string state, float seconds) in new[] { ("OnEyePoked", 1f), ("OnEyePokedMad", 1.5f), ("OnHappy", 1.5f), ("OnFailed", 1.5f),
            ("OnComplete", 2f), ("EmoteTimer<0", 3.5f) })
        {
            animator.AddEvent(state, seconds, "OnAnimationDone");
        }
        FaceController face = back ? root.AddComponent<BackFaceController>() : side ? root.AddComponent<SideFaceController>() : root.AddComponent<FaceController>();
        if (p_view == HeadView.SideR)
        {
            root.transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        GameObject outline = SceneKit.Obj("Outline", root.transform);
        outline.layer = FACE_LAYER;
        outline.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(-7f, -22f), new Vector2(-7f, 13f), new Vector2(7f, 13f), new Vector2(7f, -22f) };

        Eye[] eyes = back ? new Eye[0] : side ? new Eye[] { Eye<EyeSideView>("Eye", root.transform, -3.5f, false) }
            : new Eye[] { Eye<EyeFrontView>("EyeL", root.transform, -3.2f, false), Eye<EyeFrontView>("EyeR", root.transform, 3.2f, true) };
        SceneKit.Set(face, "m_eyes", eyes, "m_faceAnimator", animator);

        MPPHairColorer colorer = SceneKit.Add<MPPHairColorer>("Hair", root.transform);
        Art("HairTop", colorer.transform, 0f, 11f);
        MPPHairStrandController strand = SceneKit.Add<MPPHairStrandController>("Strand", colorer.transform);
        strand.transform.localPosition = new Vector3(side ? 2f : 0f, 12f, -0.05f);
        GameObject ik = SceneKit.Obj("IKTarget", strand.transform);
        SceneKit.Add<SpriteMeshInstance>("StrandMesh", strand.transform);
        MPPHairStrandCollider[] strands = { StrandCollider("StrandColliderA", strand, -0.5f), StrandCollider("StrandColliderB", strand, 0.5f) };
        SceneKit.Set(strand, "m_ikTarget", ik, "m_strandPositions", new[] { new Vector2(-0.5f, -1f), new Vector2(0.5f, -1f) }, "m_colliders", strands);
        SpriteRenderer[] brows = back ? new SpriteRenderer[0] : side ? new[] { Brow("Brow", root.transform, -3.5f) }
            : new[] { Brow("BrowL", root.transform, -3.2f), Brow("BrowR", root.transform, 3.2f) };
        SceneKit.Set(colorer, "m_brows", brows);

        if (!back)
        {
            MPPDistractionController distractions = root.AddComponent<MPPDistractionController>();
            SpriteRenderer[] freckles = { Art("CheekFrecklesL", root.transform, -4.5f, 0f).GetComponent<SpriteRenderer>(),
                Art("CheekFrecklesR", root.transform, 4.5f, 0f).GetComponent<SpriteRenderer>() };
            SceneKit.Set(distractions, "m_cheekFreckles", freckles, "m_freckleObject", p_freckle, "m_moleObject", p_mole);
        }
        if (p_accessory != "")
        {
            Art(p_accessory, root.transform, 0f, p_accessory == "Glasses" ? 3.5f : -2.5f);
        }
        return root;
    }

    static Eye Eye<T>(string p_name, Transform p_face, float p_x, bool p_isFrontRight) where T : Eye
    {
        GameObject go = Art(p_name, p_face, p_x, 3.5f);
        go.transform.localPosition += new Vector3(0f, 0f, -0.05f);
        go.tag = "Eye";
        go.AddComponent<CircleCollider2D>().radius = 1.2f;
        T eye = go.AddComponent<T>();
        SceneKit.Set(eye, "m_tIris", Art("Iris", go.transform).transform, "m_bIsFrontRight", p_isFrontRight, "m_animationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        return eye;
    }

    static SpriteRenderer Brow(string p_name, Transform p_face, float p_x)
    {
        return Art(p_name, p_face, p_x, 5.5f).GetComponent<SpriteRenderer>();
    }

    static MPPHairStrandCollider StrandCollider(string p_name, MPPHairStrandController p_strand, float p_x)
    {
        GameObject go = SceneKit.Obj(p_name, p_strand.transform);
        go.transform.localPosition = new Vector3(p_x, -1f, 0f);
        go.tag = "HairStrand";
        go.AddComponent<CircleCollider2D>().radius = 0.8f;
        MPPHairStrandCollider collider = go.AddComponent<MPPHairStrandCollider>();
        SceneKit.Set(collider, "m_controller", p_strand);
        return collider;
    }
}
