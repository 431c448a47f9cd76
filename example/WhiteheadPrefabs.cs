// The whitehead and scab prefabs, built in code (blank placeholders for art) and registered under the paths the
// level data names: Prefabs/Pimples/WhiteheadPrefab, NuttyCenterPrefab,
// EasyCheesePrefab, ConjoinedTwinsPrefab, MegaWhiteheadPrefab, ScabRegularPrefab, ScabToastedPrefab, ScabIrregularPrefab.
// Sizes are world units (the third zoom shows 2.048 units of height: 937.5 px a unit; a mega's zoom 1.8 times less).
// Each root is tagged Pimple with a sprite and a circle collider (radius 0.3, the mega 0.5): the tap target, and the
// outer collider whose radius bounds a pinch. A whitehead's inner collider (radius 0.025, the mega 0.05) sits on an
// inactive child at the centre: touching it hurts, a pinch closes two fingers around it. The conjoined twins have a big
// twin at local (0.07, 0) and a small one at (-0.09, 0), each with its inner collider; kernels (nutty centre, twins)
// sit under a 0.1-scaled mask, their collider and Draggable off until the pop. A scab's peel colliders (radius 0.04,
// inactive children after the root's collider, in peel order) sit at SPOTS; a swipe peels going down the scab's own y.
using UnityEngine;

public static class WhiteheadPrefabs
{
    const float OUTER = 0.3f, INNER = 0.025f, SPOT = 0.04f;
    static readonly Vector2[] SPOTS = { new Vector2(0f, 0.16f), new Vector2(-0.1f, 0.06f), new Vector2(0.1f, 0.06f),
        new Vector2(-0.1f, -0.06f), new Vector2(0.1f, -0.06f), new Vector2(0f, -0.16f) };

    public static void Register()
    {
        GameObject linked = EngineHost.Prefab(() => Root<SpriteRenderer>("LinkedPimple", Pimple.None, null, OUTER).gameObject);
        Add("Whitehead", () => Whitehead<MPPWhitehead>("Whitehead", Pimple.Whitehead, linked, 4, OUTER, INNER).gameObject);
        Add("NuttyCenter", () =>
        {
            MPPNuttyCenterWH nutty = Whitehead<MPPNuttyCenterWH>("NuttyCenter", Pimple.Whitehead_NuttyCenter, linked, 4, OUTER, INNER);
            SceneKit.Set(nutty, "m_kernel", Kernel(nutty.transform));
            return nutty.gameObject;
        });
        Add("EasyCheese", () =>
        {
            MPPEasyCheeseWH cheese = Whitehead<MPPEasyCheeseWH>("EasyCheese", Pimple.Whitehead_EasyCheese, linked, 1, OUTER, INNER);
            LineRenderer line = SceneKit.Add<LineRenderer>("Pus", cheese.transform);
            line.widthCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            MPPEasyCheesePus pus = line.gameObject.AddComponent<MPPEasyCheesePus>();
            SceneKit.Set(pus, "m_renderer", line, "m_easyCheeseWH", cheese);
            SceneKit.Set(cheese, "m_easyCheesePus", pus);
            return cheese.gameObject;
        });
        Add("ConjoinedTwins", () =>
        {
            MPPConjoinedTwinsWH twins = Root<MPPConjoinedTwinsWH>("ConjoinedTwins", Pimple.Whitehead_ConjoinedTwins, linked, OUTER);
            Transform big = Art("BigTwinBase", twins.transform, 0.07f, 0f).transform, small = Art("SmallTwinBase", twins.transform, -0.09f, 0f).transform;
            SceneKit.Set(twins, "m_whiteHeadSprites", Stages("BigTwin", big, 5), "m_smallTwinSprites", Stages("SmallTwin", small, 3),
                "m_endWHSprite", Art("EndWhitehead", big, 0f, 0f, false), "m_kernel", Kernel(big), "m_bigTwinBase", big.gameObject,
                "m_smallTwinBase", small.gameObject, "m_innerCollider", Spot("BigInner", big, Vector2.zero, INNER),
                "m_twinInnerCollider", Spot("SmallInner", small, Vector2.zero, INNER));
            return twins.gameObject;
        });
        Add("MegaWhitehead", () =>
        {
            MPPMegaWhiteHead mega = Whitehead<MPPMegaWhiteHead>("MegaWhitehead", Pimple.Whitehead_Mega, linked, 7, 0.5f, 0.05f);
            SceneKit.Set(mega, "m_baseSprite", mega.GetComponent<SpriteRenderer>());
            return mega.gameObject;
        });
        Add("ScabRegular", () => Scab<MPPRegularScab>("ScabRegular", Pimple.Scab_Regular, linked, 9, 6));
        Add("ScabToasted", () => Scab<MPPToastedScab>("ScabToasted", Pimple.Scab_Toasted, linked, 5, 4));
        Add("ScabIrregular", () => Scab<MPPIrregularScab>("ScabIrregular", Pimple.Scab_Irregular, linked, 6, 4));
    }

    static void Add(string p_name, System.Func<GameObject> p_build)
    {
        EngineHost.RegisterPrefab("Prefabs/Pimples/" + p_name + "Prefab", EngineHost.Prefab(p_build));
    }

    /// <summary>The root: tagged Pimple, a sprite, the tap/outer collider, and the class with its kind and linked prefab.</summary>
    static T Root<T>(string p_name, Pimple p_kind, GameObject p_linked, float p_radius) where T : Component
    {
        GameObject root = Art(p_name, null);
        root.tag = "Pimple";
        CircleCollider2D outer = root.AddComponent<CircleCollider2D>();
        outer.radius = p_radius;
        T component = root.GetComponent<T>() ?? root.AddComponent<T>();
        if (component is PimpleImpl pimple)
        {
            pimple.m_pimpleType = p_kind;
            pimple.m_allowableDistance = 1f;
            SceneKit.Set(pimple, "m_linkedPimplePrefab", p_linked, "m_outerCollider", outer);
        }
        return component;
    }

    static T Whitehead<T>(string p_name, Pimple p_kind, GameObject p_linked, int p_stages, float p_outer, float p_inner) where T : MPPWhitehead
    {
        T whitehead = Root<T>(p_name, p_kind, p_linked, p_outer);
        SceneKit.Set(whitehead, "m_whiteHeadSprites", Stages("WhiteHead", whitehead.transform, p_stages),
            "m_innerCollider", Spot("Inner", whitehead.transform, Vector2.zero, p_inner));
        return whitehead;
    }

    static GameObject Scab<T>(string p_name, Pimple p_kind, GameObject p_linked, int p_stages, int p_spots) where T : MPPScab
    {
        T scab = Root<T>(p_name, p_kind, p_linked, OUTER);
        SceneKit.Set(scab, "m_scabSprites", Stages("Scab", scab.transform, p_stages), "m_animator", scab.gameObject.AddComponent<Animator>());
        for (int i = 0; i < p_spots; i++)
        {
            Spot("Peel" + i, scab.transform, SPOTS[i], SPOT);
        }
        return scab.gameObject;
    }

    /// <summary>A sprite child at (p_x, p_y), just in front of its parent.</summary>
    static GameObject Art(string p_name, Transform p_parent, float p_x = 0f, float p_y = 0f, bool p_active = true)
    {
        GameObject go = SceneKit.Obj(p_name, p_parent, p_active);
        go.transform.localPosition = new Vector3(p_x, p_y, p_parent == null ? 0f : -0.01f);
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>Stage sprites: the first shown, the others hidden and transparent until their stage.</summary>
    static GameObject[] Stages(string p_name, Transform p_parent, int p_count)
    {
        GameObject[] stages = new GameObject[p_count];
        for (int i = 0; i < p_count; i++)
        {
            stages[i] = Art(p_name + (i + 1), p_parent, 0f, 0f, i == 0);
            stages[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, i == 0 ? 1f : 0f);
        }
        return stages;
    }

    /// <summary>A collider on an inactive child (behind its parent, so taps find the root).</summary>
    static CircleCollider2D Spot(string p_name, Transform p_parent, Vector2 p_pos, float p_radius)
    {
        GameObject go = SceneKit.Obj(p_name, p_parent, false);
        go.transform.localPosition = new Vector3(p_pos.x, p_pos.y, 0.01f);
        CircleCollider2D spot = go.AddComponent<CircleCollider2D>();
        spot.radius = p_radius;
        return spot;
    }

    /// <summary>A kernel under a 0.1-scaled mask, seen inside it; its collider and Draggable wait for the pop.</summary>
    static GameObject Kernel(Transform p_parent)
    {
        GameObject mask = SceneKit.Obj("KernelMask", p_parent);
        mask.AddComponent<SpriteMask>();
        mask.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
        GameObject kernel = Art("Kernel", mask.transform);
        kernel.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        CircleCollider2D collider = kernel.AddComponent<CircleCollider2D>();
        collider.radius = 0.5f;
        collider.enabled = false;
        kernel.AddComponent<Draggable>().enabled = false;
        return kernel;
    }
}
