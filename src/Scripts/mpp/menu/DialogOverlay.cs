/*
 * Shows a popup dialog that sizes its window to the text it is given and then scales up from
 * almost zero. Hide scales it back down in half the time and deactivates it.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using DG.Tweening;

public class DialogOverlay : MonoBehaviour {

    [SerializeField]
    protected RectTransform m_window;
    [SerializeField]
    protected TextMeshProUGUI m_text;
    [SerializeField]
    protected Vector2 m_minBoxSize;

    protected bool m_isVisible;
    [SerializeField]
    protected float m_transitionDuration = 0.5f;
    public virtual void Awake() {
        m_text.ForceMeshUpdate();
    }

    public virtual IEnumerator ShowWithText(string p_textVal, bool p_hideClose = false) {
        gameObject.SetActive(true);

        m_text.text = p_textVal;
        m_text.parseCtrlCharacters = true;
        // Forces a mesh rebuild so textBounds reflects the new text before the window is sized.
        m_text.ForceMeshUpdate();

        // The window is 1.25x the text width and 1.6x its height, but never smaller than
        // m_minBoxSize. Text of 400x80 with a 300x100 minimum gives 500x128.
        m_window.sizeDelta = new Vector2(Mathf.Max(m_text.textBounds.size.x * 1.25f, m_minBoxSize.x), Mathf.Max(m_text.textBounds.size.y * 1.6f, m_minBoxSize.y));
        // The x position follows the new width, so a 500-wide window is placed at x 250.
        m_window.anchoredPosition = new Vector2(m_window.sizeDelta.x / 2, m_window.anchoredPosition.y);
        m_text.transform.localScale = Vector3.one;

        // Multiplying by Epsilon shrinks from the current scale to nearly zero, so the OutBack
        // tween grows from that.
        transform.localScale *=  Mathf.Epsilon;
        yield return transform.DOScale(Vector3.one, m_transitionDuration).SetEase(Ease.OutBack).WaitForCompletion();

        m_isVisible = true;
    }

    protected IEnumerator HideDialog() {
        yield return transform.DOScale(Mathf.Epsilon, m_transitionDuration / 2).SetEase(Ease.InBack).WaitForCompletion();
    }

    public virtual IEnumerator Hide() {
        yield return HideDialog();
        gameObject.SetActive(false);
        m_isVisible = false;
    }
}
