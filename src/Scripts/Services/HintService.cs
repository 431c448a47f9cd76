/*
 * Picks and shows context hints during play from OnboardingData assets loaded from Resources.
 * ShowHintIfAvailable chooses the basics set when no pimple is active and the pimples set
 * otherwise. It then walks the set's items and shows the first one whose opening step passes
 * IsStepShowable against the current view, zoom and pimple state. The chosen item and step index
 * are shared state that ShowNextStep, ShowPrevStep, FinalizePimple and the overlay paging buttons
 * all read. Initialize must run before any other call, because it wires the managers, finds the
 * main canvas and loads the data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class HintService : MonoBehaviour
{
    public const string BASICS_KEY = "Basics";
    public const string PIMPLES_KEY = "Pimples";
    public const string INTRO_KEY = "Intro";

    public const string MISC_ZOOMOUT = "ZOOMOUT";
    public const string MISC_KERNELS_HINT = "KERNELS";

    protected OnboardingData[] m_datasets;
    protected Dictionary<string, int> m_onboardingProgress;

    protected MPPOverlayManager m_overlayManager;
    protected MPPGameManager m_gameManager;
    protected MPPCameraViewController m_viewController;
    protected MPPCameraManager m_cameraManager;

    protected bool m_isEnabled = true;
    protected Vector2 m_screenSize;

    protected OnboardingItem m_currentItem;
    protected RectTransform m_canvasRect;

    /// <summary>
    /// This is the zero-based index into m_currentItem.Steps of the step on screen.
    /// </summary>
    protected int m_currentStep;
    protected bool m_isFirstRun;
    public bool IsFirstRun { get { return m_isFirstRun; } }

    /// <summary>
    /// Bit mask with one bit per kernel pimple type, placed at the enum's int value.
    /// IsPimpleWithKernel tests a type by shifting 1 left by that value, so each listed value must
    /// stay below 32.
    /// </summary>
    const int KERNEL_MASK = (1 << (int)Pimple.Blackhead) | (1 << (int)Pimple.Blackhead_Cluster) | (1 << (int)Pimple.Whitehead_NuttyCenter) | (1 << (int)Pimple.Whitehead_ConjoinedTwins) | (1 << (int)Pimple.TarToothpaste);

    public virtual void Initialize(MPPOverlayManager p_overlayManager, MPPCameraViewController p_viewcontroller, MPPCameraManager p_cameraManager, MPPGameManager p_gameManager)
    {
        m_onboardingProgress = new Dictionary<string, int>();
        m_overlayManager = p_overlayManager;
        m_gameManager = p_gameManager;
        m_cameraManager = p_cameraManager;
        m_viewController = p_viewcontroller;

        // Until a hint is chosen, the current item has an empty step array, so HasNextStep returns
        // false.
        m_currentItem.Key = null;
        m_currentItem.Steps = new OnboardingStep[0];

        // A GameObject tagged MainCanvas must exist. Its RectTransform size is the coordinate
        // space used for hint positions.
        m_canvasRect = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<RectTransform>();

        // GetDatasetForKey matches sets by OnboardingSetID, so the order of this array affects
        // only how fast a lookup is.
        m_datasets = new OnboardingData[]
        {
            Resources.Load("OnboardingData/" + BASICS_KEY) as OnboardingData,
            Resources.Load("OnboardingData/" + PIMPLES_KEY) as OnboardingData,
        };
    }

    public virtual void StartService()
    {
        m_cameraManager.SetInteractionAllowed(true);
        m_viewController.ShowAllButtons();
        m_viewController.EnableButtons();
    }

    private OnboardingData GetDatasetForKey(string p_key)
    {
        // This is a linear search by set ID. It returns the first match, or null, and
        // ProcessGameStateUsingData treats null as nothing to show.
        for (short i = 0; i < m_datasets.Length; ++i)
        {
            if (m_datasets[i].OnboardingSetID == p_key)
            {
                return m_datasets[i];
            }
        }
        return null;
    }

    public Vector2 GetPosForTarget(GestureTarget p_target)
    {
        switch (p_target)
        {
            case GestureTarget.Pimple:
                // The game manager's point is divided by the canvas scale factor to get canvas
                // units; for example, (1080, 960) with a scale of 2 gives (540, 480).
                Vector3 pos = m_gameManager.GetCurrentPimpleSqueezablePoint() / m_canvasRect.GetComponent<Canvas>().scaleFactor;
                return new Vector2(pos.x, pos.y);

            case GestureTarget.RandomHair:
                // Uses whichever hair strand FindObjectOfType returns and projects its world
                // position through the main camera, then scales the result the same way as the
                // pimple case.
                GameObject randomHair = FindObjectOfType<MPPHairStrandController>().gameObject;
                return Camera.main.WorldToScreenPoint(randomHair.transform.position).ToVector2() / m_canvasRect.GetComponent<Canvas>().scaleFactor;

            case GestureTarget.Top:
                // Top sits at half the canvas width and 80% of its height, and Bottom at 40% of
                // the height; a 1080x1920 canvas gives (540, 1536) and (540, 768).
                return new Vector2(m_canvasRect.sizeDelta.x * 0.5f, m_canvasRect.sizeDelta.y * 0.8f);

            case GestureTarget.Bottom:
                return new Vector2(m_canvasRect.sizeDelta.x * 0.5f, m_canvasRect.sizeDelta.y * 0.4f);

            case GestureTarget.Menu:
                return m_gameManager.GetMenuButtonPos();

            case GestureTarget.None:
            default:

                // None, and any target not listed above, fall back to the centre of the canvas.
                return m_canvasRect.sizeDelta * 0.5f;

        }
    }

    public virtual void ShowOnboardingOverlay(OnboardingStep p_step)
    {
        Debug.Log("Showing onboarding dialog: " + p_step.Dialog);
        Debug.Log("Showing onboarding dialog: " + p_step.GestureType);
        Debug.Log("Showing onboarding dialog: " + p_step.GestureTarget);

        switch (p_step.GestureType)
        {
            case Gesture.Tap:
                // Taps on the view controls and the zoom button use dedicated overlays that take
                // no position; every other tap target is placed by GetPosForTarget.
                if (p_step.GestureTarget == GestureTarget.ViewControls)
                {
                    StartCoroutine(m_overlayManager.ShowTapAtViewChangerOverlay(p_step.Dialog));
                }
                else if (p_step.GestureTarget == GestureTarget.ZoomButton)
                {
                    StartCoroutine(m_overlayManager.ShowTapAtZoom(p_step.Dialog));
                }
                else
                {
                    StartCoroutine(m_overlayManager.ShowOBTapOverlay(p_step.Dialog, GetPosForTarget(p_step.GestureTarget)));
                }
                break;

            case Gesture.Squeeze:
                StartCoroutine(m_overlayManager.ShowOBSqueezeOverlay(p_step.Dialog, GetPosForTarget(p_step.GestureTarget)));
                break;

            case Gesture.Drag:
                StartCoroutine(m_overlayManager.ShowOBDragOverlay(p_step.Dialog, GetPosForTarget(p_step.GestureTarget)));
                break;

            case Gesture.None:
                StartCoroutine(m_overlayManager.ShowOBTextOverlay(p_step.Dialog));
                break;
        }

        m_gameManager.OnHintShown();
        // Previous is enabled from index 1 onward, and next is enabled while another step remains.
        // For example, index 1 of 3 steps enables both buttons, and index 2 enables only previous.
        m_overlayManager.SetPagingButtons(m_currentStep > 0, m_currentStep + 1 < m_currentItem.Steps.Length);
    }

    public virtual bool IsStepShowable(OnboardingStep p_step)
    {
        Debug.Log("IsStepShowable: RequiredPimpleType: " + p_step.RequiredPimpleType + " " + m_gameManager.GetCurrentPimpleType());
        Debug.Log("IsStepShowable: RequiredView: " + p_step.RequiredView + " " + m_viewController.CurrentHeadView);
        Debug.Log("IsStepShowable: RequiredZoom: " + p_step.RequiredZoom + " " + m_cameraManager.CurrentZoom);

        // Each check rejects the step on a mismatch. HeadView.All and Pimple.None act as wildcards
        // for view and pimple type, but zoom must match exactly.
        if (p_step.RequiredView != m_viewController.CurrentHeadView && p_step.RequiredView != HeadView.All)
        {
            return false;
        }

        if (p_step.RequiredZoom != m_cameraManager.CurrentZoom)
        {
            return false;
        }

        if (p_step.RequiredPimpleType != m_gameManager.GetCurrentPimpleType() && p_step.RequiredPimpleType != Pimple.None)
        {
            return false;
        }

        // A step tied to a pimple type also needs an active pimple, even when the types match.
        if (p_step.RequiredPimpleType != Pimple.None && !m_gameManager.HasActivePimple())
        {
            return false;
        }

        // Once the active pimple is popped, only steps whose RequiredProgress is -1 can still be
        // shown.
        if (m_gameManager.IsActivePimplePopped() && p_step.RequiredProgress != -1)
        {
            return false;
        }

        // While a kernel pimple is current, steps for non-kernel types are held back, and that
        // includes Pimple.None steps.
        if (IsPimpleWithKernel((int)m_gameManager.GetCurrentPimpleType()) && !IsPimpleWithKernel((int)p_step.RequiredPimpleType))
        {
            return false;
        }

        return true;
    }

    protected bool IsPimpleWithKernel(int p_pimpleType)
    {
        // The shift runs before the mask inside the parentheses. A kernel type also counts only
        // while the squeezable point is not Vector3.zero.
        return (1 << p_pimpleType & KERNEL_MASK) != 0 && m_gameManager.GetCurrentPimpleSqueezablePoint() != Vector3.zero;
    }

    public void FinalizePimple()
    {
        if (m_gameManager.GetCurrentPimpleType() != Pimple.None)
        {
            // Jumping to the last step makes HasNextStep return false, so the next ShowNextStep
            // closes the dialog.
            m_currentStep = m_currentItem.Steps.Length - 1;
        }
    }

    public bool HasNextStep()
    {
        // Returns true while another step follows the current index; with 3 steps, index 1 gives
        // true and index 2 gives false.
        if (m_currentItem.Steps.Length > m_currentStep + 1)
        {
            return true;
        }
        return false;
    }

    public void OnPimpleEngaged()
    {
    }
    public void OnPimpleDisengaged()
    {
    }

    public virtual void OnSkipConfirmed() { }
    public virtual void OnSkipCancelled() { }

    protected bool ProcessGameStateUsingData(OnboardingData p_data)
    {
        if (p_data == null)
        {
            return false;
        }

        for (short i = 0; i < p_data.Items.Length; ++i)
        {
            OnboardingItem item = p_data.Items[i];
            // Only the first step of each item decides whether that item is picked. Items are
            // tried in asset order, and the first match wins.
            OnboardingStep step = item.Steps[0];

            if (IsStepShowable(step))
            {
                m_currentItem = item;
                m_currentStep = 0;
                ShowOnboardingOverlay(step);

                return true;
            }
        }

        return false;
    }



    #region controls
    public virtual void ShowAutoHint() { }

    public virtual void ShowHintIfAvailable()
    {
        if (!m_isEnabled)
        {
            return;
        }

        OnboardingData data;

        // With no active pimple the basics set is used; otherwise the pimples set is used.
        if (!m_gameManager.HasActivePimple())
        {
            data = GetDatasetForKey(BASICS_KEY);
        }
        else
        {
            data = GetDatasetForKey(PIMPLES_KEY);
        }

        ProcessGameStateUsingData(data);
    }

    public virtual void Reset()
    {
        m_currentStep = 0;
        // Only Key and the index are cleared here. Steps keeps the previous item's array until
        // ProcessGameStateUsingData picks a new item.
        m_currentItem.Key = null;
    }

    public virtual void ShowPrevStep()
    {
        if (m_currentStep > 0)
        {
            // The pre-decrement moves the index first, so the step shown is the one before the
            // current step.
            OnboardingStep step = m_currentItem.Steps[--m_currentStep];
            ShowOnboardingOverlay(step);
        }
        else
        {
            // Going back from the first step closes the dialog instead.
            StartCoroutine(m_overlayManager.HideOnboardingDialog());
        }
    }

    public virtual void ShowNextStep()
    {
        if (!HasNextStep())
        {
            StartCoroutine(m_overlayManager.HideOnboardingDialog());
        }
        else
        {
            // The pre-increment advances the index before it is read, and HasNextStep has already
            // confirmed that the new index is in range.
            OnboardingStep step = m_currentItem.Steps[++m_currentStep];
            ShowOnboardingOverlay(step);
        }
    }
    #endregion controls
}
