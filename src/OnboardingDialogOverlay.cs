/*
 * Guides the player through onboarding by showing dialog text with a tap, drag or squeeze hint
 * icon placed over a target, looping DOTween animations on the icons. Each Show coroutine first
 * hides all icons, which also kills running tweens, then waits for the dialog text to appear, then
 * places and animates its icon. The view-changer hint reschedules itself from its tween's
 * completion callback, so it alternates between two positions until the tap icon is hidden. Skip
 * confirmation, paging and close buttons are switched on and off around the shared base dialog.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using static UnityEngine.EventSystems.EventTrigger;

public class OnboardingDialogOverlay : DialogOverlay
{
    [SerializeField]
    protected GameObject m_tapIcon;
    [SerializeField]
    protected GameObject m_dragIcon;
    [SerializeField]
    protected GameObject m_squeezeIcon;

    [SerializeField]
    protected Transform m_leftViewChangerPos, m_rightViewChangerPos;
    [SerializeField]
    protected Transform m_zoomButton;

    /// <summary>
    /// Anchored-position offsets in UI units, set in Awake from the icon sizes.
    /// </summary>
    protected Vector2 m_tapOffset;
    /// <summary>
    /// World-space offset added to world positions by the view-changer hint.
    /// </summary>
    protected Vector3 m_tapOffsetVec3;
    protected Vector2 m_squeezeOffset;

    [SerializeField]
    protected Button m_skipCancelBtn, m_skipConfirmBtn, m_prevBtn, m_nextBtn, m_closeBtn;

    /// <summary>
    /// Which view-changer position the hand moves to next; true sends it to the right one.
    /// </summary>
    private bool m_isHandAtLeftView = true;

    public override void Awake()
    {
        RectTransform tapRect = m_tapIcon.GetComponent<RectTransform>();
        // Shifts the hand right by 15% of its width and down by a quarter of its height; a 200 by
        // 200 icon gives (30, -50).
        m_tapOffset = new Vector2(tapRect.sizeDelta.x * 0.15f, tapRect.sizeDelta.y * -0.25f);

        m_tapOffsetVec3 = new Vector3(1f, -2.5f, 0f);

        m_dragIcon.SetActive(false);

        RectTransform squeezeRect = m_squeezeIcon.GetComponent<RectTransform>();
        m_squeezeOffset = new Vector2(squeezeRect.sizeDelta.x * 0.2f, squeezeRect.sizeDelta.y * -0.25f);

        // Offsets are computed before base.Awake runs.
        base.Awake();
    }

    public override IEnumerator ShowWithText(string p_textVal, bool p_hideClose=false)
    {
        // A dialog already on screen is hidden first, so the new text replaces it.
        if (m_isVisible)
        {
            HideTap();
            HideDialog();
        }

        HideButtons();

        if (p_hideClose)
        {
            m_closeBtn.gameObject.SetActive(false);
        }
        else
        {
            m_closeBtn.gameObject.SetActive(true);
        }

        // False is always passed on, because the close button was already set above.
        yield return base.ShowWithText(p_textVal, false);
    }

    public IEnumerator ShowSkipConfirmation(string p_textVal)
    {
        // Runs with the close button hidden and then turns on both skip buttons, so only cancel
        // and confirm are offered.
        yield return ShowWithText(p_textVal, true);

        m_skipConfirmBtn.gameObject.SetActive(true);
        m_skipCancelBtn.gameObject.SetActive(true);
        m_closeBtn.gameObject.SetActive(false);
    }

    public IEnumerator ShowTapOverlay(string p_textVal, Vector2 p_targetScreenPos)
    {
        HideIcons();

        yield return ShowWithText(p_textVal);

        m_tapIcon.SetActive(true);
        m_dragIcon.SetActive(false);

        m_tapIcon.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ONE;

        RectTransform rect = m_tapIcon.GetComponent<RectTransform>();
        rect.anchoredPosition = p_targetScreenPos + m_tapOffset;

        // Loops without end, pulsing between full and 0.75 scale until HideTap kills the tween.
        m_tapIcon.transform
            .DOScale(0.75f, 1f)
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.InOutQuart);
    }

    public IEnumerator ShowDragOverlay(string p_textVal, Vector2 p_targetScreenPos)
    {
        HideIcons();

        yield return ShowWithText(p_textVal);

        m_tapIcon.SetActive(true);
        m_dragIcon.SetActive(true);

        m_tapIcon.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ONE;

        // Starts 50 units left of the target, and the tween below moves it 100 units right each
        // second, sweeping it across the target.
        m_tapIcon.GetComponent<RectTransform>().anchoredPosition = p_targetScreenPos - Vector2.right * 50;

        m_tapIcon.transform
            .DOBlendableLocalMoveBy(Vector3.right * 100, 1f)
            .SetLoops(-1, LoopType.Restart)
            .SetEase(Ease.OutSine);
    }

    public IEnumerator ShowSqueezeOverlay(string p_textVal, Vector2 p_targetScreenPos)
    {
        HideIcons();

        yield return ShowWithText(p_textVal);

        // Placed with no tween, which is why HideSqueeze only deactivates it.
        m_squeezeIcon.SetActive(true);
        m_squeezeIcon.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ONE;

        RectTransform rect = m_squeezeIcon.GetComponent<RectTransform>();
        rect.anchoredPosition = p_targetScreenPos + m_squeezeOffset;
    }

    public IEnumerator ShowTapAtZoom(string p_textVal)
    {
        HideIcons();

        yield return ShowWithText(p_textVal);

        m_tapIcon.SetActive(true);
        m_dragIcon.SetActive(false);

        m_tapIcon.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ONE;

        // Uses world positions, so the hand lands directly on the zoom button.
        m_tapIcon.transform.position = m_zoomButton.position;
        m_tapIcon.transform
            .DOScale(0.75f, 1f)
            .SetLoops(-1, LoopType.Yoyo)
            .SetDelay(0.5f)
            .SetEase(Ease.InOutQuart);
    }

    public IEnumerator ShowTapAtViewChangerOverlay(string p_textVal)
    {
        HideIcons();

        yield return ShowWithText(p_textVal);

        m_tapIcon.SetActive(true);
        m_dragIcon.SetActive(false);

        m_tapIcon.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ONE;
        // Set to true so the toggle below moves the hand to the right position first.
        m_isHandAtLeftView = true;

        ToggleTapAtViewChanger();
    }

    /// <summary>
    /// Moves the hand to one side, pulses it once (two yoyo loops after a 0.5 second delay), flips
    /// the side, and calls itself again on completion, so the hint repeats until HideTap kills the
    /// tween.
    /// </summary>
    public void ToggleTapAtViewChanger()
    {
        m_tapIcon.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ONE;

        if (m_isHandAtLeftView)
        {
            m_tapIcon.transform.position = m_rightViewChangerPos.position + m_tapOffsetVec3;
        }
        else
        {
            m_tapIcon.transform.position = m_leftViewChangerPos.position + m_tapOffsetVec3;
        }

        m_isHandAtLeftView = !m_isHandAtLeftView;

        m_tapIcon.transform
            .DOScale(0.75f, 1f)
            .SetLoops(2, LoopType.Yoyo)
            .SetDelay(0.5f)
            .SetEase(Ease.InOutQuart)
            .OnComplete(ToggleTapAtViewChanger);
    }

    public void SetPagingButtons(bool p_enablePrev, bool p_enableNext)
    {
        m_nextBtn.gameObject.SetActive(p_enableNext);
        m_prevBtn.gameObject.SetActive(p_enablePrev);
    }

    private void HideIcons()
    {
        HideDrag();
        HideTap();
        HideSqueeze();
    }

    private void HideTap()
    {
        // Killing the tweens stops pulse, sweep and toggle loops, including the self-rescheduling
        // view-changer hint.
        m_tapIcon.transform.DOKill();
        m_tapIcon.SetActive(false);
    }

    private void HideDrag()
    {
        m_dragIcon.transform.DOKill();
        m_dragIcon.SetActive(false);
    }

    private void HideSqueeze()
    {
        m_squeezeIcon.SetActive(false);
    }

    private void HideButtons()
    {
        m_skipCancelBtn.gameObject.SetActive(false);
        m_skipConfirmBtn.gameObject.SetActive(false);
    }

    public override IEnumerator Hide()
    {
        // Icons and their tweens are stopped before the base dialog hides.
        HideIcons();

        yield return base.Hide();
    }
}
