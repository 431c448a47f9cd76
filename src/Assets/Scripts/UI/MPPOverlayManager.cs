/*
 * Drives the game's full-screen UI overlays with DOTween: feedback banners, tutorial prompts, fail
 * and post-level panels, onboarding dialogs, settings, share and end screens. Start caches each
 * scaled overlay's scene scale and the dim image's alpha, and most later Show methods animate back
 * to those cached values, so Start must run before any Show or Hide call. Most Show methods pair
 * with a Hide method. Timed banners and prompts chain tweens through OnComplete callbacks and call
 * their own Hide at the end, while panels and dialogs stay up until the caller hides them. A
 * shared dim image behind the overlays is faded up to its cached alpha and back to zero by many of
 * these pairs, and coroutine variants let a caller wait on the active state, a tween's completion
 * or an onboarding dialog call.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// The public Show and Hide methods are the entry points. The IEnumerator ones are meant for
/// StartCoroutine, and the caller resumes when the awaited overlay or step is done.
/// </summary>
public class MPPOverlayManager : MonoBehaviour
{
    #region Inspector Vars
    /// <summary>
    /// Only this overlay's alpha is animated, so no scene scale is cached for it. Start deactivates
    /// it.
    /// </summary>
    [SerializeField] private Image       m_hurtOverlay; 
    [SerializeField] private Image       m_badOverlay; 
    /// <summary>
    /// Each InitialScale field holds the scale its overlay had in the scene when Start ran. The
    /// Show methods grow or settle back to it, so an overlay's size is set in the scene rather than
    /// here.
    /// </summary>
    protected Vector3                    m_badOverlayInitialScale;
    [SerializeField] private Image       m_ohNoOverlay; 
    protected Vector3                    m_ohNoOverlayInitialScale;
    /// <summary>
    /// A RectTransform rather than an Image, because the whole fail panel is scaled. ShowFail and
    /// HideFail toggle its child Buttons.
    /// </summary>
    [SerializeField] private RectTransform      m_failOverlay; 
    protected Vector3                    m_failOverlayInitialScale;
    [SerializeField] private Image       m_goodOverlay; 
    protected Vector3                    m_goodOverlayInitialScale;
    [SerializeField] private Image       m_wellDoneOverlay; 
    protected Vector3                    m_wellDoneOverlayInitialScale;
    [SerializeField] private Image       m_squeezeMoreOverlay; 
    protected Vector3                    m_squeezeMoreOverlayInitialScale;
    [SerializeField] private Image       m_notMegaOverlay; 
    protected Vector3                    m_notMegaOverlayInitialScale;
    [SerializeField] private Image       m_keepPullingOverlay; 
    protected Vector3                    m_keepPullingOverlayInitialScale;
    [SerializeField] private Image       m_megaOverlay; 
    protected Vector3                    m_megaOverlayInitialScale;
    [SerializeField] private Image       m_squeezeSmallFirstOverlay; 
    protected Vector3                    m_squeezeSmallFirstOverlayInitialScale;
    [SerializeField] private Image       m_notThisSideOverlay; 
    protected Vector3                    m_notThisSideOverlayInitialScale;
    [SerializeField] private Image       m_squeezeThenPullOverlay; 
    protected Vector3                    m_squeezeThenPullOverlayInitialScale;
    [SerializeField] private Image       m_pullToPryOverlay; 
    protected Vector3                    m_pullToPryOverlayInitialScale;
    /// <summary>
    /// The post-level panel is scaled as a whole like the fail panel, and its child Buttons are
    /// toggled the same way.
    /// </summary>
    [SerializeField] private RectTransform      m_postLevelOverlay; 
    protected Vector3                    m_postLevelOverlayInitialScale;
    [SerializeField] private Image       m_dimOverlay;
    /// <summary>
    /// The dim image's alpha as set in the scene, read once in Start. Fades that turn dimming on
    /// target this value, while hide fades go to 0. For example, a scene alpha of 0.6 gives a 0.6
    /// backdrop each time dimming is turned on.
    /// </summary>
    protected float                      m_dimOverlayAlpha;
    [SerializeField] protected GameObject m_helpButton;
    [SerializeField] protected OnboardingDialogOverlay m_onboardingDialog;
    [SerializeField] protected SettingsScreen     m_settingsOverlay;
    /// <summary>
    /// The share and end-screen canvases are shown and hidden by toggling their active state, with
    /// no tween.
    /// </summary>
    [SerializeField] protected Canvas        m_shareOverlay;
    [SerializeField] protected Canvas        m_endScreenOverlay;
    [SerializeField] private Image           m_shareTexture;
    #endregion

    /// <summary>
    /// The overlay HideCurrentOverlay will close. The onboarding Show methods set it, and
    /// HideOnboardingDialog and HideCurrentOverlay reset it to null.
    /// </summary>
    protected DialogOverlay m_currentOverlay;

    // Use this for initialization
    public void Start ()
    {
        // Scales are read before any tween touches them, so these are the scene values.
        m_badOverlayInitialScale = m_badOverlay.transform.localScale;
        m_ohNoOverlayInitialScale = m_ohNoOverlay.transform.localScale;
        m_failOverlayInitialScale = m_failOverlay.transform.localScale;
        // A zero-duration tween puts the fail panel at half scale, the start point of ShowFail's
        // elastic grow. The float overload applies one value to all axes, so an initial (2, 2, 1)
        // becomes (1, 1, 1).
        m_failOverlay.DOScale(m_failOverlayInitialScale.x * 0.5f, 0.0f);
        m_goodOverlayInitialScale = m_goodOverlay.transform.localScale;
        m_wellDoneOverlayInitialScale = m_wellDoneOverlay.transform.localScale;
        m_squeezeMoreOverlayInitialScale = m_squeezeMoreOverlay.transform.localScale;
        m_notMegaOverlayInitialScale = m_notMegaOverlay.transform.localScale;
        m_keepPullingOverlayInitialScale = m_keepPullingOverlay.transform.localScale;
        m_squeezeSmallFirstOverlayInitialScale = m_squeezeSmallFirstOverlay.transform.localScale;
        m_notThisSideOverlayInitialScale = m_notThisSideOverlay.transform.localScale;
        m_squeezeThenPullOverlayInitialScale = m_squeezeThenPullOverlay.transform.localScale;
        m_pullToPryOverlayInitialScale = m_pullToPryOverlay.transform.localScale;
        m_megaOverlayInitialScale = m_megaOverlay.transform.localScale;

        // The hurt flash starts hidden, and ShowHurt reactivates it.
        m_hurtOverlay.gameObject.SetActive( false );
        m_postLevelOverlayInitialScale = m_postLevelOverlay.transform.localScale;
        // Same half-scale start as the fail panel, for ShowPostLevelOverlay's grow.
        m_postLevelOverlay.DOScale( m_postLevelOverlayInitialScale.x * 0.5f, 0.0f );

        // Only Start checks for a missing dim image. Every other method uses m_dimOverlay
        // directly, so it must be assigned before any of them run.
        if ( m_dimOverlay )
        {
            // The alpha is captured before the fade to zero below. Otherwise the stored target
            // would be 0, and no later fade could dim the screen.
            m_dimOverlayAlpha = m_dimOverlay.color.a;
            Debug.LogWarning( m_dimOverlayAlpha );
            m_dimOverlay.DOFade(0.0f, 0.0f);
        }
    }

    /// <summary>
    /// Flashes the hurt overlay: it fades to full alpha over 0.25 s, then HideHurt fades it out
    /// over 0.5 s and deactivates it. The wait polls isActiveAndEnabled, so the coroutine ends
    /// about 0.75 s after the call.
    /// </summary>
    public IEnumerator ShowHurt()
    {
        m_hurtOverlay.gameObject.SetActive(true);
        m_hurtOverlay.DOFade(1.0f, 0.25f)
            .OnComplete(HideHurt);
        yield return new WaitUntil(() => !m_hurtOverlay.isActiveAndEnabled);
    }

    /// <summary>
    /// Also the OnComplete target of ShowHurt. Deactivation happens only after the fade finishes,
    /// and that is the change ShowHurt's wait watches for.
    /// </summary>
    public void HideHurt()
    {
        m_hurtOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() => m_hurtOverlay.gameObject.SetActive(false));
    }

    /// <summary>
    /// Bounces the bad banner in, plays the annoyed voice, holds it, then hides it through HideBad.
    /// The timing is a 1 s delay and a 1 s bounce, a 1.5 s hold, then HideBad's 0.5 s fade, so the
    /// coroutine returns about 4 s after the call.
    /// </summary>
    public IEnumerator ShowBad()
    {
        // The dim image is only activated here, not faded, so it shows at whatever alpha the last
        // fade left it.
        m_dimOverlay.gameObject.SetActive(true);
        m_badOverlay.gameObject.SetActive(true);
        // A zero scale keeps the banner invisible during the 1 s delay before the bounce starts.
        m_badOverlay.transform.localScale = Vector3.zero;
        // Alpha is forced back to 1 because HideBad leaves it at 0 after a previous showing.
        var tempColor = m_badOverlay.color;
        tempColor.a = 1.0f;
        m_badOverlay.color = tempColor;
        
        m_badOverlay.transform.DOScale( m_badOverlayInitialScale, 1.0f )
            .SetEase(Ease.OutBounce)
            .SetDelay(1)
            .OnComplete(() => 
            {
                MonoSingleton<MPPAudioManager>.instance.PlayVoiceSFX(VoiceSFX.HumanAnnoyed);
                // The banner is already at alpha 1, so this fade changes nothing visible. With its
                // 1 s delay and 0.5 s duration, it works as a 1.5 s hold before HideBad.
                m_badOverlay.DOFade(1.0f, 0.5f)
                    .SetDelay(1.0f)
                    .OnComplete(HideBad);
            });
            
        // Resumes once HideBad's fade callback deactivates the banner.
        yield return new WaitUntil(() => !m_badOverlay.isActiveAndEnabled);
    }

    public void HideBad()
    {
        // The dim turns off at once, while the banner still takes 0.5 s to fade out.
        m_dimOverlay.gameObject.SetActive(false);
        m_badOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() => m_badOverlay.gameObject.SetActive(false));
    }
    
    /// <summary>
    /// Same sequence and timing as ShowBad, applied to the oh-no banner and closed by HideOhNo. It
    /// takes about 4 s in total.
    /// </summary>
    public IEnumerator ShowOhNo()
    {
        m_dimOverlay.gameObject.SetActive(true);
        m_ohNoOverlay.gameObject.SetActive(true);
        m_ohNoOverlay.transform.localScale = Vector3.zero;
        var tempColor = m_ohNoOverlay.color;
        tempColor.a = 1.0f;
        m_ohNoOverlay.color = tempColor;
        
        m_ohNoOverlay.transform.DOScale( m_ohNoOverlayInitialScale, 1.0f )
            .SetEase(Ease.OutBounce)
            .SetDelay(1)
            .OnComplete(() => 
            {
                MonoSingleton<MPPAudioManager>.instance.PlayVoiceSFX(VoiceSFX.HumanAnnoyed);
                m_ohNoOverlay.DOFade(1.0f, 0.5f)
                    .SetDelay(1.0f)
                    .OnComplete(HideOhNo);
            });
            
        yield return new WaitUntil(() => !m_ohNoOverlay.isActiveAndEnabled);
    }

    public void HideOhNo()
    {
        // As in HideBad, the dim is switched off immediately rather than faded.
        m_dimOverlay.gameObject.SetActive(false);
        m_ohNoOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() => m_ohNoOverlay.gameObject.SetActive(false));
    }

    /// <summary>
    /// Opens the fail panel without waiting: the dim fades to the cached alpha over 0.5 s, and the
    /// panel grows from half to full scale over 1.5 s with an elastic ease. Nothing here closes it,
    /// so the caller must call HideFail.
    /// </summary>
    public void ShowFail()
    {
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 0.5f);
        m_failOverlay.gameObject.SetActive(true);
        // The half scale is set explicitly because HideFail leaves the panel at scale 0.
        m_failOverlay.transform.localScale = m_failOverlayInitialScale * 0.5f;
        
        m_failOverlay.transform.DOScale( m_failOverlayInitialScale, 1.5f )
            .SetEase(Ease.OutElastic)
            .OnComplete(() => 
                {
                    // Buttons become interactable only after the grow finishes.
                    // GetComponentsInChildren skips inactive children by default, so buttons on
                    // inactive children keep their state.
                    foreach (var button in m_failOverlay.GetComponentsInChildren<Button>())
                    {
                        button.interactable = true;
                    }
                });
            
    }

    /// <summary>
    /// Disables the buttons first, so they cannot be pressed during the 0.5 s shrink. The dim fade
    /// and the panel shrink then run in parallel, and each deactivates its object in its own
    /// callback.
    /// </summary>
    public void HideFail()
    {
        foreach (var button in m_failOverlay.GetComponentsInChildren<Button>())
        {
            button.interactable = false;
        }
        m_dimOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() => m_dimOverlay.gameObject.SetActive(false));
        m_failOverlay.transform.DOScale( 0.0f, 0.5f )
            .SetEase(Ease.OutQuint)
            .OnComplete(() => m_failOverlay.gameObject.SetActive(false));
    }
    
    /// <summary>
    /// Plays the Good sound and pops the banner to 1.5 times its scene scale in 0.25 s. It then
    /// settles back over 0.5 s with OutBack, plays a laugh, holds 1.5 s and calls HideGood. A scene
    /// scale of 1 goes 1.5 then 1, and the coroutine returns about 2.75 s after the call, when
    /// HideGood deactivates the banner.
    /// </summary>
    public IEnumerator ShowGood()
    {
        Debug.Log("MPPOverlayManager: Show good overlay!");
        m_dimOverlay.gameObject.SetActive(true);
        m_goodOverlay.gameObject.SetActive(true);
        MonoSingleton<MPPAudioManager>.instance.PlayGameSFX(GameSFX.Good);
        // The pop starts from GlobalVars' VEC3_ZERO rather than from the scene scale.
        m_goodOverlay.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ZERO;
        
        m_goodOverlay.transform.DOScale( m_goodOverlayInitialScale * 1.5f, 0.25f )
            .OnComplete(() => 
                {
                    // Alpha is restored to 1 only after the pop, since HideGood leaves it at 0.
                    // Until then the banner grows at whatever alpha it had.
                    Color tColor = m_goodOverlay.color;
                    tColor.a = 1.0f;
                    m_goodOverlay.color = tColor;
                    m_goodOverlay.transform.DOScale( m_goodOverlayInitialScale, 0.5f )
                        .SetEase(Ease.OutBack)
                        .OnComplete(() => 
                        {
                            MonoSingleton<MPPAudioManager>.instance.PlayVoiceSFX(VoiceSFX.HumanLaugh);
                            // A fade to the alpha the banner already has, which serves as a 1.5 s
                            // hold before HideGood.
                            m_goodOverlay.DOFade(1.0f, 0.5f)
                                .SetDelay(1.0f)
                                .OnComplete(HideGood);
                        });
                });
            
        yield return new WaitUntil(() => !m_goodOverlay.isActiveAndEnabled);
    }

    public void HideGood()
    {
        Debug.Log("MPPOverlayManager: Hide good overlay!");
        // The dim is switched off immediately, while the banner fades for 0.5 s before
        // deactivating.
        m_dimOverlay.gameObject.SetActive(false);
        m_goodOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() => m_goodOverlay.gameObject.SetActive(false));
    }

    /// <summary>
    /// Same sequence and 2.75 s timing as ShowGood, with the well-done banner and HideWellDone.
    /// </summary>
    public IEnumerator ShowWellDoneOverlay()
    {
        Debug.Log("MPPOverlayManager: Show well done overlay!");
        m_dimOverlay.gameObject.SetActive(true);
        m_wellDoneOverlay.gameObject.SetActive(true);
        MonoSingleton<MPPAudioManager>.instance.PlayGameSFX(GameSFX.Good);
        m_wellDoneOverlay.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ZERO;
        
        m_wellDoneOverlay.transform.DOScale( m_wellDoneOverlayInitialScale * 1.5f, 0.25f )
            .OnComplete(() => 
                {
                    Color tColor = m_wellDoneOverlay.color;
                    tColor.a = 1.0f;
                    m_wellDoneOverlay.color = tColor;
                    m_wellDoneOverlay.transform.DOScale( m_wellDoneOverlayInitialScale, 0.5f )
                        .SetEase(Ease.OutBack)
                        .OnComplete(() => 
                        {
                            MonoSingleton<MPPAudioManager>.instance.PlayVoiceSFX(VoiceSFX.HumanLaugh);
                            m_wellDoneOverlay.DOFade(1.0f, 0.5f)
                                .SetDelay(1.0f)
                                .OnComplete(HideWellDone);
                        });
                });
            
        yield return new WaitUntil(() => !m_wellDoneOverlay.isActiveAndEnabled);
    }

    public void HideWellDone()
    {
        Debug.Log("MPPOverlayManager: Hide well done overlay!");
        // Mirrors HideGood for the well-done banner.
        m_dimOverlay.gameObject.SetActive(false);
        m_wellDoneOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() => m_wellDoneOverlay.gameObject.SetActive(false));
    }

    /// <summary>
    /// Shows the mega banner over a dim that fades up across 1 s while the banner grows from zero,
    /// also over 1 s. After that, the banner shrinks to zero over 1 s following a 1 s delay. The
    /// dim starts fading out at once, so it is gone while the banner is still shrinking, for about
    /// 3 s in total.
    /// </summary>
    public IEnumerator ShowMega()
    {
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 1.0f);
        m_megaOverlay.gameObject.SetActive(true);
        m_megaOverlay.transform.localScale = Vector3.zero;
        
        m_megaOverlay.transform.DOScale( m_megaOverlayInitialScale, 1.0f )
            .SetEase(Ease.OutBack)
            .OnComplete(() => 
                {
                    m_megaOverlay.transform.DOScale( 0.0f, 1.0f )
                        .SetEase(Ease.OutSine)
                        .SetDelay(1.0f)
                        .OnComplete(() => m_megaOverlay.gameObject.SetActive(false));
                    
                    m_dimOverlay.DOFade(0.0f, 1.0f)
                        .OnComplete(() => m_dimOverlay.gameObject.SetActive(false));
                });
            
        // Polls activeSelf, the object's own flag, where the other waits use isActiveAndEnabled.
        // It turns false in the shrink's callback.
        yield return new WaitUntil(() => !m_megaOverlay.gameObject.activeSelf);
    }

    /// <summary>
    /// A tutorial prompt that shows without waiting. It pops to 1.5 times scale in 0.25 s and
    /// settles to the scene scale in 0.5 s. It then pulses endlessly between the scene scale and
    /// 0.9 times (0.35 s each way) during a 1.5 s hold, after which HideSqueezeMore fades it out.
    /// </summary>
    public void ShowSqueezeMore()
    {
        m_squeezeMoreOverlay.gameObject.SetActive(true);
        m_squeezeMoreOverlay.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ZERO;
        // Killing both the transform's and the image's tweens lets a repeated call restart
        // cleanly. A running pulse loop and any pending hold or hide fade from the previous call
        // are dropped, so an earlier hold cannot trigger the hide in the middle of the new
        // showing.
        m_squeezeMoreOverlay.transform.DOKill();
        m_squeezeMoreOverlay.DOKill();
        
        m_squeezeMoreOverlay.transform.DOScale( m_squeezeMoreOverlayInitialScale * 1.5f, 0.25f )
            .OnComplete(() => 
                {
                    Color tColor = m_squeezeMoreOverlay.color;
                    tColor.a = 1.0f;
                    m_squeezeMoreOverlay.color = tColor;
                    m_squeezeMoreOverlay.transform.DOScale( m_squeezeMoreOverlayInitialScale, 0.5f )
                        .SetEase(Ease.OutBack)
                        .OnComplete(() => 
                        {
                            // SetLoops(-1) makes this tween never complete, so it keeps pulsing
                            // through the hold and the fade-out. Only the DOKill in
                            // HideSqueezeMore or a new Show call stops it.
                            m_squeezeMoreOverlay.transform.DOScale( m_squeezeMoreOverlayInitialScale * 0.9f, 0.35f )
                                .SetLoops(-1, LoopType.Yoyo);
                            // Alpha is already 1, so this is the 1.5 s hold before the hide.
                            m_squeezeMoreOverlay.DOFade(1.0f, 0.5f)
                                .SetDelay(1.0f)
                                .OnComplete(HideSqueezeMore);
                        });
                });            
    }
    
    /// <summary>
    /// Fades the prompt out over 0.5 s, then stops the pulse and deactivates the prompt. It can be
    /// called directly as well as from the hold's callback.
    /// </summary>
    public void HideSqueezeMore()
    {
        m_squeezeMoreOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() =>
            {
                m_squeezeMoreOverlay.transform
                    .DOScale(m_squeezeMoreOverlayInitialScale, 0.0f);
                
                // Without this kill, the infinite pulse tween would keep running on the hidden
                // object.
                m_squeezeMoreOverlay.transform.DOKill();
                m_squeezeMoreOverlay.gameObject.SetActive(false);
            });
    }
    
    /// <summary>
    /// Same pop, pulse, hold and hide pattern as ShowSqueezeMore, with the keep-pulling prompt and
    /// HideKeepPulling.
    /// </summary>
    public void ShowKeepPulling()
    {
        m_keepPullingOverlay.gameObject.SetActive(true);
        m_keepPullingOverlay.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ZERO;
        m_keepPullingOverlay.transform.DOKill();
        m_keepPullingOverlay.DOKill();
        
        m_keepPullingOverlay.transform.DOScale( m_keepPullingOverlayInitialScale * 1.5f, 0.25f )
            .OnComplete(() => 
                {
                    Color tColor = m_keepPullingOverlay.color;
                    tColor.a = 1.0f;
                    m_keepPullingOverlay.color = tColor;
                    m_keepPullingOverlay.transform.DOScale( m_keepPullingOverlayInitialScale, 0.5f )
                        .SetEase(Ease.OutBack)
                        .OnComplete(() => 
                        {
                            m_keepPullingOverlay.transform.DOScale( m_keepPullingOverlayInitialScale * 0.9f, 0.35f )
                                .SetLoops(-1, LoopType.Yoyo);
                            m_keepPullingOverlay.DOFade(1.0f, 0.5f)
                                .SetDelay(1.0f)
                                .OnComplete(HideKeepPulling);
                        });
                });            
    }
    
    /// <summary>
    /// Same fade, kill and deactivate steps as HideSqueezeMore.
    /// </summary>
    public void HideKeepPulling()
    {
        m_keepPullingOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() =>
            {
                m_keepPullingOverlay.transform
                    .DOScale(m_keepPullingOverlayInitialScale, 0.0f);
                
                m_keepPullingOverlay.transform.DOKill();
                m_keepPullingOverlay.gameObject.SetActive(false);
            });
    }


    /// <summary>
    /// Same pattern as ShowSqueezeMore for the not-mega prompt, closed by HideNotMega.
    /// </summary>
    public void ShowNotMega()
    {
        m_notMegaOverlay.gameObject.SetActive(true);
        m_notMegaOverlay.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ZERO;
        m_notMegaOverlay.transform.DOKill();
        m_notMegaOverlay.DOKill();
        
        m_notMegaOverlay.transform.DOScale( m_notMegaOverlayInitialScale * 1.5f, 0.25f )
            .OnComplete(() => 
                {
                    Color tColor = m_notMegaOverlay.color;
                    tColor.a = 1.0f;
                    m_notMegaOverlay.color = tColor;
                    m_notMegaOverlay.transform.DOScale( m_notMegaOverlayInitialScale, 0.5f )
                        .SetEase(Ease.OutBack)
                        .OnComplete(() => 
                        {
                            m_notMegaOverlay.transform.DOScale( m_notMegaOverlayInitialScale * 0.9f, 0.35f )
                                .SetLoops(-1, LoopType.Yoyo);
                            m_notMegaOverlay.DOFade(1.0f, 0.5f)
                                .SetDelay(1.0f)
                                .OnComplete(HideNotMega);
                        });
                });            
    }
    
    /// <summary>
    /// Same steps as HideSqueezeMore, stopping the not-mega pulse loop before deactivating.
    /// </summary>
    public void HideNotMega()
    {
        m_notMegaOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() =>
            {
                m_notMegaOverlay.transform
                    .DOScale(m_notMegaOverlayInitialScale, 0.0f);
                
                m_notMegaOverlay.transform.DOKill();
                m_notMegaOverlay.gameObject.SetActive(false);
            });
    }
    
    /// <summary>
    /// Same pattern as ShowSqueezeMore for the squeeze-small-first prompt. The DOKill calls again
    /// cancel a previous showing's loop and hold.
    /// </summary>
    public void ShowSqueezeSmallFirst()
    {
        m_squeezeSmallFirstOverlay.gameObject.SetActive(true);
        m_squeezeSmallFirstOverlay.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ZERO;
        m_squeezeSmallFirstOverlay.transform.DOKill();
        m_squeezeSmallFirstOverlay.DOKill();
        
        m_squeezeSmallFirstOverlay.transform.DOScale( m_squeezeSmallFirstOverlayInitialScale * 1.5f, 0.25f )
            .OnComplete(() => 
            {
                Color tColor = m_squeezeSmallFirstOverlay.color;
                tColor.a = 1.0f;
                m_squeezeSmallFirstOverlay.color = tColor;
                m_squeezeSmallFirstOverlay.transform.DOScale( m_squeezeSmallFirstOverlayInitialScale, 0.5f )
                    .SetEase(Ease.OutBack)
                    .OnComplete(() => 
                    {
                        m_squeezeSmallFirstOverlay.transform.DOScale( m_squeezeSmallFirstOverlayInitialScale * 0.9f, 0.35f )
                            .SetLoops(-1, LoopType.Yoyo);
                        m_squeezeSmallFirstOverlay.DOFade(1.0f, 0.5f)
                            .SetDelay(1.0f)
                            .OnComplete(HideSqueezeSmallFirst);
                    });
            });            
    }
    
    /// <summary>
    /// Same steps as HideSqueezeMore for the squeeze-small-first prompt.
    /// </summary>
    public void HideSqueezeSmallFirst()
    {
        m_squeezeSmallFirstOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() =>
            {
                m_squeezeSmallFirstOverlay.transform
                    .DOScale(m_squeezeSmallFirstOverlayInitialScale, 0.0f);
                
                m_squeezeSmallFirstOverlay.transform.DOKill();
                m_squeezeSmallFirstOverlay.gameObject.SetActive(false);
            });
    }
    
    /// <summary>
    /// Same pattern as ShowSqueezeMore for the not-this-side prompt, closed by HideNotThisSide.
    /// </summary>
    public void ShowNotThisSide()
    {
        m_notThisSideOverlay.gameObject.SetActive(true);
        m_notThisSideOverlay.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ZERO;
        m_notThisSideOverlay.transform.DOKill();
        m_notThisSideOverlay.DOKill();
        
        m_notThisSideOverlay.transform.DOScale( m_notThisSideOverlayInitialScale * 1.5f, 0.25f )
            .OnComplete(() => 
                {
                    Color tColor = m_notThisSideOverlay.color;
                    tColor.a = 1.0f;
                    m_notThisSideOverlay.color = tColor;
                    m_notThisSideOverlay.transform.DOScale( m_notThisSideOverlayInitialScale, 0.5f )
                        .SetEase(Ease.OutBack)
                        .OnComplete(() => 
                        {
                            m_notThisSideOverlay.transform.DOScale( m_notThisSideOverlayInitialScale * 0.9f, 0.35f )
                                .SetLoops(-1, LoopType.Yoyo);
                            m_notThisSideOverlay.DOFade(1.0f, 0.5f)
                                .SetDelay(1.0f)
                                .OnComplete(HideNotThisSide);
                        });
                });            
    }
    
    /// <summary>
    /// Same steps as HideSqueezeMore for the not-this-side prompt.
    /// </summary>
    public void HideNotThisSide()
    {
        m_notThisSideOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() =>
            {
                m_notThisSideOverlay.transform
                    .DOScale(m_notThisSideOverlayInitialScale, 0.0f);
                
                m_notThisSideOverlay.transform.DOKill();
                m_notThisSideOverlay.gameObject.SetActive(false);
            });
    }


    /// <summary>
    /// Same pattern as ShowSqueezeMore for the squeeze-then-pull prompt.
    /// </summary>
    public void ShowSqueezeThenPull()
    {
        m_squeezeThenPullOverlay.gameObject.SetActive(true);
        m_squeezeThenPullOverlay.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ZERO;
        m_squeezeThenPullOverlay.transform.DOKill();
        m_squeezeThenPullOverlay.DOKill();
        
        m_squeezeThenPullOverlay.transform.DOScale( m_squeezeThenPullOverlayInitialScale * 1.5f, 0.25f )
            .OnComplete(() => 
                {
                    Color tColor = m_squeezeThenPullOverlay.color;
                    tColor.a = 1.0f;
                    m_squeezeThenPullOverlay.color = tColor;
                    m_squeezeThenPullOverlay.transform.DOScale( m_squeezeThenPullOverlayInitialScale, 0.5f )
                        .SetEase(Ease.OutBack)
                        .OnComplete(() => 
                        {
                            m_squeezeThenPullOverlay.transform.DOScale( m_squeezeThenPullOverlayInitialScale * 0.9f, 0.35f )
                                .SetLoops(-1, LoopType.Yoyo);
                            m_squeezeThenPullOverlay.DOFade(1.0f, 0.5f)
                                .SetDelay(1.0f)
                                .OnComplete(HideSqueezeThenPull);
                        });
                });            
    }
    
    /// <summary>
    /// Same steps as HideSqueezeMore for the squeeze-then-pull prompt.
    /// </summary>
    public void HideSqueezeThenPull()
    {
        m_squeezeThenPullOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() =>
            {
                m_squeezeThenPullOverlay.transform
                    .DOScale(m_squeezeThenPullOverlayInitialScale, 0.0f);
                
                m_squeezeThenPullOverlay.transform.DOKill();
                m_squeezeThenPullOverlay.gameObject.SetActive(false);
            });
    }
    
    /// <summary>
    /// Same pattern as ShowSqueezeMore for the pull-to-pry prompt, closed by HidePullToPry.
    /// </summary>
    public void ShowPullToPry()
    {
        m_pullToPryOverlay.gameObject.SetActive(true);
        m_pullToPryOverlay.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ZERO;
        m_pullToPryOverlay.transform.DOKill();
        m_pullToPryOverlay.DOKill();
        
        m_pullToPryOverlay.transform.DOScale( m_pullToPryOverlayInitialScale * 1.5f, 0.25f )
            .OnComplete(() => 
                {
                    Color tColor = m_pullToPryOverlay.color;
                    tColor.a = 1.0f;
                    m_pullToPryOverlay.color = tColor;
                    m_pullToPryOverlay.transform.DOScale( m_pullToPryOverlayInitialScale, 0.5f )
                        .SetEase(Ease.OutBack)
                        .OnComplete(() => 
                        {
                            m_pullToPryOverlay.transform.DOScale( m_pullToPryOverlayInitialScale * 0.9f, 0.35f )
                                .SetLoops(-1, LoopType.Yoyo);
                            m_pullToPryOverlay.DOFade(1.0f, 0.5f)
                                .SetDelay(1.0f)
                                .OnComplete(HidePullToPry);
                        });
                });            
    }
    
    /// <summary>
    /// Same steps as HideSqueezeMore for the pull-to-pry prompt.
    /// </summary>
    public void HidePullToPry()
    {
        m_pullToPryOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() =>
            {
                m_pullToPryOverlay.transform
                    .DOScale(m_pullToPryOverlayInitialScale, 0.0f);
                
                m_pullToPryOverlay.transform.DOKill();
                m_pullToPryOverlay.gameObject.SetActive(false);
            });
    }

    /// <summary>
    /// Same as ShowFail, for the post-level panel. The dim fades to the cached alpha, the panel
    /// grows from half to full scale over 1.5 s, and its buttons are enabled when the grow ends.
    /// Only HidePostLevelOverlay closes it.
    /// </summary>
    public void ShowPostLevelOverlay()
    {
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 0.5f);
        m_postLevelOverlay.gameObject.SetActive(true);
        // The half scale is set explicitly because HidePostLevelOverlay leaves the panel at scale
        // 0.
        m_postLevelOverlay.transform.localScale = m_postLevelOverlayInitialScale * 0.5f;
        
        m_postLevelOverlay.transform.DOScale( m_postLevelOverlayInitialScale, 1.5f )
            .SetEase(Ease.OutElastic)
            .OnComplete(() => 
                {
                    foreach (var button in m_postLevelOverlay.GetComponentsInChildren<Button>())
                    {
                        button.interactable = true;
                    }
                });
    }
    
    public void HidePostLevelOverlay()
    {
        // Buttons are disabled before the 0.5 s shrink and fade, as in HideFail.
        foreach (var button in m_postLevelOverlay.GetComponentsInChildren<Button>())
        {
            button.interactable = false;
        }
        m_dimOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() => m_dimOverlay.gameObject.SetActive(false));
        m_postLevelOverlay.transform.DOScale( 0.0f, 0.5f )
            .SetEase(Ease.OutQuint)
            .OnComplete(() => m_postLevelOverlay.gameObject.SetActive(false));
    }

    public void ShowHelpButton()
    {
        // m_helpButton is itself a GameObject, so .gameObject returns the same object.
        m_helpButton.gameObject.SetActive(true);
    }

    public void HideHelpButton()
    {
        m_helpButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Dims the screen and records the onboarding dialog as the current overlay for
    /// HideCurrentOverlay. It then shows the dialog through its ShowSkipConfirmation with p_dialog
    /// and yields what that call returns.
    /// </summary>
    public IEnumerator ShowOBIntroOverlay(string p_dialog, Vector2 p_targetPos)
    {
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 0.5f);
        // Recorded before the yield, so HideCurrentOverlay can close the dialog while it is still
        // on screen.
        m_currentOverlay = m_onboardingDialog;
        yield return m_onboardingDialog.ShowSkipConfirmation(p_dialog);
    }

    /// <summary>
    /// Same dim-and-record steps, then the dialog's tap overlay aimed at p_targetPos.
    /// </summary>
    public IEnumerator ShowOBTapOverlay(string p_dialog, Vector2 p_targetPos)
    {
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 0.5f);
        m_currentOverlay = m_onboardingDialog;
        yield return m_onboardingDialog.ShowTapOverlay(p_dialog, p_targetPos);
    }

    /// <summary>
    /// Same dim-and-record steps, then the dialog's tap prompt for the view changer.
    /// </summary>
    public IEnumerator ShowTapAtViewChangerOverlay(string p_dialog)
    {
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 0.5f);
        m_currentOverlay = m_onboardingDialog;
        yield return m_onboardingDialog.ShowTapAtViewChangerOverlay(p_dialog);
    }

    /// <summary>
    /// Same dim-and-record steps, then the dialog's zoom tap prompt.
    /// </summary>
    public IEnumerator ShowTapAtZoom(string p_dialog)
    {
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 0.5f);
        m_currentOverlay = m_onboardingDialog;
        yield return m_onboardingDialog.ShowTapAtZoom(p_dialog);
    }
    
    /// <summary>
    /// Same dim-and-record steps, then the dialog's drag overlay aimed at p_targetPos.
    /// </summary>
    public IEnumerator ShowOBDragOverlay(string p_dialog, Vector2 p_targetPos)
    {
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 0.5f);
        m_currentOverlay = m_onboardingDialog;
        yield return m_onboardingDialog.ShowDragOverlay(p_dialog, p_targetPos);
    }

    /// <summary>
    /// Same dim-and-record steps, then the dialog's squeeze overlay aimed at p_targetPos.
    /// </summary>
    public IEnumerator ShowOBSqueezeOverlay(string p_dialog, Vector2 p_targetPos)
    {
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 0.5f);
        m_currentOverlay = m_onboardingDialog;
        yield return m_onboardingDialog.ShowSqueezeOverlay(p_dialog, p_targetPos);
    }

    /// <summary>
    /// Same dim-and-record steps, then the dialog with plain text, passing false as the second
    /// argument.
    /// </summary>
    public IEnumerator ShowOBTextOverlay(string p_dialog)
    {
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 0.5f);
        m_currentOverlay = m_onboardingDialog;
        yield return m_onboardingDialog.ShowWithText(p_dialog, false);
    }

    /// <summary>
    /// Starts the dim fade-out without waiting for it, waits on the dialog's Hide, then resets
    /// m_currentOverlay to null. HideCurrentOverlay needs a non-null value, so it must not follow
    /// this without a new onboarding Show.
    /// </summary>
    public IEnumerator HideOnboardingDialog()
    {
        m_dimOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() => m_dimOverlay.gameObject.SetActive(false));
        yield return m_onboardingDialog.Hide();

        m_currentOverlay = null;
    }

    /// <summary>
    /// Dims the screen and shows the skip confirmation like ShowOBIntroOverlay, but leaves
    /// m_currentOverlay unchanged.
    /// </summary>
    public IEnumerator ShowSkipConfirmation(string p_text)
    {
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 0.5f);
        yield return m_onboardingDialog.ShowSkipConfirmation(p_text);
    }

    /// <summary>
    /// Passes the paging state straight through to the onboarding dialog.
    /// </summary>
    public void SetPagingButtons(bool p_enablePrev, bool p_enableNext)
    {
        m_onboardingDialog.SetPagingButtons(p_enablePrev, p_enableNext);
    }

    /// <summary>
    /// Grows the settings screen to Vector3.one rather than to a cached scene scale.
    /// WaitForCompletion makes the coroutine resume only when the 0.5 s OutBack tween ends.
    /// </summary>
    public IEnumerator ShowOptionsOverlay()
    {
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 0.5f);
        m_settingsOverlay.gameObject.SetActive(true);
        m_settingsOverlay.transform.localScale = MonoSingleton<GlobalVars>.instance.VEC3_ZERO;

        yield return m_settingsOverlay.transform.DOScale(Vector3.one, 0.5f)
            .SetEase(Ease.OutBack)
            .WaitForCompletion();
    }

    public void HideOptionsOverlay()
    {
        // The dim fade and the settings shrink run in parallel over 0.5 s, and each deactivates
        // its object in its own callback.
        m_dimOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() => m_dimOverlay.gameObject.SetActive(false));
        m_settingsOverlay.transform.DOScale(0.0f, 0.5f)
            .SetEase(Ease.OutQuint)
            .OnComplete(() => m_settingsOverlay.gameObject.SetActive(false));
    }

    /// <summary>
    /// Wraps the texture in a sprite covering its full size with a centred pivot and shows it on
    /// the share image. For example, a 1024×768 texture gives Rect(0, 0, 1024, 768). A null texture
    /// throws when its width is read, and the coroutine waits one frame before finishing.
    /// </summary>
    public IEnumerator ShowShareOverlay(Texture2D p_texture)
    {
        Sprite newSprite = Sprite.Create(p_texture, 
            new Rect(0, 0, p_texture.width, p_texture.height), new Vector2(0.5f, 0.5f));
        
        // overrideSprite changes what the Image draws without touching its assigned sprite. Each
        // call creates a new Sprite.
        m_shareTexture.overrideSprite = newSprite;
        
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 0.5f);
        m_shareOverlay.gameObject.SetActive(true);
        
        yield return null;
    }

    public void HideShareOverlay()
    {
        // Only the dim fades; the share canvas disappears immediately.
        m_dimOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() => m_dimOverlay.gameObject.SetActive(false));
        m_shareOverlay.gameObject.SetActive(false);
    }

    /// <summary>
    /// Dims the screen and activates the end-screen canvas at once, then yields a single frame.
    /// </summary>
    public IEnumerator ShowEndScreenOverlay()
    {
        Debug.Log("OverlayManager: Show end screen");
        m_dimOverlay.gameObject.SetActive(true);
        m_dimOverlay.DOFade(m_dimOverlayAlpha, 0.5f);
        m_endScreenOverlay.gameObject.SetActive(true);

        yield return null;
    }

    public void HideEndScreenOverlay()
    {
        // Only the dim fades; the end-screen canvas disappears immediately.
        m_dimOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() => m_dimOverlay.gameObject.SetActive(false));
        m_endScreenOverlay.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shrinks whichever overlay an onboarding Show recorded, waits for the 0.5 s tween, then fades
    /// the dim and deactivates the overlay. m_currentOverlay must be set: after
    /// HideOnboardingDialog or a previous call it is null, and the scale call throws a
    /// NullReferenceException.
    /// </summary>
    public IEnumerator HideCurrentOverlay()
    {
        yield return m_currentOverlay.transform.DOScale( MonoSingleton<GlobalVars>.instance.VEC3_ZERO, 0.5f )
            .SetEase(Ease.OutSine)
            .WaitForCompletion();
        // The dim fade starts only after the shrink has finished, so the two steps run one after
        // the other rather than together.
        m_dimOverlay.DOFade(0.0f, 0.5f)
            .OnComplete(() => m_dimOverlay.gameObject.SetActive(false));
        m_currentOverlay.gameObject.SetActive(false);
        // Reset to null after deactivation, so the next onboarding Show must record an overlay
        // before this method can run again.
        m_currentOverlay = null;
    }
}
