/*
 * Runs a whitehead with a kernel object beneath it: the player pinches it through three sprite
 * stages, then pinches a random two to four more times to raise the kernel until it pops out as a
 * draggable object. Touches arrive once OnPimpleEngaged registers this object with the input
 * manager, and any touch on the inner collider hurts instead of counting. A valid pinch sets
 * m_isActive false and hands off to SwitchStages or UpdateProgress, whose tween callbacks advance
 * the stage or finish the pop. m_currentStage doubles as the index into m_whiteHeadSprites.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MPPNuttyCenterWH : MPPWhitehead
{
    [SerializeField]
    protected GameObject m_kernel;
    /// <summary>
    /// Pinches needed once in Stage3; Random.Range(2, 5) gives 2, 3 or 4, and it must stay non-zero
    /// because UpdateProgress divides by it.
    /// </summary>
    protected byte m_pinchesReqToPop;

    /// <summary>
    /// Starting x scales of sprites 2 and 3, kept so Reset and the stage tweens can scale relative
    /// to them and restore them.
    /// </summary>
    protected float m_basePusScale;
    protected float m_baseHoleScale;

    /// <summary>
    /// Minimum pinch speed in Stage3 only; being serialized, an inspector value replaces 1.064.
    /// </summary>
    [SerializeField]
    protected float KER_PINCH_SPEED = 1.064f;
    protected Vector3 m_shakeStrength = new Vector3(0, 0, 17.5f);

    protected override void Awake()
    {
        m_currentStage = WhiteHeadStage.Stage1;

        // randomize pinches req to pop here
        m_pinchesReqToPop = (byte)Random.Range(2, 5);

        // initial kernel starting position and rotation
        m_kernel.transform.DOLocalMoveY(-2.1f, 0f);
        // Zero-duration tweens apply at once: the kernel starts 2.1 units below its parent, tilted
        // anywhere from -17.5 to 17.5 degrees.
        m_kernel.transform.DORotate(new Vector3(0, 0, Random.Range(-17.5f, 17.5f)), 0f);

        m_baseScale = m_whiteHeadSprites[0].transform.localScale.x;
        m_basePusScale = m_whiteHeadSprites[2].transform.localScale.x;
        m_baseHoleScale = m_whiteHeadSprites[3].transform.localScale.x;
    }

    public override void Reset()
    {
        // While still in Stage1 only the counters and m_isActive are reset; the kernel's height
        // and tilt are left as they are.
        if (m_currentStage != WhiteHeadStage.Stage1)
        {
            // Stage3 or later has faded sprite 0 and resized sprites 2 and 3 in SwitchStages, so
            // their alpha and scales are put back first.
            if (m_currentStage >= WhiteHeadStage.Stage3)
            {
                m_whiteHeadSprites[0].GetComponent<SpriteRenderer>().DOFade(1f, 0f);
                m_whiteHeadSprites[1].transform.DOScale(m_basePusScale, 0f);
                m_whiteHeadSprites[2].transform.DOScale(m_basePusScale, 0f);
                m_whiteHeadSprites[3].transform.DOScale(new Vector3(m_baseHoleScale, m_baseHoleScale, 1), 0f);
            }

            // Hide the sprite of the stage being left, then restore Stage1's sprite to its
            // original scale; the tilt chosen in Awake is kept.
            m_whiteHeadSprites[(int)m_currentStage].GetComponent<SpriteRenderer>().DOFade(0f, 0f);
            m_whiteHeadSprites[(int)m_currentStage].SetActive(false);

            m_currentStage = WhiteHeadStage.Stage1;
            m_whiteHeadSprites[(int)m_currentStage].transform.DOScale(m_baseScale, 0f);

            // initial kernel starting position
            m_kernel.transform.DOLocalMoveY(-2.1f, 0f);
        }

        m_isActive = true;
        m_hurtcount = 0;
        m_popProgress = 0;
    }

    public override void OnPimplePopFail()
    {
        m_isActive = false;
        // deactivate stuff here
        StartCoroutine(GameManager.OnPimpleFail());
    }

    /// <summary>
    /// The kernel gets its collider and Draggable and stops being clipped by sprite masks. The
    /// success coroutine is hosted by GameManager, so it keeps running if this object is later
    /// destroyed or disabled.
    /// </summary>
    public override void OnPimplePopSuccess()
    {
        GetComponent<SpriteRenderer>().DOFade(0f, 1f);
        m_whiteHeadSprites[0].GetComponent<SpriteRenderer>().DOFade(0f, 1f);
        m_whiteHeadSprites[2].GetComponent<SpriteRenderer>().DOFade(0f, 1f);
        m_whiteHeadSprites[3].GetComponent<SpriteRenderer>().DOFade(0f, 1f);

        // Activate colliders and draggable of kernel
        m_kernel.GetComponent<Collider2D>().enabled = true;
        m_kernel.GetComponent<Draggable>().enabled = true;
        m_kernel.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;

        GameManager.StartCoroutine(GameManager.OnPimpleSuccess(m_pimpleType, m_isRequired));
    }

    public override void OnPimpleEngaged()
    {
        // initialize stuff here
        m_innerCollider.gameObject.SetActive(true);
        m_isActive = true;

        MonoSingleton<MPPInputManager>.instance.AddReceiver(this);
        GameManager.OnPimpleEngaged(this);
    }

    public override void OnPimpleDisengaged()
    {
        // deinitialize stuff here
        GameManager.OnPimpleDisengaged();

        m_innerCollider.gameObject.SetActive(false);
        m_isActive = false;
        // Only a fully popped pimple, in Stage3 with every required pinch done, fades out and
        // destroys itself on disengage; otherwise it stays for another attempt.
        if (m_currentStage == WhiteHeadStage.Stage3 && m_popProgress == m_pinchesReqToPop)
        {
            if (m_kernel)
            {
                m_kernel.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f);
            }
            GetComponent<SpriteRenderer>().DOFade(0f, 0.5f);
            m_whiteHeadSprites[(int)m_currentStage].GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete(DestroySelf);
        }
        MonoSingleton<MPPInputManager>.instance.RemoveReceiver(this);
    }

    /// <summary>
    /// Returns false only when a touch lands on the inner collider and Hurt starts; when inactive
    /// or when no touch hits it, returns true.
    /// </summary>
    public override bool OnTouchesBegan(List<TouchEvent> p_touches)
    {
        if (!m_isActive) return true;
        foreach (TouchEvent touch in p_touches)
        {
            // check for hurt by touch
            var touchPos = (Vector2)m_camera.ScreenToWorldPoint(touch.TouchPos);

            if (m_innerCollider.OverlapPoint(touchPos))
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
            // Baseline for the whole gesture, taken only while m_isPinching is false: at the first
            // two-finger frame or after a successful pinch clears the flag.
            m_firstTouchLocation1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
            m_firstTouchLocation2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);

            // Get initial distance
            m_initialDistance = Vector2.Distance(m_firstTouchLocation1, m_firstTouchLocation2);

            // Getting time of first pinch sample.
            m_timeOfFirstTouch = Time.time;
            // m_pimplePinched stops one gesture counting twice: SwitchStages and UpdateProgress
            // set it, and only a new baseline clears it.
            m_pimplePinched = false;
            m_isPinching = true;
        }

        // check for hurt by touch
        foreach (TouchEvent touch in p_touches)
        {
            var touchPos = (Vector2)m_camera.ScreenToWorldPoint(touch.TouchPos);

            if (m_innerCollider.OverlapPoint(touchPos))
            {
                // Hurt
                StartCoroutine(Hurt());
                return;
            }
        }

        // PINCH

        if (p_touches.Count == 2 && !m_pimplePinched)
        {

            Vector2 currentTouchLocation1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
            Vector2 currentTouchLocation2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);

            float distance = Vector2.Distance(currentTouchLocation1, currentTouchLocation2);

            Debug.DrawLine(currentTouchLocation1, currentTouchLocation2, Color.black);

            // The pinch must fit within the outer collider's radius and be no wider than the
            // baseline, so spreading the fingers never counts.
            if (distance > m_outerCollider.radius)
            {
                Debug.Log("MPPNuttyCenter: Pinch out of pimple area");
                return;
            }

            if (distance > m_initialDistance)
            {
                Debug.Log("MPPNuttyCenter: Fingers moved away from init distance : " + distance + " > " + m_initialDistance);
                return;
            }

            Vector2 currentMidpoint = Vector2.Lerp(currentTouchLocation1, currentTouchLocation2, 0.5f);

            Debug.DrawLine(m_camera.transform.position, currentMidpoint, Color.magenta);

            // The midpoint must fall inside the inner collider enlarged by 20%; the radius is
            // restored on both exits because the same collider serves the hurt checks.
            float tempRadius = m_innerCollider.radius;
            m_innerCollider.radius *= 1.2f;
            if (!m_innerCollider.OverlapPoint(currentMidpoint))
            {
                Debug.Log("MPPNuttyCenter: Fingers center different from pimple center: " + currentMidpoint);
                m_innerCollider.radius = tempRadius;
                return;
            }
            m_innerCollider.radius = tempRadius;

            // Determine the distance threshold and which speed metric to use.
            float minPinchDistance = MIN_PINCH_DISTANCE;
            float minPinchSpeed;
            // Only the speed threshold depends on the stage; the distance threshold is
            // MIN_PINCH_DISTANCE either way.
            if (m_currentStage == WhiteHeadStage.Stage3)
            {
                minPinchSpeed = KER_PINCH_SPEED;
            }
            else
            {
                minPinchDistance = MIN_PINCH_DISTANCE;
                minPinchSpeed = MIN_PINCH_SPEED;
            }

            // Calculating pinch distance change.
            float diffInPosition = Mathf.Abs(m_initialDistance - distance);

            // Checking that pinch distance change is not too short.
            if (diffInPosition < minPinchDistance)
            {
                Debug.Log("MPPNuttyCenter: Pinch too short: " + diffInPosition);
                return;
            }

            // Calculating time taken between the gestures.
            float timeTaken = Time.time - m_timeOfFirstTouch;

            // Calculating speed of pinch gesture.
            float speed = diffInPosition / timeTaken;

            // Speed is the closure since the baseline over the time since it: closing from 0.5 to
            // 0.3 units in 0.15 s gives 0.2 / 0.15 ≈ 1.33, enough for Stage3's 1.064.
            Debug.Log("Distance:" + diffInPosition + " , Speed:" + speed);

            // Checking that pinch speed is not too slow.
            if (speed < minPinchSpeed)
            {
                Debug.Log("MPPNuttyCenter: Speed too slow: " + speed);
                return;
            }

            Debug.LogWarning("MPPNuttyCenter: Success!");
            m_firstTouchLocation1 = Vector2.zero;
            m_firstTouchLocation2 = Vector2.zero;

            // Clearing m_isPinching makes the next two-finger frame take a fresh baseline;
            // clearing m_isActive blocks input until a tween callback turns it back on.
            m_isPinching = false;

            m_isActive = false;

            // Below Stage3 a pinch advances one stage; in Stage3 each pinch raises the kernel
            // until m_pinchesReqToPop is reached, after which pinches change nothing.
            if (m_currentStage < WhiteHeadStage.Stage3)
            {
                SwitchStages(m_currentStage + 1);
            }
            else if (m_popProgress < m_pinchesReqToPop)
            {
                UpdateProgress();
            }
        }
    }

    /// <summary>
    /// After the last kernel pinch the squeeze point is the kernel's screen position, or
    /// Vector3.zero once the kernel is null or destroyed, which Unity's null comparison covers.
    /// </summary>
    public override Vector3 GetSqueezablePoint()
    {
        if (m_popProgress == m_pinchesReqToPop)
        {
            if (m_kernel != null)
            {
                return Camera.main.WorldToScreenPoint(m_kernel.transform.position);
            }
            else
            {
                return Vector3.zero;
            }
        }
        else
        {
            return base.GetSqueezablePoint();
        }
    }

    protected override void SwitchStages(WhiteHeadStage p_nextStage)
    {
        m_pimplePinched = true;

        GameObject currentObj = m_whiteHeadSprites[(int)m_currentStage];
        GameObject nextObj = m_whiteHeadSprites[(int)p_nextStage];

        // The next sprite is activated when its 0.5 s fade-in starts; entering Stage3 also grows
        // it to m_basePusScale + 0.2.
        nextObj.GetComponent<SpriteRenderer>().DOFade(1f, 0.5f).OnStart(() =>
        {
            nextObj.SetActive(true);

            // sukuan na ng pus
            if (p_nextStage == WhiteHeadStage.Stage3)
            {
                nextObj.transform.DOScale(m_basePusScale + 0.2f, 0.5f);
            }
        });

        // Stage1's sprite shrinks 0.2 per stage value: with m_baseScale 1.0 and a next stage whose
        // value is 2, it tweens to 0.6.
        float nextScale = m_baseScale - ((int)p_nextStage * 0.2f);

        // m_currentStage changes only in the completion callbacks, so during the 0.5 s tween the
        // old stage stays current while input is off.
        if (m_currentStage == WhiteHeadStage.Stage1)
        {
            MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.NuttySplat);
            currentObj.transform.DOScale(new Vector3(nextScale, nextScale, 1f), 0.5f).OnComplete(delegate
            {
                m_currentStage = p_nextStage;
                PlayGoodSFX();
                m_isActive = true;
            });
        }
        else
        {
            MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.NuttyOut);
            // Leaving a later stage shrinks Stage1's sprite as the current one fades; going to
            // Stage3 also fades sprite 0 and shrinks hole sprite 3 by 0.2, which Reset puts back.
            m_whiteHeadSprites[(int)WhiteHeadStage.Stage1].transform.DOScale(new Vector3(nextScale, nextScale, 1f), 0.5f).OnStart( ()=> {
                if (p_nextStage == WhiteHeadStage.Stage3)
                {
                    float holeScale = m_baseHoleScale - 0.2f;
                    m_whiteHeadSprites[0].GetComponent<SpriteRenderer>().DOFade(0f, 0.5f);
                    m_whiteHeadSprites[3].transform.DOScale(new Vector3(holeScale, holeScale, 1f), 0.5f);
                }
            }) ;
            currentObj.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete(delegate
            {
                currentObj.SetActive(false);
                PlayGoodSFX();
                m_isActive = true;
                if (p_nextStage == WhiteHeadStage.Stage3)
                {
                    // GameManager hears of the halfway point only after the faded sprite has been
                    // regrown to the pus scale.
                    currentObj.transform.DOScale(m_basePusScale + 0.2f, 0.5f).OnComplete(delegate
                    {
                        GameManager.OnHalfwaySqueezed();
                    });
                }

                m_currentStage = p_nextStage;
            });
        }
    }

    public override int GetProgress()
    {
        return (int)m_currentStage;
    }

    /// <summary>
    /// Each Stage3 pinch shakes the kernel once and lifts it by 2.8 / m_pinchesReqToPop over 0.25
    /// s; with 4 pinches that is 0.7 each, taking it from -2.1 to 0.7.
    /// </summary>
    public override void UpdateProgress()
    {
        m_pimplePinched = true;

        m_kernel.transform.DOShakeRotation(0.25f, m_shakeStrength, 1);
        MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.NuttyMid);

        // GameManager is told success is starting as soon as the last pinch begins, before its
        // tween finishes.
        if ((m_popProgress+1) == m_pinchesReqToPop)
        {
            GameManager.OnPimpleSuccessStart();
        }

        m_kernel.transform.DOLocalMoveY(m_kernel.transform.localPosition.y + (2.8f / m_pinchesReqToPop), 0.25f).OnComplete(delegate
        {
            base.UpdateProgress();

            if (m_popProgress == m_pinchesReqToPop)
            {
                m_isActive = false;
                // Invoke looks the method up by name 0.25 s later, so renaming OnPimplePopSuccess
                // breaks this call.
                Invoke("OnPimplePopSuccess", 0.25f);
            }
        });
    }

    /// <summary>
    /// Left empty, so calling it does nothing for this type and the kernel keeps its Awake tilt.
    /// </summary>
    public override void RotateAtRandomValue()
    {
    }
}
