/*
 * Peels the toasted scab through four downward swipes, finishing at Stage5. A held touch moving
 * downward inside the current stage's collider advances one stage and adds that collider to the
 * hurt circles, so touching it again on a later touch hurts. The second peel reports the halfway
 * point and the fourth reports success. Only one stage can advance per touch until release clears
 * the flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class MPPToastedScab : MPPScab
{
    protected override void Awake()
    {
        base.Awake();

        // Disengaging fades and destroys the scab once it reaches this stage, which the Stage4
        // peel produces.
        m_endStage = ScabStage.Stage5;
    }

    public override void OnTouchesHeld(List<TouchEvent> p_touches)
    {
        // m_stageSwitchedAlready keeps a single held touch from peeling more than one stage.
        if (!m_isActive || m_stageSwitchedAlready)
            return;

        // An upward or level move returns before m_startingPoint is updated, so the next move is
        // still compared with the last point accepted as downward.
        m_currentPoint = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);

        // When we are swiping downwards
        if (!IsSwipingDownwardsLocally(m_currentPoint))
            return;

        // Stage 1 --> 2: Peel the first untoasted scab
        // Check the bounds of collider
        if (m_currentStage == ScabStage.Stage1)
        {
            if (m_scabColliders[0].OverlapPoint(m_currentPoint))
            {
                // Adding 1 to the enum moves to the next declared ScabStage value.
                SwitchStages(m_currentStage + 1);
                m_hurtCircles.Add(m_scabColliders[0]);
            }

        }
        // Stage 2 --> 3: Peel the first toasted scab
        else if (m_currentStage == ScabStage.Stage2)
        {
            if (m_scabColliders[1].OverlapPoint(m_currentPoint))
            {
                SwitchStages(m_currentStage + 1);

                // Reported after the second of the four peels.
                GameManager.OnHalfwayPulled();

                m_hurtCircles.Add(m_scabColliders[1]);

            }
        }
        // Stage 3 --> 4 peel the remaining untoasted scab
        else if (m_currentStage == ScabStage.Stage3)
        {
            if (m_scabColliders[2].OverlapPoint(m_currentPoint))
            {
                SwitchStages(m_currentStage + 1);
                m_hurtCircles.Add(m_scabColliders[2]);
            }
        }
        // Stage 4 -> DONE: Peel the toasted scab
        else if (m_currentStage == ScabStage.Stage4)
        {
            if (m_scabColliders[3].OverlapPoint(m_currentPoint))
            {
                SwitchStages(m_currentStage + 1);
                OnPimplePopSuccess();
                // Set after OnPimplePopSuccess, so no further held touches are processed.
                m_isActive = false;
            }
        }
        // Each processed downward move becomes the reference for the next, so direction is judged
        // step by step rather than from where the touch began.
        m_startingPoint = m_currentPoint;
    }

    public override void OnTouchesReleased(List<TouchEvent> p_touches)
    {
        base.OnTouchesReleased(p_touches);
    }

    /// <summary>
    /// Overrides the base mapping with one collider per stage: Stage1 to Stage4 use colliders 0 to
    /// 3, the same ones OnTouchesHeld peels, and every other stage, Stage5 included, returns false.
    /// </summary>
    protected override bool CheckIfTouchingPeelPoints(Vector2 p_currentPoint)
    {
        
        if(m_currentStage == ScabStage.Stage1)
        {
            Debug.DrawLine(m_scabColliders[0].transform.position, p_currentPoint, Color.magenta, 10.0f);
            if (m_scabColliders[0].OverlapPoint(p_currentPoint))
            {
                return true;
            }
        }
        else if(m_currentStage == ScabStage.Stage2)
        {
            Debug.DrawLine(m_scabColliders[1].transform.position, p_currentPoint, Color.magenta, 10.0f);
            if (m_scabColliders[1].OverlapPoint(p_currentPoint))
            {
                return true;
            }
                
        }
        else if(m_currentStage == ScabStage.Stage3)
        {
            Debug.DrawLine(m_scabColliders[2].transform.position, p_currentPoint, Color.magenta, 10.0f);
            if (m_scabColliders[2].OverlapPoint(p_currentPoint))
            {
                return true;
            }
               
        }
        else if(m_currentStage == ScabStage.Stage4)
        {
            Debug.DrawLine(m_scabColliders[3].transform.position, p_currentPoint, Color.magenta, 10.0f);
            if (m_scabColliders[3].OverlapPoint(p_currentPoint))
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
}
