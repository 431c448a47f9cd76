// Stand-in for Unity's UI: Canvas, CanvasGroup, UnityEngine.UI (Graphic, Image, Button, Toggle),
// UnityEngine.Events and UnityEngine.EventSystems, TextMeshPro's text and Anima2D's SpriteMeshInstance.
// They hold their values. Nothing is rendered and `click` presses a button without a touch, so no pointer is over UI
// unless the start or a test says so (EngineHost.PointerOverUI).
using System;
using System.Collections.Generic;

namespace UnityEngine
{

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 p_arg0);

    [Serializable]
    public class UnityEvent
    {
        UnityAction m_calls;
        public void AddListener(UnityAction p_call) => m_calls += p_call;
        public void Invoke() => m_calls?.Invoke();
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        UnityAction<T0> m_calls;
        public void AddListener(UnityAction<T0> p_call) => m_calls += p_call;
        public void Invoke(T0 p_arg0) => m_calls?.Invoke(p_arg0);
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { public virtual bool IsActive() => isActiveAndEnabled; }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_current;
        public static EventSystem current { get => s_current != null && s_current ? s_current : (s_current = FindObjectOfType<EventSystem>()); set => s_current = value; }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject p_go) => currentSelectedGameObject = p_go;
        internal static readonly HashSet<int> s_pointersOverUI = new HashSet<int>();
        /// <summary>
        /// Answers from the shared set s_pointersOverUI, where Unity asks the current input module
        /// what the pointer last hovered.
        /// </summary>
        public bool IsPointerOverGameObject(int p_pointerId) => s_pointersOverUI.Contains(p_pointerId);
        /// <summary>
        /// Only clears the list, so every UI raycast finds nothing; Unity's RaycastAll clears it
        /// and then fills it with the hits of the active raycasters.
        /// </summary>
        public void RaycastAll(PointerEventData p_data, List<RaycastResult> p_results) => p_results.Clear();
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem p_eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem p_eventSystem) : base(p_eventSystem) { }
    }

    public struct RaycastResult { }

    public class EventTrigger : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public Sprite overrideSprite { get => m_override ?? sprite; set => m_override = value; }
        Sprite m_override;
        public float fillAmount = 1f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_isOn;
        public bool isOn { get => m_isOn; set { if (m_isOn == value) return; m_isOn = value; onValueChanged.Invoke(value); } }
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public bool parseCtrlCharacters = true;
        public float fontSize = 36f;
        /// <summary>
        /// A rough box, text length × half the font size wide and one font size high (4 characters
        /// at 36 give 72 × 36); TextMeshPro measures the laid-out glyphs.
        /// </summary>
        public Bounds textBounds => new Bounds(Vector3.zero, new Vector3(text.Length * fontSize * 0.5f, fontSize, 0));
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 p_center, Vector3 p_size) { center = p_center; extents = p_size / 2; }
        public Vector3 size => extents * 2;
    }
}

namespace Anima2D
{
    using UnityEngine;

    /// <summary>Anima2D's skinned sprite: keeps its colour.</summary>
    public class SpriteMeshInstance : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
