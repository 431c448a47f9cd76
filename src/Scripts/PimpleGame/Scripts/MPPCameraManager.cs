/*
 * Drives an orthographic camera through a three-step zoom cycle and clamped drag panning in
 * response to touches forwarded by the input manager once HookUpInput registers it. Initialize
 * must run first, since it caches the camera, view controller and home position that every other
 * method relies on. A tap at the first level zooms toward the tapped point, a tap on a pimple at
 * the second level zooms onto it, and a drag at the second level pans. Zoom changes run as DOTween
 * tweens started by LerpZoom, whose completion callback advances m_currentZoom, re-enables input
 * and tells the game manager and view controller which level was reached.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class MPPCameraManager : MonoBehaviour, ITouchReceiver {

    [SerializeField]
    protected Camera m_camera;
    [SerializeField]
    protected MPPCameraViewController m_viewController;
    [SerializeField]
    protected GameObject m_bg;

    /// <summary>
    /// Touch ID of the finger driving the pan, or -1 when none; LerpZoom resets it so a zoom never
    /// inherits a drag.
    /// </summary>
    protected int m_panTouchID = -1;
    /// <summary>
    /// Touches currently down, kept in arrival order so that index 0 can take over panning when the
    /// pan finger lifts.
    /// </summary>
    protected List<TouchEvent> m_touchesOnScreen = new List<TouchEvent>();

    //aspect ratio = w/h, so lower number means taller cam, and need a higher zoom
    protected const float BASE_ZOOM_1 = 25.6f;
    protected float BASE_ZOOM_AUSTIN = 22.528f;
    protected const float BASE_ASPECT_RATIO = 0.67f;

    protected float m_currentAspectRatio;

    protected bool m_canMoveOrZoom = true;
    protected ZoomLevel m_currentZoom;
    protected Vector3 m_targetPosition;

    /// <summary>
    /// Orthographic sizes indexed by ZoomLevel ordinal; the First entry is recomputed by
    /// AdjustBaseZoom, and the entry after the current level is the zoom-in target from the first
    /// level.
    /// </summary>
    [SerializeField]
    protected float[] m_cameraZoomValues = new float[3];
    /// <summary>
    /// Camera position captured in Initialize; zooming out returns here, and its z is kept on every
    /// pan target.
    /// </summary>
    protected Vector3 m_cameraStartingPosition;
    public float GetZoomValueForLevel(ZoomLevel p_level) {
        return m_cameraZoomValues[(int)p_level];
    }

    /// <summary>
    /// Camera position and screen position recorded when the pan finger was pinned; drags are
    /// measured against these rather than frame to frame.
    /// </summary>
    protected Vector3 m_camPinPosition;
    protected Vector2 m_panPinPosition;
    protected Vector2 m_mouseScreenPosition;
    /// <summary>
    /// World-space limits for the camera centre, applied both to tap-to-zoom targets and to drag
    /// pans.
    /// </summary>
    protected const float PAN_UPPER_BOUND = 34.768f;
    protected const float PAN_LOWER_BOUND = 0.0f;
    protected const float PAN_RIGHT_BOUND = 32.768f;
    protected const float PAN_LEFT_BOUND = 8.192f;

    protected bool m_hairIsEngaged;

    public ZoomLevel CurrentZoom {
        get {
            return m_currentZoom;
        }
    }

    protected MPPGameManager m_gameManager;

    protected PimpleImpl m_activePimple;

    /// <summary>
    /// Replaces the serialized camera and view controller with the components found on this object
    /// and its children.
    /// </summary>
    public void Initialize(MPPGameManager p_gameManager) {
        m_gameManager = p_gameManager;
        m_camera = GetComponent<Camera>();
        m_targetPosition = MonoSingleton<GlobalVars>.instance.VEC_ZERO;
        m_cameraStartingPosition = m_camera.transform.position;

        m_camPinPosition = MonoSingleton<GlobalVars>.instance.VEC_ZERO;
        m_panPinPosition = MonoSingleton<GlobalVars>.instance.VEC_ZERO;
        m_mouseScreenPosition = MonoSingleton<GlobalVars>.instance.VEC_ZERO;
        m_viewController = GetComponentInChildren<MPPCameraViewController>();
    }

    public void HookUpInput() {
        MonoSingleton<MPPInputManager>.instance.AddReceiver(this);
    }

    /// <summary>
    /// Stores the aspect it fitted to, so Update refits only when the aspect changes again.
    /// </summary>
    public void UpdateZoom(short p_currentLevel) {
        AdjustBaseZoom(m_camera.aspect, p_currentLevel);
        m_currentAspectRatio = m_camera.aspect;
    }

    /// <summary>
    /// In the editor the game window can be resized, so the first-level zoom is refitted when the
    /// aspect changes while fully zoomed out.
    /// </summary>
    private void Update() {
        if (Application.isEditor && m_camera.aspect != m_currentAspectRatio && m_currentZoom == ZoomLevel.First) {
            UpdateZoom(m_gameManager.CurrentLevel);
        }
    }

    #region input handling functions
    public bool OnTouchesBegan(List<TouchEvent> p_touches) {
        return OnTouchesBegan(p_touches, false);
    }

    /// <summary>
    /// Always returns true, even when input is locked or the tap lands on UI; p_override lets a
    /// caller force a zoom while m_canMoveOrZoom is false.
    /// </summary>
    public bool OnTouchesBegan(List<TouchEvent> p_touches, bool p_override) {
        if (!m_canMoveOrZoom && !p_override) {
            return true;
        }

        // Touches are recorded before the UI check, so a touch that starts over UI is still
        // tracked and removed on release.
        TouchEvent eTouchEvent = p_touches[0];
        foreach (TouchEvent eTEvent in p_touches) {
            m_touchesOnScreen.Add(eTEvent);
        }

        //Check for a UI element first
        if (EventSystem.current != null && !IsPointerOverUIObject()) {
            m_mouseScreenPosition = eTouchEvent.TouchPos;

            // At the first level only a tap on a collider acts; empty space does nothing. Hair
            // strands and the eye take the tap; any other collider becomes the zoom target.
            if (m_currentZoom == ZoomLevel.First) {
                m_viewController.CallEyesFollow();
                Vector3 worldPoint = m_camera.ScreenToWorldPoint(m_mouseScreenPosition);
                worldPoint = new Vector3(worldPoint.x, worldPoint.y, 0f);
                Debug.DrawLine(m_cameraStartingPosition, worldPoint, Color.red);
                Collider2D col2d = Physics2D.OverlapPoint(worldPoint);
                if (col2d != null) {
                    GameObject go = col2d.transform.gameObject;
                    if (go.tag == "HairStrand") {
                        go.GetComponent<MPPHairStrandCollider>().GetController.OnStrandEngage();
                    } else if (go.tag == "Eye") {
                        m_gameManager.OnEyePoked(m_currentZoom);
                    } else {
                        // The target is clamped per axis; for example a tap at world (40, -3)
                        // becomes (32.768, 0) with the camera's own z.
                        m_targetPosition = new Vector3(worldPoint.x, worldPoint.y, m_cameraStartingPosition.z);
                        if(m_targetPosition.y > PAN_UPPER_BOUND) {
                            m_targetPosition = new Vector3(m_targetPosition.x, PAN_UPPER_BOUND, m_targetPosition.z);
                        } else if(m_targetPosition.y < PAN_LOWER_BOUND) {
                            m_targetPosition = new Vector3(m_targetPosition.x, PAN_LOWER_BOUND, m_targetPosition.z);
                        }
                        if(m_targetPosition.x > PAN_RIGHT_BOUND) {
                            m_targetPosition = new Vector3(PAN_RIGHT_BOUND, m_targetPosition.y, m_targetPosition.z);
                        } else if(m_targetPosition.x < PAN_LEFT_BOUND) {
                            m_targetPosition = new Vector3(PAN_LEFT_BOUND, m_targetPosition.y, m_targetPosition.z);
                        }

                        ZoomIn(m_cameraZoomValues[(int)m_currentZoom + 1], p_override);
                    }
                }
            } else if (m_currentZoom == ZoomLevel.Second) {
                // Only the first finger down at this level becomes the pan finger, and only that
                // finger can pick a pimple.
                if (m_panTouchID == -1) {
                    SetNewPanTouch(eTouchEvent);
                    
                    Vector3 worldPoint = m_camera.ScreenToWorldPoint(m_mouseScreenPosition);
                    worldPoint = new Vector3(worldPoint.x, worldPoint.y, 0.0f);
                    Collider2D col2d;
                    Debug.DrawLine(m_cameraStartingPosition, worldPoint, Color.green, 10.0f);
                    if (col2d = Physics2D.OverlapPoint(worldPoint)) {
                        GameObject go = col2d.transform.gameObject;
                        if (go.tag == "Pimple") {
                            // The camera target is the pimple's centre, not the tapped point.
                            m_targetPosition = new Vector3(go.transform.position.x, go.transform.position.y, m_cameraStartingPosition.z);

                            if (go.GetComponent<LinkedPimpleGuide>() == null) {
                                
                                // The collider is queried again at the pimple's centre, which can
                                // return a different overlapping object; if that object is not a
                                // pimple the tap is ignored.
                                Vector3 pimpleWorldPoint = new Vector3(m_targetPosition.x, m_targetPosition.y, 0.0f);
                                if (col2d = Physics2D.OverlapPoint(pimpleWorldPoint)) {
                                    go = col2d.transform.gameObject;
                                }

                                if (go.tag != "Pimple") {
                                    return true;
                                }

                                PimpleImpl impl = go.GetComponent<PimpleImpl>();

                                // While a mega pimple is active, taps on ordinary pimples are
                                // rejected and reported instead of zooming.
                                if (m_gameManager.HasActiveMega && !impl.IsMega()) {
                                    m_gameManager.OnNotMegaPimplePressed();
                                    return true;
                                }

                                m_activePimple = impl;
                                // Zooms to the pimple's own orthographic size; LerpZoom then
                                // selects it and may stop early if it is not zoomable.
                                ZoomIn(m_activePimple.GetCameraZoomSize(), p_override);
                            } else {
                                go.GetComponent<LinkedPimpleGuide>().OnPimpleSelected();
                                m_gameManager.OnWrongSidePressed();
                            }
                        } else if (go.tag == "Eye") {
                            m_gameManager.OnEyePoked(m_currentZoom);
                        }
                    }
                }
            }
        }
        return true;
    }

    public void OnTouchesHeld(List<TouchEvent> p_touches) {
        if (!m_canMoveOrZoom || p_touches.Count < 1 || IsPointerOverUIObject()) {
            return;
        }

        TouchEvent eTouchEvent = p_touches[0];
        // Refreshes stored touches by ID so a later hand-over of the pan starts from each finger's
        // latest position.
        for (int i = 0; i < p_touches.Count; i++) {
            for (int j = 0; j < m_touchesOnScreen.Count; j++) {
                if (m_touchesOnScreen[j].TouchID == p_touches[i].TouchID) {
                    m_touchesOnScreen[j] = p_touches[i];
                }
            }
        }

        // Only the pan finger, and only when it is first in the held list, moves the camera.
        if (m_panTouchID != eTouchEvent.TouchID) {
            return;
        }

        m_mouseScreenPosition = eTouchEvent.TouchPos;
        bool isTouching = eTouchEvent.DeltaPos != MonoSingleton<GlobalVars>.instance.VEC_ZERO;
        if (isTouching && m_currentZoom == ZoomLevel.Second && m_mouseScreenPosition != m_panPinPosition && EventSystem.current != null) {

            // The world offset between the current finger point and the pinned point is subtracted
            // from the pinned camera position, so the grabbed world point stays under the finger;
            // clamping then stops the camera at the bounds.
            Vector3 dragDelta = m_camera.ScreenToWorldPoint(m_mouseScreenPosition) - m_camera.ScreenToWorldPoint(m_panPinPosition);
            Vector3 newPos = m_camPinPosition - dragDelta;
            if(newPos.y > PAN_UPPER_BOUND) {
                newPos = new Vector3(newPos.x, PAN_UPPER_BOUND, m_cameraStartingPosition.z);
            }
            else if(newPos.y < PAN_LOWER_BOUND) {
                newPos = new Vector3(newPos.x, PAN_LOWER_BOUND, m_cameraStartingPosition.z);
            }
            if(newPos.x > PAN_RIGHT_BOUND) {
                newPos = new Vector3(PAN_RIGHT_BOUND, newPos.y, m_cameraStartingPosition.z);
            }
            else if(newPos.x < PAN_LEFT_BOUND) {
                newPos = new Vector3(PAN_LEFT_BOUND, newPos.y, m_cameraStartingPosition.z);
            }

            Pan(newPos);
        }
    }

    public void OnTouchesReleased(List<TouchEvent> p_touches) {
        if (!m_canMoveOrZoom) {
            return;
        }

        //Remove all from our list
        foreach (TouchEvent eTEvent in p_touches) {
            // Removes every stored touch with a released ID, including duplicates.
            m_touchesOnScreen.RemoveAll((item) => { return item.TouchID == eTEvent.TouchID; });
        }

        //Set new one if needed
        if (m_currentZoom == ZoomLevel.Second) {
            foreach (TouchEvent eTEvent in p_touches) {
                if (eTEvent.TouchID == m_panTouchID) {
                    // Hands the pan to the oldest remaining touch and re-pins it there, so the
                    // camera does not jump; with none left, panning stops until a new touch
                    // begins.
                    if (m_touchesOnScreen.Count > 0) {
                        SetNewPanTouch(m_touchesOnScreen[0]);
                    } else {
                        m_panTouchID = -1;
                    }
                    return;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Raycasts every UI element under the current mouse position; any hit at all counts as over
    /// UI. It reads EventSystem.current directly.
    /// </summary>
    private bool IsPointerOverUIObject() {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    #region zooming and panning
    /// <summary>
    /// Levels whose number leaves remainder 1 when divided by 5 (1, 6, 11) use the smaller base.
    /// The size scales by 0.67 over the aspect but never drops below the base: aspect 0.5 gives
    /// 1.34 × 25.6 = 34.304, while aspect 1.0 gives 17.152, raised to 25.6.
    /// </summary>
    public void AdjustBaseZoom(float p_aspectRatio, short p_currentLevel) {
        float base_zoom = p_currentLevel % 5 == 1 ? BASE_ZOOM_AUSTIN : BASE_ZOOM_1;
        m_cameraZoomValues[(int)ZoomLevel.First] = Mathf.Max((BASE_ASPECT_RATIO / p_aspectRatio) * base_zoom, base_zoom);
        // The live camera is resized only when fully zoomed out; otherwise the new value is used
        // on the next zoom out.
        if (m_currentZoom == ZoomLevel.First) {
            m_camera.orthographicSize = m_cameraZoomValues[(int)ZoomLevel.First];
        }
        AdjustBGScale(m_cameraZoomValues[(int)ZoomLevel.First]);
    }

    public void AdjustBGScale(float p_orthoSize) {
        // Scales the background in step with the first-level size without going below 1; size
        // 34.304 gives 68.608 / 40.96 ≈ 1.675, size 25.6 gives 1.25. A zero duration applies the
        // scale at once.
        m_bg.transform.DOScale(Vector3.one * Mathf.Max(1.0f, (p_orthoSize * 2 / 40.96f)), 0);
    }

    public void ZoomIn(float p_targetVal, bool p_override = false) {
        if (m_canMoveOrZoom || p_override) {
            m_viewController.DisableButtons();
            m_gameManager.DisableMenu();

            // Stops any earlier LerpZoom coroutine before starting a new one.
            StopAllCoroutines();
            StartCoroutine(LerpZoom(m_camera.transform.position, m_camera.orthographicSize, p_targetVal, 0.75f, true));
        }
    }

    public void ZoomOut(bool p_enableInputAfterZoom = true) {
        if (m_canMoveOrZoom && m_currentZoom != ZoomLevel.First) {
            m_viewController.DisableButtons();
            m_gameManager.DisableMenu();
            if(m_viewController) {
                m_viewController.SetEyesToRandom();
                m_viewController.RemoveZoomOutPulse();
            }

            StopAllCoroutines();
            // Setting Third before the tween means the modulo-3 advance in LerpZoom's completion
            // wraps back round, and it also makes LerpZoom aim for the starting position.
            m_currentZoom = ZoomLevel.Third;
            if(m_activePimple != null) {
                m_activePimple.OnPimpleDisengaged();
                m_activePimple = null;
            }
            StartCoroutine(LerpZoom(m_camera.transform.position, m_camera.orthographicSize, m_cameraZoomValues[(int)ZoomLevel.First], 0.75f, p_enableInputAfterZoom));
        }
    }

    public void CallZoomOutPulse() {
        m_viewController.AddZoomOutPulse();
    }

    /// <summary>
    /// Input is locked and touch tracking cleared for the whole transition. The coroutine itself
    /// only starts tweens or exits early; the zoom level changes when the move tween completes, not
    /// when this method returns.
    /// </summary>
    IEnumerator LerpZoom(Vector3 p_startPos, float p_startSize, float p_endSize, float p_duration, bool p_inputAllowed = true) {
        m_canMoveOrZoom = false;
        m_panTouchID = -1;
        m_touchesOnScreen.Clear();
        Vector3 cameraFinalPos;
        // Third here means a zoom out is in progress, so the camera heads home; otherwise it heads
        // to m_targetPosition, set by the tap that started the zoom.
        if(m_currentZoom == ZoomLevel.Third) {
            cameraFinalPos = m_cameraStartingPosition;
            m_viewController.CurrentView.EnableEmote();
            m_viewController.DisableZoomButton();
        } else {
            cameraFinalPos = m_targetPosition;
        }

        // Zooming in from the second level selects the pimple first; a non-zoomable pimple unlocks
        // input and ends here without tweening, so the level stays at Second.
        if(m_activePimple != null && m_currentZoom == ZoomLevel.Second) {
            m_activePimple.OnPimpleSelected();
            m_viewController.CurrentView.DisableEmote();
            m_viewController.DisableZoomButton();
            if(!m_activePimple.IsZoomable()) {
                m_canMoveOrZoom = true;
                m_viewController.EnableButtons();
                m_gameManager.EnableMenu();
                yield break;
            }
        }

        // Size and position tweens share duration and easing, so they finish together; only the
        // move tween's completion drives the state change.
        DOTween.To(() => m_camera.orthographicSize, x => m_camera.orthographicSize = x, p_endSize, p_duration)
            .SetEase(Ease.InSine);
        
        m_camera.transform.DOMove(cameraFinalPos, p_duration)
            .SetEase(Ease.InSine)
            .OnComplete(() => {
                // Advances to the next level ordinal modulo 3 and clears the target so a stale
                // point is not reused.
                m_currentZoom = (ZoomLevel)(((int)m_currentZoom + 1) % 3);
                m_targetPosition = MonoSingleton<GlobalVars>.instance.VEC_ZERO;
                m_canMoveOrZoom = p_inputAllowed;
                if(m_currentZoom != ZoomLevel.Third) {
                    m_gameManager.OnCameraZoomed();
                    m_viewController.EnableButtons();
                    m_gameManager.EnableMenu();
                    if (m_currentZoom == ZoomLevel.First) {
                        m_gameManager.DoFeedback();
                        m_viewController.ToggleFront();
                    } else if (m_currentZoom == ZoomLevel.Second) {
                        m_viewController.ToggleZoom();
                        if(!m_gameManager.IsFirstRun()) {
                            m_viewController.EnableZoomButton();
                        }
                    }

                } else if(m_activePimple != null) {
                    m_activePimple.OnPimpleEngaged();
                    m_gameManager.OnCameraZoomed();
                    if (!m_gameManager.IsFirstRun()) {
                        m_viewController.EnableZoomButton();
                        m_gameManager.EnableMenu();
                    }
                }
            });
    }

    public void SetInteractionAllowed(bool p_allowed) {
        m_canMoveOrZoom = p_allowed;
    }

    public void SetStrandEngageStatus(bool p_status) {
        m_hairIsEngaged = p_status;
    }

    /// <summary>
    /// Killing tweens on the transform first stops a running zoom move from overwriting the dragged
    /// position.
    /// </summary>
    protected void Pan(Vector3 p_newPos) {
        m_camera.transform.DOKill();
        m_camera.transform.position = p_newPos;
    }

    /// <summary>
    /// Pinning both the finger's screen position and the camera's position makes later drag offsets
    /// relative to this moment.
    /// </summary>
    protected void SetNewPanTouch(TouchEvent p_touchEvent) {
        //Set our coordinates
        m_mouseScreenPosition = p_touchEvent.TouchPos;
        m_panPinPosition = m_mouseScreenPosition;
        m_camPinPosition = m_camera.transform.position;
        //Update ID
        m_panTouchID = p_touchEvent.TouchID;
    }
    #endregion
}
