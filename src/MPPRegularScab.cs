/*
 * Peels a scab in steps by downward swipes over particular colliders until it reaches Stage9 and
 * succeeds. OnTouchesHeld maps each stage to the collider whose swipe advances it and records each
 * peeled collider in m_hurtCircles.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MPPRegularScab : MPPScab
{
	protected override void Awake()
	{
		base.Awake();

		m_endStage = ScabStage.Stage9;
	}

	public override void OnTouchesHeld(List<TouchEvent> p_touches)
	{
		// Only the first touch is read, so the list must not be empty; a failed swipe test returns
		// before m_startingPoint is updated, so the reference stays at the last accepted sample.
		if (!m_isActive || m_stageSwitchedAlready) 
			return;

		m_currentPoint = m_camera.ScreenToWorldPoint(p_touches[0].TouchPos);
		if (!IsSwipingDownwardsLocally(m_currentPoint)) 
			return;

		if (m_currentStage == ScabStage.Stage1)
		{
			if (m_scabColliders[0].OverlapPoint(m_currentPoint))
			{
				SwitchStages(m_currentStage + 1);

				m_hurtCircles.Add(m_scabColliders[0]);
			}
		}
		else if (m_currentStage == ScabStage.Stage2)
		{
			// Colliders 1 and 2 can be peeled in either order: one advances one stage, the other
			// two, and both paths meet at Stage5, with the halfway call only for whichever comes
			// first. Colliders 3 and 4 work the same way from Stage5 to Stage8.
			if (m_scabColliders[1].OverlapPoint(m_currentPoint))
			{
				SwitchStages(m_currentStage + 1);
				GameManager.OnHalfwayPulled();
				m_hurtCircles.Add(m_scabColliders[1]);
			}
			else if (m_scabColliders[2].OverlapPoint(m_currentPoint))
			{
				SwitchStages(m_currentStage + 2);
				GameManager.OnHalfwayPulled();
				m_hurtCircles.Add(m_scabColliders[2]);
			}
		}
		else if (m_currentStage == ScabStage.Stage3)
		{
			if (m_scabColliders[2].OverlapPoint(m_currentPoint))
			{
				SwitchStages(m_currentStage + 2);
				m_hurtCircles.Add(m_scabColliders[2]);
			}

		}
		else if (m_currentStage == ScabStage.Stage4)
		{
			if (m_scabColliders[1].OverlapPoint(m_currentPoint))
			{
				SwitchStages(m_currentStage + 1);
				m_hurtCircles.Add(m_scabColliders[1]);
			}

		}
		else if (m_currentStage == ScabStage.Stage5)
		{
			if (m_scabColliders[3].OverlapPoint(m_currentPoint))
			{
				SwitchStages(m_currentStage + 1);
				GameManager.OnHalfwayPulled();
				m_hurtCircles.Add(m_scabColliders[3]);
			}
			else if (m_scabColliders[4].OverlapPoint(m_currentPoint))
			{
				SwitchStages(m_currentStage + 2);
				GameManager.OnHalfwayPulled();
				m_hurtCircles.Add(m_scabColliders[4]);
			}
		}
		else if (m_currentStage == ScabStage.Stage6)
		{
			if (m_scabColliders[4].OverlapPoint(m_currentPoint))
			{
				SwitchStages(m_currentStage + 2);
				m_hurtCircles.Add(m_scabColliders[4]);
			}
		}
		else if (m_currentStage == ScabStage.Stage7)
		{
			if (m_scabColliders[3].OverlapPoint(m_currentPoint))
			{
				SwitchStages(m_currentStage + 1);
				m_hurtCircles.Add(m_scabColliders[3]);
			}
		}
		else if (m_currentStage == ScabStage.Stage8)
		{
			// The last collider ends the scab: it is not added to m_hurtCircles, success is
			// reported and input stops.
			if (m_scabColliders[5].OverlapPoint(m_currentPoint))
			{
				SwitchStages(m_currentStage + 1);
				OnPimplePopSuccess();
				m_isActive = false;
			}
		}
		// Each handled sample becomes the reference for the next downward-swipe test.
		m_startingPoint = m_currentPoint;
	}

	public override void OnTouchesReleased(List<TouchEvent> p_touches)
	{
		base.OnTouchesReleased(p_touches);
	}
}
