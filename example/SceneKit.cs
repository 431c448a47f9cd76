// The start's scene-building helpers: what a scene file would hold (objects, UI pieces, serialized
// references, persistent listeners), made in code. Shared by the scene builders.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class SceneKit
{
    /// <summary>A GameObject under p_parent (a root when null); inactive when p_active is false.</summary>
    public static GameObject Obj(string p_name, Transform p_parent = null, bool p_active = true)
    {
        GameObject go = new GameObject(p_name);
        if (p_parent != null)
        {
            go.transform.SetParent(p_parent, false);
        }
        go.SetActive(p_active);
        return go;
    }

    /// <summary>A new object named p_name carrying T.</summary>
    public static T Add<T>(string p_name, Transform p_parent = null, bool p_active = true) where T : Component
    {
        return Obj(p_name, p_parent, p_active).AddComponent<T>();
    }

    /// <summary>A UI object (RectTransform) carrying T.</summary>
    public static T Ui<T>(string p_name, Transform p_parent, bool p_active = true) where T : Component
    {
        GameObject go = new GameObject(p_name, typeof(RectTransform));
        go.transform.SetParent(p_parent, false);
        go.SetActive(p_active);
        return typeof(T) == typeof(RectTransform) ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    /// <summary>A button (Image + Button) whose onClick calls p_action.</summary>
    public static Button Wire(string p_name, Transform p_parent, UnityAction p_action)
    {
        Button button = Ui<Image>(p_name, p_parent).gameObject.AddComponent<Button>();
        button.onClick.AddListener(p_action);
        return button;
    }

    /// <summary>A toggle whose onValueChanged calls p_action (a no-argument handler, as the inspector wires it).</summary>
    public static Toggle Wire(string p_name, Transform p_parent, UnityAction p_action, bool p_isOn)
    {
        Toggle toggle = Ui<Toggle>(p_name, p_parent);
        toggle.isOn = p_isOn;
        toggle.onValueChanged.AddListener(p_value => p_action());
        return toggle;
    }

    /// <summary>Sets serialized fields by name, in pairs: Set(component, "m_a", a, "m_b", b).</summary>
    public static void Set(object p_target, params object[] p_pairs)
    {
        for (int i = 0; i + 1 < p_pairs.Length; i += 2)
        {
            EngineHost.Set(p_target, (string)p_pairs[i], p_pairs[i + 1]);
        }
    }

    /// <summary>A blank placeholder sprite named p_name (no art here).</summary>
    public static Sprite Blank(string p_name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = p_name;
        return sprite;
    }
}
