/*
 * First-run tutorial built on the hint service. Initialize replaces the data with the intro set,
 * writes 0 to PlayerPrefs for every intro item key and for the intro key, and marks the first run.
 * StartService locks camera interaction, hides the view buttons, spawns a tutorial pimple and
 * shows the intro overlay. A progress counter, advanced by UpdateProgress and by skip
 * cancellation, must equal each step's RequiredProgress exactly; it unlocks camera interaction at
 * 1 and the view and zoom buttons at 4. The tutorial ends through CompleteTutorial, which Reset or
 * SkipTutorial reaches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class OnboardingService : HintService, ITouchReceiver
{
    protected GameObject m_tutorialPimple;

    public const string INTRO_YES="INTRO_SKIP_YES";
    public const string INTRO_NO="INTRO_SKIP_NO"; 

    protected int m_currentProgress;

    public override void Initialize(MPPOverlayManager p_overlayManager, MPPCameraViewController p_viewcontroller, MPPCameraManager p_cameraManager, MPPGameManager p_gameManager)
    {
        base.Initialize(p_overlayManager, p_viewcontroller, p_cameraManager, p_gameManager);

        // This overwrites the basics and pimples sets loaded by the base class, so every lookup
        // here sees only the intro set.
        m_datasets = new OnboardingData[]
        {
            Resources.Load("OnboardingData/" + INTRO_KEY) as OnboardingData,
        };

        Debug.Log("Initializing Tutorial");

        foreach(OnboardingData dataset in m_datasets)
        {
            foreach (OnboardingItem item in dataset.Items)
            {
                // Each item's stored flag is set back to 0, so every Initialize restarts the
                // tutorial state.
                PlayerPrefs.SetInt(item.Key, 0);
            }
        }
        m_isFirstRun = true;
        PlayerPrefs.SetInt(INTRO_KEY, 0);
    }

    public override void StartService()
    {
        m_cameraManager.SetInteractionAllowed(false);
        m_viewController.HideAllButtons();

        StartTutorial();
    }

    /// <summary>
    /// Searches the same m_datasets field as the base method, which at this point holds only the
    /// intro set.
    /// </summary>
    private OnboardingData GetDatasetForKey(string p_key)
    {
        for (short i = 0; i < m_datasets.Length; ++i)
        {
            if(m_datasets[i].OnboardingSetID == p_key)
            {
                return m_datasets[i];
            }
        }
        return null;
    }

    public void StartTutorial()
    {
        m_gameManager.EnableMenu();
        // The spawned pimple is kept so CompleteTutorial can destroy it. It is placed at
        // Vector3.back (z = -1), enlarged by 10% and left unrotated.
        m_tutorialPimple = m_gameManager.SpawnDebugPimple("WhiteheadPrefab");
        m_tutorialPimple.transform.localPosition = Vector3.back;
        m_tutorialPimple.transform.localScale *= 1.1f;
        m_tutorialPimple.transform.rotation = Quaternion.identity;

        OnboardingData data = GetDatasetForKey(INTRO_KEY);
        // The tutorial begins at the first item and step, with progress set back to 0.
        m_currentItem = data.Items[0];
        m_currentStep = 0;
        m_currentProgress = 0;

        OnboardingStep step = m_currentItem.Steps[m_currentStep];
        // The intro overlay is shown directly rather than through IsStepShowable, so this first
        // step needs no matching progress.
        StartCoroutine(m_overlayManager.ShowOBIntroOverlay(step.Dialog, GetPosForTarget(step.GestureTarget)));
    }

    public override void Reset()
    {
        base.Reset();

        // Once a skip or completion has cleared the first-run flag, Reset ends through
        // SkipTutorial. During the first run it completes only when progress is exactly 5.
        if (!m_isFirstRun)
        {
            SkipTutorial();
        }
        else
        if (m_currentProgress == 5)
        {
            CompleteTutorial();
        }
    }

    public override bool IsStepShowable(OnboardingStep p_step)
    {
        Debug.Log("IsStepShowable: RequiredPimpleType: " + p_step.RequiredPimpleType + " " + m_gameManager.GetCurrentPimpleType());
        Debug.Log("IsStepShowable: RequiredProgress: " + p_step.RequiredProgress + " " + m_gameManager.GetCurrentPimpleProgress());
        Debug.Log("IsStepShowable: RequiredView: " + p_step.RequiredView + " " + m_viewController.CurrentHeadView);
        Debug.Log("IsStepShowable: RequiredZoom: " + p_step.RequiredZoom + " " + m_cameraManager.CurrentZoom);

        if (p_step.RequiredView != m_viewController.CurrentHeadView && p_step.RequiredView != HeadView.All)
        {
            return false;
        }

        if (p_step.RequiredZoom != m_cameraManager.CurrentZoom)
        {
            return false;
        }

        // Unlike the base check, the pimple type is compared only while a pimple is active, and
        // progress must equal the counter; with the counter at 2, only steps with RequiredProgress
        // 2 pass.
        if (m_gameManager.HasActivePimple() && p_step.RequiredPimpleType != m_gameManager.GetCurrentPimpleType())
        {
            return false;
        }

        if (p_step.RequiredProgress != m_currentProgress)
        {
            return false;
        }

        return true;
    }

    public override void ShowAutoHint()
    {
        // Progress advances before the search, so the hint chosen is the one for the new stage.
        UpdateProgress();
        ShowHintIfAvailable();
    }

    public override void ShowNextStep()
    {
        base.ShowNextStep();
    }

    public override void ShowHintIfAvailable()
    {
        if (!m_isEnabled)
        {
            return;
        }

        OnboardingData data = GetDatasetForKey(INTRO_KEY);
        ProcessGameStateUsingData(data);
    }

    protected void CompleteTutorial()
    {
        m_isFirstRun = false;
        if (m_tutorialPimple)
        {
            // The Unity object test skips this when no pimple was spawned or the pimple has
            // already been destroyed.
            m_tutorialPimple.GetComponent<PimpleImpl>().DestroySelf();
        }
        m_cameraManager.SetInteractionAllowed(true);
        m_gameManager.OnTutorialFinished();
    }

    public override void OnSkipConfirmed()
    {
        m_gameManager.EnableMenu();

        // Sets to 1 the intro flag that Initialize had set to 0.
        PlayerPrefs.SetInt(INTRO_KEY, 1);
        // GetItemForKey falls back to the first item when no item has this key.
        m_currentItem = GetDatasetForKey(INTRO_KEY).GetItemForKey(INTRO_YES);
        m_currentStep = 0;

        // The flag is cleared before the overlay is shown, so any later Reset goes through
        // SkipTutorial.
        m_isFirstRun= false;
        ShowOnboardingOverlay(m_currentItem.Steps[m_currentStep]);
    }

    public override void OnSkipCancelled()
    {
        // Registering here lets OnTouchesBegan forward the next qualifying touch to the camera,
        // after which it unregisters itself.
        MonoSingleton<MPPInputManager>.instance.AddReceiver(this);
        m_gameManager.EnableMenu();

        PlayerPrefs.SetInt(INTRO_KEY, 1);
        m_currentItem = GetDatasetForKey(INTRO_KEY).GetItemForKey(INTRO_NO);
        m_currentStep = 0;

        ShowOnboardingOverlay(m_currentItem.Steps[m_currentStep]);

        // The counter increases after the overlay is shown, so later steps are matched against the
        // new value.
        m_currentProgress++;
    }

	public void UpdateProgress()
	{
        m_currentProgress++;

        // Only stages 1 and 4 change the controls; for example, the first call takes progress from
        // 0 to 1 and re-enables camera interaction.
        switch (m_currentProgress)
        {
            case 1:
                m_cameraManager.SetInteractionAllowed(true);
                break;

            case 4:
                m_viewController.ShowAllButtons();
                m_viewController.EnableZoomButton();
                break;
        }
    }

    public void SkipTutorial()
    {
        PlayerPrefs.SetInt(INTRO_KEY, 1);
        m_viewController.ShowAllButtons();
        CompleteTutorial();
    }
    bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        // Any raycast hit at the mouse position counts as being over UI.
        return results.Count > 0;
    }

    #region ITouchReceiver methods

    public bool OnTouchesBegan(List<TouchEvent> p_touches)
    {
        // This acts only at ZoomLevel.First and away from UI. It replaces the real touches with a
        // single touch at half the safe area's size; for example, a 1080x2340 safe area gives
        // (540, 1170).
        if (m_cameraManager.CurrentZoom == ZoomLevel.First && !IsPointerOverUIObject())
        {
            TouchEvent touch;
            touch = new TouchEvent();
            touch.TouchID = 0;
            touch.TouchPos = Screen.safeArea.size * 0.5f;

            List<TouchEvent> touches = new List<TouchEvent>();
            touches.Add(touch);

            m_cameraManager.OnTouchesBegan(touches, true);
            // Removing itself after one forwarded touch means the redirect happens once per
            // AddReceiver call.
            MonoSingleton<MPPInputManager>.instance.RemoveReceiver(this);
        }

        return true;
    }

    public void OnTouchesHeld(List<TouchEvent> p_touches) { }
    public void OnTouchesReleased(List<TouchEvent> p_touches) { }
    #endregion

}
