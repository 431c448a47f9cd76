using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;

using HeadCollection = System.Collections.Generic.Dictionary<HeadView, UnityEngine.GameObject>;

/// <summary>
/// Manages which head view is shown to the camera and the buttons that switch, zoom and focus between them.
/// </summary>
public class MPPCameraViewController : MonoBehaviour
{
    /// <summary>
    /// The current model on-screen.
    /// </summary>
    private FaceController m_currentView = null;
    /// <value>
    /// References the current view <see cref="m_currentView"/>
    /// </value>
    public FaceController CurrentView { get { return m_currentView; } }

    /// <summary>
    /// None (0) until the first SwitchView.
    /// </summary>
    private HeadView m_currentHeadViewVal;
    /// <value>
    /// An enum that references which view is currently active <see cref="m_currentHeadViewVal"/>
    /// </value>
    public HeadView CurrentHeadView { get { return m_currentHeadViewVal; } }

    /// <summary>
    /// Takes the supplied <see cref="HeadCollection"/> and sets
    /// the list catalog <see cref="m_views"/>
    /// </summary>
    public void SetViews(ref HeadCollection p_views) { m_views = p_views; }

    /// <summary>
    /// OnEnable puts in a new empty dictionary, so SetViews must come after the object is enabled.
    /// SetViews keeps the caller's dictionary itself.
    /// </summary>
    private HeadCollection m_views;
    private MPPCameraManager m_camera;

    /// <summary>
    /// When true, the view changer buttons are not made interactable
    /// </summary>
    public bool IsViewLocked = false;

    /// <summary>
    /// the hover window with three arrows that allow the player to switch views
    /// </summary>
    [SerializeField]
    private CanvasGroup m_viewChangerButtons = null;

    /// <summary>
    /// switch to the left view button
    /// </summary>
    [SerializeField]
    protected Button m_leftButton;
    /// <summary>
    /// switch to the front view button
    /// </summary>
    [SerializeField]
    protected Button m_frontButton;
    /// <summary>
    /// switch to the right view button
    /// </summary>
    [SerializeField]
    protected Button m_rightButton;
    /// <summary>
    /// the zoom out button
    /// </summary>
    [SerializeField]
    private Button m_zoomOutButton;

    private Sequence m_seq;

    [SerializeField]
    private ParticleSystem m_cleanFaceParticles;

    private FaceMood m_mood;

    protected MPPGameManager m_gameManager;

    /// <summary>
    /// Stores the game manager and disables the view changer buttons.
    /// </summary>
    public void Initialize(MPPGameManager p_gameManager)
    {
        m_gameManager = p_gameManager;
        DisableButtons();
    }

    /// <summary>
    /// Sets the viewcontroller to the view requested and slides it in.
    /// </summary>
    /// <param name="p_headView">the head view to start on</param>
    /// <param name="p_camera">what camera we'll focus</param>
    public void InitializeWithView(HeadView p_headView, MPPCameraManager p_camera)
    {
        // With no current view, DisableCurrentView does nothing on the first switch.
        m_currentView = null;
        m_camera = p_camera;
        m_mood = FaceMood.Down;

        // m_views must hold all of SideL to Back, or the lookup throws.
        DisableViews();

        // Tracking stays off during the slide and comes back in OnComplete.
        m_views[p_headView].GetComponent<FaceController>().StopTracking();
        SwitchView(p_headView, false, false);
        float startingPos = m_views[m_currentHeadViewVal].transform.position.x;
        // The head moves along VEC3_RIGHT by twice its x, then slides back to startingPos; at x 0
        // there is no slide.
        m_views[m_currentHeadViewVal].transform.position += GlobalVars.instance.VEC3_RIGHT * m_views[m_currentHeadViewVal].transform.position.x * 2.0f;

        m_views[m_currentHeadViewVal].transform.DOMoveX(startingPos, 1.0f).SetEase(Ease.InOutSine)
            .OnStart(() =>
        {
            m_gameManager.OnViewLoaded();
        }
        ).OnComplete(() =>
        {
            m_views[m_currentHeadViewVal].GetComponent<FaceController>().EnableTracking();
            m_gameManager.EnableMenu();
            m_gameManager.OnViewShown();
            EnableButtons();
        });
    }

    /// <summary>
    /// Deletes all models from the level.
    /// </summary>
    public IEnumerator ClearViews()
    {
        // This needs a current view.
        m_currentView.StopTracking();

        m_views[m_currentHeadViewVal].transform.DOLocalMoveX(-transform.position.x, 1.0f).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            // ++i comes before the test, so i runs 1 to 4 and skips None.
            for (short i = 0; ++i < (short)HeadView.Count;)
            {
                Debug.Log((HeadView)i);
                Destroy(m_views[(HeadView)i]);
            }

            CancelInvoke();
            m_currentView = null;
            m_views.Clear();
        });
        // The wait ends only when the tween's OnComplete clears the current view.
        yield return new WaitUntil(() => m_currentView == null);
    }

    /// <summary>
    /// Assigns an empty dictionary when the <see cref="GameObject"/> is initialized
    /// </summary>
    private void OnEnable() { m_views = new HeadCollection(); }

    /// <summary>
    /// Sets the current model to the +1st previous enum. 
    /// If the current is negatively 1st, it goes to the 1st maximum value.
    /// </summary>
    public void SwitchToPrevView()
    {
        // SideL wraps to Back.
        HeadView view = m_currentHeadViewVal == HeadView.SideL ? HeadView.Back : m_currentHeadViewVal - 1;

        SwitchView(view);
    }

    /// <summary>
    /// Sets the current model to the +1st enum. If the current is the maximum value, it goes to the 1st enum.
    /// </summary>
    public void SwitchToNextView()
    {
        // Back wraps to SideL.
        HeadView view = m_currentHeadViewVal == HeadView.Back ? HeadView.SideL : m_currentHeadViewVal + 1;

        SwitchView(view);
    }

    /// <summary>
    /// Switch between angles in the dictionary. Must refer to its enum.
    /// </summary>
    /// <param name="val">index of requested enum</param>
    public void SwitchView(int val)
    {
        HeadView p_headView = (HeadView)val;

        // The int entry drops None, out-of-range values and the current view; the HeadView
        // overload checks none of these.
        if (p_headView <= HeadView.None || p_headView >= HeadView.Count || p_headView == m_currentHeadViewVal)
            return;

        SwitchView(p_headView);
    }
    public void SwitchView(HeadView p_headView, bool p_shouldZoomOut = true, bool p_checkOnboarding = true)
    {
        // No zoom-out before InitializeWithView sets the camera, or when the caller asks for none.
        if (m_camera != null && p_shouldZoomOut)
        {
            m_camera.ZoomOut(true);
        }

        DisableCurrentView();
        EnableView(m_views[p_headView].GetComponent<FaceController>());

        // Set before OnViewChanged so the game manager sees the new view.
        m_currentHeadViewVal = p_headView;
        if (p_checkOnboarding) m_gameManager.OnViewChanged();
    }

    /// <summary>
    /// Activates the supplied model.
    /// </summary>
    private void EnableView(FaceController p_view)
    {
        p_view.gameObject.SetActive(true);
        m_currentView = p_view;
        m_currentView.SetViewController(this);
        CallEyesRandom();
    }

    /// <summary>
    /// Deactivates the current model.
    /// </summary>
    private void DisableCurrentView()
    {
        if (m_currentView != null && !m_currentView.Equals(HeadView.None))
        {
            m_currentView.DisableEyes();
            m_currentView.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Force deactivates all models.
    /// </summary>
    public void DisableViews()
    {
        for (short i = 0; ++i < (short)HeadView.Count;)
            m_views[(HeadView)i].gameObject.SetActive(false);
    }

    public Transform GetLeftButtonPos()
    {
        return m_leftButton.transform;
    }

    public Transform GetRightButtonPos()
    {
        return m_rightButton.transform;
    }

    public void HideActivePimples()
    {
        m_currentView.HidePimples();
    }

    public void ShowActivePimples()
    {
        m_currentView.ShowPimples();
    }
    public void OnLinkedPimpleSelected(HeadView p_view)
    {
        switch (m_currentHeadViewVal)
        {
            case HeadView.Front:
                if (p_view == HeadView.SideR)
                {
                    // Rewind before punching again so the scale doesn't drift; the punch plays
                    // twice.
                    m_leftButton.transform.DORewind();
                    m_leftButton.transform.DOPunchScale(Vector3.one * 0.25f, 1.0f, 0, 0f).SetLoops(2);
                }
                else
                {
                    m_rightButton.transform.DORewind();
                    m_rightButton.transform.DOPunchScale(Vector3.one * 0.25f, 1.0f, 0, 0f).SetLoops(2);
                }

                break;
            case HeadView.SideL:
            case HeadView.SideR:
                // On a side view the front button is brought back if hidden. After the pulse, a
                // zoom past First shows zoom out; otherwise front stays.
                if (!m_frontButton.IsActive())
                {
                    ToggleFront();
                }

                m_frontButton.transform.DORewind();
                m_frontButton.transform.DOPunchScale(Vector3.one * 0.25f, 1.0f, 0, 0f).SetLoops(2).OnComplete(() =>
                {
                    if (m_camera.CurrentZoom > ZoomLevel.First)
                        ToggleZoom();
                    else
                        ToggleFront();
                });
                break;
        }
    }

    public void CallEyesRandom()
    {
        // Only one SetEyesToRandom is ever queued, 4 s after the latest call.
        CancelInvoke();
        Invoke("SetEyesToRandom", 4f);
    }

    public void SetEyesToRandom()
    {
        // The view may have been cleared during those 4 s.
        if (m_currentView == null) return;

        m_currentView.BeginRandomLook();
    }

    public void CallEyesFollow()
    {
        CancelInvoke();
        m_currentView.FollowCursor();
    }

    /// <summary>
    /// Hides the zoom back out button and all buttons that assist the player navigate the level.
    /// </summary>
    public void HideAllButtons()
    {
        Debug.Log("MPPCameraviewController: HideAllButtons");
        m_viewChangerButtons.gameObject.SetActive(false);
        m_zoomOutButton.gameObject.SetActive(false);
        m_frontButton.gameObject.SetActive(false);
    }

    public void ShowAllButtons()
    {
        Debug.Log("MPPCameraviewController: ShowAllButtons");
        m_viewChangerButtons.gameObject.SetActive(true);
        m_frontButton.gameObject.SetActive(true);
    }

    public void EnableButtons()
    {
        // While locked, the buttons stay non-interactable.
        if (IsViewLocked) return;
        m_viewChangerButtons.interactable = true;
    }

    public void DisableButtons()
    {
        m_viewChangerButtons.interactable = false;
    }

    /// <summary>
    /// Shows the zoom out button in place of the front button
    /// </summary>
    public void ToggleZoom()
    {
        // With both buttons hidden (HideAllButtons), neither toggle brings them back.
        if (!m_zoomOutButton.gameObject.activeSelf && !m_frontButton.gameObject.activeSelf) return;

        m_zoomOutButton.interactable = true;
        m_zoomOutButton.gameObject.SetActive(true);
        m_frontButton.gameObject.SetActive(false);
    }

    public void AddZoomOutPulse()
    {
        // Each loop is a 1 s wait and two 1.4 s pulses, 3.8 s in all, repeating without end.
        m_seq = DOTween.Sequence();
        m_seq.AppendInterval(1);
        m_seq.Append(m_zoomOutButton.transform.DOScale(GlobalVars.instance.VEC3_ONE * 1.1f, 0.5f).SetEase(Ease.InOutSine));
        m_seq.Append(m_zoomOutButton.transform.DOScale(GlobalVars.instance.VEC3_ONE, 0.9f).SetEase(Ease.InOutSine));

        m_seq.Append(m_zoomOutButton.transform.DOScale(GlobalVars.instance.VEC3_ONE * 1.1f, 0.5f).SetEase(Ease.InOutSine));
        m_seq.Append(m_zoomOutButton.transform.DOScale(GlobalVars.instance.VEC3_ONE, 0.9f).SetEase(Ease.InOutSine));
        m_seq.SetLoops(-1);
    }

    public void RemoveZoomOutPulse()
    {
        m_seq.Kill();
        // After the kill the button eases to 0.9, not back to 1.
        m_zoomOutButton.transform.DOScale(GlobalVars.instance.VEC3_ONE * 0.9f, 0.25f).SetEase(Ease.InOutSine);
    }

    /// <summary>
    /// Shows the front view button in place of the zoom out button
    /// </summary>
    public void ToggleFront()
    {
        // Same rule as ToggleZoom: with both hidden, nothing comes back.
        if (!m_zoomOutButton.gameObject.activeSelf && !m_frontButton.gameObject.activeSelf) return;

        m_frontButton.interactable = true;
        m_frontButton.gameObject.SetActive(true);
        m_zoomOutButton.gameObject.SetActive(false);
    }

    public void DisableZoomButton()
    {
        m_zoomOutButton.interactable = false;
    }

    public void EnableZoomButton()
    {
        m_camera.SetInteractionAllowed(true);
        m_frontButton.gameObject.SetActive(false);
        m_zoomOutButton.gameObject.SetActive(true);
        m_zoomOutButton.interactable = true;
    }
    public void DeselectClickedButton() { EventSystem.current.SetSelectedGameObject(null); }

    public void PlayCleanParticles()
    {
        // Clear first so particles left from the last play don't show.
        m_cleanFaceParticles.Clear();
        m_cleanFaceParticles.Play();
    }

    public void EndCleanParticles()
    {
        m_cleanFaceParticles.Stop();
    }

    public FaceMood GetMood()
    {
        return m_mood;
    }

    public void SetMood(FaceMood p_mood)
    {
        m_mood = p_mood;
    }

    public void OnNeutral()
    {
        m_currentView.PlayIdleAnim();
    }

    public void OnPimplePopped()
    {
        m_currentView.PlayHappyAnim();
    }

    public void OnPimpleFailed()
    {
        m_currentView.PlayFailAnim();
    }

    public void OnLevelCompleted()
    {
        m_currentView.PlayCompletionAnim();
    }
}
