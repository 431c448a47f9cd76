/*
 * Whitehead pimple that is popped by touch through the input manager, with which it registers
 * while engaged. A finger landing on the inner collider hurts it, and once enough hurts accumulate
 * the pop fails. A two-finger pinch advances the stage if it closes inward within the outer
 * radius, centred on the inner collider and far and fast enough. SwitchStages tweens the stage
 * sprites and sets m_isActive again only when the tween completes, so input is ignored during
 * transitions. Reaching Stage4 starts the success flow, and disengaging at Stage4 fades the pimple
 * out and destroys it.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MPPWhitehead : PimpleImpl, ITouchReceiver
{
    /// <summary>
    /// Cast to int to index m_whiteHeadSprites, so the array needs an entry for every stage up to
    /// Stage4.
    /// </summary>
    protected WhiteHeadStage m_currentStage;

    [SerializeField] protected GameObject[] m_whiteHeadSprites;
    [SerializeField] protected CircleCollider2D m_outerCollider;
    [SerializeField] protected CircleCollider2D m_innerCollider;

    [SerializeField] private float CONDUCIVE_ANGLE_MIN = 30;
    [SerializeField] private float CONDUCIVE_ANGLE_MAX = 45;

    /// <summary>
    /// Both thresholds are in world units, distance and distance per second, because touches are
    /// converted with ScreenToWorldPoint.
    /// </summary>
    protected const float MIN_PINCH_DISTANCE = 0.05f;
    protected const float MIN_PINCH_SPEED = 0.8f;

    protected float m_initialDistance;
    protected float m_timeOfFirstTouch;
    /// <summary>
    /// Scale of the first stage sprite, read in Awake, from which SwitchStages shrinks and to which
    /// Reset restores.
    /// </summary>
    protected float m_baseScale;

    /// <summary>
    /// Set true by SwitchStages and cleared when a new pinch baseline is recorded, so a single
    /// pinch advances at most one stage.
    /// </summary>
    protected bool m_pimplePinched;

    protected Vector2 m_firstTouchLocation1;
    protected Vector2 m_firstTouchLocation2;
    protected bool m_isPinching;

    public override void OnPimplePopFail()
    {
        base.OnPimplePopFail();

        // Clearing the flag makes every touch callback return early.
        m_isActive = false;

        StartCoroutine(GameManager.OnPimpleFail());
    }

    public override void OnPimplePopSuccess()
    {
        base.OnPimplePopSuccess();

        m_whiteHeadSprites[0].GetComponent<SpriteRenderer>().DOFade(0, 1);

        GetComponent<SpriteRenderer>().DOFade(0, 1);

        m_isActive = false;
        // The coroutine runs on the GameManager, so it keeps running after this object is
        // destroyed.
        GameManager.StartCoroutine(GameManager.OnPimpleSuccess(m_pimpleType, m_isRequired));
    }

    public override void OnPimpleEngaged()
    {
        base.OnPimpleEngaged();

        m_innerCollider.gameObject.SetActive(true);

        m_isActive = true;
        // Registration lets the touch callbacks below arrive, and OnPimpleDisengaged removes it
        // again.
        MonoSingleton<MPPInputManager>.instance.AddReceiver(this);

        GameManager.OnPimpleEngaged(this);
    }

    public override void OnPimpleDisengaged()
    {
        base.OnPimpleDisengaged();

        m_innerCollider.gameObject.SetActive(false);
        m_isActive = false;

        // A whitehead that was fully squeezed fades over half a second and destroys itself and its
        // linked objects when the Stage4 sprite fade ends.
        if (m_currentStage == WhiteHeadStage.Stage4)
        {
            GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
            m_whiteHeadSprites[(int)WhiteHeadStage.Stage4].GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(DestroySelf);
        }

        MonoSingleton<MPPInputManager>.instance.RemoveReceiver(this);
    }

    protected virtual void Awake()
    {
        m_currentStage = WhiteHeadStage.Stage1;
        m_baseScale = m_whiteHeadSprites[0].transform.localScale.x;
    }

    protected virtual void Update()
    {
    }

    public override void Reset()
    {
        // Stage1 is already the resting state; for any later stage the own sprite is made opaque,
        // the current stage sprite is hidden and the Stage1 sprite is snapped back to base scale.
        if (m_currentStage != WhiteHeadStage.Stage1)
        {
            GetComponent<SpriteRenderer>().DOFade(1, 0);
            m_whiteHeadSprites[(int)m_currentStage].GetComponent<SpriteRenderer>().DOFade(0, 0);
            m_whiteHeadSprites[(int)m_currentStage].SetActive(false);
            m_currentStage = WhiteHeadStage.Stage1;
            m_whiteHeadSprites[(int)m_currentStage].transform.DOScale(m_baseScale, 0);
        }

        m_isActive = true;
        // Clearing the count gives a reset pimple the full number of hurts again.
        m_hurtcount = 0;
    }

    public override IEnumerator Hurt()
    {
        m_isActive = false;

        // The counter is pre-incremented, so with m_maxHurtCount 5 the fifth hurt fails the pop:
        // count 4 becomes 5, and 5 >= 5.
        if (++m_hurtcount >= m_maxHurtCount)
        {
            // OnHurt is started but not awaited, and m_isActive stays false because the pop has
            // failed.
            StartCoroutine(GameManager.OnHurt());
            OnPimplePopFail();
            yield return null;
        }
        else
        {
            // Below the limit the coroutine waits for OnHurt and then accepts input again.
            yield return GameManager.OnHurt();
            m_isActive = true;
        }
    }

    /// <summary>
    /// Empty on purpose here, so whiteheads keep their rotation.
    /// </summary>
    public override void RotateAtRandomValue()
    {
    }

    public virtual bool OnTouchesBegan(List<TouchEvent> p_touches)
    {
        // Returns false only when a touch hit the inner collider and a hurt was started.
        if (!m_isActive)
            return true;

        foreach (TouchEvent touch in p_touches)
        {
            if (m_innerCollider.OverlapPoint(m_camera.ScreenToWorldPoint(touch.TouchPos)))
            {
                StartCoroutine(Hurt());
                return false;
            }
        }

        return true;
    }

    public virtual void OnTouchesHeld(List<TouchEvent> p_touches)
    {
        if (!m_isActive)
            return;

        //record the starting positions when a new two-finger pinch begins
        if (p_touches.Count == 2 && !m_isPinching)
        {
            m_firstTouchLocation1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
            m_firstTouchLocation2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);
            m_initialDistance = Vector2.Distance(m_firstTouchLocation1, m_firstTouchLocation2);
            m_timeOfFirstTouch = Time.time;
            m_pimplePinched = false;
            m_isPinching = true;
        }

        foreach (TouchEvent touch in p_touches)
        {
            // Any finger resting on the inner collider hurts the pimple and ends this frame's
            // handling, so the pinch has to close around the pimple and not on it.
            if (m_innerCollider.OverlapPoint(m_camera.ScreenToWorldPoint(touch.TouchPos)))
            {
                StartCoroutine(Hurt());
                return;
            }
        }

        //exit if still not 2 touches or pimple is already pinched
        if (p_touches.Count == 2 && !m_pimplePinched)
        {
            Vector2 pinchLocation1 = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
            Vector2 pinchLocation2 = m_camera.ScreenToWorldPoint(p_touches[1].TouchPos);
            float pinchDistance = Vector2.Distance(pinchLocation1, pinchLocation2);

            Debug.DrawLine(pinchLocation1, pinchLocation2, Color.black);

            //exit if pinch was outside of pimple bounds
            if (pinchDistance > m_outerCollider.radius)
            {
                Debug.Log("MPPWhitehead: Pinch out of pimple area");
                return;
            }
            // exit if fingers are farther than initial position (debounce)
            else if (pinchDistance > m_initialDistance)
            {
                Debug.Log("MPPWhitehead: Fingers moved away from init distance : " + pinchDistance + " > " + m_initialDistance);
                return;
            }

            //check if touch distance is within small enough boundary of the pimple
            Vector2 center = Vector2.Lerp(pinchLocation1, pinchLocation2, 0.5f);
            Debug.DrawLine(m_camera.transform.position, center, Color.magenta);

            // The enlarged radius is used for this one test only and is restored on both branches.
            float origRadius = m_innerCollider.radius;
            m_innerCollider.radius *= 1.2f; //artificially increase the pimple so that users won't have to zoom down to pop whitehead
            if (!m_innerCollider.OverlapPoint(center))
            {
                Debug.Log("MPPWhitehead: Fingers center different from pimple center: " + center);
                m_innerCollider.radius = origRadius;
                return;
            }
            else
                m_innerCollider.radius = origRadius;

            //check if fulfills minimum pinch distance
            float minPinchDistance = MIN_PINCH_DISTANCE;
            float minPinchSpeed = MIN_PINCH_SPEED;

            // Example: a start gap of 0.30 and a current gap of 0.22 give a delta of 0.08, which
            // passes the 0.05 minimum.
            float distanceDelta = Mathf.Abs(m_initialDistance - pinchDistance);
            if (distanceDelta < minPinchDistance)
            {
                Debug.Log("MPPWhitehead: Pinch too short: " + distanceDelta);
                return;
            }

            //check if fulfills minimum pinch speed
            float timeDelta = Time.time - m_timeOfFirstTouch;
            // Average speed since the pinch began: 0.08 over 0.05 s is 1.6 and passes, while 0.08
            // over 0.2 s is 0.4 and fails. timeDelta cannot be zero here, because on the frame the
            // baseline is recorded the gap equals m_initialDistance and the short-pinch check has
            // already returned.
            float speed = distanceDelta / timeDelta;
            if (speed < minPinchSpeed)
            {
                Debug.Log("MPPWhitehead: Speed too slow: " + speed);
                return;
            }

            // all checks pass, proceed to move to next stage if still not at the last stage
            if (m_currentStage < WhiteHeadStage.Stage4)
            {
                Debug.Log("MPPWhitehead: Success!");

                m_firstTouchLocation1 = Vector2.zero;
                m_firstTouchLocation2 = Vector2.zero;
                m_isPinching = false;
                m_isActive = false; //wait for transition effecto to finish before accepting new change in input
                // Pop progress counts successful stage advances.
                ++m_popProgress;
                SwitchStages(m_currentStage + 1);
            }
            else
                Debug.LogWarning("Last stage found!");
        }
    }

    public virtual void OnTouchesReleased(List<TouchEvent> p_touches)
    {
        // Lifting any finger ends the pinch so the next two-finger hold sets a new baseline.
        m_isPinching = false;
    }

    private bool AngleIsConducive(Vector2 p_fingerLocation)
    {
        //mod 90 so that the filter only checks until 90 degrees
        float fingerToCenterAngle = Vector3.Angle(MonoSingleton<GlobalVars>.instance.VEC3_RIGHT, new Vector2(transform.position.x, transform.position.y) - p_fingerLocation) % 90;
        // Both bounds are exclusive, so a folded angle of exactly 30 (for example 120 % 90) is
        // rejected.
        return fingerToCenterAngle > CONDUCIVE_ANGLE_MIN && fingerToCenterAngle < CONDUCIVE_ANGLE_MAX;
    }

    protected virtual void SwitchStages(WhiteHeadStage p_nextStage)
    {
        // Set at once so nothing else in this pinch can advance again before the tween finishes.
        m_pimplePinched = true;

        GameObject currentObj = m_whiteHeadSprites[(int)m_currentStage];
        GameObject nextObj = m_whiteHeadSprites[(int)p_nextStage];

        // The target alpha falls by a third for each stage value: a stage value of 1 gives about
        // 1.0 and 3 gives about 0.33.
        GetComponent<SpriteRenderer>().DOFade(1.33f - ((int)p_nextStage / 3f), 0.5f);
        // The next sprite is activated only when its fade-in starts.
        nextObj.GetComponent<SpriteRenderer>().DOFade(1, 0.5f).OnStart(() =>
        {
            nextObj.SetActive(true);
        });

        // Shrinks by 0.13 per stage value, so a base of 1 with a stage value of 2 gives 0.74.
        float nextScale = m_baseScale - ((int)p_nextStage * 0.13f);

        // Leaving Stage1 scales the Stage1 sprite down instead of fading it, so it stays visible
        // beneath later stages.
        if (m_currentStage == WhiteHeadStage.Stage1)
        {
            MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.WhiteheadMid);
            currentObj.transform.DOScale(new Vector3(nextScale, nextScale, 1), 0.5f).OnComplete(() =>
            {
                // The stage changes and input resumes only when the tween completes.
                m_currentStage = p_nextStage;
                PlayGoodSFX();
                m_isActive = true;
                GameManager.OnHalfwaySqueezed();
            });
        }
        else
        {
            // On later transitions the Stage1 sprite keeps shrinking while the current stage
            // sprite fades out.
            m_whiteHeadSprites[(int)WhiteHeadStage.Stage1].transform.DOScale(new Vector3(nextScale, nextScale, 1), 0.5f);
            if (p_nextStage == WhiteHeadStage.Stage4)
            {
                MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.WhiteheadOut);
                // The game manager is told that success started as the last transition begins, and
                // OnPimplePopSuccess runs once the fade completes.
                GameManager.OnPimpleSuccessStart();
            }
            else
                MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.WhiteheadMid);

            currentObj.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(() =>
            {
                currentObj.SetActive(false);
                PlayGoodSFX();
                m_isActive = true;
                m_currentStage = p_nextStage;
                if (m_currentStage == WhiteHeadStage.Stage2)
                    GameManager.OnHalfwaySqueezed();
                else if (m_currentStage == WhiteHeadStage.Stage4)
                    OnPimplePopSuccess();
            });
        }
    }
}
