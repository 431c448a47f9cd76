/*
 * Runs a blackhead that squeezes out a long strand: each accepted two-finger pinch grows the child
 * strand by a share of its 48-point cap and then advances pop progress. Start picks the pinch
 * count and thresholds, the touch handlers reject hurts and bad pinches before calling
 * OnSuccessfulSqueeze, and IncreasePopProgress grows the strand and then calls UpdateProgress.
 * Disengaging after a pinch fades the sprite and strand and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MPPOldMegaTarToothpaste : Blackhead
{
    [SerializeField]
    private MPPOldMegaTTPus m_megaPus;
    /// <summary>
    /// Points added per pinch, set in Start so the required pinches together reach the strand's
    /// 48-point cap.
    /// </summary>
    private int m_pointsPerActivate;

    public override void OnPimplePopFail()
    {
        m_centerCollider.gameObject.SetActive(false);
        StartCoroutine(GameManager.OnPimpleFail());
    }

    public override void OnPimplePopSuccess()
    {
        m_isActive = false;
        m_centerCollider.gameObject.SetActive(false);
        Complete();
    }

    public override void OnPimpleDisengaged()
    {
        // After the base disengage, input and the center collider are turned off; if the last
        // gesture counted as a pinch, sprite and strand fade over 0.5 s and the object is
        // destroyed.
        base.OnPimpleDisengaged();

        m_centerCollider.gameObject.SetActive(false);
        m_isActive = false;
        MonoSingleton<MPPInputManager>.instance.RemoveReceiver(this);

        if (m_pimplePinched)
        {
            GetComponentInChildren<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete(DestroySelf);
            m_megaPus.FadeOutPus(0.5f);
        }
    }

    public override void Start()
    {
        // Six to eight pinches; points per pinch is ceil(48 / n): 6 gives 8, 7 gives 7 (49 asked
        // for, capped at 48) and 8 gives 6.
        m_pinchesReqToPop = Random.Range(6, 9);
        m_pointsPerActivate = Mathf.CeilToInt(48f / m_pinchesReqToPop);

        // needed for input
        m_camera = Camera.main;

        m_megaPus = GetComponentInChildren<MPPOldMegaTTPus>();

        // Thresholds for the pinch test: at least 0.06 units of closure at 0.96 units per second
        // or faster.
        m_pinchDistance = 0.06f;
        m_pinchSpeed = 0.96f;
    }

    public override void Reset()
    {
        // Restores the collider, input and an empty strand; the pinch count chosen in Start is
        // kept.
        m_centerCollider.gameObject.SetActive(true);
        m_isActive = true;
        m_megaPus.ResetPus();
        m_hurtcount = 0;
        m_popProgress = 0;
    }

    public override bool OnTouchesBegan(List<TouchEvent> p_touches)
    {
        // Returns false only when a touch hits the center collider and Hurt starts; otherwise
        // true.
        if (!m_isActive) return true;
        foreach(TouchEvent touch in p_touches)
        {
            // check for hurt by touch
            var touchPos = (Vector2)m_camera.ScreenToWorldPoint(touch.TouchPos);

            if (m_centerCollider.OverlapPoint(touchPos))
            {
                // Hurt
                StartCoroutine(Hurt());
                return false;
            }

        }
        return true;
    }

    public override void OnTouchesHeld(List<TouchEvent> p_touches)
    {
        if (!m_isActive) return;

        // pinch logic here
        if (p_touches.Count == 2 && !m_isPinching)
        {
            // These "previous" locations are set only here, at a gesture's first two-finger frame,
            // so later checks compare against the gesture's start.
            m_prevTouchLocFinger1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
            m_prevTouchLocFinger2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);

            // Get initial distance
            m_initialDistance = Vector2.Distance(m_prevTouchLocFinger1, m_prevTouchLocFinger2);

            // Getting time of first pinch sample.
            m_timeOfFirstTouch = Time.time;
            m_pimplePinched = false;
            m_isPinching = true;
        }

        // check for hurt by touch
        foreach (TouchEvent touch in p_touches)
        {
            var touchPos = (Vector2)m_camera.ScreenToWorldPoint(touch.TouchPos);

            if (m_centerCollider.OverlapPoint(touchPos))
            {
                // Hurt
                StartCoroutine(Hurt());
                return;
            }
        }

        // PINCH

        if (p_touches.Count == 2 && !m_pimplePinched && m_popProgress >= 0)
        {
            // Coincident start points would give a zero baseline, so the gesture is ignored.
            if (m_prevTouchLocFinger1 == m_prevTouchLocFinger2)
            {
                return;
            }

            m_currentTouchLocFinger1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
            m_currentTouchLocFinger2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);

            m_currentdistance = Vector2.Distance(m_currentTouchLocFinger1, m_currentTouchLocFinger2);

            // The pinch must fit inside the primary collider, be no wider than at the start, and
            // centre within the center collider scaled by m_circleRadiusMultiplier, whose radius
            // is restored on both exits.
            if (m_currentdistance > this.m_primaryCollider.radius)
            {
                Debug.Log(GetType().Name + ": Pinch out of pimple area");
                return;
            }

            // Check if fingers are moving towards each other
            if (m_currentdistance > Vector2.Distance(m_prevTouchLocFinger1, m_prevTouchLocFinger2))
            {
                Debug.Log(m_prevTouchLocFinger1 + " " + m_prevTouchLocFinger2);
                Debug.Log(GetType().Name + ": Fingers moving away (opposite of pinch) : " + m_currentdistance + " : " + Vector2.Distance(m_prevTouchLocFinger1, m_prevTouchLocFinger2));
                return;
            }

            Vector2 currentMidpoint = Vector2.Lerp(m_currentTouchLocFinger1, m_currentTouchLocFinger2, 0.5f);

            float tempRadius = m_centerCollider.radius;
            m_centerCollider.radius *= m_circleRadiusMultiplier;
            if (!m_centerCollider.OverlapPoint(currentMidpoint))
            {
                Debug.Log(GetType().Name + ": Fingers center different from pimple center: " + currentMidpoint);
                m_centerCollider.radius = tempRadius;
                return;
            }
            m_centerCollider.radius = tempRadius;

            // Closing 0.08 units in 0.05 s gives 1.6 units per second, passing both the 0.06
            // distance and 0.96 speed thresholds.
            float diffInPosition = Mathf.Abs(m_initialDistance - m_currentdistance);

            // Checking that pinch distance change is not too short.
            if (diffInPosition < m_pinchDistance)
            {
                Debug.Log(GetType().Name + ": Pinch too short: " + diffInPosition + " : " + m_initialDistance + " : " + m_currentdistance);
                return;
            }

            // Calculating time taken between the gestures.
            float timeTaken = Time.time - m_timeOfFirstTouch;

            // Calculating speed of pinch gesture.
            float speed = diffInPosition / timeTaken;

            // Checking that pinch speed is not too slow.
            if (speed < m_pinchSpeed)
            {
                Debug.Log(GetType().Name + ": Speed too slow: " + speed);
                return;
            }

            Debug.Log("Successful squeeze");
            OnSuccessfulSqueeze();
        }
    }

    /// <summary>
    /// Grows the strand by m_pointsPerActivate points, eight taking about 0.26 s at 0.033 s each,
    /// while waiting a fixed 0.5 s, then updates progress.
    /// </summary>
    public override IEnumerator IncreasePopProgress()
    {
        float progressDuration = 0.5f;

        m_megaPus.ActivatePus(m_pointsPerActivate);

        yield return new WaitForSeconds(progressDuration);

        UpdateProgress();
    }

    public void Update()
    {
    }
}
