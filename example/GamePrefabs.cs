// The face prefabs MainScene's game loads, built in code (blank placeholders for art) and registered under the paths the
// level data names: Prefabs/Faces/SideL|Front|SideR|Back, and the _Glasses/_Moustache variants of all but Back (the
// pimples are in WhiteheadPrefabs.cs and BlackheadPrefabs.cs).
// A face is centred on its own origin: outline (edge collider, layer Face) at x -7..7 on every view, so a linecast
// that meets another face's outline still finds the same profile, with the neck below -13.5, eyes at y 3.5, a hair strand
// at the top; SideR is SideL mirrored (scale x -1), its profile on the left of SideL's frame.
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
