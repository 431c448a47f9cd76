// The blackhead-like pimples' prefabs, built in code as Unity would deserialize them (blank placeholder art)
// and registered under the paths the level data names:
//   Prefabs/Pimples/BlackheadPrefab, BlackheadClusterPrefab, TarToothpastePrefab (MPPOldMegaTarToothpaste),
//   MegaTarToothpastePrefab, MegaUltimateCraterPrefab, MegaIcebergPrefab, MegaBlackheadClusterPrefab.
// Sizes in world units (root scale 1; the pimple zoom shows 937.5 px a unit, a mega's 520.8): the root holds the
// sprite, the outer ("primary") collider tagged Pimple and the class; the centre collider sits on a child, small
// against its serialized radius (which bounds the pinch), inactive until engaged; pus, kernels and edges sit behind
// the root (local z 0.05) so that a tap on the pimple finds the root. Blackhead kinds: centre collider world radius
// 0.1 (megas 0.15), a pinch from +-0.19 to +-0.12 (megas +-0.28 to +-0.18) around the centre pops a stage.
// Crater: edges at (+-0.3, 0) and (0, -0.3), kernels in columns x = -0.22, 0, 0.22 squeezed out to y 0.175.
// Tar toothpaste (mega): pulls of 0.1, 0.2, 0.3 lengthen the tar. Cluster nodes: centre radius about 0.01.
using UnityEngine;

public static class BlackheadPrefabs
{
    const string PATH = "Prefabs/Pimples/";
    static readonly Vector3 BEHIND = new Vector3(0f, 0f, 0.05f);

    public static void Register()
    {
        GameObject linked = EngineHost.Prefab(() => Root("LinkedBlackhead", 0.25f, null));
        GameObject node = EngineHost.Prefab(() => Node((BlackheadClusterNode)Root("BlackheadClusterNode", 0.09f, typeof(BlackheadClusterNode)).GetComponent<Blackhead>()));

        Add<Blackhead>("BlackheadPrefab", Pimple.Blackhead, 0.25f, linked, p => Body(p, 0.4f, 0.25f, 5, 0.1f, 1.5f, out _));
        Add<BlackheadCluster>("BlackheadClusterPrefab", Pimple.Blackhead_Cluster, 0.2f, linked, p => Cluster(p, node, 0.06f, 1, 2, 2, 3));
        Add<MPPMegaBlackheadCluster>("MegaBlackheadClusterPrefab", Pimple.Mega_BlackheadCluster, 0.3f, linked, p => Cluster(p, node, 0.09f, 2, 3, 3, 5));
        Add<MegaIceberg>("MegaIcebergPrefab", Pimple.Mega_Iceberg, 0.6f, linked, Iceberg);
        Add<MPPOldMegaTarToothpaste>("TarToothpastePrefab", Pimple.TarToothpaste, 0.4f, linked, OldTarToothpaste);
        Add<MPPMegaTarToothpaste>("MegaTarToothpastePrefab", Pimple.Mega_TarToothpaste, 0.6f, linked, TarToothpaste);
        Add<MPPMegaUltimateCrater>("MegaUltimateCraterPrefab", Pimple.Mega_UltimateCrater, 0.6f, linked, Crater);
    }

    static void Add<T>(string p_name, Pimple p_kind, float p_radius, GameObject p_linked, System.Action<T> p_build) where T : PimpleImpl
    {
        EngineHost.RegisterPrefab(PATH + p_name, EngineHost.Prefab(() =>
        {
            T pimple = (T)Root(p_name, p_radius, typeof(T)).GetComponent<T>();
            SceneKit.Set(pimple, "m_pimpleType", p_kind, "m_allowableDistance", 1f, "m_linkedPimplePrefab", p_linked);
            p_build(pimple);
            return pimple.gameObject;
        }));
    }

    /// <summary>The root: sprite, outer collider tagged Pimple, the class p_class (if any).</summary>
    static GameObject Root(string p_name, float p_radius, System.Type p_class)
    {
        GameObject root = Sprite(p_name, null, Vector3.zero).gameObject;
        root.tag = "Pimple";
        Circle(root, p_radius);
        if (p_class != null)
        {
            root.AddComponent(p_class);
        }
        return root;
    }

    static GameObject Obj(string p_name, Transform p_parent, Vector3 p_pos, float p_scale = 1f, bool p_active = true)
    {
        GameObject go = SceneKit.Obj(p_name, p_parent, p_active);
        go.transform.localPosition = p_pos;
        go.transform.localScale = Vector3.one * p_scale;
        return go;
    }

    static SpriteRenderer Sprite(string p_name, Transform p_parent, Vector3 p_pos, float p_scale = 1f, bool p_active = true)
    {
        SpriteRenderer sprite = Obj(p_name, p_parent, p_pos, p_scale, p_active).AddComponent<SpriteRenderer>();
        sprite.sprite = SceneKit.Blank(p_name);
        return sprite;
    }

    static CircleCollider2D Circle(GameObject p_go, float p_radius)
    {
        CircleCollider2D circle = p_go.AddComponent<CircleCollider2D>();
        circle.radius = p_radius;
        return circle;
    }

    /// <summary>What Blackhead reads: the root collider as primary, the centre collider (radius p_center, child scale
    /// p_centerScale, inactive), the pus group in a holder of scale p_holder (p_pus sprites, the first shown) and the
    /// kernel (collider p_kernel, a disabled Draggable).</summary>
    static T Body<T>(T p_pimple, float p_center, float p_centerScale, int p_pus, float p_holder, float p_kernel, out SpriteRenderer[] p_sprites) where T : Blackhead
    {
        Transform root = p_pimple.transform;
        GameObject pusRoot = Obj("PusRoot", Obj("PusHolder", root, BEHIND, p_holder).transform, Vector3.zero);
        SpriteRenderer[] pus = new SpriteRenderer[p_pus];
        for (int i = 0; i < p_pus; i++)
        {
            pus[i] = Sprite("Pus" + i, pusRoot.transform, Vector3.zero, 1f, i == 0);
        }
        GameObject kernel = Sprite("Kernel", pusRoot.transform, Vector3.zero).gameObject;
        Circle(kernel, p_kernel);
        kernel.AddComponent<Draggable>().enabled = false;
        SceneKit.Set(p_pimple, "m_primaryCollider", root.GetComponent<CircleCollider2D>(), "m_pusRoot", pusRoot, "m_kernel", kernel, "m_pusSprites", pus,
            "m_centerCollider", Circle(Obj("Center", root, Vector3.zero, p_centerScale, false), p_center));
        p_sprites = pus;
        return p_pimple;
    }

    /// <summary>A cluster node (untagged, inside the cluster): its colliders stay off (centre child active) until the
    /// cluster engages it; pus stage 1 shown.</summary>
    static GameObject Node(BlackheadClusterNode p_node)
    {
        Body(p_node, 0.09f, 0.1f, 5, 0.02f, 0.5f, out SpriteRenderer[] pus);
        p_node.tag = "Untagged";
        p_node.GetComponent<CircleCollider2D>().enabled = false;
        CircleCollider2D center = p_node.transform.GetChild(p_node.transform.childCount - 1).GetComponent<CircleCollider2D>();
        center.gameObject.SetActive(true);
        center.enabled = false;
        pus[0].gameObject.SetActive(false);
        pus[1].gameObject.SetActive(true);
        return p_node.gameObject;
    }

    static void Cluster(BlackheadCluster p_cluster, GameObject p_node, float p_innerRadius, int p_minInner, int p_maxInner, int p_minOuter, int p_maxOuter)
    {
        SceneKit.Set(p_cluster, "m_blackheadNodePrefab", p_node, "m_clusterCollider", p_cluster.GetComponent<CircleCollider2D>(), "m_innerSpawnRadius", p_innerRadius,
            "m_minInnerNodes", p_minInner, "m_maxInnerNodes", p_maxInner, "m_minOuterNodes", p_minOuter, "m_maxOuterNodes", p_maxOuter);
    }

    /// <summary>The iceberg's last pus sprite has the collider its pop enables.</summary>
    static void Iceberg(MegaIceberg p_iceberg)
    {
        Body(p_iceberg, 0.6f, 0.25f, 4, 0.1f, 1.5f, out SpriteRenderer[] pus);
        Circle(pus[3].gameObject, 1.5f).enabled = false;
    }

    static void OldTarToothpaste(MPPOldMegaTarToothpaste p_tar)
    {
        Transform root = p_tar.transform;
        GameObject pus = Obj("TarPus", root, new Vector3(0f, -0.1f, 0.05f));
        pus.AddComponent<LineRenderer>().enabled = false;
        MPPOldMegaTTPus tarPus = pus.AddComponent<MPPOldMegaTTPus>();
        Sprite("TarEnd", pus.transform, Vector3.zero, 0.1f);
        SceneKit.Set(p_tar, "m_primaryCollider", root.GetComponent<CircleCollider2D>(), "m_megaPus", tarPus,
            "m_centerCollider", Circle(Obj("Center", root, Vector3.zero, 0.25f, false), 0.4f));
    }

    static void TarToothpaste(MPPMegaTarToothpaste p_tar)
    {
        Transform root = p_tar.transform;
        GameObject pivot = Obj("KernelPivot", root, BEHIND, 0.1f);
        GameObject kernel = Obj("Kernel", pivot.transform, Vector3.zero);
        Circle(kernel, 1.5f);
        kernel.AddComponent<MPPMegaTarToothpasteKernel>();
        SpriteRenderer[] kernels = new SpriteRenderer[5];
        foreach (string name in new[] { "TarShort", "TarMedium", "TarLong", "TarHairyEnd", "TarTip" })
        {
            kernels[System.Array.IndexOf(kernels, null)] = Sprite(name, kernel.transform, Vector3.zero);
        }
        SceneKit.Set(kernel.GetComponent<MPPMegaTarToothpasteKernel>(), "m_kernels", kernels);
        GameObject hole = Sprite("Hole", root, BEHIND, 0.1f).gameObject;
        SceneKit.Set(p_tar, "m_primaryCollider", root.GetComponent<CircleCollider2D>(), "m_pusRoot", hole, "m_kernel", kernel,
            "m_kernelPivotPoint", pivot, "m_pusSprites", new[] { Sprite("Pus", hole.transform, Vector3.zero) },
            "m_largeSpriteMask", Obj("LargeMask", root, BEHIND, 1f, false).AddComponent<SpriteMask>(), "m_yPullDistances", new[] { 0.1f, 0.2f, 0.3f },
            "m_centerCollider", Circle(Obj("Center", root, Vector3.zero, 0.25f, false), 0.6f));
    }

    static void Crater(MPPMegaUltimateCrater p_crater)
    {
        Transform root = p_crater.transform;
        GameObject small = Obj("SmallCraters", root, BEHIND);
        GameObject[] craters = { Sprite("SmallCrater0", small.transform, new Vector3(0.4f, 0.3f, 0f)).gameObject, Sprite("SmallCrater1", small.transform, new Vector3(-0.4f, -0.35f, 0f)).gameObject };
        MPPUltCraterEdgeController edges = Obj("Edges", root, BEHIND).AddComponent<MPPUltCraterEdgeController>();
        foreach (Vector3 at in new[] { new Vector3(0.3f, 0f, 0f), new Vector3(-0.3f, 0f, 0f), new Vector3(0f, -0.3f, 0f) })
        {
            Circle(Sprite("Edge", edges.transform, at).gameObject, 0.1f);
        }
        GameObject kernels = Obj("Kernels", root, BEHIND, 0.01f);
        MPPUltCraterKernelController controller = kernels.AddComponent<MPPUltCraterKernelController>();
        for (int i = -1; i <= 1; i++)
        {
            Circle(Sprite("Kernel" + (i + 1), kernels.transform, new Vector3(22f * i, 0f, 0f)).gameObject, 10f).gameObject.AddComponent<MPPUltCraterKernel>();
        }
        SceneKit.Set(p_crater, "m_primaryCollider", root.GetComponent<CircleCollider2D>(), "m_pusRoot", Sprite("Hole", root, BEHIND).gameObject,
            "m_nonInterCratersParent", small, "m_nonInterCraters", craters, "m_kernelsParent", kernels, "m_edgeController", edges, "m_kernelController", controller,
            "m_largeSpriteMask", Obj("LargeMask", root, BEHIND, 1f, false).AddComponent<SpriteMask>(),
            "m_centerCollider", Circle(Obj("Center", root, Vector3.zero, 0.25f, false), 0.6f));
    }
}
