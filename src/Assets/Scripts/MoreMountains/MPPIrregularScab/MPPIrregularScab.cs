/*
 * Peels a scab in stages through downward swipes over its colliders, ending at Stage6. Stage1 and
 * Stage2 need colliders 0 and then 1. At Stage3, collider 2 leads to Stage4 or collider 3 leads to
 * Stage5, and the other collider of that pair then finishes the peel. CheckIfTouchingPeelPoints
 * tests the same collider for each stage, and each peeled collider is added to m_hurtCircles.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Class for the irregular scab on the forehead pimple
/// </summary>
public class MPPIrregularScab : MPPScab {

	protected override void Awake() {
		base.Awake();
		// Set after base.Awake, so this is the end stage left in place.
		m_endStage = ScabStage.Stage6;
	}

    public override void OnTouchesHeld(List<TouchEvent> p_touches)
	{
		if (!m_isActive || m_stageSwitchedAlready)
			return;

		// Only the first touch is read, so the list must hold at least one touch.
		m_currentPoint = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
        // Frames that are not swiping downward return here, before m_startingPoint is updated.
        if(!IsSwipingDownwardsLocally(m_currentPoint))
        {
            return;
        }

		if (m_currentStage == ScabStage.Stage1)
		{
			if (m_scabColliders[0].OverlapPoint(m_currentPoint))
			{
				SwitchStages(ScabStage.Stage2);
				m_hurtCircles.Add(m_scabColliders[0]);
			}
		}
		else if (m_currentStage == ScabStage.Stage2)
		{
			if (m_scabColliders[1].OverlapPoint(m_currentPoint))
			{
				SwitchStages(ScabStage.Stage3);
				m_hurtCircles.Add(m_scabColliders[1]);
			}
		}
		else if (m_currentStage == ScabStage.Stage3)
		{
			if (m_scabColliders[2].OverlapPoint(m_currentPoint))
			{
				SwitchStages(ScabStage.Stage4);
				// Both Stage3 branches report halfway; when the point overlaps both colliders,
				// collider 2 wins because it is tested first.
				GameManager.OnHalfwayPulled();
				m_hurtCircles.Add(m_scabColliders[2]);
			}
			else if (m_scabColliders[3].OverlapPoint(m_currentPoint))
			{
				SwitchStages(ScabStage.Stage5);
				GameManager.OnHalfwayPulled();
				m_hurtCircles.Add(m_scabColliders[3]);
            }
		}
		else if (m_currentStage == ScabStage.Stage4)
		{
			if (m_scabColliders[3].OverlapPoint(m_currentPoint))
			{
				SwitchStages(ScabStage.Stage6);
				// Either route reaches Stage6 here and reports success before input is turned off.
				OnPimplePopSuccess();
				m_isActive = false;
			}
		}
		else if (m_currentStage == ScabStage.Stage5)
		{
			if(m_scabColliders[2].OverlapPoint(m_currentPoint)) {
				SwitchStages(ScabStage.Stage6);
				OnPimplePopSuccess();
				m_isActive = false;
			}
		}

		// Runs on every downward frame, whether or not the stage changed.
		m_startingPoint = m_currentPoint;
	}

    public override void OnTouchesReleased(List<TouchEvent> p_touches)
    {
        base.OnTouchesReleased(p_touches);
    }

    /// <summary>
    /// Runs the same per-stage collider tests as OnTouchesHeld without switching stages; Stage6 and
    /// any other stage return false. Each test draws a 10 s debug line from the collider to the
    /// point.
    /// </summary>
    protected override bool CheckIfTouchingPeelPoints(Vector2 p_currentPoint)
    {
        if(m_currentStage == ScabStage.Stage1)
        {
            Debug.DrawLine(m_scabColliders[0].transform.position, p_currentPoint, Color.magenta, 10f);
            if(m_scabColliders[0].OverlapPoint(p_currentPoint))
            {
                return true;
            }
        } else if(m_currentStage == ScabStage.Stage2)
        {
            Debug.DrawLine(m_scabColliders[1].transform.position, p_currentPoint, Color.magenta, 10f);
            if(m_scabColliders[1].OverlapPoint(p_currentPoint))
            {
                return true;
            }
        } else if(m_currentStage == ScabStage.Stage3)
        {
            Debug.DrawLine(m_scabColliders[2].transform.position, p_currentPoint, Color.magenta, 10f);
            if(m_scabColliders[2].OverlapPoint(p_currentPoint))
            {
                return true;
            }
            Debug.DrawLine(m_scabColliders[3].transform.position, p_currentPoint, Color.magenta, 10f);
            if(m_scabColliders[3].OverlapPoint(p_currentPoint))
            {
                return true;
            }
        }
        else if(m_currentStage == ScabStage.Stage4)
        {
            Debug.DrawLine(m_scabColliders[3].transform.position, p_currentPoint, Color.magenta, 10f);
            if(m_scabColliders[3].OverlapPoint(p_currentPoint))
            {
                return true;
            }
        }
        else if(m_currentStage == ScabStage.Stage5)
        {
            Debug.DrawLine(m_scabColliders[2].transform.position, p_currentPoint, Color.magenta, 10f);
            if(m_scabColliders[2].OverlapPoint(p_currentPoint))
            {
                return true;
            }
        }

        return false;
    }
}
