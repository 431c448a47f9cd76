/*
 * Runs a scab that the player peels off in stages by touch, built on PimpleImpl. Awake gathers the
 * peel colliders from the children, engaging turns them on and registers the scab as an input
 * receiver, and disengaging reverses both and, if the end stage was reached, fades the last sprite
 * before calling DestroySelf. While engaged, a touch that misses the current stage's peel point
 * but lands in one of m_hurtCircles runs Hurt, and enough hurts fail the scab. SwitchStages swaps
 * the visible sprite, advances m_popProgress and sets a flag that only a touch release clears,
 * while success and failure are reported to GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MPPScab : PimpleImpl, ITouchReceiver
{
    /// <summary>
    /// Its integer value is used directly as the index into m_scabSprites by SwitchStages and
    /// OnPimpleDisengaged, so the sprite array must follow the ScabStage order.
    /// </summary>
    protected ScabStage m_currentStage;

    /*
     * Index 0 - stage 1
     * Index 1 - stage 2
     * Index 2 - stage 3
     * ...
    */
    [SerializeField]
    protected GameObject[] m_scabSprites;

    /*
     * Contains colliders for the scabStages
     * Index 0 - scab end Stage for untoasted scabs, stage 5 for toasted
     * Index 1 - scab end Stage for half-peeled untoasted scabs, must slide completely on both for toasted
     * Index 2 - end scab collider for stage 3
     * Index 3 - end scab collider for toasted stage 4
     */ 
    [SerializeField]
    protected CircleCollider2D[] m_scabColliders;

    [SerializeField]
    protected Animator m_animator;

    [SerializeField]
    protected CircleCollider2D m_outerCollider;
    /// <summary>
    /// World-space point the current swipe is measured from; IsSwipingDownwardsLocally compares
    /// against it.
    /// </summary>
    protected Vector2 m_startingPoint;
    protected Vector2 m_currentPoint;

    /// <summary>
    /// Set by SwitchStages and cleared only by OnTouchesReleased, marking that the current touch
    /// has already changed the stage.
    /// </summary>
    protected bool m_stageSwitchedAlready;

    /// <summary>
    /// Colliders of parts already peeled; a new touch that misses the current peel point but lands
    /// in one of these triggers Hurt. Emptied on Reset.
    /// </summary>
    protected List<CircleCollider2D> m_hurtCircles;

    /// <summary>
    /// Stage at which disengaging fades out and destroys the scab; left as None here, and
    /// subclasses set their own final stage.
    /// </summary>
    protected ScabStage m_endStage = ScabStage.None;

    public override Vector3 GetSqueezablePoint()
    {
        // Uses the peel collider for the current progress, clamped to the last one: with six
        // colliders and m_popProgress 7, index min(5, 7) = 5 is used.
        return Camera.main.WorldToScreenPoint(m_scabColliders[Mathf.Min(m_scabColliders.Length - 1, m_popProgress)].transform.position);
    }

    public override void OnPimplePopFail()
    {
        base.OnPimplePopFail();
        // Deactivating before reporting makes OnTouchesBegan accept later touches without checking
        // them.
        m_isActive = false;
        StartCoroutine(GameManager.OnPimpleFail());
    }

    public override void OnPimplePopSuccess()
    {
        base.OnPimplePopSuccess();
        m_isActive = false;
        GameManager.StartCoroutine(GameManager.OnPimpleSuccess(m_pimpleType, m_isRequired));
    }

    public override void OnPimpleEngaged()
    {
        base.OnPimpleEngaged();
        // Turns on the peel colliders before registering for input, so the first touch can be
        // tested against them.
        ToggleInnerColliders(true);
        m_isActive = true;

        MonoSingleton<MPPInputManager>.instance.AddReceiver(this);
        GameManager.OnPimpleEngaged(this);
 
    }

    public override void OnPimpleDisengaged()
    {
        base.OnPimpleDisengaged();
        ToggleInnerColliders(false);
        m_isActive = false;

        // Only a scab left at m_endStage fades over 0.5 seconds and is then destroyed; at any
        // other stage it stays in place.
        if (m_currentStage == m_endStage)
        {
            GameObject finishedScab = m_scabSprites[(int)m_endStage];
            SpriteRenderer renderer = finishedScab.GetComponent<SpriteRenderer>();
            renderer.DOFade(0, 0.5f).OnComplete(DestroySelf);
        }

        MonoSingleton<MPPInputManager>.instance.RemoveReceiver(this);
    }

    public override int GetProgress()
    {
        // Always reports 0; stage progress is kept in m_popProgress instead.
        return 0;
    }

    protected virtual void Awake()
    {
        m_currentStage = ScabStage.Stage1;

        m_hurtCircles = new List<CircleCollider2D>();

        // The true argument also collects colliders on inactive children; the first entry found is
        // dropped and the rest replace any serialized m_scabColliders.
        var temp = new List<CircleCollider2D>(GetComponentsInChildren<CircleCollider2D>(true));
        temp.RemoveAt(0);
        m_scabColliders = temp.ToArray();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public override void Reset()
    {
        base.Reset();

        // Going through SwitchStages hides whichever stage sprite was showing and shows the Stage1
        // sprite.
        SwitchStages(ScabStage.Stage1);
        m_hurtCircles.Clear();
        m_isActive = true;
        m_hurtcount = 0;
    }

    public override IEnumerator Hurt()
    {
        // Input is blocked while the hurt plays, because OnTouchesBegan returns early when
        // inactive.
        m_isActive = false;

        // Pre-increment counts this hurt first: with m_maxHurtCount 3, the third hurt fails the
        // scab at once instead of waiting for OnHurt.
        if (++m_hurtcount >= m_maxHurtCount)
        {
            StartCoroutine(GameManager.OnHurt());
            OnPimplePopFail();
            // Waits one frame and ends without reactivating, since the pop has already failed.
            yield return null;
            yield break;
        }

        // Otherwise input resumes only after GameManager.OnHurt finishes.
        yield return GameManager.OnHurt();

        m_isActive = true;
    }

    #region Input handling

    //returns false if we've touched ourselves

    public bool OnTouchesBegan(List<TouchEvent> p_touches)
    {
        // While inactive the touch is accepted without any check or hurt.
        if (!m_isActive)
            return true;
        // Only the first touch's position is used, converted to world space and stored as the
        // swipe's start.
        m_startingPoint = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos); 

        // Check if the starting point touched a peel point
        if (!CheckIfTouchingPeelPoints(m_startingPoint))
        {
            Debug.LogWarning("MPPScab: Did not touch a peel point");

            foreach (var touch in p_touches)
            {
                // A start point outside the current peel point hurts only when it lies inside an
                // already-peeled collider; anywhere else the touch is still accepted.
                foreach (var circle in m_hurtCircles)
                {
                    if (circle.OverlapPoint(m_startingPoint))
                    {
                        StartCoroutine(Hurt());
                        return false;
                    }
                }
            }
        }

        // Reached both when the peel point was hit and when no hurt circle contained the point;
        // both cases return true.
        Debug.LogWarning("MPPScab: Touched a peel point");

        return true;
    }

    public virtual void OnTouchesHeld(List<TouchEvent> p_touches)
    {
        
        
    }

    public virtual void OnTouchesReleased(List<TouchEvent> p_touches)
    {

        // Lets the next touch switch a stage again after SwitchStages set the flag.
        m_stageSwitchedAlready = false;
    }

    protected virtual bool CheckIfTouchingPeelPoints(Vector2 p_currentPoint)
    {
        // Stage1 uses collider 0, Stage2 collider 1 or 2, Stage3 collider 2, Stage4 collider 1,
        // Stage5 collider 3 or 4, Stage6 collider 4, Stage7 collider 3 and Stage8 collider 5, so
        // Stage8 needs at least six colliders; any other stage returns false. DrawLine only shows
        // in the editor, for 10 seconds.
        if(m_currentStage == ScabStage.Stage1)
        {
            // Local space
            Debug.DrawLine(m_scabColliders[0].transform.position, p_currentPoint, Color.magenta, 10.0f);
            if (m_scabColliders[0].OverlapPoint(p_currentPoint))
            {
                return true;
            }
        }
        else if(m_currentStage == ScabStage.Stage2)
        {
            // Stage2 has untoasted and toasted scabs
            {
                // Local space
                Debug.DrawLine(m_scabColliders[1].transform.position, p_currentPoint, Color.magenta, 10.0f);
                if (m_scabColliders[1].OverlapPoint(p_currentPoint))
                {
                    return true;
                }
            }

            {
                // Local space
                Debug.DrawLine(m_scabColliders[2].transform.position, p_currentPoint, Color.magenta, 10.0f);
                if (m_scabColliders[2].OverlapPoint(p_currentPoint))
                {
                    return true;
                }
            }
        }
        else if(m_currentStage == ScabStage.Stage3)
        {
            // Local space
            Debug.DrawLine(m_scabColliders[2].transform.position, p_currentPoint, Color.magenta, 10.0f);
            if (m_scabColliders[2].OverlapPoint(p_currentPoint))
            {
                return true;
            }
        }
        else if (m_currentStage == ScabStage.Stage4)
        {
            // Local space
            Debug.DrawLine(m_scabColliders[1].transform.position, p_currentPoint, Color.magenta, 10.0f);
            if (m_scabColliders[1].OverlapPoint(p_currentPoint))
            {
                return true;
            }
        }
        else if (m_currentStage == ScabStage.Stage5)
        {
            // Stage 5 has toasted or untoasted
            {
                // Local space
                Debug.DrawLine(m_scabColliders[3].transform.position, p_currentPoint, Color.magenta, 10.0f);
                if (m_scabColliders[3].OverlapPoint(p_currentPoint))
                {
                    return true;
                }
            }

            {
                // Local space
                Debug.DrawLine(m_scabColliders[4].transform.position, p_currentPoint, Color.magenta, 10.0f);
                if (m_scabColliders[4].OverlapPoint(p_currentPoint))
                {
                    return true;
                }
            }
        }
        else if (m_currentStage == ScabStage.Stage6)
        {
            // Local space
            Debug.DrawLine(m_scabColliders[4].transform.position, p_currentPoint, Color.magenta, 10.0f);
            if (m_scabColliders[4].OverlapPoint(p_currentPoint))
            {
                return true;
            }
        }
        else if (m_currentStage == ScabStage.Stage7)
        {
            // Local space
            Debug.DrawLine(m_scabColliders[3].transform.position, p_currentPoint, Color.magenta, 10.0f);
            if (m_scabColliders[3].OverlapPoint(p_currentPoint))
            {
                return true;
            }
        }
        else if (m_currentStage == ScabStage.Stage8)
        {
            // Local space
            Debug.DrawLine(m_scabColliders[5].transform.position, p_currentPoint, Color.magenta, 10.0f);
            if (m_scabColliders[5].OverlapPoint(p_currentPoint))
            {
                return true;
            }
        }
        else
        {
            return false;
        }

        return false;
    }

    protected void ToggleInnerColliders(bool p_state)
    {
        // Activates or deactivates the whole GameObject of every peel collider, not just the
        // collider component.
        foreach(var collider in m_scabColliders)
            collider.gameObject.SetActive(p_state);
    }

    /// <summary>
    /// Both points are converted into this object's local space, so downward follows the scab's
    /// rotation: a local start y of 2 and a current y of 1.5 give -0.5, which is downward, while
    /// equal y counts as not downward.
    /// </summary>
    protected bool IsSwipingDownwardsLocally(Vector3 p_currentPoint)
    {
        // Y values are in local space
        return (transform.InverseTransformPoint(p_currentPoint).y - transform.InverseTransformPoint(m_startingPoint).y) < 0.0f;
    }

    protected void SwitchStages(ScabStage p_nextStage)
    {
        // The scab sound plays on every switch, including the Stage1 switch made by Reset.
        MonoSingleton<MPPAudioManager>.instance.PlayPimpleSFX(PimpleSFX.Scab);

        GameObject prevStage = m_scabSprites[(int)m_currentStage];
        GameObject nextStage = m_scabSprites[(int)p_nextStage];

        // Hides the old sprite before showing the new one; if both stages are the same, that
        // object is deactivated then reactivated, so it ends visible.
        prevStage.SetActive(false);
        nextStage.SetActive(true);

        m_currentStage = p_nextStage;
        m_stageSwitchedAlready = true;

        // Each switch advances m_popProgress, which GetSqueezablePoint uses to pick a collider.
        m_popProgress++;
    }

    #endregion
}
