/*
 * Drives a pimple made of two joined whiteheads, a big twin and a small twin, each with its own
 * stage sprites, inner collider and stage counter. A two-finger pinch centred on a twin advances
 * that twin through SwitchStages or SwitchTwinStages, while single taps only call Hurt. The small
 * twin must reach Stage3 first. Until then a pinch on the big twin only reports a squeeze and
 * calls Hurt. After that, pinches advance the big twin up to a randomly chosen end stage, which
 * pops it and frees a draggable kernel. Pinch handling clears m_isActive before each stage switch,
 * and the switch's tween callback restores it; the final big-twin stage pops instead.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MPPConjoinedTwinsWH : MPPWhitehead
{
    /// <summary>
    /// Small twin's current stage, also used as the index into m_smallTwinSprites; once it reaches
    /// Stage3 the big twin becomes pinchable.
    /// </summary>
    protected WhiteHeadStage m_currentTwinStage;
    /// <summary>
    /// Big-twin stage at which the pimple pops, picked in Awake; Random.Range(3, 6) over ints
    /// yields 3, 4 or 5 before the cast.
    /// </summary>
    protected WhiteHeadStage m_endStage;

    [SerializeField]
    protected GameObject[] m_smallTwinSprites;
    [SerializeField]
    protected GameObject m_endWHSprite;
    [SerializeField]
    protected GameObject m_kernel;
    [SerializeField]
    protected GameObject m_bigTwinBase;
    [SerializeField]
    protected GameObject m_smallTwinBase;
    [SerializeField]
    protected CircleCollider2D m_twinInnerCollider;

    /// <summary>
    /// Local x scales of each twin's first sprite, captured in Awake; stage scales are computed as
    /// offsets from these and Reset restores them.
    /// </summary>
    private float m_bigTwinStartScale;
    private float m_smallTwinStartScale;

    /// <summary>
    /// Z-axis strength for the kernel's rotation shake in SwitchTwinStages.
    /// </summary>
    protected Vector3 m_shakeStrength = new Vector3(0, 0, 35f);

    /// <summary>
    /// Reached from SwitchStages' final-stage callback: fades both bases and both first sprites
    /// over one second and turns input off while the kernel is unmasked and made draggable.
    /// </summary>
    public override void OnPimplePopSuccess()
    {
        m_isActive = false;

        m_bigTwinBase.GetComponent<SpriteRenderer>().DOFade(0, 1.0f);
        m_whiteHeadSprites[0].GetComponent<SpriteRenderer>().DOFade(0, 1.0f);
        m_smallTwinBase.GetComponent<SpriteRenderer>().DOFade(0, 1.0f);
        m_smallTwinSprites[0].GetComponent<SpriteRenderer>().DOFade(0, 1.0f);

        // Enable the kernel and the drag script
        m_kernel.GetComponent<Collider2D>().enabled = true;
        m_kernel.GetComponent<Draggable>().enabled = true;

        // Disable the mask
        m_kernel.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;

        // Hands the rest of the success sequence to GameManager's coroutine with this pimple's
        // type and required flag.
        GameManager.StartCoroutine(GameManager.OnPimpleSuccess(m_pimpleType, m_isRequired));
    }

    /// <summary>
    /// Turns on both inner colliders so taps and pinch midpoints can be tested, then registers for
    /// input and reports the engagement.
    /// </summary>
    public override void OnPimpleEngaged()
    {
        m_innerCollider.gameObject.SetActive(true);
        m_twinInnerCollider.gameObject.SetActive(true);

        // While the small twin is unfinished, the big twin's first sprite is dimmed to 25% so the
        // small one stands out; after Stage3 it stays fully visible.
        if (m_currentTwinStage != WhiteHeadStage.Stage3)
            m_whiteHeadSprites[0].GetComponent<SpriteRenderer>().DOFade(0.25f, 0.5f);

        m_isActive = true;

        MonoSingleton<MPPInputManager>.instance.AddReceiver(this);
        GameManager.OnPimpleEngaged(this);
    }

    public override void OnPimpleDisengaged()
    {
        GameManager.OnPimpleDisengaged();

        m_innerCollider.gameObject.SetActive(false);
        m_twinInnerCollider.gameObject.SetActive(false);
        m_isActive = false;

        // The big twin already reached its end stage, so the pimple is done: the remaining sprites
        // fade and the object is destroyed when the end sprite's fade completes.
        if (m_currentStage == m_endStage)
        {
            m_smallTwinSprites[(int)m_currentTwinStage].GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
            m_endWHSprite.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(DestroySelf);
        }
        else
        {
            // Undoes the 25% dimming from OnPimpleEngaged; at Stage3 the sprite was never dimmed.
            if (m_currentTwinStage < WhiteHeadStage.Stage3)
            {
                m_whiteHeadSprites[0].GetComponent<SpriteRenderer>().DOFade(1, 0.5f);
            }
        }

        MonoSingleton<MPPInputManager>.instance.RemoveReceiver(this);
    }

    protected override void Awake()
    {
        m_currentStage = WhiteHeadStage.Stage1;
        m_currentTwinStage = WhiteHeadStage.Stage1;
        
        m_endStage = (WhiteHeadStage)Random.Range(3, 6);

        // Zero-duration tweens act as instant assignments, placing the kernel at local y -1.25
        // with a random tilt of up to 10 degrees.
        m_kernel.transform.DOLocalMoveY(-1.25f, 0);
        m_kernel.transform.DOLocalRotate(new Vector3(0, 0, Random.Range(-10f, 10f)), 0);

        // Read before any stage tween has changed the scales, so these are the authored sizes.
        m_bigTwinStartScale = m_whiteHeadSprites[0].transform.localScale.x;
        m_smallTwinStartScale = m_smallTwinSprites[0].transform.localScale.x;
    }

    /// <summary>
    /// Returns both twins to Stage1 so the pimple can be replayed; zero-duration tweens here are
    /// instant assignments.
    /// </summary>
    public override void Reset()
    {
        GetComponent<SpriteRenderer>().DOFade(1, 0);
        m_bigTwinBase.GetComponent<SpriteRenderer>().DOFade(1, 0);
        
        // Only the big twin's current sprite is hidden here. Later sprites are deactivated by
        // SwitchStages when they are left, and the first one is reactivated and rescaled just
        // below.
        m_whiteHeadSprites[(int)m_currentStage].GetComponent<SpriteRenderer>().DOFade(0, 0);
        m_whiteHeadSprites[(int)m_currentStage].SetActive(false);
        
        m_currentStage = WhiteHeadStage.Stage1;

        //Reset the bigger twin
        m_whiteHeadSprites[(int)m_currentStage].SetActive(true);
        m_whiteHeadSprites[(int)m_currentStage].GetComponent<SpriteRenderer>().DOFade(1, 0);
        m_whiteHeadSprites[(int)m_currentStage].transform.DOScale(new Vector3(m_bigTwinStartScale, m_bigTwinStartScale, 1), 0);
        // Reapplies the engaged 25% dimming over half a second after the instant full fade-in
        // above.
        m_whiteHeadSprites[(int)m_currentStage].GetComponent<SpriteRenderer>().DOFade(0.25f, 0.5f);

        //Reset the smaller twin
        m_smallTwinBase.GetComponent<SpriteRenderer>().DOFade(1, 0);

        // Same cleanup for the small twin's current sprite before its stage is cleared.
        m_smallTwinSprites[(int)m_currentTwinStage].GetComponent<SpriteRenderer>().DOFade(0, 0);
        m_smallTwinSprites[(int)m_currentTwinStage].SetActive(false);

        // So last time if we finished was a medium bigtw then:
        if (m_currentTwinStage > WhiteHeadStage.Stage1)
        {
            // If the end state is medium big twin we didn't scale down
            if(m_currentTwinStage == WhiteHeadStage.Stage3)
                m_smallTwinSprites[(int)m_currentTwinStage].transform.DOScale(m_smallTwinSprites[(int)m_currentTwinStage].transform.localScale.x / 1.33f, 0);

            // Undoes the 1.33x growth SwitchTwinStages gives each sprite as it appears. Sprite 1
            // is always shrunk back once the twin has left Stage1, and the current sprite too when
            // the twin had reached Stage3.
            m_smallTwinSprites[1].transform.DOScale(m_smallTwinSprites[1].transform.localScale.x / 1.33f, 0);
        }

        // The stage must be cleared before it is reused as the index for the small twin's first
        // sprite.
        m_currentTwinStage = WhiteHeadStage.Stage1;
        m_smallTwinSprites[(int)m_currentTwinStage].SetActive(true);
        m_smallTwinSprites[(int)m_currentTwinStage].GetComponent<SpriteRenderer>().DOFade(1, 0);
        m_smallTwinSprites[(int)m_currentTwinStage].transform.DOScale(new Vector3(m_smallTwinStartScale, m_smallTwinStartScale, 1), 0);
        m_whiteHeadSprites[0].GetComponent<SpriteRenderer>().DOFade(0.25f, 0.5f);

        // Drops the kernel back to its Awake height, removing the +1 per stage gained in
        // SwitchTwinStages.
        m_kernel.transform.DOLocalMoveY(-1.25f, 0);
        m_isActive = true;
        m_hurtcount = 0;
    }

    /// <summary>
    /// A tap on either inner collider only calls Hurt. A tap on the big twin while the small one is
    /// unfinished also reports a larger-pimple squeeze. Returns false on the first touch that lands
    /// on a twin, and true when none does or the pimple is inactive.
    /// </summary>
    public override bool OnTouchesBegan(List<TouchEvent> p_touches)
    {
        if (m_isActive)
        {
            foreach (var touchIndex in p_touches)
            {
                Vector2 touch = m_camera.ScreenToWorldPoint(touchIndex.TouchPos);

                // Has this tap happened on pimple area
                if (m_innerCollider.OverlapPoint(touch) || m_twinInnerCollider.OverlapPoint(touch))
                {
                    StartCoroutine(Hurt());

                    // Media big twin?
                    if (m_currentTwinStage < WhiteHeadStage.Stage3)
                    {
                        if(m_innerCollider.OverlapPoint(touch))
                            GameManager.OnLargerPimpleSqueezed();
                    }

                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Recognises a two-finger pinch around a twin and advances that twin's stage. A pinch
    /// qualifies only if neither finger rests on a twin, the finger gap stays within the outer
    /// collider's radius and never exceeds the starting gap, and the midpoint lies on a twin. The
    /// fingers must also close by at least MIN_PINCH_DISTANCE at MIN_PINCH_SPEED or faster.
    /// </summary>
    public override void OnTouchesHeld(List<TouchEvent> p_touches)
    {
        if (m_isActive)
        {
            // If there are two fingers on the phone screen
            if (p_touches.Count == 2)
            {
                // m_isPinching keeps the starting positions, gap and time from being overwritten
                // on later frames; this class clears it after a successful stage switch, so the
                // next pinch records them afresh.
                if (!m_isPinching) // Initialization - Performed once
                {
                    m_firstTouchLocation1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
                    m_firstTouchLocation2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);
                    m_initialDistance = Vector2.Distance(m_firstTouchLocation1, m_firstTouchLocation2);
                    m_timeOfFirstTouch = Time.time;

                    // The stage-switch methods set m_pimplePinched, so once a pinch has advanced a
                    // stage its later frames are ignored until re-initialisation.
                    m_pimplePinched = false;
                    m_isPinching = true;
                }

                // If the fingers are on the pimple area, do nothing
                foreach (var touch in p_touches)
                {
                    Vector2 touchPos = m_camera.ScreenToWorldPoint(touch.TouchPos);

                    // Fingers resting on a twin itself count as a press, not a pinch.
                    if (m_innerCollider.OverlapPoint(touchPos) || m_twinInnerCollider.OverlapPoint(touchPos))
                    {
                        return;
                    }
                }

                // Check if were pinching the pimple
                if (p_touches.Count == 2 && !m_pimplePinched)
                {
                    Vector2 position1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
                    Vector2 position2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);

                    float currentDistance = Vector2.Distance(position1, position2);

                    // Max pinching distance
                    Debug.DrawLine(position1, position2, Color.black);
                    // Example: with an outer radius of 2, fingers 2.5 units apart are rejected
                    // even while closing.
                    if (currentDistance > m_outerCollider.radius)
                    {
                        Debug.Log("MPPConjoinedTwinsWH: Pinch out of pimple area");
                        return;
                    }
                    // Fingers spreading apart can't count as a squeeze.
                    if (currentDistance > m_initialDistance)
                    {
                        Debug.Log("MPPConjoinedTwinsWH: Fingers moved away from init distance : " + currentDistance + " > " + m_initialDistance);
                        return;
                    }

                    // Find the middle point and check if the fingers are on the pimple
                    Vector2 middlePoint = Vector2.Lerp(position1, position2, 0.5f);
                    Debug.DrawLine(m_camera.transform.position, middlePoint, Color.magenta);

                    // Enlarge both inner colliders slightly while testing the middle point
                    float previousInnerRadius = m_innerCollider.radius;
                    float previousTwinInnerRadius = m_twinInnerCollider.radius;

                    // Every branch below restores the saved radii before continuing or returning,
                    // because the same colliders are used unscaled for the finger and tap tests.
                    m_innerCollider.radius *= 1.2f;
                    m_twinInnerCollider.radius *= 1.2f;

                    // Fingers are not on the pimple ( center )
                    if (!m_innerCollider.OverlapPoint(middlePoint) && !m_twinInnerCollider.OverlapPoint(middlePoint))
                    {
                        Debug.Log("MPPConjoinedTwinsWH: Fingers center different from pimple centers: " + middlePoint);
                        m_innerCollider.radius = previousInnerRadius;
                        m_twinInnerCollider.radius = previousTwinInnerRadius;
                        return;
                    }
                    else
                    {
                        // We were pinching the bigger twin
                        if (m_innerCollider.OverlapPoint(middlePoint))
                        {
                            // The big twin is tested first, so a midpoint inside both enlarged
                            // colliders counts as a big-twin pinch.
                            m_innerCollider.radius = previousInnerRadius;
                            m_twinInnerCollider.radius = previousTwinInnerRadius;
                            // The one with the heart
                            if (m_currentTwinStage == WhiteHeadStage.Stage3)
                            {
                                // Pinch distance is how far the fingers closed. Example: from 1.5
                                // apart to 0.9 is 0.6, and over 0.3 s that gives a speed of 2.
                                float pinchDistance = Mathf.Abs(m_initialDistance - currentDistance);

                                if (pinchDistance < MIN_PINCH_DISTANCE)
                                {
                                    Debug.Log("MPPConjoinedTwinsWH: Pinch too short: " + pinchDistance);
                                    return;
                                }

                                float timeElapsed = Time.time - m_timeOfFirstTouch;
                                float pinchSpeed = pinchDistance / timeElapsed;

                                if (pinchSpeed < MIN_PINCH_SPEED)
                                {
                                    Debug.Log("MPPConjoinedTwinsWH: Speed too slow: " + pinchSpeed);
                                    return;
                                }

                                // If it was a successful pinch
                                if (m_currentStage < m_endStage)
                                {
                                    // The big twin stops advancing at m_endStage; SwitchStages to
                                    // that stage starts the pop.
                                    Debug.LogWarning("MPPConjoinedTwinsWH: Success!");

                                    // Clearing m_isPinching forces a fresh start for the next
                                    // pinch; m_isActive stays false until the stage tween
                                    // completes.
                                    m_firstTouchLocation1 = Vector2.zero;
                                    m_firstTouchLocation2 = Vector2.zero;
                                    m_isPinching = false;
                                    m_isActive = false;

                                    // Next stage
                                    SwitchStages(m_currentStage + 1);
                                }
                                else
                                {
                                    Debug.LogWarning("Last stage found!");
                                }
                            }
                            else
                            {
                                // Small twin not finished yet: a valid pinch on the big twin
                                // doesn't advance it.
                                float pinchDistance = Mathf.Abs(m_initialDistance - currentDistance);

                                if (pinchDistance < MIN_PINCH_DISTANCE)
                                {
                                    Debug.Log("MPPConjoinedTwinsWH: Pinch too short: " + pinchDistance);
                                    return;
                                }

                                float timeElapsed = Time.time - m_timeOfFirstTouch;
                                float pinchSpeed = pinchDistance / timeElapsed;

                                if (pinchSpeed < MIN_PINCH_SPEED)
                                {
                                    Debug.Log("MPPConjoinedTwinsWH: Speed too slow: " + pinchSpeed);
                                    return;
                                }

                                // If it's not the one with the heart, then just shake the whole thing
                                GameManager.OnLargerPimpleSqueezed();
                                StartCoroutine(Hurt());
                            }
                        }
                        // We were pinching the smaller twin
                        else
                        {
                            // Midpoint lies only in the small twin's enlarged collider.
                            m_innerCollider.radius = previousInnerRadius;
                            m_twinInnerCollider.radius = previousTwinInnerRadius;

                            float pinchDistance = Mathf.Abs(m_initialDistance - currentDistance);

                            if (pinchDistance < MIN_PINCH_DISTANCE)
                            {
                                Debug.Log("MPPConjoinedTwinsWH: Pinch too short: " + pinchDistance);
                                return;
                            }

                            float timeElapsed = Time.time - m_timeOfFirstTouch;
                            float pinchSpeed = pinchDistance / timeElapsed;

                            if (pinchSpeed < MIN_PINCH_SPEED)
                            {
                                Debug.Log("MPPConjoinedTwinsWH: Speed too slow: " + pinchSpeed);
                                return;
                            }

                            // If the pimple has more stage to unlock
                            if (m_currentTwinStage < WhiteHeadStage.Stage3)
                            {
                                // Reaching Stage3 is finished off in SwitchTwinStages' completion
                                // callback.
                                Debug.LogWarning("MPPConjoinedTwinsWH: Success!");

                                m_firstTouchLocation1 = Vector2.zero;
                                m_firstTouchLocation2 = Vector2.zero;
                                m_isPinching = false;
                                m_isActive = false;

                                // Input stays off until SwitchTwinStages' tween callback sets
                                // m_isActive again.
                                SwitchTwinStages(m_currentTwinStage + 1);
                            }
                            else
                            {
                                Debug.LogWarning("Last stage for this pimple found!");
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the whole pimple to a random angle between -180 and 180 degrees at once, and gives both
    /// twin bases the opposite local rotation so they don't turn with the rest.
    /// </summary>
    public override void RotateAtRandomValue()
    {
        float angleToRotate = Random.Range(-180.0f, 180.0f);

        Vector3 anti = new Vector3(0, 0, angleToRotate);

        this.transform.DORotate(anti, 0);

        m_smallTwinBase.transform.DOLocalRotate(-anti, 0);
        m_bigTwinBase.transform.DOLocalRotate(-anti, 0);
    }

    /// <summary>
    /// Advances the big twin to p_nextStage. The base fades toward 1.33 minus next/end: with end 5
    /// and next 2 that is 0.93. The first sprite shrinks by 0.08 per stage: with start scale 1 and
    /// next 3 that is 0.76.
    /// </summary>
    protected override void SwitchStages(WhiteHeadStage p_nextStage)
    {
        GameObject currentObj = m_whiteHeadSprites[(int)m_currentStage];
        GameObject nextObj;

        // Stops the rest of the current pinch from triggering another switch.
        m_pimplePinched = true;

        MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.TwinOut);

        m_bigTwinBase.GetComponent<SpriteRenderer>().DOFade(1.33f - (int)p_nextStage / (float)m_endStage, 0.5f);

        // We can animate the TOP/BOTTOM with DOTween
        float newScale = m_bigTwinStartScale - 0.08f * (int)p_nextStage;
        if (p_nextStage == m_endStage)
        {
            // Zoom out the big pimple to emphasize it's going to fade out
            m_whiteHeadSprites[0].transform.DOScale(new Vector3(newScale, newScale, 1), 0.5f);

            // GameManager learns the pop is starting before the fade; OnPimplePopSuccess runs only
            // after it.
            GameManager.OnPimpleSuccessStart();

            // Fade the last stage so I can make the pimple disappear [ big twin, no need to spawn kernel ]
            nextObj = m_endWHSprite;
            currentObj.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(() => {
                currentObj.SetActive(false);
                // m_currentStage is updated only when the fade completes, so the m_endStage checks
                // in OnPimpleDisengaged and GetSqueezablePoint become true after the animation.
                m_currentStage = p_nextStage;
                    
                OnPimplePopSuccess();
            });
        }
        else
        {
            // Leaving Stage1 only shrinks the first sprite and keeps it active, while later stages
            // fade the current sprite out; either way nextObj fades in at the end of the method.
            nextObj = m_whiteHeadSprites[(int)p_nextStage];

            // Unlocking the first stage of the big pimple
            if (m_currentStage == WhiteHeadStage.Stage1)
            {
                // Scale down the first one
                currentObj.transform.DOScale(new Vector3(newScale, newScale, 1), 0.5f).OnComplete(() =>
                {
                    // Play stupid SFX when fading out old stage
                    m_currentStage = p_nextStage;
                    PlayGoodSFX();

                    // Input returns only after the transition, ending the pause that began when
                    // the pinch cleared m_isActive.
                    m_isActive = true;
                });
            }
            else
            {
                // Zoom out the big pimple to emphasize it's going to fade out
                m_whiteHeadSprites[0].transform.DOScale(new Vector3(newScale, newScale, 1), 0.5f);

                // Twin bigger pimple
                currentObj.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(() =>
                {
                    currentObj.SetActive(false);

                    // Play stupid SFX when fading out old stage
                    m_currentStage = p_nextStage;
                    PlayGoodSFX();

                    m_isActive = true;
                });
            }
        }

        // Activation happens when the tween starts, so the next sprite fades in from its current
        // alpha.
        nextObj.GetComponent<SpriteRenderer>().DOFade(1, 0.5f).OnStart(() => nextObj.SetActive(true));
    }

    /// <summary>
    /// Advances the small twin to p_nextTwinStage. Its base fades toward 1.33 minus half the stage
    /// value. The next sprite fades in while growing 1.33x, and the kernel is shaken and lifted by
    /// 1. The first sprite shrinks by 0.1625 per stage: with start 1 and next 2 that is 0.675.
    /// </summary>
    protected void SwitchTwinStages(WhiteHeadStage p_nextTwinStage)
    {
        GameObject currentObj = m_smallTwinSprites[(int)m_currentTwinStage];
        GameObject nextObj = m_smallTwinSprites[(int)p_nextTwinStage];

        m_smallTwinBase.GetComponent<SpriteRenderer>().DOFade(1.33f - (int)p_nextTwinStage / 2.0f, 0.5f);

        m_pimplePinched = true;

        // Chain transitions
        nextObj.GetComponent<SpriteRenderer>().DOFade(1, 0.5f).OnStart(() =>
        {
            // Animate nextState appearing
            nextObj.transform.DOScale(nextObj.transform.localScale.x * 1.33f, 0.5f);
            nextObj.SetActive(true);
        });

        // Unity's object truth test skips the kernel animation once the kernel has been destroyed.
        if (m_kernel)
        {
            // Shake the kernel and move it up
            m_kernel.transform.DOShakeRotation(0.25f, m_shakeStrength, 1, 90);
            m_kernel.transform.DOLocalMoveY(m_kernel.transform.localPosition.y + 1f, 0.25f);
        }

        float newScale = m_smallTwinStartScale - 0.1625f * (int)p_nextTwinStage;

        // We're transitioning from stage0 to stage1
        if (m_currentTwinStage == WhiteHeadStage.Stage1)
        {
            // The first transition only shrinks the first sprite, keeping it active, and plays its
            // own sound.
            MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.TwinSmallOut);
            // Let's change the scale of it first
            currentObj.transform.DOScale(new Vector3(newScale, newScale, 1), 0.5f).OnComplete(() =>
            {
                m_currentTwinStage = p_nextTwinStage;
                PlayGoodSFX();

                m_isActive = true;
            });
        }
        else
        {
            MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.BlackheadOut);
            // Zoom out the small pimple to emphasize it's going to fade out
            m_smallTwinSprites[0].transform.DOScale(new Vector3(newScale, newScale, 1), 0.5f);

            // Smaller pimple, no need to influence bigger one
            currentObj.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(() =>
            {
                currentObj.SetActive(false);

                // The stage is assigned after the fade, so the Stage3 check below and the restored
                // input happen together.
                m_currentTwinStage = p_nextTwinStage;
                PlayGoodSFX();

                m_isActive = true;
                
                // After the transition, the whole twin dissappears. Moves forward
                if (m_currentTwinStage == WhiteHeadStage.Stage3)
                {
                     // For gameplay purpose, we should make one invisible as well
                    m_whiteHeadSprites[0].GetComponent<SpriteRenderer>().DOFade(1, 0.5f);

                    // At Stage3 the small twin is finished. The big twin's first sprite returns to
                    // full opacity because pinches now target it. The small twin's first two
                    // sprites fade out before GameManager is told the halfway point is reached.
                    m_smallTwinSprites[0].GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
                    m_smallTwinSprites[1].GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(() => {
                        GameManager.OnHalfwaySqueezed();
                    });
                }
            });
        }
    }

    /// <summary>
    /// Returns the screen point the player should squeeze next. That is the big twin once
    /// m_popProgress is positive, the kernel when the big twin is at its end stage (zero if the
    /// kernel is gone), and otherwise the small twin's first sprite.
    /// </summary>
    public override Vector3 GetSqueezablePoint()
    {
        if (m_popProgress > 0)
        {
            return Camera.main.WorldToScreenPoint(m_whiteHeadSprites[0].transform.position);
        }
        else
        {
            if (m_currentStage == m_endStage)
            {
                if (m_kernel != null)
                {
                    return Camera.main.WorldToScreenPoint(m_kernel.transform.position);
                }

                return Vector3.zero;
            }
            else
            {
                return Camera.main.WorldToScreenPoint(m_smallTwinSprites[0].transform.position);
            }
        }
    }
}
