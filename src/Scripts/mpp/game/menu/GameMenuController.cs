/*
 * Runs the in-game menu. A menu button shows or hides three secondary buttons (settings, share,
 * help) by animating their scale with staggered DOTween tweens, and their presses are passed to
 * the game manager. OnMenuPressed starts a show or hide coroutine and flips the hidden flag.
 * m_isAnimating blocks further presses until that coroutine ends. A looping pulse plays on the
 * help button while the menu is open, or on the menu button while it is closed, and show/hide stop
 * and restart it so it follows the visible button. Initialize supplies the game manager and leaves
 * every button non-interactable until EnableMenuButtons is called.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using UnityEngine.UI;

public class GameMenuController : MonoBehaviour {
    [SerializeField]
    private Button m_menuBtn;
    [SerializeField]
    private Button m_settingsBtn;
    [SerializeField]
    private Button m_shareBtn;
    [SerializeField]
    private Button m_helpBtn;

    [SerializeField]
    Image m_menuIcon;
    /// <summary>
    /// Starts false, so the first menu press hides the secondary buttons.
    /// </summary>
    protected bool m_isHidden;

    /// <summary>
    /// True while a show or hide coroutine runs; every press handler returns early while it is set.
    /// </summary>
    protected bool m_isAnimating;

    [SerializeField]
    Image m_xIcon;
    [SerializeField]
    Image m_eqIcon;

    protected Sprite m_menuBtnBG;
    protected MenuButton m_activeBtn;

    private Vector3 m_hiddenScale;

    private Sequence m_seq;

    /// <summary>
    /// Records whether outside callers asked for a pulse. The show/hide coroutines pass true to
    /// Add/RemoveHelpPulse, so this flag survives their temporary removal of the pulse.
    /// </summary>
    private bool m_helpButtonPulsing;

    private MPPGameManager m_gameManager;

    void Start () {
        // Both the show and hide tweens use this cached scale, so Start must run before the first
        // menu press.
        m_hiddenScale = MonoSingleton<GlobalVars>.instance.VEC3_ZERO;
        m_menuBtnBG = m_menuBtn.GetComponent<Image>().sprite;
    }

    public void Initialize(MPPGameManager p_gameManager) {
        m_gameManager = p_gameManager;
        
        m_menuBtn.transform.localScale = Vector3.one;
        DisableMenuButtons();
    }

    public void OnMenuPressed() {
        if (m_isAnimating) { return; }

        if (m_isHidden) {
            StartCoroutine(ShowButtons());
        }
        else {
            StartCoroutine(HideButtons());
        }

        // StartCoroutine has run the coroutine only up to its first yield when this flip happens.
        // When the coroutine later re-adds the pulse, m_isHidden already holds the new state, so
        // the pulse targets the button that is now visible.
        m_isHidden = !m_isHidden;
    }

    protected IEnumerator ShowButtons() {
        m_isAnimating = true;

        Debug.Log("GameMenuController: ShowButtons" + m_hiddenScale);
        m_settingsBtn.transform.localScale = m_shareBtn.transform.localScale = m_helpBtn.transform.localScale = m_hiddenScale;

        m_settingsBtn.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        m_shareBtn.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.1f).SetEase(Ease.OutBack);

        if (m_helpButtonPulsing) {
            RemoveHelpPulse(true);
            // Delays of 0, 0.1 and 0.2 s stagger the three buttons. The help tween finishes last,
            // at about 0.7 s, so waiting on it covers the whole show.
            yield return m_helpBtn.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.2f).SetEase(Ease.OutBack).WaitForCompletion();
            AddHelpPulse(true);
        } else {
            yield return m_helpBtn.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.2f).SetEase(Ease.OutBack).WaitForCompletion();
        }

        m_isAnimating = false;
    }

    protected IEnumerator HideButtons() {
        m_isAnimating = true;

        Debug.Log("GameMenuController: HideButtons");
        // Runs in the reverse order of ShowButtons: help first, share after 0.1 s, then settings
        // after 0.2 s, whose completion is awaited.
        m_helpBtn.transform.DOScale(m_hiddenScale, 0.5f).SetEase(Ease.InBack);
        m_shareBtn.transform.DOScale(m_hiddenScale, 0.5f).SetDelay(0.1f).SetEase(Ease.InBack);

        if (m_helpButtonPulsing) {
            RemoveHelpPulse(true);
            yield return m_settingsBtn.transform.DOScale(m_hiddenScale, 0.5f).SetEase(Ease.InBack).SetDelay(0.2f).WaitForCompletion();
            AddHelpPulse(true);
        } else {
            yield return m_settingsBtn.transform.DOScale(m_hiddenScale, 0.5f).SetEase(Ease.InBack).SetDelay(0.2f).WaitForCompletion();
        }

        m_isAnimating = false;
    }

    /// <summary>
    /// One cycle is four 0.5 s tweens (up to 1.33x, back, up, back) plus a 1 s pause, 3 s in all;
    /// three loops take about 9 s.
    /// </summary>
    public void AddHelpPulse(bool p_fromToggleHUD = false) {
        m_seq = DOTween.Sequence();

        if (m_isHidden) {
            m_seq.Append(m_menuBtn.transform.DOScale(MonoSingleton<GlobalVars>.instance.VEC3_ONE * 1.33f, 0.5f).SetEase(Ease.OutSine));
            m_seq.Append(m_menuBtn.transform.DOScale(MonoSingleton<GlobalVars>.instance.VEC3_ONE, 0.5f).SetEase(Ease.OutSine));
            m_seq.Append(m_menuBtn.transform.DOScale(MonoSingleton<GlobalVars>.instance.VEC3_ONE * 1.33f, 0.5f).SetEase(Ease.OutSine));
            m_seq.Append(m_menuBtn.transform.DOScale(MonoSingleton<GlobalVars>.instance.VEC3_ONE, 0.5f).SetEase(Ease.OutSine));
        } else {
            m_seq.Append(m_helpBtn.transform.DOScale(MonoSingleton<GlobalVars>.instance.VEC3_ONE * 1.33f, 0.5f).SetEase(Ease.OutSine));
            m_seq.Append(m_helpBtn.transform.DOScale(MonoSingleton<GlobalVars>.instance.VEC3_ONE, 0.5f).SetEase(Ease.OutSine));
            m_seq.Append(m_helpBtn.transform.DOScale(MonoSingleton<GlobalVars>.instance.VEC3_ONE * 1.33f, 0.5f).SetEase(Ease.OutSine));
            m_seq.Append(m_helpBtn.transform.DOScale(MonoSingleton<GlobalVars>.instance.VEC3_ONE, 0.5f).SetEase(Ease.OutSine));
        }

        m_seq.AppendInterval(1f);

        m_seq.SetLoops(3, LoopType.Restart);

        if (!p_fromToggleHUD) {
            m_helpButtonPulsing = true;
        }
    }

    public void RemoveHelpPulse(bool p_fromToggleHUD = false) {
        m_seq.Kill(false);

        // Killing the sequence without completing it leaves the buttons at whatever scale they had
        // reached, so zero-duration tweens snap both back to scale one.
        m_helpBtn.transform.DOScale(MonoSingleton<GlobalVars>.instance.VEC3_ONE, 0.0f).SetEase(Ease.OutSine);
        m_menuBtn.transform.DOScale(MonoSingleton<GlobalVars>.instance.VEC3_ONE, 0.0f).SetEase(Ease.OutSine);

        if (!p_fromToggleHUD) {
            m_helpButtonPulsing = false;
        }
    }

    public void ToggleMenuButton(bool p_active) {
        m_menuBtn.gameObject.SetActive(p_active);
    }

    public Vector2 GetMenuPos() {
        // Returns the controller's own position; the Vector2 conversion drops z.
        return transform.position;
    }

    public void OnOptionsPressed() {
        if (m_isAnimating) { return; }

        m_gameManager.OnOptionsPressed();
    }

    public void OnScreenshotPressed() {
        if (m_isAnimating) { return; }

        m_gameManager.OnScreenshotBtnPressed();
    }

    public void OnHelpPressed() {
        if (m_isAnimating) { return; }

        m_gameManager.OnHelpPressed();
    }

    public void EnableMenuButtons() {
        m_menuBtn.interactable = true;
        m_settingsBtn.interactable = true;
        m_shareBtn.interactable = true;
        m_helpBtn.interactable = true;
    }

    public void DisableMenuButtons() {
        m_menuBtn.interactable = false;
        m_settingsBtn.interactable = false;
        m_shareBtn.interactable = false;
        m_helpBtn.interactable = false;
    }

}
