/*
 * Drives a whitehead that is popped by repeated pinches and then squeezed so that a strand, drawn
 * by MPPEasyCheesePus, comes out of it. OnTouchesHeld checks each two-finger pinch. In stage one,
 * each valid pinch shrinks and fades the sprite and calls UpdateProgress, which sends a short
 * burst of strand and defers the base progress update. After the last stage-one pinch
 * m_finalSqueeze is set, and faster squeezes make the strand grow faster until the point budget is
 * spent. Complete then closes the strand, and its SetLastPoint calls UpdateProgress again to start
 * the success sequence.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class specifically for easy cheese pimples - whiteheads affected by pinch
/// </summary>
public class MPPEasyCheeseWH : MPPWhitehead
{
    #region CONFIGURABLE VARIABLES
    [SerializeField]
    protected MPPEasyCheesePus m_easyCheesePus;
    /// <summary>
    /// Delay before the base progress update runs after a stage-one pinch.
    /// </summary>
    protected const float UPDATE_DELAY = 0.25f;

    protected const float WAIT_BTWN_GENERATE = 0.024f;

    /// <summary>
    /// Pinch speed treated as full squeeze strength; faster speeds are clamped to it. The same
    /// value is also the 0.75 s delay before OnPimplePopSuccess.
    /// </summary>
    protected const float SQUEEZE_SPEED_CEILING = 0.75f;

    protected const int POINTS_PER_GEN = 10;
    
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so the budget is 135 to 149.
    /// </summary>
    protected const int MIN_POINTS = 135;
    protected const int MAX_POINTS = 150;


    #endregion

    #region Member vars
    private bool m_finalSqueeze;
    /// <summary>
    /// Stage-one pinches needed, rolled in Awake as 2, 3 or 4.
    /// </summary>
    private byte m_pinchesReqToPop;
    private int m_totalPointsToEmit;
    /// <summary>
    /// Counts points requested from the strand rather than points drawn, because a restarted batch
    /// drops what it had left.
    /// </summary>
    private int m_emittedPoints;
    /// <summary>
    /// Interval of the running batch; a new batch only replaces it when the new interval is
    /// shorter.
    /// </summary>
    private float m_currentBtwnTimer = WAIT_BTWN_GENERATE;
    #endregion

    #region Public Properties
    /// <summary>
    /// Current x scale of the first sprite divided by its scale at Awake, for example 0.8 after
    /// shrinking from 1.0 to 0.8; the strand uses it as its end width.
    /// </summary>
    public float CurrentScaleRatio
    {
        get
        {
            return m_whiteHeadSprites[0].transform.localScale.x / m_baseScale;
        }
    }

    #endregion

    #region Unity Functions
    /// <summary>
    /// The pinch count and point budget are rolled only here, so Reset keeps the same values.
    /// </summary>
    protected override void Awake()
    {
        m_pinchesReqToPop = (byte)Random.Range(2, 5);
        m_easyCheesePus = GetComponentInChildren<MPPEasyCheesePus>();
        m_totalPointsToEmit = Random.Range(MIN_POINTS, MAX_POINTS);
        m_baseScale = m_whiteHeadSprites[0].transform.localScale.x;
    }
    #endregion

    /// <summary>
    /// Clears the strand, resets progress and squeeze state, snaps the sprite to base scale with a
    /// zero-length tween, and fades the renderer back in over 1 s.
    /// </summary>
    public override void Reset()
    {
        m_isActive = true;
        m_easyCheesePus.ResetPus();
        m_hurtcount = 0;

        m_popProgress = 0;

        m_emittedPoints = 0;
        m_finalSqueeze = false;
        m_whiteHeadSprites[0].transform.DOScale(m_baseScale, 0);
        GetComponent<SpriteRenderer>().DOFade(1f, 1f);
    }

    public override void OnPimplePopFail()
    {
        m_isActive = false;
        StartCoroutine(GameManager.OnPimpleFail());
    }

    public override void OnPimplePopSuccess()
    {
        m_isActive = false;
        GameManager.StartCoroutine(GameManager.OnPimpleSuccess(m_pimpleType, m_isRequired));
    }

    public override void OnPimpleEngaged()
    {
        m_innerCollider.gameObject.SetActive(true);
        m_isActive = true;
        MonoSingleton<MPPInputManager>.instance.AddReceiver(this);
        GameManager.OnPimpleEngaged(this);
    }

    /// <summary>
    /// Fades out and destroys the whitehead only when progress has reached the required pinch
    /// count; otherwise it stays for another attempt.
    /// </summary>
    public override void OnPimpleDisengaged()
    {
        GameManager.OnPimpleDisengaged();
        m_isActive = false;
        m_innerCollider.gameObject.SetActive(false);

        if (m_popProgress == m_pinchesReqToPop)
        {
            m_easyCheesePus.FadeOutPus();
            GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete(DestroySelf);

        }

        MonoSingleton<MPPInputManager>.instance.RemoveReceiver(this);
    }

    /// <summary>
    /// Returns false after starting Hurt when any touch lands on the inner collider; otherwise it
    /// returns true, including while inactive.
    /// </summary>
    public override bool OnTouchesBegan(List<TouchEvent> p_touches)
    {
        if (!m_isActive)
        {
            return true;
        }

        foreach(TouchEvent touch in p_touches)
        {
            Vector2 currentPoint = m_camera.ScreenToWorldPoint(touch.TouchPos);
            if (m_innerCollider.OverlapPoint(currentPoint))
            {
                StartCoroutine(Hurt());
                return false;
            }
        }

        return true;
    }
    public override void OnTouchesHeld(List<TouchEvent> p_touches)
    {
        if (!m_isActive)
        {
            return;
        }
        // A new pinch records both start points, the start distance and the start time;
        // m_isPinching stays set until a successful stage-one pinch clears it.
        if (p_touches.Count == 2 && !m_isPinching)
        {
            m_firstTouchLocation1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
            m_firstTouchLocation2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);
            m_initialDistance = Vector2.Distance(m_firstTouchLocation1, m_firstTouchLocation2);
            m_timeOfFirstTouch = Time.time;
            m_pimplePinched = false;
            m_isPinching = true;
        }
        // A touch on the inner collider counts as a hurt and ends handling for this frame, before
        // any pinch checks run.
        foreach (TouchEvent touch in p_touches)
        {
            // If we hit the middle of the pimple, it's a hurt
            Vector2 currentPoint = m_camera.ScreenToWorldPoint(touch.TouchPos);
            if (m_innerCollider.OverlapPoint(currentPoint))
            {
                StartCoroutine(Hurt());
                return;
            }
        }

        if (p_touches.Count == 2 && !m_pimplePinched)
        {
            Vector2 point1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
            Vector2 point2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);

            float fDistance = Vector2.Distance(point1, point2);

            #region Stage 1 Pinch
            // A stage-one pinch counts only if the fingers are closer together than the outer
            // radius and have not moved apart. They must also be centred on the pimple and have
            // closed by at least MIN_PINCH_DISTANCE at a high enough speed. Each failed check
            // returns, leaving the pinch to be tried again on a later frame.
            if (m_popProgress < m_pinchesReqToPop && !m_finalSqueeze)
            {
                Debug.DrawLine(point1, point2, Color.black);

                if (fDistance > m_outerCollider.radius)
                {
                    Debug.Log("EC MPPWhitehead: Pinch out of pimple area");
                    return;
                }
                if (fDistance > m_initialDistance)
                {
                    Debug.Log(string.Format("EC MPPWhitehead: Fingers moved away from init distance : {0} > {1}", fDistance, m_initialDistance));
                    return;
                }
                Vector2 fingerCenter = Vector2.Lerp(point1, point2, 0.5f);

                Debug.DrawLine(m_camera.transform.position, fingerCenter, Color.magenta);
                // Temporarily make the inner collider radius bigger
                float initInnerRadius = m_innerCollider.radius;
                // The 1.2 factor widens only the centre test; the radius is restored on both
                // exits, so later hurt checks use the normal size.
                m_innerCollider.radius *= 1.2f;
                if (!m_innerCollider.OverlapPoint(fingerCenter))
                {
                    Debug.Log("EC MPPWhitehead: Fingers center different from pimple center: " + fingerCenter);
                    // Restore the radius
                    m_innerCollider.radius = initInnerRadius;
                    return;
                }

                // Restore the radius
                m_innerCollider.radius = initInnerRadius;

                float distanceDelta = Mathf.Abs(m_initialDistance - fDistance);

                if (distanceDelta < MIN_PINCH_DISTANCE)
                {
                    Debug.Log("EC MPPWhitehead: Pinch too short: " + distanceDelta);
                    return;
                }

                float pinchTime = Time.time - m_timeOfFirstTouch;
                // Speed is the closing distance divided by the time since the pinch began.
                float pinchSpeed = distanceDelta / pinchTime;
                
                if (pinchSpeed < MIN_PINCH_SPEED)
                {
                    Debug.Log("EC MPPWhitehead: Speed too slow: " + pinchSpeed);
                    return;
                }

                // Fraction of pinches done, counting this one. With 3 required and none done,
                // scale is 1/3, the target size is base - 0.133 and alpha is about 0.83; the last
                // pinch reaches base - 0.4 and alpha 0.5.
                float scale = (m_popProgress + 1) / (float)m_pinchesReqToPop;

                float whScaleWidthGoal = m_baseScale - 0.4f * scale;
                m_whiteHeadSprites[0].transform.DOScale(whScaleWidthGoal, 0.5f);


                float whTransparencyScaleGoal = 1f - 0.5f * scale;
                GetComponent<SpriteRenderer>().DOFade(whTransparencyScaleGoal, 1f);

                // Pinches before the last one reset the pinch and pause input until progress
                // updates. The last one switches to the squeeze and falls into the stage-two block
                // during this same call.
                if (m_popProgress < m_pinchesReqToPop - 1)
                {
                    m_firstTouchLocation1 = Vector2.zero;
                    m_firstTouchLocation2 = Vector2.zero;
                    m_isPinching = false;
                    m_isActive = false;
                    UpdateProgress();
                } else
                {
                    m_finalSqueeze = true;
                    GameManager.OnHalfwaySqueezed();
                }
            }
            #endregion

            #region Stage 2 Pinch
            // In stage two the fingers must be within 30% of the outer radius, not moving apart
            // and centred on the pimple; there is no minimum distance or speed check.
            if (m_finalSqueeze)
            {
                Debug.DrawLine(point1, point2, Color.white);

                if (fDistance > (m_outerCollider.radius * 0.3f))
                {
                    Debug.Log("EC MPPWhitehead: Pinch out of pimple area");
                    return;
                }
                if (fDistance > m_initialDistance)
                {
                    Debug.Log(string.Format("MPPWhitehead: Fingers moved away from init distance : {0} > {1}", fDistance, m_initialDistance));
                    return;
                }
                Vector2 fingerCenter = Vector2.Lerp(point1, point2, 0.5f);

                Debug.DrawLine(m_camera.transform.position, fingerCenter, Color.magenta);
                // Temporarily make the inner collider radius bigger
                float initInnerRadius = m_innerCollider.radius;
                m_innerCollider.radius *= 1.2f;
                if (!m_innerCollider.OverlapPoint(fingerCenter))
                {
                    Debug.Log("EC MPPWhitehead: Fingers center different from pimple center: " + fingerCenter);
                    // Restore the radius
                    m_innerCollider.radius = initInnerRadius;
                    return;
                }

                // Restore the radius
                m_innerCollider.radius = initInnerRadius;

                float pinchTime = Time.time - m_timeOfFirstTouch;
                float distanceDelta = Mathf.Abs(m_initialDistance - fDistance);
                float pinchSpeed = distanceDelta / pinchTime;


                if (m_emittedPoints < m_totalPointsToEmit)
                {
                    // Squeeze strength t is speed divided by SQUEEZE_SPEED_CEILING, clamped to
                    // 0..1. The interval falls from 0.024 s at t=0 to about 0.0079 s at t=1, and
                    // the point count rises from 10 to 30. A speed of 0.375 gives t=0.5, about
                    // 0.016 s and 20 points.
                    float timeBtwnGenMin = WAIT_BTWN_GENERATE - ((WAIT_BTWN_GENERATE * 0.67f) * Mathf.Clamp01(pinchSpeed / SQUEEZE_SPEED_CEILING));
                    int pointsToGen = POINTS_PER_GEN + (int)(20f * Mathf.Clamp01(pinchSpeed / SQUEEZE_SPEED_CEILING));

                    // An idle strand starts a base batch of 10; a running one is restarted only if
                    // this squeeze gives a shorter interval than the current one.
                    if (!m_easyCheesePus.IsCoroutineRunning)
                    {
                        m_emittedPoints += POINTS_PER_GEN;
                        m_currentBtwnTimer = WAIT_BTWN_GENERATE;
                        m_easyCheesePus.ActivatePus(POINTS_PER_GEN, m_currentBtwnTimer);
                        MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.EasyCheeseOut);
                    }
                    else if (timeBtwnGenMin < m_currentBtwnTimer)
                    {
                        m_emittedPoints += pointsToGen;

                        m_currentBtwnTimer = timeBtwnGenMin;
                        m_easyCheesePus.ActivatePus(pointsToGen, m_currentBtwnTimer);
                    }

                }
                else if (!m_easyCheesePus.IsCoroutineRunning)
                {
                    // Reached once the budget is spent and the last batch has ended, so the strand
                    // is closed only after it has stopped growing.
                    m_isActive = false;
                    Complete();
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// SetLastPoint runs as a coroutine of this whitehead rather than of the strand, while both
    /// renderers fade over 0.5 s.
    /// </summary>
    public virtual void Complete() {
        // First, tweens the whitehead sprite out of the scene
        m_whiteHeadSprites[0].GetComponent<SpriteRenderer>().DOFade(0f, 0.5f);
        GetComponent<SpriteRenderer>().DOFade(0f, 0.5f);
        // Closes the line to the whitehead's center, which then updates the progress
        StartCoroutine(m_easyCheesePus.SetLastPoint());
    }

    /// <summary>
    /// Called after stage-one pinches and again after the strand closes. When m_popProgress is one
    /// short of the required count, as it is once the squeeze starts, it counts the final step and
    /// schedules OnPimplePopSuccess. Otherwise it sends a 10-point burst and runs
    /// base.UpdateProgress after UPDATE_DELAY through UpdateHelper.
    /// </summary>
    public override void UpdateProgress()
    {
        MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.EasyCheeseOut);
        m_pimplePinched = true;
        if (m_popProgress == m_pinchesReqToPop - 1)
        {
            m_popProgress++;
            PlayGoodSFX();
            GameManager.OnPimpleSuccessStart();
            Invoke("OnPimplePopSuccess", SQUEEZE_SPEED_CEILING);
        }
        else
        {
            m_easyCheesePus.ActivatePus(POINTS_PER_GEN, WAIT_BTWN_GENERATE);
            Invoke("UpdateHelper", UPDATE_DELAY);
        }
    }

    /// <summary>
    /// Gives Invoke, which takes a method name, a way to reach the base UpdateProgress.
    /// </summary>
    private void UpdateHelper()
    {
        base.UpdateProgress();
    }
}
